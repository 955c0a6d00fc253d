/*
 * Provides a design-time type editor that passes all value editing to logic inherited from its
 * base class.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using sbx220w;

namespace nsoftware.SecureBlackbox
{
    /// <summary>
    /// Keeps this editor type hidden from COM clients.
    /// </summary>
    [ComVisible(false)]
    public class AboutPgpwriterTypeEditor : n
    {
        /// <summary>
        /// Returns whatever the inherited X yields for the fixed code 516 and the given context,
        /// provider and value.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            return X(516, context, provider, value);
        }
    }
}
