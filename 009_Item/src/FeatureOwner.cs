namespace Item
{
    /// <summary>
    /// Features the main item switches by licence state; their names are the feature keys.
    /// </summary>
    internal enum FeatureOwner
    {
        LineChart
    }
}
