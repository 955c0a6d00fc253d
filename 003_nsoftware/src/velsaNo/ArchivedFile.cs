using System;

#pragma warning disable 219, 168
namespace velsaNo
{
	/// <summary>
	/// File as stored in an archive.
	/// </summary>
	[aJ("ArchivedFile", 8705, "")]
	public class ArchivedFile : aw
	{
		/// <summary>
		/// Owner collection, if any.
		/// </summary>
		protected internal Jsa FOwner;

		/// <summary>
		/// File path within archive.
		/// </summary>
		protected internal string FPath;

		/// <summary>
		/// Last modification time.
		/// </summary>
		protected internal DateTime FModificationTime;

		/// <summary>
		/// File size (uncompressed).
		/// </summary>
		protected internal long FSize;

		/// <summary>
		/// File size (compressed).
		/// </summary>
		protected internal long FCompressedSize;

		/// <summary>
		/// Flag indicating whether this file is a directory.
		/// </summary>
		protected internal bool FDirectory;

		/// <summary>
		/// Encryption method applied to file.
		/// </summary>
		protected internal int FEncryptionType;

		/// <summary>
		/// Encryption algorithm used.
		/// </summary>
		protected internal string FEncryptionAlgorithm;

		/// <summary>
		/// Size of encryption key used (in bits).
		/// </summary>
		protected internal uint FEncryptionKeyBits;

		/// <summary>
		/// Flag indicating whether embedded signatures are present for this file.
		/// </summary>
		protected internal bool FSigned;

		/// <summary>
		/// Number of signatures.
		/// </summary>
		protected internal int FSignatureCount;

		/// <summary>
		/// Disk file path, associated with this file, if any.
		/// </summary>
		protected internal string FDiskPath;

		/// <summary>
		/// Last modification time of disk file. Used for the purpose of change tracking.
		/// </summary>
		protected internal DateTime FDiskFileTime;

		/// <summary>
		/// Source to read file data from during add/replace/extract operations.
		/// </summary>
		protected internal int FDataSource;

		/// <summary>
		/// Action that should be done to this file.
		/// </summary>
		protected internal int FAction;

		/// <summary>
		/// Unix attributes associated with the file, if any, or an empty string.
		/// </summary>
		protected internal string FAttributes;

		/// <summary>
		/// Flag that indicates that file supports partial extraction (e.g. ZIP64-enabled
		/// files, and unlike BZip2 archives containing single file).
		/// </summary>
		protected internal bool FSupportsPartialExtraction;

		/// <summary>
		/// Flag indicating that nested archives are ignored, just like ordinary files.
		/// </summary>
		protected internal bool FIgnoreNestedArchives;

		/// <summary>
		/// Flag showing that this instance describes existing file.
		/// </summary>
		protected internal bool FExisting;

		/// <summary>
		/// Loads Unix attributes from ZIP directory entry.
		/// </summary>
		protected internal void LoadAttributesFromZipEntry(SBArcZip.TElZipArchiveDirectoryEntry entry)
		{
			FAttributes = "";
			// Only compatibility values 0 and 3 are turned into text; for any other value
			// FAttributes stays an empty string.
			if (entry.FileAttributesCompatibility == 0)
			{
				FAttributes = "dos:";

				// System Attributes.
				if (entry.Attributes.ReadOnly) FAttributes += "readonly;";
				if (entry.Attributes.Hidden) FAttributes += "hidden;";
				if (entry.Attributes.System) FAttributes += "system;";
				if (entry.Attributes.VolumeLabel) FAttributes += "volumeLabel;";
				if (entry.Attributes.Directory) FAttributes += "directory;";
				if (entry.Attributes.Archive) FAttributes += "archive;";
				// Drops the trailing ';' left by the last flag. Length 4 is the bare "dos:"
				// prefix, which is kept as is, e.g. "dos:hidden;archive;" becomes
				// "dos:hidden;archive".
				if (FAttributes.Length > 4) FAttributes = SBStrUtils.__Global.StringSubstring(FAttributes, 0, FAttributes.Length - 1);
			}
			else
				if (entry.FileAttributesCompatibility == 3)
				{
					// The result is a 10-character mode string after the prefix: one type
					// character and then rwx for owner, group and other, e.g. "unix:drwxr-x---".
					FAttributes = "unix:";
					if (entry.UnixAttributes.FileType == SBArcZip.TSBZipUnixFileType.uftDirectory) FAttributes += "d";
					else FAttributes += "-";
					if (entry.UnixAttributes.OwnerRead) FAttributes += "r";
					else FAttributes += "-";
					if (entry.UnixAttributes.OwnerWrite) FAttributes += "w";
					else FAttributes += "-";
					if (entry.UnixAttributes.OwnerExecute) FAttributes += "x";
					else FAttributes += "-";
					if (entry.UnixAttributes.GroupRead) FAttributes += "r";
					else FAttributes += "-";
					if (entry.UnixAttributes.GroupWrite) FAttributes += "w";
					else FAttributes += "-";
					if (entry.UnixAttributes.GroupExecute) FAttributes += "x";
					else FAttributes += "-";
					if (entry.UnixAttributes.OtherRead) FAttributes += "r";
					else FAttributes += "-";
					if (entry.UnixAttributes.OtherWrite) FAttributes += "w";
					else FAttributes += "-";
					if (entry.UnixAttributes.OtherExecute) FAttributes += "x";
					else FAttributes += "-";
				}
		}

