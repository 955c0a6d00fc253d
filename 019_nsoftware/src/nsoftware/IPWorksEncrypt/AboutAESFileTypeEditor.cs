using System;
using System.ComponentModel;

namespace nsoftware.IPWorksEncrypt
{
    /// <summary>The About editor of AESFile (written like the other About editors, with the component's code 89).</summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AboutAESFileTypeEditor : ipc200E.x
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            return e(89, context, provider, value);
        }
    }
}
