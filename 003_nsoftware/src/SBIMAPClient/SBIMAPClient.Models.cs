using System;
using SBBaseClasses;

// Written from their callers: the SBIMAPClient unit's mailbox and FETCH models, absent from every file of the
// repo. TElIMAPClient fills them from the server's untagged data; Core.ImapMailboxState and Core.IMAPMessageCore read them.
namespace SBIMAPClient
{
	// The counters, UID values and flag masks of a mailbox as SELECT/EXAMINE/STATUS and unsolicited data report them.
	public class TElIMAPMailBoxState : TSBDisposableBase
	{
		protected internal int FTotalMessages;
		protected internal int FRecentMessages;
		protected internal int FUnseenMessages;
		protected internal int FNextUID;
		protected internal int FUIDValidity;
		protected internal bool FUIDNotSticky;
		protected internal bool FReadWrite;
		protected internal short FFlags;
		protected internal short FPermanentFlags;

		public void Clear()
		{
			FTotalMessages = 0;
			FRecentMessages = 0;
			FUnseenMessages = 0;
			FNextUID = 0;
			FUIDValidity = 0;
			FUIDNotSticky = false;
			FReadWrite = false;
			FFlags = 0;
			FPermanentFlags = 0;
		}

		public void CopyFrom(TElIMAPMailBoxState Source)
		{
			FTotalMessages = Source.FTotalMessages;
			FRecentMessages = Source.FRecentMessages;
			FUnseenMessages = Source.FUnseenMessages;
			FNextUID = Source.FNextUID;
			FUIDValidity = Source.FUIDValidity;
			FUIDNotSticky = Source.FUIDNotSticky;
			FReadWrite = Source.FReadWrite;
			FFlags = Source.FFlags;
			FPermanentFlags = Source.FPermanentFlags;
		}

		public int TotalMessages { get { return FTotalMessages; } set { FTotalMessages = value; } }
		public int RecentMessages { get { return FRecentMessages; } set { FRecentMessages = value; } }
		public int UnseenMessages { get { return FUnseenMessages; } set { FUnseenMessages = value; } }
		public int NextUID { get { return FNextUID; } set { FNextUID = value; } }
		public int UIDValidity { get { return FUIDValidity; } set { FUIDValidity = value; } }
		public bool UIDNotSticky { get { return FUIDNotSticky; } set { FUIDNotSticky = value; } }
		public bool ReadWrite { get { return FReadWrite; } set { FReadWrite = value; } }
		public short Flags { get { return FFlags; } set { FFlags = value; } }
		public short PermanentFlags { get { return FPermanentFlags; } set { FPermanentFlags = value; } }
	}

	// One LIST/LSUB line: the attribute mask and the two names TElIMAPClient.ParseListItem passes, in its order.
	public class TElIMAPMailBoxInfo : TSBDisposableBase
	{
		protected internal short FAttributes;
		protected internal string FName;
		protected internal string FDescription;

		public TElIMAPMailBoxInfo(short Attributes, string Name, string Description) : base()
		{
			FAttributes = Attributes;
			FName = Name;
			FDescription = Description;
		}
	}

	// One data item of a FETCH line ("UID 7", "FLAGS (\Seen)", "INTERNALDATE ...", "RFC822.SIZE 342", "BODY[HEADER] ...").
	public class TElIMAPFetchResponseItem : TSBDisposableBase
	{
		protected internal string FName;
		protected internal string FRawValue;

		public TElIMAPFetchResponseItem(string Name, string Value) : base()
		{
			FName = Name;
			FRawValue = Value;
		}

		public string Name { get { return FName; } }

		public string RawValue { get { return FRawValue; } }

		public long Number { get { return SBStrUtils.__Global.StrToIntDef(FRawValue, 0L); } }

		// The flag list's text ("\Seen \Answered") as the client's message flag mask.
		public short Flags { get { return TElIMAPClient.StringToMessageFlags(FRawValue); } }

		// INTERNALDATE ("17-Jul-1996 02:44:25 -0700") in UTC; an unreadable date gives DateTime.MinValue.
		public DateTime DateTime
		{
			get
			{
				DateTime result = DateTime.MinValue;
				SBDateUtils.__Global.RFC822TimeStringToUniversalTime(__Global.ChangeTimeString(FRawValue, '-', ' '), ref result);
				return result;
			}
		}
	}

	// The data items of one FETCH line (or a bare message number of SEARCH/EXPUNGE), keyed by ID.
	public class TElIMAPFetchResponseLine : TSBDisposableBase
	{
		protected internal int FID;
		protected internal TElIMAPFetchResponseItem[] FItems = new TElIMAPFetchResponseItem[0];

		public TElIMAPFetchResponseLine(int ID) : base()
		{
			FID = ID;
		}

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}

		public void Clear()
		{
			for (int i = 0; i < FItems.Length; i++)
			{
				object Obj = FItems[i];
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
			FItems = new TElIMAPFetchResponseItem[0];
		}

		public void Add(TElIMAPFetchResponseItem Item)
		{
			Array.Resize(ref FItems, FItems.Length + 1);
			FItems[FItems.Length - 1] = Item;
		}

		public TElIMAPFetchResponseItem Get(int Index)
		{
			return FItems[Index];
		}

		// The first item of that name (case ignored), or null.
		public TElIMAPFetchResponseItem GetByName(string Name)
		{
			for (int i = 0; i < FItems.Length; i++)
				if (SBStrUtils.__Global.StringEqualsIgnoreCase(FItems[i].Name, Name))
					return FItems[i];
			return null;
		}

		// Replaces the items with copies of Source's; the ID stays.
		public void CopyFrom(TElIMAPFetchResponseLine Source)
		{
			Clear();
			for (int i = 0; i < Source.Count; i++)
				Add(new TElIMAPFetchResponseItem(Source.FItems[i].Name, Source.FItems[i].RawValue));
		}

		public int ID { get { return FID; } }

		public int Count { get { return FItems.Length; } }
	}

	// What an APPENDUID response code reports: the target box's UIDVALIDITY and the UIDs of the stored message.
	public class TElIMAPAppendResult : TSBDisposableBase
	{
		protected internal int FUIDValidity;
		protected internal TElIMAPFetchResponse FUIDs = new TElIMAPFetchResponse(true);

		public override void Destroy()
		{
			object Obj = FUIDs;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FUIDs = (TElIMAPFetchResponse)Obj;
			base.Destroy();
		}

		public void Clear()
		{
			FUIDValidity = 0;
			FUIDs.Clear();
		}

		public void CopyFrom(TElIMAPAppendResult Source)
		{
			Clear();
			FUIDValidity = Source.UIDValidity;
			FUIDs.Append(Source.UIDs);
		}

		public int UIDValidity { get { return FUIDValidity; } set { FUIDValidity = value; } }

		public TElIMAPFetchResponse UIDs { get { return FUIDs; } }
	}
}
