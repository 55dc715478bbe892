namespace Item.Resources
{
    /// <summary>
    /// Texts of the item views. Their resource is not in the first commit, so each entry stands as
    /// its name.
    /// </summary>
    internal static class Resources
    {
        internal const string R_CTRL_THROUGHPUT2 = "R_CTRL_THROUGHPUT2";
    }
}
