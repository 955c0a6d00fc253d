// Written from the Vendorcredit component, which names these types (absent from the part): its request-mode
// enum, its exception and its events interface.
using System;

namespace nsoftware.ZenviRio {
	/// <summary>Whether a request is made online or stored offline.</summary>
	public enum VendorcreditQBRequestModes {
		rmOnline = 0,
		rmOffline = 1
	}

	[Serializable()]
	public class ZenviRioVendorcreditException : ZenviRioException {
		protected ZenviRioVendorcreditException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		internal ZenviRioVendorcreditException(App.Transactions.NativeException e) : base(e) { }
	}
}

namespace App.Transactions {
	/// <summary>The events of the Vendorcredit component.</summary>
	internal interface TELRIRAComponent { }
}
