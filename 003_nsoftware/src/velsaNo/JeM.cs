/*
 * Wraps a TElSimpleWebDAVServer, built in kA, and turns each of its callbacks into a call on the
 * host's IWebDAVServerEvents object held in fbs. Ref values travel to the host in array holders,
 * and the host's answers are copied back. Status codes follow three patterns. Before-events pass
 * the code unchanged. Main events convert it with zq.kr on the way in and zq.kN on the way out.
 * After-events let a per-thread UserStatusCode, set through h or the HTTPStatusCode setting,
 * override the host's answer. Bytes move between library and host through clientBuffers, and users
 * in ownedUsers reach the library only when kC starts the server.
 */
using System;
using System.IO;
using SBWebDAVServer;
using SBHTTPSServer;
using SBStringList;
using SBWebDAVCommon;
using SBSSLServer;
using aN;

namespace velsaNo
{
/// <summary>
/// Derives from Jfq and overrides its server-creation, setting, reset, start, stop and teardown
/// hooks; the nested sY class is the descriptor that xT returns and that builds new instances.
/// </summary>
public class JeM : Jfq
{
    /// <summary>
    /// Passed to aT.Ed by every request and response helper below when webDavServer.Active is
    /// false.
    /// </summary>
    private const int ErrorServerInactive = 1048579;

    /// <summary>
    /// Passed to aT.Ed by P and Q when the connection ID already belongs to a client thread or the
    /// input is empty.
    /// </summary>
    private const int ErrorInvalidRequest = 1048577;

    /// <summary>
    /// Typed reference to the library server that kA creates; every handler registration, property
    /// accessor and helper goes through it, so it must be set before Reset runs
    /// AttachEventHandlers.
    /// </summary>
    protected TElSimpleWebDAVServer webDavServer;

    /// <summary>
    /// The user list this component owns: q loads it, kC copies its entries into the library's
    /// Users list at start, and Reset clears it.
    /// </summary>
    protected Jdk ownedUsers;

    /// <summary>
    /// Holds either ownedUsers or null, as set by the constructor and q; e returns it.
    /// </summary>
    protected Jdk users;

    protected JdH fileEntry;

    /// <summary>
    /// Byte buffers keyed by the value R(sender) gives, or by a connection ID, each with an empty
    /// name; they carry data between the library's read and write events and the host.
    /// </summary>
    protected zz clientBuffers;

    /// <summary>
    /// Per-connection record of fileEntry, written by h(long).
    /// </summary>
    protected Jer clientFileEntries;

    /// <summary>
    /// Brings the component back to its starting state: empties the per-connection stores and the
    /// user list, sets euo to CRLF, and registers the library event handlers. euo is the separator
    /// HandleListSubresources and HandleListProperties pass to aT.d when turning a host string into
    /// items. Reset is run by the constructor and again by xN.
    /// </summary>
    private void Reset()
    {
        ownedUsers.Clear();
        clientFileEntries.R();
        clientBuffers.R();
        euo = "\r\n";
        AttachEventHandlers();
    }

    /// <summary>
    /// Server factory hook for the base class. The same instance is also kept as webDavServer so
    /// WebDAV members can be reached without casting. DeleteWithProperties is switched on before
    /// the server is handed back.
    /// </summary>
    protected override SBSSLServer.TElSimpleSSLServer kA()
    {
        TElSimpleSSLServer server = new TElSimpleWebDAVServer();
        webDavServer = (object)server as TElSimpleWebDAVServer;
        webDavServer.DeleteWithProperties = true;
        return server;
    }

    protected override void Em(object source, object context)
    {
        // Events are raised only when the source is an IWebDAVServerEvents. Otherwise fbs keeps its previous value,
        // and every handler skips the host when fbs is null.
        if (source is IWebDAVServerEvents)
            fbs = (IWebDAVServerEvents)source;
    }

    /// <summary>
    /// Registers one handler per library event. Each handler does nothing while fbs is null, so
    /// registration does not depend on a host being attached yet.
    /// </summary>
    protected virtual void AttachEventHandlers()
    {
        webDavServer.OnQueryQuota += HandleQueryQuota;
        webDavServer.OnAuthAttempt += HandleAuthAttempt;
        webDavServer.OnBeforeRequest += HandleBeforeRequest;
        webDavServer.OnPreparedHeaders += HandlePreparedHeaders;
        webDavServer.OnBeforeCustomRequest += HandleBeforeCustomRequest;
        webDavServer.OnCustomRequest += HandleCustomRequest;
        webDavServer.OnAfterCustomRequest += HandleAfterCustomRequest;
        webDavServer.OnBeforeLockResource += HandleBeforeLockResource;
        webDavServer.OnLockResource += HandleLockResource;
        webDavServer.OnAfterLockResource += HandleAfterLockResource;
        webDavServer.OnBeforeRefreshLock += HandleBeforeRefreshLock;
        webDavServer.OnRefreshLock += HandleRefreshLock;
        webDavServer.OnAfterRefreshLock += HandleAfterRefreshLock;
        webDavServer.OnBeforeUnlockResource += HandleBeforeUnlockResource;
        webDavServer.OnUnlockResource += HandleUnlockResource;
        webDavServer.OnAfterUnlockResource += HandleAfterUnlockResource;
        webDavServer.OnBeforeCreateCollection += HandleBeforeCreateCollection;
        webDavServer.OnCreateCollection += HandleCreateCollection;
        webDavServer.OnAfterCreateCollection += HandleAfterCreateCollection;
        webDavServer.OnBeforeCreateCalendar += HandleBeforeCreateCalendar;
        webDavServer.OnCreateCalendar += HandleCreateCalendar;
        webDavServer.OnAfterCreateCalendar += HandleAfterCreateCalendar;
        webDavServer.OnBeforeRenameResource += HandleBeforeRenameResource;
        webDavServer.OnRenameResource += HandleRenameResource;
        webDavServer.OnAfterRenameResource += HandleAfterRenameResource;
        webDavServer.OnBeforeCopyResource += HandleBeforeCopyResource;
        webDavServer.OnCopyResource += HandleCopyResource;
        webDavServer.OnAfterCopyResource += HandleAfterCopyResource;
        webDavServer.OnBeforeRemoveResource += HandleBeforeRemoveResource;
        webDavServer.OnRemoveResource += HandleRemoveResource;
        webDavServer.OnAfterRemoveResource += HandleAfterRemoveResource;
        webDavServer.OnBeforeDownloadResource += HandleBeforeDownloadResource;
        webDavServer.OnDownloadResource += HandleDownloadResource;
        webDavServer.OnReadResource += HandleReadResource;
        webDavServer.OnDownloadResourceCompleted += HandleDownloadResourceCompleted;
        webDavServer.OnBeforeUploadResource += HandleBeforeUploadResource;
        webDavServer.OnUploadResource += HandleUploadResource;
        webDavServer.OnWriteResource += HandleWriteResource;
        webDavServer.OnUploadResourceCompleted += HandleUploadResourceCompleted;
        webDavServer.OnListSubresources += HandleListSubresources;
        webDavServer.OnListProperties += HandleListProperties;
        webDavServer.OnBeforeWriteProperties += HandleBeforeWriteProperties;
        webDavServer.OnWriteProperty += HandleWriteProperty;
        webDavServer.OnAfterWriteProperties += HandleAfterWriteProperties;
        webDavServer.OnBeforeReadProperties += HandleBeforeReadProperties;
        webDavServer.OnReadProperty += HandleReadProperty;
        webDavServer.OnAfterReadProperties += HandleAfterReadProperties;
        webDavServer.OnRemoveProperty += HandleRemoveProperty;
    }

