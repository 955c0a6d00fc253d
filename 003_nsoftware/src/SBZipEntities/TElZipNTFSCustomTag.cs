/*
 * Holds an NTFS extension tag whose type the code does not recognise, keeping its body as raw
 * bytes. LoadFromBuffer copies the body in from a buffer slice. SaveToBuffer copies it out, but
 * only after the caller's Size proves the target is large enough.
 */
using System;

using SBUtils;
using SBZipUtils;

namespace SBZipEntities
{
	public class TElZipNTFSCustomTag : TElZipNTFSTag
	{
		protected internal byte[] FTagData;

		protected internal override int GetBodySize()
		{
			int Result = (FTagData == null) ? 0 : FTagData.Length;
			return Result;
		}

		/// <summary>
		/// Unlike the base class, this override stores the value, which is how CreateByType records
		/// the unknown type.
		/// </summary>
		protected internal override void SetTagType(uint Value)
		{
			FTagType = Value;
		}

		public TElZipNTFSCustomTag() : base()
		{
			FTagType = 0;
			SBUtils.__Global.SetLength(ref FTagData, 0);
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FTagData);
			base.Destroy();
		}

		/// <summary>
		/// Base Assign rejects anything that is not a tag; this then narrows to custom tags before
		/// copying the type and data.
		/// </summary>
		public override void Assign(TElZipNTFSTag Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipNTFSCustomTag))
				throw new EElZipError("Invalid type cast");
			FTagType = ((TElZipNTFSCustomTag)Source).TagType;
			FTagData = SBBufferUtils.__Global.CloneArray(((TElZipNTFSCustomTag)Source).TagData);
		}

		/// <summary>
		/// The new body length is exactly Size; bytes are taken from Buffer starting at Index.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
			SBUtils.__Global.SetLength(ref FTagData, Size);
			SBBufferUtils.__Global.SBMove(Buffer, Index, FTagData, 0, Size);
		}

		/// <summary>
		/// When Size is below the body length it returns false and writes nothing, and Size is set
		/// to the required length for a retry; otherwise Size becomes the bytes written.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			int Sz = (FTagData == null) ? 0 : FTagData.Length;
			bool Result;
			if (Size < Sz)
			{
				Result = false;
				Size = Sz;
				return Result;
			}
			Size = Sz;
			Result = true;
			SBBufferUtils.__Global.SBMove(FTagData, 0, Buffer, Index, Sz);
			return Result;
		}

		public byte[] TagData
		{ 
			get
			{
				return FTagData;
			}
			// The array is kept as given, so it may be null and is shared with the caller.
			set
			{
				FTagData = value;
			}
		}
	}
}
