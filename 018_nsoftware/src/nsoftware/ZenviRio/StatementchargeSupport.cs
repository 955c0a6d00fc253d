// Written from the Statementcharge component, which names these types (absent from the part): its
// event args (filled by its Fire* methods, as the other components' args are), its licence provider
// (it refuses), its About editor (product 12, as its licence calls give), its request-mode enum,
// its events interface and its exception.
using System;

namespace nsoftware.ZenviRio {
	public class StatementchargeErrorEventArgs : EventArgs {
		internal string Charset = null;
		internal int _ErrorCode = 0;
		public int ErrorCode { get { return _ErrorCode; } }
		internal string _Description = null;
		public string Description { get { return _Description; } }
	}

	public class StatementchargeSSLServerAuthenticationEventArgs : EventArgs {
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

	public class StatementchargeSSLStatusEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Message = null;
		public string Message { get { return _Message; } }
	}

	public class StatementchargeStatusEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Message = null;
		public string Message { get { return _Message; } }
	}

	public class StatementchargeWarningEventArgs : EventArgs {
		internal string Charset = null;
		internal int _Code = 0;
		public int Code { get { return _Code; } }
		internal string _Description = null;
		public string Description { get { return _Description; } }
	}

	/// <summary>The licence provider: it gives no licence, so LicenseManager.Validate fails as on a missing licence.</summary>
	internal sealed class StatementchargeExtraValues : System.ComponentModel.LicenseProvider {
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
			return null;
		}
	}

	public class AboutStatementchargeTypeEditor : App.Transactions.TypeEditorBase {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return p(12, context, provider, value);
		}
	}

	/// <summary>Whether a request is made online or stored offline.</summary>
	public enum StatementchargeQBRequestModes {
		rmOnline = 0,
		rmOffline = 1
	}

	[Serializable()]
	public class ZenviRioStatementchargeException : ZenviRioException {
		protected ZenviRioStatementchargeException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		internal ZenviRioStatementchargeException(App.Transactions.NativeException e) : base(e) { }
	}
}

namespace App.Transactions {
	/// <summary>The events of the Statementcharge component.</summary>
	internal interface TelriRaConnector { }
}
