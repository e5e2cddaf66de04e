/*
 * Maps an input binding to the sprite shown for it. The device family comes from the controller
 * type, with keyboard and mouse detected directly and gamepads identified by hardware GUID. The
 * first table for that family is then searched for the binding's element ID. Tables, glyphs and
 * optional per-pole sprites are serializable data, filled in on the asset.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;

[CreateAssetMenu(fileName = "GlyphsDatabase", menuName = "ELVARO/GlyphsDatabase")]
public class GlyphsDatabase : ScriptableObject
{
    public List<GlyphTable> tables = new List<GlyphTable>();

    /// <summary>
    /// Returns null when the gamepad family is unrecognised, or when no table, glyph or pole
    /// matches.
    /// </summary>
    public Sprite GetGlyphSpriteForElementIdentifierID(ActionElementMap map)
    {
        GlyphType type = GlyphType.None;

        if (map.controllerMap.controllerType == ControllerType.Keyboard)
        {
            type = GlyphType.Keyboard;
        }
        else if (map.controllerMap.controllerType == ControllerType.Mouse)
        {
            type = GlyphType.Mouse;
        }
        else
        {
            // The GUID checks run in this order, and the first match decides the family.
            if (InputHelper.IsDualSenseGuid(map.controllerMap.hardwareGuid))
            {
                type = GlyphType.DualSense;
            }
            else if (InputHelper.IsDualShockGuid(map.controllerMap.hardwareGuid))
            {
                type = GlyphType.DualShock4;
            }
            else if (InputHelper.IsXbox360Guid(map.controllerMap.hardwareGuid))
            {
                type = GlyphType.Xbox360;
            }
            else if (InputHelper.IsXboxOneGuid(map.controllerMap.hardwareGuid))
            {
                type = GlyphType.XboxOne;
            }
            else
                return null;
            
        }

        // The search walks tables in list order. A glyph with no poles returns its single sprite
        // right away.
        for (int i = 0; i < tables.Count; i++)
        {
            if (tables[i].glyphDevice == type)
            {
                for (int j = 0; j < tables[i].glyphs.Count; j++)
                {
                    if (tables[i].glyphs[j].elementID == map.elementIdentifierId)
                    {
                        // Axis elements carry per-direction sprites. If no pole matches the
                        // binding's axis contribution, nothing returns here and the search goes on
                        // to later glyphs and tables.
                        if (tables[i].glyphs[j].poles.Count > 0)
                        {
                            for (int n = 0; n < tables[i].glyphs[j].poles.Count; n++)
                            {
                                if (tables[i].glyphs[j].poles[n].axisContribution == map.axisContribution)
                                {
                                    return tables[i].glyphs[j].poles[n].sprite;
                                }
                            }
                        }
                        else
                        {
                            return tables[i].glyphs[j].sprite;
                        }
                    }
                }
            }
        }

        return null;
    }
}

[System.Serializable]
public class GlyphTable
{
    public GlyphType glyphDevice;

    public List<SingleGlyph> glyphs;
}

[System.Serializable]
public class SingleGlyph
{
    [SerializeField] public int elementID;
    [SerializeField] public string code;
    [SerializeField] public List<PoleGlyph> poles;
    [SerializeField] public Sprite sprite;
}

[System.Serializable]
public class PoleGlyph
{
    [SerializeField] public Pole axisContribution;
    [SerializeField] public Sprite sprite;
}
