namespace A
{
    /// <summary>
    /// Hidden strings of this assembly; an entry is returned as its number.
    /// </summary>
    internal static class YZ
    {
        public static string A(int n)
        {
            return n.ToString();
        }
    }
}
