/*
 * Holds the data for one archive entry. The AssignFile overloads fill ArchivedFile2 from a ZIP,
 * TAR, GZip or BZip2 source and mark it read-only, and the public properties forward to its Get
 * and Set methods. ZIP attribute bits are kept as text in ExtendedAttributes: CopyZipAttrsFrom
 * writes that text and CopyZipAttrsTo reads it back, so callers can view or edit the bits as a
 * string. Each entry holds a reference to its owning ArchivedFileList2. SetActionType and
 * ScheduleRemoval use that list to remove entries or to pass a removal mark down to a folder's
 * children, and the list's ForceWrite flag is raised while an entry is being taken out.
 * ExternalCryptoList is a typed collection that creates and returns ExternalCryptoSettings items.
 */
using System;

namespace Core
{
	[ParamInfoAttribute("ArchivedFile", 8705, "")]
	public class ArchivedFile2 : CloneableItem
	{
		/// <summary>
		/// Owning list, used by ScheduleRemoval and SetActionType to remove this entry or cascade a
		/// removal to children; CopyFrom copies the reference, so a clone points at the same list.
		/// </summary>
		protected internal ArchivedFileList2 OwnerList;
		
		protected internal string FilePath;
		
		protected internal DateTime ModifiedTime;
		
		protected internal long FileSize;
		
		protected internal long CompressedFileSize;
		
		protected internal bool IsDirectory;
		
		/// <summary>
		/// Set by AssignFile: 1 for unencrypted entries, 2 for ZIP entries with neither WinZip nor
		/// strong encryption, 3 for WinZip encryption, 4 for strong encryption; the constructor
		/// leaves it 0.
		/// </summary>
		protected internal int EncryptionKind;
		
		protected internal string EncryptionAlgorithm;
		
		protected internal uint KeyLength;
		
		protected internal bool IsSigned;
		
		protected internal int SignatureCount;
		
		protected internal string DiskFilePath;
		
		/// <summary>
		/// Cached modification time of the disk file, filled on first need by ShouldUpdateFromDisk
		/// while it still holds the empty date.
		/// </summary>
		protected internal DateTime DiskModifiedTime;
		
		/// <summary>
		/// Only 0, 1 and 2 pass SetDataSource; any non-zero value makes ShouldUpdateFromDisk report
		/// that an update is needed.
		/// </summary>
		protected internal int DataSourceKind;
		
		/// <summary>
		/// Starts at 1; ScheduleRemoval sets 3 on read-only entries, and setting 3 on a folder
		/// through SetActionType cascades to the entries under it.
		/// </summary>
		protected internal int CurrentAction;
		
		/// <summary>
		/// Text form of the ZIP attributes: "dos:" followed by semicolon-separated flag names, or
		/// "unix:" followed by a ten-character mode string; empty when the entry's attribute
		/// compatibility is neither 0 nor 3.
		/// </summary>
		protected internal string ExtendedAttributes;
		
		/// <summary>
		/// When true, SetActionType limits the allowed action values according to IsArchiveOpen and
		/// IsReadOnly.
		/// </summary>
		protected internal bool ActionRulesEnabled;
		
		protected internal bool IsArchiveOpen;
		
		/// <summary>
		/// Set by every AssignFile overload; while true, SetFileName and SetModifiedTimeText throw,
		/// and ScheduleRemoval only marks the entry instead of removing it.
		/// </summary>
		protected internal bool IsReadOnly;
		
