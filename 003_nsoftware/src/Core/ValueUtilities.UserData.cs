namespace Core
{
    // Written from its caller (UserManagerCore.ImportUser): the hidden-name member turning the text ExportUser produced
    // (SBBufferUtils.BinaryToString: hex) back into bytes.
    public partial class ValueUtilities
    {
        public static byte[] _VLB(string value)
        {
            return StringToBytes(value);
        }
    }
}
