using System.Windows;
using System.Windows.Controls;
using Interfaces;
using Ninject;

namespace Context
{
    /// <summary>
    /// View context whose items show as the list entry of a list window.
    /// </summary>
    public sealed class ListViewContext : ViewContext
    {
        public ListViewContext(Style customStyle, object resource, [Named("DataTemplateSelectorForSummaryView")] DataTemplateSelector templateSelector)
            : base(customStyle, resource, templateSelector)
        {
        }

        public override IViewItem GetItem(IItem item, int layer)
        {
            return item.GetList(layer);
        }
    }
}
