/*
 * User and application settings observable through INotifyPropertyChanged. They cover list
 * filtering, toolbar docking and hiding, UI scale, shadow effect, autostart, debug mode, update
 * check timing, exception reporting and restart flags. Scale changes go through paired query and
 * step methods as well as the ScaleFactor setter. The per-list minimum item counts are read-only.
 */
using Common;
using System;
using System.ComponentModel;
using System.Windows.Media;

namespace Interfaces
{
    public interface ISettings : INotifyPropertyChanged
    {
        bool ShowOnlyDetectedNWDinNWDList { get; set; }
        bool ShowPinnedItemsWhenDetectedOnly { get; set; }
        bool AutoHideToolbar { get; set; }
        ToolBarPosition ToolbarDockingPosition { get; set; }
        double ScaleFactor { get; set; }
        /// <summary>
        /// Querying this, or CanScaleBeDecreased, before calling the matching step method keeps the
        /// scale within whatever limits the implementation holds.
        /// </summary>
        bool CanScaleBeIncreased();
        bool CanScaleBeDecreased();
        void DescreaseScaleFactor();
        void IncreaseScaleFactor();
        bool IsMouseOverDisabled { get; set; }
        bool IsAutoStartEnabled { get; set; }
        int DefaultMinVisibleItemsInList { get; }
        int NMCommandsMinVisibleItemsInList { get; }
        int HardDriveMinVisibleItemsInList { get; }
        int DriveMinVisibleItemsInList { get; }
        int NWDMinVisibleItemsInList { get; }
        int NWDShareMinVisibleItemsInList { get; }
        bool IsDebugModeEnabled { get; set; }
        TimeSpan TR64ExtendedInfoRefreshInterval { get; set; }
        byte DebugBackgroundAlpha { get; set; }

        Color DropShadowEffectColor { get; set; }
        double DropShadowEffectColorOpacity { get; set; }
        double DropShadowEffectColorRadius { get; set; }

        bool ToggleCloseWindows { get; set; }
        bool WasProgrammAutostarted { get; set; }

        /// <summary>
        /// Update timing pairs the last check time with an unsigned 32-bit interval whose unit this
        /// contract leaves open.
        /// </summary>
        DateTime LastOnlineUpdateCheck { get; set; }
        UInt32 UpdateNextLoadInterval { get; set; }

        String LastHandledPushInfoID { get; set; }


        bool IsFirstStart { get; }
        IAppBaseData AppBaseData { get; }

        /// <summary>
        /// A second, separate pair of check time and interval sits beside LastOnlineUpdateCheck and
        /// UpdateNextLoadInterval.
        /// </summary>
        DateTime NMLastOnlineUpdateCheck { get; set; }
        UInt32 NMUpdateNextLoadInterval { get; set; }

        bool EnableExceptionReporting { get; set; }

        IRedirectWebUri RedirectWebUri { get; }

        bool PowermodeRestarted { get; set; }

        bool ExceptRestarted { get; set; }

        String PowermodeRestartCommandLine { get; }
    }
}
