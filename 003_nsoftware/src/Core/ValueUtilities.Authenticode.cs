namespace Core
{
    // Written from its caller: the Authenticode signer passes timestamp requests, hashes and OIDs to its events in
    // the components' hex form and reads them back from it, under these names.
    public partial class ValueUtilities
    {
        public static string EncodeBinary(byte[] data, int start, int length)
        {
            return BytesToHex(data, start, length);
        }

        public static byte[] DecodeBinary(string value)
        {
            return StringToBytes(value);
        }
    }
}
