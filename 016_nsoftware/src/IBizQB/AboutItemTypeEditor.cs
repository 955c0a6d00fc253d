/*
 * Opens a modal dialog showing a message string when a property is edited at design time, and
 * always hands back an empty string as the new value. Under the Mono runtime it opens a fixed web
 * page instead of the dialog. The editor asks for modal editing only when it has a context with an
 * instance.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using nsoftware.core.j2cs;
using nsoftware.core;

namespace nsoftware.IBizQB {
	[ComVisible (false)]
	public class AboutItemTypeEditor : UITypeEditor {
		public override System.Object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, System.Object value) {
			// A one-element array, so its element can be passed by ref; a nonzero value afterward
			// triggers a second lookup that replaces the message.
			int[] stackid = {0};
			String myerr = null;
      // Detects Mono by looking for the Mono.Runtime type.
      if (System.Type.GetType("Mono.Runtime") != null) {
        System.Diagnostics.Process.Start("http://www.vendor.example/?about-BB-mono");
        return "";
      }
			try {
        myerr = ibq42ba.a(65, (System.Type)null, ref stackid[0], ref myerr, false);
			} catch (Exception) {}
			if (stackid[0] != 0)
        myerr = ibq42ba.a(stackid[0]);
      ibq42f9 displayValue = new ibq42f9(myerr);
      displayValue.ShowDialog();
			return "";
		}
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
			UITypeEditorEditStyle retVal;
			// Modal only when both the context and its Instance are non-null; otherwise the base
			// class decides.
			if ((context != null) && (context.Instance != null))
				retVal = UITypeEditorEditStyle.Modal;
			else
				retVal = base.GetEditStyle(context);
			return retVal;
		}
	}
}
