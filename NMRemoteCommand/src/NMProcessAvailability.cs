namespace NMRemoteCommand
{
    /// <summary>
    /// State of the connection manager program. Its users name it in several words; the words
    /// for one state share its value. NMInteraction reports NotInstalled, NotRunning, Starting
    /// and Running; the others are states the program itself would have to tell.
    /// </summary>
    public enum NMProcessAvailability
    {
        Undefiend = 0,
        NotInstalled,
        ProcessIsStopped = NotInstalled,
        NotRunning,
        Detected = NotRunning,
        NoProcessRunning = NotRunning,
        Starting,
        Running,
        ProcessIsReady = Running,
        Installed,
        WrongVersion,
        NotAvailable,
        RunningWithProgressMessage,
        RunningWithSessionTimeoutMessage
    }
}
