namespace System.Windows.Media
{
    /// <summary>Test-only stand-in for WPF's SolidColorBrush, the type of the Brushes.</summary>
    public sealed class SolidColorBrush : Brush
    {
    }

    /// <summary>Test-only stand-in for WPF's Brushes: the colours the CPU chart lines take.</summary>
    public static class Brushes
    {
        public static SolidColorBrush DodgerBlue { get { return null; } }
        public static SolidColorBrush OrangeRed { get { return null; } }
        public static SolidColorBrush ForestGreen { get { return null; } }
        public static SolidColorBrush Goldenrod { get { return null; } }
        public static SolidColorBrush MediumOrchid { get { return null; } }
        public static SolidColorBrush Teal { get { return null; } }
        public static SolidColorBrush SlateGray { get { return null; } }
        public static SolidColorBrush Crimson { get { return null; } }
    }
}
