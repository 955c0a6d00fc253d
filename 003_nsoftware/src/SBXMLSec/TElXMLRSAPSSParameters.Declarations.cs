// Minimal declaration: the RSA-PSS signature method parameters TElXMLSigner reads when it builds a remote
// (DC) signing request. Absent from the first commit; the values are held (nothing reads or writes them as XML).
namespace SBXMLSec
{
	public class TElXMLRSAPSSParameters : TElXMLAlgorithmParameters
	{
		public int SaltLength;
		public int MaskGenerationFunction;
		public int TrailerField;
	}
}
