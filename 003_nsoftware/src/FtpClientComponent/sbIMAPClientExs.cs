/*
 * Copies state read from an SBIMAPClient connection into plain item objects: the server's
 * capability list, one mailbox's name, delimiter and attribute flags, and a mailbox's counters and
 * flags. Each item type follows one pattern: Reset sets the empty state, a Load method fills it
 * from the client object, and CopyFrom copies another item of the same type or resets on null. The
 * two list classes override the factory methods of ImapItemCollection so the collection holds
 * ImapServerCapabilities or ImapMailboxState items.
 */
namespace FtpClientComponent {
using System;
using System.Collections;

public class ImapServerCapabilities : ImapItem {

	protected internal string Capabilities;

	protected internal bool IdleSupported;

	protected internal bool LoginDisabled;

	protected internal void Reset()
	{	Capabilities = ComHelper.C();
		IdleSupported = false;
		LoginDisabled = false;
	}

	/// <summary>
	/// Starts from Reset so earlier values never mix in, and a null client leaves the empty state.
	/// Capabilities are joined in server order with single spaces, the current one assigned as-is
	/// while ComHelper.P holds for the accumulated text.
	/// </summary>
	protected internal void LoadCapabilities(SBIMAPClient.TElIMAPClient client)
	{	Reset();
		if (client == null)
			return;
		int last = client.Capabilities.Count - 1;
		for (int i = 0; i <= last; i++)
		{	string capability = client.Capabilities[i];
			if (ComHelper.P(Capabilities))
				Capabilities = capability;
			else
				Capabilities = Capabilities + " " + capability;
		}
		IdleSupported = client.IdleSupported;
		LoginDisabled = client.LoginDisabled;
	}

	public ImapServerCapabilities()
	{	Reset();
	}

	public override void Dispose() => base.Dispose();

	/// <summary>
	/// Null resets instead of copying; an item of another type goes to ComHelper.n before anything
	/// is copied. The other two item types below use the same pattern.
	/// </summary>
	public override void CopyFrom(ImapItem item)
	{	if (item == null)
		{	Reset();
			return;
		}
		if (!(item is ImapServerCapabilities))
			ComHelper.n();
		base.CopyFrom(item);
		Capabilities = (item as ImapServerCapabilities).Capabilities;
		IdleSupported = (item as ImapServerCapabilities).IdleSupported;
		LoginDisabled = (item as ImapServerCapabilities).LoginDisabled;
	}

	public override ImapItem CreateNew() => new ImapServerCapabilities();

	public string GetCapabilities() => Capabilities;

	public bool GetIdleSupported() => IdleSupported;

	public bool IsLoginDisabled() => LoginDisabled;
}

/// <summary>
/// Makes the base collection build ImapServerCapabilities items and lists of its own type.
/// </summary>
public class ImapCapabilitiesList : ImapItemCollection, IList {

	public ImapCapabilitiesList()
	{
	}

	public override void Dispose() => base.Dispose();

	public override ImapItemCollection CreateNewList() => new ImapCapabilitiesList();

	public override ImapItem CreateItem() => new ImapServerCapabilities();
}

/// <summary>
/// Holds one mailbox's name, hierarchy delimiter and attribute flags, as filled by LoadFrom.
/// </summary>
public class ImapMailboxInfo : ImapItem {

	protected internal string Delimiter;

	protected internal bool IsNoSelect;

	protected internal bool IsNoInferiors;

	protected internal bool IsMarked;

	protected internal string MailboxName;

	protected internal bool IsUnmarked;

	protected internal bool HasChildren;

	protected internal bool IsSubscribed;

	protected internal void Reset()
	{	Delimiter = ComHelper.C();
		IsNoSelect = false;
		IsNoInferiors = false;
		IsMarked = false;
		MailboxName = ComHelper.C();
		IsUnmarked = false;
		HasChildren = false;
		IsSubscribed = false;
	}

	protected internal void LoadFrom(SBIMAPClient.TElIMAPMailBoxInfo info)
	{
		Reset();
		if (info == null)
			return;
		Delimiter = info.Delimiter;
		MailboxName = info.Name;
		// Each attribute bit maps to one flag: 1 children, 2 unmarked, 4 marked, 8 subscribed, 16
		// no-select, 32 no-inferiors; Attributes 17, for example, sets only HasChildren and
		// IsNoSelect.
		IsNoSelect = (((info.Attributes & 16)) != 0);
		IsNoInferiors = (((info.Attributes & 32)) != 0);
		IsMarked = (((info.Attributes & 4)) != 0);
		IsUnmarked = (((info.Attributes & 2)) != 0);
		HasChildren = (((info.Attributes & 1)) != 0);
		IsSubscribed = (((info.Attributes & 8)) != 0);
	}

	public ImapMailboxInfo()
	{	Reset();
	}

	public override void Dispose() => base.Dispose();

	public override void CopyFrom(ImapItem item)
	{	if (item == null)
		{	Reset();
			return;
		}
		if (!(item is ImapMailboxInfo))
			ComHelper.n();
		base.CopyFrom(item);
		Delimiter = (item as ImapMailboxInfo).Delimiter;
		IsNoSelect = (item as ImapMailboxInfo).IsNoSelect;
		IsNoInferiors = (item as ImapMailboxInfo).IsNoInferiors;
		IsMarked = (item as ImapMailboxInfo).IsMarked;
		MailboxName = (item as ImapMailboxInfo).MailboxName;
		IsUnmarked = (item as ImapMailboxInfo).IsUnmarked;
		HasChildren = (item as ImapMailboxInfo).HasChildren;
		IsSubscribed = (item as ImapMailboxInfo).IsSubscribed;
	}

	public override ImapItem CreateNew() => new ImapMailboxInfo();

