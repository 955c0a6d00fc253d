// Written from the Billpayment component, which names these types (absent from the part): the licence
// its provider builds (it refuses), its About editor (product 51, as its licence calls give), its
// payment-method and request-mode enums, its exception and its events interface.
using System;

namespace nsoftware.ZenviRio {
	public class AboutBillpaymentTypeEditor : App.Transactions.TypeEditorBase {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return p(51, context, provider, value);
		}
	}

	/// <summary>How a bill is paid: 0 by check, 1 by credit card, as the engine names its request.</summary>
	public enum BillpaymentPaymentMethods {
		pmCheck = 0,
		pmCreditCard = 1
	}

	/// <summary>Whether a request is made online or stored offline.</summary>
	public enum BillpaymentQBRequestModes {
		rmOnline = 0,
		rmOffline = 1
	}

	/// <summary>The licence the provider makes from its RuntimeLicense resource; no text makes a valid one (it refuses).</summary>
	internal sealed class QuickBooksLicense : System.ComponentModel.License {
		public QuickBooksLicense(string key) {
			throw new System.ComponentModel.LicenseException(null, null, "The license key is not valid.");
		}

		public override string LicenseKey { get { return null; } }
		public override void Dispose() { }
	}

	[Serializable()]
	public class ZenviRioBillpaymentException : ZenviRioException {
		protected ZenviRioBillpaymentException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		internal ZenviRioBillpaymentException(App.Transactions.NativeException e) : base(e) { }
	}
}

namespace App.Transactions {
	/// <summary>The events of the Billpayment component.</summary>
	internal interface IQuickBooksSession { }
}
