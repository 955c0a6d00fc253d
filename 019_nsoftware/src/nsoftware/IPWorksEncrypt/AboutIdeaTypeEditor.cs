/*
 * Type editor that answers EditValue by passing the fixed number 65, with the context, provider
 * and value, to inherited e.
 */
using System;
using System.ComponentModel;

namespace nsoftware.IPWorksEncrypt
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AboutIdeaTypeEditor : ipc200E.x
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            return e(65, context, provider, value);
        }

        public AboutIdeaTypeEditor()
        {
        }
    }
}
