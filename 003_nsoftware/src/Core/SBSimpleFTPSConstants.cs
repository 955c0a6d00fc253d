/*
 * Defines the FTP constant sets (error codes, service ids, file types, listing formats, security
 * flags and channel mode), converts between the FTP file-type integers and TSBSftpFileType, and
 * keeps a slot-reusing cache of listing data. ListingCache stores CacheEntry2 slots in one
 * ArrayList guarded by a shared resource that the constructor takes from a pool. Every public
 * cache method enters that write lock and leaves it in a finally block. SetEntry fills the first
 * free slot or appends a new one, GetListeners finds a live slot by key and path, FreeEntry marks
 * a slot free and removes it only when the list exceeds MaxEntries, and ClearEntries disposes
 * everything.
 */
using SBUtils;
using SBSharedResource;
using SBLists;
using SBSftpCommon;


namespace Core {
	public class FtpErrorCodes {
    /// <summary>
    /// Refers to SB_ERROR_FTP_FIRST declared below; C# const fields may reference later ones, so
    /// this code equals the first code in the range.
    /// </summary>
    public const int SB_ERROR_FTP_UNSUPPORTED_FILE_OPERATION = SB_ERROR_FTP_FIRST;
    
    
    /// <summary>
    /// First and last are equal, so the FTP range holds exactly one code, matching the single
    /// message registered in FtpErrorRegistration.
    /// </summary>
    public const int SB_ERROR_FTP_FIRST = 0x1200001;
    public const int SB_ERROR_FTP_LAST = 0x1200001;
    }
}

namespace Core {
	public class FtpServiceIds {
		/// <summary>
		/// Each id below is the base plus a fixed offset, e.g. the server id is 0x400 + 5 = 0x405,
		/// so changing the base shifts them all.
		/// </summary>
		public const int SB_SA_ID_FTP_BASE = 0x400;
		public const int SB_SA_ID_FTP_CLIENT = SB_SA_ID_FTP_BASE + 1;
		public const int SB_SA_ID_FTP_LISTENTRY = SB_SA_ID_FTP_BASE + 2;
		public const int SB_SA_ID_FTP_USER = SB_SA_ID_FTP_BASE + 3;
		public const int SB_SA_ID_FTP_USER_MANAGER = SB_SA_ID_FTP_BASE + 4;

		public const int SB_SA_ID_FTP_SERVER = SB_SA_ID_FTP_BASE + 5;
	}
}

namespace Core {
	/// <summary>
	/// FTP file type
	/// </summary>

	[ClassName("FtpFileType")]
	public class FtpFileType {
		public const int Unknown = 0;
		public const int Directory = 1;
		public const int File = 2;
		public const int Symlink = 3;
		public const int Special = 4;
		/// <summary>
		/// The two reserved values have no case in FtpFileTypeConverter, so they fall into its
		/// default branches: GetFileType(5) yields ftUnknown, and converting that back gives 0
		/// (Unknown), not 5.
		/// </summary>
		public const int Reserved5 = 5;
		public const int Reserved6 = 6;
		public const int Socket = 7;
		public const int CharDevice = 8;
		public const int BlockDevice = 9;
		public const int Fifo = 10;
	}
}

namespace Core {
	/// <summary>
	/// FTP entry format
	/// </summary>

	[ClassName("FtpFileFormat")]
	public class FtpFileFormat {
		public const int Unspecified = 0;
		public const int Unix = 1;
		public const int Windows = 2;
		public const int Mlsd = 3;
	}
}