		/// <summary>
		/// Stores Unix attributes to ZIP directory entry.
		/// </summary>
		protected internal void SaveAttributesToZipEntry(SBArcZip.TElZipArchiveDirectoryEntry entry)
		{
			string s = aT.b(FAttributes);
			// Null or empty attributes leave the entry exactly as it was loaded or created.
			if (s == null || s.Length == 0) return;

			if (SBStrUtils.__Global.StringStartsWith(s, "dos:"))
			{
				// DOS attributes.
				entry.FileAttributesCompatibility = 0;

				// Every flag is cleared first, so only the names listed in the string end up set.
				entry.Attributes.ReadOnly = false;
				entry.Attributes.Hidden = false;
				entry.Attributes.System = false;
				entry.Attributes.VolumeLabel = false;
				entry.Attributes.Directory = false;
				entry.Attributes.Archive = false;

				s = aT.xJ(s, aT.f() + 4);
				s = aT.b(s);
				// Commas, spaces, colons and line breaks are all treated like ';', so "readonly,
				// hidden" and "readonly;hidden" mean the same thing.
				s = SBStrUtils.__Global.StringReplace(s, ",", ";");
				s = SBStrUtils.__Global.StringReplace(s, " ", ";");
				s = SBStrUtils.__Global.StringReplace(s, ":", ";");
				s = SBStrUtils.__Global.StringReplace(s, "\r", ";");
				s = SBStrUtils.__Global.StringReplace(s, "\n", ";");

				string[] attr = aT.H(s, ';', true);
				int count = (attr != null) ? attr.Length : 0;
				int last = count - 1;
				int i = 0;
				// The loop runs only when the split gave at least one part; last is raised by one
				// so the loop stops once i reaches count.
				if (i <= last)
				{
					last++;
					do
					{
						s = aT.b(attr[i]);
						if (aT.EW(s, "readonly")) entry.Attributes.ReadOnly = true;
						else if (aT.EW(s, "hidden")) entry.Attributes.Hidden = true;
						else if (aT.EW(s, "system")) entry.Attributes.System = true;
						else if (aT.EW(s, "volumeLabel")) entry.Attributes.VolumeLabel = true;
						else if (aT.EW(s, "directory")) entry.Attributes.Directory = true;
						else if (aT.EW(s, "archive")) entry.Attributes.Archive = true;
						i++;
					} while (!(i == last));
				}
			}
			else
				if (SBStrUtils.__Global.StringStartsWith(s, "unix:"))
				{
					// Unix attributes.
					entry.FileAttributesCompatibility = 3;

					// These defaults (regular file, all permissions granted) remain whenever the
					// string is neither a 10-character mode string nor a number that aT.xx can
					// read.
					entry.UnixAttributes.FileType = SBArcZip.TSBZipUnixFileType.uftRegularFile;
					entry.UnixAttributes.OwnerRead = true;
					entry.UnixAttributes.OwnerWrite = true;
					entry.UnixAttributes.OwnerExecute = true;
					entry.UnixAttributes.GroupRead = true;
					entry.UnixAttributes.GroupWrite = true;
					entry.UnixAttributes.GroupExecute = true;
					entry.UnixAttributes.OtherRead = true;
					entry.UnixAttributes.OtherWrite = true;
					entry.UnixAttributes.OtherExecute = true;

					s = aT.xJ(s, aT.f() + 5);
					s = aT.b(s);
					// Exactly 10 characters are read as a mode string; the first character only
					// picks directory ('d') or regular file, and any character other than the
					// expected letter clears that permission.
					if (s != null && s.Length == 10)
					{
						if (s[aT.f()] == 'd') entry.UnixAttributes.FileType = SBArcZip.TSBZipUnixFileType.uftDirectory;
						entry.UnixAttributes.OwnerRead = s[aT.f() + 1] == 'r';
						entry.UnixAttributes.OwnerWrite = s[aT.f() + 2] == 'w';
						entry.UnixAttributes.OwnerExecute = s[aT.f() + 3] == 'x';
						entry.UnixAttributes.GroupRead = s[aT.f() + 4] == 'r';
						entry.UnixAttributes.GroupWrite = s[aT.f() + 5] == 'w';
						entry.UnixAttributes.GroupExecute = s[aT.f() + 6] == 'x';
						entry.UnixAttributes.OtherRead = s[aT.f() + 7] == 'r';
						entry.UnixAttributes.OtherWrite = s[aT.f() + 8] == 'w';
						entry.UnixAttributes.OtherExecute = s[aT.f() + 9] == 'x';
					}
					else
					{
						// Anything that is not 10 characters long is read as a number and stored
						// as the raw attribute bits; -1 means it could not be read, and then the
						// defaults stay.
						long unixAttrs = aT.xx(s, -1L);
						if (unixAttrs != -1)
						{
							entry.UnixAttributes.RawAttributes = (uint)unixAttrs;
						}
					}
				}
		}

