/*
 * Design-time property editor that, when opened, shows a message dialog, or under the Mono runtime
 * opens a web page through the process class instead, and returns an empty string as the edited
 * value.
 */
namespace nsoftware.IBizQB
{
	using System;
	using System.Windows.Forms;
	using System.Drawing.Design;
	using System.ComponentModel;
	using System.Runtime.InteropServices;

	using nsoftware.core;

	[ComVisible(false)]
	public class AboutBillTypeEditor : UITypeEditor
	{
		public override System.Object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
		{
			int retcode = 0;
			string message = null;
			Type monoruntime = Type.GetType("Mono.Runtime");
			
			if (monoruntime != null) //mono doesn't support windows forms, open the web page through the process class
			{
				System.Diagnostics.Process.Start("http://www.product-info.example/?about-BB-mono");
			} else {
				try
				{
					// Exceptions from the lookup are swallowed, so the dialog still opens; a
					// nonzero retcode then replaces the message with the text for that code.
					message = ibq42ba.a(72, null, ref retcode, ref message, false);
				}
				catch(Exception) 
				{
				}
			
				if (retcode != 0)
				{
					message = ibq42ba.a(retcode);
				}
				ibq42f9 f = new ibq42f9(message);
				f.ShowDialog();
			}
			return "";
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// Modal only when a real object instance is being edited; otherwise the base style
			// applies.
			if (context != null && context.Instance != null)
				return UITypeEditorEditStyle.Modal;
			return base.GetEditStyle(context);
		}
	}
}
