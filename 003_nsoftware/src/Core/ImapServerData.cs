/*
 * Holds a snapshot of an IMAP server's advertised abilities: Update fills it from a client, and
 * the Capabilities, Features and SupportedAuths properties read it. Update always starts with
 * Reset, so a null client, or a client with no capabilities, leaves empty strings and zero flags.
 * CopyFrom and NewInstance let the CloneableItem base produce copies.
 */
using System;

namespace Core
{
	public class ImapServerData : CloneableItem
	{
		protected internal String CapabilitiesText;
		protected internal Int64 FeatureFlags;
		protected internal String SupportedAuthsText;
		protected internal void Reset()
		{
			CapabilitiesText = ValueUtilities.Empty();
			FeatureFlags = (long)0;
			SupportedAuthsText = ValueUtilities.Empty();
		}

		/// <summary>
		/// Rebuilds all three values from scratch. For example, capabilities IMAP4rev1, AUTH=PLAIN
		/// and AUTH=LOGIN give CapabilitiesText "IMAP4rev1 AUTH=PLAIN AUTH=LOGIN" and
		/// SupportedAuthsText "PLAIN,LOGIN".
		/// </summary>
		protected internal void Update(SBIMAPClient.TElIMAPClient Client)
		{
			this.Reset();
			if (Client == null)
			{
				return ;
			}
			
			Int32 index;
			{
				int last = Client.Capabilities.Count - 1;
				for (index = 0; index <= last; index++)
				{
					String capability = Client.Capabilities[index];
					if (ValueUtilities.IsNullOrEmptyString(CapabilitiesText))
					{
						CapabilitiesText = capability;
					}
					else
					{
						CapabilitiesText = CapabilitiesText + " " + capability;
					}

					if (SBStrUtils.__Global.StringStartsWith(capability, "AUTH=", true))
					{
						// Keeps only the mechanism name that follows the five-character AUTH=
						// prefix.
						capability = SBStrUtils.__Global.StringSubstring(capability, ValueUtilities.Zero() + 5);
						if (ValueUtilities.IsNullOrEmptyString(SupportedAuthsText))
						{
							SupportedAuthsText = capability;
						}
						else
						{
							SupportedAuthsText = SupportedAuthsText + "," + capability;
						}

					}

				}
			}
			
			// Bit 1 marks LOGIN as disabled and bit 2 marks IDLE support, so a server with both
			// gives Features 3.
			if (Client.LoginDisabled)
			{
				FeatureFlags |= (long)1;
			}

			if (Client.IdleSupported)
			{
				FeatureFlags |= (long)2;
			}

		}

		public ImapServerData()
		{
			this.Reset();
		}

		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}

		public override void CopyFrom(CloneableItem source)
		{
			// A null source resets the object instead of throwing. A source of any other type is
			// rejected before any field is touched.
			if (source == null)
			{
				this.Reset();
				return ;
			}
			

			if (!(source is ImapServerData))
			{
				ValueUtilities.ThrowInvalidObjectType();
			}

			base.CopyFrom(source);
			CapabilitiesText = (source as ImapServerData).CapabilitiesText;
			FeatureFlags = (source as ImapServerData).FeatureFlags;
			SupportedAuthsText = (source as ImapServerData).SupportedAuthsText;
		}

		public override CloneableItem NewInstance()
		{
			CloneableItem instance = new ImapServerData();
			return instance;
		}

		public String GetCapabilities()
		{
			String text = CapabilitiesText;
			return text;
		}

		public Int64 GetFeatures()
		{
			Int64 flags = FeatureFlags;
			return flags;
		}

		public String GetSupportedAuths()
		{
			String text = SupportedAuthsText;
			return text;
		}

		public String Capabilities
		{
			get
			{
				return this.GetCapabilities();
			}

		}

		public Int64 Features
		{
			get
			{
				return this.GetFeatures();
			}

		}

		public String SupportedAuths
		{
			get
			{
				return this.GetSupportedAuths();
			}

		}

	}
}
