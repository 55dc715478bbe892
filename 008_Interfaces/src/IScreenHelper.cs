/*
 * Computes the toolbar position for left or right docking in device-independent pixels from the
 * DPI and toolbar size, writing it into the ref x and y, and returns the screen height.
 */
using Fendavel.CommonUtils;
using System;
using System.Windows;

namespace Interfaces
{
    public interface IScreenHelper
    {
        void GetToolbarPositionLeftDIP(double dpiX, double dpiY, double toolbarWidth, double toolbarHeight, ref double xpos, ref double ypos);
        void GetToolbarPositionRightDIP(double dpiX, double dpiY, double toolbarWidth, double toolbarHeight, ref double xpos, ref double ypos);
        Double GetScreenHeight(double dpiY);
    }
}
