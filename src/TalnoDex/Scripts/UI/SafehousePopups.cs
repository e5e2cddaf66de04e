namespace TalnoDex.Scripts.UI
{
    /// <summary>
    /// Whether a safehouse (hub gear) popup is open over the inventory.
    /// </summary>
    public static class SafehousePopups
    {
        public static bool IsSafehousePopupVisible { get; set; }
    }
}
