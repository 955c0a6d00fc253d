/*
 * Design-time editor whose EditValue passes its context, provider and value to the inherited be
 * helper with code 17.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing.Design;
using System.ComponentModel;
namespace nsoftware.InEDI
{
	[
	ComVisible(false)
	]
	public class AboutFtpTypeEditor : ibe160C.I
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			return be(17, context, provider, value);
		}
	}
}
