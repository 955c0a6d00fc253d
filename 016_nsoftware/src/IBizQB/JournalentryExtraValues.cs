/*
 * Supplies license objects for a component and an About dialog editor for property grids. At run
 * time the provider reads a key saved in the license context, or asks LicenseHelper when there is
 * no entry assembly, decodes it into a RuntimeLicense and caches it. Otherwise it fetches a key,
 * saves it into the context and returns a license built from null. The editor shows license text
 * or an error message.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using nsoftware.core;
using nsoftware.core.j2cs;

namespace nsoftware.IBizQB{
	class JournalentryExtraValues : LicenseProvider{

		// This method returns a licensed or unlicensed license object.
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions){
			int ret_code = 0;
			RuntimeLicense lic = null;
			string lic_key = null;
			if (context != null){
				if (context.UsageMode == LicenseUsageMode.Runtime){
					lic_key = context.GetSavedLicenseKey(type, null);
					// LicenseHelper is only asked here when the context has no saved key and no
					// entry assembly exists.
					if (lic_key == null && Assembly.GetEntryAssembly() == null) {
						lic_key = LicenseHelper.GetLicenseKey(73, type, ref ret_code);
					}
					if (lic_key != null) {
						lic = new RuntimeLicense(LicenseDecoder.Decode(ibq42d.a(lic_key + "\0")));
					}
					// This runs even when lic is null, so a missing license is cached too.
					LicenseHelper.CacheLicense(73, type, lic);
					if (lic != null) {
						return lic;
					}
				}
				if (lic == null) {
					string lic_key2 = null;
					// Lookup failures are swallowed, leaving the key null so nothing is saved.
					try { lic_key2 = LicenseHelper.GetLicenseKey(73, type, ref ret_code); } catch (Exception) { }
					if (lic_key2 != null) {
						context.SetSavedLicenseKey(type, lic_key2);
					}
				}
				// Reached at design time or after a runtime miss.
				return (new RuntimeLicense(null));
			}
			// A null context yields null.
			return lic;
		}
	}

	// ************************************************
	// *  Journalentry UI Type Editor                 *
	// ************************************************
	[ComVisibleAttribute(false)]
	public class AboutJournalentryTypeEditor : UITypeEditor{
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value){
			int ret_code = 0;
			string lic_key = null;
			// On that runtime a page is opened instead of the dialog.
			if (Type.GetType("Mono.Runtime") != null) {
				System.Diagnostics.Process.Start("http://www.nsoftware.com/?about-BB-mono");
				return "";
			}
			try { lic_key = LicenseHelper.GetLicenseInfo(73, null, ref ret_code, ref lic_key, false); } catch (Exception) { }
			// A nonzero code replaces the license text with its error text.
			if (ret_code != 0) {
				lic_key = LicenseHelper.GetErrorText(ret_code);
			}
			AboutDialog dlg = new AboutDialog(lic_key);
			dlg.ShowDialog();
			return "";
		}

		public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context){
			// The editor is modal only when a component instance exists; otherwise the base style
			// applies.
			if (context != null && context.Instance != null) {
				return UITypeEditorEditStyle.Modal;
			}
			return base.GetEditStyle(context);
		}
	}

}
