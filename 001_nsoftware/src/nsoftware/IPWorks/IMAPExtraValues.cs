/*
 * Provides a license provider for the IMAP component and three read-only event-argument classes.
 * At runtime, GetLicense reads the saved key from the license context, assigns it to the IMAP
 * instance and returns a license built from it. Otherwise it looks up a design-time license, saves
 * any key it finds into the context, and returns a license with no key. The event-argument classes
 * expose internal fields through getter-only properties, so only code in the same assembly can
 * fill them.
 */
namespace nsoftware.IPWorks {
	using System;
	using System.ComponentModel;

	using CertificateTools;

	// This special class allows us to associate a license with the IMAP
	// control.
	internal class IMAPExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions)
		{
			object currentLic;
			// With no context there is nothing to read or save, so null is returned.
			if (context == null) {
				return null;
			}

			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string sCurrentLicKey = null;
				try {
					// A failed lookup is ignored, which leaves the key null so the design-license
					// path runs instead.
					sCurrentLicKey = context.GetSavedLicenseKey(type, null);
				}
				catch (Exception) {
				}

				if (sCurrentLicKey != null) {
					// The key is encoded with the platform default encoding plus a trailing NUL
					// byte.
					currentLic = new ComponentLicense(
						System.Text.Encoding.Default.GetBytes(sCurrentLicKey + "\0"));
					
					((IMAP)instance).RuntimeLicense = sCurrentLicKey;

					if (currentLic != null) {
						return (License)currentLic;
					}
				}
			}

			// Reached at design time, or at runtime when no saved key exists.
			currentLic = null;
			if (currentLic == null)
			{
				// we couldn't get a context-specific license (ie this instance
				// is not yet licensed) -- let's find a design license
				string sDesignLic = null;
				int passedDate = 0;

				try {
					sDesignLic = LicenseHelper.GetDesignLicense(31, type, ref passedDate);
				}
				catch (Exception) {
				}

				if (sDesignLic != null) {
					// Saving the key lets a later runtime lookup for this type find it.
					context.SetSavedLicenseKey(type, sDesignLic);
				}
			}

			// A license with a null key is returned even when no design license was found.
			return new ComponentLicense(null);
		}
	}

	public class IPInfoDNSCacheEntryEventArgs : EventArgs {
		internal string Charset;
		
		internal string _RecordName;
		internal int _RecordType;
		internal int _TimeToLive;
		internal int _DataLength;
		internal string _Section;
		internal string _RecordValue;
		internal string _RecordInfo;

		public string RecordName {
			get { return this._RecordName; }
		}

		public int RecordType {
			get { return this._RecordType; }
		}

		public int TimeToLive {
			get { return this._TimeToLive; }
		}

		public int DataLength {
			get { return this._DataLength; }
		}

		public string Section {
			get { return this._Section; }
		}

		public string RecordValue {
			get { return this._RecordValue; }
		}

		public string RecordInfo {
			get { return this._RecordInfo; }
		}
	}

	public class IPInfoErrorEventArgs : EventArgs {
		internal string Charset;
		
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode {
			get { return this._ErrorCode; }
		}

		public string Description {
			get { return this._Description; }
		}
	}

	public class IPInfoRequestCompleteEventArgs : EventArgs {
		internal string Charset;
		
		internal int _RequestId;
		internal int _StatusCode;
		internal string _Description;

		public int RequestId {
			get { return this._RequestId; }
		}

		public int StatusCode {
			get { return this._StatusCode; }
		}

		public string Description {
			get { return this._Description; }
		}
	}
}
