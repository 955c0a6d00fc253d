using System.Collections;

namespace nsoftware.GardeLia {
	// The rest of the list wrappers declared partial (LDAP, IMAP): the internal list they stand over and
	// whether it may be changed through them.
	public sealed partial class LDAPAttributeList {
		private IList m_List;
		private bool readOnly;
	}

	public sealed partial class LDAPReferenceList {
		private IList m_List;
		private bool readOnly;
	}

	public sealed partial class MessageInfoList {
		private IList m_List;
		private bool readOnly;
	}

	public sealed partial class MessagePartList {
		private IList m_List;
		private bool readOnly;
	}

	/// <summary>A mailbox a listing returned (name, separator, flags).</summary>
	public class Mailbox : System.ICloneable {
		private FtpClient.KeyValueTriple obj;

		internal Mailbox(FtpClient.KeyValueTriple obj) {
			this.obj = obj;
		}

		internal FtpClient.KeyValueTriple Unwrap() {
			return obj;
		}

		public object Clone() {
			return new Mailbox((FtpClient.KeyValueTriple) obj.Clone());
		}
	}

	/// <summary>What a message info fetch returned for one message.</summary>
	public class MessageInfo : System.ICloneable {
		private FtpClient.ConnectionInfo obj;

		internal MessageInfo(FtpClient.ConnectionInfo obj) {
			this.obj = obj;
		}

		internal FtpClient.ConnectionInfo Unwrap() {
			return obj;
		}

		public object Clone() {
			return new MessageInfo((FtpClient.ConnectionInfo) obj.Clone());
		}
	}

	/// <summary>A part of a message's body structure.</summary>
	public class MessagePart : System.ICloneable {
		private FtpClient.ClientInfo obj;

		internal MessagePart(FtpClient.ClientInfo obj) {
			this.obj = obj;
		}

		internal FtpClient.ClientInfo Unwrap() {
			return obj;
		}

		public object Clone() {
			return new MessagePart((FtpClient.ClientInfo) obj.Clone());
		}
	}

	/// <summary>An attribute of an LDAP entry (name, value, modify operation).</summary>
	public class LDAPAttribute : System.ICloneable {
		private FtpClient.AttributeValue obj;

		internal LDAPAttribute(FtpClient.AttributeValue obj) {
			this.obj = obj;
		}

		internal FtpClient.AttributeValue Unwrap() {
			return obj;
		}

		public object Clone() {
			return new LDAPAttribute((FtpClient.AttributeValue) obj.Clone());
		}
	}

	/// <summary>The name of an entry a search returned.</summary>
	public class LDAPReference : System.ICloneable {
		private FtpClient.TextValue obj;

		internal LDAPReference(FtpClient.TextValue obj) {
			this.obj = obj;
		}

		internal FtpClient.TextValue Unwrap() {
			return obj;
		}

		public object Clone() {
			return new LDAPReference((FtpClient.TextValue) obj.Clone());
		}
	}
}
