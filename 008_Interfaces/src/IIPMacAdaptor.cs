/*
 * Serves lists of device, router, gateway device and share data, with Data_Changed marking new
 * data. Handlers can subscribe to a router's transfer rates by its Guid and read the cached rates.
 * SourceResetted marks a source reset.
 */
using System;
using System.Collections.Generic;

namespace Interfaces
{
    public interface IIPMacAdaptor
    {
        event EventHandler Data_Changed;
        List<NWDData> GetNWDData();
        List<RouterNWDData> GetRouterNWDData();
        List<IGDNWDData> GetIGDNWDData();
        List<ShareData> GetShareData();

        void RegisterForRouterTransferrate(BwInfoHandler handler, Guid routerID);
        List<TransferRate> GetCachedRouterTransferRateEntries(Guid routerID);

        event EventHandler SourceResetted;
        void Unregister(Guid routerID, BwInfoHandler handler);
        NWDData GetNWDData(Guid id);
    }
}
