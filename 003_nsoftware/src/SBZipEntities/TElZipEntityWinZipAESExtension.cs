/*
 * Holds an encryption extension record for a zip entity as a fixed 7-byte body: a 2-byte version,
 * a 2-byte vendor code, a key strength byte and a 2-byte ActualCompressionMethod value.
 * LoadFromBuffer checks the version, vendor and key strength and throws EElZipError when any of
 * them is out of range. SaveToBuffer writes the fields as they stand, with no checks.
 */
using System;


using SBUtils;

namespace SBZipEntities
{
	public  class TElZipEntityWinZipAESExtension : TElZipEntityExtension
	{
		
		protected internal uint FVersion;
		
		protected internal uint FVendor;
		
		protected internal byte FKeyStrength;
		
		protected internal uint FActualCompressionMethod;

		protected internal override int GetBodySize()
		{
			int Result = 7;
			return Result;
		}

		/// <summary>
		/// The defaults are version 2, the one vendor code the loader accepts, key strength 1 and
		/// compression method 0.
		/// </summary>
		public TElZipEntityWinZipAESExtension()
		{
			FExtensionType = 0x9901;
			FVersion = 2;
			FVendor = 0x4541;
			FKeyStrength = 1;
			FActualCompressionMethod = 0;
		}

		public override void Assign(TElZipEntityExtension Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipEntityWinZipAESExtension))
			{
				throw new SBZipUtils.EElZipError("Invalid type cast");
			}
			FVersion = (Source as TElZipEntityWinZipAESExtension).FVersion;
			FVendor = (Source as TElZipEntityWinZipAESExtension).FVendor;
			FKeyStrength = (Source as TElZipEntityWinZipAESExtension).FKeyStrength;
			FActualCompressionMethod = (Source as TElZipEntityWinZipAESExtension).FActualCompressionMethod;
		}

		public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
			// Only the first 7 bytes are read; any bytes after them are not checked.
			if (Size < 7)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			FVersion = SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
			// Versions 1 and 2 are both accepted, and the value read is kept, so saving writes it
			// back unchanged.
			if ((FVersion != 1) && (FVersion != 2))
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			FVendor = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 2);
			// The vendor code must equal the value the constructor sets.
			if (FVendor != 0x4541)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			FKeyStrength = Buffer[Index + 4];
			// Key strength values 0 through 3 pass; anything larger throws.
			if (FKeyStrength > 3)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			FActualCompressionMethod = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 5);
		}

		public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			TElZipEntityWinZipAESExtension __self = this;
			bool Result = false;
			// If the buffer is too small, nothing is written; the method returns false and reports
			// the 7 bytes needed in Size.
			if (Size < __self.BodySize)
			{
				Result = false;
				Size = __self.BodySize;
				return Result;
			}
			SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index, FVersion);
			SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 2, FVendor);
			Buffer[Index + 4] = FKeyStrength;
			SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 5, FActualCompressionMethod);
			Size = 7;
			Result = true;
			return Result;
		}

		public uint Version
		{
			get
			{
				return FVersion;
			}
			set
			{
				FVersion = value;
			}
		}


		public uint Vendor
		{
			get
			{
				return FVendor;
			}
			set
			{
				FVendor = value;
			}
		}


		public byte KeyStrength
		{
			get
			{
				return FKeyStrength;
			}
			set
			{
				FKeyStrength = value;
			}
		}


		public uint ActualCompressionMethod
		{
			get
			{
				return FActualCompressionMethod;
			}
			set
			{
				FActualCompressionMethod = value;
			}
		}
	}
} // namespace SBZipEntities
