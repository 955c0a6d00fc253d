// Written from the Pricelevel component, which names these types (absent from the part): its event
// args (filled by its Fire* methods, as the other components' args are), its licence provider (it
// refuses), its About editor (product 92, as its licence calls give), its price-level-type and
// request-mode enums, the relative-to enum of PriceLevelItem (valued as ComponentCore and
// PriceLevelItemImpl name their values) and its events interface.
using System;

namespace nsoftware.ZenviRio {
	public class PricelevelErrorEventArgs : EventArgs {
		internal string Charset = null;
		internal int _ErrorCode = 0;
		public int ErrorCode { get { return _ErrorCode; } }
		internal string _Description = null;
		public string Description { get { return _Description; } }
	}

	public class PricelevelSSLServerAuthenticationEventArgs : EventArgs {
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

	public class PricelevelSSLStatusEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Message = null;
		public string Message { get { return _Message; } }
	}

	public class PricelevelStatusEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Message = null;
		public string Message { get { return _Message; } }
	}

	public class PricelevelWarningEventArgs : EventArgs {
		internal string Charset = null;
		internal int _Code = 0;
		public int Code { get { return _Code; } }
		internal string _Description = null;
		public string Description { get { return _Description; } }
	}

	internal sealed class PricelevelExtraValues : System.ComponentModel.LicenseProvider {
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
			return null;
		}
	}

	public class AboutPricelevelTypeEditor : App.Transactions.TypeEditorBase {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return p(92, context, provider, value);
		}
	}

	public enum PricelevelPriceLevelTypes {
		tUnspecified = 0,
		tFixedPercentage = 1,
		tPerItem = 2
	}

	public enum PricelevelQBRequestModes {
		rmOnline = 0,
		rmOffline = 1
	}

	public enum TAdjustRelativeTos {
		aNotSet = 0,
		aStandardPrice = 1,
		aCost = 2,
		aCurrentCustomPrice = 3
	}
}

namespace App.Transactions {
	internal interface TelriRaConfigurable { }
}
