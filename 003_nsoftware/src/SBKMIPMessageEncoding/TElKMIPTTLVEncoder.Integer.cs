using SBKMIPConstants;

// Written from its callers (TElKMIPTTLVEncoder's decoder): the absent reader of 32-bit values in the message buffer.
namespace SBKMIPMessageEncoding
{
	public partial class TElKMIPTTLVEncoder
	{
		/// <summary>The big-endian value of the ValueLength (1 to 4) bytes of FMessage at StartIndex: the length fields and
		/// the integer, enumeration and interval values (4 bytes; their padding follows). Other lengths, or bytes past the
		/// end of the message, are an invalid message.</summary>
		protected internal int GetIntegerValue(int StartIndex, int ValueLength)
		{
			if (ValueLength < 1 || ValueLength > 4 || FMessage == null || StartIndex < 0 || StartIndex + ValueLength > FMessage.Length)
				throw new EElKMIPError("Invalid TTLV Message");
			int Result = 0;
			for (int i = 0; i < ValueLength; i++)
				Result = (Result << 8) | FMessage[StartIndex + i];
			return Result;
		}
	}
}
