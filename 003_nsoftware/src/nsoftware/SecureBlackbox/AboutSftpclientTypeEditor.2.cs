/*
 * Design-time type editor that forwards value edits, with their context, service provider and
 * current value plus a fixed code, to the inherited X method.
 */
namespace nsoftware.SecureBlackbox {
using System;

using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using System.Runtime.InteropServices;
[System.Runtime.InteropServices.ComVisible(false)]public class AboutSftpclientTypeEditor : sbx220w.n {
	public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
	{
		return X(801, context, provider, value);
	}

}
}
