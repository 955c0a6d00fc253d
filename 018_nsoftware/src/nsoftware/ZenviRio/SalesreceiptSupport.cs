// Written from the Salesreceipt component and SalesReceiptItem.cs, which name these types (absent from
// the part): the component's event args (filled by its Fire* methods, as the other components' args
// are), its licence provider (it refuses), its About editor (product 42, as its licence calls give),
// its request-mode enum, its events interface and its exception; and the types the interfaces at the
// end of SalesReceiptItem.cs are declared on. Nothing calls a member of those, so they have none.
using System;

namespace nsoftware.ZenviRio {
	public class SalesreceiptErrorEventArgs : EventArgs {
		internal string Charset = null;
		internal int _ErrorCode = 0;
		public int ErrorCode { get { return _ErrorCode; } }
		internal string _Description = null;
		public string Description { get { return _Description; } }
	}

	public class SalesreceiptSSLServerAuthenticationEventArgs : EventArgs {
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

	public class SalesreceiptSSLStatusEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Message = null;
		public string Message { get { return _Message; } }
	}

	public class SalesreceiptStatusEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Message = null;
		public string Message { get { return _Message; } }
	}

	public class SalesreceiptWarningEventArgs : EventArgs {
		internal string Charset = null;
		internal int _Code = 0;
		public int Code { get { return _Code; } }
		internal string _Description = null;
		public string Description { get { return _Description; } }
	}

	internal sealed class SalesreceiptExtraValues : System.ComponentModel.LicenseProvider {
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
			return null;
		}
	}

	public class AboutSalesreceiptTypeEditor : App.Transactions.TypeEditorBase {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return p(42, context, provider, value);
		}
	}

	public enum SalesreceiptQBRequestModes {
		rmOnline = 0,
		rmOffline = 1
	}

	[Serializable()]
	public class ZenviRioSalesreceiptException : ZenviRioException {
		protected ZenviRioSalesreceiptException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		internal ZenviRioSalesreceiptException(App.Transactions.NativeException e) : base(e) { }
	}

	internal interface TelriRaComponent8 { }
}

namespace App.Transactions {
	internal sealed class NativeCursor { }
	internal interface IRecordCursor { }
	internal interface IRecordSink { }
	internal interface IRecordSource { }
	internal interface INativeEvents { }
	internal sealed class ConnectionParams { }
	internal sealed class ListenerOptions { }
}
