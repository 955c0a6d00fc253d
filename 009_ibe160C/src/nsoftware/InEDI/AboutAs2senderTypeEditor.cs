/*
 * Forwards EditValue calls, with context, provider and value unchanged and the constant 91 added
 * in front, to the be method and returns its result.
 */
namespace nsoftware.InEDI {
  using System;
  using System.ComponentModel;
  using System.ComponentModel.Design;

  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutAs2senderTypeEditor : ibe160C.I {
    public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) {
      return be(91, context, provider, value);
    }
  }
}
