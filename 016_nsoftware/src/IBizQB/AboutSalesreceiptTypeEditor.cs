/*
 * Design-time editor that opens a modal about dialog for a property instead of changing its value,
 * and returns an empty string to the designer either way. Under Mono it starts a browser process
 * instead of showing the dialog.
 */
using System.Diagnostics;
using System.Drawing.Design;
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;

namespace nsoftware.IBizQB {
[ComVisible(false)]
public class AboutSalesreceiptTypeEditor : UITypeEditor {
	public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
		int r_code = 0;
		String props = null;

		if(Type.GetType("Mono.Runtime") != null) {
			Process.Start("http://www.vendor.example/?about-BB-mono");
			return "";
		}
		// The first call fills props and may set r_code. A nonzero r_code replaces props with the
		// text that ibq42ba.a returns for that code.
		try { props = nsoftware.core.ibq42ba.a(42, null, ref r_code, ref props, false); } catch(Exception e){}
		if(r_code != 0) props = nsoftware.core.ibq42ba.a(r_code);

		new nsoftware.core.ibq42f9(props).ShowDialog();
		return "";

	}

	public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
		// Modal only when the designer supplies a live instance; otherwise the base style applies.
		if(context != null && context.Instance != null) return UITypeEditorEditStyle.Modal;
		return base.GetEditStyle(context);
	}
}
}
