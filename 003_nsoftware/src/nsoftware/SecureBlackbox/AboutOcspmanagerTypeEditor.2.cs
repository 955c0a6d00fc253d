/*
 * Hides the class from COM and overrides EditValue so that its three arguments, with the fixed
 * number 267, go to inherited X.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	using sbx220w;
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutOcspmanagerTypeEditor : sbx220w.n
	{
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
		{
			return X(267, context, provider, value);
		}
	}
}
