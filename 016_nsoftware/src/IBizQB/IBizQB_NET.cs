/*
 * Provides licensing and an about box. A LicenseProvider finds a runtime key from the license
 * context or a core lookup and turns it into a license, and a design-time type editor opens a
 * modal dialog.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ComponentModel;
using core = nsoftware.core;
using System.Drawing.Design;
using System.ComponentModel.Design;
using nsoftware.core.j2cs;

#pragma warning disable
namespace nsoftware.IBizQB {
internal class SalesorderExtraValues : LicenseProvider {

    /// <summary>
    /// A decoded runtime key returns a license at once. Otherwise, including at design time, a key
    /// from the core lookup is saved into the context and a license built from null is returned. A
    /// null context returns null.
    /// </summary>
    public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
		int SCL = 0;
		nsoftware.core.ibq42z License = null;

		if (context != null) {
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				String rtKey = context.GetSavedLicenseKey(type, null);

				// The core lookup is used only when no key is saved and there is no entry
				// assembly.
				if ((rtKey == null) && (Assembly.GetEntryAssembly() == null)) {
					rtKey = core.ibq42ba.a(63, type, ref SCL);
				}

				if (rtKey != null) {
					License = new core.ibq42z(core.ibq42bt.c(nsoftware.core.j2cs.ibq42d.a(rtKey + '\0')));
				}
				
				// This runs even when License is null.
				core.ibq42ba.a(63, type, License);

				if (License != null) {
					return License;
				}
			}

			if (License == null) {
				String GetColonSeparatedRuntimeKeys = null;
				try {
					GetColonSeparatedRuntimeKeys = core.ibq42ba.a(63, type, ref SCL);
				} catch (Exception) {}
				if (GetColonSeparatedRuntimeKeys != null) {
					context.SetSavedLicenseKey(type, GetColonSeparatedRuntimeKeys);
				}
			}

			return new core.ibq42z(null);
		}

	    return null;
    }

}

[ComVisible(false)]
public class AboutSalesorderTypeEditor : UITypeEditor {

	public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
		int SCL = 0;
		string trialKeyResult = null;

		// On Mono a web page opens instead of the dialog.
		if (Type.GetType("Mono.Runtime") != null) {
			System.Diagnostics.Process.Start("http://www.vendor.example/?about-BB-mono");
		} else {
			try {
				trialKeyResult = core.ibq42ba.a(63, (Type)null, ref SCL, ref trialKeyResult, false);
			} catch (Exception) {}
		// A nonzero SCL left by the lookup replaces the result before the dialog shows.
		if (SCL != 0) { trialKeyResult = core.ibq42ba.a(SCL); }
		new core.ibq42f9(trialKeyResult).ShowDialog();
		}

		// Returns an empty string whatever value was passed.
		return "";
	}
	public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
		// Modal only when bound to an instance, otherwise the base style.
		if ((context != null) && (context.Instance != null))
			return UITypeEditorEditStyle.Modal;
		return base.GetEditStyle(context);
	}
}
} // end namespace nsoftware.IBizQB
#pragma warning restore
