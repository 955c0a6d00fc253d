/*
 * Type editor whose EditValue forwards its arguments, with the fixed value 787, to the inherited X
 * and returns its result.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox {
	[ComVisible(false)]
	public class AboutSamlreaderTypeEditor : sbx220w.n {
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return X(787, context, provider, value);
		}
	}
}
