/*
 * Defines several ZIP records: a certificate-store extension, a central-directory signature
 * extension, an archive extra-data record and the end-of-central-directory record. Extension
 * classes turn a body into bytes and back through LoadFromBuffer and SaveToBuffer, sized by
 * BodySize. Entity classes read in steps: Load sets FBytesNeeded to a fixed header length, and
 * DataAvailable runs as bytes gather in FInputSpool. Once the header gives a variable length,
 * DataAvailable adds it to FBytesNeeded and calls BodyLoaded when the spool holds exactly that
 * many bytes. Save builds the whole record in FInputSpool, passes it to DoWrite, then empties the
 * spool.
 */
using System;
using SBUtils;



namespace SBZipEntities
{
	public class TElZipEntityCertificateStoreExtension : TElZipEntityExtension
	{
		protected internal uint FVersion;
		protected internal byte[] FStoreData;

		/// <summary>
		/// The body is a 2-byte version followed by the raw store bytes, so a 10-byte store gives
		/// 12.
		/// </summary>
		protected internal override int GetBodySize()
		{
			int Result;
			Result = 2 + SBUtils.__Global.Length(FStoreData);
			return Result;
		}

		public TElZipEntityCertificateStoreExtension()
		{
			FExtensionType = 20;
			FVersion = 1;
			FStoreData = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{

			SBUtils.__Global.ReleaseArray(ref FStoreData);
			base.Destroy();
		}

		public override void Assign(TElZipEntityExtension Source)
		{


			base.Assign(Source);
			if (!(Source is TElZipEntityCertificateStoreExtension))
				throw new SBZipUtils.EElZipError("Invalid type cast");
			FVersion = ((TElZipEntityCertificateStoreExtension)Source).Version;
			FStoreData = SBBufferUtils.__Global.CloneArray(((TElZipEntityCertificateStoreExtension)Source).StoreData);
		}

		/// <summary>
		/// Requires at least the 2 version bytes and accepts only version 1. Everything after the
		/// version becomes the store, so Size 2 yields an empty store.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
			if (Size < 2)
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			FVersion = SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
			if (FVersion != 1)
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			SBUtils.__Global.SetLength(ref FStoreData, Size - 2);
			SBBufferUtils.__Global.SBMove(Buffer, Index + 2, FStoreData, 0, Size - 2);
		}

