using UnityEngine;

namespace TalnoDex.Scripts.UI
{
    /// <summary>
    /// The end-of-game screen; while the game has ended, the player's own actions (the kick) stop.
    /// </summary>
    public class EndGameMenu : MonoBehaviour
    {
        public static bool HasGameEnded { get; set; }
    }
}
