/*
 * Reads and writes the Zip64 end-of-central-directory record: its fixed fields, an optional
 * second-layout block of compression, encryption and hash fields, and trailing extensible data.
 * Loading is incremental. Load asks for 8 bytes, DataAvailable reads the body length from them and
 * raises the byte target, and once the spool holds that many bytes BodyLoaded parses the fields.
 * Save lays out the same record, with its leading signature, in the shared FInputSpool, writes it
 * through DoWrite and then empties the spool. Assign and AssignTo copy every field between two
 * instances of this type.
 */
using System;
using SBZipUtils;
using SBUtils;
using SBBufferUtils;

namespace SBZipEntities {
	/// <summary>
	/// Loaded offsets are 4 lower than saved ones because the loaded spool starts at the 8-byte
	/// size field, while the saved buffer starts with the 4-byte signature.
	/// </summary>
	public class TElZip64EndOfCentralDirectory : TElZipEntity
	{
	
	
		// Protected
		protected internal uint FStructureVersion;
		protected internal uint FVersionMadeBy;
		protected internal uint FVersionToExtract;
		protected internal uint FDiskNumber;
		protected internal uint FCentralDirStartDisk;
		protected internal ulong FEntriesOnDiskCount;
		protected internal ulong FEntriesCount;
		protected internal ulong FCentralDirSize;
		protected internal ulong FCentralDirOffset;
	
		// V2
		protected internal uint FCompressionMethod;
		protected internal ulong FCompressedSize;
		protected internal ulong FOriginalSize;
		protected internal uint FEncryptionAlgorithm;
		protected internal uint FKeyLength;
		protected internal uint FEncryptionFlags;
		protected internal uint FHashAlgorithm;
		/// <summary>
		/// Its length is stored as a 16-bit count, so saving writes only the low 16 bits of the
		/// length.
		/// </summary>
		protected internal byte[] FHash;
	
		/// <summary>
		/// Bytes that follow the fixed fields, and the hash in layout 2. They are kept unparsed.
		/// </summary>
		protected internal byte[] FExtensibleData;
	
	
		/// <summary>
		/// Counts the 56 fixed bytes of the layout-1 record plus any extensible data, treating null
		/// as empty.
		/// </summary>
		protected internal override uint GetBodySize() {
			uint Result = 56;
			Result = Result + (uint) (((FExtensibleData) ==  null ? (0) : ((System.Int64)FExtensibleData.Length)));
			return Result;
		}
	
