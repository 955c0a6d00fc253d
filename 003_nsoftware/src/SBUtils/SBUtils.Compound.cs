// Absent from the first commit: the uint/char array forms and EmptyByteArray the compound file units call
// and the by-value FreeAndNil of the office agile handler,
// written from those callers.
namespace SBUtils
{
	public partial class __Global
	{
		public static void SetLength(ref uint[] A, int Length)
		{
			System.Array.Resize(ref A, Length);
		}

		public static void ReleaseArray(ref uint[] A)
		{
			A = null;
		}

		public static void ReleaseArray(ref char[] A)
		{
			A = null;
		}

		public static byte[] EmptyByteArray()
		{
			return new byte[0];
		}
	}
}

namespace SBUtils
{
	public partial class __Global
	{
		/// <summary>The by-value form the office agile handler calls: frees the object (the caller drops its reference).</summary>
		public static void FreeAndNil(object Obj)
		{
			FreeAndNil(ref Obj);
		}
	}
}
