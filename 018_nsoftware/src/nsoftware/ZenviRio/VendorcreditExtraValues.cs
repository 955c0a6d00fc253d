/*
 * Supplies licenses for Vendorcredit. A null context yields null. At run time, a saved key is
 * stored on the instance's RuntimeLicense and returned as a LicenseBlob. Otherwise a generated key
 * is saved to the context and an empty blob is returned.
 */
namespace nsoftware.ZenviRio {
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

	internal sealed class VendorcreditExtraValues: LicenseProvider {
		public override License GetLicense(LicenseContext context, System.Type type, Object instance, bool allowExceptions) {
			int syst = 0;
			
			App.Transactions.LicenseBlob license = null;
			if (null == context) {
				return null;
			}
			  
			if(context.UsageMode == LicenseUsageMode.Runtime) {
				String cachedLicense = null;
				try {
					cachedLicense = context.GetSavedLicenseKey(type, null);
				} catch (System.Security.SecurityException) {
					// Not running with UnmanagedCode Permission
				}
				if (null != cachedLicense) {
					// Encodes the key in the default code page with a trailing NUL.
					license = new App.Transactions.LicenseBlob(System.Text.Encoding.Default.GetBytes(cachedLicense + "\0"));	
					Vendorcredit instancet = (Vendorcredit) instance;
					instancet.RuntimeLicense = cachedLicense;
				}
					
				if (null != license) {
					return license;
				}
			}
			
			if (license == null)
			{
				String key = null;
				try {
					// Generation failures are swallowed, leaving key null so nothing is saved.
					key = App.Transactions.LicenseKeyGenerator.GetLicenseKey(41, type, ref syst);	
				} catch(Exception) {}
				
				if (null != key) {
					context.SetSavedLicenseKey(type, key);
				}
			}
			
			return new App.Transactions.LicenseBlob(null);
		}
}
}
