using System;
using System.ComponentModel;

namespace nsoftware.IPWorksEncrypt
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AboutSalsa20TypeEditor : ipc200E.x
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Same forwarding as the other About editors, with this component's own code.
            return e(85, context, provider, value);
        }

        public AboutSalsa20TypeEditor()
        {
        }
    }
}
