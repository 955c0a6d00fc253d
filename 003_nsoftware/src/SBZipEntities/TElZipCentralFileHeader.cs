/*
 * Reads and writes one ZIP central directory file header. Loading works in two steps.
 * DataAvailable first waits for the 42-byte fixed part, then for the file name, extra field and
 * comment whose lengths that part gives, and then calls BodyLoaded to decode the fields. Save
 * builds the full record, with its 4-byte signature in front, in FInputSpool, sends it through
 * DoWrite and then empties the spool. The extra field is always rebuilt from FExtensions before
 * its size is measured or written, so FExtensions is the real source of that data.
 */
namespace SBZipEntities {
	using System;
	using SBBufferUtils;
	using SBConstants;
	using SBStrUtils;
	using SBUtils;
	using SBZipUtils;
	
	public class TElZipCentralFileHeader : TElZipEntity {
		protected internal uint FVersionMadeBy;
		protected internal uint FVersionToExtract;
		protected internal uint FGeneralBitFlag;
		protected internal uint FCompressionMethod;
		protected internal uint FLastModFileTime;
		protected internal uint FLastModFileDate;
		protected internal uint FCRC32;
		protected internal uint FCompressedSize;
		protected internal uint FOriginalSize;
		protected internal uint FDiskNumberStart;
		protected internal uint FInternalFileAttributes;
		protected internal uint FExternalFileAttributes;
		protected internal uint FLocalHeaderOffset;
		protected internal byte[] FFileName;
		/// <summary>
		/// Holds the raw extra-field bytes. GetBodySize and Save overwrite it with
		/// FExtensions.Save(), so a value set here directly does not survive a save.
		/// </summary>
		protected internal byte[] FExtraField;
		protected internal byte[] FComment;
		/// <summary>
		/// Created in the constructor with this header as its Owner. It stays the same object for
		/// the header's whole lifetime and is freed only in Destroy.
		/// </summary>
		protected internal TElZipEntityExtensions FExtensions;
		
		/// <summary>
		/// Counts the 42 fixed bytes plus the three variable parts, treating a null array as empty.
		/// As a side effect it first regenerates FExtraField from FExtensions, so the size matches
		/// what Save would write.
		/// </summary>
		protected internal override uint GetBodySize()  {
			uint result = 0;
			FExtraField = FExtensions.Save();
			result = (uint)(42 + (FFileName == null ? 0 : FFileName.Length)
				+ (FExtraField == null ? 0 : FExtraField.Length) + 
				(FComment == null ? 0 : FComment.Length));
			return result;
		}
		
