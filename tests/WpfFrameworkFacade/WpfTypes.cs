namespace System.Windows.Controls
{
    /// <summary>
    /// Test-only: WPF's context menu and template selector, named in IInteraction's and IViewContext's signatures.
    /// </summary>
    public class ContextMenu
    {
    }

    public class DataTemplateSelector
    {
    }
}

namespace System.Windows
{
    /// <summary>
    /// Test-only: WPF's style, named in IViewContext's signatures.
    /// </summary>
    public class Style
    {
    }
}
