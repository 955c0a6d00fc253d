using System.Net;

namespace TlsHandshake {
	// Absent helper of the asynchronous engines, written from its callers: an address as the bytes a
	// socket option takes.
	internal static class AddressConverter {
		public static byte[] GetAddressBytes(IPAddress address) { return address.GetAddressBytes(); }
	}
}
