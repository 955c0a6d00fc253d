/*
 * Provides a property-grid value editor whose EditValue passes the constant 92 and its context,
 * provider and value to the inherited be call and returns its result.
 */
using System;
using System.ComponentModel;


namespace nsoftware.InEDI {
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutAs2receiverTypeEditor : ibe160C.I {

	public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
	  return be(92, context, provider, value);
	}
  }
}
