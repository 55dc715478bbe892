/*
 * Adds a second WPF DataTemplateSelector getter to the IViewContext contract.
 */
using System.Windows.Controls;

namespace Interfaces
{
    public interface IToolbarViewContext : IViewContext
    {
        DataTemplateSelector GetHiddenTemplateSelector();
    }
}
