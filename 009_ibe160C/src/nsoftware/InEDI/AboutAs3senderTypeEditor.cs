using System;
using System.ComponentModel;
using System.Windows.Forms;
namespace nsoftware.InEDI {
	/// <summary>
	/// Editor of As3sender's About property in the designer; the value passed in is handed on to
	/// the base editor's be call with product number 93, which returns it unchanged.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutAs3senderTypeEditor : ibe160C.I {
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)  {
			// The same product number is used for the design key lookup in As3senderExtraValues.
			return be(93, context, provider, value);
		} //EditValue
		
	}
}
