namespace Records {

// Written from its callers (absent from the repo): the MIB parser's list; U(i) is the item at i, X() the count.
internal class ObjectList2 : System.Collections.ArrayList {
	public object U(int index) { return this[index]; }
	public int X() { return Count; }
}
}
