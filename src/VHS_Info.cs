/*
 * A ScriptableObject asset that groups a VHS type, a render texture, a video clip and a cover
 * image.
 */
using UnityEngine;
using UnityEngine.Video;

public class VHS_Info : ScriptableObject
{
  public VHS_Type _VhsType;
  public RenderTexture texture;
  public VideoClip clip;
  public Texture2D coverTexture;
}
