/*
 * Overrides EditValue so that each call passes context, provider and value, plus the constant 811,
 * to X and returns its result.
 */
using System;

namespace nsoftware.SecureBlackbox {
	using System.Runtime.InteropServices;
	/// <summary>
	/// Keeps this class from being visible to COM clients.
	/// </summary>
	[ComVisibleAttribute(false)]
	public class AboutOfficesignerTypeEditor : sbx220w.n {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) {return X(811,context,provider,value);}
	}
}
