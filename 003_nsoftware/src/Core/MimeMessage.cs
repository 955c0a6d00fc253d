/*
 * Holds one mail message in memory: scalar header fields, address lists, custom headers and
 * attachment parts, each with a Get/Set pair and a property. Address lists can be assigned as
 * objects, which are copied into the message's own lists, or as text, which ParseAddressList
 * parses through the MIME address parser. The ...Text getters rebuild the text through
 * FormatAddressList. The constructor must create every owned collection before Reset runs, because
 * Reset clears them rather than recreating them; DisposeManaged resets the message and then
 * disposes each collection.
 */
using System;
using SBStringList;
using Collections;

namespace Core
{
	public class MimeMessage : CloneableItem
	{
		/// <summary>
		/// Default priority that Reset restores; SetPriority accepts values from 0 to 4.
		/// </summary>
		private const int NormalPriority = 2;
		/// <summary>
		/// The results of TElMailAddressList.Parse that ParseAddressList accepts are a successful
		/// parse and an empty one; any other result is treated as an error.
		/// </summary>
		private const int AddressListParsedOk = 0;
		private const int AddressListParsedEmpty = 1;

		/// <summary>
		/// Attachment parts. AddPart, AddFile and AddImage hand each finished item to this list and
		/// do not dispose it afterwards.
		/// </summary>
		protected internal MailAttachmentRecordList PartList;
		protected internal MailAddressRecordList ToList;
		protected internal MailAddressRecordList CcList;
		protected internal String MessageIdText;
		/// <summary>
		/// Keeps ZeroDate until SetDate runs; DateIsSet tells a parsed date apart from that
		/// default.
		/// </summary>
		protected internal DateTime DateValue;
		protected internal Boolean DateIsSet;
		protected internal Boolean IsFlaggedValue;
		protected internal MailAddressRecordList BccList;
		protected internal String SubjectText;
		protected internal String SenderText;
		/// <summary>
		/// SetSender sets this flag even for an empty value, so it records that a sender was
		/// assigned, not that the sender is non-empty.
		/// </summary>
		protected internal Boolean SenderIsSet;
		protected internal String TextBodyText;
		protected internal String HtmlBodyText;
		protected internal String ContentIdText;
		protected internal StringNameValuePairCollection HeaderList;
		protected internal String CommentsText;
		protected internal Int32 PriorityLevel;
		protected internal Boolean ReadReceiptRequested;
		protected internal String InReplyToText;
		protected internal MailAddressRecordList ReplyToList;
		protected internal String ReferencesText;
		/// <summary>
		/// The single From record is reinitialised or copied into in place rather than replaced, so
		/// the object returned by From stays the same across Reset, SetFrom and SetFromText.
		/// </summary>
		protected internal MailAddressRecord FromAddress;
		protected internal MailAddressRecordList OtherRecipientList;
		protected internal String CharsetName;
		/// <summary>
		/// Wraps raw bytes in a new part and returns its index in PartList. If assigning the
		/// content throws, the half-built item is disposed before the exception propagates, and
		/// nothing is appended. The list is touched only after the item is complete.
		/// </summary>
		protected internal Int32 AddPart(Byte[] content)
		{
			ProtectedItem item = new ProtectedItem();

			try
			{
				item.Content = content;
			}
			catch (Exception)
			{
				Object holder = item;
				ValueUtilities.DisposeAndNull(ref holder);
				item = (ProtectedItem)(holder);
				throw;
			}
			
			Int32 index = PartList.AppendReference(item);
			return index;
		}

		/// <summary>
		/// Reads the whole file into memory first. The stream is disposed in the finally block even
		/// when reading fails, so the file is closed before the part is built. The file name is
		/// stored with the content as the part's source. A failure to open or read the file throws
		/// before any part is created.
		/// </summary>
		protected internal Int32 AddFile(String fileName)
		{
			ProtectedItem item;
			Byte[] content;
			System.IO.Stream stream = StreamUtils.OpenReadStream(fileName);

			try
			{
				content = SBStreams.__Global.StreamReadAll(stream);
			}
			finally
			{
				Object holder = stream;
				ValueUtilities.DisposeAndNull(ref holder);
				stream = (System.IO.Stream)(holder);
			}
			
			item = new ProtectedItem();

			try
			{
				item.SetSourceAndContent(fileName, content);
			}
			catch (Exception)
			{
				Object holder = item;
				ValueUtilities.DisposeAndNull(ref holder);
				item = (ProtectedItem)(holder);
				throw;
			}
			
			Int32 index = PartList.AppendReference(item);
			return index;
		}

