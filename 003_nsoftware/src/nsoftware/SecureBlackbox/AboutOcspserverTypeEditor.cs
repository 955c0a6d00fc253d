/*
 * Overrides EditValue to pass the context, provider and current value unchanged to the inherited
 * X, together with the fixed code 915.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using sbx220w;

namespace nsoftware.SecureBlackbox {
	[ComVisible(false)]
	public class AboutOcspserverTypeEditor : sbx220w.n {
		public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
			return X(915, context, provider, value);
		}
	}
}
