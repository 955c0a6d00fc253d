/*
 * Keeps a list of ArchivedFile2 entries and checks each change through hooks that ObjectCollection
 * calls before or after it edits the list. Adding an entry whose FullPath matches one already
 * present throws. Clearing, or removing a read-only entry, also throws, and removing a folder also
 * schedules removal of the entries under its path. Setting ForceWrite or LockedForWrite (the
 * ReadOnly property) skips these checks. Unless LockedForWrite is set, each added entry gets this
 * list as its owner.
 */
using System;
using System.ComponentModel;
using System.Collections;


namespace Core {
	// Object that manages access to SBArchive's file list.
	[ClassInfo("ArchivedFileList", "ArchivedFile")]
	public class ArchivedFileList2 : ObjectCollection, System.Collections.IList {
		protected internal bool UnicodeNames;
		protected internal bool ForceWrite;
		protected internal bool LockedForWrite;
		protected internal void RemoveDirectoryContents(ArchivedFile2 itm) {
			ArchivedFileList2 l = this;
			if (itm.IsFolder) {
				// if item is a directory, remove it's contents.
				for (int i = 0; i < l.GetCount(); i++) {
					// The prefix adds a separator after the folder path, so a sibling such as "ab"
					// doesn't match folder "a".
					if (SBStrUtils.__Global.StringStartsWith(l.GetItem3(i).FullPath, SBStrUtils.__Global.ZipPathNormalizeSlashes(itm.FullPath + "\\"))) {
						// be sure to adjust "i" when the file is in the list...
						int currentIndex = i;
						// For an entry that isn't read-only, i ends one lower, so the next pass
						// reads the same index again. A read-only entry leaves i unchanged and the
						// loop moves on.
						if (!l.GetItem3(i).IsReadOnly)
							currentIndex--;
						l.GetItem3(i).ScheduleRemoval();
						i = currentIndex;
					}
				}
			}
		}
		protected internal override void OnClearing() {
			ArchivedFileList2 l = this;
			if (l.ForceWrite || l.LockedForWrite)
				return;
			for (int i = 0; i <= l.GetCount() - 1; i++) {
				// One read-only entry blocks the whole clear before anything is removed.
				if (l.GetItem3(i).IsReadOnly)
					ValueUtilities.ThrowWithCode(40894470, "Cannot delete file in archive");
			}
		}
		/// Checks a file name for uniqueness.
		protected internal override void OnAdding(object value) {
			ArchivedFileList2 l = this;
			if (l.ForceWrite || l.LockedForWrite)
				return;
			// Try to find a file with the filename already in the list.
			for (int i = 0; i <= l.GetCount() - 1; i++) {
				// Each existing entry is compared with the new path, so an add costs one
				// comparison per item already in the list.
				if (SBStrUtils.__Global.StringEquals((value as ArchivedFile2).FullPath, l.GetItem3(i).FullPath, true))
					ValueUtilities.ThrowWithCode(40894471, "The archive already contains file with this name");
			}
		}
		protected internal override void OnAdded(int index, object value) {
			// Only LockedForWrite skips this step, so entries added under ForceWrite still get
			// their owner set.
			if (LockedForWrite)
				return;
			if (value is ArchivedFile2) {
				((ArchivedFile2)value).OwnerList = this;
				((ArchivedFile2)value).IsArchiveOpen = UnicodeNames;
			}
		}
		protected internal override void OnRemoving(object value) {
			ArchivedFileList2 l = this;
			if (l.ForceWrite || l.LockedForWrite)
				return;
			if ((value is ArchivedFile2) && ((ArchivedFile2)value).IsReadOnly)
				ValueUtilities.ThrowWithCode(40894470, "Cannot delete file in archive");
			// This runs only after the read-only check passes, so a read-only folder's contents
			// are left in place.
			if (value is ArchivedFile2)
				l.RemoveDirectoryContents((ArchivedFile2)value);
		}
		protected internal override void OnRemovingAt(int index) {
			ArchivedFileList2 l = this;
			if (l.ForceWrite || l.LockedForWrite)
				return;
			if (l.GetItem3(index).IsReadOnly)
				ValueUtilities.ThrowWithCode(40894470, "Cannot delete file in archive");
			l.RemoveDirectoryContents((ArchivedFile2)l.GetItem3(index));
		}
		public override ObjectCollection CreateInstance() {
			ObjectCollection csl = new ArchivedFileList2();
			return csl;
		}
		public override CloneableItem CreateItem() {
			CloneableItem csi = new ArchivedFile2();
			return csi;
		}
		public ArchivedFile2 GetItem3(int fileIndex) {
			ArchivedFileList2 l = this;
			ArchivedFile2 csl = (ArchivedFile2)this.GetItem(fileIndex);
			return csl;
		}
		/// Creates a ArchivedFileList instance.
		public ArchivedFileList2() {
			ForceWrite = false;
			LockedForWrite = false;
			UnicodeNames = false;
		}
		public override void DisposeManaged() {
			base.DisposeManaged();
		}
		public override void CopyFrom(ObjectCollection source) {
			// Copying from any other collection type throws before the base copy starts.
			if (!(source is ArchivedFileList2))
				ValueUtilities.ThrowInvalidObjectType();
			base.CopyFrom(source);
		}
		public bool ReadOnly
		{
			// ReadOnly is the same flag as LockedForWrite, so setting it also turns off the
			// duplicate and read-only checks.
			get { return LockedForWrite; }
			set { LockedForWrite = value; }
		}
	    [System.Runtime.CompilerServices.IndexerName("ArchivedFileItem")]
	    public ArchivedFile2 this[int index]
	    {
	        get
			{
	            ArchivedFileList2 l = this;
	            return l.GetItem3(index);
			}
	    }
	}
}
