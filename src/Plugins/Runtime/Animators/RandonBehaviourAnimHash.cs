namespace Plugins.Runtime.Animators
{
    /// <summary>
    /// Names the group of random animations an AnimatorRandomBehaviour sits on.
    /// </summary>
    public enum RandonBehaviourAnimHash
    {
        RandomAttack,
    }
}
