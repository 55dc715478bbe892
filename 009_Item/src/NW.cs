namespace Item
{
    /// <summary>
    /// Command and feature names of the network device views; the commands are the ones the
    /// router views register.
    /// </summary>
    internal static class NW
    {
        internal static class Commands
        {
            internal const string Pin = "pin";
            internal const string ShowContent = "show content";
            internal const string OpenShares = "open shares";
            internal const string OpenMedia = "open media";
            internal const string OpenWeb = "open webinterface";
            internal const string ContextMenuPreparation = "prepare context menu";
        }

        internal static class FeatureNames
        {
            internal const string LineCharts = Item.FeatureNames.LineCharts;
        }
    }
}
