namespace TlsHandshake {
	// The members the asynchronous TCP channel (ProxyTunnel) calls on its buffers (send log, proxy
	// reply, DataIn chunks), under the names it calls them. Ranges are begin and end index.
	internal partial class ByteBuffer {
		public ByteBuffer Append(byte[] data) { return AppendBytes(data); }
		public ByteBuffer Append(byte[] data, int offset, int count) { return AppendRange(data, offset, offset + count); }
		public ByteBuffer Append(string text) { return AppendText(text); }
		public void _TZB(byte[] data, int start, int end) { AppendRange(data, start, end); }
		public void _Nnc(byte[] data) { AppendBytes(data); }
		public int Count() { return GetLength(); }
		public int Available() { return GetLength(); }
		public int _JzF() { return GetLength(); }
		public byte _5Xd(int index) { return ByteAt(index); }
		public byte[] _7SH(int start, int end) { return GetRange(start, end); }
		public ByteBuffer _dph(int start, int end) { return RemoveRange(start, end); }
		public byte[] GetBytes() { return ToArray(); }
		public byte[] _yoC() { return ToArray(); }
		public string GetText() { return ToStringWithEncoding(); }
		// The text collected so far (a proxy reply line); Compact then drops it.
		public string ReadLine() { return ToStringWithEncoding(); }
		public void Compact() { ResetLength(); }
		public void Clear() { ResetLength(); }
		public void _ZdF() { ResetLength(); }
		public void Reset() { ResetBuffer(); }
	}
}
