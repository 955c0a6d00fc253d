// Written from their callers (the SBXML units): members of the SBUtils unit's absent __Global.
namespace SBUtils
{
	public partial class __Global
	{
		public static int Length(System.Array A)
		{
			return A == null ? 0 : A.Length;
		}

		// Resizes the array held in A (of any element type), keeping its first elements.
		public static void SetLength(ref object A, int Length)
		{
			System.Array old = A as System.Array;
			System.Type t = old != null ? old.GetType().GetElementType() : typeof(object);
			System.Array a = System.Array.CreateInstance(t, Length);
			if (old != null)
				System.Array.Copy(old, a, System.Math.Min(old.Length, Length));
			A = a;
		}
	}
}
