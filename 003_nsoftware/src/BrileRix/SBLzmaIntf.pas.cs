/*
 * Holds an allocation delegate and a free delegate together so both can be passed as one object.
 */
namespace BrileRix {
	#region Auxiliary types
	public class ISzAlloc {
		public TAlloc Alloc;
		public TFree Free;
		
		public ISzAlloc(TAlloc pAlloc, TFree pFree) {
			Alloc = pAlloc;
			Free = pFree;
		}
	}
	#endregion
}
