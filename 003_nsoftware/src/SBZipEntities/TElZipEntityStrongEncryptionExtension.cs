/*
 * Holds a strong-encryption extension record for a zip entity: format, algorithm ID, key length
 * and flags, followed by a list of fixed-size recipient hashes. With no recipients the body is 12
 * bytes. With recipients it is 16 bytes plus one hash each, and only in that case are the hash
 * algorithm ID and hash size written. RecipientCount resizes the hash list, and the
 * RecipientHashes indexer reads or replaces single entries, so callers must set the count before
 * filling slots. LoadFromBuffer throws EElZipError on any body whose length does not match the
 * count exactly.
 */
using System;


using SBUtils;

namespace SBZipEntities
{
	public  class TElZipEntityStrongEncryptionExtension : TElZipEntityExtension
	{
		
		protected internal uint FFormat;
		
		protected internal uint FAlgorithmID;
		
		protected internal uint FKeyLength;
		
		protected internal uint FFlags;
		
		protected internal uint FHashAlgorithmID;
		
		/// <summary>
		/// Holds one byte array per recipient; the constructor starts it as an empty array rather
		/// than null.
		/// </summary>
		protected internal byte[][] FRecipientHashes;

		protected internal override int GetBodySize()
		{
			TElZipEntityStrongEncryptionExtension __self = this;
			// For example, three recipients with 20-byte hashes give 12 + 4 + 60 = 76 bytes.
			int Result = 12;
			if (__self.RecipientCount > 0)
			{
				Result = Result + 4 + (int)__self.HashSize * __self.RecipientCount;
			}
			return Result;
		}

		protected internal uint GetHashSize()
		{
			// Only hash ID 0x8004 has a known size here, 20 bytes. Any other ID yields 0, and the
			// indexer setter then resizes every stored hash to that 0.
			uint Result = default(uint);
			if (FHashAlgorithmID == 0x8004)
			{
				Result = 20;
			}
			else
			{
				Result = 0;
			}
			return Result;
		}

		protected internal int GetRecipientCount()
		{
			int Result = default(int);
			Result = FRecipientHashes == null ? 0 : ((Array)FRecipientHashes).Length;
			return Result;
		}

		protected internal void SetRecipientCount(int Value)
		{
			SBUtils.__Global.SetLength(ref FRecipientHashes, Value);
		}

		protected internal byte[] GetRecipientHashes(int Index)
		{
			byte[] Result = default(byte[]);
			// An index out of range returns an empty array instead of throwing.
			if ((Index >= 0) && (Index < (FRecipientHashes == null ? 0 : ((Array)FRecipientHashes).Length)))
			{
				Result = FRecipientHashes[Index];
			}
			else
			{
				Result = SBUtils.__Global.EmptyArray();
			}
			return Result;
		}

		protected internal void SetRecipientHashes(int Index, byte[] Value)
		{
			TElZipEntityStrongEncryptionExtension __self = this;
			// Writes to a slot that does not exist are ignored, so RecipientCount must already be
			// large enough.
			if ((Index >= 0) && (Index < (FRecipientHashes == null ? 0 : ((Array)FRecipientHashes).Length)))
			{
				// The value is cloned and then resized to HashSize, so each stored hash has that
				// length and never shares an array with the caller.
				FRecipientHashes[Index] = SBBufferUtils.__Global.CloneArray(Value);
				SBUtils.__Global.SetLength(ref FRecipientHashes[Index], (int)__self.HashSize);
			}
		}

		protected internal void SetAlgorithmID(uint Value)
		{
			FAlgorithmID = Value;
		}

		protected internal void SetHashAlgorithmID(uint Value)
		{
		}

		public TElZipEntityStrongEncryptionExtension()
		{
			FExtensionType = 0x17;
			FHashAlgorithmID = 0x8004;
			FFormat = 2;
			SBUtils.__Global.SetLength(ref FRecipientHashes, 0);
		}

		public override void Destroy()
		{
			// Each hash is released before the outer array is emptied.
			for (int i = 0, __end_7 = (FRecipientHashes == null ? 0 : ((Array)FRecipientHashes).Length) - 1; i <= __end_7; i++)
			{
				SBUtils.__Global.ReleaseArray(ref FRecipientHashes[ i]);
			}
			SBUtils.__Global.SetLength(ref FRecipientHashes, 0);
			base.Destroy();
		}

		public override void Assign(TElZipEntityExtension Source)
		{
			TElZipEntityStrongEncryptionExtension __self = this;
			base.Assign(Source);
			if (!(Source is TElZipEntityStrongEncryptionExtension))
			{
				throw new SBZipUtils.EElZipError("Invalid type cast");
			}
			FFormat = (Source as TElZipEntityStrongEncryptionExtension).Format;
			FAlgorithmID = (Source as TElZipEntityStrongEncryptionExtension).AlgorithmID;
			FKeyLength = (Source as TElZipEntityStrongEncryptionExtension).KeyLength;
			FFlags = (Source as TElZipEntityStrongEncryptionExtension).Flags;
			FHashAlgorithmID = (Source as TElZipEntityStrongEncryptionExtension).HashAlgorithmID;
			// The count is set first because the indexer setter ignores any index beyond the
			// current count.
			__self.RecipientCount = (Source as TElZipEntityStrongEncryptionExtension).RecipientCount;
			for (int i = 0, __end_8 = __self.RecipientCount - 1; i <= __end_8; i++)
			{
				__self[i] = (Source as TElZipEntityStrongEncryptionExtension)[i];
			}
		}