		/// <summary>
		/// Rebuilds ExtendedAttributes from a ZIP entry; compatibility 0 gives the DOS form and 3
		/// the Unix form, and any other value leaves the text empty.
		/// </summary>
		protected internal void CopyZipAttrsFrom(SBArcZip.TElZipArchiveDirectoryEntry Source)
		{
			ExtendedAttributes = "";
			if (Source.FileAttributesCompatibility == 0)
			{
				ExtendedAttributes = "dos:";
				if (Source.Attributes.ReadOnly)
				{
					ExtendedAttributes += "readonly;";
				}
				if (Source.Attributes.Hidden)
				{
					ExtendedAttributes += "hidden;";
				}
				if (Source.Attributes.System)
				{
					ExtendedAttributes += "system;";
				}
				if (Source.Attributes.VolumeLabel)
				{
					ExtendedAttributes += "volumeLabel;";
				}
				if (Source.Attributes.Directory)
				{
					ExtendedAttributes += "directory;";
				}
				if (Source.Attributes.Archive)
				{
					ExtendedAttributes += "archive;";
				}
				// Drops the semicolon left after the last flag; the test for more than 4
				// characters skips the bare "dos:" prefix, so readonly plus hidden becomes
				// "dos:readonly;hidden" while no flags leaves "dos:".
				string current = ExtendedAttributes;
				int currentLength = current != null ? current.Length : 0;
				if (currentLength > 4)
				{
					ExtendedAttributes = SBStrUtils.__Global.StringSubstring(current, 0, currentLength - 1);
				}
			}
			else if (Source.FileAttributesCompatibility == 3)
			{
				// Builds an ls-style string, for example "unix:drwxr-xr-x" for a directory whose
				// owner has all rights and whose group and others may read and execute.
				ExtendedAttributes = "unix:";
				if (Source.UnixAttributes.FileType == SBArcZip.TSBZipUnixFileType.uftDirectory)
				{
					ExtendedAttributes += "d";
				}
				else
				{
					ExtendedAttributes += "-";
				}
				ExtendedAttributes += Source.UnixAttributes.OwnerRead ? "r" : "-";
				ExtendedAttributes += Source.UnixAttributes.OwnerWrite ? "w" : "-";
				ExtendedAttributes += Source.UnixAttributes.OwnerExecute ? "x" : "-";
				ExtendedAttributes += Source.UnixAttributes.GroupRead ? "r" : "-";
				ExtendedAttributes += Source.UnixAttributes.GroupWrite ? "w" : "-";
				ExtendedAttributes += Source.UnixAttributes.GroupExecute ? "x" : "-";
				ExtendedAttributes += Source.UnixAttributes.OtherRead ? "r" : "-";
				ExtendedAttributes += Source.UnixAttributes.OtherWrite ? "w" : "-";
				ExtendedAttributes += Source.UnixAttributes.OtherExecute ? "x" : "-";
			}
		}
		
