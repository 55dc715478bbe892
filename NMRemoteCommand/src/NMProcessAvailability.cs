namespace NMRemoteCommand
{
    /// <summary>
    /// State of the connection manager program. Its users name it in several words; the words
    /// for one state share its value, as the users treat them: without the program the lists
    /// offer its installer (Installed) and the tile shows it not available. NMInteraction reports
    /// NotInstalled, NotRunning and Running; the others are states the program itself would have
    /// to tell.
    /// </summary>
    public enum NMProcessAvailability
    {
        Undefiend = 0,
        NotInstalled,
        ProcessIsStopped = NotInstalled,
        Installed = NotInstalled,
        NotAvailable = NotInstalled,
        NotRunning,
        Detected = NotRunning,
        NoProcessRunning = NotRunning,
        Starting,
        Running,
        ProcessIsReady = Running,
        WrongVersion,
        RunningWithProgressMessage,
        RunningWithSessionTimeoutMessage
    }
}
