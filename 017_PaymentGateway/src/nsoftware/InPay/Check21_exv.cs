/*
 * Supplies Check21 licenses and carries certificate details for a server-authentication event. At
 * runtime a saved key is passed to the Check21 instance and returned as a ByteLicense; failing
 * that, a key from LicenseHelper.K is saved and an empty ByteLicense returned. The event args'
 * Accept flag starts false until a handler sets it.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using PaymentGateway;

namespace nsoftware.InPay {
	internal sealed class Check21ExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, System.Type type, Object instance, bool allowExceptions){
			ByteLicense license = null;
			string key;
			int lic;
			// A null context yields no license at all, so callers must handle a null result.
			if (context == null) return null;
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				key = null;
				// A SecurityException leaves key null, so the code falls through to the lookup
				// below.
				try {key = context.GetSavedLicenseKey(type, null);} catch(System.Security.SecurityException){}
				if (key != null) {
					license = new ByteLicense(System.Text.Encoding.Default.GetBytes(key + "\0")); // check key at runtime
					// The cast throws InvalidCastException if instance is not a Check21.
					Check21 x = (Check21)instance;
					x.RuntimeLicense = key;
				}
				if (license != null) return license;
			}
			if (license == null) {
				key = null;
				lic = 0;
				// Any exception leaves key null, so nothing is saved and the empty license is
				// still returned.
				try {key = LicenseHelper.K(33, type, ref lic);} catch(System.Exception){}
				if (key != null) context.SetSavedLicenseKey(type, key); // if a key was found, save it
			}
			return new ByteLicense(null);
		}
	}
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public class AboutCheck21TypeEditor : TypeEditorBase {
		public override Object EditValue (ITypeDescriptorContext context, IServiceProvider provider, Object value) {
			return h(33, context, provider, value);
		}
	}
	public class DirectpaymentSSLServerAuthenticationEventArgs : System.EventArgs {
		internal String Charset = null;
		public byte[] CertEncodedB {
			get {
				return _CertEncodedB;
			}
		}
		public String CertEncoded {
			get {
				// The raw certificate bytes are decoded with the Charset set on these args.
				return BytesDecoder.W(CertEncodedB,Charset);
			}
		}
		public String CertSubject {
			get {
				return _CertSubject;
			}
		}
		public String CertIssuer {
			get {
				return _CertIssuer;
			}
		}
		public String Status {
			get {
				return _Status;
			}
		}
		public bool Accept {
			get {
				return _Accept;
			}
			set {
				_Accept = value;
			}
		}

		internal byte[] _CertEncodedB = null;
		internal String _CertSubject = null;
		internal String _CertIssuer = null;
		internal String _Status = null;
		internal bool _Accept = false;
	}
}
