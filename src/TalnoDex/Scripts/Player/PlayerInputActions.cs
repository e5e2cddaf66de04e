namespace TalnoDex.Scripts.Player
{
    public static class PlayerInputActions
    {
        /// <summary>
        /// Rewired action ids of the vehicle actions, after the on-foot ones of InputHelper.ActionID.
        /// MOVE_RIGHT is the steering axis and MOVE_LEFT the throttle axis (read as x and y).
        /// </summary>
        public static class InputActionIndex
        {
            public const int GAME_IMPULSE_VECHICLE_LIGHTS = 20;
            public const int GAME_IMPULSE_VECHICLE_MOVE_RIGHT = 21;
            public const int GAME_IMPULSE_VECHICLE_MOVE_LEFT = 22;
            public const int GAME_IMPULSE_VECHICLE_BRAKE = 23;
            public const int GAME_IMPULSE_VECHICLE_CAM_ROTATE_HORIZONTAL = 24;
            public const int GAME_IMPULSE_VECHICLE_CAM_ROTATE_VERTICAL = 25;
        }
    }
}
