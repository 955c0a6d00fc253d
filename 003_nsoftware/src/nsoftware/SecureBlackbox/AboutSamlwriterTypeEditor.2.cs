/*
 * Type editor whose EditValue passes context, provider and value, along with the constant 788, to
 * the inherited X and returns the result.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
namespace nsoftware.SecureBlackbox {
	[ComVisible(false)]
	public class AboutSamlwriterTypeEditor : sbx220w.n {
		public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) { return X(788, context, provider, value); }
	}
}
