namespace Core
{
    // Written from its caller (SigningWebServer's key/certificate endpoints): the hex id in a URI back into bytes.
    public partial class ValueUtilities
    {
        public static byte[] HexToBinary(string value)
        {
            return StringToBytes(value);
        }
    }
}
