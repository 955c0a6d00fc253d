/*
 * Editor hook whose EditValue passes the context, provider and current value, plus the fixed
 * number 924, to the inherited method.
 */
using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using sbx220w;
namespace nsoftware.SecureBlackbox
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutSoapverifierTypeEditor : sbx220w.n
		{
		 	
		/// <summary>
		/// Adds nothing but the constant 924 and returns the base method's result unchanged.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) { return base.X(924, context, provider, value); } 
		}

}
