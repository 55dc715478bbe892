namespace System.Windows.Media
{
    /// <summary>Test-only stand-in for WPF's Brush, which chart lines (IChartLine.Color) hold.</summary>
    public abstract class Brush
    {
    }
}