	public string GetDelimiter() => Delimiter;

	public bool GetNoSelect() => IsNoSelect;

	public bool GetNoInferiors() => IsNoInferiors;

	public bool GetMarked() => IsMarked;

	public string GetName() => MailboxName;

	public bool GetUnmarked() => IsUnmarked;

	public bool GetHasChildren() => HasChildren;

	public bool GetSubscribed() => IsSubscribed;

	public string get_Delimiter() => GetDelimiter();

	public string get_Name() => GetName();
}

/// <summary>
/// Holds the counters and flags of one mailbox; LoadFrom fills it, UpdateFrom refreshes the
/// counters, and the setters let callers adjust single counters.
/// </summary>
public class ImapMailboxState : ImapItem {

	protected internal int Flags;

	protected internal string Name;

	protected internal int NextUid;

	protected internal int PermanentFlags;

	protected internal bool IsReadOnly;

	protected internal int RecentMessages;

	protected internal int TotalMessages;

	protected internal int UidValidity;

	protected internal int UnseenMessages;

	/// <summary>
	/// Name is left alone, so CopyFrom(null) and LoadFrom(null) keep the mailbox name.
	/// </summary>
	protected internal void Reset()
	{	Flags = 0;
		NextUid = 0;
		PermanentFlags = 0;
		IsReadOnly = false;
		RecentMessages = 0;
		TotalMessages = 0;
		UidValidity = 0;
		UnseenMessages = 0;
	}

	/// <summary>
	/// Fills flags, counters and access mode; UnseenMessages is left as it was, since only
	/// UpdateFrom copies it.
	/// </summary>
	protected internal void LoadFrom(SBIMAPClient.TElIMAPMailBoxState state)
	{	if (state == null)
		{	Reset();
			return;
		}
		Flags = FieldParser.Ji(state.Flags);
		NextUid = state.NextUID;
		PermanentFlags = FieldParser.Ji(state.PermanentFlags);
		// Read-only is the inverse of the state's ReadWrite.
		IsReadOnly = !(state.ReadWrite);
		RecentMessages = state.RecentMessages;
		TotalMessages = state.TotalMessages;
		UidValidity = state.UIDValidity;
	}

	/// <summary>
	/// Refreshes only the counters and UID values; Flags, PermanentFlags and IsReadOnly keep their
	/// earlier values, and a null state changes nothing.
	/// </summary>
	protected internal void UpdateFrom(SBIMAPClient.TElIMAPMailBoxState state)
	{	if (state == null)
			return;
		NextUid = state.NextUID;
		RecentMessages = state.RecentMessages;
		TotalMessages = state.TotalMessages;
		UidValidity = state.UIDValidity;
		UnseenMessages = state.UnseenMessages;
	}

	protected internal void SetNextUid(int value) => NextUid = value;

	protected internal void SetRecentMessages(int value) => RecentMessages = value;

	protected internal void SetTotalMessages(int value) => TotalMessages = value;

	protected internal void SetUidValidity(int value) => UidValidity = value;

	protected internal void SetUnseenMessages(int value) => UnseenMessages = value;

	public ImapMailboxState()
	{	Name = ComHelper.C();
		Reset();
	}

	/// <summary>
	/// Chains to the parameterless constructor, so Reset runs before the name is stored.
	/// </summary>
	public ImapMailboxState(string name) : this() => Name = name;

	public override void Dispose() => base.Dispose();

	public override void CopyFrom(ImapItem item)
	{	if (item == null)
		{	Reset();
			return;
		}
		if (!(item is ImapMailboxState))
			ComHelper.n();
		base.CopyFrom(item);
		Flags = (item as ImapMailboxState).Flags;
		Name = (item as ImapMailboxState).Name;
		NextUid = (item as ImapMailboxState).NextUid;
		PermanentFlags = (item as ImapMailboxState).PermanentFlags;
		IsReadOnly = (item as ImapMailboxState).IsReadOnly;
		RecentMessages = (item as ImapMailboxState).RecentMessages;
		TotalMessages = (item as ImapMailboxState).TotalMessages;
		UidValidity = (item as ImapMailboxState).UidValidity;
		UnseenMessages = (item as ImapMailboxState).UnseenMessages;
	}

	public override ImapItem CreateNew() => new ImapMailboxState();

	public int GetFlags() => Flags;

	public string GetName() => Name;

	public int GetNextUid() => NextUid;

	public int GetPermanentFlags() => PermanentFlags;

	public bool IsReadOnly2() => IsReadOnly;

	public int GetRecentMessages() => RecentMessages;

	public int GetTotalMessages() => TotalMessages;

	public int GetUidValidity() => UidValidity;

	public int GetUnseenMessages() => UnseenMessages;

	public string get_Name() => GetName();

	public void set_Name(string value) => Name = value;

	public void set_NextUid(int value) => SetNextUid(value);

	public int get_RecentMessages() => GetRecentMessages();

	public void set_RecentMessages(int value) => SetRecentMessages(value);

	public int get_TotalMessages() => GetTotalMessages();

	public void set_TotalMessages(int value) => SetTotalMessages(value);

	public void set_UidValidity(int value) => SetUidValidity(value);

	public int get_UnseenMessages() => GetUnseenMessages();

	public void set_UnseenMessages(int value) => SetUnseenMessages(value);
}

/// <summary>
/// Makes the base collection build ImapMailboxState items and lists of its own type.
/// </summary>
public class ImapMailboxStateList : ImapItemCollection, IList {

	public ImapMailboxStateList()
	{
	}

	public override void Dispose() => base.Dispose();

	public override ImapItem CreateItem() => new ImapMailboxState();

	public override ImapItemCollection CreateNewList() => new ImapMailboxStateList();
}

}
