/*
 * Callback contract for an LDAP directory client over TLS. Operation outcomes, including results,
 * search entries and references, paged and completed searches, and extended responses with raw
 * value bytes, arrive keyed by message id with a DN, result code and description. Further
 * callbacks deliver group, user and computer entries and a protocol trace by direction.
 */
namespace App.Cryptography{
/// <summary>
/// FireSearchPage passes a bool array the handler can write to; since the caller passed that same
/// array, it can read the value back after the call returns.
/// </summary>
public interface ILdapEvents:ISslEvents2{void FireConnected(int statusCode ,string description);void FireConnectionStatus(string connectionEvent ,int statusCode ,string description
);void FireDisconnected(int statusCode ,string description);void FireError(int errorCode ,string description);void FireResult(int messageId
 ,string DN ,int resultCode ,string resultDescription);void FireSearchComplete(int messageId ,string DN ,int resultCode ,string resultDescription
);void FirePITrail(int direction ,string description ,string message);void FireSearchPage(int messageId ,string DN ,int resultCode ,string resultDescription
,bool[] cancelSearch );void FireSearchResult(int messageId ,string DN);void FireSearchResultReference(int messageId ,string ldapUrl);void FireExtendedResponse(
int messageId ,string DN ,int resultCode ,string resultDescription ,string responseName ,byte[] responseValue );void FireGroupList(string name
 ,string description ,string dn);void FireUserList(string name ,string description ,string lastLogon ,string memberOf ,string dn);void FireComputerList(
string name ,string operatingSystem ,string lastLogon ,int logonCount ,string dn);}}
