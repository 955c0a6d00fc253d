/*
 * A design-time property editor that opens a modal dialog, or starts an external process instead
 * when running on Mono. The dialog's text comes from a core call, with an error-code lookup
 * replacing it when that call reports a failure. Either way, the edited value is set to an empty
 * string.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using nsoftware.core;
using nsoftware.IBizQB;

namespace nsoftware.IBizQB
{
	[ComVisible(false)]
	public class AboutTimetrackingTypeEditor : UITypeEditor
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			int errorCode = 0;
			string returnCode = null;

			// Check for the Mono Runtime and open the site about page if it exists
			if (Type.GetType("Mono.Runtime") != null)
			{
				System.Diagnostics.Process.Start("http://www.vendor.example/?about-BB-mono");
				return "";
			}

			// Any exception is ignored. A nonzero errorCode set through ref then replaces the
			// text.
			try
			{
				returnCode = nsoftware.core.ibq42ba.a(68, null, ref errorCode, ref returnCode, false);
			}
			catch (Exception)
			{ 	}
			if (errorCode != 0)
				returnCode = nsoftware.core.ibq42ba.a(errorCode);

			nsoftware.core.ibq42f9 aboutForm = new nsoftware.core.ibq42f9(returnCode);
			// Blocks until the dialog is closed.
			aboutForm.ShowDialog();

			return "";
		}

		/// <summary>
		/// Modal is returned only when both the context and its Instance exist, so the property
		/// grid offers an ellipsis button. Otherwise the base default applies.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if ((context != null) && (context.Instance != null))
				return UITypeEditorEditStyle.Modal;

			return base.GetEditStyle(context);
		}
	}
}
