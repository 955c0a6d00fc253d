// Absent from the first commit: the getter of the TLS 1.3 code that SBSSLExtensions.cs's TLS13Algorithms
// property calls, written as the inverse of its SetTLS13Algorithm (hash entry high byte, signature entry low byte).
namespace SBSSLCommon
{
	public partial class TElSignatureAlgorithmsSSLExtension
	{
		protected internal int GetTLS13Algorithm(int Index)
		{
			return (FHashAlgorithms[Index] << 8) | FSigAlgorithms[Index];
		}
	}
}
