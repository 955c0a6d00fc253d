using System;
using System.ComponentModel;


namespace nsoftware.InEDI {
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutAs2receiverTypeEditor : Internal.AboutEditorBase {

	public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
	  // Passes the same fixed code used by the receiver's license check.
	  return EditValue(92, context, provider, value);
	}
  }
}
