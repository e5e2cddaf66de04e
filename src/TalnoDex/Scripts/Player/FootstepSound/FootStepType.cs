namespace TalnoDex.Scripts.Player.FootstepSound
{
    /// <summary>
    /// The surface a floor is made of; picks the step sounds. Set from ints (UnityEvents), so keep
    /// the numbers fixed.
    /// </summary>
    public enum FootStepType
    {
        Default = 0,
        Concrete = 1,
        Metal = 2,
        Wood = 3,
        Grass = 4,
        Water = 5
    }
}
