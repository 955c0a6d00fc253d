// Written from the Adjustinventory and Bill components, which name these types (absent from the part):
// their request-mode enums, Bill's events interface and their exceptions. Their event args, licence
// providers and About editors are shipped (ZenviRio.cs, InQBC.cs, LicenseRegistration.cs).
namespace nsoftware.ZenviRio {
	public enum AdjustinventoryQBRequestModes {
		rmOnline = 0,
		rmOffline = 1
	}

	public enum BillQBRequestModes {
		rmOnline = 0,
		rmOffline = 1
	}

	[System.Serializable()]
	public class ZenviRioAdjustinventoryException : ZenviRioException {
		protected ZenviRioAdjustinventoryException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		internal ZenviRioAdjustinventoryException(App.Transactions.NativeException e) : base(e) { }
	}

	[System.Serializable()]
	public class ZenviRioBillException : ZenviRioException {
		protected ZenviRioBillException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		internal ZenviRioBillException(App.Transactions.NativeException e) : base(e) { }
	}

	internal interface IEngineBinding { }
}
