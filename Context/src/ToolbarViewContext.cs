using System.Windows;
using System.Windows.Controls;
using Interfaces;
using Ninject;

namespace Context
{
    /// <summary>
    /// View context of the toolbar: each item shows as its tile.
    /// </summary>
    public sealed class ToolbarViewContext : ViewContext, IToolbarViewContext
    {
        private readonly DataTemplateSelector m_hiddenTemplateSelector;

        public ToolbarViewContext(Style customStyle, object resource, [Named("DataTemplateSelectorForCompactView")] DataTemplateSelector templateSelector)
            : base(customStyle, resource, templateSelector)
        {
            // The collapsed toolbar keeps the tiles; its strip width cuts them.
            m_hiddenTemplateSelector = templateSelector;
        }

        public override IViewItem GetItem(IItem item, int layer)
        {
            return item.GetKachel(layer);
        }

        public DataTemplateSelector GetHiddenTemplateSelector()
        {
            return m_hiddenTemplateSelector;
        }
    }
}
