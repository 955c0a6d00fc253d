/*
 * Describes one signature to a signature-list event handler: what was signed, who issued it, and
 * which algorithms were used. Handlers get read-only properties over internal fields that code in
 * the same assembly sets.
 */
using System;
namespace nsoftware.@async.IPWorksEncrypt {
	/// <summary> Information about the current signature. </summary>
	public class KeymgrSignatureListEventArgs : EventArgs {
		internal string Charset = null;

		public string UserId {
			get { return _UserId; }
		}
		internal string _UserId = null;

		public string IssuerKeyId {
			get { return _IssuerKeyId; }
		}
		internal string _IssuerKeyId = null;

		public string IssuerUserId {
			get { return _IssuerUserId; }
		}
		internal string _IssuerUserId = null;

		public string PublicKeyAlgorithm {
			get { return _PublicKeyAlgorithm; }
		}
		internal string _PublicKeyAlgorithm = null;

		public string Curve {
			get { return _Curve; }
		}
		internal string _Curve = null;

		public string HashAlgorithm {
			get { return _HashAlgorithm; }
		}
		internal string _HashAlgorithm = null;

		/// <summary>
		/// The date is held as a string and is not parsed into a DateTime.
		/// </summary>
		public string EffectiveDate {
			get { return _EffectiveDate; }
		}
		internal string _EffectiveDate = null;

		/// <summary>
		/// SignatureClass and ValidityStatus are plain integers that stay 0 unless set.
		/// </summary>
		public int SignatureClass {
			get { return _SignatureClass; }
		}
		internal int _SignatureClass = 0;

		public int ValidityStatus {
			get { return _ValidityStatus; }
		}
		internal int _ValidityStatus = 0;

	}
}