		/// <summary>
		/// Initializes item with ZIP file entry.
		/// </summary>
		public void LoadFromZipEntry(SBArcZip.TElZipArchiveDirectoryEntry entry)
		{
			FPath = entry.Path;
			FModificationTime = entry.FileDateModified;
			// The ZIP sizes are cast to long, so a value above long.MaxValue would turn negative.
			FSize = (long)entry.FileSize;
			FCompressedSize = (long)entry.CompressedSize;
			FDirectory = entry.IsDirectory;
			FEncryptionAlgorithm = "";
			FEncryptionKeyBits = 0;
			// WinZip AES is checked before strong encryption, so an entry that reports both is
			// loaded as type 3.
			if (entry.Encrypted)
				if (entry.WinZipEncryption)
				{
					  FEncryptionType = 3;
					  FEncryptionKeyBits = entry.WinZipAesKeySize;
				}
				else if (entry.StrongEncryption)
				{
					FEncryptionType = 4;
					// Without loaded strong-encryption info, the algorithm stays "" and the key
					// size stays 0, even though the type is 4.
					if (entry.StrongEncryptionInfoLoaded)
					{
						FEncryptionAlgorithm = JsX.q(entry.StrongEncryptionInfo.EncryptionAlgorithm);
						FEncryptionKeyBits = entry.StrongEncryptionInfo.KeyLength;
					}
				}
				else FEncryptionType = 2; //legacy ZIP encryption
			else
				FEncryptionType = 1; //no encryption

			  FSigned = entry.Signed;
			  FSignatureCount = entry.SignatureCount;

			LoadAttributesFromZipEntry(entry);
			FExisting = true;
		}

		/// <summary>
		/// Initializes item with TAR file entry.
		/// </summary>
		public void LoadFromTarEntry(SBArcTar.TElTarArchiveDirectoryEntry entry)
		{
			FPath = entry.Path;
			FModificationTime = entry.FileDateModified;
			FSize = (long)entry.FileSize;
			FCompressedSize = (long)entry.CompressedSize;
			FDirectory = entry.IsDirectory;

				// TAR doesn't have encryption.
			FEncryptionType = 1;
			FEncryptionAlgorithm = "";
			FEncryptionKeyBits = 0;

			// TAR doesn't have signatures.
			FSigned = false;
			FSignatureCount = 0;

			FExisting = true;
		}

