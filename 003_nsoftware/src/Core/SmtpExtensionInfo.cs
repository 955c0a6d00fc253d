/*
 * Records which SMTP extensions a client reported: an EHLO flag, a bit mask of extensions, the
 * maximum message size and a comma-joined list of SASL mechanisms. Update always calls ResetState
 * first, so a null client or one without EHLO leaves every value at its default. CopyFrom and
 * NewInstance let the CloneableItem base duplicate a snapshot, and the public properties read the
 * fields through the Get methods.
 */
using System;

namespace Core
{
	public class SmtpExtensionInfo : CloneableItem
	{
		protected internal bool EhloEnabled;
		protected internal long ExtensionBits;
		protected internal int MaxSize;
		protected internal String SaslList;
		protected internal void ResetState()
		{
			EhloEnabled = false;
			ExtensionBits = 0;
			MaxSize = 0;
			SaslList = ValueUtilities.Empty();
		}
		/// <summary>
		/// Each supported extension ORs in its own bit. For example, AUTH PLAIN, SIZE and 8BITMIME
		/// together give 2 + 64 + 256 = 322. MaxSize is read only when EHLO is supported.
		/// </summary>
		protected internal void Update(SBSMTPClient.TElSMTPClient Client)
		{
			ResetState();
			if (Client == null)
				return;
			EhloEnabled = Client.ExtensionEHLOSupported;
			if (EhloEnabled)
			{
				if (Client.ExtensionAuthLoginSupported)
					ExtensionBits |= 1L;
				if (Client.ExtensionAuthPlainSupported)
					ExtensionBits |= 2L;
				if (Client.ExtensionBinarySupported)
					ExtensionBits |= 4L;
				if (Client.ExtensionChunkingSupported)
					ExtensionBits |= 8L;
				if (Client.ExtensionDSNSupported)
					ExtensionBits |= 16L;
				if (Client.ExtensionSASLLoginSupported)
				{
					ExtensionBits |= 32L;
					// SaslList is filled only when the SASL-login flag is set, and otherwise keeps
					// the empty value set by ResetState.
					SaslList = SBStrUtils.__Global.StringJoin(',', Client.ExtSASLMechanisms);
				}
				if (Client.ExtensionSizeSupported)
					ExtensionBits |= 64L;
				if (Client.ExtensionStatusCodesSupported)
					ExtensionBits |= 128L;
				if (Client.Extension8BitMimeSupported)
					ExtensionBits |= 256L;
				MaxSize = Client.MaxMessageSize;
			}
		}
		public override void CopyFrom(CloneableItem source)
		{
			// A null source resets this object instead of copying, which clears the snapshot.
			if (source == null)
			{
				ResetState();
				return;
			}
			if (!(source is SmtpExtensionInfo))
				ValueUtilities.ThrowInvalidObjectType();
			base.CopyFrom(source);
			this.EhloEnabled = (source as SmtpExtensionInfo).EhloEnabled;
			this.ExtensionBits = (source as SmtpExtensionInfo).ExtensionBits;
			this.MaxSize = (source as SmtpExtensionInfo).MaxSize;
			this.SaslList = (source as SmtpExtensionInfo).SaslList;
		}
		public override CloneableItem NewInstance()
		{
			CloneableItem result;
			result = new SmtpExtensionInfo();
			return result;
		}
		public SmtpExtensionInfo()
		{
			ResetState();
		}

		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}
		public bool GetEhloEnabled()
		{
			bool result = EhloEnabled;
			return result;
		}
		public long GetExtensionFlags()
		{
			long result = ExtensionBits;
			return result;
		}
		public int GetMaxMessageSize()
		{
			int result = MaxSize;
			return result;
		}
		public String GetSaslMechanisms()
		{
			String result = SaslList;
			return result;
		}
        public bool EhloSupported { get { return GetEhloEnabled(); } }
        public long ExtensionFlags { get { return GetExtensionFlags(); } }
        public int MaxMessageSize { get { return GetMaxMessageSize(); } }
        public String SaslMechanisms { get { return GetSaslMechanisms(); } }
    }
}
