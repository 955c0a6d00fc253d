/*
 * Provides licenses for a component through the .NET LicenseProvider mechanism, and supplies a
 * designer editor that shows a modal dialog. At runtime, GetLicense builds a license from the key
 * saved in the license context. If no key is saved and there is no entry assembly, it asks
 * ibq42ba.a for one instead. In other cases it fetches a key, stores it in the context, and
 * returns a license made with null. The type editor passes the result of a separate ibq42ba.a
 * call, or a status-based message, to an ibq42f9 dialog.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using nsoftware.core;
using nsoftware.core.j2cs;
// using nsoftware.core.sharedimpl;

namespace nsoftware.IBizQB {
    internal class ObjsearchExtraValues : System.ComponentModel.LicenseProvider {
        public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, Boolean allowExceptions) {

                int status = 0;
            ibq42z retval = null;
            if (context != null) {
                if (context.UsageMode == LicenseUsageMode.Runtime) {
                    string sKey;
                    sKey = context.GetSavedLicenseKey(type, null);
                    // The fallback runs only when no key is saved and no entry assembly exists,
                    // for example when the process was started from unmanaged code.
                    if (sKey == null && System.Reflection.Assembly.GetEntryAssembly() == null) {
                        sKey = ibq42ba.a(61, type, ref status);
                    }
                    if (sKey != null) {
                        // A trailing NUL character is added to the key before conversion. retval
                        // stays null when no key was obtained.
                        retval = new ibq42z(ibq42bt.c(ibq42d.a(((string)(sKey + "\0")))));
                    }
                    // This call runs even when retval is null.
                    ibq42ba.a(61, type, retval);
                    if (retval != null) {

                        return retval;
                    }
                }
                // This branch is reached at design time, or at runtime when no license was built.
                // Any exception from the lookup is swallowed, so key stays null.
                if (retval == null) {
                    String key;
                    key = null;
                    try {
                        key = ibq42ba.a(61, type, ref status);
                    } catch (Exception ex) {
                    }
                    if (key != null) {
                        // Saving the key lets later runtime calls read it back through
                        // GetSavedLicenseKey. A null key is not saved.
                        context.SetSavedLicenseKey(type, key);
                    }
                }

                // Whenever a context is supplied and no runtime license was returned, the result
                // is a license constructed with null.
                return new ibq42z(null);
            }
            // This line is reached only with a null context, so it returns null.
            return retval;
        }
    }

    // Specialized type editor for license (about box).
    [ComVisible(false)]
    public class AboutObjsearchTypeEditor : System.Drawing.Design.UITypeEditor {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {

                
                
                int status = 0;
            string text = null;
            // Under Mono, a web page is opened instead of the dialog.
            if (Type.GetType("Mono.Runtime") != null) {
                Process.Start("http://www.vendor.example/?about-BB-mono");
                return "";
            }
            try {
                text = ibq42ba.a(61, (Type)null, ref status, ref text, false);
            } catch (Exception ex) {
            }
            // A nonzero status replaces the text with the message ibq42ba.a gives for that status
            // code.
            if (status != 0) {
                text = ibq42ba.a(status);
            }
            ibq42f9 f = new ibq42f9(text);
            f.ShowDialog();
            return "";
        }

        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {

                
                // The modal edit style is offered only when an actual instance is being edited.
                // Otherwise the base style applies.
                if (context != null && context.Instance != null) {
                return System.Drawing.Design.UITypeEditorEditStyle.Modal;
            }
            return base.GetEditStyle(context);
        }
    }
}