		/// <summary>
		/// Initializes item with GZip file attributes.
		/// </summary>
		public void LoadFromGZipAttributes(SBArcGZip.TElGZipFileAttributes attributes)
		{
			FPath = attributes.FileName;
			FModificationTime = attributes.ModifyTime;
			FSize = attributes.FileSize;
			// A GZip entry always reports a compressed size of 0 here.
			FCompressedSize = 0;
			FDirectory = false;

				// GZip doesn't have encryption.
			FEncryptionType = 1;
			FEncryptionAlgorithm = "";
			FEncryptionKeyBits = 0;

			// GZip doesn't have signatures.
			FSigned = false;
			FSignatureCount = 0;

			FExisting = true;
		}

		/// <summary>
		/// Initializes item with BZip2 reader.
		/// </summary>
		public void LoadFromBZip2Reader(SBArcBZip2.TElBZip2Reader reader, string archiveName)
		{
			// BZip2 doesn't store filename, so we're trying to guess it.
			if (SBStrUtils.__Global.StringIsEmpty(archiveName))
				FPath = "temp.extracted";
			else
			{
				// Only an occurrence after the first character is cut off, and everything from it
				// on is removed, e.g. "data.bz2" gives "data", which has no extension and then
				// becomes "data.extracted".
				int i = SBStrUtils.__Global.StringIndexOf(archiveName, ".bz2");
				if (i > 0)
					FPath = SBStrUtils.__Global.StringRemove(archiveName, i);
				else
					FPath = archiveName;
				if (SBStrUtils.__Global.SBExtractFileExt(FPath) == "")
					FPath = string.Concat(FPath, ".extracted");
			}
			// The uncompressed size is not set here, so FSize keeps its earlier value, 0 on a new
			// object.
			FCompressedSize = reader.CompressedSize;
			FDirectory = false;

				// BZip2 doesn't have encryption or signatures.
			FEncryptionType = 1;
			FEncryptionAlgorithm = "";
			FEncryptionKeyBits = 0;
			FSigned = false;
			FSignatureCount = 0;

			FExisting = true;
		}

		/// <summary>
		/// Compares local file item with its actual disk-based counterpart and determines if it is modified.
		/// </summary>
		/// <param name="checkTime">Check date-time stamp?</param>
		public bool IsModified(bool checkTime)
		{
			DateTime CreationTime = new DateTime();
			DateTime ModificationTime = new DateTime();
			DateTime LastChangeTime = new DateTime();

			bool result = true;

			// If we are not checking diskfiles, then no need to compare times.
			if (FDataSource != 0) return result;

			// No linked diskfile, so there is nothing to compare.
			if (SBStrUtils.__Global.StringIsEmpty(FDiskPath))
			{
				result = false;
				return result;
			}

			// First time the information is loaded, file item remembers file modification time.
			if (SBDateUtils.__Global.IsEmptyDateTime(FDiskFileTime))
			{
				SBDiskFSAdapter.TElDiskFileSystemAdapter fsHelper = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
				try
				{
					if (fsHelper.FileGetTimes(FDiskPath, ref CreationTime, ref ModificationTime, ref LastChangeTime) == 0)
						FDiskFileTime = ModificationTime;
				}
				finally
				{
					object obj = fsHelper;
					aT.j(ref obj);
					fsHelper = (SBDiskFSAdapter.TElDiskFileSystemAdapter)obj;
				}
			}

			// If the disk file is not newer than the archived one, the item is not modified.
			if (checkTime && !SBDateUtils.__Global.DateTimeAfter(FDiskFileTime, FModificationTime))
				result = false;
			return result;
		}