		/// <summary>
		/// Writes ExtendedAttributes back onto a ZIP entry; empty or whitespace-only text, or text
		/// without a "dos:" or "unix:" prefix, leaves Dest untouched.
		/// </summary>
		protected internal void CopyZipAttrsTo(SBArcZip.TElZipArchiveDirectoryEntry Dest)
		{
			string attrs = ValueUtilities.TrimOrEmpty(ExtendedAttributes);
			int attrsLength = attrs != null ? attrs.Length : 0;
			if (attrsLength == 0)
			{
				return;
			}
			if (SBStrUtils.__Global.StringStartsWith(attrs, "dos:"))
			{
				// All six DOS flags are cleared first, so only the names listed in the text end up
				// set.
				Dest.FileAttributesCompatibility = 0;
				Dest.Attributes.ReadOnly = false;
				Dest.Attributes.Hidden = false;
				Dest.Attributes.System = false;
				Dest.Attributes.VolumeLabel = false;
				Dest.Attributes.Directory = false;
				Dest.Attributes.Archive = false;
				attrs = ValueUtilities.SubstringFrom(attrs, ValueUtilities.Zero() + 4);
				attrs = ValueUtilities.TrimOrEmpty(attrs);
				// Commas, spaces, colons and line breaks all become semicolons, so "readonly,
				// hidden" and "readonly;hidden" parse the same way.
				string separator = new string(';', 1);
				attrs = SBStrUtils.__Global.StringReplace(attrs, new string(',', 1), separator);
				attrs = SBStrUtils.__Global.StringReplace(attrs, new string(' ', 1), separator);
				attrs = SBStrUtils.__Global.StringReplace(attrs, new string(':', 1), separator);
				attrs = SBStrUtils.__Global.StringReplace(attrs, new string('\r', 1), separator);
				attrs = SBStrUtils.__Global.StringReplace(attrs, new string('\n', 1), separator);
				string[] flags = ValueUtilities.SplitByChar(attrs, ';', true);
				if (flags != null)
				{
					foreach (string rawFlag in flags)
					{
						string flag = ValueUtilities.TrimOrEmpty(rawFlag);
						// Names match without regard to case, and unknown names are skipped
						// without error.
						if (ValueUtilities.EqualsIgnoreCase(flag, "readonly"))
						{
							Dest.Attributes.ReadOnly = true;
						}
						else if (ValueUtilities.EqualsIgnoreCase(flag, "hidden"))
						{
							Dest.Attributes.Hidden = true;
						}
						else if (ValueUtilities.EqualsIgnoreCase(flag, "system"))
						{
							Dest.Attributes.System = true;
						}
						else if (ValueUtilities.EqualsIgnoreCase(flag, "volumeLabel"))
						{
							Dest.Attributes.VolumeLabel = true;
						}
						else if (ValueUtilities.EqualsIgnoreCase(flag, "directory"))
						{
							Dest.Attributes.Directory = true;
						}
						else if (ValueUtilities.EqualsIgnoreCase(flag, "archive"))
						{
							Dest.Attributes.Archive = true;
						}
					}
				}
			}
			else if (SBStrUtils.__Global.StringStartsWith(attrs, "unix:"))
			{
				Dest.FileAttributesCompatibility = 3;
				// Defaults to a regular file with every permission set; these values stay if the
				// text after the prefix is neither ten characters long nor a number.
				Dest.UnixAttributes.FileType = SBArcZip.TSBZipUnixFileType.uftRegularFile;
				Dest.UnixAttributes.OwnerRead = true;
				Dest.UnixAttributes.OwnerWrite = true;
				Dest.UnixAttributes.OwnerExecute = true;
				Dest.UnixAttributes.GroupRead = true;
				Dest.UnixAttributes.GroupWrite = true;
				Dest.UnixAttributes.GroupExecute = true;
				Dest.UnixAttributes.OtherRead = true;
				Dest.UnixAttributes.OtherWrite = true;
				Dest.UnixAttributes.OtherExecute = true;
				attrs = ValueUtilities.SubstringFrom(attrs, ValueUtilities.Zero() + 5);
				attrs = ValueUtilities.TrimOrEmpty(attrs);
				int modeLength = attrs != null ? attrs.Length : 0;
				// A ten-character string is read by position: a 'd' at index 0 marks a directory,
				// and each later slot grants its right only if it holds exactly the expected
				// letter, so "-rw-r--r--" clears all execute bits.
				if (modeLength == 10)
				{
					int start = ValueUtilities.Zero();
					if (attrs[start] == 'd')
					{
						Dest.UnixAttributes.FileType = SBArcZip.TSBZipUnixFileType.uftDirectory;
					}
					Dest.UnixAttributes.OwnerRead = attrs[start + 1] == 'r';
					Dest.UnixAttributes.OwnerWrite = attrs[start + 2] == 'w';
					Dest.UnixAttributes.OwnerExecute = attrs[start + 3] == 'x';
					Dest.UnixAttributes.GroupRead = attrs[start + 4] == 'r';
					Dest.UnixAttributes.GroupWrite = attrs[start + 5] == 'w';
					Dest.UnixAttributes.GroupExecute = attrs[start + 6] == 'x';
					Dest.UnixAttributes.OtherRead = attrs[start + 7] == 'r';
					Dest.UnixAttributes.OtherWrite = attrs[start + 8] == 'w';
					Dest.UnixAttributes.OtherExecute = attrs[start + 9] == 'x';
				}
				else
				{
					// Any other length is parsed as a number and stored as the raw attribute
					// value; -1 serves as the parse-failure marker, and in that case the defaults
					// above remain.
					long rawMode = ValueUtilities.ParseLongOrDefault(attrs, -1L);
					if (rawMode != -1L)
					{
						Dest.UnixAttributes.RawAttributes = (uint) rawMode;
					}
				}
			}
		}
		
