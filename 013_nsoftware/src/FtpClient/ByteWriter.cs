using System.IO;

namespace FtpClient {
	/// <summary>A growing byte buffer the BER codec writes encodings into.</summary>
	internal sealed class ByteWriter {
		private readonly MemoryStream data = new MemoryStream();

		/// <summary>Writes the low byte of the value.</summary>
		public void by(long value) {
			data.WriteByte((byte) value);
		}

		public void by(byte[] bytes) {
			data.Write(bytes, 0, bytes.Length);
		}

		public void HZ() {
			data.SetLength(0);
		}

		public long Hl() {
			return data.Length;
		}

		public byte[] Hf() {
			return data.ToArray();
		}
	}
}
