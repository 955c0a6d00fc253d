using System;
using System.ComponentModel;
using System.Windows.Forms;
namespace nsoftware.InEDI {
	/// <summary>
	/// Editor that opens the about box for As3sender in the designer; the value passed in is handed
	/// on to the base ShowAbout call.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutAs3senderTypeEditor : ibe160C.I {
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)  {
			// The same product number is used for the design key lookup in As3senderExtraValues.
			return be(93, context, provider, value);
		} //EditValue
		
	}
}
