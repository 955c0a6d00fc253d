/*
 * Holds an address of the form node@domain/resource, split into its parts and also kept as bare
 * (node@domain) and full (bare plus resource) strings. The constructors all route to Parse, which
 * takes the domain and resource arguments only when the input lacks an @ or a slash. Equals
 * compares only the bare form, so resources are ignored.
 */
using CertificateTools;
using System;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace FtpClient {
  internal class Jid {
    internal string BareJid = "";
    internal string FullJid = "";
    internal string Node = "";
    internal string Domain = "";
    internal string Resource = "";

    #region Internal Methods

    internal Jid(string jid) {
      Parse(jid, "", "");
    }

    internal Jid(string jid, string domain) {
      Parse(jid, domain, "");
    }

    internal Jid(string jid, string domain, string resource) {
      Parse(jid, domain, resource);
    }
    #endregion

    public void Reset() {
      BareJid = FullJid = Node = Domain = Resource = "";
    }

    public void Parse(string jid, string domain, string resource) {
      // Clears every part first, so nothing from an earlier parse survives when a separator is
      // missing.
      Reset();
      int index = jid.IndexOf("/", StringComparison.Ordinal);
      if (index >= 0) {
        Resource = StringUtil.Substring(jid, index + 1);
        Node = StringUtil.Substring(jid, 0, index);
      } else {
        Resource = resource;
        Node = jid;
      }
      index = Node.IndexOf("@", StringComparison.Ordinal);
      if (index >= 0) {
        Domain = StringUtil.Substring(Node, index + 1);
        Node = StringUtil.Substring(Node, 0, index);
      } else {
        Domain = domain;
      }
      // An empty node or domain drops the @, so a bare domain such as example.com stays as it is.
      if (Node.Length == 0) {
        BareJid = Domain;
      } else if (Domain.Length == 0) {
        BareJid = Node;
      } else {
        BareJid = Node + "@" + Domain;
      }
      if (Resource.Length == 0) {
        FullJid = BareJid;
        return;
      }
      FullJid = BareJid + "/" + Resource;
    }

    /// <summary>
    /// Recomputes from the current parts, unlike the BareJid field, which only Parse sets.
    /// </summary>
    public string GetBareJid() {
      if (Node.Length == 0) {
        return Domain;
      }
      if (Domain.Length == 0) {
        return Node;
      }
      return Node + "@" + Domain;
    }

    public string GetFullJid() {
      string bare = GetBareJid();
      if (Resource.Length == 0) {
        return bare;
      }
      return bare + "/" + Resource;
    }

    public override bool Equals(object other) {
      if (other is Jid) {
        return StringUtil.EqualsIgnoreCase(BareJid, ((Jid)other).BareJid);
      }
      return other is string && StringUtil.EqualsIgnoreCase(BareJid, (string)other);
    }

    public override int GetHashCode() {
      return BareJid == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(BareJid);
    }
  }
}
