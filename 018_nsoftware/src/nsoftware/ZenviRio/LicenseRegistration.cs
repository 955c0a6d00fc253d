/*
 * Supplies licenses for Bill components: at runtime it wraps a saved license key in a LicenseBlob
 * and gives that key to the Bill instance, and otherwise it asks LicenseKeyGenerator.B for a key,
 * saves it in the context and returns an empty blob.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Text;

using App.Transactions;

namespace nsoftware.ZenviRio {
	internal sealed class BillExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
			int errorno = 0;
			LicenseBlob lic = null;
			string key;

			if (null == context) {
				// not supposed to happen, but just in case
				return null;
			}

			if (context.UsageMode == LicenseUsageMode.Runtime) {
				key = null;
				try {
					// A SecurityException leaves key null, so control falls through to key
					// generation.
					key = context.GetSavedLicenseKey(type, null);
				} catch (System.Security.SecurityException) {
				}
				if (key != null) {
					// Bytes are null-terminated, in the system default encoding.
					lic = new LicenseBlob(Encoding.Default.GetBytes(key + "\0"));
					// Throws InvalidCastException unless instance is a Bill.
					Bill ctl = (Bill)instance;
					ctl.RuntimeLicense = key;
				}
				if (lic != null) {
					return lic;
				}
			}

			if (lic == null) {
				key = null;
				try {
					key = LicenseKeyGenerator.B(72, type, ref errorno);
				} catch (System.Exception) {
				}

				if (key != null) {
					// save the key for design-time use
					context.SetSavedLicenseKey(type, key);
				}
			}
			// Returned whether or not a key was generated and saved.
			return new LicenseBlob(null);
		}
	}
	[System.Runtime.InteropServices.ComVisible(false)]
	public  class AboutBillTypeEditor: TypeEditorBase {
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return p(72, context, provider, value);
		}
	}
}
