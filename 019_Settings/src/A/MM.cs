namespace A
{
    /// <summary>
    /// Hidden-string table of this part; gives the entry's number as text.
    /// </summary>
    internal static class MM
    {
        public static string A(int n)
        {
            return n.ToString();
        }
    }
}
