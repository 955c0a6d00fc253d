// Written from the Item component, which names these types (absent from the part): its item-type enum
// (valued as ItemEngine indexes the item types), its request-mode enum, its events interface and its
// exception.
namespace nsoftware.ZenviRio {
	public enum ItemItemTypes {
		itUnknown = 0, itService = 1, itInventory = 2, itNonInventory = 3, itPayment = 4, itDiscount = 5, itSalesTax = 6,
		itSubtotal = 7, itOtherCharge = 8, itInventoryAssembly = 9, itGroup = 10, itSalesTaxGroup = 11, itFixedAsset = 12
	}

	public enum ItemQBRequestModes {
		rmOnline = 0,
		rmOffline = 1
	}

	[System.Serializable()]
	public class ZenviRioItemException : ZenviRioException {
		protected ZenviRioItemException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		internal ZenviRioItemException(App.Transactions.NativeException e) : base(e) { }
	}
}

namespace App.Transactions {
	internal interface IEventSink { }
}
