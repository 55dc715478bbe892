using System;
using System.Runtime.InteropServices;

namespace Fendavel.MSystemHlp.OS
{
    /// <summary>
    /// Window messages broadcast to all top-level windows (user32); written from its caller,
    /// InetDefaultConnectionSettings.
    /// </summary>
    public static class WindowsMessages
    {
        public const uint SPI_GETICONTITLELOGFONT = 0x001F;

        private const uint WM_SETTINGCHANGE = 0x001A;
        private const uint SMTO_ABORTIFHUNG = 0x0002;
        private const uint Timeout = 5000;
        private static readonly IntPtr HWND_BROADCAST = new IntPtr(0xFFFF);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr SendMessageTimeout(IntPtr hWnd, uint msg, UIntPtr wParam, string lParam, uint flags, uint timeout, out UIntPtr result);

        /// <summary>
        /// Sends WM_SETTINGCHANGE with the given SPI value and the name of the changed area
        /// (a registry key or section); windows that hang are skipped after the timeout.
        /// </summary>
        public static SystemErrorCodes SendWMSettingChange(uint uiAction, string strArea)
        {
            UIntPtr result;
            if (SendMessageTimeout(HWND_BROADCAST, WM_SETTINGCHANGE, new UIntPtr(uiAction), strArea, SMTO_ABORTIFHUNG, Timeout, out result) == IntPtr.Zero)
            {
                return Win32Error.GetLastError();
            }
            return SystemErrorCodes.SUCCESS;
        }
    }
}
