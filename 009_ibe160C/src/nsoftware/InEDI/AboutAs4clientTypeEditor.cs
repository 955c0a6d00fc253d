/*
 * Design-time value editor: EditValue forwards context, provider and value with a fixed number to
 * the inherited be call and returns its result.
 */
using ibe160C;
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Runtime.InteropServices;
namespace nsoftware.InEDI {
#region Code
[ComVisible(false)]
public class AboutAs4clientTypeEditor : ibe160C.I {
  public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
    return be(86, context, provider, value);}
}
#endregion
}
