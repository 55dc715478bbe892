using System;
using System.Windows;

namespace Context
{
    /// <summary>
    /// The data template a CustomDataTemplateSelector gives to the view items of one type.
    /// </summary>
    public sealed class TypeDateTemplate
    {
        public TypeDateTemplate(Type type, DataTemplate dataTemplate)
        {
            Type = type;
            DataTemplate = dataTemplate;
        }

        public Type Type { get; private set; }

        public DataTemplate DataTemplate { get; private set; }
    }
}