		/// <summary>
		/// Adds a part built with the true constructor flag. Its Size mirrors the byte count and
		/// its Path is always "image"; a 2048-byte array gives Size 2048, and null content gives 0.
		/// Failure cleanup matches AddPart.
		/// </summary>
		protected internal Int32 AddImage(String comment, Byte[] content)
		{
			ProtectedItem item = new ProtectedItem(true);

			try
			{
				item.Comment = comment;
				item.Content = content;
				item.Size = (content == null) ? (0) : (content.Length);
				item.Path = "image";
			}
			catch (Exception)
			{
				Object holder = item;
				ValueUtilities.DisposeAndNull(ref holder);
				item = (ProtectedItem)(holder);
				throw;
			}
			
			Int32 index = PartList.AppendReference(item);
			return index;
		}

		/// <summary>
		/// Returns every field to its default in place: strings empty, flags false, priority 2,
		/// date zero and every collection cleared. The collections are cleared rather than
		/// recreated, so the constructor must create them first, and outside references to them
		/// keep pointing at the live lists.
		/// </summary>
		protected internal void Reset()
		{
			MessageIdText = ValueUtilities.Empty();
			DateValue = ValueUtilities.ZeroDate();
			DateIsSet = false;
			IsFlaggedValue = false;
			SubjectText = ValueUtilities.Empty();
			SenderText = ValueUtilities.Empty();
			SenderIsSet = false;
			TextBodyText = ValueUtilities.Empty();
			HtmlBodyText = ValueUtilities.Empty();
			ContentIdText = ValueUtilities.Empty();
			CommentsText = ValueUtilities.Empty();
			PriorityLevel = NormalPriority;
			ReadReceiptRequested = false;
			InReplyToText = ValueUtilities.Empty();
			ReferencesText = ValueUtilities.Empty();
			CharsetName = ValueUtilities.Empty();
			PartList.Clear();
			ToList.Clear();
			CcList.Clear();
			BccList.Clear();
			HeaderList.Clear();
			ReplyToList.Clear();
			FromAddress.Initialize();
			OtherRecipientList.Clear();
		}

		/// <summary>
		/// Renders one record as header text. A null record gives an empty string.
		/// </summary>
		protected internal String FormatAddress(MailAddressRecord address)
		{
			if ((address == null) || (address.IsComplete()))
			{
				String text = ValueUtilities.Empty();
				return text;
			}
			else
			{
				// A null or empty display name falls back to the bare address, so no empty quotes
				// are produced; a name N with address A gives "N" <A>.
				if (ValueUtilities.IsNullOrEmptyString(address.DisplayName))
				{
					String text = address.Address;
					return text;
				}
				else
				{
					String text = "\"" + address.DisplayName + "\" <" + address.Address + ">";
					return text;
				}

			}

		}

