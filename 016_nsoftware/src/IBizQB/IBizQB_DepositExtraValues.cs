/*
 * Builds license objects for the component's licensing checks and shows an about dialog from a
 * property editor. At runtime GetLicense converts a saved or looked-up key into a license. When
 * none results, or at design time, it looks up a key and saves it in the licensing context. The
 * editor opens a dialog built from a looked-up key, or a web page when running on Mono.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using nsoftware.core;
using nsoftware.core.j2cs;
namespace nsoftware.IBizQB
{ internal class DepositExtraValues : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            int bSaveCode = 0;
            ibq42z license = null;
            // A null context yields a null license rather than an exception.
            if (context == null) {
                return license;
            }

            if ((context.UsageMode == LicenseUsageMode.Runtime))
            {
                string licenseKey = context.GetSavedLicenseKey(type, null);
                // The fallback lookup runs only when no key was saved and there is no entry
                // assembly.
                if ((licenseKey == null) && (System.Reflection.Assembly.GetEntryAssembly() == null))
                {
                    licenseKey = ibq42ba.a(90, type, ref bSaveCode);
                }
                if (licenseKey != null)
                {
                    // The key gets a trailing NUL character before conversion.
                    license = new nsoftware.core.ibq42z(ibq42bt.c(ibq42d.a(licenseKey + "\0")));
                }
                // This call runs whether or not a license was built, so it also receives null.
                ibq42ba.a(90, type, license);
                if (license != null)
                {
                    return license;
                }
            }
            // Reached at design time, or at runtime when no license was produced; lookup failures
            // are swallowed.
            if (license == null)
            {
                string licenseKey = null;
                try {
                    licenseKey = ibq42ba.a(90, type, ref bSaveCode);
                }
                catch (Exception exc) {}
                if (licenseKey != null)
                {
                    context.SetSavedLicenseKey(type, licenseKey);
                }
            }
            // Returns a license wrapping null instead of returning null.
            return new ibq42z(null);
        }
    }

    /// <summary>
    /// Displays the about box.
    /// </summary>
    [ComVisible(false)]
    public class AboutDepositTypeEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            int bSaveCode = 0;
            string licenseKey = null;
            if (Type.GetType("Mono.Runtime") != null)
            {
                Process.Start("http://www.component-vendor.example/?about-BB-mono");
                return "";
            }
            try {
                licenseKey = ibq42ba.a(90, (Type)null, ref bSaveCode, ref licenseKey, false);
            }
            catch (Exception exc) {}
            // A nonzero code from the lookup replaces the key with a second lookup on that code.
            if (bSaveCode != 0) { licenseKey = ibq42ba.a(bSaveCode); }
            ibq42f9 f = new ibq42f9(licenseKey);
            f.ShowDialog();
            return "";
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal style is returned only when there is an instance to edit, so the editor can
            // open its dialog.
            if (context != null && context.Instance != null)
                return UITypeEditorEditStyle.Modal;

            return base.GetEditStyle(context);
        }
    }

}
