/*
 * Builds XMPP stanzas as raw XML strings and hands them to session helpers such as
 * AcknowledgeAsync and ReadMechanismAsync: IQ errors, presence, roster set requests and the
 * STARTTLS exchange. It also keeps the local buddy list in step with roster entries through
 * GetBuddy, SetBuddy and SetPriorityAsync. Jid splits a JID string into node, domain and resource,
 * filling gaps from defaults, and compares JIDs by their bare form only.
 */
using System;
using System.ComponentModel;
using System.Net.Sockets;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

#pragma warning disable 1591

namespace TlsHandshake
{
  #region Implementation
	partial class XmppSession : TransferSession, IRemoteCommands
	{
		#region Methods

		#pragma warning disable 1998
    #region Async Methods
    /// <summary>
    /// The to and id values are escaped, but errorCondition goes in verbatim as an element name. An
    /// empty or null condition gives a bare error IQ. For example, "item-not-found" adds &lt;error
    /// type='cancel'&gt;&lt;item-not-found xmlns=.../&gt;&lt;/error&gt;.
    /// </summary>
    private async Task SendIqErrorAsync(String to, String id, String errorCondition)
    {
      {
        String stanza;

        stanza = ("<iq from=\'" + GetJidDomain());
        stanza += ("\' to=\'" + EscapeXml(to));
        stanza += ("\' id=\'" + EscapeXml(id));
        stanza += ("\' type=\'error\'>");
        if(errorCondition != null && errorCondition.Length > 0)
        {
          stanza += ("<error type=\'cancel\'><" + errorCondition);
          stanza += " xmlns='urn:ietf:params:xml:ns:xmpp-stanzas'/></error>";
        }
        stanza += "</iq>";
        await AcknowledgeAsync(stanza).ConfigureAwait(false);
      }
    }



    private async Task SendPresenceAsync()
    {
      await AcknowledgeAsync("<presence><show>" + PresenceShowValues[port] + "</show><status>" + resourceName + "</status></presence>").ConfigureAwait(false);
    }

    /// <summary>
    /// Stanzas go out only while connected and not suppressed. Unavailable presence is sent only if
    /// the session was marked ready, so two unavailable calls in a row send at most one stanza.
    /// </summary>
    private async Task UpdateAvailabilityAsync(Boolean available)
    {
      if((IsConnected3() == true) && (suppressPresence == false))
      {
        if(available == true)
        {
          await AcknowledgeAsync("<presence/>").ConfigureAwait(false);
          await AddRosterItem(port, resourceName).ConfigureAwait(false);
        }
        else if((available == false) && (isSessionReady == true))
        {
          await AcknowledgeAsync("<presence type=\'unavailable\'/>").ConfigureAwait(false);
        }
      }
      // This is set even when nothing was sent, so a later unavailable call made after
      // reconnecting relies on this flag.
      isSessionReady = available;
    }