namespace Core {
	/// <summary>
	/// Conversion to/from <see cref="TSBSftpFileType">TSBSftpFileType</see>.
	/// </summary>
	public class FtpFileTypeConverter {
		/// <summary>
		/// Maps an FtpFileType integer to the SFTP enum one case at a time; any value outside the
		/// listed cases, such as 6 or -1, becomes ftUnknown instead of throwing.
		/// </summary>
		public static TSBSftpFileType GetFileType(int Value) {
			TSBSftpFileType Result = default(TSBSftpFileType);
			switch (Value) {
				case (int)Core.FtpFileType.File:
					Result = TSBSftpFileType.ftFile;
					break;
				case (int)Core.FtpFileType.Directory:
					Result = TSBSftpFileType.ftDirectory;
					break;
				case (int)Core.FtpFileType.Symlink:
					Result = TSBSftpFileType.ftSymblink;
					break;
				case (int)Core.FtpFileType.Special:
					Result = TSBSftpFileType.ftSpecial;
					break;
				case (int)Core.FtpFileType.Unknown:
					Result = TSBSftpFileType.ftUnknown;
					break;
				case (int)Core.FtpFileType.Socket:
					Result = TSBSftpFileType.ftSocket;
					break;
				case (int)Core.FtpFileType.CharDevice:
					Result = TSBSftpFileType.ftCharDevice;
					break;
				case (int)Core.FtpFileType.BlockDevice:
					Result = TSBSftpFileType.ftBlockDevice;
					break;
				case (int)Core.FtpFileType.Fifo:
					Result = TSBSftpFileType.ftFIFO;
					break;
				default:
					Result = TSBSftpFileType.ftUnknown;
					break;
			}
			return Result;
		}

		/// <summary>
		/// Inverse of GetFileType for the nine named cases; any other enum member returns 0, the
		/// Unknown value.
		/// </summary>
		public static int SetFileType(TSBSftpFileType Value) {
			int Result = 0;
			switch (Value) {
				case TSBSftpFileType.ftFile:
					Result = (int)Core.FtpFileType.File;
					break;
				case TSBSftpFileType.ftDirectory:
					Result = (int)Core.FtpFileType.Directory;
					break;
				case TSBSftpFileType.ftSymblink:
					Result = (int)Core.FtpFileType.Symlink;
					break;
				case TSBSftpFileType.ftSpecial:
					Result = (int)Core.FtpFileType.Special;
					break;
				case TSBSftpFileType.ftUnknown:
					Result = (int)Core.FtpFileType.Unknown;
					break;
				case TSBSftpFileType.ftSocket:
					Result = (int)Core.FtpFileType.Socket;
					break;
				case TSBSftpFileType.ftCharDevice:
					Result = (int)Core.FtpFileType.CharDevice;
					break;
				case TSBSftpFileType.ftBlockDevice:
					Result = (int)Core.FtpFileType.BlockDevice;
					break;
				case TSBSftpFileType.ftFIFO:
					Result = (int)Core.FtpFileType.Fifo;
					break;
				default:
					Result = 0;
					break;
			}
			return Result;
		}
	}

	internal class FtpErrorRegistration {
		/// <summary>
		/// One message for the one-code range; RegisterErrors passes the same code as both range
		/// start and range end.
		/// </summary>
		public static readonly string[] ErrorMessages = {"Unsupported file operation"};
		public static void RegisterErrors() {
			SBErrors.__Global.RegisterErrors(ErrorMessages, FtpErrorCodes.SB_ERROR_FTP_UNSUPPORTED_FILE_OPERATION, FtpErrorCodes.SB_ERROR_FTP_UNSUPPORTED_FILE_OPERATION);
		}
	}

	/// <summary>
	/// Security options.
	/// </summary>

	[ClassName("FtpSecurityOption")]
	public class FtpSecurityOption {
		/// <summary>
		/// Values are distinct powers of two, so options combine with bitwise OR, e.g. ExplicitSsl
		/// | DataChannelProtection = 0x6, and are tested with AND.
		/// </summary>
		public const int ImplicitSsl = 0x00000001;
		public const int ExplicitSsl = 0x00000002;
		public const int DataChannelProtection = 0x00000004;
		public const int ClientCertificate = 0x00000008;
		public const int ServerValidation = 0x00000010;
		public const int ReservedFlag = 0x00000020;
	}
}

namespace Core {
	/// <summary>
	/// Specifies whether FTP is active or passive.
	/// </summary>

	[ClassName("FtpActiveChannel")]
	public class FtpActiveChannel {
		public const int Passive = 0;
		public const int Active = 1;
	}
}

