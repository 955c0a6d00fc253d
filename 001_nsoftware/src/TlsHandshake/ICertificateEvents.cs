/*
 * Callbacks for certificate store work: chain entries with trust status and info, listed
 * certificates with a private-key flag, key containers, store names, logging and errors.
 */
namespace TlsHandshake{
public interface ICertificateEvents{void FireCertChain(byte[] certEncoded ,string certSubject ,string certIssuer ,string certSerialNumber ,int trustStatus
 ,int trustInfo);void FireCertList(byte[] certEncoded ,string certSubject ,string certIssuer ,string certSerialNumber ,bool hasPrivateKey);
/// <summary>
/// Each key container entry gives its name, key type, algorithm id and key length.
/// </summary>
void FireKeyList(string keyContainer ,int keyType ,string algId ,int keyLen);void FireError(int errorCode ,string description);void FireStoreList
(string certStore);void FireLog(int logLevel ,string message ,string logType);}}
