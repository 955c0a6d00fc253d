/*
 * Directory client callbacks over ISslEvents with the same members as ILdapEvents: results, search
 * entries, references, pages and completion keyed by message id, extended responses with raw
 * bytes, protocol trace, and group, user and computer lists.
 */
namespace TlsHandshake{
/// <summary>
/// FireSearchPage passes a bool array the handler can write to; the caller passed that array, so it
/// can read the value afterwards.
/// </summary>
public interface IDirectoryEvents:ISslEvents{void FireConnected(int statusCode ,string description);void FireConnectionStatus(string connectionEvent ,int statusCode
,string description);void FireDisconnected(int statusCode ,string description);void FireError(int errorCode ,string description);void FireResult
(int messageId ,string DN ,int resultCode ,string resultDescription);void FireSearchComplete(int messageId ,string DN ,int resultCode ,string
 resultDescription);void FirePITrail(int direction ,string description ,string message);void FireSearchPage(int messageId ,string DN ,int resultCode
 ,string resultDescription ,bool[] cancelSearch);void FireSearchResult(int messageId ,string DN);void FireSearchResultReference(int messageId ,
string ldapUrl);void FireExtendedResponse(int messageId ,string DN ,int resultCode ,string resultDescription ,string responseName ,byte[] responseValue
);void FireGroupList(string name ,string description ,string dn);void FireUserList(string name ,string description ,string lastLogon ,string
 memberOf ,string dn);void FireComputerList(string name ,string operatingSystem ,string lastLogon ,int logonCount ,string dn);}}
