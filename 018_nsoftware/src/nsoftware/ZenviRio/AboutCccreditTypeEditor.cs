/*
 * Property-grid type editor whose editing is handed entirely to an inherited base-class helper.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using App.Transactions;
namespace nsoftware.ZenviRio {
[System.Runtime.InteropServices.ComVisible(false)]
  public class AboutCccreditTypeEditor : TypeEditorBase {
    public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
      // The inherited call's result is returned unchanged as the edited value.
      return base.p(34, context, provider, value);
    } 
  }
}