		/// <summary>
		/// Fills the entry from a ZIP directory entry: it classifies the encryption, copies the
		/// signature data and the attribute text, and finally marks the entry read-only.
		/// </summary>
		public void AssignFile(SBArcZip.TElZipArchiveDirectoryEntry Source)
		{
			ArchivedFile2 self = this;
			FilePath = Source.Path;
			ModifiedTime = Source.FileDateModified;
			FileSize = (long) Source.FileSize;
			CompressedFileSize = (long) Source.CompressedSize;
			IsDirectory = Source.IsDirectory;
			EncryptionAlgorithm = "";
			KeyLength = 0u;
			if (Source.Encrypted)
			{
				if (Source.WinZipEncryption)
				{
					EncryptionKind = 3;
					KeyLength = Source.WinZipAesKeySize;
				}
				else if (Source.StrongEncryption)
				{
					EncryptionKind = 4;
					// Algorithm name and key length are filled only when the strong-encryption
					// info has been loaded; otherwise they stay empty and 0.
					if (Source.StrongEncryptionInfoLoaded)
					{
						EncryptionAlgorithm = AlgorithmConverter.GetAlgorithmName(Source.StrongEncryptionInfo.EncryptionAlgorithm);
						KeyLength = Source.StrongEncryptionInfo.KeyLength;
					}
				}
				else
				{
					EncryptionKind = 2;
				}
			}
			else
			{
				EncryptionKind = 1;
			}
			IsSigned = Source.Signed;
			SignatureCount = Source.SignatureCount;
			self.CopyZipAttrsFrom(Source);
			IsReadOnly = true;
		}


		/// <summary>
		/// Encryption and signature fields are reset to the unencrypted, unsigned values rather
		/// than read from Source.
		/// </summary>
		public void AssignFile(SBArcTar.TElTarArchiveDirectoryEntry Source)
		{
			FilePath = Source.Path;
			ModifiedTime = Source.FileDateModified;
			FileSize = (long) Source.FileSize;
			CompressedFileSize = (long) Source.CompressedSize;
			IsDirectory = Source.IsDirectory;
			EncryptionKind = 1;
			EncryptionAlgorithm = "";
			KeyLength = 0u;
			IsSigned = false;
			SignatureCount = 0;
			IsReadOnly = true;
		}


		/// <summary>
		/// Compressed size is set to 0 rather than read from Source.
		/// </summary>
		public void AssignFile(SBArcGZip.TElGZipFileAttributes Source)
		{
			FilePath = Source.FileName;
			ModifiedTime = Source.ModifyTime;
			FileSize = Source.FileSize;
			CompressedFileSize = 0L;
			IsDirectory = false;
			EncryptionKind = 1;
			EncryptionAlgorithm = "";
			KeyLength = 0u;
			IsSigned = false;
			SignatureCount = 0;
			IsReadOnly = true;
		}
		
		/// <summary>
		/// The entry name comes from ArchiveName, not from the reader; an empty archive name gives
		/// "temp.extracted".
		/// </summary>
		public void AssignFile(SBArcBZip2.TElBZip2Reader Source, string ArchiveName)
		{
			if (SBStrUtils.__Global.StringIsEmpty(ArchiveName))
			{
				FilePath = "temp.extracted";
			}
			else
			{
				// The name is cut at the first ".bz2" found after position 0, and ".extracted" is
				// added if no extension remains: "data.txt.bz2" becomes "data.txt", and
				// "backup.bz2" becomes "backup.extracted".
				int extensionIndex = SBStrUtils.__Global.StringIndexOf(ArchiveName, ".bz2");
				if (extensionIndex > 0)
				{
					FilePath = SBStrUtils.__Global.StringRemove(ArchiveName, extensionIndex);
				}
				else
				{
					FilePath = ArchiveName;
				}
				if (SBStrUtils.__Global.SBExtractFileExt(FilePath) == "")
				{
					FilePath += ".extracted";
				}
			}
			CompressedFileSize = Source.CompressedSize;
			IsDirectory = false;
			EncryptionKind = 1;
			EncryptionAlgorithm = "";
			KeyLength = 0u;
			IsSigned = false;
			SignatureCount = 0;
			IsReadOnly = true;
		}
		
