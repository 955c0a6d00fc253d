// Written from its caller (Core.CadesDocument's signature extraction): a byte range as text, in the hex form
// Core.ValueUtilities writes byte arrays in (the signature's message digest).
namespace Core
{
    public partial class ValueUtilities
    {
        public static string CopyBytes(byte[] Data, int Start, int Length)
        {
            return BytesToHex(Data, Start, Length);
        }
    }
}
