using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Context
{
    /// <summary>
    /// Chooses a view item's data template by the item's type; a type without a template of its
    /// own takes the one of its nearest base type, and an unknown item gets none.
    /// </summary>
    public sealed class CustomDataTemplateSelector : DataTemplateSelector
    {
        private readonly Dictionary<Type, DataTemplate> m_templates = new Dictionary<Type, DataTemplate>();

        /// <summary>
        /// A later template for the same type replaces the earlier one.
        /// </summary>
        public void AddDataTemplateForType(TypeDateTemplate typeDataTemplate)
        {
            m_templates[typeDataTemplate.Type] = typeDataTemplate.DataTemplate;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            for (Type type = item == null ? null : item.GetType(); type != null; type = type.BaseType)
            {
                DataTemplate template;
                if (m_templates.TryGetValue(type, out template))
                {
                    return template;
                }
            }
            return null;
        }
    }
}
