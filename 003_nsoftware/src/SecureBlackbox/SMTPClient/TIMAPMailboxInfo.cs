/*
 * Holds the description of one IMAP mailbox: its name, hierarchy delimiter and six attribute
 * flags. Values are filled either by decoding a TElIMAPMailBoxInfo attribute bit set in
 * AssignFromMailBoxInfo or by copying another instance in Assign. Both paths call Reset first, or
 * on null input, so no flag from an earlier mailbox survives. The getter methods and the
 * SpecialName Get...Value wrappers only read the fields. Nothing here talks to a server.
 */
namespace SecureBlackbox.SMTPClient
{
	using SBIMAPClient;

	public class TIMAPMailboxInfo : TSBMailSerializable
	{
		protected internal string FDelimiter;
		protected internal bool FHasChildren;
		protected internal bool FHasNoChildren;
		protected internal bool FMarked;
		protected internal string FName;
		protected internal bool FNoInferiors;
		protected internal bool FNoSelect;
		protected internal bool FUnmarked;
		/// <summary>
		/// Puts the object back to its empty state: both strings empty and every flag false. The
		/// constructor and AssignFromMailBoxInfo rely on it.
		/// </summary>
		protected internal void Reset()
		{
			this.FDelimiter = CoreUtils.EmptyStr();
			this.FHasChildren = false;
			this.FHasNoChildren = false;
			this.FMarked = false;
			this.FName = CoreUtils.EmptyStr();
			this.FNoInferiors = false;
			this.FNoSelect = false;
			this.FUnmarked = false;
		}
		/// <summary>
		/// Resets before reading, so a null info leaves an empty object rather than stale data.
		/// </summary>
		protected internal void AssignFromMailBoxInfo(TElIMAPMailBoxInfo info)
		{
			TIMAPMailboxInfo self = this;
			self.Reset();
			if (info == null)
				return;
			this.FDelimiter = info.Delimiter;
			this.FName = info.Name;
			// Each flag tests one bit of info.Attributes: 1 NoSelect, 2 NoInferiors, 4 Marked, 8
			// Unmarked, 16 HasChildren, 32 HasNoChildren. Attributes 20 (16 + 4), for example,
			// sets only HasChildren and Marked.
			this.FHasChildren = (info.Attributes & 16) != 0;
			this.FHasNoChildren = (info.Attributes & 32) != 0;
			this.FMarked = (info.Attributes & 4) != 0;
			this.FNoInferiors = (info.Attributes & 2) != 0;
			this.FNoSelect = (info.Attributes & 1) != 0;
			this.FUnmarked = (info.Attributes & 8) != 0;
		}
		public TIMAPMailboxInfo()
		{
			TIMAPMailboxInfo self = this;
			self.Reset();
		}
		public override void Dispose() => base.Dispose();
		/// <summary>
		/// A null source resets this object. A source of another type goes to RaiseInvalidCast.
		/// Otherwise the base class copies its own state first, then each field of the source is
		/// copied over.
		/// </summary>
		public override void Assign(TSBMailSerializable source)
		{
			TIMAPMailboxInfo self = this;
			if (source == null) { self.Reset(); return; }
			if (!(source is TIMAPMailboxInfo))
				CoreUtils.RaiseInvalidCast();
			base.Assign(source);
			this.FDelimiter = (source as TIMAPMailboxInfo).FDelimiter;
			this.FHasChildren = (source as TIMAPMailboxInfo).FHasChildren;
			this.FHasNoChildren = (source as TIMAPMailboxInfo).FHasNoChildren;
			this.FMarked = (source as TIMAPMailboxInfo).FMarked;
			this.FName = (source as TIMAPMailboxInfo).FName;
			this.FNoInferiors = (source as TIMAPMailboxInfo).FNoInferiors;
			this.FNoSelect = (source as TIMAPMailboxInfo).FNoSelect;
			this.FUnmarked = (source as TIMAPMailboxInfo).FUnmarked;
		}
		public override TSBMailSerializable CreateInstance() => new TIMAPMailboxInfo();
		public string Delimiter() => this.FDelimiter;
		public bool HasChildren() => this.FHasChildren;
		public bool HasNoChildren() => this.FHasNoChildren;
		public bool Marked() => this.FMarked;
		public string Name() => this.FName;
		public bool NoInferiors() => this.FNoInferiors;
		public bool NoSelect() => this.FNoSelect;
		public bool Unmarked() => this.FUnmarked;
		/// <summary>
		/// Read-only wrappers over Delimiter and Name. The class has no matching setters, so only
		/// the Assign methods change these values.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string GetDelimiterValue()
		{
			TIMAPMailboxInfo self = this;
			return self.Delimiter();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public string GetNameValue()
		{
			TIMAPMailboxInfo self = this;
			return self.Name();
		}
	}
}
