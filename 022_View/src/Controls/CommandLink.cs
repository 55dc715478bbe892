using System.Windows.Controls;

namespace View.Controls
{
    /// <summary>
    /// Link-like button of the list window's licence hint; it runs its Command (the window) with
    /// its CommandParameter when clicked.
    /// </summary>
    public sealed class CommandLink : Button
    {
    }
}