    /// <summary>
    /// Reads the per-thread override that after-handlers check; a sender that is not a
    /// TElSimpleWebDAVServerThread reads as 0, which means no override.
    /// </summary>
    protected int GetUserStatusCode(object sender)
    {
        if (sender is TElSimpleWebDAVServerThread)
            return (sender as TElSimpleWebDAVServerThread).UserStatusCode; else
            return 0;
    }

    /// <summary>
    /// Writes the per-thread override; for any other sender type the call does nothing.
    /// </summary>
    protected void SetUserStatusCode(object sender, int statusCode)
    {
        if (sender is TElSimpleWebDAVServerThread)
            (sender as TElSimpleWebDAVServerThread).UserStatusCode = statusCode;
    }

    /// <summary>
    /// Scans the library's client threads in index order and sets the code on the first one whose
    /// ConnectionId matches; if none matches, nothing changes. Both h and the HTTPStatusCode
    /// setting in S end here, and this is how a host changes the status an after-handler returns.
    /// </summary>
    protected void SetStatusCodeForConnection(long connectionId, int statusCode)
    {
        int threadCount = webDavServer.ThreadCount;
        for (int i = 0; i < threadCount; i++)
        {
            TElSimpleWebDAVServerThread thread = (object)webDavServer[i] as TElSimpleWebDAVServerThread;
            if (thread.ConnectionId == connectionId)
            {
                thread.UserStatusCode = statusCode;
                break;
            }
        }
    }

    protected virtual void HandleAuthAttempt(object sender, long connectionId, string httpMethod, string uri, string authMethod, string username, string password, ref bool allow)
    {
        // The flag is packed with aT.qg and unpacked with aT.qm even when fbs is null, so without
        // a host the library's own allow value comes back unchanged.
        bool[] allowRef = aT.qg(allow);
        if (fbs != null)
            ((object)fbs as IWebDAVServerEvents).FireAuthAttempt(connectionId, httpMethod, uri, authMethod, username, password, allowRef);
        allow = aT.qm(allowRef);
    }

    /// <summary>
    /// Without a host, available and used keep the values the library passed in.
    /// </summary>
    protected virtual void HandleQueryQuota(object sender, long connectionId, string user, ref long available, ref long used)
    {
        if (fbs != null)
        {
            long[] availableRef = aT.qq(available);
            long[] usedRef = aT.qq(used);
            ((object)fbs as IWebDAVServerEvents).FireQueryQuota(connectionId, user, availableRef, usedRef);
            available = aT.qy(availableRef);
            used = aT.qy(usedRef);
        }
    }

    /// <summary>
    /// Turns the library's method enum into a verb name before asking the host. Values 0 to 7 map
    /// to the fixed verbs, 8 takes the request's CustomMethod text, and any other value leaves
    /// method null.
    /// </summary>
    protected void HandleBeforeRequest(object sender, long connectionId, TElHTTPServerRequestParams requestParams, ref bool accept, ref int statusCode, ref string statusText)
    {
        string method = null;
        if (fbs != null)
        {
            bool[] acceptRef = aT.qg(accept);
            switch ((int)requestParams.Method)
            {
                case 0:
                    method = "GET";
                    break;
                case 1:
                    method = "POST";
                    break;
                case 2:
                    method = "HEAD";
                    break;
                case 3:
                    method = "OPTIONS";
                    break;
                case 4:
                    method = "DELETE";
                    break;
                case 5:
                    method = "TRACE";
                    break;
                case 6:
                    method = "PUT";
                    break;
                case 7:
                    method = "CONNECT";
                    break;
                case 8:
                    method = requestParams.CustomMethod;
                    break;
            }

            ((object)fbs as IWebDAVServerEvents).FireBeforeRequest(connectionId, method, requestParams.URL, acceptRef);
            accept = aT.qm(acceptRef);
            // A host refusal always becomes 405 Method Not Allowed; when the host accepts,
            // statusCode and statusText are left as the library set them.
            if (!accept)
            {
                statusCode = 405;
                statusText = "Method Not Allowed";
            }
        }
    }

    /// <summary>
    /// Only the connection ID reaches the host; the prepared header list itself is not passed on.
    /// </summary>
    protected virtual void HandlePreparedHeaders(object sender, long connectionId, TElStringList headers)
    {
        if (fbs != null)
            ((object)fbs as IWebDAVServerEvents).FireHeadersPrepared(connectionId);
    }

    /// <summary>
    /// Before-events give the host the library's status and take its answer back directly, without
    /// the zq conversions that main and after events use.
    /// </summary>
    protected void HandleBeforeCustomRequest(object sender, string method, string url, ref int status)
    {
        if (fbs != null)
        {
            int[] statusRef = aT.z(status);
            ((object)fbs as IWebDAVServerEvents).FireBeforeCustomRequest(R(sender), method, url, statusRef);
            status = aT.qa(statusRef);
        }
    }

    /// <summary>
    /// Main-event pattern: zq.kr converts the library status before the host sees it, and zq.kN
    /// converts the host's answer back. Host code therefore works with the converted values, not
    /// the library's own.
    /// </summary>
    protected void HandleCustomRequest(object sender, string method, string url, ref int status)
    {
        if (fbs != null)
        {
            int[] statusRef = aT.z(zq.kr(status));
            ((object)fbs as IWebDAVServerEvents).FireCustomRequest(R(sender), method, url, statusRef);
            status = zq.kN(aT.qa(statusRef));
        }
    }

