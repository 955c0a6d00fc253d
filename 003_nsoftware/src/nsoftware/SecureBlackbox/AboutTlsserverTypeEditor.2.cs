/*
 * Design-time type editor that hands all value editing to the base class's ShowAbout method.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutTlsserverTypeEditor : sbx220w.UITypeEditor {
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Passes the fixed code 0x353 with the unchanged arguments, and its result becomes the
			// edited value.
			return base.ShowAbout(0x353, context, provider, value);
		}
	}
}
