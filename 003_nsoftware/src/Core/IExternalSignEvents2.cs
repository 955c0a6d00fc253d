/*
 * External signing callbacks; the implementer returns the signature by filling a SignedData
 * element.
 */
namespace Core
{
	public interface IExternalSignEvents2
	{
		void FireError(int ErrorCode, string Description);
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		void FireNotification(string EventID, string EventParam);
	}
}