		/// <summary>
		/// Decides whether the entry's data should be refreshed from the disk file, reading and
		/// caching the disk file's modification time if it is not yet known.
		/// </summary>
		public bool ShouldUpdateFromDisk(bool compareTimes)
		{
			DateTime createTime = default(DateTime);
			DateTime modifyTime = default(DateTime);
			DateTime accessTime = default(DateTime);
			// Any non-zero data source counts as needing an update before the disk path is even
			// checked.
			if (DataSourceKind != 0)
			{
				return true;
			}
			if (SBStrUtils.__Global.StringIsEmpty(DiskFilePath))
			{
				return false;
			}
			// The disk time is read once and cached; a FileGetTimes result other than 0 leaves it
			// empty, so the next call tries again.
			if (SBDateUtils.__Global.IsEmptyDateTime(DiskModifiedTime))
			{
				SBDiskFSAdapter.TElDiskFileSystemAdapter adapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
				try
				{
					if (adapter.FileGetTimes(DiskFilePath, ref createTime, ref modifyTime, ref accessTime) == 0)
					{
						DiskModifiedTime = modifyTime;
					}
				}
				finally
				{
					object disposable = adapter;
					ValueUtilities.DisposeAndNull(ref disposable);
					adapter = (SBDiskFSAdapter.TElDiskFileSystemAdapter) disposable;
				}
			}
			// Without compareTimes the result is true; with it, the disk file must be strictly
			// newer than ModifiedTime, so equal times give false.
			return !(compareTimes && !SBDateUtils.__Global.DateTimeAfter(DiskModifiedTime, ModifiedTime));
		}
		
		/// <summary>
		/// Takes a writable entry out of its owner list, or only marks a read-only one for removal.
		/// </summary>
		public void ScheduleRemoval()
		{
			// Read-only entries are only given action 3; a writable entry without an owner list is
			// left unchanged.
			if (IsReadOnly)
			{
				CurrentAction = 3;
			}
			else if (OwnerList != null)
			{
				// ForceWrite is raised only around the Remove call and is reset in finally even if
				// Remove throws; SetActionType checks it to skip its folder cascade.
				OwnerList.ForceWrite = true;
				try
				{
					OwnerList.Remove(this);
				}
				finally
				{
					OwnerList.ForceWrite = false;
				}
			}
		}
		
		public override CloneableItem NewInstance()
		{
			CloneableItem item = new ArchivedFile2();
			return item;
		}
		
		/// <summary>
		/// Copies every field, including the owner list reference; a source of another type is
		/// passed to ThrowInvalidObjectType first.
		/// </summary>
		public override void CopyFrom(CloneableItem source)
		{
			if (!(source is ArchivedFile2))
			{
				ValueUtilities.ThrowInvalidObjectType();
			}
			ArchivedFile2 other = source as ArchivedFile2;
			OwnerList = other.OwnerList;
			FilePath = other.FilePath;
			ModifiedTime = other.ModifiedTime;
			FileSize = other.FileSize;
			CompressedFileSize = other.CompressedFileSize;
			IsDirectory = other.IsDirectory;
			EncryptionKind = other.EncryptionKind;
			EncryptionAlgorithm = other.EncryptionAlgorithm;
			KeyLength = other.KeyLength;
			IsSigned = other.IsSigned;
			SignatureCount = other.SignatureCount;
			DiskFilePath = other.DiskFilePath;
			DiskModifiedTime = other.DiskModifiedTime;
			DataSourceKind = other.DataSourceKind;
			CurrentAction = other.CurrentAction;
			ExtendedAttributes = other.ExtendedAttributes;
			ActionRulesEnabled = other.ActionRulesEnabled;
			IsArchiveOpen = other.IsArchiveOpen;
			IsReadOnly = other.IsReadOnly;
		}
		
