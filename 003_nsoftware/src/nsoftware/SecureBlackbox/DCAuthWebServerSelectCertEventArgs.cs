/*
 * Lets a handler choose a certificate for a connection by writing any of five criteria: common
 * name, key ID, key usage, fingerprint and store type.
 */
using System;

namespace nsoftware.SecureBlackbox{
	public class DCAuthWebServerSelectCertEventArgs : EventArgs {
		internal string Charset;
		/// <summary>
		/// Only the connection ID is read-only. Every other property has a setter, and each starts
		/// null unless its internal field is assigned first.
		/// </summary>
		internal long _ConnectionId;
		internal string _CommonName;
		internal string _KeyID;
		internal string _KeyUsage;
		internal string _Fingerprint;
		internal string _StoreType;
		
		public long ConnectionId {
			get { return _ConnectionId; }
		}
		
		public string CommonName {
			get { return _CommonName; }
			set { _CommonName = value; }
		}
		
		public string KeyID {
			get { return _KeyID; }
			set { _KeyID = value; }
		}
		
		public string KeyUsage {
			get { return _KeyUsage; }
			set { _KeyUsage = value; }
		}
		
		public string Fingerprint {
			get { return _Fingerprint; }
			set { _Fingerprint = value; }
		}
		
		public string StoreType {
			get { return _StoreType; }
			set { _StoreType = value; }
		}
		
		public DCAuthWebServerSelectCertEventArgs() : base() { }
	}
}