		public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
			TElZipEntityStrongEncryptionExtension __self = this;
			int i = 0;
			int bodysize = 0;
			int hashsize = 0;
			byte[] hash = null;
			if (Size < 12)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			FFormat = SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
			// Only format 2 is accepted.
			if (FFormat != 2)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			FAlgorithmID = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 2);
			FKeyLength = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 4);
			FFlags = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 6);
			uint count = SBZipUtils.__Global.BufferToUINT32(Buffer, Index + 8);
			if (count > 0)
			{
				// When there are recipients, the hash algorithm ID and hash size need four more
				// bytes.
				if (Size < 16)
				{
					throw new SBZipUtils.EElZipError("Extensions parsing error");
				}
				hashsize = (int)SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 14);
				// The size test uses long arithmetic so that count times hashsize cannot overflow.
				// For example, 2 recipients with 20-byte hashes require Size to be exactly 56.
				if ((hashsize == 0) || (count > int.MaxValue) || ((long)Size != 16L + (long)count * hashsize))
				{
					throw new SBZipUtils.EElZipError("Extensions parsing error");
				}
				bodysize = Size;
				FHashAlgorithmID = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 12);
				__self.RecipientCount = (int)count;
				int __end_9 = __self.RecipientCount - 1;
				for (i = 0; i <= __end_9; i++)
				{
					// The same buffer is reused for each recipient; the indexer setter stores a
					// clone of it, so every entry gets its own array.
					SBUtils.__Global.SetLength(ref hash, hashsize);
					SBBufferUtils.__Global.SBMove(Buffer, Index + 16 + i * hashsize, hash, 0, hashsize);
					__self[i] = hash;
				}
			}
			else
			{
				// Without recipients the body must be exactly the 12-byte header.
				if (Size != 12)
				{
					throw new SBZipUtils.EElZipError("Extensions parsing error");
				}
				__self.RecipientCount = 0;
			}
		}

		public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			TElZipEntityStrongEncryptionExtension __self = this;
			bool Result = false;
			int bodysize = __self.BodySize;
			// If the buffer is too small, nothing is written; the method returns false and reports
			// the needed size in Size.
			if (Size < bodysize)
			{
				Result = false;
				Size = bodysize;
				return Result;
			}
			SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index, FFormat);
			SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 2, FAlgorithmID);
			SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 4, FKeyLength);
			SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 6, FFlags);
			// Both the hash size written and the stride between hashes come from HashSize, just as
			// in GetBodySize, so the bytes written match BodySize.
			int hashsize = (int)__self.HashSize;
			SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, Index + 8, (uint)__self.RecipientCount);
			if (__self.RecipientCount > 0)
			{
				SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 12, FHashAlgorithmID);
				SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 14, (uint)hashsize);
				for (int i = 0, __end_10 = __self.RecipientCount - 1; i <= __end_10; i++)
				{
					SBBufferUtils.__Global.SBMove(__self[i], 0, Buffer, Index + 16 + i * hashsize, hashsize);
				}
			}
			Result = true;
			return Result;
		}

		public  uint Format
		{
			get
			{
				return FFormat;
			}
			set
			{
				FFormat = value;
			}
		}


		public uint AlgorithmID
		{
			get
			{
				return FAlgorithmID;
			}
			set
			{
				TElZipEntityStrongEncryptionExtension __self = this;
				__self.SetAlgorithmID(value);
			}
		}


		public uint KeyLength
		{
			get
			{
				return FKeyLength;
			}
			set
			{
				FKeyLength = value;
			}
		}


		public uint Flags
		{
			get
			{
				return FFlags;
			}
			set
			{
				FFlags = value;
			}
		}


		public int RecipientCount
		{
			get
			{
				TElZipEntityStrongEncryptionExtension __self = this;
				return __self.GetRecipientCount();
			}
			set
			{
				TElZipEntityStrongEncryptionExtension __self = this;
				__self.SetRecipientCount(value);
			}
		}


		public uint HashAlgorithmID
		{
			get
			{
				return FHashAlgorithmID;
			}
			set
			{
				TElZipEntityStrongEncryptionExtension __self = this;
				__self.SetHashAlgorithmID(value);
			}
		}


		public uint HashSize
		{
			get
			{
				TElZipEntityStrongEncryptionExtension __self = this;
				return __self.GetHashSize();
			}

		}


		[System.Runtime.CompilerServices.IndexerName("RecipientHashes")]
		public byte[] this[ int Index ]
		{
			get
			{
				TElZipEntityStrongEncryptionExtension __self = this;
				return __self.GetRecipientHashes(Index);
			}
			set
			{
				TElZipEntityStrongEncryptionExtension __self = this;
				__self.SetRecipientHashes(Index, value);
			}
			
		}
	}
} // namespace SBZipEntities