		/// <summary>
		/// Builds header text from records by grouping them on GroupName, so all members of a group
		/// are written together after the group's quoted name and a colon, ending with a semicolon.
		/// For example, A with no group and B and C in group Team give: A, "Team": B, C; where A, B
		/// and C stand for their FormatAddress texts. A null list gives an empty string.
		/// </summary>
		protected internal String FormatAddressList(MailAddressRecordList addresses)
		{
			String result = ValueUtilities.Empty();
			if (addresses == null)
			{
				return result;
			}
			

			TElStringList groups = new TElStringList();

			try
			{
				// Group names that differ only in case share one entry.
				groups.CaseSensitive = false;
				// Entry for records with an empty group name, created first so that ungrouped
				// addresses always lead the output.
				groups.AddObject("", new SBLists.ArrayList());
				Int32 index, position;
				MailAddressRecord record;
				SBLists.ArrayList members;
				String text;

				{
					int last = addresses.Count - 1;
					for (index = 0; index <= last; index++)
					{
						record = addresses.GetRecordAt(index);
						position = groups.IndexOf(record.GroupName);
						if (position >= 0)
						{
							members = (groups.get_Objects(position) as SBLists.ArrayList);
						}
						else
						{
							members = new SBLists.ArrayList();
							groups.AddObject(record.GroupName, members);
						}

						members.Add(record);
					}
				}

				Boolean hasGroup;

				{
					int last = groups.Count - 1;
					for (index = 0; index <= last; index++)
					{
						// The separator is added only once result has text, so an empty ungrouped
						// entry at the front produces no leading comma.
						if (!ValueUtilities.IsNullOrEmptyString(result))
						{
							result += ", ";
						}

						text = groups[index];
						hasGroup = !ValueUtilities.IsNullOrEmptyString(text);
						if (hasGroup)
						{
							result += "\"" + text + "\": ";
						}

						members = (groups.get_Objects(index) as SBLists.ArrayList);
						text = ValueUtilities.Empty();

						{
							int lastMember = members.Count - 1;
							for (position = 0; position <= lastMember; position++)
							{
								if (!ValueUtilities.IsNullOrEmptyString(text))
								{
									text += ", ";
								}

								text += this.FormatAddress((MailAddressRecord)(members[(Int32)(position)]));
							}
						}

						// Each member list is detached from the string list before it is disposed,
						// so the string list no longer refers to a disposed object when the
						// finally block disposes it.
						groups.set_Objects(index, null);
						Object holder = members;
						ValueUtilities.DisposeAndNull(ref holder);
						members = (SBLists.ArrayList)(holder);
						result += text;
						// Only a named group is closed with a semicolon.
						if (hasGroup)
						{
							result += ";";
						}

					}
				}
			}
			finally
			{
				Object holder = groups;
				ValueUtilities.DisposeAndNull(ref holder);
				groups = (TElStringList)(holder);
			}
			
			return result;
		}

		/// <summary>
		/// Parses a single address into target's DisplayName and Address. A parse failure throws
		/// code 1048577 before target is changed; the parser is disposed either way.
		/// </summary>
		protected internal void ParseAddress(String text, MailAddressRecord target)
		{
			MailAddressParser parser = new MailAddressParser();

			try
			{
				if (!parser.TryParseAddress(text))
				{
					ValueUtilities.ThrowWithCode(1048577, "Invalid mail address");
				}

				target.DisplayName = parser.Alias;
				target.Address = parser.Address;
			}
			finally
			{
				Object holder = parser;
				ValueUtilities.DisposeAndNull(ref holder);
				parser = (MailAddressParser)(holder);
			}
			
		}

		/// <summary>
		/// Replaces target's contents with the parsed addresses: first each ungrouped address, then
		/// every member of every group with GroupName set. FormatAddressList reads records back
		/// grouped in the same way. An invalid string throws code 1048577 before target is cleared,
		/// so target keeps its old records.
		/// </summary>
		protected internal void ParseAddressList(String text, MailAddressRecordList target)
		{
			SBMIME.TElMailAddressList parsedList = new SBMIME.TElMailAddressList();

			try
			{
				Int32 parseResult = parsedList.Parse(text);
				if ((parseResult != AddressListParsedOk) && (parseResult != AddressListParsedEmpty))
				{
					ValueUtilities.ThrowWithCode(1048577, "Invalid mail address");
				}

				target.Clear();
				Int32 index, memberIndex;
				SBMIME.TElMailAddress address;
				MailAddressRecord record;
				SBMIME.TElMailAddressGroup group;

				{
					int last = parsedList.Count - 1;
					for (index = 0; index <= last; index++)
					{
						address = parsedList.GetAddress(index);
						record = new MailAddressRecord(address.Address);
						record.DisplayName = address.Alias;
						target.AppendReference(record);
					}
				}

				{
					int last = parsedList.GroupsCount - 1;
					for (index = 0; index <= last; index++)
					{
						group = parsedList.GetGroup(index);

						{
							int lastMember = group.AddressesCount - 1;
							for (memberIndex = 0; memberIndex <= lastMember; memberIndex++)
							{
								address = group[memberIndex];
								record = new MailAddressRecord(address.Address);
								record.DisplayName = address.Alias;
								record.GroupName = group.Name;
								target.AppendReference(record);
							}
						}
					}
				}
			}
			finally
			{
				Object holder = parsedList;
				ValueUtilities.DisposeAndNull(ref holder);
				parsedList = (SBMIME.TElMailAddressList)(holder);
			}
			
		}

		/// <summary>
		/// Returns a fresh message that its constructor has already reset to defaults.
		/// </summary>
		public override CloneableItem NewInstance()
		{
			CloneableItem instance = new MimeMessage();
			return instance;
		}

