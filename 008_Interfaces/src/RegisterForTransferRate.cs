/*
 * Transfer-rate handlers register with a source, optionally with upload and download normalizers,
 * plus a tracer, an error callback and a name. Unregistering takes the same handler and returns a
 * bool. The cached variant can also replay the stored rates on a handler, clear them, or return
 * them as a list.
 */
using Fendavel.CommonUtils;
using System;
using System.Collections.Generic;

namespace Interfaces
{
    public interface IRegisterForTransferRate : IDisposable
    {
        void RegisterWithSource(BwInfoHandler handler, ITrace tracer, ErrorDelegate onError, string Name);
        void RegisterWithSource(BwInfoHandler handler, ITrace tracer, Normalizer uploadNormalizer, Normalizer downloadNormalizer, ErrorDelegate onError, string Name);
        bool UnregisterFromSource(BwInfoHandler handler);
        event EventHandler SourceResetted;
    }


    public interface IRegisterForTransferRateWithCache : IDisposable, IRegisterForTransferRate
    {
        void ReplayCacheEntriesOnHandler(BwInfoHandler handler);
        void ClearCache();
        List<TransferRate> GetCachedRates();
    }
}
