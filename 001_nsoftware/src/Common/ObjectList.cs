namespace Common {
	// The list the asynchronous engines name Common.ObjectList: the same growable list as
	// Asn1Support.ObjectList.
	internal class ObjectList : Asn1Support.ObjectList {
		public ObjectList() {}
		public ObjectList(int capacity) : base(capacity) {}
		public void _Vig(object item, int index) { SetAt(item, index); }
		public int GetCount() { return Count; }
	}
}