		/// <summary>
		/// Every owned collection is created here before Reset, which only clears them.
		/// </summary>
		public MimeMessage()
		{
			PartList = new MailAttachmentRecordList();
			ToList = new MailAddressRecordList();
			CcList = new MailAddressRecordList();
			BccList = new MailAddressRecordList();
			HeaderList = new StringNameValuePairCollection();
			ReplyToList = new MailAddressRecordList();
			FromAddress = new MailAddressRecord();
			OtherRecipientList = new MailAddressRecordList();
			this.Reset();
		}

		/// <summary>
		/// Clears the content first, then disposes each owned collection and sets its field to
		/// null, and finally lets the base class clean up. Members that use those collections
		/// cannot be used afterwards, because the fields are null.
		/// </summary>
		public override void DisposeManaged()
		{
			this.Reset();
			Object holder = OtherRecipientList;
			ValueUtilities.DisposeAndNull(ref holder);
			OtherRecipientList = (MailAddressRecordList)(holder);
			holder = FromAddress;
			ValueUtilities.DisposeAndNull(ref holder);
			FromAddress = (MailAddressRecord)(holder);
			holder = ReplyToList;
			ValueUtilities.DisposeAndNull(ref holder);
			ReplyToList = (MailAddressRecordList)(holder);
			holder = HeaderList;
			ValueUtilities.DisposeAndNull(ref holder);
			HeaderList = (StringNameValuePairCollection)(holder);
			holder = BccList;
			ValueUtilities.DisposeAndNull(ref holder);
			BccList = (MailAddressRecordList)(holder);
			holder = CcList;
			ValueUtilities.DisposeAndNull(ref holder);
			CcList = (MailAddressRecordList)(holder);
			holder = ToList;
			ValueUtilities.DisposeAndNull(ref holder);
			ToList = (MailAddressRecordList)(holder);
			holder = PartList;
			ValueUtilities.DisposeAndNull(ref holder);
			PartList = (MailAttachmentRecordList)(holder);
			base.DisposeManaged();
		}

		/// <summary>
		/// A null source resets this message, and a source of any other type throws through
		/// ThrowInvalidObjectType. Scalars are assigned, the date goes through DateTimeClone, and
		/// each collection goes through its setter. The setter fills this message's own list from
		/// the source's list instead of sharing it.
		/// </summary>
		public override void CopyFrom(CloneableItem source)
		{
			if (source == null)
			{
				this.Reset();
				return;
			}
			

			if (!(source is MimeMessage))
			{
				ValueUtilities.ThrowInvalidObjectType();
			}

			base.CopyFrom(source);
			MessageIdText = (source as MimeMessage).MessageIdText;
			DateValue = SBDateUtils.__Global.DateTimeClone((source as MimeMessage).DateValue);
			DateIsSet = (source as MimeMessage).DateIsSet;
			IsFlaggedValue = (source as MimeMessage).IsFlaggedValue;
			SubjectText = (source as MimeMessage).SubjectText;
			SenderText = (source as MimeMessage).SenderText;
			SenderIsSet = (source as MimeMessage).SenderIsSet;
			TextBodyText = (source as MimeMessage).TextBodyText;
			HtmlBodyText = (source as MimeMessage).HtmlBodyText;
			ContentIdText = (source as MimeMessage).ContentIdText;
			CommentsText = (source as MimeMessage).CommentsText;
			PriorityLevel = (source as MimeMessage).PriorityLevel;
			ReadReceiptRequested = (source as MimeMessage).ReadReceiptRequested;
			InReplyToText = (source as MimeMessage).InReplyToText;
			ReferencesText = (source as MimeMessage).ReferencesText;
			CharsetName = (source as MimeMessage).CharsetName;
			SetParts((source as MimeMessage).PartList);
			SetTo((source as MimeMessage).ToList);
			SetCc((source as MimeMessage).CcList);
			SetBcc((source as MimeMessage).BccList);
			SetHeaders((source as MimeMessage).HeaderList);
			SetReplyTo((source as MimeMessage).ReplyToList);
			SetFrom((source as MimeMessage).FromAddress);
			SetOtherRecipients((source as MimeMessage).OtherRecipientList);
		}

		public Int32 GetPartCount()
		{
			Int32 count = PartList.Count;
			return count;
		}

