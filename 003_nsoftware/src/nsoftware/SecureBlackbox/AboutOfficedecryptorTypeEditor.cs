/*
 * Provides a design-time type editor whose EditValue passes its context, service provider and
 * value to the inherited X method with the number 816 and returns X's result.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing.Design;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	using sbx220w;

	#region AboutOfficedecryptorTypeEditor
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutOfficedecryptorTypeEditor : sbx220w.n {
		public override object EditValue(ITypeDescriptorContext context, 
				System.IServiceProvider provider, object value) {
					return base.X(816, context, provider, value);
		}
	}
	#endregion

}
