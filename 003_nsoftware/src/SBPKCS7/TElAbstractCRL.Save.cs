// Written from its callers (TElPKCS7Message's CRL writers, issue 21): saving a CRL to a buffer, absent from the built
// SBCRL.TElAbstractCRL; an extension here so the SBCRL unit's files stay as they are. The DER the CRL was loaded from,
// two-pass (Size less than needed: Size is set, false).
namespace SBPKCS7
{
	internal static class TElAbstractCRLSave
	{
		public static bool SaveToBuffer(this SBCRL.TElAbstractCRL Crl, ref byte[] Buffer, ref int Size)
		{
			byte[] b = Crl.FCachedObject != null ? Crl.FCachedObject.FCRLBinary : Crl.FCRLBinary;
			if (b == null)
				b = new byte[0];
			if (Buffer == null || Size < b.Length || Buffer.Length < b.Length)
			{
				Size = b.Length;
				return false;
			}
			System.Array.Copy(b, Buffer, b.Length);
			Size = b.Length;
			return true;
		}
	}
}
