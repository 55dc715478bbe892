namespace Item
{
    /// <summary>
    /// Commands of the weather views, named as the other views name them.
    /// </summary>
    internal static class Commands
    {
        internal const string Pin = "pin";
        internal const string ShowContent = "show content";
    }
}
