/*
 * Builds a summary of one IMAP message from the items of a FETCH response: flags, internal date,
 * size, UID, sender, recipient, subject, priority, arrival date and optionally more headers.
 * AssignFromFetchItemListNoNested walks the response items. For a header item it parses the raw
 * header with TElMessageHeader and sends each field to a dedicated field or, through
 * HeaderNeedsStorage and StoreNewHeader, into the FHeaders name/value list. HeaderPresent keeps
 * that list from taking a second value under the same name. FHeaders is created only when the
 * first extra header is stored and is freed by Reset. Assign copies every field and gives this
 * object its own copy of the list.
 */
namespace SecureBlackbox.SMTPClient
{
	using System;

	using SBIMAPClient;
	using SBMIME;

	public class TIMAPMessageInfo : TSBMailSerializable
	{
		protected internal DateTime FArrivalDateTime;
		protected internal int FFlags;
		protected internal TNameValueList FHeaders;
		protected internal string FHeaderSender;
		protected internal DateTime FInternalDateTime;
		protected internal long FMessageID;
		protected internal int FPriority;
		protected internal string FRecipient;
		protected internal long FSize;
		protected internal string FSubject;
		protected internal int FUID;
		/// <summary>
		/// Clears every field and frees FHeaders, leaving it null. Priority resets to 2, the same
		/// value ParsePriorityFromHeader uses for a missing or unrecognised X-Priority.
		/// </summary>
		protected internal void Reset()
		{
			FArrivalDateTime = CoreUtils.EmptyDateTime();
			this.FFlags = 0;
			this.FHeaderSender = CoreUtils.EmptyStr();
			FInternalDateTime = CoreUtils.EmptyDateTime();
			this.FMessageID = 0;
			this.FPriority = 2;
			this.FRecipient = CoreUtils.EmptyStr();
			this.FSize = 0;
			this.FSubject = CoreUtils.EmptyStr();
			this.FUID = 0;
			object obj = this.FHeaders;
			CoreUtils.FreeAndNil(ref obj);
			this.FHeaders = (TNameValueList)obj;
		}
		/// <summary>
		/// Case-insensitive search of the stored header names. With no list yet the answer is
		/// false.
		/// </summary>
		protected internal bool HeaderPresent(string AFldName)
		{
			bool result = false;
			if (FHeaders == null)
				return result;
			// This count-bounded do/while pattern, with last bumped by one and the loop ending at
			// i == last, visits indexes 0 to Count-1 and is skipped entirely when Count is 0. The
			// other loops in this file and in the SMTP client use the same shape.
			int last = FHeaders.Count - 1;
			int i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					if (SBStrUtils.__Global.StringEqualsIgnoreCase(AFldName, FHeaders.GetItem(i).GetName()))
					{
						result = true;
						return result;
					}
					i++;
				}
				while (!(i == last));
			}
			return result;
		}
		/// <summary>
		/// Entry point that stores no extra headers. The empty name array makes HeaderNeedsStorage
		/// return false for every field.
		/// </summary>
		protected internal void AssignFromFetchItemList(TElIMAPFetchResponseLine list)
		{
			TIMAPMessageInfo self = this;
			string[] headerNames = null;
			SBUtils.__Global.SetLength(ref headerNames, 0);
			self.AssignFromFetchItemListNoNested(list, headerNames);
		}
		/// <summary>
		/// A null list resets the object. Otherwise fields are only overwritten by the items
		/// present, so repeated calls merge several responses into one summary.
		/// </summary>
		protected internal void AssignFromFetchItemListNoNested(TElIMAPFetchResponseLine list, string[] headerNames)
		{
			TIMAPMessageInfo self = this;
			if (list == null) { self.Reset(); return; }
			// The message sequence number is taken only while it is still 0. A later merge
			// therefore never replaces an ID already set, for example one lowered by
			// DecrementMessageID.
			if (FMessageID == 0)
				this.FMessageID = list.ID;
			int last = list.Count - 1;
			int i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					TElIMAPFetchResponseItem item = list.Get(i);
					string n = item.Name;
					// Item names are compared case-insensitively, and unrecognised items are
					// skipped. The UID is narrowed to int, while the size stays a long.
					if (SBStrUtils.__Global.StringEqualsIgnoreCase(n, "FLAGS"))
						this.FFlags = MailUtils.FlagsToMailBoxFlags(item.Flags);
					else
						if (SBStrUtils.__Global.StringEqualsIgnoreCase(n, "INTERNALDATE"))
							FInternalDateTime = item.DateTime;
						else
							if (SBStrUtils.__Global.StringEqualsIgnoreCase(n, "RFC822.SIZE"))
								this.FSize = item.Number;
							else
								if (SBStrUtils.__Global.StringEqualsIgnoreCase(n, "UID"))
									this.FUID = (int)item.Number;
								else
									if (SBStrUtils.__Global.StringStartsWith(n, "BODY[HEADER]", true) || SBStrUtils.__Global.StringStartsWith(n, "BODY[HEADER.FIELDS", true))
									{
										// Both a full header fetch and a HEADER.FIELDS subset land
										// here. The parsed header is freed in the finally block
										// even if parsing throws.
										TElMessageHeader hdr = new TElMessageHeader();
										try
										{
											string charset = "utf-8";
											hdr.Parse(SBUtils.__Global.AnsiStringOfString(item.RawValue), ref charset, false);
											// First pass over address-type fields: From and To
											// fill HeaderSender and Recipient. Any other address
											// field is stored as text only when requested.
											int lastHdr = hdr.MailAddressListCount - 1;
											int j = 0;
											TElMailAddressList hdrMailAddress;
											string hdrName;
											if (j <= lastHdr)
											{
												lastHdr++;
												do
												{
													hdrMailAddress = hdr.GetMailAddressList(j);
													hdrName = hdrMailAddress.FieldName;
													if (SBStrUtils.__Global.StringEqualsIgnoreCase(hdrName, "From"))
														this.FHeaderSender = MailUtils.MailAddressListAsString(hdrMailAddress);
													else
														if (SBStrUtils.__Global.StringEqualsIgnoreCase(hdrName, "To"))
															FRecipient = MailUtils.MailAddressListAsString(hdrMailAddress);
														else
															if (self.HeaderNeedsStorage(hdrName, headerNames))
																self.StoreNewHeader(hdrName, MailUtils.MailAddressListAsString(hdrMailAddress));
													j++;
												}
												while (!(j == lastHdr));
											}
											// Second pass over plain fields: Date feeds the
											// arrival time, Subject and X-Priority have their own
											// fields, and the rest may be stored.
											lastHdr = hdr.FieldsCount - 1;
											j = 0;
											if (j <= lastHdr)
											{
												lastHdr++;
												do
												{
													TElMessageHeaderField hdrField = hdr.GetField(j);
													hdrName = hdrField.Name;
													if (SBStrUtils.__Global.StringEqualsIgnoreCase(hdrName, "Date"))
														self.ParseArrivalDateTimeFromHeader(hdrField.Value);
													else
														if (SBStrUtils.__Global.StringEqualsIgnoreCase(hdrName, "Subject"))
															this.FSubject = hdrField.Value;
														else
															if (SBStrUtils.__Global.StringEqualsIgnoreCase(hdrName, "X-Priority"))
																self.ParsePriorityFromHeader(hdrField.Value);
															else
																if (self.HeaderNeedsStorage(hdrName, headerNames))
																	self.StoreNewHeader(hdrName, MailUtils.HeaderFieldAsString(hdrField));
													j++;
												}
												while (!(j == lastHdr));
											}
										}
										finally
										{
											object obj = hdr;
											CoreUtils.FreeAndNil(ref obj);
											hdr = (TElMessageHeader)obj;
										}
									}
					i++;
				}
				while (!(i == last));
			}
		}
		/// <summary>
		/// Decides whether a header that has no dedicated field should go into FHeaders. An empty
		/// or null name list stores nothing. A single "*" stores every header. Any other list
		/// stores only the fields it names. In each case a name already stored is refused, so only
		/// the first occurrence is kept.
		/// </summary>
		protected internal bool HeaderNeedsStorage(string aFldName, string[] headerNames)
		{
			TIMAPMessageInfo self = this;
			bool result = false;
			int namesCount = (headerNames == null) ? 0 : headerNames.Length;
			if (namesCount == 0)
				return result;
			// The field name is compared uppercased with hyphens removed, so a field "Reply-To"
			// becomes "REPLYTO". An entry "REPLY-TO" in headerNames matches it after its own
			// hyphen is stripped.
			string aFldNameU = SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringReplace(aFldName, "-", ""));
			if ((namesCount == 1) && (headerNames[0] == "*"))
			{
				result = !self.HeaderPresent(aFldNameU);
				return result;
			}
			int namesLength = (headerNames == null) ? 0 : headerNames.Length;
			int last = namesLength - 1;
			int i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					string hdr = SBStrUtils.__Global.StringReplace(headerNames[i], "-", "");
					if (SBStrUtils.__Global.StringEquals(hdr, aFldNameU))
					{
						result = !self.HeaderPresent(aFldNameU);
						return result;
					}
					i++;
				}
				while (!(i == last));
			}
			return result;
		}
		/// <summary>
		/// Creates the list on first use. Keys are stored uppercased without hyphens, the same form
		/// HeaderNeedsStorage checks with HeaderPresent.
		/// </summary>
		protected internal void StoreNewHeader(string aFldName, string aVal)
		{
			if (FHeaders == null)
				FHeaders = new TNameValueList();
			FHeaders.Add(SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringReplace(aFldName, "-", "")), aVal);
		}
		public TIMAPMessageInfo()
		{
			TIMAPMessageInfo self = this;
			this.FHeaders = null;
			self.Reset();
		}
		public override void Dispose() => base.Dispose();
		/// <summary>
		/// Null resets. Other types go to RaiseInvalidCast. Date values go through DateTimeClone.
		/// The header list is duplicated through its own Assign rather than shared. If the source
		/// has no list, this object's list is freed so the two stay consistent.
		/// </summary>
		public override void Assign(TSBMailSerializable source)
		{
			TIMAPMessageInfo self = this;
			if (source == null) { self.Reset(); return; }
			if (!(source is TIMAPMessageInfo))
				CoreUtils.RaiseInvalidCast();
			base.Assign(source);
			FArrivalDateTime = SBUtils.__Global.DateTimeClone((source as TIMAPMessageInfo).FArrivalDateTime);
			this.FFlags = (source as TIMAPMessageInfo).FFlags;
			this.FHeaderSender = (source as TIMAPMessageInfo).FHeaderSender;
			FInternalDateTime = SBUtils.__Global.DateTimeClone((source as TIMAPMessageInfo).FInternalDateTime);
			this.FMessageID = (source as TIMAPMessageInfo).FMessageID;
			this.FPriority = (source as TIMAPMessageInfo).FPriority;
			this.FRecipient = (source as TIMAPMessageInfo).FRecipient;
			this.FSize = (source as TIMAPMessageInfo).FSize;
			this.FSubject = (source as TIMAPMessageInfo).FSubject;
			this.FUID = (source as TIMAPMessageInfo).FUID;
			if (FHeaders == null)
			{
				if ((source as TIMAPMessageInfo).FHeaders != null)
				{
					FHeaders = new TNameValueList();
					FHeaders.Assign((source as TIMAPMessageInfo).FHeaders);
				}
			}
			else
				if ((source as TIMAPMessageInfo).FHeaders != null)
					FHeaders.Assign((source as TIMAPMessageInfo).FHeaders);
				else
				{
					object obj = this.FHeaders;
					CoreUtils.FreeAndNil(ref obj);
					this.FHeaders = (TNameValueList)obj;
				}
		}
		public override TSBMailSerializable CreateInstance() => new TIMAPMessageInfo();
		/// <summary>
		/// Keeps the sequence number aligned after another message is removed. With ID 7 and
		/// removed ID 5 the result is 6. Removing 7 or a higher ID leaves 7, and an ID of 0 is
		/// never changed.
		/// </summary>
		public void DecrementMessageID(long removedID)
		{
			if ((FMessageID > 0) && (FMessageID > removedID))
				this.FMessageID--;
		}
		/// <summary>
		/// "Priority" is answered from the parsed X-Priority value as a number string. Other names
		/// are looked up in FHeaders, whose keys were stored uppercased without hyphens. With no
		/// list the result is empty.
		/// </summary>
		public string GetHeader(string fieldName)
		{
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(fieldName, "Priority"))
				return SBStrUtils.__Global.IntToStr(this.FPriority);
			else
				if (FHeaders == null)
					return CoreUtils.EmptyStr();
				else
					return FHeaders.GetValue(fieldName);
		}
		public void ParseArrivalDateTimeFromHeader(string value) => SBUtils.__Global.ParseRFC822TimeString(value, ref FArrivalDateTime);
		/// <summary>
		/// Only the first space-separated token counts. "1 (Highest)" gives 4, "2" gives 3, "4"
		/// gives 1 and "5" gives 0. "3", an empty value or anything else leaves the default 2.
		/// </summary>
		public void ParsePriorityFromHeader(string value)
		{
			this.FPriority = 2;
			if (CoreUtils.IsEmpty(value))
				return;
			string[] val = SBStrUtils.__Global.StringSplit(value, ' ', true);
			int valLength = (val == null) ? 0 : val.Length;
			if (valLength == 0)
				return;
			switch (val[0])
			{
				case "1":
					this.FPriority = 4;
					break;
				case "2":
					this.FPriority = 3;
					break;
				case "4":
					this.FPriority = 1;
					break;
				case "5":
					this.FPriority = 0;
					break;
			}
		}
		/// <summary>
		/// Both dates are returned as RFC 822 text rather than as DateTime values.
		/// </summary>
		public string ArrivalDateTime() => CoreUtils.DateTimeToRFC822(FArrivalDateTime);
		public int Flags() => this.FFlags;
		public string HeaderSender() => this.FHeaderSender;
		public string InternalDateTime() => CoreUtils.DateTimeToRFC822(FInternalDateTime);
		public string Recipient() => FRecipient;
		public long Size() => this.FSize;
		public string Subject() => FSubject;
		public int UID() => FUID;
		[System.Runtime.CompilerServices.SpecialName]
		public int GetFlagsValue()
		{
			TIMAPMessageInfo self = this;
			return self.Flags();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void SetFlagsValue(int value) => this.FFlags = value;
		[System.Runtime.CompilerServices.SpecialName]
		public long GetMessageIDValue() => this.FMessageID;
		[System.Runtime.CompilerServices.SpecialName]
		public int GetUIDValue()
		{
			TIMAPMessageInfo self = this;
			return self.UID();
		}
	}
}
