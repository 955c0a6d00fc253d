/*
 * Parses a JID string by splitting at the first "/" and then at the first "@", falling back to the
 * given default resource or domain when a separator is missing. It then rebuilds BareJid and
 * FullJid from the parts. Equals passes only BareJid to a helper and accepts either a Jid or a
 * string, while the hash is taken case-insensitively from BareJid.
 */
using System;

namespace ipw240T {
	internal sealed class Jid {
		internal string BareJid = "";
		internal string FullJid = "";
		internal string Node = "";
		internal string Domain = "";
		internal string Resource = "";
		/// <summary>
		/// Missing defaults are passed as empty strings.
		/// </summary>
		internal Jid(string jid) {
			Parse(jid, "", "");
		}
		internal Jid(string jid, string defaultDomain) {
			Parse(jid, defaultDomain, "");
		}
		internal Jid(string jid, string defaultDomain, string defaultResource) {
			Parse(jid, defaultDomain, defaultResource);
		}
		public void Clear() {
			Jid bareTarget = this;
			Jid fullTarget = this;
			Jid nodeTarget = this;
			Jid domainTarget = this;
			string empty;
			this.Resource = empty = "";
			domainTarget.Domain = empty = empty;
			nodeTarget.Node = empty = empty;
			fullTarget.FullJid = empty = empty;
			bareTarget.BareJid = empty;
		}
		/// <summary>
		/// jid must not be null, since IndexOf is called on it directly.
		/// </summary>
		public void Parse(string jid, string defaultDomain, string defaultResource) {
			Clear();
			int index = jid.IndexOf("/", System.StringComparison.Ordinal);
			if (!(index < 0)) {
				this.Resource = IKq.sJ(jid, index + 1);
				this.Node = IKq.si(jid, 0, index);
			} else {
				this.Resource = defaultResource;
				this.Node = jid;
			}
			// Without an "@", Node keeps its value and Domain takes the default.
			index = this.Node.IndexOf("@", System.StringComparison.Ordinal);
			if (!(index < 0)) {
				this.Domain = IKq.sJ(this.Node, index + 1);
				this.Node = IKq.si(this.Node, 0, index);
			} else {
				this.Domain = defaultDomain;
			}
			// An empty part drops its separator: Node "n" with Domain "" gives "n", and Node ""
			// with Domain "d" gives "d".
			if (this.Node.Length == 0) {
				BareJid = this.Domain;
			} else if (this.Domain.Length == 0) {
				BareJid = this.Node;
			} else {
				BareJid = this.Node + "@" + this.Domain;
			}
			if (this.Resource.Length == 0) {
				FullJid = BareJid;
			} else {
				FullJid = BareJid + "/" + this.Resource;
			}
		}
		public override bool Equals(object other) {
			if (other is Jid) {
				return IKq.so(BareJid, ((Jid)other).BareJid);
			} else if (other is string) {
				return IKq.so(BareJid, (string)other);
			} else {
				return false;
			}
		}
		public override int GetHashCode() {
			// The hash ignores Resource, and a null BareJid hashes to 0.
			return BareJid == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(BareJid);
		}
	}
}
