using System;

namespace nsoftware.@async.IPWorksEncrypt {
	#region Event Arg Classes

	public class OSDPErrorEventArgs : System.EventArgs {
		#region Constructors

		public OSDPErrorEventArgs() {
		}
		#endregion

		public int ErrorCode
		{
			get {
				return _ErrorCode;
			}
		}

		public string Description
		{
			get {
				return _Description;
			}
		}
		internal string Charset = null;
		internal static int[] ErrorCodeTable;

		internal int _ErrorCode = 0;
		internal string _Description = null;
	}

	public class OSDPProgressEventArgs : System.EventArgs {
		#region Constructors

		public OSDPProgressEventArgs() {
		}
		#endregion

		public long BytesProcessed
		{
			get {
				return _BytesProcessed;
			}
		}

		public int PercentProcessed
		{
			get {
				return _PercentProcessed;
			}
		}
		internal string Charset = null;

		internal long _BytesProcessed = 0;
		internal int _PercentProcessed = 0;
	}

	#endregion

}

#if JWS_COMPONENT // JWSExtraValues: the licence provider of JWS, a component absent here
namespace nsoftware.@async.IPWorksEncrypt {

	internal sealed class JWSExtraValues : System.ComponentModel.LicenseProvider {
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions) {
			LicenseFile license = null;
			// Without a context there is nothing to read or save, so null is returned.
			if (context == null) return null;

			if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				string savedKey = null;
				try {
					// A failure reading the saved key counts the same as having none.
					savedKey = context.GetSavedLicenseKey(type, null);
				} catch (Exception) {
				}
				
				if (savedKey != null) {
					// The key is null-terminated, then encoded with the system default code page.
					license = new LicenseFile(System.Text.Encoding.Default.GetBytes(savedKey + "\0"));
					JWS target = (JWS)instance;
					target.RuntimeLicense = savedKey;
				}

				if (license != null)
					return license;
				
			}

			// Reached at design time, or at run time with no saved key; a key found here is saved
			// for later run-time checks.
			if (license == null) {
				String newKey = null;
				int bk = 0;
				try {
					newKey = LicenseKeyReader.C(60, type, ref bk);
				} catch (Exception) {
				}
				
				if (newKey != null)
					context.SetSavedLicenseKey(type, newKey);
			}
			// Returned whether or not a key was found.
			return new LicenseFile(null);

		}
	}

}
#endif
