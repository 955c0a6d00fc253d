// Written from its callers (absent from the part): the exception the Vendor component throws for an
// engine error, as the other ZenviRio*Exception classes do.
namespace nsoftware.ZenviRio {
	[System.Serializable()]
	public class ZenviRioVendorException : ZenviRioException {
		protected ZenviRioVendorException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		internal ZenviRioVendorException(App.Transactions.NativeException e) : base(e) { }
	}
}
