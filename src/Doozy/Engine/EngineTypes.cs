/*
 * Declares shared engine enumerations and one small serializable struct, split across namespaces
 * for the graph, orientation, progress, scene, sound and touch parts of the engine. They carry no
 * behavior of their own. Their explicit numbers matter wherever they are stored, because Unity
 * serializes an enum field as its underlying integer. Renumbering or reordering members would
 * change the meaning of values that were already saved.
 */
using System;

namespace Doozy.Engine
{
    public enum Language
    {
        /// <summary>
        /// Unknown is the zero value, so an unset Language or Module field reads as Unknown rather
        /// than a real choice.
        /// </summary>
        Unknown = 0,
        English = 1
    }

    public enum Module
    {
        Unknown = 0,
        Nody = 1,
        Touchy = 2,
        Soundy = 3,
        UI = 4
    }

    /// <summary>
    /// Serializable lets Unity store the pair inside other objects. The struct does not keep
    /// MinValue at or below MaxValue; callers hold that order.
    /// </summary>
    [Serializable]
    public struct RangedFloat
    {
        public float MinValue;
        public float MaxValue;
    }

    public enum SetupMode
    {
        Basic = 0,
        Touch = 1,
        Mouse = 2,
        Controller = 3,
        VR = 4,
        Advanced = 5
    }

    public enum SystemGameEvent
    {
        ActivateLoadedScenes = 0,
        ApplicationQuit = 1,
        Back = 2
    }
}

namespace Doozy.Engine.Nody.Models
{
    public enum ConnectionMode
    {
        Override = 0,
        Multiple = 1
    }

    public enum NodeType
    {
        Start = 0,
        Enter = 1,
        Exit = 2,
        SubGraph = 3,
        General = 4,
        Global = 5
    }

    public enum SocketDirection
    {
        Input = 0,
        Output = 1
    }
}

namespace Doozy.Engine.Orientation
{
    public enum DetectedOrientation
    {
        /// <summary>
        /// A default DetectedOrientation is Unknown, since Unknown is the zero value.
        /// </summary>
        Unknown = 0,
        Portrait = 1,
        Landscape = 2
    }
}

namespace Doozy.Engine.Progress
{
    public enum CompareType
    {
        Between = 0,
        NotBetween = 1,
        EqualTo = 2,
        NotEqualTo = 3,
        GreaterThan = 4,
        LessThan = 5,
        GreaterThanOrEqualTo = 6,
        LessThanOrEqualTo = 7
    }

    public enum ProgressorVariable
    {
        Value = 0,
        Progress = 1,
        InverseProgress = 2
    }

    /// <summary>
    /// Marked Serializable, so a saved ResetValue is kept as its number; ToCustomValue stays 3 only
    /// while the members keep their order.
    /// </summary>
    [Serializable]
    public enum ResetValue
    {
        Disabled = 0,
        ToMinValue = 1,
        ToMaxValue = 2,
        ToCustomValue = 3
    }

    public enum TargetProgress
    {
        Progress = 0,
        InverseProgress = 1
    }

    public enum TargetVariable
    {
        Value = 0,
        MinValue = 1,
        MaxValue = 2,
        Progress = 3,
        InverseProgress = 4
    }
}

namespace Doozy.Engine.SceneManagement
{
    public enum GetSceneBy
    {
        Name = 0,
        BuildIndex = 1
    }
}

namespace Doozy.Engine.Soundy
{
    public enum SoundSource
    {
        Soundy = 0,
        AudioClip = 1,
        MasterAudio = 2
    }
}

namespace Doozy.Engine.Touchy
{
    public enum GestureType
    {
        Tap = 0,
        LongTap = 1,
        Swipe = 2
    }

    /// <summary>
    /// Four directions plus None; Swipe below adds the four diagonals, giving eight directions, and
    /// the two enums number their members differently.
    /// </summary>
    public enum SimpleSwipe
    {
        None = 0,
        Left = 1,
        Right = 2,
        Up = 3,
        Down = 4
    }

    /// <summary>
    /// Values from Swipe and SimpleSwipe cannot be cast into each other directly: Left is 1 here in
    /// SimpleSwipe but 4 in Swipe.
    /// </summary>
    public enum Swipe
    {
        None = 0,
        UpLeft = 1,
        Up = 2,
        UpRight = 3,
        Left = 4,
        Right = 5,
        DownLeft = 6,
        Down = 7,
        DownRight = 8
    }
}
