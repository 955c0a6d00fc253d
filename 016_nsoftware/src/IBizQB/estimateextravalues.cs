/*
 * Provides design-time support for an estimate component: a license provider that gets a key from
 * the license context or core.ibq42ba and returns it wrapped in core.ibq42z, and a modal type
 * editor that shows a core.ibq42f9 dialog built from a message core.ibq42ba returns.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Diagnostics;
namespace nsoftware.IBizQB {
internal class EstimateExtraValues : LicenseProvider {
public override License GetLicense(LicenseContext context, System.Type type, object instance, bool allowExceptions) {
int runcode = 0;
core.ibq42z licres = null;
if (context != null) {
if (context.UsageMode == LicenseUsageMode.Runtime) {
			string licval = context.GetSavedLicenseKey(type, null);
			// Falls back to core.ibq42ba only when no key is saved and there is no entry assembly.
			if (licval == null && System.Reflection.Assembly.GetEntryAssembly() == null) {
				licval = core.ibq42ba.a(62, type, ref runcode);
			}
// A '\0' is appended to the key before it is converted.
if (licval != null) licres = new core.ibq42z(core.ibq42bt.c(core.j2cs.ibq42d.a(licval + '\0')));
core.ibq42ba.a(62, type, licres);
if (licres != null) return licres;
}
// Saves any key obtained into the context, so later runtime calls can read it back.
if (licres == null) {
string reg = null;
try { reg =  core.ibq42ba.a(62, type, ref runcode);
} catch (System.Exception) { }
if (reg != null) context.SetSavedLicenseKey(type, reg);
}
}
else {
return null;
}
// Reached when nothing was returned earlier, giving a license built from null.
return new core.ibq42z(null);
}
}

	[ComVisible(false)]
	public class AboutEstimateTypeEditor : System.Drawing.Design.UITypeEditor {
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {

			int rtcode = 0;
			string errormessage = null;			
			
			// Under Mono, opens a web page instead of showing the dialog.
			if (System.Type.GetType("Mono.Runtime") != null) {
				//mono
				System.Diagnostics.Process.Start("http://www.component-vendor.example/?about-BB-mono");
				return "";
			}

			try {
				errormessage = core.ibq42ba.a(62, null, ref rtcode, ref errormessage, false);
			}
			catch (System.Exception) {
			}
			// A nonzero rtcode replaces the message with the text core.ibq42ba gives for that
			// code.
			if (rtcode != 0) errormessage = core.ibq42ba.a(rtcode);

			core.ibq42f9 sd = new core.ibq42f9(errormessage);
			sd.ShowDialog();
			return "";
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
			// Modal only when editing an actual instance; otherwise the base style is used.
			if (context != null && context.Instance != null) {
				return UITypeEditorEditStyle.Modal;
			}

			return base.GetEditStyle(context);
		}
	}
}
