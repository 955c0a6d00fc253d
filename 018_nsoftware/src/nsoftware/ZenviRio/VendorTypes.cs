// Written from the Vendor component, which names these types (absent from the part).
namespace nsoftware.ZenviRio {
	/// <summary>Whether a request is made online or stored offline.</summary>
	public enum VendorQBRequestModes {
		rmOnline = 0,
		rmOffline = 1
	}

	/// <summary>The events of the Vendor component.</summary>
	internal interface IVendorEvents { }
}
