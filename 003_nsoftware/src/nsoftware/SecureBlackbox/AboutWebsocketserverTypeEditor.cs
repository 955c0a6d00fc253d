/*
 * Design-time type editor whose EditValue passes its three arguments, with the fixed number 879,
 * to the inherited X and returns X's result.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using nsoftware.SecureBlackbox;
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox {
	[ComVisible(false)]
	public class AboutWebsocketserverTypeEditor : sbx220w.n {


		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return X(879, context, provider, value);
		}
	}
}
