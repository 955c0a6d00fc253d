namespace Core
{
    // Written from its caller (Core/DtlsServerSession.cs's SRTP key material): the hex form of a byte range.
    public partial class ValueUtilities
    {
        public static string BinaryToHex(byte[] data, int start, int length)
        {
            return BytesToHex(data, start, length);
        }
    }
}
