/*
 * Chooses the toolbar image for the current wide and local network types, checking them in a fixed
 * order: WLAN, then SIT, then the cellular types, then LAN, and otherwise NO_IMAGE.
 */
using Interfaces;
using Fendavel.Transferrate;

namespace View.Helper {

    public sealed class ConnectionTypeImageSelector {

        public ImagesEnum GetImage(WideAreaNetworkType wideType, LocalAreaNetworkType localType) {
            if (wideType == WideAreaNetworkType.WLAN) {
                return ImagesEnum.WLAN;
            } else if (localType == LocalAreaNetworkType.SIT) {
                return ImagesEnum.SIT;
            }
            // Wide area networks should override local area networks.
            if (wideType == WideAreaNetworkType.GPRS_EGPRS || wideType == WideAreaNetworkType.W_CDMA 
                || wideType == WideAreaNetworkType.HSxPA) {
                return ImagesEnum.GPRS;
            } else if (localType == LocalAreaNetworkType.LAN) {
                return ImagesEnum.LAN;
            }
            return ImagesEnum.NO_IMAGE;
        }
    }
}
