/*
 * Builds XMPP iq stanzas for in-band registration (jabber:iq:register) and for roster queries and
 * edits (jabber:iq:roster), then sends them. Both registration methods connect on demand if
 * needed: they call AuthenticateAsync, set the server, open streams and start a session. They then
 * send the request, and in a finally block they close only a connection they opened themselves.
 * Roster stanzas go through ReadMechanismAsync or SendBuddyUpdateAsync. The last few methods each
 * forward to a single helper.
 */
using System;
using System.Collections;

namespace TlsHandshake {
    internal partial class XmppSession : TransferSession, IRemoteCommands {
        public async global::System.Threading.Tasks.Task FetchRegistrationFormAsync(string text)
        {
            // Taking and at once releasing writeLock waits until any current holder lets go. The
            // lock is not held for the rest of the method.
            await writeLock.WaitAsync();
            writeLock.Release();
            // True when no connection existed. It marks a connection this method must close again.
            bool isLocked = !IsConnected();
            if (isLocked) {
                await AuthenticateAsync().ConfigureAwait(false);
                RecordActivity();
                SetServerAndProxy(text);

                await OpenStreams(true, true).ConfigureAwait(false);
                await StartSessionAsync().ConfigureAwait(false);
            }
            string request = "<iq type='get' id='" + NextAuthId();
            if (serverName != null && serverName.Length > 0) {
                request = request + "' to='" + global::System.Security.SecurityElement.Escape(GetServerName2());
            }
            request = request + "'><query xmlns='jabber:iq:register'/></iq>";
            try {
                await SendAuthIqAsync(request, "iq", "", false).ConfigureAwait(false);
            }
            finally {
                // An already open connection is left open. Only one opened above is closed, even
                // if sending throws.
                if (isLocked) {
                    await CloseAsync4().ConfigureAwait(false);
                }
            }
        }
        public async global::System.Threading.Tasks.Task SubmitRegistrationAsync(string server)
        {
            bool wasDisconnected = !IsConnected();
            if (wasDisconnected) {
                await AuthenticateAsync().ConfigureAwait(false);
                RecordActivity();
                SetServerAndProxy(server);

                await OpenStreams(true, true).ConfigureAwait(false);
                await StartSessionAsync().ConfigureAwait(false);
            }
            // Empty form fields get defaults: username falls back to jid.Node and password to
            // proxyUser.
            NameValuePair2 userEntry = GetEntry("username", true);
            if (userEntry.GetValue().Length == 0) {
                userEntry.SetValue(jid.Node);
            }
            NameValuePair2 passwordEntry = GetEntry("password", true);
            if (passwordEntry.GetValue().Length == 0) {
                passwordEntry.SetValue(proxyUser);
            }
            global::Common.TextBuilder fields = new global::Common.TextBuilder();
            IEnumerator keys = NetworkHelpers.GetKeysEnumerator(entries);
            while (keys.MoveNext()) {
                NameValuePair2 entry = (NameValuePair2)NetworkHelpers.SyncGet(entries, keys.Current);
                // Entries with empty values are skipped. Each other entry becomes
                // <name>value</name>; only the value is escaped. For example, username alice gives
                // <username>alice</username>.
                if (entry.Value.Length > 0) {
                    fields.AppendString("<" + entry.Name + ">" + global::System.Security.SecurityElement.Escape(entry.Value) + "</" + entry.Name + ">");
                }
            }
            // Unlike the fetch request, this always carries a to attribute.
            string request = "<iq type='set' to='" + global::System.Security.SecurityElement.Escape(GetServerName2()) + "' id='" + NextAuthId() + "'><query xmlns='jabber:iq:register'>" + fields.ToText() + "</query></iq>";
            try {
                await SendAuthIqAsync(request, "iq", "", false).ConfigureAwait(false);
            }
            finally {
                if (wasDisconnected) {
                    await CloseAsync4().ConfigureAwait(false);
                }
            }
        }
        public async global::System.Threading.Tasks.Task RemoveFromGroupsAsync(string jidText, string groups)
        {
            Jid contactJid = CreateJid(jidText);
            RosterItem buddy = FindBuddy(contactJid); //search by jid
            // An unknown contact sends nothing.
            if(buddy == null) return; // nothing to update
            
            // No groups given means the contact is removed from the roster entirely with
            // subscription='remove', rather than having groups edited.
            if(groups == null || groups.Length == 0) {
                string request = "<iq from ='" + GetJidDomain() + "' type='set' id='" + NextAuthId() + "'><query xmlns='jabber:iq:roster'><item jid='" + 
                              global::System.Security.SecurityElement.Escape(contactJid.BareJid) + "' subscription='remove'/></query></iq>";
                await ReadMechanismAsync(request).ConfigureAwait(false);
            } else {
                // The current groups are read from the buddy's nickname, and both lists use ',' as
                // the separator.
                string[] currentGroups = StringUtil._Ptj(buddy.GetNickname(), ",");
                string[] removedGroups = StringUtil._Ptj(groups, ",");
                global::Common.ObjectList remaining = new global::Common.ObjectList();
                int i;
                // Duplicates are dropped. For example, currentGroups {a,b,a} gives remaining
                // {a,b}, and removing b leaves {a}.
                for(i = 0; i < currentGroups.Length; i++) {
                    if(remaining.IndexOf(currentGroups[i]) < 0) remaining.Add(currentGroups[i]);
                }
                for(i = 0; i < removedGroups.Length; i++) remaining.Remove(removedGroups[i]);
                buddy.Nickname = StringUtil._vR((string[])remaining.ToArray(typeof(string)), ",");
                //ok now we've removed the groups. lets actually update the server group-side
                await SendBuddyUpdateAsync(buddy).ConfigureAwait(false);
            }
        }
        public async global::System.Threading.Tasks.Task SendToContactAsync(int buddyIndex)
        {
            // Passes the user name of the buddy at buddyIndex, with two empty strings, to
            // LoginPlaintext.
            await LoginPlaintext(GetBuddy(buddyIndex).GetUserName(), "", "").ConfigureAwait(false);
        }
        public async global::System.Threading.Tasks.Task ConnectAndDelayAsync()
        {
            await AuthenticateAsync().ConfigureAwait(false);
            // The timeout is set to 60 only after AuthenticateAsync completes.
            SetTimeout(60);
        }
        public async global::System.Threading.Tasks.Task RequestRosterAsync()
        {
            // Reports progress at level 2 before the roster get is sent.
            await NotifyProgressAsync(2, "Retrieving roster (buddy list).", GetCancelToken()).ConfigureAwait(false);
            string request = "<iq id='" + NextAuthId() + "' type='get'><query xmlns='jabber:iq:roster'/></iq>";
            await ReadMechanismAsync(request).ConfigureAwait(false);
        }
        public async global::System.Threading.Tasks.Task SendXmlAsync(string data)
        {
            // The data is passed on unchanged.
            await AcknowledgeAsync(data).ConfigureAwait(false);
        }
    }
}
