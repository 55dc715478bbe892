namespace Fendavel.ServiceIF._Service_
{
    /// <summary>
    /// Messages of the exceptions the service control throws.
    /// </summary>
    internal static class DataResources
    {
        internal static string ServiceNotFound { get { return "The connection service was not found."; } }
        internal static string ExceptionDuringRegister { get { return "Registering with the connection service failed."; } }
        internal static string ClientRejected { get { return "The connection service rejected the client."; } }
        internal static string SelectMaskException { get { return "Selecting the object mask failed."; } }
        internal static string SelectMaskNotSatisfied { get { return "The connection service did not accept the object mask."; } }
        internal static string StartScanException { get { return "Starting the scan failed."; } }
        internal static string StopScanException { get { return "Stopping the scan failed."; } }
        internal static string SetMacFilterException { get { return "Setting the user infos failed."; } }
        internal static string SendRestartCommandException { get { return "Sending the command to the connection service failed."; } }
        internal static string LEAUpgrade { get { return "Starting the firmware upgrade failed."; } }
        internal static string OnlineCheck { get { return "Setting the online check parameters failed."; } }
    }
}