    /// <summary>
    /// When disabled and not connected, this does nothing.
    /// </summary>
    private async Task RefreshAsync(bool enabled = true)
    {
      if(enabled)
      {
        await NegotiateCompressionAsync().ConfigureAwait(false);
      }
      else if(IsConnected3())
      {
        await StartStreamAsync(false).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Maps Status to the name attribute, Description to nickname, and the comma-separated Nickname
    /// to group elements. Escaping applies only when encodeEntities is set. The Status, Description
    /// and Nickname fields must not be null. For example, Nickname "Friends,Work" yields
    /// &lt;group&gt;Friends&lt;/group&gt;&lt;group&gt;Work&lt;/group&gt;.
    /// </summary>
    private async Task SetRosterItemAsync(RosterItem entry)
    {
      {
        Common.TextBuilder groups;
        string stanza;
        stanza = "<iq from=\'" + GetJidDomain();
        stanza += ("\' type=\'set\' id=\'" + NextAuthId());
        stanza += "\'><query xmlns=\'jabber:iq:roster\'><item jid=\'" + (encodeEntities?EscapeXml(entry.Jid.BareJid):entry.Jid.BareJid) + "\'";
        if(entry.Status.Length > 0)
        {
          stanza += (" name=\'"+(encodeEntities?EscapeXml(entry.Status):entry.Status) + "\'");
        }
        if(entry.Description.Length > 0)
        {
          stanza += (" nickname=\'"+(encodeEntities?EscapeXml(entry.Description):entry.Description) + "\'");
        }
        stanza += (">");
        groups = new Common.TextBuilder();
        if(entry.Nickname.Length > 0)
        {
          Common.TokenReader tokens = new Common.TokenReader(entry.Nickname, ",");
          while(tokens.HasMoreTokens())
          {
            string group = tokens.NextToken();
            if(encodeEntities==true)
              group = EscapeXml(group);
            groups.AppendString("<group>" + group + "</group>");
          }
        }
        stanza += groups.ToText();
        stanza += "</item></query></iq>";

        await ReadMechanismAsync(stanza).ConfigureAwait(false);
      }
    }

    private async Task SendStatusAsync(String status)
    {
      await AddRosterItem(port, status).ConfigureAwait(false);
    }

    private async Task SendIndexedPresenceAsync(int index)
    {
      await AddRosterItem(index, PresenceStatusTexts[index]).ConfigureAwait(false);
    }

    /// <summary>
    /// The order matters: the starttls request comes first, then the reset, then authentication,
    /// and only after that the session start.
    /// </summary>
    private async Task NegotiateTlsAsync()
    {
      await SendAuthIqAsync("<starttls xmlns=\'urn:ietf:params:xml:ns:xmpp-tls\'/>", "proceed", NamespaceTls, false).ConfigureAwait(false);
      await NotifyProgressAsync(2, "Starting TLS negotiation.", GetCancelToken()).ConfigureAwait(false);
      await ResetAsync().ConfigureAwait(false);
      await NotifyProgressAsync(2, "TLS negotiation succeeded. Reopening XML streams.", GetCancelToken()).ConfigureAwait(false);
      
      await AuthenticateAsync().ConfigureAwait(false);
      await StartSessionAsync().ConfigureAwait(false); 
    }

    /// <summary>
    /// After the search, index equals GetBuddyCount() when no buddy matched. Priority 4 takes the
    /// removal branch, and every other value adds or updates the entry.
    /// </summary>
    private async Task UpdateRosterEntryAsync(RosterItem entry)
    {
      int index;
      for(index = 0; index < GetBuddyCount(); index++)
      {
        if(GetBuddy(index).Equals(entry))
          break;
      }
      if(entry.Priority!=4)
      {
        if(index==GetBuddyCount())
        {
          // Appends a placeholder so that SetBuddy has a slot at the new index.
          buddies.Add(new RosterItem(this));
        }
        SetBuddy(index,entry);
        await SetPriorityAsync(index).ConfigureAwait(false);
      }
      else
      {
        if(index!=buddies.Count)
        {
          SetBuddy(index,entry);
          await SetPriorityAsync(index).ConfigureAwait(false);
          // SetPriorityAsync runs while the entry is still in the list. It is dropped only
          // afterwards. An unmatched entry with priority 4 is ignored.
          buddies.RemoveAt(index);
        }
      }
    }
    #endregion
    #pragma warning restore 1998
		#endregion

	}
  #endregion
	
	class Jid
	{
		internal string BareJid = "";
		internal string FullJid = "";
		internal string Node = "";
		internal string Domain = "";
		internal string Resource = "";

		internal Jid(string jid)
		{
			Parse(jid, "", "");
		}

		internal Jid(string jid, string defaultDomain)
		{
			Parse(jid, defaultDomain, "");
		}

		internal Jid(string jid, string defaultDomain, string defaultResource)
		{
			Parse(jid, defaultDomain, defaultResource);
		}
		
		public void Reset()
		{
			BareJid = FullJid = Node = Domain = Resource = "";
		}
		
		public void Parse(string jid, string defaultDomain, string defaultResource)
		{
			Reset();

			int pos = jid.IndexOf("/",StringComparison.Ordinal);
			if(pos >= 0)
			{
				Resource = jid.Substring(pos+1);
				Node = jid.Substring(0, pos);
			}
			else
			{
				Resource = defaultResource;
				Node = jid;
			}
			
			pos = Node.IndexOf("@",StringComparison.Ordinal);
			if(pos >= 0)
			{
				Domain = Node.Substring(pos+1);
				Node = Node.Substring(0, pos);
			}
			else
				Domain = defaultDomain;
			
			if(Node.Length == 0)
				BareJid = Domain;
			else if (Domain.Length == 0)
				BareJid = Node;
			else 
				BareJid = Node + "@" + Domain;
			
			if(Resource.Length == 0)
			{
				FullJid = BareJid;
				return;
			}
			
			FullJid = BareJid + "/" + Resource;
		}

		/// <summary>
		/// Recomputes from the current fields, so it reflects direct edits to Node or Domain, while
		/// BareJid keeps the value from the last Parse.
		/// </summary>
		public string GetBare()
		{
			if(Node.Length == 0)
				return Domain;
			else if (Domain.Length == 0)
				return Node;
			else 
				return Node + "@" + Domain;
		}

		public string GetFull()
		{
			string returnValue = GetBare();

			if(Resource.Length == 0)
				return returnValue;

			return returnValue + "/" + Resource;
		}

		/// <summary>
		/// Only BareJid is compared, so two JIDs that differ only in resource are equal. A plain
		/// string is compared against BareJid.
		/// </summary>
		public override bool Equals(Object obj)
		{
			if(obj is Jid)
				return StringUtil.AreEqual(BareJid, ((Jid)obj).BareJid);
			else if((obj is string))
				return StringUtil.AreEqual(BareJid, (String)obj);
			else
				return false;
		}

		/// <summary>
		/// Uses a case-insensitive ordinal hash of BareJid, and a null BareJid hashes to 0.
		/// </summary>
		public override int GetHashCode()
		{
			return BareJid == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(BareJid);
		}
	}

}
