namespace FtpClient {
	/// <summary>The BER codec's members under the names LdapSession and FilterReader call them.</summary>
	internal sealed partial class BerCodec {
		// encoding
		internal void Ho(int value) { WriteInteger(value); }
		internal void HT(byte[] bytes) { WriteOctetString(bytes); }
		internal void d(byte[] bytes, int tagValue) { EncodeBytes(bytes, tagValue); }
		internal void r(byte[] bytes, int tagValue) { EncodeBytes(bytes, tagValue); }
		internal void d(int tagValue) { SetTag(tagValue); }
		internal void C(int value, int tagValue) { EncodeInteger(value, tagValue); }
		internal void o(bool value, int tagValue) { WriteBoolean(value, tagValue); }
		internal void HA(bool value) { WriteBooleanValue(value); }
		internal void Hr(int value) { WriteEnumerated(value); }
		internal void HK(int tagValue) { EncodeNull(tagValue); }
		internal void Hd(BerCodec child) { AppendChild(child); }
		internal void PM() { BeginSequence(); }
		internal void PI() { BeginSet(); }
		internal byte[] PV() { return GetEncodedBytes(); }
		internal int X() { return GetTag(); }

		// decoding
		internal byte[] koq { get { return Data; } }
		internal void i(byte[] bytes) { Append(bytes); }
		internal bool M() { return HasMoreData(); }
		internal BerCodec j() { return ReadSubstream(); }
		internal void V() { TrimConsumed(); }
		internal void S() { NarrowToContent(); }
		internal int o(int index) { return ReadIntegerAt(index); }
		internal BerCodec T(int index) { return ReadSubstreamAt(index); }
		internal BerCodec i(int index, int errorCode) { return TryReadSubstreamAt(index, errorCode); }
		internal byte[] A(int index) { return ReadBytesAt(index); }
		internal byte[] F(int index, int errorCode) { return ReadBytesOrNull(index, errorCode); }
	}
}
