using System;
using System.Runtime.InteropServices;

namespace nsoftware.InEDI {
		/// <summary>
		/// Licence provider for Htmlmailer. At runtime a key saved in the licence context is tried
		/// first; otherwise a key is looked up and saved back for later runtime use.
		/// </summary>
		internal sealed class HtmlmailerExtraValues : System.ComponentModel.LicenseProvider {
			public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions){
				int ver = 0;
        ibe160C.Y license = null;
        string key;
					
				// With no licence context there is nothing to read or save, so no licence is
				// returned.
				if (context == null)
					return null;

				if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime){
					key = null;
					try {
						// A SecurityException here leaves key null, so the lookup below runs
						// instead.
						key = context.GetSavedLicenseKey(type, null);
					}
					catch (System.Security.SecurityException ex) {
					  ex.ToString();
					}
					if (key != null){
            // The key is passed with a trailing NUL and encoded with the system default code page.
            license = new ibe160C.Y(System.Text.Encoding.Default.GetBytes(key + "\0"));
            // The instance is assumed to be an Htmlmailer; any other type throws
            // InvalidCastException.
            Htmlmailer c = (Htmlmailer)instance;
            c.RuntimeLicense = key;
					}
					if (license != null)
						return license;
				}

        if (license == null){
					key = null;
					try {
						// Any exception from the lookup leaves key null, so nothing is saved.
						key = ibe160C.n.E(42, type, ref ver);
					}
					catch (System.Exception ex) {
					  ex.ToString();
					}
					if (key != null)
						context.SetSavedLicenseKey(type, key);
        }

        // Reached whenever no runtime key was found; the result is built from null rather than
        // from the looked-up key.
        return new ibe160C.Y(null);
			}
		}

	/// <summary>
	/// Type editor used by property grids to display About dialog at design time.
	/// This class is provided for use by the various integration modules and is not intended to be
	///  used by the developer.
	/// </summary>
	[ComVisible(false)]
	public class AboutHtmlmailerTypeEditor : ibe160C.I {
		/// <summary>
		/// Displays the About dialog at design time.
		/// </summary>
		/// <param name="context"> Context for the object to be edited. </param>
		/// <param name="provider"> Service provider used to get an edit service. </param>
			public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) {
				// The same 42 is passed to the licence lookup in HtmlmailerExtraValues.
				return be(42, context, provider, value);
			}
	}
}
