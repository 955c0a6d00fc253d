namespace CertificateTools {
	// The byte-buffer forms the S3 engine (S3ClientBase, CryptoTransferBase) calls, written from those
	// callers: whole-content setters, the backing array for reads straight into it (after SetSize), and
	// dropping a consumed prefix.
	internal partial class ByteBuffer2 {
		public ByteBuffer2 Append(byte[] bytes, int count) { return Append(bytes, 0, count); }
		public void _aFE(byte[] bytes, int count) { Append(bytes, 0, count); }
		public void SetRange(byte[] bytes, int count) { SetData(bytes, count); }
		public void _YLc(byte[] bytes, int count) { SetData(bytes, count); }
		public void SetBytes(byte[] bytes) { Wrap(bytes); }
		public void _Osi(byte[] bytes) { Wrap(bytes); }
		public void SetString(string text) { Clear(); Append(text); }
		public void CopyFrom(ByteBuffer2 other) { Wrap(other.ToArray()); }
		public int _y8C() { return length; }
		public byte[] _LJH() { return ToArray(); }
		public byte[] _osd(int begin) { return SubArray(begin); }
		public void _3Xd() { Clear(); }
		public void _g5A(int count) { _Vnh(0, count); }
		// The content becomes count bytes long; _SWi gives the array to fill.
		public void _iqH(int count) { Clear(); Grow(count); length = count; }
		public byte[] _SWi() { return data; }
		public static bool _6GI(byte[] data, byte[] prefix) { return data.Length >= prefix.Length && StartsWith(data, prefix); }
	}
}
