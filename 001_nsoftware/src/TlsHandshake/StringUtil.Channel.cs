using System;
using System.Security.Cryptography;

namespace TlsHandshake {
	// The members the asynchronous TCP channel (ProxyTunnel and its digest helper) calls, under the
	// names it calls them; each does what the synchronous core (CertificateTools.StringUtil) does for the
	// same step of TcpClientControl.
	internal static partial class StringUtil {
		public static bool AreEqual(string a, string b) { return CertificateTools.StringUtil.AreEqual(a, b); }
		public static bool IsEmpty(string s) { return string.IsNullOrEmpty(s); }
		// SysLog's parser (SyslogClient, ElementTag, ManagementSession).
		public static string[] Split(string s, string separator) { return Split(s, separator, false, false); }
		public static string[] _Ptj(string s, string separator) { return Split(s, separator, false, false); }
		public static string Substring(string s, int begin, int end) { return Slice(s, begin, end); }
		public static string Substring(string s, int begin) { return s.Substring(begin); }
		public static string ToText(byte[] b, int offset, int count) { return GetString(b, offset, count); }
		public static byte[] CopyBytes(byte[] b, int offset, int count) { return CopyRange(b, offset, count); }
		public static string[] Split(string s, string separator, bool removeEmpty) { return Split(s, separator, removeEmpty, false); }
		public static string SubstringFrom(string s, int begin) { return s.Substring(begin); }
		public static string Tail(string s, int begin) { return s.Substring(begin); }
		public static string _05G(string s, int begin) { return s.Substring(begin); }
		public static string _Cad(string s, int begin, int end) { return Slice(s, begin, end); }
		public static string Normalize(string s) { return s == null ? "" : s; }
		public static string NormalizeHost(string host) { return host == null ? "" : host.Trim(); }
		public static byte[] GetBytes(string s) { return ToBytes(s); }
		public static byte[] StringToBytes(string s) { return ToBytes(s); }
		public static byte[] EncodeLabel(string s) { return ToBytes(s); }
		public static string BytesToString(byte[] b) { return GetString(b); }
		public static string _FXI(byte[] b) { return GetString(b); }
		public static byte[] CloneBytes(byte[] b) { return _cQH(b); }
		// The buffered text decoded in the named charset.
		public static string Protect(byte[] b, string charset) { return _wf(b, charset); }
		public static byte[] Base64Encode(byte[] b) { return CertificateTools.StringUtil.Base64Encode(b); }
		public static byte[] Base64Decode(byte[] b) { return CertificateTools.StringUtil.Base64Decode(b); }
		public static bool BytesEqual(byte[] a, byte[] b) { return CertificateTools.StringUtil.BytesEqual(a, b); }
		public static bool BytesMatch(byte[] a, byte[] b) { return CertificateTools.StringUtil.BytesMatch(a, b); }
		public static string ToPrintable(byte[] b) { return CertificateTools.StringUtil.ToPrintable(b); }
		public static string _myi(byte[] b) { return ToPrintable(b); }
		public static string FormatHex(byte b) { return CertificateTools.StringUtil.ToHexByte(b); }
		public static string _Y2B(byte b) { return FormatHex(b); }
		// The TLS extensions setting: bytes as hex text and back.
		public static string FormatList(byte[] b) { return b == null ? null : CertificateTools.StringUtil.ToHex(b); }
		public static byte[] ParseList(string s) { return CertificateTools.StringUtil.FromHex(s); }
		public static string[] _Xud(string s, string separator, bool removeEmpty) { return Split(s, separator, removeEmpty, true); }
		public static byte[] _VTg(int value, int size) { return NumberToBytes(value, size); }
		// The hex text of a number (the digest nonce count).
		public static long _5eJ(string s) { return ParseHex(s); }
		// Random bytes as hex text (digest nonce and opaque).
		public static string _NrF(byte[] b) { return GetString(_k8I(8, b)); }
		// Digest transforms by id: 6 MD5, 8 lower-case hex text; other ids leave the bytes as they are.
		public static byte[] _k8I(int id, byte[] b) {
			switch (id) {
			case 6:
				using (MD5 md5 = MD5.Create()) return md5.ComputeHash(b);
			case 8:
				return ToBytes(CertificateTools.StringUtil.ToHex(b).ToLowerInvariant());
			default:
				return b;
			}
		}
	}
}
