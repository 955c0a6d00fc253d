/*
 * Design-time property editor whose EditValue hands the context, service provider, current value
 * and the fixed number 95 to the inherited be method, returning its result.
 */
using ibe160C;
namespace nsoftware.InEDI {
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

[System.Runtime.InteropServices.ComVisible(false)]
public class AboutAs1senderTypeEditor : I {
	public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) // Implements UITypeEditor.EditValue
	{
		return be(95, context, provider, value);
	}
}
} // nsoftware.InEDI