		/// <summary>
		/// Each call rebuilds the header string from the current list through FormatAddressList.
		/// </summary>
		public String GetToText()
		{
			String text = FormatAddressList(ToList);
			return text;
		}

		public String GetCcText()
		{
			String text = FormatAddressList(CcList);
			return text;
		}

		public String GetMessageId()
		{
			String text = MessageIdText;
			return text;
		}

		/// <summary>
		/// Formats DateValue whether or not DateIsSet is true, so an unset date still yields the
		/// formatted ZeroDate.
		/// </summary>
		public String GetDate()
		{
			String text = ValueUtilities.FormatDateTime(DateValue);
			return text;
		}

		public Boolean GetIsFlagged()
		{
			Boolean flagged = IsFlaggedValue;
			return flagged;
		}

		public String GetBccText()
		{
			String text = FormatAddressList(BccList);
			return text;
		}

		public String GetSubject()
		{
			String text = SubjectText;
			return text;
		}

		public String GetSender()
		{
			String text = SenderText;
			return text;
		}

		public String GetTextBody()
		{
			String text = TextBodyText;
			return text;
		}

		public String GetHtmlBody()
		{
			String text = HtmlBodyText;
			return text;
		}

		public String GetContentId()
		{
			String text = ContentIdText;
			return text;
		}

		public String GetComments()
		{
			String text = CommentsText;
			return text;
		}

		public Int32 GetPriority()
		{
			Int32 priority = PriorityLevel;
			return priority;
		}

		public Boolean GetRequestReadReceipt()
		{
			Boolean requested = ReadReceiptRequested;
			return requested;
		}

		public String GetInReplyTo()
		{
			String text = InReplyToText;
			return text;
		}

		public String GetReplyToText()
		{
			String text = FormatAddressList(ReplyToList);
			return text;
		}

		public String GetReferences()
		{
			String text = ReferencesText;
			return text;
		}

		public String GetFromText()
		{
			String text = FormatAddress(FromAddress);
			return text;
		}

		public String GetOtherRecipientsText()
		{
			String text = FormatAddressList(OtherRecipientList);
			return text;
		}

		public String GetCharset()
		{
			String text = CharsetName;
			return text;
		}

		public Boolean AllPartsMarked()
		{
			Boolean result;
			if (PartList.Count == 0)
			{
				result = false;
				return result;
			}
			else
			{
				result = true;
				Int32 index;
				int last = PartList.Count - 1;
				for (index = 0; index <= last; index++)
				{
					if (!PartList.GetRecordAt(index).GetIsFlagged())
					{
						return result;
					}

				}
			}

			result = false;
			return result;
		}

		/// <summary>
		/// Returns true at the first flagged part, and false for an empty list or when no part is
		/// flagged.
		/// </summary>
		public Boolean AnyPartMarked()
		{
			Boolean result;
			if (PartList.Count == 0)
			{
				result = false;
				return result;
			}
			else
			{
				result = true;
				Int32 index;
				int last = PartList.Count - 1;
				for (index = 0; index <= last; index++)
				{
					if (PartList.GetRecordAt(index).GetIsFlagged())
					{
						return result;
					}

				}
			}

			result = false;
			return result;
		}

		/// <summary>
		/// Copies value's parts into PartList rather than storing value, and null clears the list.
		/// Passing PartList itself returns early, so m.Parts = m.Parts does not copy a list onto
		/// itself. The other list setters follow the same pattern.
		/// </summary>
		public void SetParts(MailAttachmentRecordList value)
		{
			if ((Object)(value) == (Object)(PartList))
			{
				return ;
			}
			

			if (value == null)
			{
				PartList.Clear();
			}
			else
			{
				PartList.CopyFrom(value);
			}

		}

		/// <summary>
		/// Null or empty text clears the list. Other text is parsed and replaces the list, and
		/// invalid text throws while leaving the list unchanged. The other ...Text setters for
		/// address lists work the same way.
		/// </summary>
		public void SetToText(String value)
		{
			if (ValueUtilities.IsNullOrEmptyString(value))
			{
				ToList.Clear();
			}
			else
			{
				ParseAddressList(value, ToList);
			}

		}

		public void SetTo(MailAddressRecordList value)
		{
			if ((Object)(value) == (Object)(ToList))
			{
				return ;
			}
			

			if (value == null)
			{
				ToList.Clear();
			}
			else
			{
				ToList.CopyFrom(value);
			}

		}