		/// <summary>
		/// Follows a size-query protocol. When Size is below BodySize, nothing is written, the
		/// method returns false and Size is set to the size needed, so the caller can grow the
		/// buffer and call again. On success Size reports the bytes written.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			bool Result;
			TElZipEntityCertificateStoreExtension This = this;
			if (Size < This.BodySize)
			{
				Result = false;
				Size = This.BodySize;
				return Result;
			}
			SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index, FVersion);
			SBBufferUtils.__Global.SBMove(FStoreData, 0, Buffer, Index + 2, SBUtils.__Global.Length(FStoreData));
			Result = true;
			Size = This.BodySize;
			return Result;
		}

		public uint Version
		{
			get
			{
				return FVersion;
			}
		}

		public byte[] StoreData
		{
			get
			{
				return FStoreData;
			}
			set
			{
				FStoreData = value;
			}
		}
	} // TElZipEntityCertificateStoreExtension 

	/// <summary>
	/// Keeps the body handling of the signature extension it derives from and changes only the
	/// extension type code. Assign accepts only this exact class.
	/// </summary>
	public class TElZipEntityCentralDirSignatureExtension : TElZipEntitySignatureExtension
	{
		public TElZipEntityCentralDirSignatureExtension() : base()
		{
			FExtensionType = 22;
		}

		public override void Assign(TElZipEntityExtension Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipEntityCentralDirSignatureExtension))
				throw new SBZipUtils.EElZipError("Invalid type cast");
		}
	} // TElZipEntityCentralDirSignatureExtension

	/// <summary>
	/// A record whose body is a 4-byte length followed by a block of serialized extensions.
	/// </summary>
	public class TElZipArchiveExtraData : TElZipEntity
	{
       
		protected internal TElZipEntityExtensions FExtensions;

		public TElZipArchiveExtraData()
			: base()
		{
			FExtensions = new TElZipEntityExtensions();
		}

		public override void Destroy()
		{
			object Extensions = FExtensions;
			SBUtils.__Global.FreeAndNil(ref Extensions);
			FExtensions = (TElZipEntityExtensions)Extensions;

			base.Destroy();
		}

		public override void Assign(TElZipEntity Source)
		{

			base.Assign(Source);
			if (!(Source is TElZipArchiveExtraData))
				throw new SBZipUtils.EElZipError("Invalid type cast");
			FExtensions.Assign(((TElZipArchiveExtraData)Source).FExtensions);
		}

		public override void AssignTo(TElZipEntity Dest)
		{

			if (!(Dest is TElZipArchiveExtraData))
				throw new SBZipUtils.EElZipError("Invalid type cast");
			((TElZipArchiveExtraData)Dest).Assign(this);
		}

		public override void Load(object UserData)
		{

			base.Load(UserData);
			// The first step reads only the 4-byte length field; DataAvailable extends the need
			// once that length is known.
			FBytesNeeded = 4;
		}

		protected internal override uint GetBodySize()
		{
			uint Result;
			// Counts the 4-byte length prefix plus the body size of the extensions.
			Result = (uint)(4 + FExtensions.BodySize);
			return Result;
		}

		/// <summary>
		/// Example: a 30-byte extension block gives a 34-byte spool whose first 4 bytes hold 30.
		/// The spool is emptied after the write so it can be reused for input.
		/// </summary>
		public override void Save(object UserData)
		{
			byte[] Block;
			Block = FExtensions.Save();
			SBUtils.__Global.SetLength(ref FInputSpool, 4 + SBUtils.__Global.Length(Block));
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 0, (uint)SBUtils.__Global.Length(Block));
			SBBufferUtils.__Global.SBMove(Block, 0, FInputSpool, 4, SBUtils.__Global.Length(Block));
			DoWrite(FInputSpool, 0, SBUtils.__Global.Length(FInputSpool));
			SBUtils.__Global.SetLength(ref FInputSpool, 0);
			SBUtils.__Global.ReleaseArray(ref Block);
		}

		protected internal override void BodyLoaded()
		{
			uint BlockSize;
			byte[] Block;
			// The length is checked against the int range and against the bytes actually spooled.
			// The long cast keeps 4 + BlockSize from wrapping before the comparison.
			BlockSize = SBZipUtils.__Global.BufferToUINT32(FInputSpool, 0);
			if (BlockSize > int.MaxValue - 4 || 4 + (long)BlockSize > SBUtils.__Global.Length(FInputSpool))
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			Block = null;
			SBUtils.__Global.SetLength(ref Block, (int)BlockSize);
			SBBufferUtils.__Global.SBMove(FInputSpool, 4, Block, 0, (int)BlockSize);
			// The flag is set before LoadFromBuffer so that it applies to this parse.
			FExtensions.Size32Bit = true;
			FExtensions.LoadFromBuffer(Block, 0, (int)BlockSize);
			SBUtils.__Global.ReleaseArray(ref Block);
			base.BodyLoaded();
		}

		public override void DataAvailable()
		{


			base.DataAvailable();
			// Example: after 4 bytes with length 30, FBytesNeeded becomes 34. On a later call with
			// 34 bytes spooled, FBytesNeeded is no longer 4, so it is not extended again and
			// BodyLoaded runs. With a zero length the need stays 4 and BodyLoaded runs at once.
			if (FDataInSpool == FBytesNeeded)
			{
				if (FBytesNeeded == 4 && SBZipUtils.__Global.BufferToUINT32(FInputSpool, 0) != 0)
				{
					// This limit keeps 4 plus the length within int range for the spool counters.
					if (SBZipUtils.__Global.BufferToUINT32(FInputSpool, 0) > int.MaxValue - 4)
						throw new SBZipUtils.EElZipError("Extensions parsing error");
					FBytesNeeded += SBZipUtils.__Global.BufferToUINT32(FInputSpool, 0);
				}
				if (FBytesNeeded == FDataInSpool)
					BodyLoaded();
			}
		}

		public TElZipEntityExtensions Extensions
		{
			get
			{
				return FExtensions;
			}
		}
	} // TElZipArchiveExtraData 

	/// <summary>
	/// The end-of-central-directory record holds disk numbers, entry counts, the size and offset of
	/// the central directory, and an optional comment.
	/// </summary>
	public class TElZipEndOfCentralDirectory : TElZipEntity
	{
		/// <summary>
		/// The first four fields are held as uint but travel through 16-bit reads and writes, so
		/// only their low 16 bits reach the stream.
		/// </summary>
		protected internal uint FDiskNumber;
		protected internal uint FCentralDirStartDisk;
		protected internal uint FEntriesOnDiskCount;
		protected internal uint FEntriesCount;
		protected internal uint FCentralDirSize;
		protected internal uint FCentralDirOffset;
		protected internal byte[] FComment;

		/// <summary>
		/// 22 fixed bytes, counting the 4-byte signature that Save writes, plus the comment.
		/// </summary>
		protected internal override uint GetBodySize()
		{
			uint Result;
			Result = (uint)(22 + SBUtils.__Global.Length(FComment));
			return Result;
		}

		/// <summary>
		/// On input the spool starts after the signature, so offsets here run 4 lower than in Save.
		/// For example, the disk number is at 0 here and at 4 in Save. The comment length sits at
		/// 16 and the comment follows at 18.
		/// </summary>
		protected internal override void BodyLoaded()
		{
			uint CommentLen;
			FDiskNumber = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 0);
			FCentralDirStartDisk = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 2);
			FEntriesOnDiskCount = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 4);
			FEntriesCount = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 6);
			FCentralDirSize = SBZipUtils.__Global.BufferToUINT32(FInputSpool, 8);
			FCentralDirOffset = SBZipUtils.__Global.BufferToUINT32(FInputSpool, 12);
			CommentLen = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 16);
			// A zero length leaves an empty comment array, and the copy is skipped.
			SBUtils.__Global.SetLength(ref FComment, (int)CommentLen);
			if (CommentLen > 0)
				SBBufferUtils.__Global.SBMove(FInputSpool, 18, FComment, 0, (int)CommentLen);
			base.BodyLoaded();
		}

		public TElZipEndOfCentralDirectory()
			: base()
		{
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FComment);
			base.Destroy();
		}

		public override void Assign(TElZipEntity Source)
		{

			base.Assign(Source);
			if (!(Source is TElZipEndOfCentralDirectory))
				throw new SBZipUtils.EElZipError("Invalid type cast");
			FDiskNumber = ((TElZipEndOfCentralDirectory)Source).FDiskNumber;
			FCentralDirStartDisk = ((TElZipEndOfCentralDirectory)Source).FCentralDirStartDisk;
			FEntriesOnDiskCount = ((TElZipEndOfCentralDirectory)Source).FEntriesOnDiskCount;
			FEntriesCount = ((TElZipEndOfCentralDirectory)Source).FEntriesCount;
			FCentralDirSize = ((TElZipEndOfCentralDirectory)Source).FCentralDirSize;
			FCentralDirOffset = ((TElZipEndOfCentralDirectory)Source).FCentralDirOffset;
			FComment = SBBufferUtils.__Global.CloneArray(((TElZipEndOfCentralDirectory)Source).FComment);
		}

		public override void AssignTo(TElZipEntity Dest)
		{

			if (!(Dest is TElZipEndOfCentralDirectory))
				throw new SBZipUtils.EElZipError("Invalid type cast");
			((TElZipEndOfCentralDirectory)Dest).Assign(this);
		}

		public override void Load(object UserData)
		{

			base.Load(UserData);
			// 18 is the 22-byte fixed part minus the 4 signature bytes, which are not in the input
			// spool.
			FBytesNeeded = 18;
		}

		public override void Save(object UserData)
		{

			// Save writes the full record, including the fixed signature value at offset 0, unlike
			// the input layout BodyLoaded reads.
			SBUtils.__Global.SetLength(ref FInputSpool, (int)(22 + SBUtils.__Global.Length(FComment)));
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 0, 101010256);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 4, FDiskNumber);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 6, FCentralDirStartDisk);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 8, FEntriesOnDiskCount);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 10, FEntriesCount);
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 12, FCentralDirSize);
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 16, FCentralDirOffset);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 20, (uint)SBUtils.__Global.Length(FComment));
			if (SBUtils.__Global.Length(FComment) > 0)
				SBBufferUtils.__Global.SBMove(FComment, 0, FInputSpool, 22, SBUtils.__Global.Length(FComment));
			DoWrite(FInputSpool, 0, SBUtils.__Global.Length(FInputSpool));
			SBUtils.__Global.SetLength(ref FInputSpool, 0);
		}

		public override void DataAvailable()
		{
			base.DataAvailable();
			if (FDataInSpool == FBytesNeeded)
			{
				// Example: a comment length of 5 raises the need from 18 to 23. After that
				// FBytesNeeded is no longer 18, so the extension happens only once. With no
				// comment, BodyLoaded runs at 18 bytes.
				if (FBytesNeeded == 18 && SBZipUtils.__Global.BufferToUINT16(FInputSpool, 16) != 0)
					FBytesNeeded += SBZipUtils.__Global.BufferToUINT16(FInputSpool, 16);
				if (FBytesNeeded == FDataInSpool)
					BodyLoaded();
			}
		}

		public uint DiskNumber
		{
			get
			{
				return FDiskNumber;
			}
			set
			{
				FDiskNumber = value;
			}
		}

		public uint CentralDirStartDisk
		{
			get
			{
				return FCentralDirStartDisk;
			}
			set
			{
				FCentralDirStartDisk = value;
			}
		}

		public uint EntriesOnDiskCount
		{
			get
			{
				return FEntriesOnDiskCount;
			}
			set
			{
				FEntriesOnDiskCount = value;
			}
		}

		public uint EntriesCount
		{
			get
			{
				return FEntriesCount;
			}
			set
			{
				FEntriesCount = value;
			}
		}

		public uint CentralDirSize
		{
			get
			{
				return FCentralDirSize;
			}
			set
			{
				FCentralDirSize = value;
			}
		}

		public uint CentralDirOffset
		{
			get
			{
				return FCentralDirOffset;
			}
			set
			{
				FCentralDirOffset = value;
			}
		}

		public byte[] Comment
		{
			get
			{
				return FComment;
			}
			set
			{
				FComment = value;
			}
		}
	} // TElZipEndOfCentralDirectory
}
