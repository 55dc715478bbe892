/*
 * Carries one upgrade event from the device: the progress stage reached, a system error code, the
 * upgrade result and the device MAC address. All four are fixed by the constructor because the
 * setters are private.
 */
using System;
using Fendavel.MSystemHlp.Container;
using Fendavel.MSystemHlp.OS;

namespace Fendavel.MSystemHlp.SELROLIA.Firmware
{
    ///<summary>
    /// Event Arguments class for Upgrade events of the device
    ///</summary>
    public class LEASpeedportFWUpgradeEventArgs : EventArgs
    {
        public LEASpeedportFWUpgradeEventArgs(HomeplugUpgradeProgress progress, SystemErrorCodes ec, LEAUpgradeResult res, MACAddress mac)
        {
            Progress = progress;
            Ec = ec;
            Result = res;
            Mac = mac;
        }

        public HomeplugUpgradeProgress Progress { get; private set; }

        public SystemErrorCodes Ec { get; private set; }

        public LEAUpgradeResult Result { get; private set; }

        public MACAddress Mac { get; private set; }
    }
}
