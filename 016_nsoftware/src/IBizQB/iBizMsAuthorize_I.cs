/*
 * Gives the component registered under code 89 a license lookup and a designer "About" editor.
 * GetLicense first tries the key saved in the license context. Only when there is no entry
 * assembly does it ask ibq42ba.a for a key. A found key becomes an ibq42z license. Otherwise it
 * tries to store a fresh key in the context and returns an ibq42z built from null.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using nsoftware.core;
using j2cs = nsoftware.core.j2cs;

namespace nsoftware.IBizQB {
	internal class QbmsauthorizeExtraValues : LicenseProvider {

        public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {

            int dummy = 0;
            ibq42z licenseInstance = null;

            if (context == null) {
                return licenseInstance;
            }

            if (context.UsageMode == LicenseUsageMode.Runtime) {
                String key1 = context.GetSavedLicenseKey(type, null);
                if (key1 == null) {
                    if (System.Reflection.Assembly.GetEntryAssembly() == null) {
                        key1 = ibq42ba.a(89, type, ref dummy);
                    }
                }
                // A trailing null character is appended to the key before conversion, and the
                // result passes through ibq42bt.c before wrapping.
                if (key1 != null) licenseInstance = new ibq42z(ibq42bt.c(j2cs.ibq42d.a(key1 + "\0")));
                // This runs whether or not a license was built, so ibq42ba.a also receives the
                // null outcome.
                ibq42ba.a(89, type, licenseInstance);
                if (licenseInstance != null) return licenseInstance;
            }

            if (licenseInstance == null) {
                String licenseKey = null;
                try { licenseKey = ibq42ba.a(89, type, ref dummy); }
                catch(Exception) { }
                if (licenseKey != null) context.SetSavedLicenseKey(type, licenseKey);
            }

            // Reached at design time or when no runtime key existed: callers get a license object,
            // never null, from this point.
            return new ibq42z(null);
        }
    }

	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class AboutQbmsauthorizeTypeEditor : System.Drawing.Design.UITypeEditor {
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
            int errStrCode = 0;
            string errString = null;
            // Under Mono a web page is opened instead of the modal dialog, and the edited value
            // becomes an empty string.
            if (Type.GetType("Mono.Runtime") != null) {
                System.Diagnostics.Process.Start("http://www.nsoftware.com/?about-BB-mono");
                return "";
            }
            try { errString = ibq42ba.a(89, null, ref errStrCode, ref errString, false); }
            catch(Exception) { }
            // A nonzero code filled in by the call above replaces the returned text with the
            // message for that code.
            if (errStrCode != 0) errString = ibq42ba.a(errStrCode);
            new ibq42f9(errString).ShowDialog();
            return "";
        }
        
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context) {
            // Modal makes the property grid show an ellipsis button, but only when an actual
            // component instance is being edited.
            if(context != null && context.Instance != null) return System.Drawing.Design.UITypeEditorEditStyle.Modal;
            return base.GetEditStyle(context);
        }
    }
}