    /// <summary>
    /// After-event pattern. The thread's UserStatusCode is cleared first, so only a code set during
    /// this host call counts. If the host calls h, or the HTTPStatusCode setting, for the
    /// connection whose thread raised the event, that nonzero code becomes the status outright. For
    /// example, a host that sets 403 through h gets 403 whatever statusRef holds. Otherwise zq.EH
    /// combines the host's answer with the library's original status.
    /// </summary>
    protected void HandleAfterCustomRequest(object sender, string method, string url, ref int status)
    {
        if (fbs != null)
        {
            SetUserStatusCode(sender, 0);
            int[] statusRef = aT.z(zq.kd(status));
            ((object)fbs as IWebDAVServerEvents).FireAfterCustomRequest(R(sender), method, url, statusRef);
            int userStatus = GetUserStatusCode(sender);
            if (userStatus != 0)
                status = userStatus; else
                status = zq.EH(aT.qa(statusRef), status);
        }
    }

    /// <summary>
    /// Same before-event round trip as HandleBeforeCustomRequest, for locking.
    /// </summary>
    protected void HandleBeforeLockResource(object sender, string url, ref int status)
    {
        if (fbs != null)
        {
            int[] statusRef = aT.z(status);
            ((object)fbs as IWebDAVServerEvents).FireBeforeLockObject(R(sender), url, statusRef);
            status = aT.qa(statusRef);
        }
    }

    /// <summary>
    /// The lock scope is reduced to a flag that is true when scope is 0, and depth is converted by
    /// Jdi.L. The token held in the holder afterwards replaces the library's lockToken.
    /// </summary>
    protected void HandleLockResource(object sender, string url, string owner, TSBWebDAVLockScope scope, TSBWebDAVDepth depth, long timeout, ref string lockToken)
    {
        if (fbs != null)
        {
            string[] tokenRef = aT.qF(lockToken);
            ((object)fbs as IWebDAVServerEvents).FireLockObject(R(sender), url, owner, (int)scope == 0, Jdi.L(depth), timeout, tokenRef);
            lockToken = aT.qR(tokenRef);
        }
    }

    /// <summary>
    /// Same override rule as HandleAfterCustomRequest: a nonzero UserStatusCode set during the host
    /// call wins over the host's status.
    /// </summary>
    protected void HandleAfterLockResource(object sender, string url, ref int status)
    {
        if (fbs != null)
        {
            SetUserStatusCode(sender, 0);
            int[] statusRef = aT.z(zq.kd(status));
            ((object)fbs as IWebDAVServerEvents).FireAfterLockObject(R(sender), url, statusRef);
            int userStatus = GetUserStatusCode(sender);
            if (userStatus != 0)
                status = userStatus; else
                status = zq.EH(aT.qa(statusRef), status);
        }
    }

    protected void HandleBeforeRefreshLock(object sender, string url, ref int status)
    {
        if (fbs != null)
        {
            int[] statusRef = aT.z(status);
            ((object)fbs as IWebDAVServerEvents).FireBeforeRefreshLock(R(sender), url, statusRef);
            status = aT.qa(statusRef);
        }
    }

    /// <summary>
    /// The host's success answer is returned; without a host, the library's incoming value stands.
    /// </summary>
    protected void HandleRefreshLock(object sender, string url, string lockToken, long timeout, ref bool success)
    {
        if (fbs != null)
        {
            bool[] successRef = aT.qg(success);
            ((object)fbs as IWebDAVServerEvents).FireRefreshLock(R(sender), url, lockToken, timeout, successRef);
            success = aT.qm(successRef);
        }
    }

    /// <summary>
    /// After-event override rule as above, for lock refresh.
    /// </summary>
    protected void HandleAfterRefreshLock(object sender, string url, ref int status)
    {
        if (fbs != null)
        {
            SetUserStatusCode(sender, 0);
            int[] statusRef = aT.z(zq.kd(status));
            ((object)fbs as IWebDAVServerEvents).FireAfterRefreshLock(R(sender), url, statusRef);
            int userStatus = GetUserStatusCode(sender);
            if (userStatus != 0)
                status = userStatus; else
                status = zq.EH(aT.qa(statusRef), status);
        }
    }

    protected void HandleBeforeUnlockResource(object sender, string url, ref int status)
    {
        if (fbs != null)
        {
            int[] statusRef = aT.z(status);
            ((object)fbs as IWebDAVServerEvents).FireBeforeUnlockObject(R(sender), url, statusRef);
            status = aT.qa(statusRef);
        }
    }

    /// <summary>
    /// The success flag round trip matches HandleRefreshLock.
    /// </summary>
    protected void HandleUnlockResource(object sender, string url, string lockToken, ref bool success)
    {
        if (fbs != null)
        {
            bool[] successRef = aT.qg(success);
            ((object)fbs as IWebDAVServerEvents).FireUnlockObject(R(sender), url, lockToken, successRef);
            success = aT.qm(successRef);
        }
    }

    /// <summary>
    /// After-event override rule, for unlocking.
    /// </summary>
    protected void HandleAfterUnlockResource(object sender, string url, ref int status)
    {
        if (fbs != null)
        {
            SetUserStatusCode(sender, 0);
            int[] statusRef = aT.z(zq.kd(status));
            ((object)fbs as IWebDAVServerEvents).FireAfterUnlockObject(R(sender), url, statusRef);
            int userStatus = GetUserStatusCode(sender);
            if (userStatus != 0)
                status = userStatus; else
                status = zq.EH(aT.qa(statusRef), status);
        }
    }

    protected void HandleBeforeCreateCollection(object sender, string url, ref int status)
    {
        if (fbs != null)
        {
            int[] statusRef = aT.z(status);
            ((object)fbs as IWebDAVServerEvents).FireBeforeCreateCollection(R(sender), url, statusRef);
            status = aT.qa(statusRef);
        }
    }

    /// <summary>
    /// Main-event conversions via zq.kr and zq.kN, as in HandleCustomRequest.
    /// </summary>
    protected void HandleCreateCollection(object sender, string url, ref int status)
    {
        if (fbs != null)
        {
            int[] statusRef = aT.z(zq.kr(status));
            ((object)fbs as IWebDAVServerEvents).FireCreateCollection(R(sender), url, statusRef);
            status = zq.kN(aT.qa(statusRef));
        }
    }

