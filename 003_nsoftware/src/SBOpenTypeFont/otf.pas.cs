/*
 * Declares an exception type for OpenType font errors, a comparer that orders boxed unsigned
 * values by subtraction, and a per-glyph record holding a character code, a new CID, a glyph
 * index, horizontal metrics and raw glyph bytes. The three types share no state and do not call
 * one another here.
 */
using System;
using System.Collections;

using SBUtils;

namespace SBOpenTypeFont
{
	/// <summary>
	/// Every constructor passes its arguments unchanged to the matching base constructor, so codes,
	/// supplementary codes and message formatting all behave as in the base error class.
	/// </summary>
	public class EElOTFError : SBBaseClasses.ESecureBlackboxError
	{
		public EElOTFError(string AMessage) : base(AMessage)
		{
		}

		public EElOTFError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElOTFError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElOTFError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElOTFError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElOTFError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElOTFError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElOTFError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElOTFError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElOTFError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElOTFError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElOTFError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElOTFError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElOTFError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElOTFError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElOTFError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElOTFError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElOTFError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElOTFError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	/// <summary>
	/// Unboxes both arguments as uint, so it expects boxed unsigned values.
	/// </summary>
	internal class TUCSCharsSort : IComparer
	{
		public int Compare(Object X, Object Y)
		{
			// The unsigned difference is reinterpreted as a signed int, so its sign gives the
			// order; for X = 3 and Y = 5 the subtraction wraps to 0xFFFFFFFE, which reads as -2,
			// placing X first.
			int a = (int)((uint)X - (uint)Y);
			return a;
		}
	}

	/// <summary>
	/// Data carries the glyph's raw bytes, and CompoundGlyph flags a glyph built from other glyphs.
	/// </summary>
	internal class TElOTFGlyphInfo
	{
		public int UCS;
		public int NewCID;
		public int GID;
		public int AdvanceWidth;
		public int LSB;
		public byte[] Data;
		public bool CompoundGlyph;

		/// <summary>
		/// NewCID starts equal to the character code, and Data starts as an empty array rather than
		/// null, so readers can take its length without a null check.
		/// </summary>
		public TElOTFGlyphInfo(int AUCS)
		{
			UCS = AUCS;
			NewCID = AUCS;
			GID = 0;
			AdvanceWidth = 0;
			LSB = 0;
			Data = SBUtils.__Global.EmptyArray();
			CompoundGlyph = false;
		}
	}

	public class Unit : __Global
	{
	}
}
