namespace Item
{
    internal static class Keys
    {
        internal const string ShowWhenViewItemIsValidKey = "ShowWhenViewItemIsValid";
    }
}
