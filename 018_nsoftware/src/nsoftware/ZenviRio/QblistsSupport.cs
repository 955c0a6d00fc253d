// Written from the Qblists component, which names these types (absent from the part): its event args
// (filled by its Fire* methods, as the other components' args are), its licence provider (it refuses),
// its About editor (product 93, as its licence calls give), its enums (valued as the engine names
// them), its request-mode enum, its exception and its events interface.
using System;

namespace nsoftware.ZenviRio {
	public class QblistsErrorEventArgs : EventArgs {
		internal string Charset = null;
		internal int _ErrorCode = 0;
		public int ErrorCode { get { return _ErrorCode; } }
		internal string _Description = null;
		public string Description { get { return _Description; } }
	}

	public class QblistsSSLServerAuthenticationEventArgs : EventArgs {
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

	public class QblistsSSLStatusEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Message = null;
		public string Message { get { return _Message; } }
	}

	public class QblistsStatusEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Message = null;
		public string Message { get { return _Message; } }
	}

	public class QblistsWarningEventArgs : EventArgs {
		internal string Charset = null;
		internal int _Code = 0;
		public int Code { get { return _Code; } }
		internal string _Description = null;
		public string Description { get { return _Description; } }
	}

	/// <summary>The licence provider: it gives no licence, so LicenseManager.Validate fails as on a missing licence.</summary>
	internal sealed class QblistsExtraValues : System.ComponentModel.LicenseProvider {
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
			return null;
		}
	}

	public class AboutQblistsTypeEditor : App.Transactions.TypeEditorBase {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return p(93, context, provider, value);
		}
	}

	/// <summary>The list a Qblists entry belongs to, valued as the engine's ResolveListTypeName maps them.</summary>
	public enum QblistsListTypes {
		ltNotSet, ltClass, ltCustomerType, ltJobType, ltPaymentMethod, ltPayrollItemWage, ltSalesTaxCode, ltShipMethod, ltSalesRep,
		ltVendorType, ltVehicle, ltStandardTerms, ltDateDrivenTerms
	}

	/// <summary>Whether a request is made online or stored offline.</summary>
	public enum QblistsQBRequestModes {
		rmOnline = 0,
		rmOffline = 1
	}

	[Serializable()]
	public class ZenviRioQblistsException : ZenviRioException {
		protected ZenviRioQblistsException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		internal ZenviRioQblistsException(App.Transactions.NativeException e) : base(e) { }
	}
}

namespace App.Transactions {
	/// <summary>The events of the Qblists component.</summary>
	internal interface TelriRaComponent2 { }
}