namespace Core {
    public class ListingCache : DisposableBase {
		/// <summary>
		/// Holds CacheEntry2 slots; freed slots stay in the list for reuse until FreeEntry trims
		/// them.
		/// </summary>
		protected internal ArrayList FAllocatedArrays;
		/// <summary>
		/// Lock shared by all public methods; taken from the pool in the constructor and released
		/// in DisposeManaged.
		/// </summary>
		protected internal TElSharedResource FSharedResource;
		protected internal void EnterWrite() {
			FSharedResource.WaitToWrite();
		}

		protected internal void ExitWrite() {
			FSharedResource.Done();
		}

		public ListingCache() {
			FAllocatedArrays = new ArrayList();
			FSharedResource = SBSharedResource.__Global.SharedResourcePool().Acquire();
			LimitValue = 100;
		}

		public override void DisposeManaged() {
			ListingCache self = this;
			// Clearing must come before FSharedResource is released, since ClearEntries takes that
			// lock.
			self.ClearEntries();
			object list = FAllocatedArrays;
			ValueUtilities.DisposeAndNull(ref list);
			FAllocatedArrays = list as ArrayList;
			SBSharedResource.__Global.SharedResourcePool().NeoReleaseAndNil(ref FSharedResource);
		}

		public void SetEntry(long key, string path, FtpListEntryData data) {
			ListingCache self = this;
			self.EnterWrite();
			try {
				CacheEntry2 entry = null;
				// Only looks for a free slot; an existing live slot with the same key and path is
				// not replaced, so two calls with equal key and path leave two live slots and
				// GetListeners returns the earlier one.
				int last = FAllocatedArrays.Count - 1;
				for(int i = 0; i <= last; i++) {
					if ((FAllocatedArrays[i] as CacheEntry2).IsFree) {
						entry = FAllocatedArrays[i] as CacheEntry2;
						break;
					}
				}
				if (entry != null) {
					entry.IsFree = false;
					entry.Key = key;
					entry.Path = path;
					// A reused slot keeps its FtpListEntryData object and copies the new data into
					// it; with null data that object is disposed, so the slot holds no listing.
					if (data != null) {
						if (entry.Listeners == null) {
							entry.Listeners = new FtpListEntryData();
						}
						entry.Listeners.CopyFrom(data);
					} else if (entry.Listeners != null) {
						FtpListEntryData obj = entry.Listeners;
						object tmp = obj;
						ValueUtilities.DisposeAndNull(ref tmp);
						 entry.Listeners = tmp as FtpListEntryData;
					}
				} else {
					// No free slot: the list grows by one, which can take it past MaxEntries,
					// because trimming happens only in FreeEntry.
					entry = new CacheEntry2();
					entry.Owner = this;
					entry.IsFree = false;
					entry.Key = key;
					entry.Path = path;
					entry.Listeners = new FtpListEntryData();
					entry.Listeners.CopyFrom(data);
					FAllocatedArrays.Add(entry);
				}
			} finally {
				self.ExitWrite();
			}
		}
		/// <summary>
		/// Only the first match by key and path among slots not marked free is returned. The
		/// result is the cache's own object, not a copy, so it can be disposed by a later FreeEntry
		/// or ClearEntries.
		/// </summary>
		public FtpListEntryData GetListeners(long key, string path) {
			ListingCache self = this;
			// Takes the same exclusive lock as the mutating methods, so lookups wait for writers
			// and for each other.
			self.EnterWrite();
			try {
				CacheEntry2 entry = null;
				int last = FAllocatedArrays.Count - 1;
				for(int i = 0; i <= last; i++) {
					if (!(FAllocatedArrays[i] as CacheEntry2).IsFree && ((FAllocatedArrays[i] as CacheEntry2).Key == key) && SBStrUtils.__Global.StringEquals((FAllocatedArrays[i] as CacheEntry2).Path, path)) {
						entry = FAllocatedArrays[i] as CacheEntry2;
						break;
					}
				}
				if (entry != null) {
					return entry.Listeners;
				} else {
					return null;
				}
			} finally {
				self.ExitWrite();
			}
		}

