/*
 * Abstract base for one node of an archive's directory tree. Subclasses store the name, sizes and
 * three timestamps behind the abstract getters and setters, and the public properties forward to
 * those. This class keeps the owning archive, the parent, the directory flag and the list of child
 * entries. Children are added with AddEntry, removed with InternalRemoveEntry or ClearEntries,
 * read by position with InternalGetEntries and counted by EntriesCount. Destroy empties and
 * releases the child list, then drops the owner and parent references before the base teardown.
 */
using System;

using SBUtils;
using SBBaseClasses;

namespace SBArcBase
{
	public abstract class TElArchiveDirectoryEntry : TSBDisposableBase
	{
		protected internal TElBaseArchive FOwner;
		protected internal TElArchiveDirectoryEntry FParent;
		protected internal SBLists.ArrayList FEntries;
		protected internal bool FIsDirectory;
		
		protected internal abstract ulong GetCompressedSize();
		protected internal abstract DateTime GetFileDateCreated();
		protected internal abstract DateTime GetFileDateModified();
		protected internal abstract DateTime GetFileDateAccessed();
		protected internal abstract string GetFileName();
		protected internal abstract ulong GetFileSize();
		protected internal abstract void SetCompressedSize(ulong Value);
		protected internal abstract void SetFileDateCreated(DateTime Value);
		protected internal abstract void SetFileDateModified(DateTime Value);
		protected internal abstract void SetFileDateAccessed(DateTime Value);
		protected internal abstract void SetFileName(string Value);
		protected internal abstract void SetFileSize(ulong Value);
		
		protected internal TElArchiveDirectoryEntry InternalGetEntries(int Index)
		{
			TElArchiveDirectoryEntry Result;
			// Only the upper bound is checked: an index equal to or past Count gives null instead
			// of reaching the list indexer, so with three children Index 3 returns null.
			if (Index < FEntries.Count)
				Result = FEntries[Index] as TElArchiveDirectoryEntry;
			else
				Result = null;
			return Result;
		}
		
		protected internal bool InternalRemoveEntry(TElArchiveDirectoryEntry Entry)
		{
			bool Result;
			// The result is true on every call and does not depend on whether Entry was in the
			// list.
			Result = true;
			FEntries.Remove(Entry);
			return Result;
		}
		
		protected internal int AddEntry(TElArchiveDirectoryEntry Entry)
		{
			int Result;
			Result = FEntries.Add(Entry);
			return Result;
		}
		
		protected internal int GetCount()
		{
			int Result;
			Result = FEntries.Count;
			return Result;
		}
		
		protected internal virtual bool GetIsDirectory()
		{
			bool Result;
			Result = FIsDirectory;
			return Result;
		}
		
		protected internal virtual void SetIsDirectory(bool Value)
		{
			FIsDirectory = Value;
		}
		
		public virtual void ClearEntries()
		{
			FEntries.Clear();
		}
		
		public TElArchiveDirectoryEntry() : this(null)
		{
		}
		
		public TElArchiveDirectoryEntry(TElBaseArchive Owner)
		{
			// The child list exists from construction on, so the accessors above use FEntries
			// without a null check until Destroy releases it.
			FEntries = new SBLists.ArrayList();
			FOwner = Owner;
			FParent = null;
			FIsDirectory = false;
		}
		
		public override void Destroy()
		{
			if (FEntries.Count > 0)
				ClearEntries();
			object tempEntries;
			// FreeAndNil takes an object by reference, so the typed field goes through an object
			// local, and whatever the call leaves there is cast and stored back.
			tempEntries = FEntries;
			SBUtils.__Global.FreeAndNil(ref tempEntries);
			FEntries = (SBLists.ArrayList) tempEntries;
			FOwner = null;
			FParent = null;
			base.Destroy();
		}
		
		public string FileName
		{
			get { return GetFileName(); }
			set { SetFileName(value); }
		}
		
		public ulong FileSize
		{
			get { return GetFileSize(); }
			set { SetFileSize(value); }
		}
		
		public DateTime FileDateCreated
		{
			get { return GetFileDateCreated(); }
			set { SetFileDateCreated(value); }
		}
		
		public DateTime FileDateModified
		{
			get { return GetFileDateModified(); }
			set { SetFileDateModified(value); }
		}
		
		public DateTime FileDateAccessed
		{
			get { return GetFileDateAccessed(); }
			set { SetFileDateAccessed(value); }
		}
		
		public ulong CompressedSize
		{
			get { return GetCompressedSize(); }
			set { SetCompressedSize(value); }
		}
		
		public bool IsDirectory
		{
			get { return GetIsDirectory(); }
			set { SetIsDirectory(value); }
		}
		
		public int EntriesCount
		{
			get { return GetCount(); }
		}
	}
}