		/// <summary>
		/// Removes file item from its parent owner, or marks it to be removed on Save().
		/// </summary>
		public void Remove()
		{
			// An item already in the archive is only marked with action 3 and dropped on Save();
			// new items leave the collection at once.
			if (FExisting)
			{
				SetAction(3);
				return;
			}

			// If item is not committed, it is safe to free it.
			if (FOwner != null)
			{
				// J stays set for the whole removal and is cleared in finally, so SetAction on
				// this owner skips the child cascade during it, even if Remove throws.
				FOwner.J = true;
				try
				{
					FOwner.Remove(this);
				}
				finally
				{
					FOwner.J = false;
				}
				return;
			}
		}

		// TElPersistent implementation 
		public override aw xV()
		{
			return new ArchivedFile();
		}

		// TElPersistent implementation 
		public override void ES(aw source)
		{
			// aT.c() is called for a source of another type; if it returns, the following cast
			// throws InvalidCastException.
			if (!(source is ArchivedFile))
				aT.c();
			// This copy shares the owner collection with the source but is not added to it.
			FOwner = ((ArchivedFile)source).FOwner;
			FPath = ((ArchivedFile)source).FPath;
			FModificationTime = ((ArchivedFile)source).FModificationTime;
			FSize = ((ArchivedFile)source).FSize;
			FCompressedSize = ((ArchivedFile)source).FCompressedSize;
			FDirectory = ((ArchivedFile)source).FDirectory;
			FEncryptionType = ((ArchivedFile)source).FEncryptionType;
			FEncryptionAlgorithm = ((ArchivedFile)source).FEncryptionAlgorithm;
			FEncryptionKeyBits = ((ArchivedFile)source).FEncryptionKeyBits;
			FSigned = ((ArchivedFile)source).FSigned;
			FSignatureCount = ((ArchivedFile)source).FSignatureCount;
			FDiskPath = ((ArchivedFile)source).FDiskPath;
			FDiskFileTime = ((ArchivedFile)source).FDiskFileTime;
			FDataSource = ((ArchivedFile)source).FDataSource;
			FAction = ((ArchivedFile)source).FAction;
			FAttributes = ((ArchivedFile)source).FAttributes;
			FSupportsPartialExtraction = ((ArchivedFile)source).FSupportsPartialExtraction;
			FIgnoreNestedArchives = ((ArchivedFile)source).FIgnoreNestedArchives;
			FExisting = ((ArchivedFile)source).FExisting;
		}

		/// <summary>
		/// File path, without last path component.
		/// </summary>
		public string GetFolder()
		{
			return SBStrUtils.__Global.ZipPathCutLastComponent(FPath);
		}

		/// <summary>
		/// Last component of file path.
		/// </summary>
		public string GetFileName()
		{
			return SBStrUtils.__Global.ZipPathLastComponent(FPath);
		}

		/// <summary>
		/// Last component of file path.
		/// </summary>
		public void SetFileName(string value)
		{
			// Names that differ only in letter case are treated as the same, so changing only the
			// case of a name does nothing, even for an existing item.
			if (!SBStrUtils.__Global.StringEquals(value, GetFileName(), true))
			{
				if (FExisting)
				{
					aT.Ed(0x100004, "Cannot modify file in archive");
				}
				else
				{
					FPath = SBStrUtils.__Global.ZipPathConcatenate(GetFolder(), value);
				}
			}
		}

		/// <summary>
		/// Whole file name (including path within archive).
		/// </summary>
		public string GetPath()
		{
			return FPath;
		}

		/// <summary>
		/// Last modification time.
		/// </summary>
		public string GetModificationTime()
		{
			return aT.U(FModificationTime);
		}

		/// <summary>
		/// Last modification time.
		/// </summary>
		public void SetModificationTime(string value)
		{
			if (FExisting)
			{
				aT.Ed(0x100004, "Cannot modify file in archive");
			}
			else
			{
				FModificationTime = aT.e(value);
			}
		}

		/// <summary>
		/// File size.
		/// </summary>
		public long GetSize()
		{
			return FSize;
		}

		/// <summary>
		/// File size, when compressed.
		/// </summary>
		public long GetCompressedSize()
		{
			return FCompressedSize;
		}

		/// <summary>
		/// True if item describes a directory (not a file).
		/// </summary>
		public bool GetDirectory()
		{
			return FDirectory;
		}

