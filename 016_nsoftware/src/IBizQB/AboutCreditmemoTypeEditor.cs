/*
 * Supplies a design-time property editor that shows a modal dialog with text obtained through
 * ibq42ba, or opens a web page under Mono instead; either way the edited value becomes an empty
 * string.
 */
using nsoftware.core;
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace nsoftware.IBizQB{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutCreditmemoTypeEditor : UITypeEditor{
		public override object EditValue(ITypeDescriptorContext context,  IServiceProvider provider,  object value){
			int sc = 0;
			String r = null;
			if (Type.GetType("Mono.Runtime") != null) {
				System.Diagnostics.Process.Start("http://www.vendor.example/?about-BB-mono");
				return "";
			}		
			try {
				r = ibq42ba.a('#', null, ref sc, ref r, false);
			} catch (Exception) {}
			// A nonzero sc from the call replaces the text with what ibq42ba.a returns for that
			// status.
			if (sc != 0) r = ibq42ba.a(sc);
			new ibq42f9(r).ShowDialog();
			return "";
		}


		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context){
			if (context != null && context.Instance != null)
				return UITypeEditorEditStyle.Modal;
			else
				return base.GetEditStyle(context);
		}
	}
}