    /// <summary>
    /// After-event override rule, for collection creation.
    /// </summary>
    protected void HandleAfterCreateCollection(object sender, string url, ref int status)
    {
        if (fbs != null)
        {
            SetUserStatusCode(sender, 0);
            int[] statusRef = aT.z(zq.kd(status));
            ((object)fbs as IWebDAVServerEvents).FireAfterCreateCollection(R(sender), url, statusRef);
            int userStatus = GetUserStatusCode(sender);
            if (userStatus != 0)
                status = userStatus; else
                status = zq.EH(aT.qa(statusRef), status);
        }
    }

    protected void HandleBeforeCreateCalendar(object sender, string url, ref int status)
    {
        if (fbs != null)
        {
            int[] statusRef = aT.z(status);
            ((object)fbs as IWebDAVServerEvents).FireBeforeCreateCalendar(R(sender), url, statusRef);
            status = aT.qa(statusRef);
        }
    }

    /// <summary>
    /// Calendar creation uses the same main-event conversions as collection creation.
    /// </summary>
    protected void HandleCreateCalendar(object sender, string url, ref int status)
    {
        if (fbs != null)
        {
            int[] statusRef = aT.z(zq.kr(status));
            ((object)fbs as IWebDAVServerEvents).FireCreateCalendar(R(sender), url, statusRef);
            status = zq.kN(aT.qa(statusRef));
        }
    }

    /// <summary>
    /// After-event override rule, for calendar creation.
    /// </summary>
    protected void HandleAfterCreateCalendar(object sender, string url, ref int status)
    {
        if (fbs != null)
        {
            SetUserStatusCode(sender, 0);
            int[] statusRef = aT.z(zq.kd(status));
            ((object)fbs as IWebDAVServerEvents).FireAfterCreateCalendar(R(sender), url, statusRef);
            int userStatus = GetUserStatusCode(sender);
            if (userStatus != 0)
                status = userStatus; else
                status = zq.EH(aT.qa(statusRef), status);
        }
    }

    /// <summary>
    /// Both URLs go to the host, but only the status comes back; the host cannot change newUrl
    /// here.
    /// </summary>
    protected void HandleBeforeRenameResource(object sender, string url, string newUrl, ref int status)
    {
        if (fbs != null)
        {
            int[] statusRef = aT.z(status);
            ((object)fbs as IWebDAVServerEvents).FireBeforeRenameObject(R(sender), url, newUrl, statusRef);
            status = aT.qa(statusRef);
        }
    }

    /// <summary>
    /// overwrite is forwarded unchanged alongside the converted status.
    /// </summary>
    protected void HandleRenameResource(object sender, string url, string newUrl, bool overwrite, ref int status)
    {
        if (fbs != null)
        {
            int[] statusRef = aT.z(zq.kr(status));
            ((object)fbs as IWebDAVServerEvents).FireRenameObject(R(sender), url, newUrl, overwrite, statusRef);
            status = zq.kN(aT.qa(statusRef));
        }
    }

    /// <summary>
    /// After-event override rule, for renaming.
    /// </summary>
    protected void HandleAfterRenameResource(object sender, string url, string newUrl, ref int status)
    {
        if (fbs != null)
        {
            SetUserStatusCode(sender, 0);
            int[] statusRef = aT.z(zq.kd(status));
            ((object)fbs as IWebDAVServerEvents).FireAfterRenameObject(R(sender), url, newUrl, statusRef);
            int userStatus = GetUserStatusCode(sender);
            if (userStatus != 0)
                status = userStatus; else
                status = zq.EH(aT.qa(statusRef), status);
        }
    }

    protected void HandleBeforeCopyResource(object sender, string url, string destination, ref int status)
    {
        if (fbs != null)
        {
            int[] statusRef = aT.z(status);
            ((object)fbs as IWebDAVServerEvents).FireBeforeCopyObject(R(sender), url, destination, statusRef);
            status = aT.qa(statusRef);
        }
    }

    /// <summary>
    /// Depth is converted with Jdi.L, as in locking; overwrite is passed as is.
    /// </summary>
    protected void HandleCopyResource(object sender, string url, string destination, bool overwrite, TSBWebDAVDepth depth, ref int status)
    {
        if (fbs != null)
        {
            int[] statusRef = aT.z(zq.kr(status));
            ((object)fbs as IWebDAVServerEvents).FireCopyObject(R(sender), url, destination, overwrite, Jdi.L(depth), statusRef);
            status = zq.kN(aT.qa(statusRef));
        }
    }

    /// <summary>
    /// After-event override rule, for copying.
    /// </summary>
    protected void HandleAfterCopyResource(object sender, string url, string destination, ref int status)
    {
        if (fbs != null)
        {
            SetUserStatusCode(sender, 0);
            int[] statusRef = aT.z(zq.kd(status));
            ((object)fbs as IWebDAVServerEvents).FireAfterCopyObject(R(sender), url, destination, statusRef);
            int userStatus = GetUserStatusCode(sender);
            if (userStatus != 0)
                status = userStatus; else
                status = zq.EH(aT.qa(statusRef), status);
        }
    }

    protected void HandleBeforeRemoveResource(object sender, string url, ref int status)
    {
        if (fbs != null)
        {
            int[] statusRef = aT.z(status);
            ((object)fbs as IWebDAVServerEvents).FireBeforeRemoveObject(R(sender), url, statusRef);
            status = aT.qa(statusRef);
        }
    }

    /// <summary>
    /// Main-event conversions, for removal.
    /// </summary>
    protected void HandleRemoveResource(object sender, string url, ref int status)
    {
        if (fbs != null)
        {
            int[] statusRef = aT.z(zq.kr(status));
            ((object)fbs as IWebDAVServerEvents).FireRemoveObject(R(sender), url, statusRef);
            status = zq.kN(aT.qa(statusRef));
        }
    }

    /// <summary>
    /// After-event override rule, for removal.
    /// </summary>
    protected void HandleAfterRemoveResource(object sender, string url, ref int status)
    {
        if (fbs != null)
        {
            SetUserStatusCode(sender, 0);
            int[] statusRef = aT.z(zq.kd(status));
            ((object)fbs as IWebDAVServerEvents).FireAfterRemoveObject(R(sender), url, statusRef);
            int userStatus = GetUserStatusCode(sender);
            if (userStatus != 0)
                status = userStatus; else
                status = zq.EH(aT.qa(statusRef), status);
        }
    }

