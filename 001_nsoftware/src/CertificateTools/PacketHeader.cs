namespace CertificateTools {
	/// <summary>
	/// Holds header values of a packet.
	/// </summary>
	internal class PacketHeader {
		/// <summary>
		/// Label starts empty, Token starts null and the numbers start at zero.
		/// </summary>
		public string Label = "";
		public int Kvno;
		public int Length;
		public byte[] Token;
	}
}