		public void FreeEntry(long key, string path) {
			ListingCache self = this;
			self.EnterWrite();
			try {
				int last = FAllocatedArrays.Count - 1;
				for(int i = 0; i <= last; i++) {
					// Unlike GetListeners, this match ignores IsFree, and only the first matching
					// slot is touched.
					if (((FAllocatedArrays[i] as CacheEntry2).Key == key) && SBStrUtils.__Global.StringEquals((FAllocatedArrays[i] as CacheEntry2).Path, path)) {
						(FAllocatedArrays[i] as CacheEntry2).IsFree = true;
						// Trimming rule: with MaxEntries 100 and 101 slots, the freed slot's data
						// and the slot itself are disposed and removed, leaving 100; with 100
						// slots the slot is only marked free and kept for reuse.
						if (FAllocatedArrays.Count > LimitValue) {
							if ((FAllocatedArrays[i] as CacheEntry2).Listeners != null) {
								FtpListEntryData obj = (FAllocatedArrays[i] as CacheEntry2).Listeners;
								object tmp = obj;
								ValueUtilities.DisposeAndNull(ref tmp);
								 (FAllocatedArrays[i] as CacheEntry2).Listeners = tmp as FtpListEntryData;
							}
							CacheEntry2 arr = FAllocatedArrays[i] as CacheEntry2;
							object tmpEntry = arr;
							ValueUtilities.DisposeAndNull(ref tmpEntry);
							arr = tmpEntry as CacheEntry2;
							FAllocatedArrays.RemoveAt(i);
						}
						// RemoveAt shifted the later slots down, so the loop stops here instead of
						// continuing against the old bound.
						break;
					}
				}
			} finally {
				self.ExitWrite();
			}
		}

		public void ClearEntries() {
			ListingCache self = this;
			self.EnterWrite();
			try {
				int last = FAllocatedArrays.Count - 1;
				// Disposes every slot, free or not, and then empties the list, so no object
				// earlier returned by GetListeners may be used afterwards.
				for(int i = 0; i <= last; i++) {
					if ((FAllocatedArrays[i] as CacheEntry2).Listeners != null) {
						FtpListEntryData obj = (FAllocatedArrays[i] as CacheEntry2).Listeners;
						object tmp = obj;
						ValueUtilities.DisposeAndNull(ref tmp);
						obj = tmp as FtpListEntryData;
					}
					CacheEntry2 arr = FAllocatedArrays[i] as CacheEntry2;
					object tmpEntry = arr;
					ValueUtilities.DisposeAndNull(ref tmpEntry);
					arr = tmpEntry as CacheEntry2;
				}
				FAllocatedArrays.Clear();
			} finally {
				self.ExitWrite();
			}
		}

		/// <summary>
		/// Slot-count threshold used by FreeEntry; it is not a hard cap, and lowering it does not
		/// shrink the list until later FreeEntry calls remove one slot each.
		/// </summary>
		protected internal int LimitValue;

		public int MaxEntries {
			get { return LimitValue; }
			set { LimitValue = value; }
		}
	}
}

namespace Core {

    /// <summary>
    /// Plain holder for one cache slot; ListingCache reads and writes its properties only while it
    /// holds its lock.
    /// </summary>
    internal class CacheEntry2 {
		protected internal ListingCache OwnerRef;
		protected internal long KeyValue;
		protected internal string PathValue;
		protected internal FtpListEntryData ListenersRef;
		protected internal bool FreeFlag;

		public ListingCache Owner {
			get {
				return OwnerRef;
			}
			set {
				OwnerRef = value;
			}
		}

		public long Key {
			get {
				return KeyValue;
			}
			set {
				KeyValue = value;
			}
		}

		public string Path {
			get {
				return PathValue;
			}
			set {
				PathValue = value;
			}
		}

		public FtpListEntryData Listeners {
			get {
				return ListenersRef;
			}
			set {
				ListenersRef = value;
			}
		}

		/// <summary>
		/// True means the slot holds no live entry, and SetEntry may overwrite its key, path and
		/// data.
		/// </summary>
		public bool IsFree {
			get {
				return FreeFlag;
			}
			set {
				FreeFlag = value;
			}
		}
	};
}
