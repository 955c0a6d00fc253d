// Written from the Estimate component, which names these types (absent from the part): its request-mode
// enum and its exception.
namespace nsoftware.ZenviRio {
	public enum EstimateQBRequestModes {
		rmOnline = 0,
		rmOffline = 1
	}

	[System.Serializable()]
	public class ZenviRioEstimateException : ZenviRioException {
		protected ZenviRioEstimateException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		internal ZenviRioEstimateException(App.Transactions.NativeException e) : base(e) { }
	}
}

namespace App.Transactions {
	internal interface IEstimateEvents { }
}
