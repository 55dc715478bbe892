namespace A
{
    /// <summary>
    /// Hidden strings of the context menu; an entry is returned as its number.
    /// </summary>
    internal static class PV
    {
        public static string A(int n)
        {
            return n.ToString();
        }
    }
}
