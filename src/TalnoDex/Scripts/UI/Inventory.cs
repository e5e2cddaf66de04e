namespace TalnoDex.Scripts.UI
{
    /// <summary>
    /// Whether the inventory screen is open; level logic holds still while it is.
    /// </summary>
    public static class Inventory
    {
        public static bool IsInventoryVisible { get; set; }
    }
}
