/*
 * Callbacks on top of ISslEvents for a directory client: connection lifecycle, errors, PITrail
 * with direction, description and message, and results and search results keyed by messageId and
 * DN. It also covers search pages and references, extended responses, and group, user and computer
 * listings. Each returns a Task and takes a CancellationToken.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
public interface ILdapEvents : ISslEvents {
	Task FireConnected(int statusCode, string description, CancellationToken cancellationToken);
	Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken);
	Task FireDisconnected(int statusCode, string description, CancellationToken cancellationToken);
	Task FireError(int errorCode, string description, CancellationToken cancellationToken);
	Task FireResult(int messageId, string DN, int resultCode, string resultDescription, CancellationToken cancellationToken);
	/// <summary>
	/// FireSearchComplete takes exactly the same parameter list as FireResult.
	/// </summary>
	Task FireSearchComplete(int messageId, string DN, int resultCode, string resultDescription, CancellationToken cancellationToken);
	Task FirePITrail(int direction, string description, string message, CancellationToken cancellationToken);
	/// <summary>
	/// cancelSearch is a bool array, so a handler can write into it and the caller can read it
	/// after awaiting.
	/// </summary>
	Task FireSearchPage(int messageId, string DN, int resultCode, string resultDescription, bool[] cancelSearch, CancellationToken cancellationToken);
	Task FireSearchResult(int messageId, string DN, CancellationToken cancellationToken);
	Task FireSearchResultReference(int messageId, string ldapUrl, CancellationToken cancellationToken);
	/// <summary>
	/// responseValue arrives as raw bytes, beside responseName as a string.
	/// </summary>
	Task FireExtendedResponse(int messageId, string DN, int resultCode, string resultDescription, string responseName, byte[] responseValue, CancellationToken cancellationToken);
	Task FireGroupList(string name, string description, string dn, CancellationToken cancellationToken);
	Task FireUserList(string name, string description, string lastLogon, string memberOf, string dn, CancellationToken cancellationToken);
	/// <summary>
	/// logonCount is the only numeric field across the three listing callbacks; lastLogon is a
	/// string.
	/// </summary>
	Task FireComputerList(string name, string operatingSystem, string lastLogon, int logonCount, string dn, CancellationToken cancellationToken);
}
}
