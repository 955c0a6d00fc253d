// Written from the Invoice component, which names these types (absent from the part): its request-mode
// and finance-charge enums (valued as the engine's tri-state IsFinanceCharge field holds them), its
// marker interface and its exception.
namespace nsoftware.ZenviRio {
	public enum InvoiceQBRequestModes {
		rmOnline = 0,
		rmOffline = 1
	}

	/// <summary>The IsFinanceCharge state as the engine's tri-state field holds it.</summary>
	public enum InvoiceFinanceCharges {
		fcNotSet = 0,
		fcTrue = 1,
		fcFalse = 2
	}

	[System.Serializable()]
	public class ZenviRioInvoiceException : ZenviRioException {
		protected ZenviRioInvoiceException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		internal ZenviRioInvoiceException(App.Transactions.NativeException e) : base(e) { }
	}

	internal interface TelriRaComponent5 { }
}
