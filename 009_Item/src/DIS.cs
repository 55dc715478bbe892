namespace Item
{
    internal static class DIS
    {
        /// <summary>
        /// Button actions of a tile, named as the other tiles register them.
        /// </summary>
        internal static class ButtonActionTypes
        {
            internal const string CLICK_UNPIN = "UnPin";
            internal const string CLICK_CONTEXT = "PrepareContextMenu";
        }
    }
}
