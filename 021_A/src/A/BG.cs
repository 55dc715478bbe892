namespace A
{
    /// <summary>
    /// Hidden strings of this part: returns the entry's number as text.
    /// </summary>
    internal static class BG
    {
        public static string A(int n)
        {
            return n.ToString();
        }
    }
}
