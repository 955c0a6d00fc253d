using System.Collections;

namespace Asn1Support {
	// Absent list class; its callers use it as an ArrayList (Add, Count, indexer, RemoveAt, Clear) and
	// through the element methods of a growable vector (get/set/insert at an index, set the size).
	internal class ObjectList : ArrayList {
		public ObjectList() {}
		public ObjectList(int capacity) : base(capacity) {}
		public object ElementAt(int index) { return this[index]; }

		public int GetSize() { return Count; }
		public int Size() { return Count; }
		public object GetItem(int index) { return this[index]; }
		public object Get(int index) { return this[index]; }
		public object GetElement(int index) { return this[index]; }
		public object ItemAt(int index) { return this[index]; }
		public object _NQj(int index) { return this[index]; }
		public void _a2(object item) { Add(item); }
		public void AddAll(ICollection items) { AddRange(items); }
		public void RemoveItem(int index) { RemoveAt(index); }
		public int _ZFH() { return Count; }
		public object _yyC(int index) { return this[index]; }
		public void _GgE(int index) { RemoveAt(index); }
		public void SetAt(object item, int index) { this[index] = item; }
		public void SetElementAt(object item, int index) { this[index] = item; }
		public void SetItem(object item, int index) { this[index] = item; }
		public void _jNC(object item, int index) { this[index] = item; }
		public void _LdE(object item, int index) { Insert(index, item); }
		public void InsertAt(object item, int index) { Insert(index, item); }
		// Grows with nulls or cuts to the given size.
		public void SetCount(int count) {
			if (count < Count) RemoveRange(count, Count - count);
			while (Count < count) Add(null);
		}
		public void _Egj(int count) { SetCount(count); }
		// Callers cast the copy back to ObjectList; ArrayList.Clone would give a plain ArrayList.
		public override object Clone() { ObjectList copy = new ObjectList(Count); copy.AddRange(this); return copy; }
	}
}
