// Written from the Purchaseorder component, which names these types (absent from the part): its event
// args (filled by its Fire* methods, as the other components' args are), its request-mode enum, its
// events interface and its exception. Its licence provider and About editor are in
// UserQbxmlconnector.cs.
using System;

namespace nsoftware.ZenviRio {
	public class PurchaseorderErrorEventArgs : EventArgs {
		internal string Charset = null;
		internal int _ErrorCode = 0;
		public int ErrorCode { get { return _ErrorCode; } }
		internal string _Description = null;
		public string Description { get { return _Description; } }
	}

	public class PurchaseorderSSLServerAuthenticationEventArgs : EventArgs {
		internal string Charset = null;
		internal byte[] _CertEncodedB = null;
		public byte[] CertEncodedB { get { return _CertEncodedB; } }
		public string CertEncoded { get { return App.Transactions.CertificateTextEncoder.G(CertEncodedB, Charset); } }
		internal string _CertSubject = null;
		public string CertSubject { get { return _CertSubject; } }
		internal string _CertIssuer = null;
		public string CertIssuer { get { return _CertIssuer; } }
		internal string _Status = null;
		public string Status { get { return _Status; } }
		internal bool _Accept = false;
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
	}

	public class PurchaseorderSSLStatusEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Message = null;
		public string Message { get { return _Message; } }
	}

	public class PurchaseorderStatusEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Message = null;
		public string Message { get { return _Message; } }
	}

	public class PurchaseorderWarningEventArgs : EventArgs {
		internal string Charset = null;
		internal int _Code = 0;
		public int Code { get { return _Code; } }
		internal string _Description = null;
		public string Description { get { return _Description; } }
	}

	public enum PurchaseorderQBRequestModes {
		rmOnline = 0,
		rmOffline = 1
	}

	[Serializable()]
	public class ZenviRioPurchaseorderException : ZenviRioException {
		protected ZenviRioPurchaseorderException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		internal ZenviRioPurchaseorderException(App.Transactions.NativeException e) : base(e) { }
	}

	internal interface IRequestOwner { }
}
