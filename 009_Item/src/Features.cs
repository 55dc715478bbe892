namespace Item
{
    /// <summary>
    /// The router item's chart features: Download feeds the tile chart, Upload the header chart,
    /// so each is the key its view passes to StartUpdate.
    /// </summary>
    internal static class Features
    {
        internal const string Download = "RouterNWDKachel";
        internal const string Upload = "RouterNWDHeader";
    }
}
