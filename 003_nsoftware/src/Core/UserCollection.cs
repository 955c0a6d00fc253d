/*
 * Keeps an ordered list of UserAccount2 users on top of ObjectCollection and changes its behaviour
 * through the base class's hook overrides. The adding and inserting hooks refuse a user whose Name
 * matches a stored one while EnforceUniqueNames is on. The added, inserted and assigned hooks set
 * each user's Manager to this collection. The change hooks call ChangeHandler only while
 * NotifyChanges is true. Both flags start false, so a new collection accepts duplicate names and
 * raises no Changed events.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using SBUsers;
namespace Core{
[ClassInfoAttribute("UserList", "UserAccount")]
public class UserCollection : ObjectCollection, IList {
	internal protected bool NotifyChanges = false;

	internal protected bool EnforceUniqueNames = false;

	internal protected bool IsActive = true;

	internal protected UserChangeEvent ChangeHandler;

	/// <summary>
	/// Turning the check on first compares every pair of stored names, so three users give the
	/// pairs (0,1), (0,2) and (1,2). The flag is assigned only after that scan, so if ThrowWithCode
	/// throws on a clash the flag keeps its old value. Turning it off needs no scan.
	/// </summary>
	internal protected void SetUniqueNames(bool value)
	{
		if (EnforceUniqueNames != value)
		{
			if (value)
			{
				int last = Count - 1;
				for (int i = 0; i <= last - 1; i++)
				{
					for (int j = i + 1; j <= last; j++)
					{
						if (SBStrUtils.__Global.StringEquals(GetUser(i).Name, GetUser(j).Name, true))
						{
							ValueUtilities.ThrowWithCode(1048580, "Collection already contains non-unique names");
						}
					}
				}
			}
			EnforceUniqueNames = value;
		}
	}

	/// <summary>
	/// Sets Manager on every item, then, with notifications on, makes one call with index -1, an
	/// empty name and code 0. OnCleared makes the same call.
	/// </summary>
	internal protected override void OnAssigned(ObjectCollection source)
	{
		int last = Count - 1;
		for (int i = 0; i <= last; i++)
		{
			GetUser(i).Manager = this;
		}
		if (NotifyChanges && ChangeHandler != null)
		{
			ChangeHandler(this, -1, "", 0);
		}
	}

	internal protected override void OnCleared()
	{
		if (NotifyChanges && ChangeHandler != null)
		{
			ChangeHandler(this, -1, "", 0);
		}
	}

	/// <summary>
	/// The incoming Name is checked only against users already stored, so an empty collection
	/// accepts any name.
	/// </summary>
	internal protected override void OnAdding(object item)
	{
		if (EnforceUniqueNames)
		{
			int last = GetCount() - 1;
			for (int i = 0; i <= last; i++)
			{
				if (SBStrUtils.__Global.StringEquals((item as UserAccount2).Name, GetUser(i).Name, true))
				{
					ValueUtilities.ThrowWithCode(1048580, "The user with this name already exists");
				}
			}
		}
	}

	/// <summary>
	/// Reads the user back by index rather than from the item argument, and reports that index with
	/// code 1.
	/// </summary>
	internal protected override void OnAdded(int index, object item)
	{
		GetUser(index).Manager = this;
		if (NotifyChanges && ChangeHandler != null)
		{
			ChangeHandler(this, index, "", 1);
		}
	}

	/// <summary>
	/// Same duplicate check as OnAdding. The index is not used.
	/// </summary>
	internal protected override void OnInserting(int index, object item)
	{
		if (EnforceUniqueNames)
		{
			int last = GetCount() - 1;
			for (int i = 0; i <= last; i++)
			{
				if (SBStrUtils.__Global.StringEquals((item as UserAccount2).Name, GetUser(i).Name, true))
				{
					ValueUtilities.ThrowWithCode(1048580, "The user with this name already exists");
				}
			}
		}
	}

	internal protected override void OnInserted(int index, object item)
	{
		GetUser(index).Manager = this;
		if (NotifyChanges && ChangeHandler != null)
		{
			ChangeHandler(this, index, "", 1);
		}
	}

	/// <summary>
	/// Reports index -1 and carries the removed user's name instead. An item that is not a
	/// UserAccount2 raises no call.
	/// </summary>
	internal protected override void OnRemoving(object item)
	{
		if (NotifyChanges && item is UserAccount2)
		{
			string name = (item as UserAccount2).Name;
			if (ChangeHandler != null)
			{
				ChangeHandler(this, -1, name, 2);
			}
		}
	}

	/// <summary>
	/// Looks the name up by index, so the user must still be at that index when this runs. Both
	/// removal hooks send code 2.
	/// </summary>
	internal protected override void OnRemovingAt(int index)
	{
		if (NotifyChanges)
		{
			string name = GetUser(index).Name;
			if (ChangeHandler != null)
			{
				ChangeHandler(this, -1, name, 2);
			}
		}
	}

	public override ObjectCollection CreateInstance()
	{
		ObjectCollection result = new UserCollection();
		return result;
	}

	public override CloneableItem CreateItem()
	{
		CloneableItem result = new UserAccount2();
		return result;
	}

	public UserAccount2 GetUser(int index)
	{
		UserAccount2 result = (UserAccount2)GetItem(index);
		return result;
	}

	/// <summary>
	/// Returns the lowest matching index, so with duplicates allowed the first one wins. Returns -1
	/// on no match or an empty collection.
	/// </summary>
	public int IndexOfName(string name)
	{
		int result = -1;
		int last = Count - 1;
		for (int i = 0; i <= last; i++)
		{
			if (SBStrUtils.__Global.StringEquals(GetUser(i).Name, name, true))
			{
				result = i;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// The target's UniqueUsernames is set before any user is added. With Clear false, the copies
	/// are appended after the target's existing users, in index order.
	/// </summary>
	public void CopyUsers(SBUsers.TElUniversalUsers Users, bool Clear)
	{
		Users.UniqueUsernames = EnforceUniqueNames;
		if (Clear)
		{
			Users.Clear();
		}
		int last = Count - 1;
		for (int i = 0; i <= last; i++)
		{
			Users.AddUser(GetUser(i).NativeUser.Clone());
		}
	}

	public UserCollection()
	{
		NotifyChanges = false;
		EnforceUniqueNames = false;
		IsActive = true;
	}

	public override void DisposeManaged()
	{
		base.DisposeManaged();
	}

	/// <summary>
	/// Any other ObjectCollection type is rejected by ThrowInvalidObjectType before the base copy
	/// runs.
	/// </summary>
	public override void CopyFrom(ObjectCollection source)
	{
		if (!(source is UserCollection))
		{
			ValueUtilities.ThrowInvalidObjectType();
		}
		base.CopyFrom(source);
	}

	[IndexerName("Users")]
	public UserAccount2 this[int index]
	{
		get
		{
			return GetUser(index);
		}
	}

	public bool NotificationsEnabled
	{
		get
		{
			return NotifyChanges;
		}
		set
		{
			NotifyChanges = value;
		}
	}

	/// <summary>
	/// Setting goes through SetUniqueNames, so enabling it on a collection that already holds
	/// duplicates raises an error.
	/// </summary>
	public bool UniqueUsernames
	{
		get
		{
			return EnforceUniqueNames;
		}
		set
		{
			SetUniqueNames(value);
		}
	}

	public bool Active
	{
		get
		{
			return IsActive;
		}
		set
		{
			IsActive = value;
		}
	}

	/// <summary>
	/// Removing a handler that was never added leaves ChangeHandler unchanged, because
	/// Delegate.Remove returns the source list when no match is found.
	/// </summary>
	public event UserChangeEvent Changed
	{
		add
		{
			ChangeHandler = (UserChangeEvent)Delegate.Combine(ChangeHandler, value);
		}
		remove
		{
			ChangeHandler = (UserChangeEvent)Delegate.Remove(ChangeHandler, value);
		}
	}
}}
