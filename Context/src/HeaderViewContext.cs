using System.Windows;
using System.Windows.Controls;
using Interfaces;
using Ninject;

namespace Context
{
    /// <summary>
    /// View context of a list window's header: the provider's header item shows as its header
    /// view; a provider without a header item gives no view item.
    /// </summary>
    public sealed class HeaderViewContext : ViewContext
    {
        public HeaderViewContext(Style customStyle, object resource, [Named("DataTemplateSelectorForHeaderView")] DataTemplateSelector templateSelector)
            : base(customStyle, resource, templateSelector)
        {
        }

        public override IViewItem GetItem(IItem item, int layer)
        {
            if (item == null)
            {
                return null;
            }
            return item.GetHeader(layer);
        }
    }
}
