// Minimal declaration (issue 21): the timestamp info the message verifier reads from a signer's timestamp token (the
// first-commit TSP client units are not in the build). Parsing a token raises "unsupported".
namespace SBTSPClient
{
	public class TElClientTSPInfo : SBBaseClasses.TSBDisposableBase
	{
		public int LastValidationResult { get; set; }
		public byte[] MessageImprint { get; set; }

		public int ParseCMS(byte[] Buffer)
		{
			throw new System.NotSupportedException("Timestamp tokens are not supported: the TSP client units are not in the build.");
		}
	}
}