		/// <summary>
		/// Runs once the spool holds the 8-byte size plus BD body bytes. BD counts only the bytes
		/// after the size field.
		/// </summary>
		protected internal override void BodyLoaded() {
			ulong BD;
			BD = SBZipUtils.__Global.BufferToUINT64(FInputSpool,  0);
			FVersionMadeBy = SBZipUtils.__Global.BufferToUINT16(FInputSpool,  8);
			FVersionToExtract = SBZipUtils.__Global.BufferToUINT16(FInputSpool,  10);
			FDiskNumber = SBZipUtils.__Global.BufferToUINT32(FInputSpool,  12);
			FCentralDirStartDisk = SBZipUtils.__Global.BufferToUINT32(FInputSpool,  16);
			FEntriesOnDiskCount = SBZipUtils.__Global.BufferToUINT64(FInputSpool,  20);
			FEntriesCount = SBZipUtils.__Global.BufferToUINT64(FInputSpool,  28);
			FCentralDirSize = SBZipUtils.__Global.BufferToUINT64(FInputSpool,  36);
			FCentralDirOffset = SBZipUtils.__Global.BufferToUINT64(FInputSpool,  44);
			// A VersionToExtract of 62 or more switches to layout 2, which needs at least 72 body
			// bytes for the fixed and second-layout fields.
			if (FVersionToExtract >= 62) {
				FStructureVersion = 2;
				if (BD < 72) {
					throw new SBZipUtils.EElZipError("Invalid ZIP packet");
				}
	
				FCompressionMethod = SBZipUtils.__Global.BufferToUINT16(FInputSpool,  52);
				FCompressedSize = SBZipUtils.__Global.BufferToUINT64(FInputSpool,  54);
				FOriginalSize = SBZipUtils.__Global.BufferToUINT64(FInputSpool,  62);
				FEncryptionAlgorithm = SBZipUtils.__Global.BufferToUINT16(FInputSpool,  70);
				FKeyLength = SBZipUtils.__Global.BufferToUINT16(FInputSpool,  72);
				FEncryptionFlags = SBZipUtils.__Global.BufferToUINT16(FInputSpool,  74);
				FHashAlgorithm = SBZipUtils.__Global.BufferToUINT16(FInputSpool,  76);
	
				uint HashLen;
				HashLen = SBZipUtils.__Global.BufferToUINT16(FInputSpool,  78);
				// The declared hash length must fit in the body. For example, BD = 100 with
				// HashLen = 20 leaves 100 - 72 - 20 = 8 bytes of extensible data, starting at 80 +
				// 20 = 100.
				if (BD < HashLen + 72) {
					throw new SBZipUtils.EElZipError("Invalid ZIP packet");
				}
				SBUtils.__Global.SetLength(ref FHash, (int) (HashLen));
				SBBufferUtils.__Global.SBMove(FInputSpool,  80, FHash,  0, (int) (HashLen));
				// If no bytes remain after the hash, FExtensibleData keeps its previous value.
				if (BD > 72 + HashLen) {
					SBUtils.__Global.SetLength(ref FExtensibleData, (int) (BD - 72 - HashLen));
					SBBufferUtils.__Global.SBMove(FInputSpool,  (int) (80 + HashLen), FExtensibleData,  0, (int) (BD - 72 - HashLen));
				}
			  }
			else {
				FStructureVersion = 1;
				// Layout-1 extensible data starts right after the fixed fields at spool offset 52.
				// For example, BD = 50 yields 6 bytes.
				if (BD > 44) {
					SBUtils.__Global.SetLength(ref FExtensibleData, (int) (BD - 44));
					SBBufferUtils.__Global.SBMove(FInputSpool,  52, FExtensibleData,  0, (int) (BD - 44));
				}
			}
	
			// The base handler is called only after every field is set.
			base.BodyLoaded();
		}
	
		/// <summary>
		/// Defaults describe an empty single-disk layout-1 record with made-by and extract versions
		/// of 45. The arrays start empty rather than null.
		/// </summary>
		public TElZip64EndOfCentralDirectory() {
			FStructureVersion = 1;
			FVersionMadeBy = 45;
			FVersionToExtract = 45;
			FDiskNumber = 0;
			FCentralDirStartDisk = 0;
			FEntriesOnDiskCount = 0;
			FEntriesCount = 0;
			FCentralDirSize = 0;
			FCentralDirOffset = 0;
			FExtensibleData = SBUtils.__Global.EmptyArray();
			FCompressionMethod = 0;
			FCompressedSize = 0;
			FOriginalSize = 0;
			FEncryptionAlgorithm = 0;
			FKeyLength = 0;
			FEncryptionFlags = 0;
			FHashAlgorithm = 0;
			FHash = SBUtils.__Global.EmptyArray();
		}
	
		public override void Destroy() {
			SBUtils.__Global.ReleaseArray(ref FHash);
			SBUtils.__Global.ReleaseArray(ref FExtensibleData);
			base.Destroy();
		}
	
		/// <summary>
		/// The base state is assigned before the type check, so a mismatched Source throws only
		/// after base.Assign has run. The arrays come from CloneArray rather than by sharing the
		/// source's references.
		/// </summary>
		public override void Assign(TElZipEntity Source) {
			base.Assign(Source);
			if (!(Source is TElZip64EndOfCentralDirectory)) {
				throw new SBZipUtils.EElZipError("Invalid type cast");
			}
			FStructureVersion = (Source as TElZip64EndOfCentralDirectory).FStructureVersion;
			FVersionMadeBy = (Source as TElZip64EndOfCentralDirectory).FVersionMadeBy;
			FVersionToExtract = (Source as TElZip64EndOfCentralDirectory).FVersionToExtract;
			FDiskNumber = (Source as TElZip64EndOfCentralDirectory).FDiskNumber;
			FCentralDirStartDisk = (Source as TElZip64EndOfCentralDirectory).FCentralDirStartDisk;
			FEntriesOnDiskCount = (Source as TElZip64EndOfCentralDirectory).FEntriesOnDiskCount;
			FEntriesCount = (Source as TElZip64EndOfCentralDirectory).FEntriesCount;
			FCentralDirSize = (Source as TElZip64EndOfCentralDirectory).FCentralDirSize;
			FCentralDirOffset = (Source as TElZip64EndOfCentralDirectory).FCentralDirOffset;
			FExtensibleData = SBBufferUtils.__Global.CloneArray((Source as TElZip64EndOfCentralDirectory).FExtensibleData);
			FCompressionMethod = (Source as TElZip64EndOfCentralDirectory).FCompressionMethod;
			FCompressedSize = (Source as TElZip64EndOfCentralDirectory).FCompressedSize;
			FOriginalSize = (Source as TElZip64EndOfCentralDirectory).FOriginalSize;
			FEncryptionAlgorithm = (Source as TElZip64EndOfCentralDirectory).FEncryptionAlgorithm;
			FKeyLength = (Source as TElZip64EndOfCentralDirectory).FKeyLength;
			FEncryptionFlags = (Source as TElZip64EndOfCentralDirectory).FEncryptionFlags;
			FHashAlgorithm = (Source as TElZip64EndOfCentralDirectory).FHashAlgorithm;
			FHash = SBBufferUtils.__Global.CloneArray((Source as TElZip64EndOfCentralDirectory).FHash);
		}
	
