namespace NMRemoteCommand
{
    /// <summary>
    /// Pages of the connection manager program a PageChange command opens.
    /// </summary>
    public enum NMRemoteCommandPageID
    {
        ConnView = 1,
        ConnCnfNetw2,
        ConnectionNew,
        AccessError,
        NetwOverview,
        Shares,
        RouterCnfOverview,
        HotspotSearchConn,
        Status,
        HelpAndErrDiag,
        Settings,
        Bandwidth,
        HelpAndFAQ,
        InternetLinks,
        Secure,
        SystemDiag
    }
}
