/*
 * Holds an optional UID and GID pair for a zip entity, stored as two 2-byte values, so the body is
 * either empty or 4 bytes. FUIDAndGIDAvailable decides which form GetBodySize and SaveToBuffer
 * use, and LoadFromBuffer sets it when it reads a 4-byte body.
 */
using System;


using SBUtils;

namespace SBZipEntities
{
	public  class TElZipEntityUnix2Extension : TElZipEntityExtension
	{
		
		protected internal uint FUID;
		
		protected internal uint FGID;
		
		/// <summary>
		/// Controls whether the two IDs appear in the body at all.
		/// </summary>
		protected internal bool FUIDAndGIDAvailable;

		protected internal override int GetBodySize()
		{
			int Result = default(int);
			if (FUIDAndGIDAvailable)
			{
				Result = 4;
			}
			else
			{
				Result = 0;
			}
			return Result;
		}

		public TElZipEntityUnix2Extension()
		{
			FExtensionType = 0x7855;
			FUID = 0;
			FGID = 0;
			FUIDAndGIDAvailable = false;
		}

		public override void Assign(TElZipEntityExtension Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipEntityUnix2Extension))
			{
				throw new SBZipUtils.EElZipError("Invalid type cast");
			}
			FUID = (Source as TElZipEntityUnix2Extension).FUID;
			FGID = (Source as TElZipEntityUnix2Extension).FGID;
			FUIDAndGIDAvailable = (Source as TElZipEntityUnix2Extension).FUIDAndGIDAvailable;
		}

		public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
			// Only a 0-byte or 4-byte body is valid; any other size throws EElZipError.
			if ((Size != 0) && (Size != 4))
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			// An empty body leaves the flag and both IDs as they were, so a new instance stays
			// marked as not available.
			if (Size > 0)
			{
				FUIDAndGIDAvailable = true;
				FUID = SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
				FGID = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 2);
			}
		}

		public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			TElZipEntityUnix2Extension __self = this;
			bool Result = false;
			// With no IDs the needed size is 0, so this check passes for any non-negative Size.
			if (Size < __self.BodySize)
			{
				Size = __self.BodySize;
				Result = false;
				return Result;
			}
			// The IDs are written as 16-bit fields, which matches the 4-byte body size.
			if (FUIDAndGIDAvailable)
			{
				SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index, FUID);
				SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 2, FGID);
			}
			Size = __self.BodySize;
			Result = true;
			return Result;
		}

		public  bool UIDAndGIDAvailable
		{
			get
			{
				return FUIDAndGIDAvailable;
			}
			set
			{
				FUIDAndGIDAvailable = value;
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
