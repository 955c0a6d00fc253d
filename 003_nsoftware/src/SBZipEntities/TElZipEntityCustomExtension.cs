/*
 * Holds a ZIP extra-field extension whose body is kept as an uninterpreted byte array together
 * with a freely settable type number. LoadFromBuffer fills the array from a slice of a larger
 * buffer and SaveToBuffer writes it back. SaveToBuffer reports the body length so the caller can
 * size its buffer first.
 */
using System;

using SBUtils;
using SBZipUtils;

namespace SBZipEntities
{
	public class TElZipEntityCustomExtension : TElZipEntityExtension
	{
		/// <summary>
		/// Raw extension body; may be null when assigned through ExtensionData, which GetBodySize
		/// and SaveToBuffer treat as zero length.
		/// </summary>
		protected internal byte[] FExtensionData;

		protected internal override int GetBodySize()
		{
			int Result = (FExtensionData == null) ? 0 : FExtensionData.Length;
			return Result;
		}

		/// <summary>
		/// Overridden so a custom extension keeps whatever type number the caller gives it.
		/// </summary>
		protected internal override void SetExtensionType(uint Value)
		{
			FExtensionType = Value;
		}

		public TElZipEntityCustomExtension() : base()
		{
			FExtensionType = 0;
			SBUtils.__Global.SetLength(ref FExtensionData, 0);
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FExtensionData);
			base.Destroy();
		}

		/// <summary>
		/// The base call runs before the type check, so a wrong source type fails only after base
		/// state has been assigned.
		/// </summary>
		public override void Assign(TElZipEntityExtension Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipEntityCustomExtension))
				throw new EElZipError("Invalid type cast");
			FExtensionType = ((TElZipEntityCustomExtension)Source).ExtensionType;
			FExtensionData = SBBufferUtils.__Global.CloneArray(((TElZipEntityCustomExtension)Source).ExtensionData);
		}

		/// <summary>
		/// Resizes the body to exactly Size and copies Size bytes starting at Index, so a Size of 0
		/// leaves an empty body.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
			SBUtils.__Global.SetLength(ref FExtensionData, Size);
			SBBufferUtils.__Global.SBMove(Buffer, Index, FExtensionData, 0, Size);
		}

		/// <summary>
		/// When Size is too small it writes nothing, returns false and sets Size to the needed
		/// length (Size 4 with a 10-byte body gives false and Size 10), so the caller can grow
		/// Buffer and call again.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			int Sz = (FExtensionData == null) ? 0 : FExtensionData.Length;
			bool Result;
			if (Size < Sz)
			{
				Result = false;
				Size = Sz;
				return Result;
			}
			Size = Sz;
			Result = true;
			SBBufferUtils.__Global.SBMove(FExtensionData, 0, Buffer, Index, Sz);
			return Result;
		}

		public byte[] ExtensionData
		{ 
			get
			{
				return FExtensionData;
			}
			// Stores the given array itself, so later changes the caller makes to it show up in
			// the saved body.
			set
			{
				FExtensionData = value;
			}
		}
	}
}
