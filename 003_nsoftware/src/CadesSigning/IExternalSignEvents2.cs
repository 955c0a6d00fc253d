/*
 * Smallest external-signing contract: the implementer receives HashAlgorithm, Pars and Data and
 * writes its result into SignedData.
 */
namespace CadesSigning
{
public interface IExternalSignEvents2
{
    void FireError(int ErrorCode, string Description);

    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

    void FireNotification(string EventID, string EventParam);
}
}
