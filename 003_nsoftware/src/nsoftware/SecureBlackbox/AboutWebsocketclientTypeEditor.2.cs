/*
 * Overrides EditValue so that each edit request is handed on to an inherited method along with a
 * fixed number.
 */
using sbx220w;
using System;

namespace nsoftware.SecureBlackbox
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutWebsocketclientTypeEditor : n
	{
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
		{
			// The three arguments go through unchanged, and the result of X is returned as is.
			return X(880, context, provider, value);
		}
	}
}
