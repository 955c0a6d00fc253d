// Written from its caller (the PDF signature engines' revocation-info lookup): a response compared with the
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