		public void SetCcText(String value)
		{
			if (ValueUtilities.IsNullOrEmptyString(value))
			{
				CcList.Clear();
			}
			else
			{
				ParseAddressList(value, CcList);
			}

		}

		public void SetCc(MailAddressRecordList value)
		{
			if ((Object)(value) == (Object)(CcList))
			{
				return ;
			}
			
			if (value == null)
			{
				CcList.Clear();
			}
			else
			{
				CcList.CopyFrom(value);
			}

		}

		public void SetMessageId(String value)
		{
			MessageIdText = value;
		}

		/// <summary>
		/// DateIsSet is set only after parsing succeeds, so if ParseDateTime throws, both fields
		/// stay as they were.
		/// </summary>
		public void SetDate(String value)
		{
			DateValue = ValueUtilities.ParseDateTime(value);
			DateIsSet = true;
		}

		public void SetIsFlagged(Boolean value)
		{
			IsFlaggedValue = value;
		}

		public void SetBccText(String value)
		{
			if (ValueUtilities.IsNullOrEmptyString(value))
			{
				BccList.Clear();
			}
			else
			{
				ParseAddressList(value, BccList);
			}

		}

		public void SetBcc(MailAddressRecordList value)
		{
			if ((Object)(value) == (Object)(BccList))
			{
				return ;
			}
			
			if (value == null)
			{
				BccList.Clear();
			}
			else
			{
				BccList.CopyFrom(value);
			}

		}

		public void SetSubject(String value)
		{
			SubjectText = value;
		}

		public void SetSender(String value)
		{
			SenderText = value;
			SenderIsSet = true;
		}

		public void SetTextBody(String value)
		{
			TextBodyText = value;
		}

		public void SetHtmlBody(String value)
		{
			HtmlBodyText = value;
		}

		public void SetHeaders(StringNameValuePairCollection value)
		{
			if ((Object)(value) == (Object)(HeaderList))
			{
				return ;
			}
			
			if (value == null)
			{
				HeaderList.Clear();
			}
			else
			{
				HeaderList.CopyFrom(value);
			}

		}

		public void SetComments(String value)
		{
			CommentsText = value;
		}

		/// <summary>
		/// Only values 0 to 4 are accepted. For example, 5 or -1 throws code 1048580, and
		/// PriorityLevel keeps its previous value.
		/// </summary>
		public void SetPriority(Int32 value)
		{
			if ((value < 0) || (value > 4))
			{
				ValueUtilities.ThrowWithCode(1048580, "Unsupported mail message priority");
			}

			PriorityLevel = value;
		}

		public void SetRequestReadReceipt(Boolean value)
		{
			ReadReceiptRequested = value;
		}

		public void SetInReplyTo(String value)
		{
			InReplyToText = value;
		}

		public void SetReplyToText(String value)
		{
			if (ValueUtilities.IsNullOrEmptyString(value))
			{
				ReplyToList.Clear();
			}
			else
			{
				ParseAddressList(value, ReplyToList);
			}

		}

		public void SetReplyTo(MailAddressRecordList value)
		{
			if ((Object)(value) == (Object)(ReplyToList))
			{
				return ;
			}
			
			if (value == null)
			{
				ReplyToList.Clear();
			}
			else
			{
				ReplyToList.CopyFrom(value);
			}

		}

		public void SetReferences(String value)
		{
			ReferencesText = value;
		}

		/// <summary>
		/// Empty text reinitialises the existing From record. Other text goes through ParseAddress,
		/// which throws on invalid input and leaves From unchanged.
		/// </summary>
		public void SetFromText(String value)
		{
			if (ValueUtilities.IsNullOrEmptyString(value))
			{
				FromAddress.Initialize();
			}
			else
			{
				ParseAddress(value, FromAddress);
			}

		}

		/// <summary>
		/// Copies value into the existing FromAddress, so the From property keeps returning the
		/// same object.
		/// </summary>
		public void SetFrom(MailAddressRecord value)
		{
			if ((Object)(value) == (Object)(FromAddress))
			{
				return ;
			}
			
			if (value == null)
			{
				FromAddress.Initialize();
			}
			else
			{
				FromAddress.CopyFrom(value);
			}

		}

		public void SetOtherRecipientsText(String value)
		{
			if (ValueUtilities.IsNullOrEmptyString(value))
			{
				OtherRecipientList.Clear();
			}
			else
			{
				ParseAddressList(value, OtherRecipientList);
			}

		}

