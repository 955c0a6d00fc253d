namespace nsoftware {
namespace @async {
namespace IPWorksEncrypt {
    using System;
    using System.Text;
    using System.ComponentModel;
    using System.Windows.Forms;
#if __DESIGN__
    using System.Design;
    using System.Drawing.Design;
    using System.Windows.Forms.Design;
#endif
    using nsoftware.IPWorksEncrypt.XmlEncryption;
    internal sealed class AESFileExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			LicenseData license = null;
			if (context == null) {
				return null;
			}
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string savedLicenseKey = null;
				try { savedLicenseKey = context.GetSavedLicenseKey(type, null); } catch (Exception) { }
				if (savedLicenseKey != null) {
					license = new LicenseData(Encoding.Default.GetBytes(savedLicenseKey + "\0"));
					AESFile aESFile = (AESFile) instance;
					aESFile.RuntimeLicense = savedLicenseKey;
				}
				if (license != null) {
					return license;
				}
			}
			if(license==null) {
				string text = null;
				int num = 0;
				try { text = LicenseKeys.C(89, type, ref num); } catch (Exception) { }
				if (text != null) {
					context.SetSavedLicenseKey(type, text);
				}
			}
			return new LicenseData(null);
		}
	}
	/// <summary>Event arguments for <c>Argon2.OnError</c>.</summary>
	public class Argon2ErrorEventArgs : EventArgs {
		internal string Charset = null;
		/// <summary>Returns the error code.</summary>
		public int ErrorCode { 
			get { return _ErrorCode; }
		}
		internal int _ErrorCode = 0;

		/// <summary>Returns the error description.</summary>
		public string Description { 
			get { return _Description; }
		}
		internal string _Description = null;
		/// <summary>Creates a new <c>Argon2ErrorEventArgs</c> object.</summary>
		public Argon2ErrorEventArgs() { }
	}
	internal sealed class Argon2ExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			LicenseData license = null;
			if (context == null) {
				return null;
			}
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string savedLicenseKey = null;
				try { savedLicenseKey = context.GetSavedLicenseKey(type, null); } catch (Exception) { }
				if (savedLicenseKey != null) {
					license = new LicenseData(Encoding.Default.GetBytes(savedLicenseKey + "\0"));
					Argon2 argon = (Argon2) instance;
					argon.RuntimeLicense = savedLicenseKey;
				}
				if (license != null) {
					return license;
				}
			}
			if(license==null) {
				string text = null;
				int num = 0;
				try { text = LicenseKeys.C(88, type, ref num); } catch (Exception) { }
				if (text != null) {
					context.SetSavedLicenseKey(type, text);
				}
			}
			return new LicenseData(null);
		}
	}
} // end namespace IPWorksEncrypt
} // end namespace async
} // end namespace nsoftware
