/*
 * Overrides EditValue so that every edit request goes to the base class method X, together with
 * the constant 262.
 */
namespace nsoftware.SecureBlackbox {
	using System;
	using System.Runtime.InteropServices;
	using sbx220w;
	
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutCertificatestorageTypeEditor : sbx220w.n {
		
		public override System.Object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, System.Object value) {
			// The arguments pass through unchanged, and whatever X returns becomes the edited
			// value.
			return base.X(262, context, provider, value);
		}
	}
}
