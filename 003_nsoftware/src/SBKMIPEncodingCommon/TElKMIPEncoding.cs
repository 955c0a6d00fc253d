// Written from their callers (the KMIP attribute classes): the item types of the KMIP encoding by name, the TTLV type
// codes (SB_KMIP_TYPE_* in __Global).
namespace SBKMIPEncodingCommon
{
	public enum TElKMIPEncoding
	{
		enStructure = 1,
		enInteger,
		enLongInteger,
		enBigInteger,
		enEnumeration,
		enBoolean,
		enTextString,
		enByteString,
		enDateTime,
		enInterval
	}

	public static class TElKMIPValueType
	{
		public const int vtStructure = __Global.SB_KMIP_TYPE_STRUCTURE;
	}
}
