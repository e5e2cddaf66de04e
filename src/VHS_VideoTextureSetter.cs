/*
 * Shows a tape's video in a RawImage. The VideoPlayer's clip and target texture come from a
 * VHS_Info, and the RawImage gets that same texture, so the player draws into what the image
 * displays. Start applies the inspector value when one is set.
 */
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class VHS_VideoTextureSetter : MonoBehaviour
{
    [SerializeField] private VHS_Info _vhsInfo;
    [SerializeField] private RawImage _rawImage;
    [SerializeField] private VideoPlayer _videoPlayer;
    
    [SerializeField] private VHS_InfoVariable VHS_InfoVariable;
    
    private void Start()
    {
        if (_vhsInfo != null)
        {
            _rawImage.texture = _vhsInfo.texture;
            _videoPlayer.clip = _vhsInfo.clip;
            _videoPlayer.targetTexture = _vhsInfo.texture;
        }
    }

    /// <summary>
    /// Replaces the current info with the shared variable's value; a null value leaves the current
    /// setup in place.
    /// </summary>
    public void Set()
    {
        if (VHS_InfoVariable.Value != null)
        {
            _vhsInfo = VHS_InfoVariable.Value;
            _rawImage.texture = _vhsInfo.texture;
            _videoPlayer.clip = _vhsInfo.clip;
            _videoPlayer.targetTexture = _vhsInfo.texture;
        }
    }
}
