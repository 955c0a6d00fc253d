/*
 * Builds XMPP stanzas as raw XML strings and sends them, for in-band registration, roster group
 * edits, presence probes and opening the stream, and also handles session teardown. Some methods
 * first wait on _writeSemaphore and release it at once, so they go on only after any current
 * holder lets it go. The registration methods check HasPendingRequest. When it is false they run a
 * connect sequence themselves, and then call ReadAsync in a finally block after sending.
 * OpenStreamAsync sets _isSecure, which DisconnectAsync checks before it does anything.
 */
using System;
using System.Collections;
using System.Security;
using System.Threading.Tasks;
namespace FtpClient
{
   internal partial class XmppClient
{
    public async Task DisconnectAsync()
    {
        await _writeSemaphore.WaitAsync();
        _writeSemaphore.Release();
        // Teardown happens only when _isSecure is set and HasPendingRequest returns true;
        // otherwise the method returns without doing anything.
        if (_isSecure && HasPendingRequest())
        {
            try
            {
                ClearSession();
                AbortPendingRequests();
                await CloseStreamAsync(false);
                await FlushAsync();
            }
            finally
            {
                // The finally block runs even if a step above throws. It keeps processing incoming
                // data until HasPendingRequest is false, then resets _stanzaCount to 0.
                await ReceiveAsync();
                while (HasPendingRequest())
                {
                    await ProcessIncomingAsync();
                }
                _stanzaCount = 0;
            }
        }
    }
    public async Task AbortAsync()
    {
        AbortPendingRequests();
        // Unlike DisconnectAsync, this does not wait on the write semaphore and needs no flag
        // before aborting and shutting down.
        await ShutdownAsync();
    }
    public async Task QueryRegistrationAsync(string username)
    {
        await _writeSemaphore.WaitAsync();
        _writeSemaphore.Release();
        // The result is stored so that the finally block calls ReadAsync only when this call ran
        // the connect sequence itself.
        bool notConnected = !HasPendingRequest();
        if (notConnected)
        {
            await ConnectInnerAsync();
            ClearSession();
            SetHost(username);
            await ConnectSocketAsync(true, true);
            await WriteAsync();
        }
        string request;
        request = "<iq type='get' id='" + NextIqId();
        // The to attribute is added only when _serverHost is non-null and non-empty, because a
        // null host makes the null-conditional comparison false.
        if (_serverHost?.Length>0)
        {
            request = request + "' to='" + GetServerHost();
        }
        request = request + "'><query xmlns='jabber:iq:register'/></iq>";
        try
        {
            await SendAuthAsync(request, "iq", "", false);
        }
        finally
        {
            if (notConnected)
                await ReadAsync();
        }
    }
    public async Task RegisterAsync(string username)
    {
        bool notConnected = !HasPendingRequest();
        if (notConnected)
        {
            await ConnectInnerAsync();
            ClearSession();
            SetHost(username);
            await ConnectSocketAsync(true, true);
            await WriteAsync();
        }
        // An empty username or password field is filled from _userJid.Node or _authorizationId. A
        // field that already has a value keeps it.
        Contact usernameField = GetOrAddContact("username", true);
        if (0 == usernameField.GetValue().Length)
        {
            usernameField.SetValue(_userJid.Node);
        }
        Contact passwordField = GetOrAddContact("password", true);
        if (0 == passwordField.GetValue().Length)
        {
            passwordField.SetValue(_authorizationId);
        }
        FtpLogging.TextBuilder fields = new FtpLogging.TextBuilder();

        IEnumerator keys = HashUtil.GetKeys(_contacts);
        while (keys.MoveNext())
        {
            Contact field = (Contact)HashUtil.GetValue(_contacts, keys.Current);
            // Fields with an empty value are left out. Each value is escaped, so a username field
            // holding a&b becomes <username>a&amp;b</username>.
            if (0 < field.Value.Length)
            {
                fields.Append("<" + field.Name + ">" + SecurityElement.Escape(field.Value) + "</" + field.Name + ">");
            }
        }
        string request;
        request = "<iq type='set' to='" + GetServerHost() + "' id='" + NextIqId() + "'><query xmlns='jabber:iq:register'>" + fields.GetText() + "</query></iq>";
        try
        {
            await SendAuthAsync(request, "iq", "", false);
        }
        finally
        {
            if (notConnected)
                await ReadAsync();
        }
    }
    public async Task OpenStreamAsync()
    {        
        string header = "<?xml version='1.0'?>" +
            "<stream:stream to='" + GetServerHost() + "' xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams' version='1.0'>";
        await SendSessionAsync(header);
        _isSecure = true;
        // Only incoming processing can set the two flags, so this loop keeps reading stanzas until
        // both are true.
        while (!(_isBound) || !(featuresReceived))
        {
            await ProcessIncomingAsync();
        }
    }
    public async Task ProbePresenceAsync(string jid)
    {
        await SendSessionAsync("<presence type='probe' to='" + SecurityElement.Escape(CreateJid(jid).FullJid) + "'/>");
    }
    public async Task RemoveFromGroupsAsync(string jid, string groups)
    {
        Jid parsedJid = CreateJid(jid);
        Buddy buddy = FindBuddy(parsedJid);
        if (buddy != null)
        {
            // A null or empty groups argument removes the whole roster item with
            // subscription='remove'. Otherwise only the named groups are taken off the buddy.
            if (null == groups || 0 == groups.Length)
            {
                string request;
                request = "<iq from ='"
                    + GetTag() + "' type='set' id='" + NextIqId()
                    + "'><query xmlns='jabber:iq:roster'><item jid='" + SecurityElement.Escape(parsedJid.BareJid) +
                    "' subscription='remove'/></query></iq>";
                await SendBindAsync(request);
            }
            else
            {
                string[] currentGroups = StringUtil.Split(buddy.GetGroups(), ",");
                string[] removedGroups = StringUtil.Split(groups, ",");
                FtpLogging.ObjectList groupList = new FtpLogging.ObjectList();
                // Repeated group names are dropped before removal. For example, current "a,b,a"
                // with groups "a" builds [a,b], then [b], and stores "b".
                for (int i = 0; i < currentGroups.Length; i++)
                {
                    if (0 > groupList.IndexOf(currentGroups[i]))
                    {
                        groupList.Add(currentGroups[i]);
                    }
                }
                for (int j = 0; j < removedGroups.Length; j++)
                {
                    groupList.Remove(removedGroups[j]);
                }
                buddy.Groups = StringUtil.Join((string[])groupList.ToArray(typeof(string)), ",");
                // The buddy passed here already holds the reduced Groups string.
                await RemoveBuddyAsync(buddy);
            }
        }
    }
    public async Task UpdateBuddyAsync(int contactIndex)
    {
        await RegistrationAsync(GetBuddy(contactIndex).GetJid(), "", "");
    }
    public async Task ConnectAsync()
    {
        await ConnectInnerAsync();
        SetTimeout(60);
    }
}
}