		/// <summary>
		/// True if this file is newly added.
		/// </summary>
		public bool GetNewFile()
		{
			return !FExisting;
		}

		/// <summary>
		/// Encryption method applied to file.
		/// </summary>
		public int GetEncryptionType()
		{
			return FEncryptionType;
		}

		/// <summary>
		/// Encryption algorithm used.
		/// </summary>
		public string GetEncryptionAlgorithm()
		{
			return FEncryptionAlgorithm;
		}

		/// <summary>
		/// Encryption key bits.
		/// </summary>
		public int GetEncryptionKeyBits()
		{
			return (int)FEncryptionKeyBits;
		}

		/// <summary>
		/// True if file is digitally signed.
		/// </summary>
		public bool GetSigned()
		{
			return FSigned;
		}

		/// <summary>
		/// Number of signatures.
		/// </summary>
		public int GetSignatureCount()
		{
			return FSignatureCount;
		}

		/// <summary>
		/// Physical storage location for file data during add or extract operations, if any.
		/// </summary>
		public string GetDiskPath()
		{
			return FDiskPath;
		}

		/// <summary>
		/// Physical storage location for file data during add or extract operations, if any.
		/// </summary>
		public void SetDiskPath(string value)
		{
			FDiskPath = value;
		}

		/// <summary>
		/// Source of operation data to get during add, or copy to during extract.
		/// </summary>
		public int GetDataSource()
		{
			return FDataSource;
		}

		public void SetDataSource([ar("FileDataSource")] int value)
		{
			// Only data sources 0, 1 and 2 are accepted; the value is checked before it is stored.
			if ((value != 0) && (value != 1) && (value != 2))
				aT.Ed(0x02700004, "Unsupported source");

			FDataSource = value;
		}

		/// <summary>
		/// Action to perform upon Save().
		/// </summary>
		public int GetAction()
		{
			return FAction;
		}

		/// <summary>
		/// Action to perform upon Save().
		/// </summary>
		public void SetAction([ar("ArchiveActionType")] int value)
		{
			// Only actions 0 to 5 are accepted; every other value is rejected before any of the
			// other checks.
			if ((value != 0) && (value != 1) && (value != 2) && (value != 3) && (value != 4) && (value != 5))
				aT.Ed(0x02700005, "Unsupported action");

			// Check for action unsupported by archive type
			if (FSupportsPartialExtraction)
			{
				// Items that allow partial extraction fall into two groups: with nested archives
				// ignored, only actions 4 and 5 are allowed; otherwise 0 to 3 are allowed.
				if (FIgnoreNestedArchives && ((value == 0) || (value == 1) || (value == 2) || (value == 3)))
					aT.Ed(0x02700005, "Unsupported action");

				if (!FIgnoreNestedArchives && ((value == 4) || (value == 5)))
					aT.Ed(0x02700005, "Unsupported action");

				// Actions 1, 2 and 3 apply only to items that already exist in the archive; a new
				// item of this kind may take action 0 only.
				if (!FIgnoreNestedArchives && !FExisting && ((value == 1) || (value == 2) || (value == 3)))
					aT.Ed(0x02700005, "Unsupported action");
			}


			// The child cascade runs only when the action actually changes, so setting 3 twice
			// does not walk the collection again.
			if (FAction != value)
			{
				FAction = value;

				// We need to care of directories - they can "include" some child items.
				if ((value == 3) && FDirectory && (FOwner != null))
				{
					// J is set while Remove() takes an item out of the owner, so a cascade started
					// then returns at once instead of walking the collection again.
					if (FOwner.J) return;
					int i = 0;
					// The owner's count is re-read each pass because Remove() can delete
					// non-existing children from the collection while this loop runs.
					while (i < FOwner.get_Count())
					{
						// The trailing separator makes only true descendants match: "dir\" matches
						// "dir\a.txt" but not "dir2\a.txt".
						if (SBStrUtils.__Global.StringStartsWith(FOwner.ku(i).get_Path(), SBStrUtils.__Global.ZipPathNormalizeSlashes(string.Concat(FPath, "\\"))))
						{
							// Recursively mark all child items to be removed
							int j = i;
							// Remove() on a new child takes it out of the collection, so the index
							// steps back one and the item that shifted into slot i is not skipped;
							// an existing child is only marked, so the index moves on.
							if (!(FOwner.ku(i).FExisting)) j--;
							FOwner.ku(i).Remove();
							i = j;
						}
						i++;
					}
				}
			}
		}

