/*
 * Describes one subkey to a subkey-list event handler: its identity, public-key parameters, usage,
 * dates and revocation state. Handlers can only read the properties; same-assembly code fills the
 * internal backing fields, whose defaults are null, zero or false.
 */
using System;
namespace nsoftware.@async.IPWorksEncrypt {
	/// <summary> Information about the current subkey. </summary>
	public class KeymgrSubkeyListEventArgs : EventArgs {
		internal string Charset = null;

		public string KeyId {
			get { return _KeyId; }
		}
		internal string _KeyId = null;

		public string Fingerprint {
			get { return _Fingerprint; }
		}
		internal string _Fingerprint = null;

		public string PublicKeyAlgorithm {
			get { return _PublicKeyAlgorithm; }
		}
		internal string _PublicKeyAlgorithm = null;

		public int PublicKeyLength {
			get { return _PublicKeyLength; }
		}
		internal int _PublicKeyLength = 0;

		public string Curve {
			get { return _Curve; }
		}
		internal string _Curve = null;

		/// <summary>
		/// Usage is held twice, as the integer UsageFlags and as the Usage text; nothing in this
		/// class keeps the two in step.
		/// </summary>
		public int UsageFlags {
			get { return _UsageFlags; }
		}
		internal int _UsageFlags = 0;

		public string Usage {
			get { return _Usage; }
		}
		internal string _Usage = null;

		public string EffectiveDate {
			get { return _EffectiveDate; }
		}
		internal string _EffectiveDate = null;

		public string ExpirationDate {
			get { return _ExpirationDate; }
		}
		internal string _ExpirationDate = null;

		public bool Revoked {
			get { return _Revoked; }
		}
		internal bool _Revoked = false;

	}
}
