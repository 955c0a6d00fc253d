/*
 * Snapshot of one IMAP mailbox as returned by the library's TElIMAPMailBoxInfo. Load resets every
 * field, then copies the name and delimiter and turns the Attributes bit mask into separate flags
 * such as Marked, NoSelect and HasChildren. CopyFrom copies the flags between instances, and every
 * public member is a read-only view of one field. The constructor starts from the same reset state
 * that Load and a null CopyFrom use.
 */
namespace CadesSigning
{
	public class MailboxInfo : SettingsItem
	{
		protected internal string FDelimiter;
		protected internal bool FNoInferiors;
		protected internal bool FMarked;
		protected internal bool FNoSelect;
		protected internal string FName;
		protected internal bool FHasChildren;
		protected internal bool FHasNoChildren;
		protected internal bool FUnmarked;

		/// <summary>
		/// Returns every field to the empty state: empty strings and all flags false.
		/// </summary>
		protected internal void ResetFields()
		{
			FDelimiter = ErrorUtils.EmptyString();
			FNoInferiors = false;
			FMarked = false;
			FNoSelect = false;
			FName = ErrorUtils.EmptyString();
			FHasChildren = false;
			FHasNoChildren = false;
			FUnmarked = false;
		}

		/// <summary>
		/// Resetting first means a null Source leaves a blank item, not stale values from an
		/// earlier load.
		/// </summary>
		protected internal void Load(SBIMAPClient.TElIMAPMailBoxInfo Source)
		{
			MailboxInfo self = this;


			self.ResetFields();

			if (Source == null)
			{
				return;
			}

			FDelimiter = Source.Delimiter;
			FName = Source.Name;
			// Each flag tests one bit of Attributes: 1 HasNoChildren, 2 HasChildren, 4 NoSelect, 8
			// Unmarked, 16 NoInferiors and 32 Marked. For example, Attributes 20 (16 + 4) sets
			// NoInferiors and NoSelect and leaves the other four false, and 0 leaves all six
			// false.
			FNoInferiors = !((Source.Attributes & 16) == 0);
			FMarked = !((Source.Attributes & 32) == 0);
			FNoSelect = !((Source.Attributes & 4) == 0);
			FHasChildren = !((Source.Attributes & 2) == 0);
			FHasNoChildren = !((Source.Attributes & 1) == 0);
			FUnmarked = !((Source.Attributes & 8) == 0);
		}

		public MailboxInfo()
		{
			MailboxInfo self = this;


			self.ResetFields();
		}

		public override void Reset()
		{
			base.Reset();
		}

		public override void CopyFrom(SettingsItem source)
		{
			MailboxInfo self = this;


			// A null source clears this item instead of copying, and the base CopyFrom is not
			// called.
			if (source == null)
			{
				self.ResetFields();
				return;
			}


			if (!(source is MailboxInfo))
			{
				ErrorUtils.RaiseInvalidTypeError();
			}


			// The base copy runs before the eight fields are overwritten from the source.
			base.CopyFrom(source);
			FDelimiter = ((MailboxInfo)source).FDelimiter;
			FNoInferiors = ((MailboxInfo)source).FNoInferiors;
			FMarked = ((MailboxInfo)source).FMarked;
			FNoSelect = ((MailboxInfo)source).FNoSelect;
			FName = ((MailboxInfo)source).FName;
			FHasChildren = ((MailboxInfo)source).FHasChildren;
			FHasNoChildren = ((MailboxInfo)source).FHasNoChildren;
			FUnmarked = ((MailboxInfo)source).FUnmarked;
		}

		public override SettingsItem CreateEmpty()
		{
			SettingsItem item = new MailboxInfo();


			return item;
		}

		public string GetDelimiter()
		{
			string result = FDelimiter;


			return result;
		}

		public bool GetNoInferiors()
		{
			bool result = FNoInferiors;


			return result;
		}

		public bool GetMarked()
		{
			bool result = FMarked;


			return result;
		}

		public bool GetNoSelect()
		{
			bool result = FNoSelect;


			return result;
		}

		public string GetName()
		{
			string result = FName;


			return result;
		}

		public bool GetHasChildren()
		{
			bool result = FHasChildren;


			return result;
		}

		public bool GetHasNoChildren()
		{
			bool result = FHasNoChildren;


			return result;
		}

		public bool GetUnmarked()
		{
			bool result = FUnmarked;


			return result;
		}

		public string Delimiter
		{
			get
			{
				MailboxInfo self = this;


				return self.GetDelimiter();
			}
		}

		public bool NoInferiors
		{
			get
			{
				MailboxInfo self = this;


				return self.GetNoInferiors();
			}
		}

		public bool Marked
		{
			get
			{
				MailboxInfo self = this;


				return self.GetMarked();
			}
		}

		public bool NoSelect
		{
			get
			{
				MailboxInfo self = this;


				return self.GetNoSelect();
			}
		}

		public string Name
		{
			get
			{
				MailboxInfo self = this;


				return self.GetName();
			}
		}

		public bool HasChildren
		{
			get
			{
				MailboxInfo self = this;


				return self.GetHasChildren();
			}
		}

		public bool HasNoChildren
		{
			get
			{
				MailboxInfo self = this;


				return self.GetHasNoChildren();
			}
		}

		public bool Unmarked
		{
			get
			{
				MailboxInfo self = this;


				return self.GetUnmarked();
			}
		}
	}
}
