namespace Fendavel.OS
{
    /// <summary>
    /// Debug output of the OS helpers and the parts that use them.
    /// </summary>
    public static class OutputHelper
    {
        /// <summary>Writes debug output.</summary>
        public static void WriteLine(string str)
        {
            System.Diagnostics.Debug.WriteLine(str);
        }
    }
}
