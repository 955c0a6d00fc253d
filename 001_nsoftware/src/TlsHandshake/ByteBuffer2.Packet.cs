using System;

namespace TlsHandshake {
	// The members the async packet reader (PacketSniffer: pcap/pcapng records) calls, under the names it
	// calls them. Numbers are read big-endian here; DefaultConfigSource (below) reads them little-endian.
	internal partial class ByteBuffer2 {
		public ByteBuffer2() { }
		public ByteBuffer2(byte[] bytes) { _fTb(bytes); }

		public void SetData(byte[] bytes) { _fTb(bytes); }
		public void Append(byte[] bytes, int offset, int count) {
			Ensure(count);
			Array.Copy(bytes, offset, data, length, count);
			length += count;
		}
		public void Clear() { _GHB(); }
		public void RemoveRange(int start, int count) {
			Array.Copy(data, start + count, data, start, length - start - count);
			length -= count;
			position = 0;
		}
		public int GetCount() { return length; }
		public byte[] GetBuffer() { return data; }
		public byte[] ToArray() { return _9RC(); }
		public byte[] GetBytes(int offset, int count) {
			byte[] r = new byte[count];
			Array.Copy(data, offset, r, 0, count);
			return r;
		}
		public void Rewind() { _4gH(); }
		public void Seek(int offset) { position = offset; }
		public virtual long ReadNumber(int count) { return _4Fb(count); }
		public int ReadInt32() { return (int)ReadNumber(4); }
		public int ReadInt16() { return (int)ReadNumber(2); }
	}

	// PacketSniffer's reader for little-endian pcap/pcapng data: a ConfigState's default source.
	internal partial class DefaultConfigSource {
		public override long ReadNumber(int count) {
			byte[] bytes = _dLf(count);
			long r = 0;
			for (int i = count - 1; i >= 0; i--) r = (r << 8) | bytes[i];
			return r;
		}
	}
}
