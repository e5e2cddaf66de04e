namespace TalnoDex.Scripts.Player
{
    /// <summary>
    /// Rewired action ids of the movement axes as read in pairs with GetAxis2D: GroupMovement is the
    /// sideways axis (x), Move the forward axis (y).
    /// </summary>
    public static class ActionKeys
    {
        public const int GroupMovement = (int)InputHelper.ActionID.MOVE_X;
        public const int Move = (int)InputHelper.ActionID.MOVE_Y;
    }
}
