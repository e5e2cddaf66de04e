/*
 * At Start, replaces the system cursor with the assigned texture, with the hotspot at the
 * texture's top-left corner.
 */
using UnityEngine;

public class CursorTextureManager : MonoBehaviour
{
  public Texture2D cursorTexture;
  public CursorMode cursorMode = CursorMode.Auto;
  private Vector2 cursorSpot = Vector2.zero;

  private void Start() => Cursor.SetCursor(this.cursorTexture, this.cursorSpot, this.cursorMode);
}
