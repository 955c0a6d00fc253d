// Written from its caller (issue 21; the PDF signature engines' revocation-info lookup): a response compared with the
// encoded form a PDF's revocation info holds.
namespace SBOCSPClient
{
	public partial class TElOCSPResponse
	{
		public bool EqualsToBytes(byte[] Data)
		{
			return Data != null && SBBufferUtils.__Global.CompareContent(FData, Data);
		}
	}
}