    /// <summary>
    /// url is a ref parameter but is only read; it is passed by value to the host, so the host
    /// cannot change it.
    /// </summary>
    protected void HandleBeforeDownloadResource(object sender, ref string url, ref int status)
    {
        if (fbs != null)
        {
            int[] statusRef = aT.z(status);
            ((object)fbs as IWebDAVServerEvents).FireBeforeDownloadObject(R(sender), url, statusRef);
            status = aT.qa(statusRef);
        }
    }

    /// <summary>
    /// The offset the library supplies is forwarded unchanged.
    /// </summary>
    protected void HandleDownloadResource(object sender, string url, long offset, ref int status)
    {
        if (fbs != null)
        {
            int[] statusRef = aT.z(zq.kr(status));
            ((object)fbs as IWebDAVServerEvents).FireDownloadObject(R(sender), url, offset, statusRef);
            status = zq.kN(aT.qa(statusRef));
        }
    }

    /// <summary>
    /// Pull model for download data. The host is asked for up to maxCount bytes and stores them in
    /// clientBuffers under the key R(sender) gives, for example through SetClientBuffer, while
    /// FireReadObject runs. At most maxCount of those bytes are then copied into the library's
    /// buffer: 10000 stored bytes against a maxCount of 4096 give count 4096. clientBuffers.o runs
    /// on the same key in finally, whether or not the host throws.
    /// </summary>
    protected void HandleReadResource(object sender, ref byte[] buffer, int maxCount, out int count, ref int status)
    {
        // count is an out parameter and must be assigned on every path; with no host, the library
        // receives 0 bytes.
        count = 0;
        if (fbs != null)
        {
            int[] statusRef = aT.z(zq.kr(status));
            try
            {
                ((object)fbs as IWebDAVServerEvents).FireReadObject(R(sender), maxCount, statusRef);
                byte[] data = clientBuffers.e(R(sender), "");
                // The count is the length of what the host supplied, capped at maxCount.
                count = data != null ? Math.Min(data.Length, maxCount) : 0;
                SBBufferUtils.__Global.SBMove(data, 0, buffer, 0, count);
                // The status is updated only after the copy succeeds, so an exception leaves the
                // library's status as it was.
                status = zq.kN(aT.qa(statusRef));
            }
            finally
            {
                clientBuffers.o(R(sender), "");
            }
        }
    }

    /// <summary>
    /// Completion events use the main-event conversions and do not look at UserStatusCode.
    /// </summary>
    protected void HandleDownloadResourceCompleted(object sender, string url, ref int status)
    {
        if (fbs != null)
        {
            int[] statusRef = aT.z(zq.kr(status));
            ((object)fbs as IWebDAVServerEvents).FireDownloadObjectCompleted(R(sender), url, statusRef);
            status = zq.kN(aT.qa(statusRef));
        }
    }

    /// <summary>
    /// As with downloads, url is only read and cannot be changed by the host.
    /// </summary>
    protected void HandleBeforeUploadResource(object sender, ref string url, ref int status)
    {
        if (fbs != null)
        {
            int[] statusRef = aT.z(status);
            ((object)fbs as IWebDAVServerEvents).FireBeforeUploadObject(R(sender), url, statusRef);
            status = aT.qa(statusRef);
        }
    }

    protected void HandleUploadResource(object sender, string url, long offset, uint mode, ref int status)
    {
        if (fbs != null)
        {
            int[] statusRef = aT.z(zq.kr(status));
            // Only a mode of 2 becomes true; every other value is passed as false.
            bool modeFlag = mode == 2;
            ((object)fbs as IWebDAVServerEvents).FireUploadObject(R(sender), url, offset, modeFlag, statusRef);
            status = zq.kN(aT.qa(statusRef));
        }
    }

    /// <summary>
    /// Push model for upload data. The library's bytes are stored in clientBuffers under the key
    /// R(sender) gives before the host event, so the host can fetch them during the call.
    /// clientBuffers.o runs on that key in finally. A null data array is stored with length 0. The
    /// status is read back only after the finally block, so a host exception leaves it untouched.
    /// </summary>
    protected void HandleWriteResource(object sender, byte[] data, ref int status)
    {
        if (fbs != null)
        {
            int[] statusRef = aT.z(zq.kr(status));
            int length = data != null ? data.Length : 0;
            clientBuffers.f(R(sender), "", data, 0, length);
            try
            {
                ((object)fbs as IWebDAVServerEvents).FireWriteObject(R(sender), statusRef);
            }
            finally
            {
                clientBuffers.o(R(sender), "");
            }
            status = zq.kN(aT.qa(statusRef));
        }
    }

    /// <summary>
    /// Completion uses main-event conversions only, with no per-thread override.
    /// </summary>
    protected void HandleUploadResourceCompleted(object sender, string url, ref int status)
    {
        if (fbs != null)
        {
            int[] statusRef = aT.z(zq.kr(status));
            ((object)fbs as IWebDAVServerEvents).FireUploadObjectCompleted(R(sender), url, statusRef);
            status = zq.kN(aT.qa(statusRef));
        }
    }

    /// <summary>
    /// The library's property-reading phase is reported to the host as browse events; this handler
    /// opens that phase.
    /// </summary>
    protected void HandleBeforeReadProperties(object sender, string url, ref int status)
    {
        if (fbs != null)
        {
            int[] statusRef = aT.z(status);
            ((object)fbs as IWebDAVServerEvents).FireBeforeBrowse(R(sender), url, statusRef);
            status = aT.qa(statusRef);
        }
    }

    /// <summary>
    /// The host returns all names in one string, which aT.d turns into items using euo. Items are
    /// added only when the host's unconverted result is 1; any other result leaves subresources
    /// untouched. The result is then converted with zq.kN, as in other main events.
    /// </summary>
    protected void HandleListSubresources(object sender, string url, bool deep, TElStringList subresources, ref int status)
    {
        if (fbs != null)
        {
            int[] statusRef = aT.z(zq.kr(status));
            string[] listRef = aT.qF("");
            ((object)fbs as IWebDAVServerEvents).FireListSubObjects(R(sender), url, deep, listRef, statusRef);
            int result = aT.qa(statusRef);
            if (result == 1)
            {
                string[] items = aT.d(aT.qR(listRef), euo, true);
                int itemCount = items != null ? items.Length : 0;
                for (int i = 0; i < itemCount; i++)
                    subresources.Add(items[i]);
            }

            status = zq.kN(result);
        }
    }

