namespace Interfaces
{
    /// <summary>
    /// Vertical place of a view item: top of its window, offset of the item in the window and the
    /// item's height.
    /// </summary>
    public sealed class TopHeight
    {
        public double TopOfWindow { get; set; }

        public double BorderAndTopToWindow { get; set; }

        public double HeightOfViewItem { get; set; }
    }
}