		public string GetDirectoryName()
		{
			string result = SBStrUtils.__Global.ZipPathCutLastComponent(FilePath);
			return result;
		}
		
		public string GetFileName()
		{
			string result = SBStrUtils.__Global.ZipPathLastComponent(FilePath);
			return result;
		}
		
		/// <summary>
		/// A value equal to the current name is accepted even on a read-only entry; otherwise the
		/// directory part is kept and only the last path component is replaced.
		/// </summary>
		public void SetFileName(string value)
		{
			ArchivedFile2 self = this;
			if (!SBStrUtils.__Global.StringEquals(value, self.GetFileName(), true))
			{
				if (IsReadOnly)
				{
					ValueUtilities.ThrowWithCode(1048580, "Cannot modify file in archive");
				}
				else
				{
					FilePath = SBStrUtils.__Global.ZipPathConcatenate(self.GetDirectoryName(), value);
				}
			}
		}
		
		public string GetFullPath()
		{
			string result = FilePath;
			return result;
		}
		
		public string GetModifiedTimeText()
		{
			string result = ValueUtilities.FormatDateTime(ModifiedTime);
			return result;
		}
		
		public void SetModifiedTimeText(string value)
		{
			if (IsReadOnly)
			{
				ValueUtilities.ThrowWithCode(1048580, "Cannot modify file in archive");
			}
			else
			{
				ModifiedTime = ValueUtilities.ParseDateTime(value);
			}
		}
		
		public long GetSize()
		{
			long result = FileSize;
			return result;
		}
		
		public long GetCompressedSize()
		{
			long result = CompressedFileSize;
			return result;
		}
		
		public bool GetIsFolder()
		{
			bool result = IsDirectory;
			return result;
		}
		
		public bool GetIsModifiable()
		{
			bool result = !IsReadOnly;
			return result;
		}
		
		public int GetEncryptionType()
		{
			int result = EncryptionKind;
			return result;
		}
		
		public string GetEncryptionAlgorithmName()
		{
			string result = EncryptionAlgorithm;
			return result;
		}
		
		/// <summary>
		/// KeyLength is unsigned, and the cast to int keeps the value for ordinary key sizes.
		/// </summary>
		public int GetKeySize()
		{
			int result = (int) KeyLength;
			return result;
		}
		
		public bool GetHasSignature()
		{
			bool result = IsSigned;
			return result;
		}
		
		public int GetSignatures()
		{
			int result = SignatureCount;
			return result;
		}
		
		public string GetDiskPath()
		{
			string result = DiskFilePath;
			return result;
		}
		
		public void SetDiskPath(string value)
		{
			DiskFilePath = value;
		}
		
		public int GetDataSource()
		{
			int result = DataSourceKind;
			return result;
		}
		
		/// <summary>
		/// Accepts only 0, 1 and 2; any other value throws before the field changes.
		/// </summary>
		public void SetDataSource([LabelAttribute("FileDataSource")] int value)
		{
			int source = value;
			int valid;
			if ((((source != 0) && (source != 1)) && (source != 2)))
			{
				valid = 0;
			}
			else
			{
				valid = 1;
			}
			if (valid == 0)
			{
				ValueUtilities.ThrowWithCode(40894468, "Unsupported source");
			}
			DataSourceKind = value;
		}
		
		public int GetActionType()
		{
			int result = CurrentAction;
			return result;
		}
		
