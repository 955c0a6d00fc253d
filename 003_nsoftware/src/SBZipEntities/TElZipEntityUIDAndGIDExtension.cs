/*
 * Holds a UID and GID pair for a zip entity and writes it as a fixed 11-byte body: a version byte,
 * then each ID as a 4-byte value preceded by a size byte of 4. Assign copies the three fields from
 * another instance of the same type.
 */
using System;


using SBUtils;

namespace SBZipEntities
{
	public  class TElZipEntityUIDAndGIDExtension : TElZipEntityExtension
	{
		
		protected internal byte FVersion;
		
		protected internal uint FUID;
		
		protected internal uint FGID;

		protected internal override int GetBodySize()
		{
			// 1 version byte + 2 size bytes + two 4-byte IDs = 11.
			int Result = 11;
			return Result;
		}

		public TElZipEntityUIDAndGIDExtension()
		{
			FExtensionType = 0x7875;
			// The version is fixed at 1 here; the Version property has no setter.
			FVersion = 1;
			FUID = 0;
			FGID = 0;
		}

		public override void Assign(TElZipEntityExtension Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipEntityUIDAndGIDExtension))
			{
				throw new SBZipUtils.EElZipError("Invalid type cast");
			}
			FVersion = (Source as TElZipEntityUIDAndGIDExtension).FVersion;
			FUID = (Source as TElZipEntityUIDAndGIDExtension).FUID;
			FGID = (Source as TElZipEntityUIDAndGIDExtension).FGID;
		}

		public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			TElZipEntityUIDAndGIDExtension __self = this;
			bool Result = false;
			// If the buffer is too small, nothing is written; the method returns false and reports
			// the 11 bytes needed in Size.
			if (Size < __self.BodySize)
			{
				Result = false;
				Size = __self.BodySize;
				return Result;
			}
			// Each ID is preceded by its width, 4, so the layout never varies.
			Buffer[Index] = FVersion;
			Buffer[Index + 1] = 4;
			SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, Index + 2, FUID);
			Buffer[Index + 6] = 4;
			SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, Index + 7, FGID);
			Size = 11;
			Result = true;
			return Result;
		}

		public  byte Version
		{
			get
			{
				return FVersion;
			}
		}


		public uint UID
		{
			get
			{
				return FUID;
			}
			set
			{
				FUID = value;
			}
		}


		public uint GID
		{
			get
			{
				return FGID;
			}
			set
			{
				FGID = value;
			}
		}
	}
} // namespace SBZipEntities
