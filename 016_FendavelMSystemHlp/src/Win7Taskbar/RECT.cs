using System.Runtime.InteropServices;

namespace Fendavel.MSystemHlp.Win7Taskbar
{
    /// <summary>
    /// The Win32 rectangle (windef.h) ITaskbarList3.SetThumbnailClip takes; written from that call.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct RECT
    {
        internal int left;
        internal int top;
        internal int right;
        internal int bottom;
    }
}
