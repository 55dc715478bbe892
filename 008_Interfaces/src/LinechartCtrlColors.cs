using System.Windows.Media;

namespace Interfaces
{
    /// <summary>
    /// Line colours of the transfer rate charts.
    /// </summary>
    public static class LinechartCtrlColors
    {
        public static readonly Color Upload = Colors.Red;

        public static readonly Color Download = Colors.Green;
    }
}
