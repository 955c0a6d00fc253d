// Absent from the first commit: the connection-loss error TElBaseSocketClient raises, written from its callers.
namespace SBSocketClient
{
	public class EElSocketClientConnectionLostError : EElSocketClientError
	{
		public EElSocketClientConnectionLostError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
	}
}
