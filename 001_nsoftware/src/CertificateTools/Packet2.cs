using System.Collections.Generic;

namespace CertificateTools {
	/// <summary>
	/// A container that holds a packet with header, body and extensions.
	/// </summary>
	internal class Packet2 {
		/// <summary>The raw bytes.</summary>
		public byte[] Raw;
		/// <summary>
		/// Header and Body are created with the packet, while Raw starts null.
		/// </summary>
		public PacketHeader Header = new PacketHeader();
		public PacketBody Body = new PacketBody();
		public List<AlgorithmIdentifier2> Extensions = new List<AlgorithmIdentifier2>();
	}
}
