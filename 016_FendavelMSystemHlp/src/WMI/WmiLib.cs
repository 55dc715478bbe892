#region ---- 專案使用名稱空間 ----
using System;
using System.Security.Cryptography;
#endregion

namespace Fendavel.MSystemHlp.WMI
{
    #region ---- 硬体列举类别 ----
    /// <summary>
    /// Members take implicit values from 0 in listed order, so Boot is 0 and Unknown 5; reordering
    /// changes these numbers.
    /// </summary>
#if WMILIB_SERVICE_ENUMS // WmiServiceInfos.cs holds the built copy of these two enums
    public enum WMIWIN32_Service_StartMode : int
    { Boot, System, Auto, Manual, Disabled, Unknown };
    public enum WMIWIN32_Service_State : int
    {
        Stopped, Start_Pending, Stop_Pending, Running, Continue_Pending, Pause_Pending,
        Paused, Unknown
    };
#endif
    [Flags]
    public enum LogicalDiskInfo_DiskType : int
    { Unknown = 0, No_Root_Directory, Removable_Disk, Local_Disk, Network_Drive, Compact_Disc, RAM_Disk };

    public enum IESecurityLevel : int
    { Undefined, High, Medium_High, Medium, Low, Very_Low, Custom };
    #endregion

}