    /// <summary>
    /// No status is involved here, so whatever the host returns is always passed through aT.d and
    /// added to properties.
    /// </summary>
    protected void HandleListProperties(object sender, string url, TElStringList properties)
    {
        if (fbs != null)
        {
            string[] listRef = aT.qF("");
            ((object)fbs as IWebDAVServerEvents).FireListAttributes(R(sender), url, listRef);
            string[] items = aT.d(aT.qR(listRef), euo, true);
            int itemCount = items != null ? items.Length : 0;
            for (int i = 0; i < itemCount; i++)
                properties.Add(items[i]);
        }
    }

    /// <summary>
    /// value is always replaced with what comes back in the holder, which starts as an empty
    /// string, rather than kept as the library's incoming value.
    /// </summary>
    protected void HandleReadProperty(object sender, string url, string propertyNamespace, string propertyName, ref string value, ref int status)
    {
        if (fbs != null)
        {
            string[] valueRef = aT.qF("");
            int[] statusRef = aT.z(zq.kr(status));
            ((object)fbs as IWebDAVServerEvents).FireReadAttribute(R(sender), url, propertyNamespace, propertyName, valueRef, statusRef);
            value = aT.qR(valueRef);
            status = zq.kN(aT.qa(statusRef));
        }
    }

    /// <summary>
    /// Closes the browse phase with the after-event override rule.
    /// </summary>
    protected void HandleAfterReadProperties(object sender, string url, ref int status)
    {
        if (fbs != null)
        {
            SetUserStatusCode(sender, 0);
            int[] statusRef = aT.z(zq.kd(status));
            ((object)fbs as IWebDAVServerEvents).FireAfterBrowse(R(sender), url, statusRef);
            int userStatus = GetUserStatusCode(sender);
            if (userStatus != 0)
                status = userStatus; else
                status = zq.EH(aT.qa(statusRef), status);
        }
    }

    /// <summary>
    /// Property writes are reported to the host as set-attribute events; this handler opens that
    /// phase with a before-event round trip.
    /// </summary>
    protected void HandleBeforeWriteProperties(object sender, string url, ref int status)
    {
        if (fbs != null)
        {
            int[] statusRef = aT.z(status);
            ((object)fbs as IWebDAVServerEvents).FireBeforeSetAttributes(R(sender), url, statusRef);
            status = aT.qa(statusRef);
        }
    }

    /// <summary>
    /// Each property write is a main event with the zq.kr and zq.kN conversions.
    /// </summary>
    protected void HandleWriteProperty(object sender, string url, string propertyNamespace, string propertyName, string value, ref int status)
    {
        if (fbs != null)
        {
            int[] statusRef = aT.z(zq.kr(status));
            ((object)fbs as IWebDAVServerEvents).FireSetAttribute(R(sender), url, propertyNamespace, propertyName, value, statusRef);
            status = zq.kN(aT.qa(statusRef));
        }
    }

    /// <summary>
    /// Property removal is forwarded as a clear-attribute main event.
    /// </summary>
    protected void HandleRemoveProperty(object sender, string url, string propertyNamespace, string propertyName, ref int status)
    {
        if (fbs != null)
        {
            int[] statusRef = aT.z(zq.kr(status));
            ((object)fbs as IWebDAVServerEvents).FireClearAttribute(R(sender), url, propertyNamespace, propertyName, statusRef);
            status = zq.kN(aT.qa(statusRef));
        }
    }

    /// <summary>
    /// Closes the property-write phase with the after-event override rule.
    /// </summary>
    protected void HandleAfterWriteProperties(object sender, string url, ref int status)
    {
        if (fbs != null)
        {
            SetUserStatusCode(sender, 0);
            int[] statusRef = aT.z(zq.kd(status));
            ((object)fbs as IWebDAVServerEvents).FireAfterSetAttributes(R(sender), url, statusRef);
            int userStatus = GetUserStatusCode(sender);
            if (userStatus != 0)
                status = userStatus; else
                status = zq.EH(aT.qa(statusRef), status);
        }
    }

    /// <summary>
    /// Returns ownedUsers or null, never the object a caller passed to q.
    /// </summary>
    public Jdk e()
    {
        return users;
    }

    /// <summary>
    /// Passing the instance already held does nothing, so handing back what e returns keeps the
    /// list as it is. When zq.ka accepts value, it is loaded into ownedUsers through Ep and users
    /// points at ownedUsers. Otherwise the owned list is emptied and users becomes null. ownedUsers
    /// itself is never replaced here.
    /// </summary>
    public void q(Jdk value)
    {
        if (!ReferenceEquals(value, users))
        {
            if (zq.ka(value))
            {
                ownedUsers.Ep(value);
                users = ownedUsers;
            }
            else
            {
                ownedUsers.Clear();
                users = null;
            }
        }
    }

    /// <summary>
    /// Reads the library's DocumentRoot directly; R(string) writes it with no checks.
    /// </summary>
    public string s()
    {
        return webDavServer.DocumentRoot;
    }

    public void R(string value)
    {
        webDavServer.DocumentRoot = value;
    }

    /// <summary>
    /// Reads the library's MetadataRoot directly; U(string) writes it.
    /// </summary>
    public string M()
    {
        return webDavServer.MetadataRoot;
    }

    public void U(string value)
    {
        webDavServer.MetadataRoot = value;
    }

    /// <summary>
    /// Reads the library's AuthRealm directly; e(string) writes it.
    /// </summary>
    public string P()
    {
        return webDavServer.AuthRealm;
    }

    public void e(string value)
    {
        webDavServer.AuthRealm = value;
    }

    /// <summary>
    /// Bit flags: 1 for Basic and 2 for Digest. Both on gives 3, neither gives 0.
    /// </summary>
    public int w()
    {
        int authTypes = 0;
        if (webDavServer.AuthBasic)
            authTypes |= 1;
        if (webDavServer.AuthDigest)
            authTypes |= 2;
        return authTypes;
    }

    /// <summary>
    /// Only bits 1 and 2 are read, and both switches are always written: j(2) turns Basic off and
    /// Digest on, and higher bits are ignored.
    /// </summary>
    public void j(int authTypes)
    {
        webDavServer.AuthBasic = (authTypes & 1) == 1;
        webDavServer.AuthDigest = (authTypes & 2) == 2;
    }

    /// <summary>
    /// The library keeps milliseconds; integer division truncates, so 2500 ms reads as 2.
    /// </summary>
    public int c()
    {
        return webDavServer.MetadataFlushTimeout / 1000;
    }

