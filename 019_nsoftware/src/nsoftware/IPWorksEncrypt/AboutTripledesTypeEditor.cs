/*
 * Type editor that answers EditValue by passing the fixed number 29, with the context, provider
 * and value, to inherited e; its static CharTable is one array shared by every instance.
 */
using System;
using System.ComponentModel;

namespace nsoftware.IPWorksEncrypt
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AboutTripledesTypeEditor : ipc200E.x
    {
        internal static char[] CharTable;

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            return e(29, context, provider, value);
        }

        public AboutTripledesTypeEditor()
        {
        }
    }
}