		/// <summary>
		/// Unix attributes associated with the file, if any, or an empty string.
		/// </summary>
		public string GetAttributes()
		{
			return FAttributes;
		}

		/// <summary>
		/// Unix attributes associated with the file, if any, or an empty string.
		/// </summary>
		public void SetAttributes(string value)
		{
			FAttributes = value;
		}

		/// <summary>
		/// Constructor of class.
		/// </summary>
		public ArchivedFile()
		  : base()
		{
			// Nested item is linked to parent collection
			FOwner = null;

			// Path within the archive
			FPath = "";

			// Last file modification time
			FModificationTime = SBDateUtils.__Global.EmptyDateTime();

			// File size (uncompressed)
			FSize = 0;

			// File size (compressed)
			FCompressedSize = 0;

			// Flag indicating whether item is a directory
			FDirectory = false;

			// Encryption method applied to item
			FEncryptionType = 0;

			// Encryption algorithm used
			FEncryptionAlgorithm = "";

			// Size of encrypted key used
			FEncryptionKeyBits = 0;

			// Flag indicating whether item is signed
			FSigned = false;

			// Number of signatures
			FSignatureCount = 0;

			// Disk path for associated file
			FDiskPath = "";

			// Unix attributes associated with the file
			FAttributes = "";

			// Timestamp of file, when diskfile information is loaded
			FDiskFileTime = SBDateUtils.__Global.EmptyDateTime();

			// Data source to read file data from
			FDataSource = 0;

			// Action that should be performed on save
			FAction = 1;

			// Supports partial extraction
			FSupportsPartialExtraction = false;

			// Nested archives should be treated as ordinary file
			FIgnoreNestedArchives = false;

			// Uninitialized by default
			FExisting = false;
		}

		public override void xC()
		{
			base.xC();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string get_Path()
		{
			ArchivedFile _this = this;
			return _this.GetPath();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string get_Folder()
		{
			ArchivedFile _this = this;
			return _this.GetFolder();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string get_FileName()
		{
			ArchivedFile _this = this;
			return _this.GetFileName();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string get_ModificationTime()
		{
			ArchivedFile _this = this;
			return _this.GetModificationTime();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public long get_Size()
		{
			ArchivedFile _this = this;
			return _this.GetSize();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool get_Directory()
		{
			ArchivedFile _this = this;
			return _this.GetDirectory();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool get_NewFile()
		{
			ArchivedFile _this = this;
			return _this.GetNewFile();
		}

		[ar("ArchiveEncryptionType")]
		public int EncryptionType
		{
			[System.Runtime.CompilerServices.SpecialName]
			get
			{
				{
					ArchivedFile _this = this;
					return _this.GetEncryptionType();
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string get_DiskPath()
		{
			ArchivedFile _this = this;
			return _this.GetDiskPath();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void set_DiskPath(string value)
		{
			ArchivedFile _this = this;
			_this.SetDiskPath(value);
		}

		[ar("FileDataSource")]
		public int DataSource
		{
			[System.Runtime.CompilerServices.SpecialName]
			get
			{
				{
					ArchivedFile _this = this;
					return _this.GetDataSource();
				}
			}
			[System.Runtime.CompilerServices.SpecialName]
			set
			{
				{
					ArchivedFile _this = this;
					_this.SetDataSource(value);
				}
			}
		} // DataSource

		[ar("ArchiveActionType")]
		public int Action
		{
			[System.Runtime.CompilerServices.SpecialName]
			get
			{
				{
					ArchivedFile _this = this;
					return _this.GetAction();
				}
			}
			[System.Runtime.CompilerServices.SpecialName]
			set
			{
				{
					ArchivedFile _this = this;
					_this.SetAction(value);
				}
			}
		}

	}

}
