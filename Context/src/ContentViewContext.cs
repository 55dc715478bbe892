using System.Windows;
using System.Windows.Controls;
using Interfaces;
using Ninject;

namespace Context
{
    /// <summary>
    /// View context whose items show as the detail content of a list window.
    /// </summary>
    public sealed class ContentViewContext : ViewContext
    {
        public ContentViewContext(Style customStyle, object resource, [Named("DataTemplateSelectorForDetailView")] DataTemplateSelector templateSelector)
            : base(customStyle, resource, templateSelector)
        {
        }

        public override IViewItem GetItem(IItem item, int layer)
        {
            return item.GetContent(layer);
        }
    }
}
