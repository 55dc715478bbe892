namespace A
{
    /// <summary>
    /// The items' hidden string table; each entry stands as its number. The named entries are
    /// entries of the same table, each under the number its other callers pass.
    /// </summary>
    internal static class SN
    {
        public static string A(int n)
        {
            return n.ToString();
        }

        internal static readonly string CmdShowSubwindow = A(98);
        internal static readonly string CmdShowContextMenu = A(216);
        internal static readonly string CmdPin = A(253);
        internal static readonly string CmdUnPin = A(439);
        internal static readonly string HardDriveHeaderContent = A(85);
        internal static readonly string HardDriveKachelContent = A(203);
        internal static readonly string HardDriveListContent = A(9209);

        /// <summary>
        /// The keys CPUItem registers its content and tile charts under.
        /// </summary>
        internal const string CPULineChart = "ChartBinding";
        internal const string CPUKachelContent = "ChartKachelBinding";

        internal const string LinechartCtrl = "LinechartCtrl";
        internal const string LblTransferRateSpeed = "LblTransferRateSpeed";
        internal const string LblLine01 = "LblLine01";
        internal const string v0VstrUnicode = "0";
        internal const string v100VstrUnicode = "100";
    }
}
