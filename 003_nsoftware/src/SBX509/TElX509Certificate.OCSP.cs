// Written from its callers (SBOCSPClient's certificate id: GetOCSPCertID): the two-call form of GetPublicKeyBlob, absent
// from the first commit. A call with too small a Buffer only sets Size.
namespace SBX509
{
	public partial class TElX509Certificate
	{
		public void GetPublicKeyBlob(ref byte[] Buffer, ref int Size)
		{
			byte[] blob = GetPublicKeyBlob();
			int len = blob == null ? 0 : blob.Length;
			if (Buffer != null && Size >= len && Buffer.Length >= len)
				System.Array.Copy(blob, Buffer, len);
			Size = len;
		}
	}
}
