namespace Core
{
    // Written from its caller: TlsClientSettingsBase's remote-sign handler passes the hash to the external-sign
    // event and reads the signature back as hex, the form the components' ExternalSign events carry.
    public partial class ValueUtilities
    {
        public static string EncodeBytes(byte[] data, int start, int length)
        {
            return BytesToHex(data, start, length);
        }

        // The same hex form, under the name the XML signature engines' remote-sign handler calls.
        public static string EncodeBinaryValue(byte[] data, int start, int length)
        {
            return BytesToHex(data, start, length);
        }

        public static byte[] DecodeBytes(string value)
        {
            return StringToBytes(value);
        }
    }
}
