/*
 * Type editor that answers EditValue by passing the fixed number 57, with the context, provider
 * and value, to inherited e.
 */
using System;
using System.ComponentModel;

namespace nsoftware.IPWorksEncrypt
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AboutCertmgrTypeEditor : ipc200E.x
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            return e(57, context, provider, value);
        }

        public AboutCertmgrTypeEditor()
        {
        }
    }
}
