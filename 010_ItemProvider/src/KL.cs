namespace A
{
    /// <summary>
    /// The providers' hidden string table; each entry stands as its number.
    /// </summary>
    internal static class KL
    {
        public static string A(int n)
        {
            return n.ToString();
        }
    }
}
