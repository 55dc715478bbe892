#region ==== 專案使用命名空間 ===
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
#endregion


namespace Fendavel.MSystemHlp.Web
{
    /// <summary>
    /// Values follow Windows sockets numbering, where AF_INET6 is 23; ushort matches the 16-bit
    /// address family field.
    /// </summary>
    public enum AddressFamily : ushort
    {
        AF_UNSPEC = 0,
        AF_INET = 2,
        AF_INET6 = 23
    }

    /// <summary>
    /// Bit flags that can be combined; several are only set in results and are not meant as inputs.
    /// </summary>
    [Flags]
    public enum AutoProxyFlags : uint
    {
        AUTO_PROXY_FLAG_NONE = 0x00000000,
        // API fills this out with the original AutoProxy URL
        AUTO_PROXY_FLAG_USER_SET = 0x00000001,
        // force AutoProxy ignoring cache
        AUTO_PROXY_FLAG_ALWAYS_DETECT = 0x00000002,
        // returned ony - indicate detection was performed
        AUTO_PROXY_FLAG_DETECTION_RUN = 0x00000004,
        // retured only from out-of-proc version if
        // WPAD is unresolvable but AutoConfig.js
        // from previous WPAD or DHCP/DNS location
        // has been discovered
        AUTO_PROXY_FLAG_MIGRATED = 0x00000008,
        // returned only if result script (PAC file) came
        // from a static location such as DHCP or
        // user override
        AUTO_PROXY_FLAG_DONT_CACHE_PROXY_RESULT = 0x00000010,
        // out-of-proc version executed an init-only operation
        AUTO_PROXY_FLAG_CACHE_INIT_RUN = 0x00000020,
        // Indicates WPAD detection failed and was suspect
        AUTO_PROXY_FLAG_DETECTION_SUSPECT = 0x00000040
    }

    /// <summary>
    /// Implemented by the host so that it, not this library, decides whether the network counts as
    /// online.
    /// </summary>
    public interface IInpixRequestCB
    {
        /// <summary>
        /// 由外側環境通知網路是否可用狀態
        /// </summary>
        /// <returns></returns>
        bool IsRasOnline();
    }

    /// <summary>
    /// Sequential layout keeps dwOption before Value; CharSet.Auto marshals any strings as Unicode
    /// on Windows.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    [Obfuscation(Exclude = true)]
    internal struct INTERNET_PER_CONN_OPTION
    {
        internal InternetPerConnOptions dwOption;
        internal INTERNET_PER_CONN_VALUE Value;
    }
}
