/*
 * Displays one notification line, writing the same text to optional front and back labels and
 * exposing show and hide as UnityEvents.
 */
using TMPro;
using UnityEngine;
using I2.Loc;
using UnityEngine.Events;
using UnityEngine.UI;

public class CollectableUI : MonoBehaviour
{
    [SerializeField]
    protected Text _Text;
    
    [SerializeField]
    protected Text _TextBack;
    
    [SerializeField]
    protected TextMeshProUGUI _TextMesh;
    
    [SerializeField]
    protected TextMeshProUGUI _TextMeshBack;
    
    [SerializeField]
    protected Localize _TextLoc;
    
    [SerializeField]
    protected Localize _TextLocBack;
    
    [SerializeField]
    protected UnityEvent onShow;
    
    [SerializeField]
    protected UnityEvent onHide;

    public void Set(string text)
    {
        // Each of the four targets is optional; unassigned ones are skipped, so a prefab may use
        // legacy Text, TextMeshPro, or both.
        if (_Text != null)
        {
            _Text.text = text;
        }
        
        if (_TextBack != null)
        {
            _TextBack.text = text;
        }
        
        if (_TextMesh != null)
        {
            _TextMesh.text = text;
        }
        
        if (_TextMeshBack != null)
        {
            _TextMeshBack.text = text;
        }
    }
    
    public void SetTerm(string text)
    {
        // _TextLoc has no null check, so it must be assigned before SetTerm is called, while the
        // back localizer is optional.
        _TextLoc.Term = text;
    
        if (_TextLocBack != null)
        {
            _TextLocBack.Term = text;
        }
    }

    public void Show()
    {
        onShow?.Invoke();
    }

    public void Hide()
    {
        onHide?.Invoke();
    }
}
