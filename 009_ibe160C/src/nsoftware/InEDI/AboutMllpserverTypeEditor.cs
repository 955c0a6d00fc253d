/*
 * Design-time value editor: EditValue passes the number 82 with the context, provider and value to
 * the inherited be method and returns its result unchanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Runtime.InteropServices;
namespace nsoftware.InEDI {
	// Editor
	[ComVisible(false)]
	public class AboutMllpserverTypeEditor : ibe160C.I
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) 
		{
			return be(82, context, provider, value);
		}
	}
}
