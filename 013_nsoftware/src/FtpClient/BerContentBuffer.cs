using System.IO;

namespace FtpClient {
	/// <summary>Joins the content bytes of a constructed BER value (BerCodec's byte buffer: C appends, T returns all).</summary>
	internal sealed class BerContentBuffer {
		private MemoryStream data = new MemoryStream();

		public void C(byte[] bytes) {
			data.Write(bytes, 0, bytes.Length);
		}

		public byte[] T() {
			return data.ToArray();
		}
	}
}
