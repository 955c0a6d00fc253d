/*
 * Serves as a modal design-time editor that shows an about dialog. On Mono it opens an external
 * page and skips the dialog. Otherwise it fetches text from ibq42ba.a, swaps in a status message
 * if a status comes back, and shows it in ibq42f9.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using nsoftware.core;
#pragma warning disable 1591

namespace nsoftware.IBizQB
{

	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutAdjustinventoryTypeEditor : UITypeEditor {
		public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)  {
            int status = 0;
			// Mono is detected by whether the Mono.Runtime type can be resolved.
			if (Type.GetType("Mono.Runtime") != null) {
				System.Diagnostics.Process.Start("http://www.nsoftware.com/?about-BB-mono");
				return "";
			}
			string skin=null;
			try {
           skin = ibq42ba.a(94,(Type)null,ref status, ref skin, false);
			} catch (Exception) { }

			// A nonzero status replaces any fetched text with the string ibq42ba.a maps from that
			// status.
			if (status != 0) {
				skin = ibq42ba.a(status);
			}
			new ibq42f9(skin).ShowDialog();
			return "";
      	}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
			// Modal editing applies only when an object instance is being edited.
			if (context != null && context.Instance != null) {
				return UITypeEditorEditStyle.Modal;
			}
			else {
        		return base.GetEditStyle(context);
			}
		}

 	}
}
