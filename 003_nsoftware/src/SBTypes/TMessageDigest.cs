// Written from their callers (the built-in hash function, the SB hash units): the message digest records of SBTypes are absent
// from the first commit. No caller reads their fields; each carries the digest bytes in order, read out by
// SBBufferUtils.DigestToByteArrayNNN.
namespace SBTypes
{
	public struct TMessageDigest128 { public byte[] Bytes; }
	public struct TMessageDigest160 { public byte[] Bytes; }
	public struct TMessageDigest224 { public byte[] Bytes; }
	public struct TMessageDigest256 { public byte[] Bytes; }
	public struct TMessageDigest384 { public byte[] Bytes; }
	public struct TMessageDigest512 { public byte[] Bytes; }
}
