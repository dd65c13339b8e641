/*
 * Base class for converters that are also markup extensions, so XAML can use the converter
 * instance inline.
 */
namespace WordExpander.Common
{
    using System;
    using System.Windows.Markup;

    public abstract class BaseConverter : MarkupExtension
    {
        protected BaseConverter()
            : base()
        {
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