		/// <summary>
		/// Delegates to Dest.Assign, so the field list is maintained in one place.
		/// </summary>
		public override void AssignTo(TElZipEntity Dest) {
			if (!(Dest is TElZip64EndOfCentralDirectory)) {
				throw new SBZipUtils.EElZipError("Invalid type cast");
			}
			(Dest as TElZip64EndOfCentralDirectory).Assign(this);
		}
	
	
		// Loads the Zip64 end of central directory record from the specified user source
		public override void Load(object UserData) {
			base.Load(UserData);
			// The 8 bytes are the 64-bit body length that DataAvailable reads first.
			FBytesNeeded = 8;
		}
	
		// Saves the Zip64 end of central directory record to the specified user destination
		public override void Save(object UserData) {
			ulong BD;
			// The total buffer size is 84 fixed bytes plus hash and extensible data for layout 2,
			// or 56 plus extensible data for layout 1. Null arrays count as zero.
			if (FStructureVersion == 2) {
				BD = (ulong) (long) (84 + (((FHash) ==  null ? (0) : ((System.Int64)FHash.Length))) + (((FExtensibleData) ==  null ? (0) : ((System.Int64)FExtensibleData.Length))));
			 } else {
				BD = (ulong) (long)(56 + (((FExtensibleData) ==  null ? (0) : ((System.Int64)FExtensibleData.Length))));
			}
			SBUtils.__Global.SetLength(ref FInputSpool, (int) (BD));
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool,  0, 0x06064B50);
			// The stored size excludes the 4-byte signature and the 8-byte size field itself. For
			// example, layout 1 with no extensible data gives BD = 56 and a stored size of 44.
			SBZipUtils.__Global.UINT64ToBuffer(ref FInputSpool,  4, BD - 12);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool,  12, FVersionMadeBy);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool,  14, FVersionToExtract);
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool,  16, FDiskNumber);
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool,  20, FCentralDirStartDisk);
			SBZipUtils.__Global.UINT64ToBuffer(ref FInputSpool,  24, FEntriesOnDiskCount);
			SBZipUtils.__Global.UINT64ToBuffer(ref FInputSpool,  32, FEntriesCount);
			SBZipUtils.__Global.UINT64ToBuffer(ref FInputSpool,  40, FCentralDirSize);
			SBZipUtils.__Global.UINT64ToBuffer(ref FInputSpool,  48, FCentralDirOffset);
			// Layout 2 writes the second-layout fields and the 16-bit hash length, then the hash
			// at 84, with extensible data right after it.
			if (FStructureVersion == 2) {
				SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool,  56, FCompressionMethod);
				SBZipUtils.__Global.UINT64ToBuffer(ref FInputSpool,  58, FCompressedSize);
				SBZipUtils.__Global.UINT64ToBuffer(ref FInputSpool,  66, FOriginalSize);
				SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool,  74, FEncryptionAlgorithm);
				SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool,  76, FKeyLength);
				SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool,  78, FEncryptionFlags);
				SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool,  80, FHashAlgorithm);
				SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool,  82, (uint) (((FHash) ==  null ? (0) : ((System.Int64)FHash.Length))));
				SBBufferUtils.__Global.SBMove(FHash,  0, FInputSpool,  84, (FHash) ==  null ? (0) : FHash.Length);
				SBBufferUtils.__Global.SBMove(FExtensibleData,  0, FInputSpool,  84 + ((FHash) ==  null ? (0) : FHash.Length), (FExtensibleData) ==  null ? (0) : FExtensibleData.Length);
			  } else {
				SBBufferUtils.__Global.SBMove(FExtensibleData,  0, FInputSpool,  56, (FExtensibleData) ==  null ? (0) : FExtensibleData.Length);
			}
			// The spool holds the outgoing record only until DoWrite returns, then it is emptied
			// so it can be reused for loading.
			DoWrite(FInputSpool, 0, (FInputSpool) ==  null ? (0) : FInputSpool.Length);
			SBUtils.__Global.SetLength(ref FInputSpool, 0);
		}
	
		/// <summary>
		/// Acts only when the spool exactly reaches the current target, so the size check and the
		/// body parse happen on separate calls.
		/// </summary>
		public override void DataAvailable() {
			base.DataAvailable();
			if (FDataInSpool == FBytesNeeded) {
				if (FBytesNeeded == 8) {
					ulong BD;
					BD = SBZipUtils.__Global.BufferToUINT64(FInputSpool,  0);
					// A body length outside 44 to 65536 is rejected before any body bytes are
					// awaited. 44 is the smallest layout-1 body.
					if ((BD < 44) || (BD > 65536)) {
						throw new SBZipUtils.EElZipError("Invalid ZIP packet");
					}
					// For example, BD = 44 raises the target from 8 to 52. BD is never zero here,
					// so this inner check fails on the same call, and BodyLoaded runs when a later
					// call brings the spool to 52 bytes.
					FBytesNeeded = (uint) (FBytesNeeded + BD);
				}
	
				if (FBytesNeeded == FDataInSpool) {
					BodyLoaded();
				}
			}
		}
	
	   // Published
		public uint StructureVersion {  get { return FStructureVersion; }  set { FStructureVersion = value; }  }
		public uint VersionMadeBy {  get { return FVersionMadeBy; }  set { FVersionMadeBy = value; }  }
		public uint VersionToExtract {  get { return FVersionToExtract; }  set { FVersionToExtract = value; }  }
		public uint DiskNumber {  get { return FDiskNumber; }  set { FDiskNumber = value; }  }
		public uint CentralDirStartDisk {  get { return FCentralDirStartDisk; }  set { FCentralDirStartDisk = value; }  }
		public ulong EntriesOnDiskCount {  get { return FEntriesOnDiskCount; }  set { FEntriesOnDiskCount = value; }  }
		public ulong EntriesCount {  get { return FEntriesCount; }  set { FEntriesCount = value; }  }
		public ulong CentralDirSize {  get { return FCentralDirSize; }  set { FCentralDirSize = value; }  }
		public ulong CentralDirOffset {  get { return FCentralDirOffset; }  set { FCentralDirOffset = value; }  }
		/// <summary>
		/// The getter returns the stored array itself, and the setter keeps the caller's array as
		/// given.
		/// </summary>
		public byte[] ExtensibleData {  get { return FExtensibleData; }  set { FExtensibleData = value; }  }
		public uint CompressionMethod {  get { return FCompressionMethod; }  set { FCompressionMethod = value; }  }
		public ulong CompressedSize {  get { return FCompressedSize; }  set { FCompressedSize = value; }  }
		public ulong OriginalSize {  get { return FOriginalSize; }  set { FOriginalSize = value; }  }
		public uint EncryptionAlgorithm {  get { return FEncryptionAlgorithm; }  set { FEncryptionAlgorithm = value; }  }
		public uint KeyLength {  get { return FKeyLength; }  set { FKeyLength = value; }  }
		public uint EncryptionFlags {  get { return FEncryptionFlags; }  set { FEncryptionFlags = value; }  }
		public uint HashAlgortihm {  get { return FHashAlgorithm; }  set { FHashAlgorithm = value; }  }
		/// <summary>
		/// Save writes the length of the assigned Hash into a 16-bit field, and Load reads at most
		/// that many bytes back.
		/// </summary>
		public byte[] Hash {  get { return FHash; }  set { FHash = value; }  }
	}

}
