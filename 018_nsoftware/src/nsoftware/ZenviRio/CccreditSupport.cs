// Written from the Cccredit component, which names these types (absent from the part): its
// request-mode enum, its events interface and its exception.
namespace nsoftware.ZenviRio {
	/// <summary>Whether a request is made online or stored offline.</summary>
	public enum CccreditQBRequestModes {
		rmOnline = 0,
		rmOffline = 1
	}

	[System.Serializable()]
	public class ZenviRioCccreditException : ZenviRioException {
		protected ZenviRioCccreditException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		internal ZenviRioCccreditException(App.Transactions.NativeException e) : base(e) { }
	}
}

namespace App.Transactions {
	/// <summary>The events of the Cccredit component.</summary>
	internal interface IComponentCore2 { }
}
