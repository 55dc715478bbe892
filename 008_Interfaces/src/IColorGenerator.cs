/*
 * Hands out a sequence of colors, as Color or brush, which Reset restarts.
 */
using Common;
using System.Windows.Media;

namespace Interfaces
{
    public interface IColorGenerator
    {
        void Reset();
        Color GetNextColor();
        SolidColorBrush GetNextSolidColorBrush();
    }
}
