/*
 * Declares the option and state enumerations used by UI components: buttons, toggles, drawers,
 * views, popups, animations, names databases, connections and input. Each member has an explicit
 * number, so Unity stores the value as that integer. The zero member of each enum is what an unset
 * field reads as, which decides default behavior for new components. Moving a member to another
 * number would change what already-saved settings mean.
 */
namespace Doozy.Engine.UI
{
    public enum DynamicSorting
    {
        /// <summary>
        /// Disabled is zero, so dynamic sorting is off unless a value is chosen.
        /// </summary>
        Disabled = 0,
        InFront = 1,
        Behind = 2,
        Custom = 3
    }

    public enum PopupDisplayOn
    {
        PopupCanvas = 0,
        TargetCanvas = 1
    }

    public enum SingleClickMode
    {
        Instant = 0,
        Delayed = 1
    }

    public enum TargetLabel
    {
        None = 0,
        Text = 1,
        TextMeshPro = 2
    }

    public enum TargetOrientation
    {
        Portrait = 0,
        Landscape = 1,
        Any = 2
    }

    public enum UIButtonBehaviorType
    {
        OnClick = 0,
        OnDoubleClick = 1,
        OnLongClick = 2,
        OnPointerEnter = 3,
        OnPointerExit = 4,
        OnPointerDown = 5,
        OnPointerUp = 6,
        OnSelected = 7,
        OnDeselected = 8,
        /// <summary>
        /// OnRightClick is last at 9; new button behaviors should take new numbers so stored values
        /// keep their meaning.
        /// </summary>
        OnRightClick = 9
    }

    public enum UIDrawerBehaviorType
    {
        Open = 0,
        Close = 1,
        Drag = 2
    }

    public enum UIDrawerContainerSize
    {
        FullScreen = 0,
        PercentageOfScreen = 1,
        FixedSize = 2
    }

    public enum UIEffectBehavior
    {
        Play = 0,
        Stop = 1
    }

    public enum UIToggleBehaviorType
    {
        OnClick = 0,
        OnPointerEnter = 1,
        OnPointerExit = 2,
        OnSelected = 3,
        OnDeselected = 4
    }

    /// <summary>
    /// On is the zero value, so a default UIToggleState reads as On, not Off.
    /// </summary>
    public enum UIToggleState
    {
        On = 0,
        Off = 1
    }

    public enum UIViewBehaviorType
    {
        /// <summary>
        /// Unknown is zero, so an unset view behavior is distinguishable from Show, Hide and Loop.
        /// </summary>
        Unknown = 0,
        Show = 1,
        Hide = 2,
        Loop = 3
    }

    public enum UIViewStartBehavior
    {
        DoNothing = 0,
        Hide = 1,
        PlayShowAnimation = 2
    }

    /// <summary>
    /// Visible is the zero value, so a default VisibilityState is Visible; Hiding and Showing
    /// follow after NotVisible.
    /// </summary>
    public enum VisibilityState
    {
        Visible = 0,
        NotVisible = 1,
        Hiding = 2,
        Showing = 3
    }
}

namespace Doozy.Engine.UI.Animation
{
    public enum AnimationAction
    {
        Move = 0,
        Rotate = 1,
        Scale = 2,
        Fade = 3
    }

    public enum AnimationType
    {
        /// <summary>
        /// Undefined is zero, so an unset AnimationType is none of the real kinds.
        /// </summary>
        Undefined = 0,
        Show = 1,
        Hide = 2,
        Loop = 3,
        Punch = 4,
        State = 5
    }

    public enum ButtonAnimationType
    {
        Punch = 0,
        State = 1,
        Animator = 2
    }

    public enum ButtonLoopAnimationType
    {
        Normal = 0,
        Selected = 1
    }

    /// <summary>
    /// Covers the four edges first, then a three-by-three grid of anchor points from TopLeft (4) to
    /// BottomRight (12), with CustomPosition last at 13.
    /// </summary>
    public enum Direction
    {
        Left = 0,
        Right = 1,
        Top = 2,
        Bottom = 3,
        TopLeft = 4,
        TopCenter = 5,
        TopRight = 6,
        MiddleLeft = 7,
        MiddleCenter = 8,
        MiddleRight = 9,
        BottomLeft = 10,
        BottomCenter = 11,
        BottomRight = 12,
        CustomPosition = 13
    }

    public enum EaseType
    {
        Ease = 0,
        AnimationCurve = 1
    }
}

namespace Doozy.Engine.UI.Base
{
    /// <summary>
    /// One member for each component type whose names are kept in a database.
    /// </summary>
    public enum NamesDatabaseType
    {
        UIButton = 0,
        UICanvas = 1,
        UIView = 2,
        UIDrawer = 3
    }
}

namespace Doozy.Engine.UI.Connections
{
    public enum UIConnectionTrigger
    {
        ButtonClick = 0,
        ButtonDoubleClick = 1,
        ButtonLongClick = 2,
        GameEvent = 3,
        TimeDelay = 4
    }
}

namespace Doozy.Engine.UI.Input
{
    public enum InputMode
    {
        /// <summary>
        /// None is zero, so input is off by default.
        /// </summary>
        None = 0,
        KeyCode = 1,
        VirtualButton = 2
    }
}