		public void SetOtherRecipients(MailAddressRecordList value)
		{
			if ((Object)(value) == (Object)(OtherRecipientList))
			{
				return ;
			}
			
			if (value == null)
			{
				OtherRecipientList.Clear();
			}
			else
			{
				OtherRecipientList.CopyFrom(value);
			}

		}

		public void SetCharset(String value)
		{
			CharsetName = value;
		}

		/// <summary>
		/// List properties return the live internal list, so callers can edit it directly;
		/// assigning a list copies it through the setter.
		/// </summary>
		public MailAttachmentRecordList Parts
		{
			get
			{
				return PartList;
			}

			set
			{
				this.SetParts(value);
			}

		}

		public MailAddressRecordList To
		{
			get
			{
				return ToList;
			}

			set
			{
				this.SetTo(value);
			}

		}

		public MailAddressRecordList Cc
		{
			get
			{
				return CcList;
			}

			set
			{
				this.SetCc(value);
			}

		}

		public String MessageId
		{
			get
			{
				return this.GetMessageId();
			}

			set
			{
				this.SetMessageId(value);
			}

		}

		public String Date
		{
			get
			{
				return this.GetDate();
			}

			set
			{
				this.SetDate(value);
			}

		}

		/// <summary>
		/// Writable on its own, so a caller can mark the date unset without changing DateValue.
		/// </summary>
		public Boolean DateSet
		{
			get
			{
				return DateIsSet;
			}

			set
			{
				DateIsSet = value;
			}

		}

		public Boolean IsFlagged
		{
			get
			{
				return this.GetIsFlagged();
			}

			set
			{
				this.SetIsFlagged(value);
			}

		}

		public MailAddressRecordList Bcc
		{
			get
			{
				return BccList;
			}

			set
			{
				this.SetBcc(value);
			}

		}

		public String Subject
		{
			get
			{
				return this.GetSubject();
			}

			set
			{
				this.SetSubject(value);
			}

		}

		public String Sender
		{
			get
			{
				return this.GetSender();
			}

			set
			{
				this.SetSender(value);
			}

		}

		public Boolean SenderSet
		{
			get
			{
				return SenderIsSet;
			}

			set
			{
				SenderIsSet = value;
			}

		}

		public String TextBody
		{
			get
			{
				return this.GetTextBody();
			}

			set
			{
				this.SetTextBody(value);
			}

		}

		public String HtmlBody
		{
			get
			{
				return this.GetHtmlBody();
			}

			set
			{
				this.SetHtmlBody(value);
			}

		}

		/// <summary>
		/// Read-only; within this class only Reset and CopyFrom write ContentIdText.
		/// </summary>
		public String ContentId
		{
			get
			{
				return this.GetContentId();
			}

		}

		public StringNameValuePairCollection Headers
		{
			get
			{
				return HeaderList;
			}

			set
			{
				this.SetHeaders(value);
			}

		}

		public String Comments
		{
			get
			{
				return this.GetComments();
			}

			set
			{
				this.SetComments(value);
			}

		}

		public Int32 Priority
		{
			get
			{
				return this.GetPriority();
			}

			set
			{
				this.SetPriority(value);
			}

		}

		public Boolean RequestReadReceipt
		{
			get
			{
				return this.GetRequestReadReceipt();
			}

			set
			{
				this.SetRequestReadReceipt(value);
			}

		}

		public String InReplyTo
		{
			get
			{
				return this.GetInReplyTo();
			}

			set
			{
				this.SetInReplyTo(value);
			}

		}

		public MailAddressRecordList ReplyTo
		{
			get
			{
				return ReplyToList;
			}

			set
			{
				this.SetReplyTo(value);
			}

		}

		public String References
		{
			get
			{
				return this.GetReferences();
			}

			set
			{
				this.SetReferences(value);
			}

		}

		public MailAddressRecord From
		{
			get
			{
				return FromAddress;
			}

			set
			{
				this.SetFrom(value);
			}

		}

		public MailAddressRecordList OtherRecipients
		{
			get
			{
				return OtherRecipientList;
			}

			set
			{
				this.SetOtherRecipients(value);
			}

		}

		public String Charset
		{
			get
			{
				return this.GetCharset();
			}

			set
			{
				this.SetCharset(value);
			}

		}

	}
}
