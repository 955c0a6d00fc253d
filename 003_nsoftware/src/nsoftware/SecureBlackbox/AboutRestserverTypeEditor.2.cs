/*
 * Design-time value editor that forwards each EditValue call, with a fixed code, to an inherited
 * helper and returns its result.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Drawing.Design;

using sbx220w;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// The attribute hides this type from COM clients.
    /// </summary>
    [ComVisible(false)]
    public class AboutRestserverTypeEditor : n {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            return X(679, context, provider, value);
        }
    }
}