		/// <summary>
		/// The spool holds the record without its signature, so each offset here is 4 less than the
		/// same field's offset in Save.
		/// </summary>
		protected internal override void BodyLoaded()  {
			uint FileNameLen = 0;
			uint ExtraFieldLen = 0;
			uint CommentLen = 0;
			FVersionMadeBy = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 0);
			FVersionToExtract = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 2);
			FGeneralBitFlag = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 4);
			FCompressionMethod = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 6);
			FLastModFileTime = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 8);
			FLastModFileDate = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 10);
			FCRC32 = SBZipUtils.__Global.BufferToUINT32(FInputSpool, 12);
			FCompressedSize = SBZipUtils.__Global.BufferToUINT32(FInputSpool, 16);
			FOriginalSize = SBZipUtils.__Global.BufferToUINT32(FInputSpool, 20);
			FDiskNumberStart = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 30);
			FInternalFileAttributes = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 32);
			FExternalFileAttributes = SBZipUtils.__Global.BufferToUINT32(FInputSpool, 34);
			FLocalHeaderOffset = SBZipUtils.__Global.BufferToUINT32(FInputSpool, 38);
			// The three lengths come from offsets 24, 26 and 28. The parts follow one after
			// another from offset 42. For example, name=8, extra=0, comment=5 puts the name at
			// 42..49 and the comment at 50..54.
			FileNameLen = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 24);
			ExtraFieldLen = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 26);
			CommentLen = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 28);
			SBUtils.__Global.SetLength(ref FFileName, (int) FileNameLen);
			SBUtils.__Global.SetLength(ref FExtraField, (int) ExtraFieldLen);
			SBUtils.__Global.SetLength(ref FComment, (int) CommentLen);
			SBBufferUtils.__Global.SBMove(FInputSpool, (int) 42, FFileName, 0, (int) FileNameLen);
			SBBufferUtils.__Global.SBMove(FInputSpool, (int) (42 + FileNameLen), FExtraField, 0, (int) ExtraFieldLen);
			SBBufferUtils.__Global.SBMove(FInputSpool, (int) (42 + FileNameLen + ExtraFieldLen), FComment, 0, (int) CommentLen);
			// The extensions are parsed from the copied extra field only after the copy is made.
			// base.BodyLoaded then runs once every field is filled.
			FExtensions.LoadFromBuffer(FExtraField, 0, (int) ExtraFieldLen);
			base.BodyLoaded();
		}
		
		/// <summary>
		/// Both version fields start at 10 and every other numeric field starts at zero. The name,
		/// extra field and comment arrays are left unset, and the size and save code treat that as
		/// length 0.
		/// </summary>
		public TElZipCentralFileHeader() : base() {
			FVersionMadeBy = 10;
			FVersionToExtract = 10;
			FGeneralBitFlag = 0;
			FCompressionMethod = 0;
			FLastModFileTime = 0;
			FLastModFileDate = 0;
			FCRC32 = 0;
			FCompressedSize = 0;
			FOriginalSize = 0;
			FDiskNumberStart = 0;
			FInternalFileAttributes = 0;
			FExternalFileAttributes = 0;
			FLocalHeaderOffset = 0;
			FExtensions = new TElZipEntityExtensions();
			FExtensions.Owner = this;
		}
		
		public override void Destroy()  {
			// FreeAndNil takes an object by ref, so the field goes through a temporary and is then
			// written back, which leaves it null.
			object tmpRefParam6278 = FExtensions;
			SBUtils.__Global.FreeAndNil(ref tmpRefParam6278);
			FExtensions = (TElZipEntityExtensions) tmpRefParam6278;
			SBUtils.__Global.ReleaseArrays(ref FFileName, ref FExtraField, ref FComment);
			base.Destroy();
		}
		
		public override void Assign(TElZipEntity Source)  {
			TElZipCentralFileHeader FileHeader = null;
			// base.Assign runs before the type check, so base state has already been copied when a
			// Source of the wrong type throws.
			base.Assign(Source);
			if (!(Source is TElZipCentralFileHeader)) {
				throw new EElZipError("Invalid type cast");
			}
			FileHeader = (TElZipCentralFileHeader) Source;
			FVersionMadeBy = FileHeader.FVersionMadeBy;
			FVersionToExtract = FileHeader.FVersionToExtract;
			FGeneralBitFlag = FileHeader.FGeneralBitFlag;
			FCompressionMethod = FileHeader.FCompressionMethod;
			FLastModFileTime = FileHeader.FLastModFileTime;
			FLastModFileDate = FileHeader.FLastModFileDate;
			FCRC32 = FileHeader.FCRC32;
			FCompressedSize = FileHeader.FCompressedSize;
			FOriginalSize = FileHeader.FOriginalSize;
			FDiskNumberStart = FileHeader.FDiskNumberStart;
			FInternalFileAttributes = FileHeader.FInternalFileAttributes;
			FExternalFileAttributes = FileHeader.FExternalFileAttributes;
			FLocalHeaderOffset = FileHeader.FLocalHeaderOffset;
			// Each byte array is cloned, so the two headers never share a buffer. Extensions are
			// copied through Assign instead of being shared by reference.
			FFileName = SBBufferUtils.__Global.CloneArray(FileHeader.FFileName);
			FExtraField = SBBufferUtils.__Global.CloneArray(FileHeader.FExtraField);
			FComment = SBBufferUtils.__Global.CloneArray(FileHeader.FComment);
			FExtensions.Assign(FileHeader.Extensions);
		}
		
		/// <summary>
		/// Only checks Dest's type and then hands the copy to Dest.Assign, so the copy logic lives
		/// in one place.
		/// </summary>
		public override void AssignTo(TElZipEntity Dest)  {
			if (!(Dest is TElZipCentralFileHeader)) {
				throw new EElZipError("Invalid type cast");
			}
			((TElZipCentralFileHeader) Dest).Assign(this);
		}

		public override void Load(object UserData)  {
			base.Load(UserData);
			// Set after base.Load so that this value wins over anything the base sets. Reading
			// starts by asking only for the fixed part.
			FBytesNeeded = 42;
		}
		
		public override void Save(Object UserData)  {
			// Refreshing the extra field first keeps the length written at offset 30 in line with
			// the bytes copied after the file name.
			FExtraField = FExtensions.Save();
			SBUtils.__Global.SetLength(ref FInputSpool, (int)
				(46 + (FFileName == null ? 0 : FFileName.Length) + 
				(FExtraField == null ? 0 : FExtraField.Length) + 
				(FComment == null ? 0 : FComment.Length)));
			// The 4-byte signature takes offsets 0..3, which moves every later field 4 bytes past
			// where BodyLoaded reads it.
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 0, 33639248);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 4, FVersionMadeBy);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 6, FVersionToExtract);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 8, FGeneralBitFlag);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 10, FCompressionMethod);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 12, FLastModFileTime);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 14, FLastModFileDate);
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 16, FCRC32);
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 20, FCompressedSize);
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 24, FOriginalSize);
			// Each length is stored in a 16-bit slot.
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 28, FFileName == null ? 0 : (uint) FFileName.Length);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 30, FExtraField == null ? 0 : (uint) FExtraField.Length);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 32, FComment == null ? 0 : (uint) FComment.Length);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 34, FDiskNumberStart);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 36, FInternalFileAttributes);
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 38, FExternalFileAttributes);
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 42, FLocalHeaderOffset);
			if ((FFileName == null ? 0 : FFileName.Length) > 0) {
				SBBufferUtils.__Global.SBMove(FFileName, 0, FInputSpool, 46, FFileName == null ? 0 : FFileName.Length);
			}
			if ((FExtraField == null ? 0 : FExtraField.Length) > 0) {
				SBBufferUtils.__Global.SBMove(FExtraField, 0, FInputSpool, 46 + (FFileName == null ? 0 : FFileName.Length), FExtraField == null ? 0 : FExtraField.Length);
			}
			if ((FComment == null ? 0 : FComment.Length) > 0) {
				SBBufferUtils.__Global.SBMove(FComment, 0, FInputSpool, 46 + (FFileName == null ? 0 : FFileName.Length)
					 + (FExtraField == null ? 0 : FExtraField.Length), FComment == null ? 0 : FComment.Length);
			}
			// The spool is used here as the output buffer and is set back to empty afterwards, so
			// no leftover bytes remain in it for a later load.
			DoWrite(FInputSpool, 0, FInputSpool == null ? 0 : FInputSpool.Length);
			SBUtils.__Global.SetLength(ref FInputSpool, 0);
		}

		public override void DataAvailable()  {
			base.DataAvailable();
			// Nothing happens until the spool holds exactly the requested count.
			if (FDataInSpool == FBytesNeeded) {
				// This branch runs only at the first stage. It raises the target by the three
				// variable lengths. If all three are zero the target stays 42, and the check below
				// calls BodyLoaded right away.
				if (FBytesNeeded == 42) {
					FBytesNeeded += SBZipUtils.__Global.BufferToUINT16(FInputSpool, 24)
						 + SBZipUtils.__Global.BufferToUINT16(FInputSpool, 26) + 
						SBZipUtils.__Global.BufferToUINT16(FInputSpool, 28);
				}
				// When the variable parts are not empty, this check fails on the first pass. It
				// succeeds on a later call, once the spool has reached the larger target.
				if (FBytesNeeded == FDataInSpool) {
					BodyLoaded();
				}
			}
		}

		public uint VersionMadeBy
		{
			get { return FVersionMadeBy; }
			set { FVersionMadeBy = value; }
		}

		public uint VersionToExtract
		{
			get { return FVersionToExtract; }
			set { FVersionToExtract = value; }
		}

		public uint GeneralBitFlag
		{
			get { return FGeneralBitFlag; }
			set { FGeneralBitFlag = value; }
		}

		public uint CompressionMethod
		{
			get { return FCompressionMethod; }
			set { FCompressionMethod = value; }
		}

		public uint LastModFileTime
		{
			get { return FLastModFileTime; }
			set { FLastModFileTime = value; }
		}

		public uint LastModFileDate
		{
			get { return FLastModFileDate; }
			set { FLastModFileDate = value; }
		}

		public uint CRC32
		{
			get { return FCRC32; }
			set { FCRC32 = value; }
		}

		public uint CompressedSize
		{
			get { return FCompressedSize; }
			set { FCompressedSize = value; }
		}

		public uint OriginalSize
		{
			get { return FOriginalSize; }
			set { FOriginalSize = value; }
		}

		public uint DiskNumberStart
		{
			get { return FDiskNumberStart; }
			set { FDiskNumberStart = value; }
		}

		public uint InternalFileAttributes
		{
			get { return FInternalFileAttributes; }
			set { FInternalFileAttributes = value; }
		}

		public uint ExternalFileAttributes
		{
			get { return FExternalFileAttributes; }
			set { FExternalFileAttributes = value; }
		}

		public uint LocalHeaderOffset
		{
			get { return FLocalHeaderOffset; }
			set { FLocalHeaderOffset = value; }
		}

		public byte[] FileName
		{
			get { return FFileName; }
			set { FFileName = value; }
		}

		/// <summary>
		/// Any value set here is replaced by the FExtensions contents the next time GetBodySize or
		/// Save runs.
		/// </summary>
		public byte[] ExtraField
		{
			get { return FExtraField; }
			set { FExtraField = value; }
		}

		public byte[] Comment
		{
			get { return FComment; }
			set { FComment = value; }
		}

		/// <summary>
		/// There is no setter. Callers change the extensions through this object, which the header
		/// owns and frees.
		/// </summary>
		public TElZipEntityExtensions Extensions
		{
			get { return FExtensions; }
		}
	}
}
