/*
 * Receives the UPnP device finder's callbacks for asynchronous searches, logs each one and passes
 * it to UPnPHelper. UPnPHelper then raises a managed event on a new background thread. Each
 * callback returns S_OK straight away, whatever happens later with the notification. The #define
 * keeps the Debugout calls compiled in this file.
 */
#define DEBUG_OUT

using System.Diagnostics;

using Fendavel.MSystemHlp.OS;

namespace Fendavel.MSystemHlp.UPnP
{
    public class UPnPDeviceFinderCallback : IUPnPDeviceFinderCallback
    {
        // IUPnPDeviceFinderCallback interface implementation

        #region IUPnPDeviceFinderCallback Members

        HRESULT IUPnPDeviceFinderCallback.DeviceAdded(int lFindData, UPNPLib.IUPnPDevice pDevice)
        {
            // lFindData is the search id returned by CreateAsyncFind in
            // UPnPHelper.AsyncFindDevicesByType. Subscribers use it to tell concurrent searches
            // apart.
            Debugout(string.Format("DeviceAdded lFindData = {0}, UDN = {1}", lFindData, pDevice.UniqueDeviceName));
            UPnPHelper.RaiseDeviceAddedNotification(lFindData, pDevice);
            return HRESULT.S_OK;
        }

        HRESULT IUPnPDeviceFinderCallback.DeviceRemoved(int lFindData, string bstrUDN)
        {
            Debugout(string.Format("DeviceRemoved lFindData = {0}, UDN = {1}", lFindData, bstrUDN));
            UPnPHelper.RaiseDeviceRemovedNotification(lFindData, bstrUDN);
            return HRESULT.S_OK;
        }

        HRESULT IUPnPDeviceFinderCallback.SearchComplete(int lFindData)
        {
            Debugout(string.Format("SearchComplete lFindData = {0}", lFindData));
            UPnPHelper.RaiseSearchCompleteNotification(lFindData);
            return HRESULT.S_OK;
        }

        #endregion

        #region Debugout function

        /// <summary>
        /// The compiler drops calls to this method unless DEBUG_OUT is defined where they are made;
        /// the #define at the top of this file keeps them.
        /// </summary>
        [Conditional("DEBUG_OUT")]
        private static void Debugout(string str)
        { OutputHelper.WriteLine("UPnP:  DeviceFinderCb: " + str); }

        #endregion
    }
}
