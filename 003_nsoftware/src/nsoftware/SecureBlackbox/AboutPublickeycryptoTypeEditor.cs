/*
 * Shows a design-time editor for the About property of the public-key crypto component by passing
 * the context, provider, value and the constant 405 to the base class's X method.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox {
    [ComVisible(false)]
    public class AboutPublickeycryptoTypeEditor : sbx220w.n {
        public AboutPublickeycryptoTypeEditor() {
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            return base.X(405, context, provider, (object)value);
        }
    }
}
