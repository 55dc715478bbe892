using Interfaces;
using Fendavel.CommonUtils;
using System.Windows.Forms;
using Utilities.Internal;

namespace Utilities
{
	public sealed class ScreenPlacementHelper : IScreenHelper
	{
		private ITrace tracer;

		public ScreenPlacementHelper(ITraceFactory tFactory)
		{
			tracer = tFactory.GetDebugTracer();
		}
		/// <summary>
		/// Works in physical pixels against the primary screen's working area, which leaves out the
		/// taskbar. Width and height are cut to int before use. Alignments other than Left and
		/// Right leave x and y as passed in.
		/// </summary>
		private void CalculatePosition(ToolbarAlignment alignment, double width, double height, ref double x, ref double y)
		{
			tracer.Writeline("" + StringTable.Get(1) + width + StringTable.Get(78) + height);
			System.Windows.Forms.Screen primaryScreen = System.Windows.Forms.Screen.PrimaryScreen;
			tracer.Writeline("" + StringTable.Get(109) + primaryScreen.WorkingArea.X + StringTable.Get(230) + primaryScreen.WorkingArea.Width);
			if (alignment == ToolbarAlignment.Right)
			{
				x = primaryScreen.WorkingArea.X + primaryScreen.WorkingArea.Width - (int)width;
				// Centres the toolbar vertically. Integer division rounds toward zero: an area
				// height of 1040 and a toolbar height of 301 give an offset of 369.
				y = primaryScreen.WorkingArea.Y + (primaryScreen.WorkingArea.Height - (int)height) / 2;
			}
			else if (alignment == ToolbarAlignment.Left)
			{
				x = primaryScreen.WorkingArea.X;
				y = primaryScreen.WorkingArea.Y + (primaryScreen.WorkingArea.Height - (int)height) / 2;
			}
			// A toolbar taller than the working area gets a negative offset. Clamping keeps its
			// top edge from going above the area's top.
			if (y < primaryScreen.WorkingArea.Y)
			{
				y = primaryScreen.WorkingArea.Y;
			}
			tracer.Writeline("" + StringTable.Get(311) + x + StringTable.Get(374) + y);
		}
		public void GetToolbarPositionLeftDIP(double dpiX, double dpiY, double toolbarWidth, double toolbarHeight, ref double xpos, ref double ypos)
		{
			GetToolbarPositionDIP(ToolbarAlignment.Left, dpiX, dpiY, toolbarWidth, toolbarHeight, ref xpos, ref ypos);
		}
		public void GetToolbarPositionRightDIP(double dpiX, double dpiY, double toolbarWidth, double toolbarHeight, ref double xpos, ref double ypos)
		{
			GetToolbarPositionDIP(ToolbarAlignment.Right, dpiX, dpiY, toolbarWidth, toolbarHeight, ref xpos, ref ypos);
		}
		/// <summary>
		/// Converts DIP to pixels, places the toolbar, then converts back. At dpiX 144, a width of
		/// 100 DIP becomes 150 px, and a pixel x of 1770 becomes 1180 DIP. A dpi of zero gives an
		/// infinite size.
		/// </summary>
		public void GetToolbarPositionDIP(ToolbarAlignment alignment, double dpiX, double dpiY, double toolbarWidth, double toolbarHeight, ref double xpos, ref double ypos)
		{
			double widthPixels = toolbarWidth * dpiX / 96.0;
			double heightPixels = toolbarHeight * dpiY / 96.0;
			double xPixels = 0.0;
			double yPixels = 0.0;
			this.CalculatePosition(alignment, widthPixels, heightPixels, ref xPixels, ref yPixels);
			xpos = xPixels * (96.0 / dpiX);
			ypos = yPixels * (96.0 / dpiY);
			tracer.Writeline("" + StringTable.Get(389) + xpos + StringTable.Get(374) + ypos);
		}
		public int GetPrimaryScreenWorkingAreaWidth()
		{
			return System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;
		}
		public int GetPrimaryScreenWorkingAreaHeight()
		{
			return System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;
		}
		/// <summary>
		/// Uses the full screen bounds rather than the working area, converted to DIP.
		/// </summary>
		public double GetScreenHeight(double dpiY)
		{
			return System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height * (96.0 / dpiY);
		}
	}
}
