/*
 * Keeps bytes in memory. Writes append to the end of Data, and reads move ReadPos forward. Once
 * more than 65536 bytes have been read, Data is compacted, so a long-lived stream does not keep
 * every byte already consumed.
 */
using Asn1Support;

namespace CertificateTools {
internal class ByteStream : Asn1Support.ByteStream {
	internal int ReadPos;
	internal byte[] Data;

	public ByteStream(byte[] data) {
		Data = data;
	}

	public byte[] GetData() {
		return Data;
	}

	public override void WriteBytes(byte[] data) {
		WriteRange(data, 0, data.Length);
	}

	/// <summary>
	/// The new array is the old length plus length. The old bytes are copied to the front and the
	/// new bytes are placed from the old end.
	/// </summary>
	public override void WriteRange(byte[] data, int offset, int length) {
		int end = Data.Length;
		if (length + end > Data.Length) {
			byte[] previous = new byte[Data.Length];
			ArrayUtil._V1e(Data, 0, previous, 0, Data.Length);
			Data = new byte[length + end];
			ArrayUtil._V1e(previous, 0, Data, 0, previous.Length);
		}
		ArrayUtil._V1e(data, offset, Data, end, length);
	}

	public override int ReadByte() {
		if (ReadPos > 65536) {
			byte[] rest = new byte[Data.Length - ReadPos];
			ArrayUtil._V1e(Data, ReadPos, rest, 0, Data.Length - ReadPos);
			Data = rest;
			ReadPos = 0;
		}
		if (ReadPos >= Data.Length) {
			return -1;
		}
		return Data[ReadPos++] & 255;
	}

	public override int ReadInto(byte[] buffer) {
		return ReadRange(buffer, 0, buffer.Length);
	}

	/// <summary>
	/// Stops at the first -1 and returns how many bytes were read, which is 0 at the end. A null
	/// buffer still consumes the bytes.
	/// </summary>
	public override int ReadRange(byte[] buffer, int offset, int length) {
		int count = 0;
		int value = -1;
		for (; count < length; count++) {
			value = ReadByte();
			if (value == -1) {
				break;
			}
			if (buffer != null) {
				buffer[offset + count] = (byte) value;
			}
		}
		return count;
	}
} // ByteStream
} // end of namespace CertificateTools
