/*
 * A design-time type editor that forwards EditValue, with all its arguments plus a fixed number,
 * to the inherited X method.
 */
namespace nsoftware.SecureBlackbox {
	using System;
	using System.ComponentModel;

	using sbx220w;
	
	using System.Drawing.Design;
	
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutCadessignerTypeEditor : sbx220w.n {
		public override System.Object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, System.Object value) {
			// Whatever X returns is passed back unchanged as the edited value.
			return X(281,context,provider,value);
		}
	}
}
