// Absent from the first commit, written from its callers (CertificateStorage's engine saves a one-certificate storage
// and a single-certificate export through it): the certificate in a format of SaveToBuffer(Password, Format), written to a file;
// -1 for an unknown format (as TElX509CertificateEx.SaveToFile, which hides this one).
using System.IO;

namespace SBX509
{
	public partial class TElX509Certificate
	{
		public int SaveToFile(string FileName, string Password, int Format)
		{
			if (Format < 1 || Format > 4)
				return -1;
			byte[] buf = SaveToBuffer(Password, Format);
			File.WriteAllBytes(FileName, buf);
			return 0;
		}
	}
}
