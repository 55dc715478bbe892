/*
 * Declares the Windows taskbar COM interface, together with the enums and struct it exchanges, to
 * drive taskbar progress, overlay icons, thumbnail toolbars and tabs. It also declares the
 * object-array interfaces used to build collections of shell objects. Calls go straight to native
 * vtable slots in declaration order, and THUMBBUTTON, with its mask and flag enums, must keep the
 * exact layout the shell reads.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Fendavel.MSystemHlp.OS;

namespace Fendavel.MSystemHlp.Win7Taskbar
{
    /// <summary>
    /// Values for SetProgressState: TBPF_NOPROGRESS (0) removes the progress display, and
    /// TBPF_INDETERMINATE shows activity without using a value from SetProgressValue.
    /// </summary>
    internal enum TBPFLAG : int
    {
        TBPF_NOPROGRESS = 0,
        TBPF_INDETERMINATE = 1,
        TBPF_NORMAL = 2,
        TBPF_ERROR = 4,
        TBPF_PAUSED = 8
    }

    internal enum TBATFLAG : int
    {
        TBATF_USEMDITHUMBNAIL = 1,
        TBATF_USEMDILIVEPREVIEW = 2,
    }

    /// <summary>
    /// THBF_ENABLED is 0, so it means the absence of the other bits, and HasFlag on it is true for
    /// every value. For example, DISABLED|HIDDEN is 1|8 = 9.
    /// </summary>
    [Flags]
    internal enum THBFLAGS : int
    {
        THBF_ENABLED = 0,
        THBF_DISABLED = 1,
        THBF_DISMISSONCLICK = 2,
        THBF_NOBACKGROUND = 4,
        THBF_HIDDEN = 8,
        THBF_NONINTERACTIVE = 16,
    }

    /// <summary>
    /// Tells the shell which THUMBBUTTON fields to read. For example,
    /// THB_ICON|THB_TOOLTIP|THB_FLAGS = 2|4|8 = 14 uses hIcon, szTip and dwFlags and ignores
    /// iBitmap.
    /// </summary>
    internal enum THBMASK : int
    {
        THB_BITMAP = 1,
        THB_ICON = 2,
        THB_TOOLTIP = 4,
        THB_FLAGS = 8,
    }
    /// <summary>
    /// The implicit values here (Neither 0, Recent 1, Frequent 2) differ from KNOWNDESTCATEGORY,
    /// where Frequent is 1 and Recent is 2, so a plain cast between the two swaps the categories.
    /// </summary>
    public enum JumpListKnownCategoryType : int
    {
        Neither, Recent, Frequent
    }
    internal enum KNOWNDESTCATEGORY
    {
        KDC_FREQUENT = 1,
        KDC_RECENT = 2
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct THUMBBUTTON
    {
        /// <summary>
        /// Notification code the shell sends in WM_COMMAND's high word when a thumbnail button is
        /// clicked; the low word carries that button's iId.
        /// </summary>
        internal const int THBN_CLICKED = 0x1800;
        [MarshalAs(UnmanagedType.U4)]
        internal THBMASK dwMask;
        internal uint iId;
        internal uint iBitmap;
        internal IntPtr hIcon;
        /// <summary>
        /// ByValTStr inlines a fixed 260-character buffer, and CharSet.Auto makes it UTF-16, so the
        /// struct size matches the native array stride. Longer tips are cut to fit.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        internal string szTip;
        [MarshalAs(UnmanagedType.U4)]
        internal THBFLAGS dwFlags;
    }

    #region COM interfaces
    /// <summary>
    /// Inherited ITaskbarList and ITaskbarList2 methods are redeclared first because COM interop
    /// does not reserve base-interface slots; HrInit must run before any other call. The
    /// PreserveSig void methods drop their HRESULT, while the methods declared after them throw on
    /// failure.
    /// </summary>
    [ComImport()]
    [Guid("ea1afb91-9e28-4b86-90e9-9e9f8a5eefaf")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ITaskbarList3
    {
        // ITaskbarList
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void HrInit();
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void AddTab(
            IntPtr hwnd);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void DeleteTab(
            IntPtr hwnd);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void ActivateTab(
            IntPtr hwnd);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void SetActiveAlt(
            IntPtr hwnd);

        // ITaskbarList2
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void MarkFullscreenWindow(
            IntPtr hwnd,
            [MarshalAs(UnmanagedType.Bool)] bool fFullscreen);

        // ITaskbarList3
        void SetProgressValue(
            IntPtr hwnd,
            UInt64 ullCompleted,
            UInt64 ullTotal);

        /// <summary>
        /// SetProgressValue just above fills the bar by the ratio ullCompleted/ullTotal, so 30 of
        /// 120 shows a quarter; this call picks the bar's mode.
        /// </summary>
        void SetProgressState(
            IntPtr hwnd,
            TBPFLAG tbpFlags);

        void RegisterTab(
            IntPtr hwndTab,
            IntPtr hwndMDI);

        void UnregisterTab(
            IntPtr hwndTab);

        void SetTabOrder(
            IntPtr hwndTab,
            IntPtr hwndInsertBefore);

        void SetTabActive(
            IntPtr hwndTab,
            IntPtr hwndMDI,
            TBATFLAG tbatFlags);

        /// <summary>
        /// cButtons must equal the array length because only a pointer to the first element is
        /// marshaled. Later changes go through ThumbBarUpdateButtons, which matches buttons by iId.
        /// </summary>
        void ThumbBarAddButtons(
            IntPtr hwnd,
            uint cButtons,
            [MarshalAs(UnmanagedType.LPArray)] THUMBBUTTON[] pButtons);

        void ThumbBarUpdateButtons(
            IntPtr hwnd,
            uint cButtons,
            [MarshalAs(UnmanagedType.LPArray)] THUMBBUTTON[] pButtons);

        void ThumbBarSetImageList(
            IntPtr hwnd,
            IntPtr himl);

        /// <summary>
        /// Passing IntPtr.Zero as hIcon clears the overlay; pszDescription is the accessibility
        /// text for it.
        /// </summary>
        void SetOverlayIcon(
            IntPtr hwnd,
            IntPtr hIcon,
            [MarshalAs(UnmanagedType.LPWStr)] string pszDescription);

        void SetThumbnailTooltip(
            IntPtr hwnd,
            [MarshalAs(UnmanagedType.LPWStr)] string pszTip);

        /// <summary>
        /// The RECT is passed by pointer and selects the part of the window, in client coordinates,
        /// shown as the thumbnail.
        /// </summary>
        void SetThumbnailClip(
            IntPtr hwnd,
            ref RECT prcClip);
    }

    [ComImport]
    [Guid("92CA9DCD-5622-4BBA-A805-5E9F541BD8C9")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IObjectArray
    {
        /// <summary>
        /// These return the HRESULT instead of throwing, so callers must check it before using the
        /// out values.
        /// </summary>
        [PreserveSig]
        HRESULT GetCount(out uint cObjects);

        /// <summary>
        /// riid names the interface wanted for the item, and ppvObject comes back as that
        /// interface.
        /// </summary>
        [PreserveSig]
        HRESULT GetAt(
            uint iIndex,
            ref Guid riid,
            [MarshalAs(UnmanagedType.Interface)]
            out object ppvObject);
    }

    [ComImport]
    [Guid("5632b1a4-e38a-400a-928a-d4cd63230295")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IObjectCollection : IObjectArray
    {
        /// <summary>
        /// Base methods are redeclared with new so they keep the first two slots before AddObject;
        /// without them every later call would land two slots off.
        /// </summary>
        [PreserveSig]
        new HRESULT GetCount(out uint cObjects);

        [PreserveSig]
        new HRESULT GetAt(
            uint iIndex,
            ref Guid riid,
            [MarshalAs(UnmanagedType.Interface)]
            out object ppvObject);

        [PreserveSig]
        HRESULT AddObject([MarshalAs(UnmanagedType.Interface)]
            object pvObject);

        [PreserveSig]
        HRESULT AddFromArray(
            [MarshalAs(UnmanagedType.Interface)]
            IObjectArray poaSource);

        [PreserveSig]
        HRESULT RemoveObjectAt(uint uiIndex);

        [PreserveSig]
        HRESULT Clear();
    }
    #endregion
}
