/*
 * Server-side SAML event contract keyed by connection id, covering connection lifecycle, metadata
 * and resource serving, and assertions. Replies go through writable arrays: Metadata, the
 * ResProtected, ResSpecial and Action trio, OperationStatus for open and read, and Content for
 * assertions both received and created.
 */
using System;

namespace CadesSigning
{
public interface ISamlEvents
{
    void FireError(int ErrorCode, string Description);

    void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);

    void FireConnect(long ConnectionID, string RemoteAddress, int RemotePort);

    void FireDisconnect(long ConnectionID);

    void FireSessionClosed(long ConnectionID);

    void FireSessionEstablished(long ConnectionID, string Username);

    void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

    void FireMetadataRequest(long ConnectionID, string[] Metadata);

    void FireResourceRequest(long ConnectionID, string URL, bool[] ResProtected, bool[] ResSpecial, int[] Action);

    void FireResourceOpen(long ConnectionId, string URL, int[] OperationStatus);

    void FireResourceRead(long ConnectionId, int Size, int[] OperationStatus);

    /// <summary>
    /// ResourceClose has no writable parameter, so nothing can be reported back from it.
    /// </summary>
    void FireResourceClose(long ConnectionId);

    void FireAssertionReceived(long ConnectionID, int AssertionOrigin, string[] Content);

    void FireAssertionCreated(long ConnectionID, int AssertionOrigin, string AssertionType, string[] Content);

    void FireSessionStageChanged(long ConnectionID, string Session, string Stage);

    void FireNotification(string EventID, string EventParam);
}
}
