using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace MibParsing
{
    /// <summary>Design-time "About" editor of the components: the value is left as it is.</summary>
    public class TypeEditorBase : UITypeEditor
    {
        internal object c(int product, ITypeDescriptorContext context, IServiceProvider provider, object value) { return value; }
        internal object EditAboutValue(int product, ITypeDescriptorContext context, IServiceProvider provider, object value) { return c(product, context, provider, value); }
        internal object EditValue(int product, ITypeDescriptorContext context, IServiceProvider provider, object value) { return c(product, context, provider, value); }
    }
}
