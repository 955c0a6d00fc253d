/*
 * Captures what loss detection needs from a sent packet. The number, size and flags are read from
 * the packet once, at construction.
 */
using Asn1Support;

namespace CertificateTools {
	internal class SentPacket {
		private Packet packet;

		/// <summary>
		/// Packet Number
		/// </summary>
		internal long PacketNumber;

		/// <summary>
		/// send time
		/// </summary>
		internal long SendTime;

		/// <summary>
		/// total size
		/// </summary>
		internal int PacketSize;

		internal bool IsInFlight;

		internal bool IsAckEliciting;
		public SentPacket(Packet packet, long sendTime) {
			this.packet = packet;
			this.PacketNumber = packet.GetPacketNumber();
			this.SendTime = sendTime;
			this.PacketSize = packet.GetParsedLength();

			this.IsAckEliciting = packet.HasAckElicitingFrame();
			this.IsInFlight = packet.HasPayloadFrames();
		}

		public bool IsStreamPacket() {
			// PacketNumberSpace uses this test to decide whether to apply the peer's ack delay to
			// an RTT sample.
			return this.packet is ShortHeaderPacket;
		}

		public Packet GetPacket() {
			return packet;
		}
	}
}
