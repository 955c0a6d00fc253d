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

        // TLSSettings.SetPreSharedKey (CertificateManager's CRL loader takes the TLS settings): hex text to bytes.
        public static byte[] HexToBytes(string value)
        {
            return StringToBytes(value);
        }
    }
}
