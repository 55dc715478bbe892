namespace Item
{
    /// <summary>
    /// Features the internet gateway device item switches by view and licence state.
    /// </summary>
    internal static class FeatureNames
    {
        internal const string LineCharts = "LineCharts";
        internal const string BoxLog = "BoxLog";
        internal const string LicenseHintAndValidatoin = "LicenseHintAndValidatoin";
    }
}
