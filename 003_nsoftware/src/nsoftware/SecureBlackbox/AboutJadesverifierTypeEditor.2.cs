/*
 * Serves as the design-time editor for an about property. EditValue passes the context, the
 * service provider, the current value and the constant 832 to the inherited X method, and returns
 * what X gives back.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Microsoft.Win32;

using System.Drawing.Design;


using sbx220w;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Displays the ellipsis for the about property.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutJadesverifierTypeEditor : n {
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			return X(832, context,provider,value);
		}
	}
}
