using System;
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox {
#if !FORMCONTROL
    [System.Runtime.InteropServices.ComVisible(false)]
#endif
    public class AboutAuthenticodeverifierTypeEditor : sbx220w.n {

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) { return X(217, context, provider, value); }
    }
}
