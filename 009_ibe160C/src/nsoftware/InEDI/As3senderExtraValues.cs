using System;
using System.Text;
using System.ComponentModel;
using System.Runtime;
using System.Security;
using System.Windows.Forms;
namespace nsoftware.InEDI {
	/// <summary>
	/// Licence provider for As3sender: a saved runtime key wins, otherwise a design key is looked
	/// up and stored, and a design-time licence is always returned when a context exists.
	/// </summary>
	sealed class As3senderExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			int status = 0;
			Core.ComponentLicense license = null;
			string key = null;
			if(context == null) //No context so no license
				return null;
			// Only runtime mode reads a saved key; design mode goes straight to the design key
			// lookup below.
			if(context.UsageMode == LicenseUsageMode.Runtime) { //We are in runtime mode
					key = null;
					try {
						// A SecurityException here leaves key null, so the code falls through to
						// the design-key path.
						key = context.GetSavedLicenseKey(type, null); //See if we have a saved key
					}
					catch(System.Security.SecurityException) {
					}
					if(key != null){ //We have a saved key so build a new license with it
						// The key is passed with a trailing NUL terminator, encoded with the
						// system default code page.
						license = new Core.ComponentLicense(Encoding.Default.GetBytes(key + "\0"));
						//Set the license key on the instance
						As3sender tmp = (As3sender)instance;
						// Throws InvalidCastException if instance is null or not an As3sender.
						tmp.RuntimeLicense = key;
					}
					//Return our license and exit
					if (license != null) {
						return license;
					}
			}
			//If we get here then we are definitely not in runtime mode so
			//if we do not have a license build a design license
			if(license == null) {
				//Get the design time key
				key = null;
				try {
					// Any exception from the lookup is swallowed and leaves key null, so nothing
					// is saved.
					key = Core.LicenseKeys.GetDesignKey(93, type, ref status);
				}
				catch (Exception) {
				}
				if(key != null) {
					// Saving the design key lets a later runtime pass find it through
					// GetSavedLicenseKey.
					context.SetSavedLicenseKey(type, key); //Save the design key
				}
			}
			//Return a design-time license
			return new Core.ComponentLicense(null);
		} //GetLicense
	} //As3senderExtraValues 
} //nsoftware.InEDI
