/*
 * Supplies license objects for the Company component through the .NET LicenseProvider mechanism,
 * and offers a design-time type editor that hands its work to a base class helper. At run time, a
 * key saved in the license context is returned and also copied onto the component. Otherwise, a
 * key is produced and saved into the context for later runs.
 */
using nsoftware.ZenviRio;

namespace nsoftware.ZenviRio {
    using System;
    using System.Runtime.InteropServices;
    using System.Text;
    using App.Transactions;

    internal sealed class CompanyExtraValues : System.ComponentModel.LicenseProvider {
        public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions) {
            int flags = 0;
            LicenseBlob retLicense = null; string siteKey;
            // With no context there is nowhere to read or save a key, so no license is returned.
            if (null == context) {return null;}
            if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
                siteKey = null;
                try {
                    siteKey = context.GetSavedLicenseKey(type, null);
                }
                catch (System.Security.SecurityException) { }
                if (null != siteKey) {
                    // The key is stored NUL-terminated, as bytes in the system's default encoding.
                    retLicense = new LicenseBlob(System.Text.Encoding.Default.GetBytes((siteKey + '\0')));
                    var component = (nsoftware.ZenviRio.Company)instance;
                    component.RuntimeLicense = siteKey;
                }
                if (retLicense != null) return retLicense;
            }
            if (retLicense == null) {
                siteKey = null;
                try {
                    siteKey = LicenseKeyGenerator.B(91, type, ref flags);
                }
                catch (System.Exception) { }
                if (siteKey != null) {
                    context.SetSavedLicenseKey(type, siteKey);
                }
            }
            return new LicenseBlob(null);
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class AboutCompanyTypeEditor : TypeEditorBase {
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
            return p(91, context, provider, value);
        }
    }

}
