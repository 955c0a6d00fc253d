/*
 * Holds the counters and flags of one IMAP mailbox: message totals, recent and unseen counts, next
 * UID, UID validity, read-only state and two flag sets. AssignFromMailBoxState loads a full
 * snapshot from a TElIMAPMailBoxState. UpdateFromMailBoxState and the single-value Update methods
 * refresh the counters and leave the flags alone. FFullName is set apart from all of these,
 * through the name-taking constructor or SetFullNameValue, and survives both Reset and the state
 * loads. Assign copies every field, the name included, from another instance.
 */
namespace SecureBlackbox.SMTPClient
{
	using System;

	using SBIMAPClient;

	public class TIMAPMailboxStatus : TSBMailSerializable
	{
		protected internal int FFlags;
		protected internal string FFullName;
		protected internal int FNextUID;
		protected internal int FPermanentFlags;
		protected internal bool FReadOnly;
		protected internal int FRecentMessages;
		protected internal int FTotalMessages;
		protected internal int FUIDValidity;
		protected internal int FUnseenMessages;
		/// <summary>
		/// Zeroes the counters and flags but leaves FFullName as it is. A reset status therefore
		/// still names its mailbox.
		/// </summary>
		protected internal void Reset()
		{
			this.FFlags = 0;
			this.FNextUID = 0;
			this.FPermanentFlags = 0;
			this.FReadOnly = false;
			this.FRecentMessages = 0;
			this.FTotalMessages = 0;
			this.FUIDValidity = 0;
			this.FUnseenMessages = 0;
		}
		/// <summary>
		/// A null state resets the counters. Otherwise the flag sets are converted by
		/// MailUtils.FlagsToMailBoxFlags, and FReadOnly is the inverse of state.ReadWrite.
		/// FUnseenMessages is not written here; only UpdateFromMailBoxState and
		/// UpdateUnseenMessages set it.
		/// </summary>
		protected internal void AssignFromMailBoxState(TElIMAPMailBoxState state)
		{
			TIMAPMailboxStatus self = this;
			if (state == null)
			{
				self.Reset();
				return;
			}
			this.FFlags = MailUtils.FlagsToMailBoxFlags(state.Flags);
			this.FNextUID = state.NextUID;
			this.FPermanentFlags = MailUtils.FlagsToMailBoxFlags(state.PermanentFlags);
			this.FReadOnly = !state.ReadWrite;
			this.FRecentMessages = state.RecentMessages;
			this.FTotalMessages = state.TotalMessages;
			this.FUIDValidity = state.UIDValidity;
		}
		/// <summary>
		/// Partial refresh: a null state changes nothing, and only the five counters are copied.
		/// Flags, PermanentFlags, ReadOnly and FullName keep their earlier values.
		/// </summary>
		protected internal void UpdateFromMailBoxState(TElIMAPMailBoxState state)
		{
			if (state == null)
				return;
			this.FNextUID = state.NextUID;
			this.FRecentMessages = state.RecentMessages;
			this.FTotalMessages = state.TotalMessages;
			this.FUIDValidity = state.UIDValidity;
			this.FUnseenMessages = state.UnseenMessages;
		}
		/// <summary>
		/// Single-field writers. The public Set...Value methods below route through them.
		/// </summary>
		protected internal void UpdateNextUID(int value) => this.FNextUID = value;
		protected internal void UpdateRecentMessages(int value) => this.FRecentMessages = value;
		protected internal void UpdateTotalMessages(int value) => this.FTotalMessages = value;
		protected internal void UpdateUIDValidity(int value) => this.FUIDValidity = value;
		protected internal void UpdateUnseenMessages(int value) => this.FUnseenMessages = value;
		public TIMAPMailboxStatus()
		{
			TIMAPMailboxStatus self = this;
			this.FFullName = CoreUtils.EmptyStr();
			self.Reset();
		}
		/// <summary>
		/// Chains to the parameterless constructor first, so Reset runs and FFullName starts empty
		/// before the given name replaces it.
		/// </summary>
		public TIMAPMailboxStatus(string fname) : this() => this.FFullName = fname;
		public override void Dispose() => base.Dispose();
		/// <summary>
		/// Null resets this status, keeping FFullName. A non-status source goes to
		/// RaiseInvalidCast. Otherwise every field is copied, FFullName included, after the base
		/// class copies its own part.
		/// </summary>
		public override void Assign(TSBMailSerializable source)
		{
			TIMAPMailboxStatus self = this;
			if (source == null) { self.Reset(); return; }
			if (!(source is TIMAPMailboxStatus))
				CoreUtils.RaiseInvalidCast();
			base.Assign(source);
			this.FFlags = (source as TIMAPMailboxStatus).FFlags;
			this.FFullName = (source as TIMAPMailboxStatus).FFullName;
			this.FNextUID = (source as TIMAPMailboxStatus).FNextUID;
			this.FPermanentFlags = (source as TIMAPMailboxStatus).FPermanentFlags;
			this.FReadOnly = (source as TIMAPMailboxStatus).FReadOnly;
			this.FRecentMessages = (source as TIMAPMailboxStatus).FRecentMessages;
			this.FTotalMessages = (source as TIMAPMailboxStatus).FTotalMessages;
			this.FUIDValidity = (source as TIMAPMailboxStatus).FUIDValidity;
			this.FUnseenMessages = (source as TIMAPMailboxStatus).FUnseenMessages;
		}
		public override TSBMailSerializable CreateInstance() => new TIMAPMailboxStatus();
		public int Flags() => this.FFlags;
		public string FullName() => this.FFullName;
		public int NextUID() => this.FNextUID;
		public int PermanentFlags() => this.FPermanentFlags;
		public bool ReadOnly() => this.FReadOnly;
		public int RecentMessages() => this.FRecentMessages;
		public int TotalMessages() => this.FTotalMessages;
		public int UIDValidity() => this.FUIDValidity;
		public int UnseenMessages() => this.FUnseenMessages;
		[System.Runtime.CompilerServices.SpecialName]
		public string GetFullNameValue()
		{
			TIMAPMailboxStatus self = this;
			return self.FullName();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void SetFullNameValue(string value) => this.FFullName = value;
		/// <summary>
		/// Setter wrappers delegate to the Update methods, so both paths write the same fields.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void SetNextUIDValue(int value)
		{
			TIMAPMailboxStatus self = this;
			self.UpdateNextUID(value);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int GetRecentMessagesValue()
		{
			TIMAPMailboxStatus self = this;
			return self.RecentMessages();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void SetRecentMessagesValue(int value)
		{
			TIMAPMailboxStatus self = this;
			self.UpdateRecentMessages(value);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int GetTotalMessagesValue()
		{
			TIMAPMailboxStatus self = this;
			return self.TotalMessages();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void SetTotalMessagesValue(int value)
		{
			TIMAPMailboxStatus self = this;
			self.UpdateTotalMessages(value);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void SetUIDValidityValue(int value)
		{
			TIMAPMailboxStatus self = this;
			self.UpdateUIDValidity(value);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int GetUnseenMessagesValue()
		{
			TIMAPMailboxStatus self = this;
			return self.UnseenMessages();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void SetUnseenMessagesValue(int value)
		{
			TIMAPMailboxStatus self = this;
			self.UpdateUnseenMessages(value);
		}
	}
}