		/// <summary>
		/// Checks the value against 0 to 5, then, when ActionRulesEnabled is set, against the
		/// archive state: an open archive allows only 4 and 5, a closed one forbids 4 and 5, and on
		/// a closed archive a writable entry allows only 0.
		/// </summary>
		public void SetActionType([LabelAttribute("ArchiveActionType")] int value)
		{
			bool known = (value == 0) || (value == 1) || (value == 2) || (value == 3) || (value == 4) || (value == 5);
			if (!known)
			{
				ValueUtilities.ThrowWithCode(40894469, "Unsupported action");
			}
			if (ActionRulesEnabled)
			{
				if (IsArchiveOpen && ((value == 0) || (value == 1) || (value == 2) || (value == 3)))
				{
					ValueUtilities.ThrowWithCode(40894469, "Unsupported action");
				}
				if (!IsArchiveOpen && ((value == 4) || (value == 5)))
				{
					ValueUtilities.ThrowWithCode(40894469, "Unsupported action");
				}
				if (!IsArchiveOpen && !IsReadOnly && ((value == 1) || (value == 2) || (value == 3)))
				{
					ValueUtilities.ThrowWithCode(40894469, "Unsupported action");
				}
			}
			// Setting the current value again does nothing more, so the folder cascade runs only
			// when the action changes to 3.
			if (CurrentAction != value)
			{
				CurrentAction = value;
				if ((value == 3) && IsDirectory && (OwnerList != null))
				{
					// The cascade is skipped while the owner list is removing an entry.
					if (OwnerList.ForceWrite)
					{
						return;
					}
					// The trailing separator keeps a sibling such as "docs2" from matching the
					// folder "docs".
					string folderPrefix = SBStrUtils.__Global.ZipPathNormalizeSlashes(FilePath + "\\");
					for (int index = 0; index < OwnerList.Count; index++)
					{
						ArchivedFile2 child = OwnerList.GetItem3(index);
						if (SBStrUtils.__Global.StringStartsWith(child.FullPath, folderPrefix))
						{
							// A writable child is removed from OwnerList and later entries shift
							// down, so the index steps back to revisit the same slot, while a
							// read-only child stays and is only marked. With [docs, docs/a,
							// docs/b] and docs/a writable, index 1 removes docs/a and drops to 0,
							// and the loop's increment brings it back to 1, which is now docs/b.
							int nextIndex = index;
							if (!child.IsReadOnly)
							{
								nextIndex--;
							}
							child.ScheduleRemoval();
							index = nextIndex;
						}
					}
				}
			}
		}
		
		public string GetExtendedAttributes()
		{
			string result = ExtendedAttributes;
			return result;
		}
		
		public void SetExtendedAttributes(string value)
		{
			ExtendedAttributes = value;
		}
		
		/// <summary>
		/// New entries start writable, with action 1, encryption kind 0 and empty dates, unlike
		/// entries filled by AssignFile.
		/// </summary>
		public ArchivedFile2() : base()
		{
			OwnerList = null;
			FilePath = "";
			ModifiedTime = SBDateUtils.__Global.EmptyDateTime();
			FileSize = 0L;
			CompressedFileSize = 0L;
			IsDirectory = false;
			EncryptionKind = 0;
			EncryptionAlgorithm = "";
			KeyLength = 0u;
			IsSigned = false;
			SignatureCount = 0;
			DiskFilePath = "";
			ExtendedAttributes = "";
			DiskModifiedTime = SBDateUtils.__Global.EmptyDateTime();
			DataSourceKind = 0;
			CurrentAction = 1;
			ActionRulesEnabled = false;
			IsArchiveOpen = false;
			IsReadOnly = false;
		}
		
		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}
		
		/// <summary>
		/// The properties from here on forward to the matching Get and Set methods, so those
		/// methods' checks also apply to property access.
		/// </summary>
		public string FullPath
		{
			get
			{
				ArchivedFile2 self = this;
				return self.GetFullPath();
			}
		}
		
		public string DirectoryName
		{
			get
			{
				ArchivedFile2 self = this;
				return self.GetDirectoryName();
			}
		}
		
		public string FileName
		{
			get
			{
				ArchivedFile2 self = this;
				return self.GetFileName();
			}
			set
			{
				ArchivedFile2 self = this;
				self.SetFileName(value);
			}
		}
		
