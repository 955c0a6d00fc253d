// Written from the Deposit component, which names these types (absent from the part): its request-mode
// enum, its marker interface and its exception.
namespace nsoftware.ZenviRio {
	public enum DepositQBRequestModes {
		rmOnline = 0,
		rmOffline = 1
	}

	[System.Serializable()]
	public class ZenviRioDepositException : ZenviRioException {
		protected ZenviRioDepositException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		internal ZenviRioDepositException(App.Transactions.NativeException e) : base(e) { }
	}

	internal interface DepositSession { }
}
