/*
 * Base class for tags stored inside an NTFS extension. Each tag links back to its owning
 * extension. The base supplies do-nothing defaults: an empty body, a failed save and an ignored
 * type setter. CreateByType picks the subclass from a tag type number, and subclasses override
 * loading, saving, body size and the type setter.
 */
using System;

using SBUtils;
using SBZipUtils;

namespace SBZipEntities
{
	public class TElZipNTFSTag : SBBaseClasses.TSBDisposableBase
	{
		protected internal uint FTagType;
		/// <summary>
		/// Back-reference to the owning extension; Destroy clears it.
		/// </summary>
		protected internal TElZipEntityNTFSExtension FOwner;

		protected internal virtual int GetBodySize()
		{
			int Result = 0;
			return Result;
		}

		protected internal virtual uint GetTagType()
		{
			uint Result = FTagType;
			return Result;
		}

		/// <summary>
		/// Ignores the value, so setting TagType has an effect only in subclasses that override
		/// this.
		/// </summary>
		protected internal virtual void SetTagType(uint Value)
        {
        }

		public TElZipNTFSTag() : base()
		{
			FTagType = 0;
			FOwner = null;
		}

		public override void Destroy()
		{
			FOwner = null;
			base.Destroy();
		}

		/// <summary>
		/// Type 1 gets its dedicated class; every other number becomes a custom tag that keeps the
		/// number, so unknown tags survive a load and save.
		/// </summary>
		public static TElZipNTFSTag CreateByType(uint TagType)
		{
			TElZipNTFSTag Result;
			switch (TagType)
			{
				case 0x00000001:
					Result = new TElZipNTFSTag1();
					break;
				default:
					Result = new TElZipNTFSCustomTag();
					((TElZipNTFSCustomTag)Result).TagType = TagType;
					break;
			}
			return Result;
		}

		public virtual void Assign(TElZipNTFSTag Source)
		{
			// A null Source fails the is test and also throws.
			if (!(Source is TElZipNTFSTag))
				throw new EElZipError("Invalid type cast");
		}

		public virtual void AssignTo(TElZipNTFSTag Dest)
		{
			// Dispatches to Dest's own Assign override, so Dest's type decides which source types
			// are accepted.
			Dest.Assign(this);
		}

		public virtual void LoadFromBuffer(byte[] Buffer, int Index, int Size)
        {
        }

		/// <summary>
		/// The default reports zero bytes and failure, so a tag with no override writes nothing.
		/// </summary>
		public virtual bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			Size = 0;
			bool Result = false;
			return Result;
		}

		public int BodySize
		{
			get
			{
				return GetBodySize();
			}
		}

		public uint TagType
		{
			get
			{
				return GetTagType();
			}
			set
			{
				SetTagType(value);
			}
		}

		public TElZipEntityNTFSExtension Owner
		{ 
			get
			{
				return FOwner;
			}
			set
			{
				FOwner = value;
			}
		}
	}
}
