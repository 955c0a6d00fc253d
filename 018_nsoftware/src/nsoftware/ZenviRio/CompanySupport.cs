// Written from the Company component, which names these types (absent from the part): its events
// interface and its exception.
namespace nsoftware.ZenviRio {
	[System.Serializable()]
	public class ZenviRioCompanyException : ZenviRioException {
		protected ZenviRioCompanyException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		internal ZenviRioCompanyException(App.Transactions.NativeException e) : base(e) { }
	}
}

namespace App.Transactions {
	/// <summary>The events of the Company component.</summary>
	internal interface IQuickBooksComponent { }
}
