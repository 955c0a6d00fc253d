using System.Collections;

namespace Asn1Support {
	// Absent list class; its callers use it as an ArrayList (Add, Count, indexer, RemoveAt, Clear).
	internal class ObjectList : ArrayList {
		public ObjectList() {}
		public ObjectList(int capacity) : base(capacity) {}
	}
}
