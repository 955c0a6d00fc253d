/*
 * Supplies the license object that the .NET licensing framework asks for when the As2receiver
 * component is created. A null context yields null. At run time it looks up a saved key in the
 * context. If one is found, it is stored on the As2receiver instance and returned wrapped in an
 * ibe160C.Y. Otherwise it calls ibe160C.n.E, saves any key that call returns back into the
 * context, and returns a Y built from null.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Security;

namespace nsoftware.InEDI {
	internal sealed class As2receiverExtraValues : LicenseProvider {
	  public override System.ComponentModel.License GetLicense(LicenseContext context,
				  Type type, Object instance, bool allowExceptions) {
		int trialType = 0;
		ibe160C.Y trialLicense = null;

		if ((context == null)) {

		  return null;

		} else if ((context.UsageMode == LicenseUsageMode.Runtime)) {

		  string RuntimeLicense = null;

		  //context.LicenseKey cannot be used for LicenseUsageMode.Runtime, going around it by getting saved license key
		  try {
			// A SecurityException is swallowed, so a denied lookup just leaves RuntimeLicense
			// null.
			RuntimeLicense = context.GetSavedLicenseKey(type, null);
		  }
		  catch (System.Security.SecurityException) {}

		  if (RuntimeLicense != null) {
			// The key gets a trailing NUL character before it is turned into Encoding.Default
			// bytes for Y.
			trialLicense = new ibe160C.Y(Encoding.Default.GetBytes(RuntimeLicense+"\0"));
			// The cast throws InvalidCastException if instance is not an As2receiver.
			As2receiver ctlinstance = (As2receiver)instance;
			
			ctlinstance.RuntimeLicense = RuntimeLicense;
		  }


		  if (trialLicense != null) {
			return trialLicense;
		  }		  
		  
		}

		  // Reached in design mode, or at run time when no saved key was found.
		  if (trialLicense == null) {
			string savedKey = null; 
			try {
			  // Any exception from this call is discarded, which leaves savedKey null so nothing
			  // is saved.
			  savedKey = ibe160C.n.E(92, type, ref trialType);
			} 
			catch (Exception) {}

			if (!string.ReferenceEquals(savedKey, null)){
			  context.SetSavedLicenseKey(type, savedKey);
			}
		  }
		  
		// Every path past the null-context check that does not return a saved key ends here, even
		// right after a key has just been saved.
		return new ibe160C.Y(null);
	  }
	}
}
