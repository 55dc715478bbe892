namespace System.Windows
{
    /// <summary>Test-only stand-in for WPF's Visibility, which the item data hold.</summary>
    public enum Visibility : byte
    {
        Visible,
        Hidden,
        Collapsed
    }
}
