/*
 * Editor override whose EditValue hands the descriptor context, service provider and current
 * value, together with 88, to the inherited be method and returns that method's result unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.ComponentModel.Design;

namespace nsoftware.InEDI {
[System.Runtime.InteropServices.ComVisible(false)]
public class AboutOftpclientTypeEditor : ibe160C.I {
  public override object EditValue (ITypeDescriptorContext context, IServiceProvider provider, object value) {
    return be(88,context,provider,value);
  }
}

}
