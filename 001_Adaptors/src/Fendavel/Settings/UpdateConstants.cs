namespace Fendavel.Settings
{
    /// <summary>
    /// Where the embedded browser keeps its cache; expanded with the environment.
    /// </summary>
    public static class UpdateConstants
    {
        public const string CEFSHARP_CACHEPATH_VISTA_XP = @"%LOCALAPPDATA%\CoCPit";
        public const string CEFSHARP_CACHEPATH_WIN_7 = @"%APPDATA%\CoCPit";
    }
}
