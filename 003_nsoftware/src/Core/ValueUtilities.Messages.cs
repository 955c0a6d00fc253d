// Written from its caller (RawAttributeList in SignatureAttributeList.cs): a tag held as OID bytes in a string,
// one byte per character (SBUtils' BytesOfString).
namespace Core
{
    public partial class ValueUtilities
    {
        public static byte[] BytesOfString(string S)
        {
            return SBUtils.__Global.BytesOfString(S);
        }
    }
}
