using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Interfaces;

namespace Context
{
    /// <summary>
    /// Common part of the view contexts: the window style and the template selector a window uses,
    /// and the view items it shows, each built by the context's choice of the item's views.
    /// </summary>
    public abstract class ViewContext : IViewContext
    {
        private readonly Style m_customStyle;
        private readonly DataTemplateSelector m_templateSelector;

        /// <summary>
        /// resource is the binding's resource argument; the templates come from the selector.
        /// </summary>
        protected ViewContext(Style customStyle, object resource, DataTemplateSelector templateSelector)
        {
            m_customStyle = customStyle;
            m_templateSelector = templateSelector;
        }

        public abstract IViewItem GetItem(IItem item, int layer);

        public List<IViewItem> GetViewItems(int layer, IItemProvider provider)
        {
            return GetViewItems(layer, provider, item => true);
        }

        public List<IViewItem> GetViewItems(int layer, IItemProvider provider, Predicate<IItem> pred)
        {
            return provider.GetItems().Where(item => pred(item)).Select(item => GetItem(item, layer)).ToList();
        }

        public DataTemplateSelector GetTemplateSelector()
        {
            return m_templateSelector;
        }

        public Style GetWindowStyle()
        {
            return m_customStyle;
        }
    }
}