    /// <summary>
    /// Multiplies by 1000 in int arithmetic, so inputs above 2147483 do not fit in the result.
    /// </summary>
    public void b(int seconds)
    {
        webDavServer.MetadataFlushTimeout = seconds * 1000;
    }

    public JdH q()
    {
        return fileEntry;
    }

    /// <summary>
    /// aT.j is run on the current entry first. Only when zq.ka accepts value is a new JdH created
    /// and filled from value through ES, so fileEntry is never the caller's object itself.
    /// </summary>
    public void I(JdH value)
    {
        object current = fileEntry;
        aT.j(ref current);
        fileEntry = (JdH)current;
        if (zq.ka(value))
        {
            fileEntry = new JdH();
            fileEntry.ES(value);
        }
    }

    /// <summary>
    /// Defers entirely to the base class.
    /// </summary>
    protected override string EQ(string name)
    {
        return base.EQ(name);
    }

    /// <summary>
    /// aT.P splits the setting name, which must yield exactly two parts; any other name returns
    /// here without reaching base.S. A non-empty second part is parsed as a 64-bit connection ID,
    /// giving -1 when empty or not a number. Only HTTPStatusCode is handled here: parts
    /// HTTPStatusCode and 17 give connection 17's thread the code that xT().q derives from value,
    /// with default 0. Every other two-part name goes to base.S with the full name.
    /// </summary>
    protected override void S(string name, string value)
    {
        string[] parts = aT.P(name);
        int partCount = parts != null ? parts.Length : 0;
        if (partCount != 2)
            return;
        int indexLength = parts[1] != null ? parts[1].Length : 0;
        string settingName = parts[0];
        long connectionId;
        if (indexLength > 0)
            connectionId = SBStrUtils.__Global.StrToInt64Def(parts[1], -1);
        else
            connectionId = -1;

        if (aT.EW(settingName, "HTTPStatusCode"))
            SetStatusCodeForConnection(connectionId, xT().q(value, 0)); else
            base.S(name, value);
    }

    /// <summary>
    /// The base reset runs first, then this component's own state is rebuilt.
    /// </summary>
    protected override void xN()
    {
        base.xN();
        Reset();
    }

    /// <summary>
    /// The collections are created before Reset runs because Reset clears them; users starts out as
    /// the owned list.
    /// </summary>
    public JeM(object owner, object context) : base(owner, context)
    {
        ownedUsers = new Jdk();
        users = ownedUsers;
        clientFileEntries = new Jer();
        clientBuffers = new zz();
        Reset();
    }

    /// <summary>
    /// Each owned collection goes through aT.j, and the result is stored back before the base
    /// teardown runs.
    /// </summary>
    public override void xC()
    {
        object item = ownedUsers;
        aT.j(ref item);
        ownedUsers = (Jdk)item;
        item = clientBuffers;
        aT.j(ref item);
        clientBuffers = (zz)item;
        item = clientFileEntries;
        aT.j(ref item);
        clientFileEntries = (Jer)item;
        base.xC();
    }

    /// <summary>
    /// Copies the owned users into the library just before start. UniqueUsernames comes from
    /// ownedUsers, and the library list is cleared first so a restart does not keep earlier
    /// entries. Then each user's J value is added. Changes to ownedUsers after start reach the
    /// library only at the next start.
    /// </summary>
    public override void kC()
    {
        webDavServer.Users.UniqueUsernames = ownedUsers.o();
        webDavServer.Users.Clear();
        int userCount = ownedUsers.get_Count();
        for (int i = 0; i < userCount; i++)
            webDavServer.Users.AddUniversalUser(ownedUsers.o(i).J);

        U(0, "CWebDAVServer.BeforeStartServer.WebDAVServer", fbq);
        base.kC();
    }

    /// <summary>
    /// Metadata is flushed while the library server is still running, before the base stop.
    /// </summary>
    public override void ky()
    {
        U(0, "CWebDAVServer.BeforeStopServer.WebDAVServer", fbq);
        webDavServer.FlushMetadata();
        base.ky();
    }

    /// <summary>
    /// Returns the clientBuffers entry for the connection ID with the empty name, the same store
    /// the read and write handlers use.
    /// </summary>
    [ae("GetClientBuffer")]
    public byte[] P(long connectionId)
    {
        return clientBuffers.e(connectionId, "");
    }

    /// <summary>
    /// Copies the connection's request body into output through zq.a. Like every helper below, it
    /// first checks that the server is active and hands any library exception to zq.Ep with a
    /// message.
    /// </summary>
    public void fh(long connectionId, string name, System.IO.Stream output)
    {
        if (!webDavServer.Active)
            aT.Ed(ErrorServerInactive, "The server is not active");
        try
        {
            Stream requestStream = webDavServer.GetRequestStream(connectionId);
            zq.a(requestStream, aT.e(), output, aT.e());
        }
        catch (Exception ex)
        {
            zq.Ep(ex, "Failed to read the request data");
        }
    }

    /// <summary>
    /// result stays null if the library call throws and zq.Ep returns.
    /// </summary>
    public byte[] n(long connectionId, string name)
    {
        if (!webDavServer.Active)
            aT.Ed(ErrorServerInactive, "The server is not active");
        byte[] result = null;
        try
        {
            result = webDavServer.GetRequestBytes(connectionId);
        }
        catch (Exception ex)
        {
            zq.Ep(ex, "Failed to read the request data");
        }

        return result;
    }

    /// <summary>
    /// Returns the request body as text, or null on the failure path.
    /// </summary>
    public string s(long connectionId, string name)
    {
        if (!webDavServer.Active)
            aT.Ed(ErrorServerInactive, "The server is not active");
        string result = null;
        try
        {
            result = webDavServer.GetRequestString(connectionId);
        }
        catch (Exception ex)
        {
            zq.Ep(ex, "Failed to read the request data");
        }

        return result;
    }

    /// <summary>
    /// Looks up one request header for the connection; null on the failure path.
    /// </summary>
    public string e(long connectionId, string headerName)
    {
        if (!webDavServer.Active)
            aT.Ed(ErrorServerInactive, "The server is not active");
        string result = null;
        try
        {
            result = webDavServer.GetRequestHeader(connectionId, headerName);
        }
        catch (Exception ex)
        {
            zq.Ep(ex, "Failed to read the request data");
        }

        return result;
    }

