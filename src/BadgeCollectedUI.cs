/*
 * Forwards a badge's sprite to whatever listeners are wired to onSpriteSet in the inspector; Set
 * does nothing else.
 */
using UnityEngine;
using UnityEngine.Playables;
using ScriptableObjectArchitecture;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class BadgeCollectedUI : MonoBehaviour
{
    [SerializeField]
    private SpriteUnityEvent onSpriteSet; 
    
    public void Set(Sprite sprite)
    {
        onSpriteSet?.Invoke(sprite);
    }
}
