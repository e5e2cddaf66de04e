/*
 * Gives a UI element hover and drag behaviour driven by Rewired mouse input instead of the
 * EventSystem's own pointer events. Every frame Update checks whether the object under the pointer
 * sits beneath this GameObject, raising onPointerOver once on entry and onPointerExit once on
 * leaving. While the element is hovered, the serialized mode decides what a press of the select
 * action does: click a Doozy UIButton, or start a drag that sends synthetic PointerEventData at
 * UIPointer.Pointer_Pos to a Scrollbar, Slider or custom IDragHandler. A drag keeps running after
 * the pointer leaves, until the action is released.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Rewired;
using Rewired.Demos;
using Rewired.Integration.UnityUI;

public class CheckMouseOver : MonoBehaviour
{
    public enum CheckState
    {
        None,
        Enter,
        Exit
    }
    
    public enum MouseUIMode
    {
        None,
        RewiredButton = 1,
        RewiredScroll,
        RewiredSlider,
        CustomDragHandler = 10
    }

    /// <summary>
    /// Rewired action id polled with GetButtonDown and GetButtonUp on player 0 for press and
    /// release.
    /// </summary>
    private const int UIMouseSelectAction = 26;
    
    /// <summary>
    /// Defaults to RewiredButton; only the component that matches the mode is driven, even though
    /// all three are fetched in Awake.
    /// </summary>
    [SerializeField]
    private MouseUIMode _Mode = MouseUIMode.RewiredButton;
    
    [SerializeField]
    private UnityEvent onPointerOver;
    
    [SerializeField]
    private UnityEvent onPointerExit;

    /// <summary>
    /// Remembers the last raised transition so onPointerOver and onPointerExit fire once per change
    /// rather than every frame; it starts as None, so the first frame off the element still raises
    /// onPointerExit.
    /// </summary>
    private CheckMouseOver.CheckState checkState;
    
    private Doozy.Engine.UI.UIButton _uiButton;
    
    private Scrollbar _uiScrollbar;
    
    private Slider _uiSlider;
    
    private Player _player;

    private IDragHandler _IDragHandler;
    
    [SerializeField]
    private GameObject _customDragHandler;

    /// <summary>
    /// True from the frame the select action goes down over the element until the frame it goes up;
    /// shared by all drag modes.
    /// </summary>
    private bool onDragStarted;

    private void Awake()
    {
        _uiButton = GetComponent<Doozy.Engine.UI.UIButton>();
        _uiScrollbar = GetComponent<Scrollbar>();
        _uiSlider = GetComponent<Slider>();
    }

    /// <summary>
    /// Static, so the module found by the first instance is reused by every instance; if the
    /// current input module is not a RewiredStandaloneInputModule the cast gives null and the
    /// lookup repeats on the next access.
    /// </summary>
    private static RewiredStandaloneInputModule currentInput;
    
    private RewiredStandaloneInputModule CurrentInput
    {
        get
        {
            if(currentInput == null) currentInput = EventSystem.current.currentInputModule as RewiredStandaloneInputModule;
            return currentInput;
        }
    }
    
    private void Update()
    {
        // Check if the pointer is over a UI element
        if (EventSystem.current.IsPointerOverGameObject())
        {
            var objUnderPointer = CurrentInput.GameObjectUnderPointer();
            
            // HasParent is given the hovered object's parent, so the match holds when this
            // GameObject is that parent or any ancestor above it, such as a child label inside
            // this button.
            if (objUnderPointer != null && HasParent(objUnderPointer.transform.parent.gameObject))
            {
                if (checkState != CheckState.Enter)
                {
                    checkState = CheckState.Enter;
                    onPointerOver?.Invoke();
                }

                if (_player == null)
                {
                    // Player 0 is fetched lazily and retried on each hovered frame until Rewired
                    // returns one.
                    _player = ReInput.players?.GetPlayer(0);
                }
                
                if (_Mode == MouseUIMode.RewiredButton)
                {
                    // A fresh press over the element clicks the Doozy button; returning here skips
                    // the exit handling below while hovered.
                    if (_player != null && _player.GetButtonDown(UIMouseSelectAction))
                    {
                        _uiButton?.ExecuteClick(false);
                    }

                    return;
                }
                
                if (_Mode == MouseUIMode.RewiredScroll)
                {
                    if (!onDragStarted && _player != null && _player.GetButtonDown(UIMouseSelectAction))
                    {
                        onDragStarted = true;
                    }

                    // On the release frame the flag clears but one last OnDrag is still sent, so
                    // the scrollbar ends at the release position.
                    if (onDragStarted)
                    {
                        if (_player.GetButtonUp(UIMouseSelectAction))
                        {
                            onDragStarted = false;
                        }

                        // set up pointer
                        PointerEventData pointerEventData = new PointerEventData(EventSystem.current)
                        {
                            position = UIPointer.Pointer_Pos
                        };

                        _uiScrollbar?.OnDrag(pointerEventData);
                        
                        return;
                    }
                }
                
                if (_Mode == MouseUIMode.RewiredSlider)
                {
                    if (!onDragStarted && _player != null && _player.GetButtonDown(UIMouseSelectAction))
                    {
                        onDragStarted = true;
                    }

                    if (onDragStarted)
                    {
                        if (_player.GetButtonUp(UIMouseSelectAction))
                        {
                            onDragStarted = false;
                        }

                        // set up pointer
                        PointerEventData pointerEventData = new PointerEventData(EventSystem.current)
                        {
                            position = UIPointer.Pointer_Pos
                        };

                        _uiSlider?.OnDrag(pointerEventData);
                        
                        return;
                    }
                }
                
                if (_Mode == MouseUIMode.RewiredScroll)
                {
                    if (!onDragStarted && _player != null && _player.GetButtonDown(UIMouseSelectAction))
                    {
                        onDragStarted = true;
                    }

                    if (onDragStarted)
                    {
                        if (_player.GetButtonUp(UIMouseSelectAction))
                        {
                            onDragStarted = false;
                        }

                        // set up pointer
                        PointerEventData pointerEventData = new PointerEventData(EventSystem.current)
                        {
                            position = UIPointer.Pointer_Pos
                        };

                        _uiScrollbar?.OnDrag(pointerEventData);
                        
                        return;
                    }
                }
                
                if (_Mode == MouseUIMode.CustomDragHandler)
                {
                    if (!onDragStarted && _player != null && _player.GetButtonDown(UIMouseSelectAction))
                    {
                        onDragStarted = true;
                    }
                    
                    if (onDragStarted)
                    {
                        if (_player.GetButtonUp(UIMouseSelectAction))
                        {
                            onDragStarted = false;
                        }

                        // set up pointer
                        PointerEventData pointerEventData = new PointerEventData(EventSystem.current)
                        {
                            position = UIPointer.Pointer_Pos
                        };

                        // The IDragHandler is looked up on _customDragHandler the first time a
                        // drag needs it and cached afterwards; if none is found the lookup is
                        // retried next frame.
                        if (_IDragHandler == null)
                        {
                            _IDragHandler = _customDragHandler?.GetComponent<IDragHandler>();
                        }

                        _IDragHandler?.OnDrag(pointerEventData);
                        
                        return;
                    }
                }

                // Hovered with no drag in progress: return so the exit event is not raised this
                // frame.
                return;
            }
        }
        
        // Reached when the pointer is off this element or off UI entirely; a drag begun while
        // hovering keeps following the pointer until the action is released, but no new drag can
        // start here.
        if (_Mode == MouseUIMode.RewiredScroll)
        {
            if (onDragStarted)
            {
                // _player is non-null here because onDragStarted is only set after the null check.
                if (_player.GetButtonUp(UIMouseSelectAction))
                {
                    onDragStarted = false;
                }

                // set up pointer
                PointerEventData pointerEventData = new PointerEventData(EventSystem.current)
                {
                    position = UIPointer.Pointer_Pos
                };

                _uiScrollbar?.OnDrag(pointerEventData);
            }
        }
        
        if (_Mode == MouseUIMode.RewiredSlider && onDragStarted)
        {
            if (_player.GetButtonUp(UIMouseSelectAction))
            {
                onDragStarted = false;
            }

            // set up pointer
            PointerEventData pointerEventData = new PointerEventData(EventSystem.current)
            {
                position = UIPointer.Pointer_Pos
            };

            _uiSlider?.OnDrag(pointerEventData);
        }
        
        if (_Mode == MouseUIMode.CustomDragHandler && onDragStarted)
        {
            if (_player.GetButtonUp(UIMouseSelectAction))
            {
                onDragStarted = false;
            }

            // set up pointer
            PointerEventData pointerEventData = new PointerEventData(EventSystem.current)
            {
                position = UIPointer.Pointer_Pos
            };

            if (_IDragHandler == null)
            {
                _IDragHandler = _customDragHandler?.GetComponent<IDragHandler>();
            }
                        
            _IDragHandler?.OnDrag(pointerEventData);
        }

        // Raised once per exit, on the first frame off the element, even while a drag carries on
        // outside it.
        if (checkState != CheckState.Exit)
        {
            checkState = CheckState.Exit;
            onPointerExit?.Invoke();
        }
    }
    
    /// <summary>
    /// Walks up the transform chain from gObj, returning true when gObj or any ancestor is this
    /// GameObject and false at the root. Example: with Button &gt; Label &gt; Icon and this
    /// component on Button, HasParent(Label) fails the first check and succeeds at the parent
    /// check.
    /// </summary>
    private bool HasParent(GameObject gObj)
    {
        if (gObj == gameObject)
        {
            return true;
        }
                
        if (gObj.transform.parent != null)
        {
            if(gObj.transform.parent.gameObject == gameObject)
            {
                return true;
            }
                    
            return HasParent(gObj.transform.parent.gameObject);
        }

        return false;
    }
}
