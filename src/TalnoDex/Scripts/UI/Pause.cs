namespace TalnoDex.Scripts.UI
{
    /// <summary>
    /// Whether the pause screen is open; level logic holds still while it is.
    /// </summary>
    public static class Pause
    {
        public static bool IsPauseVisible { get; set; }
    }
}
