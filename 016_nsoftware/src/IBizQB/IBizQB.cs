/*
 * Provides a design-time property editor that shows license text in a modal dialog, and a license
 * provider that builds a license from a saved key at runtime. When no license is built, the
 * provider looks up a key and saves it in the license context.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;
using System.Net.Security;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Forms;

namespace nsoftware.IBizQB {
	[ComVisible(false)]
	public class AboutCustomerTypeEditor: UITypeEditor{
		/// <summary>
		/// On Mono this opens a fixed link and returns an empty string without showing the dialog.
		/// Errors from the first lookup are swallowed, and a nonzero rtCode replaces the text with
		/// a lookup by that code.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			int rtCode = 0;
			String LicenseInfo = null;
			if (Type.GetType("Mono.Runtime") != null) {
				Process.Start("http://www.vendor.example/?about-BB-mono");     
				return "";
			}
			try {
				LicenseInfo = core.ibq42ba.a(36, (Type)null, ref rtCode, ref LicenseInfo, false);
			}catch(Exception) {}
			if (rtCode != 0) {
				LicenseInfo = core.ibq42ba.a(rtCode);
			}
			core.ibq42f9 dlg = new core.ibq42f9(LicenseInfo);
			dlg.ShowDialog();
			return "";
		}

		/// <summary>
		/// The dialog is modal only when an instance is being edited.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
			if (context != null && context.Instance != null)
				return UITypeEditorEditStyle.Modal;
			return base.GetEditStyle(context);
		}
	}

	internal class CustomerExtraValues: LicenseProvider {
		public override License GetLicense (LicenseContext context, Type type, object instance, bool allowExceptions){
			int rtCode = 0;
			core.ibq42z license = null;
			if (context == null)
				return license;
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string key = context.GetSavedLicenseKey(type, null);
				// The lookup by type runs only when no key is saved and there is no entry
				// assembly.
				if (key == null && Assembly.GetEntryAssembly() == null)
					  key = core.ibq42ba.a(36, type, ref rtCode);
				if (key != null)
					license = new core.ibq42z(core.ibq42bt.c(core.j2cs.ibq42d.a(key + "\0")));
				core.ibq42ba.a(36, type, license);
				if (license != null)
					return license;
			}
			// Reached at design time, or at runtime when no license was built; any key found is
			// saved in the context.
			if (license == null) {
				string key = null;
				try {
					key = core.ibq42ba.a(36, type, ref rtCode);
				} catch (Exception){}
				if (!(key == null))
					context.SetSavedLicenseKey (type, key);
			}
			return new core.ibq42z(null);
		}
	}
}
