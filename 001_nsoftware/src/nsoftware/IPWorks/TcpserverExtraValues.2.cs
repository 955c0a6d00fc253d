/*
 * Supplies licenses for the Tcpserver component through the .NET LicenseManager. At run time, a
 * key saved in the license context is wrapped in a license object and also copied into the
 * component's RuntimeLicense. Otherwise a key is looked up and saved into the context, and an
 * empty license object is returned.
 */
namespace nsoftware.IPWorks {
	using System;
	using System.ComponentModel;
	using System.Text;
	using System.Drawing.Design;
	using System.Security;

	#pragma warning disable 1591

	internal sealed class TcpserverExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			norviNor.XTf lResult = null;

			// A null context gives a null license instead of an exception.
			if (context == null) return null;

			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string lRuntimeKey = null;
				try {
					// A SecurityException here leaves the key null, so the lookup path below runs.
					lRuntimeKey = context.GetSavedLicenseKey(type, null);
				} catch (SecurityException) {}

				if (lRuntimeKey != null) {
					lResult = new norviNor.XTf(System.Text.Encoding.Default.GetBytes(lRuntimeKey + "\0"));
					// The cast requires instance to be a Tcpserver; any other type throws
					// InvalidCastException.
					Tcpserver tcpserver = (Tcpserver) instance;
					tcpserver.RuntimeLicense = lRuntimeKey;
				}
				if (lResult != null) return lResult;
			}
			if (lResult == null) {
				string lLicense = null;
				int val = 0;
				try {
					lLicense = norviNor.XTi.P(12, type, ref val);
				} catch (Exception) {}
				// A failed lookup is swallowed, so nothing is saved to the context.
				if (lLicense != null)
					context.SetSavedLicenseKey(type, lLicense);
			}
			return new norviNor.XTf(null);
		}
	}

	#pragma warning restore 1591
}
