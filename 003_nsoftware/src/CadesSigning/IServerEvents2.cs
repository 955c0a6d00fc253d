/*
 * Connection-keyed server event contract that combines option storage, logging, authentication,
 * TLS, key selection and sign-request callbacks. Replies go through array parameters, for example
 * Value and Success in ReadOption, or the five string arrays of SelectCert.
 */
namespace CadesSigning
{
public interface IServerEvents2
{
    void FireWriteOption(long ConnectionId, string Name, string Value);

    void FireReadOption(long ConnectionId, string Name, string[] Value, bool[] Success);

    void FireLog(long ConnectionId, int LogType, string Details);

    /// <summary>
    /// Unlike IPasswordEvents2, this PasswordNeeded also passes an ID.
    /// </summary>
    void FirePasswordNeeded(string NeededFor, string ID, string[] Password, bool[] Cancel);

    void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);

    void FireAuthAttempt(long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, bool[] Allow);

    void FireConnect(long ConnectionId, string RemoteAddress, int Port);

    void FireDisconnect(long ConnectionId);

    void FireTLSEstablished(long ConnectionId);

    void FireTLSPSK(long ConnectionId, string Identity, string[] PSK, string[] CipherSuite);

    void FireTLSShutdown(long ConnectionId);

    void FireTLSCertValidate(long ConnectionId, bool[] Accept);

    void FireSelectCert(long ConnectionId, string[] CN, string[] KeyID, string[] KeyUsage, string[] Fingerprint, string[] StoreType);

    void FireKeySecretNeeded(long ConnectionId, string KeyID, string[] KeySecret);

    void FireParameterReceived(long ConnectionId, string Name, string Value);

    void FireCustomParametersReceived(long ConnectionId, string Value);

    /// <summary>
    /// SignRequest and SignRequestCompleted share their first seven parameters. The first ends with
    /// a writable Allow, the second with a Signature byte array.
    /// </summary>
    void FireSignRequest(long ConnectionId, int Meth, string HashAlgorithm, byte[] Hash, string KeyID, string Pars, string MethodPars, bool[] Allow);

    void FireSignRequestCompleted(long ConnectionId, int Meth, string HashAlgorithm, byte[] Hash, string KeyID, string Pars, string MethodPars, byte[] Signature);

    void FireExternalSign(long ConnectionId, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

    /// <summary>
    /// This FireError leads with a connection id, so its signature does not match the two-argument
    /// FireError of the other interfaces.
    /// </summary>
    void FireError(long ConnectionId, int ErrorCode, string Description);

    void FireTLSHandshake(long ConnectionID, string ServerName, bool[] Abort);

    void FireNotification(string EventID, string EventParam);
}
}
