/*
 * A design-time type editor whose EditValue passes the context, provider and value, with the fixed
 * code 24, to be.
 */
using System;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Drawing.Design;

namespace nsoftware.InEDI {
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutPopTypeEditor : ibe160C.I {
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value){ return be(24, context, provider, value);}
  }
}
