// Written from its callers (TElPKCS12Message's version and MAC iteration fields, ProcessPBEAlgorithmParams): a member of the unit's
// __Global absent from the first commit.
namespace SBPKCS12
{
	public partial class __Global
	{
		/// <summary>An ASN.1 INTEGER's content bytes (big-endian) as an int.</summary>
		public static int BufToInt(byte[] Buffer)
		{
			int Result = 0;
			if (Buffer != null)
				for (int i = 0; i < Buffer.Length; i++)
					Result = (Result << 8) | Buffer[i];
			return Result;
		}
	}
}
