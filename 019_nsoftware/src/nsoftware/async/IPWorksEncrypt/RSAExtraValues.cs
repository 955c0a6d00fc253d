/*
 * Provides licenses for the component through the .NET LicenseProvider mechanism. In runtime mode
 * it first looks for a key saved in the license context. If it finds one, it wraps that key in a
 * LicenseData and also stores it on the RSA instance. Otherwise it asks XmlEncryption.LicenseKeys
 * for a key, saves any key it gets in the context, and returns a LicenseData built from null.
 */
using System;
using System.ComponentModel;

namespace nsoftware.@async.IPWorksEncrypt {
	#pragma warning disable CS0067	// unusued events
	#pragma warning disable CS0109	// unnecessary declaration hiding
	#pragma warning disable CS0162	// unreachable code
	#pragma warning disable CS0219	// assigned but not used variables
	#pragma warning disable CS0618	// obsolete functions
	#pragma warning disable CS0649	// Field is never assigned to: culprit for a bug in the C# compiler

	internal sealed class RSAExtraValues : LicenseProvider  {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			XmlEncryption.LicenseData license = null;
			if (context == null) {
				return null;
			}

			// First, check if a runtime license was provided. If so use that.
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string rtkey  = null;
				try {
					// Any exception here leaves rtkey null, so the code falls through to the
					// standard lookup below.
					rtkey = context.GetSavedLicenseKey(type, null);
				} catch (Exception) {
				} // No License Found in config file
				if (rtkey != null) {
					// The key's bytes get a trailing NUL appended before LicenseData receives
					// them.
					license = new XmlEncryption.LicenseData(System.Text.Encoding.Default.GetBytes(rtkey + "\0"));
					// The cast requires the licensed instance to be an RSA object.
					RSA rsaobj = (RSA) instance;
					rsaobj.RuntimeLicense = rtkey;
				}
				if (license != null) {
					return license;
				}
			}

			// Otherwise, look for a standard license and save its key.
			if (license == null) {
				string key = null;
				int objStatus = 0;
				try {
					key = XmlEncryption.LicenseKeys.C(17, type, ref objStatus);
				} catch (Exception) {
				}

				if (key != null) {
					context.SetSavedLicenseKey(type, key);
				}
			}

			return new XmlEncryption.LicenseData(null);
		}
	}
	}
