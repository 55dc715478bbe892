using System.Runtime.InteropServices;

namespace Fendavel.MSystemHlp.OS
{
    /// <summary>
    /// The ole32 PROPVARIANT function PropVariant calls; written from that call.
    /// </summary>
    internal static class PropVariantNativeMethods
    {
        [DllImport("ole32.dll")]
        internal static extern HRESULT PropVariantClear(ref PropVariant pvar);
    }
}
