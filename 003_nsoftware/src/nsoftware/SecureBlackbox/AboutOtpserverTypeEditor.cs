using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using sbx220w;

namespace nsoftware.SecureBlackbox
{
    /// <summary>
    /// Provides a user interface for viewing information about the control.
    /// </summary>
    [ComVisible(false)]
    public class AboutOtpserverTypeEditor : n
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The 202 passed here is the same value Otpserver passes to f.L and f.S.
            return X(202, context, provider, value);
        }

    }
}
