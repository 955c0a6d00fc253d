/*
 * Static forwarders that hand text or bytes, together with a charset name, on to SnmpCodec for
 * conversion.
 */
using nsoftware.Sys.Internal.Public;

namespace MibParsing
{
    internal sealed class TextCodec
	{
        public static byte[] GetBytes(string text, string charset)
        {
            return SnmpCodec.x(text, charset);
        }

        public static string GetString(byte[] data, string charset)
        {
            return SnmpCodec.A(data, charset);
        }
	} // class
} // MibParsing
