/*
 * Holds a snapshot of what an SMTP server advertised. Load first resets everything and then, only
 * if the client reports EHLO support, turns each extension flag into a capability bit and copies
 * the SASL mechanism list and the message size limit. Assign copies another snapshot, and
 * Assign(null) clears this one.
 */
using SBSMTPClient;

namespace SecureBlackbox.Internal
{
	public class SMTPServerInfo : PersistentObject
	{
		protected internal bool available;
		/// <summary>
		/// Bits: 1 AUTH LOGIN, 2 AUTH PLAIN, 4 BINARY, 8 CHUNKING, 16 DSN, 32 SASL, 64 SIZE, 128
		/// status codes, 256 8-bit MIME; for example LOGIN, PLAIN and SIZE give 67.
		/// </summary>
		protected internal long capabilities;
		protected internal int maxMessageSize;
		protected internal string authMechanisms;

		protected internal void Reset()
		{
			available = false;
			capabilities = 0L;
			maxMessageSize = 0;
			authMechanisms = Utils.EmptyString();
		}

		protected internal void Load(TElSMTPClient client)
		{
			Reset();
			if (client == null)
				return;
			available = client.ExtensionEHLOSupported;
			if (available)
			{
				if (client.ExtensionAuthLoginSupported)
					capabilities |= 1L;
				if (client.ExtensionAuthPlainSupported)
					capabilities |= 2L;
				if (client.ExtensionBinarySupported)
					capabilities |= 4L;
				if (client.ExtensionChunkingSupported)
					capabilities |= 8L;
				if (client.ExtensionDSNSupported)
					capabilities |= 16L;
				if (client.ExtensionSASLLoginSupported)
				{
					capabilities |= 32L;
					authMechanisms = SBStrUtils.__Global.StringJoin(',', client.ExtSASLMechanisms);
				}
				if (client.ExtensionSizeSupported)
					capabilities |= 64L;
				if (client.ExtensionStatusCodesSupported)
					capabilities |= 128L;
				if (client.Extension8BitMimeSupported)
					capabilities |= 256L;
				maxMessageSize = client.MaxMessageSize;
			}
		}

		public override void Assign(PersistentObject source)
		{
			if (source == null)
			{
				Reset();
				return;
			}
			// Any other type raises an error before any field is copied.
			if (!(source is SMTPServerInfo))
				Utils.RaiseInvalidType();
			base.Assign(source);
			SMTPServerInfo info = source as SMTPServerInfo;
			available = info.available;
			capabilities = info.capabilities;
			maxMessageSize = info.maxMessageSize;
			authMechanisms = info.authMechanisms;
		}

		public override PersistentObject CreateNew()
		{
			return new SMTPServerInfo();
		}

		public SMTPServerInfo()
		{
			Reset();
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public bool GetAvailable()
		{
			return available;
		}

		public long GetCapabilities()
		{
			return capabilities;
		}

		public int GetMaxMessageSize()
		{
			return maxMessageSize;
		}

		public string GetAuthMechanisms()
		{
			return authMechanisms;
		}
	}
}
