/*
 * Supplies the license object for the Certificatemanager component through the .NET
 * LicenseProvider mechanism. At runtime it reads the key saved in the license context, hands it to
 * the component's RuntimeLicense and returns it wrapped in a K. When no saved key is found, or
 * outside runtime, it fetches a key from f.S, saves it in the context and returns a K built from
 * null.
 */
namespace nsoftware.SecureBlackbox {
using System;
using System.ComponentModel;
using System.Windows.Forms;
using sbx220w;

  internal sealed class CertificatemanagerExtraValues:System.ComponentModel.LicenseProvider {
		
    public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, Object instance, bool allowExceptions) {
			
			int _result = 0;
			K myLicense = null;

			if (context == null)
				return null;

		  if (context.UsageMode == LicenseUsageMode.Runtime) 
			{
				string license = null;
				try 
				{
					// A SecurityException is swallowed, leaving license null so control falls
					// through to the f.S path.
					license = context.GetSavedLicenseKey(type, null);
				} 
				catch (System.Security.SecurityException) 
				{
				}
				
				if (license != null)
				{
					// A NUL terminator is appended before converting with the system default
					// encoding.
					myLicense = new K(System.Text.Encoding.Default.GetBytes(license + "\0"));
					// The cast throws if instance is not a Certificatemanager.
					Certificatemanager control = (Certificatemanager)instance;
					control.RuntimeLicense = license;
				}
				if (myLicense != null)
				{
					return myLicense;
				}
			}

			// Always true here, since a successful runtime lookup has already returned.
			if (myLicense == null)  
			{
				string b = null;
				try
				{
					b = f.S(260, type, ref _result);
				}
				catch (Exception)
				{
				}
				if (b != null)
				{
					// The key is stored so a later GetSavedLicenseKey call for this type can find
					// it.
					context.SetSavedLicenseKey(type, b);
				}
			}
	
			return new K(null);
		}
		
    public CertificatemanagerExtraValues() {
			
    }
		
  }
  
}
