/*
 * Walks an ArrayList by index for the non-generic IEnumerator contract. MoveNext advances first
 * and then checks the index against Count. Current reads the slot at the index and returns null
 * once the index is past the end.
 */
namespace SBLists {
	#region Auxiliary types
	public class ArrayListEnumerator : System.Collections.IEnumerator {
		protected internal ArrayList FList;
		protected internal int FIndex;
		protected internal object GetCurrent() {
			object Result;
			if (FIndex < FList.Count) {
				Result = FList[FIndex];
			} else {
				Result = null;
			}
			return Result;
		}
		public ArrayListEnumerator(ArrayList List) {
			FList = List;
			// Starting at -1 makes the first MoveNext land on index 0, and Reset returns to this
			// same state.
			FIndex = -1;
		}
		public void Reset() {
			FIndex = -1;
		}
		public bool MoveNext() {
			bool Result;
			FIndex = FIndex + 1;
			Result = FIndex < FList.Count;
			return Result;
		}
		public object Current {
			get {
				return GetCurrent();
			}
		}
	}
	#endregion
}
