/*
 * Timestamp contract whose TimestampRequest lets an implementer supply TimestampResponse and set
 * SuppressDefault. The same member shape appears in IDocumentEvents2, ITlsClientEvents and
 * IXmlSigningEvents.
 */
namespace CadesSigning
{
public interface ITimestampEvents2
{
    void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);

    void FireError(int ErrorCode, string Description);

    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

    void FireNotification(string EventID, string EventParam);

    void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
}
}
