// Written from its callers (the timestamping engines): binary values as text in the hex form Core.ValueUtilities
// writes byte arrays in (as SBBufferUtils.BinaryToString does): the TimestampRequest event's request and response, and the
// TimestampVerifier engine's message imprint.
namespace Core
{
    public partial class ValueUtilities
    {
        public static string BinaryToString(byte[] Data, int Start, int Length)
        {
            return BytesToHex(Data, Start, Length);
        }

        public static byte[] StringToBinary(string S)
        {
            return HexToBytes(S);
        }

        public static string CopyOfRange(byte[] Data, int Start, int Length)
        {
            return BytesToHex(Data, Start, Length);
        }
    }
}
