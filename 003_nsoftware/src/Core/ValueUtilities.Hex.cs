namespace Core
{
    // Written from its callers (Core.MultipartMessage's HexEncode and DN hex values): the hidden-name hex encoder, the
    // counterpart of _VLB.
    public partial class ValueUtilities
    {
        public static string _k8b(byte[] data, int start, int length)
        {
            return BytesToHex(data, start, length);
        }
    }
}
