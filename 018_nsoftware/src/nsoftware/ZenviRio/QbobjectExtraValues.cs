/*
 * Licenses the Qbobject component through the .NET LicenseProvider model. At runtime, a key saved
 * in the context is wrapped in a LicenseBlob and copied onto the instance. Otherwise, a generated
 * key is saved to the context and a LicenseBlob built from null is returned.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.Web;
using System.ComponentModel;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace nsoftware.ZenviRio {
	internal sealed class QbobjectExtraValues : LicenseProvider {
		public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			int keyResult=0;
			App.Transactions.LicenseBlob license = null;
			string outstr;
			if (context == null)
				return null;
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				outstr = null;
//The following line can cause a SecurityException when running from the VS IDE.
				try{
					outstr = context.GetSavedLicenseKey(type, null);
				} catch (SecurityException){
				}
				if (outstr != null){
					// The appended null character ends the key within the bytes given to
					// LicenseBlob.
					license = new App.Transactions.LicenseBlob(Encoding.Default.GetBytes(outstr + "\0"));
					// The cast assumes that instance is a Qbobject; any other type throws
					// InvalidCastException.
					Qbobject obj = (Qbobject)instance;
					obj.RuntimeLicense = outstr;
				}
				if (license != null)
					return license;
			}
			if (license == null) {
				outstr = null;
				try {
					// Generation failures are swallowed, which leaves outstr null so that nothing
					// is saved.
					outstr = App.Transactions.LicenseKeyGenerator.B(88, type, ref keyResult);
				} catch (Exception) {
				}
				if (outstr != null)
					context.SetSavedLicenseKey(type, (string)outstr);
			}
			return new App.Transactions.LicenseBlob(null);
		}
	}
}
