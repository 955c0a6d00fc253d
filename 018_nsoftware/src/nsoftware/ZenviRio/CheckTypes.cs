// Written from the Check component and the line classes, which name these types (absent from the part).
// The exception is the one the Check component throws for an engine error, as the other components do.
namespace nsoftware.ZenviRio {
	/// <summary>Whether a request is made online or stored offline.</summary>
	public enum CheckQBRequestModes {
		rmOnline = 0,
		rmOffline = 1
	}

	/// <summary>Billable status of a line; the values the engines map to Billable, NotBillable, HasBeenBilled.</summary>
	public enum BillableStatus {
		bsEmpty = 0,
		bsBillable = 1,
		bsNotBillable = 2,
		bsHasBeenBilled = 3
	}

	/// <summary>The events of the Check component.</summary>
	internal interface IComponentCore { }

	[System.Serializable()]
	public class ZenviRioCheckException : ZenviRioException {
		protected ZenviRioCheckException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		internal ZenviRioCheckException(App.Transactions.NativeException e) : base(e) { }
	}
}