    /// <summary>
    /// Returns the user name the library recorded for the connection's request.
    /// </summary>
    public string X(long connectionId)
    {
        if (!webDavServer.Active)
            aT.Ed(ErrorServerInactive, "The server is not active");
        string result = null;
        try
        {
            result = webDavServer.GetRequestUsername(connectionId);
        }
        catch (Exception ex)
        {
            zq.Ep(ex, "Failed to read the request data");
        }

        return result;
    }

    /// <summary>
    /// Reads a header already set on the connection's response.
    /// </summary>
    public string X(long connectionId, string headerName)
    {
        if (!webDavServer.Active)
            aT.Ed(ErrorServerInactive, "The server is not active");
        string result = null;
        try
        {
            result = webDavServer.GetResponseHeader(connectionId, headerName);
        }
        catch (Exception ex)
        {
            zq.Ep(ex, "Failed to read the response data");
        }

        return result;
    }

    /// <summary>
    /// Returns the library's result, or false when the call throws and zq.Ep returns.
    /// </summary>
    public bool fi(long connectionId, string headerName, string value)
    {
        bool result = false;
        if (!webDavServer.Active)
            aT.Ed(ErrorServerInactive, "The server is not active");
        try
        {
            result = webDavServer.SetResponseHeader(connectionId, headerName, value);
        }
        catch (Exception ex)
        {
            zq.Ep(ex, "Failed to read the response data");
        }

        return result;
    }

    /// <summary>
    /// Hands text content, its type and name to the library as the connection's response.
    /// </summary>
    public void X(long connectionId, string content, string contentType, string name)
    {
        if (!webDavServer.Active)
            aT.Ed(ErrorServerInactive, "The server is not active");
        try
        {
            webDavServer.SetResponseString(connectionId, content, contentType, name);
        }
        catch (Exception ex)
        {
            zq.Ep(ex, "Failed to write the response data");
        }
    }

    /// <summary>
    /// The response body is taken from the named file by the library.
    /// </summary>
    public void R(long connectionId, string fileName, string contentType, string name)
    {
        if (!webDavServer.Active)
            aT.Ed(ErrorServerInactive, "The server is not active");
        try
        {
            webDavServer.SetResponseFile(connectionId, fileName, contentType, name);
        }
        catch (Exception ex)
        {
            zq.Ep(ex, "Failed to write the response data");
        }
    }

    /// <summary>
    /// The response body is the given byte array.
    /// </summary>
    public void S(long connectionId, byte[] content, string contentType, string name)
    {
        if (!webDavServer.Active)
            aT.Ed(ErrorServerInactive, "The server is not active");
        try
        {
            webDavServer.SetResponseBytes(connectionId, content, contentType, name);
        }
        catch (Exception ex)
        {
            zq.Ep(ex, "Failed to write the response data");
        }
    }

    /// <summary>
    /// closeStream is passed on, so the library decides whether to close content afterwards.
    /// </summary>
    public void I(long connectionId, System.IO.Stream content, bool closeStream, string contentType, string name)
    {
        if (!webDavServer.Active)
            aT.Ed(ErrorServerInactive, "The server is not active");
        try
        {
            webDavServer.SetResponseStream(connectionId, content, closeStream, contentType, name);
        }
        catch (Exception ex)
        {
            zq.Ep(ex, "Failed to write the response data");
        }
    }

    /// <summary>
    /// Sets the code on the connection's thread; an after-handler running on that thread then
    /// returns it in place of the host's status.
    /// </summary>
    public void h(long connectionId, int statusCode)
    {
        if (!webDavServer.Active)
            aT.Ed(ErrorServerInactive, "The server is not active");
        SetStatusCodeForConnection(connectionId, statusCode);
    }

    /// <summary>
    /// Runs a complete request without a socket. The ID must not belong to an existing client
    /// thread; the lookup casts it to int. A null or empty request is rejected before
    /// ProcessGenericRequest runs, and its return value is passed back.
    /// </summary>
    public byte[] P(long connectionId, byte[] request)
    {
        if (webDavServer.GetClientThreadByID((int)connectionId) != null)
            aT.Ed(ErrorInvalidRequest, "Connection with the specified ID already exists");
        int requestLength = request != null ? request.Length : 0;
        if (requestLength == 0)
            aT.Ed(ErrorInvalidRequest, "No input data");
        return webDavServer.ProcessGenericRequest(connectionId, request);
    }

    /// <summary>
    /// Stream form of the same request path: the ID check is identical, headers must pass the aT.a
    /// check, and both streams are given to the library.
    /// </summary>
    public void Q(long connectionId, string headers, System.IO.Stream requestBody, System.IO.Stream responseBody)
    {
        if (webDavServer.GetClientThreadByID((int)connectionId) != null)
            aT.Ed(ErrorInvalidRequest, "Connection with the specified ID already exists");
        if (aT.a(headers))
            aT.Ed(ErrorInvalidRequest, "No request headers provided");
        webDavServer.ProcessGenericRequest(connectionId, headers, requestBody, responseBody);
    }

    /// <summary>
    /// Stores data for the connection under the empty name; HandleReadResource reads an entry like
    /// this after FireReadObject.
    /// </summary>
    [ae("SetClientBuffer")]
    public void M(long connectionId, byte[] data)
    {
        clientBuffers.U(connectionId, "", data);
    }

    /// <summary>
    /// Records the current fileEntry for the connection in clientFileEntries.
    /// </summary>
    [ae("SetClientFileEntry")]
    public void h(long connectionId)
    {
        clientFileEntries.a(connectionId, fileEntry);
    }

    /// <summary>
    /// Always returns the single shared descriptor; S calls its q when handling HTTPStatusCode.
    /// </summary>
    public override aN.sd xT()
    {
        return sY.Instance;
    }

    /// <summary>
    /// Descriptor for JeM: xH reports the type, and p builds a new instance from owner and context.
    /// </summary>
    public class sY : Jfq.si
    {
        internal static readonly sY Instance;

        public sY()
        {
        }

        public override System.Type xH()
        {
            return typeof(JeM);
        }

        /// <summary>
        /// Creates the shared instance once, when the class is first used.
        /// </summary>
        static sY()
        {
            Instance = new JeM.sY();
        }

        public override object p(object owner, object context)
        {
            return new JeM(owner, context);
        }

        /// <summary>
        /// Defers to the base descriptor.
        /// </summary>
        public override void xd()
        {
            base.xd();
        }

        /// <summary>
        /// Defers to the base descriptor.
        /// </summary>
        public override void xS()
        {
            base.xS();
        }
    }
}
}
