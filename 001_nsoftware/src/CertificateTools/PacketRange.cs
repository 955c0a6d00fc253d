namespace CertificateTools {
	/// <summary>
	/// Used to record the maximum and minimum equal ranges applicable to Packets sharing the same Packet_Numbers Space.
	/// </summary>
	internal class PacketRange {
		/// <summary>
		/// Start and End are inclusive. Length of 4..7 is 4.
		/// </summary>
		public PacketRange Previous;
		public PacketRange Next;
		public long Start = -1;
		public long End = -1;
		public PacketRange(long packetNumber) {
			this.Start = packetNumber;
			this.End = packetNumber;
		}

		public PacketRange(long start, long end) {
			this.Start = start;
			this.End = end;
		}
		public long Length() {
			return this.End - this.Start + 1;
		}
	}
}
