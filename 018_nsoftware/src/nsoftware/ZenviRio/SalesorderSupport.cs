// Written from the Salesorder component, which names these types (absent from the part): its
// event args (filled by its Fire* methods, as the other components' args are), its licence provider
// (it refuses), its About editor (product 63, as its licence calls give), its connection-mode,
// manually-closed and request-mode enums, its events interface and its exception.
using System;

namespace nsoftware.ZenviRio {
	public class SalesorderErrorEventArgs : EventArgs {
		internal string Charset = null;
		internal int _ErrorCode = 0;
		public int ErrorCode { get { return _ErrorCode; } }
		internal string _Description = null;
		public string Description { get { return _Description; } }
	}

	public class SalesorderSSLServerAuthenticationEventArgs : EventArgs {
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

	public class SalesorderSSLStatusEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Message = null;
		public string Message { get { return _Message; } }
	}

	public class SalesorderStatusEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Message = null;
		public string Message { get { return _Message; } }
	}

	public class SalesorderWarningEventArgs : EventArgs {
		internal string Charset = null;
		internal int _Code = 0;
		public int Code { get { return _Code; } }
		internal string _Description = null;
		public string Description { get { return _Description; } }
	}

	/// <summary>The licence provider: it gives no licence, so LicenseManager.Validate fails as on a missing licence.</summary>
	internal sealed class SalesorderExtraValues : System.ComponentModel.LicenseProvider {
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
			return null;
		}
	}

	public class AboutSalesorderTypeEditor : App.Transactions.TypeEditorBase {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return p(63, context, provider, value);
		}
	}

	/// <summary>How the connection opens the company file, valued as the connection string's qbconnectionmode sets it.</summary>
	public enum SalesorderQBConnectionModes {
		cmSingleUserMode = 1,
		cmMultiUserMode = 2,
		cmDontCare = 3
	}

	/// <summary>The IsManuallyClosed state as the engine's tri-state field holds it.</summary>
	public enum ManuallyCloseds {
		mcNotSet = 0,
		mcTrue = 1,
		mcFalse = 2
	}

	/// <summary>Whether a request is made online or stored offline.</summary>
	public enum SalesorderQBRequestModes {
		rmOnline = 0,
		rmOffline = 1
	}

	[Serializable()]
	public class ZenviRioSalesorderException : ZenviRioException {
		protected ZenviRioSalesorderException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		internal ZenviRioSalesorderException(App.Transactions.NativeException e) : base(e) { }
	}
}

namespace App.Transactions {
	/// <summary>The events of the Salesorder component.</summary>
	internal interface TelriRaComponent6 { }
}