		public string ModifiedTimeText
		{
			get
			{
				ArchivedFile2 self = this;
				return self.GetModifiedTimeText();
			}
			set
			{
				ArchivedFile2 self = this;
				self.SetModifiedTimeText(value);
			}
		}
		
		public long Size
		{
			get
			{
				ArchivedFile2 self = this;
				return self.GetSize();
			}
		}
		
		public long CompressedSize
		{
			get
			{
				ArchivedFile2 self = this;
				return self.GetCompressedSize();
			}
		}
		
		public bool IsFolder
		{
			get
			{
				ArchivedFile2 self = this;
				return self.GetIsFolder();
			}
		}
		
		public bool IsModifiable
		{
			get
			{
				ArchivedFile2 self = this;
				return self.GetIsModifiable();
			}
		}
		
		[LabelAttribute("ArchiveEncryptionType")]
		public int EncryptionType
		{
			get
			{
				ArchivedFile2 self = this;
				return self.GetEncryptionType();
			}
		}
		
		public string EncryptionAlgorithmName
		{
			get
			{
				ArchivedFile2 self = this;
				return self.GetEncryptionAlgorithmName();
			}
		}
		
		public int KeySize
		{
			get
			{
				ArchivedFile2 self = this;
				return self.GetKeySize();
			}
		}
		
		public bool HasSignature
		{
			get
			{
				ArchivedFile2 self = this;
				return self.GetHasSignature();
			}
		}
		
		public int Signatures
		{
			get
			{
				ArchivedFile2 self = this;
				return self.GetSignatures();
			}
		}
		
		public string DiskPath
		{
			get
			{
				ArchivedFile2 self = this;
				return self.GetDiskPath();
			}
			set
			{
				ArchivedFile2 self = this;
				self.SetDiskPath(value);
			}
		}
		
		[LabelAttribute("FileDataSource")]
		public int DataSource
		{
			get
			{
				ArchivedFile2 self = this;
				return self.GetDataSource();
			}
			set
			{
				ArchivedFile2 self = this;
				self.SetDataSource(value);
			}
		}
		
		[LabelAttribute("ArchiveActionType")]
		public int ActionType
		{
			get
			{
				ArchivedFile2 self = this;
				return self.GetActionType();
			}
			set
			{
				ArchivedFile2 self = this;
				self.SetActionType(value);
			}
		}
	}
	/// <summary>
	/// Typed collection whose CreateInstance and CreateItem supply an ExternalCryptoList and
	/// ExternalCryptoSettings items for the base collection to use.
	/// </summary>
	[ClassInfoAttribute("ExternalCryptoList", "ExternalCrypto")]
	public class ExternalCryptoList : ObjectCollection, System.Collections.IList
	{
		public override ObjectCollection CreateInstance()
		{
			ObjectCollection list = new ExternalCryptoList();
			return list;
		}
		
		public override CloneableItem CreateItem()
		{
			CloneableItem item = new ExternalCryptoSettings();
			return item;
		}
		
		/// <summary>
		/// Casts the base item at index; an item of another type makes the cast throw.
		/// </summary>
		public ExternalCryptoSettings GetEntry(int index)
		{
			ExternalCryptoList self = this;
			ExternalCryptoSettings entry = (ExternalCryptoSettings) self.GetItem(index);
			return entry;
		}
		
		public ExternalCryptoList() : base()
		{
		}
		
		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}
		
		/// <summary>
		/// Rejects other collection types before the base class copies the items.
		/// </summary>
		public override void CopyFrom(ObjectCollection source)
		{
			if (!(source is ExternalCryptoList))
			{
				ValueUtilities.ThrowInvalidObjectType();
			}
			base.CopyFrom(source);
		}
		
		/// <summary>
		/// IndexerName exposes this read-only indexer under the name CryptoEntry to other .NET
		/// languages.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CryptoEntry")]
		public ExternalCryptoSettings this[int index]
		{
			get
			{
				ExternalCryptoList self = this;
				return self.GetEntry(index);
			}
		}
	}
}
