/*
 * Sends presence, roster and authentication-method messages and upgrades the connection with
 * STARTTLS. Presence goes out only while a request is pending, and the TLS upgrade reopens the
 * streams after the handshake.
 */
using System;
using System.Net.Security;
using System.Threading.Tasks;

#pragma warning disable CS1591

namespace FtpClient {
  internal partial class XmppClient : ImapSessionBase, IFtpCommands {
    private async Task SetAvailableAsync(bool available) {
      // IsAvailable is updated below even when nothing is sent, so a later unavailable call
      // depends on this stored state.
      if (HasPendingRequest() && !IgnorePresence) {
        if (available) {
          await SendSessionAsync("<presence/>");
          await SendErrorAsync(_version, _authMethod);
        } else
        if (IsAvailable) {
          await SendSessionAsync("<presence type='unavailable'/>");
        }
      }
      IsAvailable = available;
    }

    private async Task UpdateConnectionAsync(bool available) {
      if (available)
        await PollAsync();
      else if (HasPendingRequest()) {
        await RestartAsync(false);
      }
    }

    private async Task AddRosterItemAsync(RosterItem item) {
      FtpLogging.TextBuilder groups = new FtpLogging.TextBuilder();
      if (item.Groups.Length > 0) {
        // Groups is comma-separated: Friends,Work yields two group elements.
        FtpLogging.DotSplitter splitter = new FtpLogging.DotSplitter(item.Groups, ",");
        while (splitter.HasMoreTokens()) {
          string group = splitter.NextToken();
          if (EscapeNameAndGroup)
            group = EscapeXml(group);
          groups.Append("<group>" + group + "</group>");
        }
      }
      // Name and nickname attributes are omitted when empty, and EscapeXml is applied only to them
      // and the groups when EscapeNameAndGroup is set.
      string xml = "<iq from='" + GetTag() + "' type='set' id='" + NextIqId() + "'>" + 
          "<query xmlns='jabber:iq:roster'><item jid='" + item.Jid.BareJid + "'" + (item.Name.Length > 0 ? " name='" + (EscapeNameAndGroup ? EscapeXml(item.Name) : item.Name) + "'" : "") + (item.Nickname.Length > 0 ? " nickname='" + (EscapeNameAndGroup ? EscapeXml(item.Nickname) : item.Nickname) + "'" : "") + ">" + 
          groups.GetText() + "</item></query></iq>";

      await SendBindAsync(xml);
    }

    private async Task SendAuthMethodAsync(int index) {
      await SendErrorAsync(index, _defaultMethodNames[index]);
    }

    private async Task SendAuthMethodAsync(string method) {
      await SendErrorAsync(_version, method);
    }

    private async Task StartTlsAsync() {
      await SendAuthAsync("<starttls xmlns='urn:ietf:params:xml:ns:xmpp-tls'/>", "proceed", TlsNamespace, false);

      RaiseTrace(2, "Starting TLS negotiation.");
      // Runs only after the starttls exchange, and the streams are reopened once it returns.
      await StartTlsHandshakeAsync();

      RaiseTrace(2, "TLS negotiation succeeded. Reopening XML streams.");
      await ConnectInnerAsync();
      await WriteAsync();
    }
  }
}
