/*
 * Exposes a non-generic IList of JAdESSignature wrappers over an inner list that stores
 * JAdESSignatureCore objects. Values going in are unwrapped to their core object, values coming
 * out are wrapped again, and nulls pass through both ways. A readOnly flag fixed at construction
 * makes every mutating call throw NotSupportedException. Clone makes a deep copy into a plain
 * ObjectList. JAdESSignatureCoreList is the core-level collection that creates JAdESSignatureCore
 * items and refuses to copy from any other collection type.
 */
namespace nsoftware.SecureBlackbox {
using System;
using System.Collections;
using Core;

public sealed class JAdESSignatureList : ICloneable, IList {

	/// <summary>
	/// Every operation goes through m_List. m_ListObj is set only when the inner list is a
	/// JAdESSignatureCoreList. It stays null for lists built from a plain IList, clones included,
	/// so GetUnderlyingObject returns null for those.
	/// </summary>
	IList m_List;
	JAdESSignatureCoreList m_ListObj;
	bool readOnly;

	public JAdESSignatureList() {
		m_ListObj = new JAdESSignatureCoreList();
		m_List = m_ListObj;
		this.readOnly = false;
	}

	internal JAdESSignatureList(IList list, bool readOnly) {
		m_ListObj = null;
		m_List = list;
		this.readOnly = readOnly;
	}

	/// <summary>
	/// The unused int only selects this overload over the IList one. It keeps m_ListObj set, so
	/// GetUnderlyingObject can return the core list.
	/// </summary>
	internal JAdESSignatureList(JAdESSignatureCoreList list, bool readOnly, int dummy) {
		m_ListObj = list;
		m_List = list;
		this.readOnly = readOnly;
	}

	internal object GetUnderlyingObject() {
		return m_ListObj;
	}

	/// <summary>
	/// The inner list receives the core object, not the wrapper, and its index is returned
	/// unchanged.
	/// </summary>
	public int Add(object value) {
		if (readOnly)
			throw new NotSupportedException("Operation prohibited: list is read-only.");
		return m_List.Add(UnwrapHelper(value));
	}

	/// <summary>
	/// Lookups compare the unwrapped core object, not the wrapper instance passed in.
	/// </summary>
	public bool Contains(object value) {
		return m_List.Contains(UnwrapHelper(value));
	}

	public int IndexOf(object value) {
		return m_List.IndexOf(UnwrapHelper(value));
	}

	public void Insert(int index, object value) {
		if (readOnly)
			throw new NotSupportedException("Operation prohibited: list is read-only.");
		m_List.Insert(index, UnwrapHelper(value));
	}

	object IList.this[int index] {
		get { return WrapHelper(m_List[index]); }
		set { 
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List[index] = UnwrapHelper(value); 
		}
	}

	public void Remove(object value) {
		if (readOnly)
			throw new NotSupportedException("Operation prohibited: list is read-only.");
		m_List.Remove(UnwrapHelper(value));
	}

	/// <summary>
	/// Copying stops when either the list or the array runs out, so a short array is filled
	/// silently instead of throwing.
	/// </summary>
	public void CopyTo(Array array, int index) {
		IEnumerator e = m_List.GetEnumerator();
		while (e.MoveNext() && index < array.Length) {
			array.SetValue(WrapHelper(e.Current), index++);
		}
	}

	/// <summary>
	/// A value that is already a wrapper is returned as is. Anything else is cast to
	/// JAdESSignatureCore, and a value of another type fails with InvalidCastException.
	/// </summary>
	static object Wrap(object o) {
		if (o is JAdESSignature)
			return o;
		else
			return new JAdESSignature((JAdESSignatureCore) o);
	}

	/// <summary>
	/// Mirrors Wrap: core objects pass through, wrappers yield their inner object, and any other
	/// type fails the cast.
	/// </summary>
	static object Unwrap(object o) {
		if (o is JAdESSignatureCore)
			return o;
		else
			return ((JAdESSignature) o).Unwrap();
	}


	private object WrapHelper(object o) {
		if (o != null)
			return Wrap(o);
		return null;
	}

	private object UnwrapHelper(object o) {
		if (o != null)
			return Unwrap(o);
		return null;
	}


	public int Count {
		get { return m_List.Count; }
	}

	public bool IsSynchronized {
		get { return m_List.IsSynchronized; }
	}

	public object SyncRoot {
		get { return m_List.SyncRoot; }
	}
	
	/** <summary>Adds copies of all elements of another collection.</summary> */
	public void AddRange(JAdESSignatureList coll) {
		// Each item is cloned before adding, so this list gets independent copies rather than
		// shared core objects. On a read-only list the first Add throws.
		foreach (JAdESSignature arrItem in coll)
			this.Add((JAdESSignature) arrItem.Clone());
	}
	
	/** <summary>Removes all elements from the collection.</summary> */
	public void Clear() {
		if (readOnly)
			throw new NotSupportedException("Operation prohibited: list is read-only.");
		m_List.Clear();
	}

	public bool IsFixedSize {
		get { return m_List.IsFixedSize; }
	}

	public bool IsReadOnly {
		get { return readOnly; }
	}

	public void RemoveAt(int index) {
		if (readOnly)
			throw new NotSupportedException("Operation prohibited: list is read-only.");
		m_List.RemoveAt(index);
	}

	/** <summary>Gets/sets a JAdESSignature object by index.</summary> */
	public JAdESSignature this[int index] {
		// Every read builds a new JAdESSignature around the same core object. Two reads of one
		// index therefore give different wrapper instances that share state.
		get { return (JAdESSignature) WrapHelper(m_List[index]); }
		set {
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List[index] = UnwrapHelper(value);
		}
	}

	IEnumerator IEnumerable.GetEnumerator() {
		return new ConvertingEnumerator(m_List.GetEnumerator(), new ObjectTransformEvent(Wrap));
	}	

	/// <summary>
	/// Each element's wrapper is cloned and then unwrapped, giving a deep copy with the same
	/// read-only setting. Null slots stay null.
	/// </summary>
	public object Clone() {
		ObjectList newList = new ObjectList();
		for (int i = 0; i < Count; i++) {
			newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
		}
		return new JAdESSignatureList((IList) newList, readOnly);
	}

}

}

namespace Core {

using System;
using System.Collections;

[ClassInfoAttribute("JAdESSignatureList", "JAdESSignature")]
public class JAdESSignatureCoreList : ConfigEntryList, IList {
	/// <summary>
	/// These factory overrides return an empty list of this type and a JAdESSignatureCore with its
	/// default state.
	/// </summary>
	public override ObjectCollection CreateInstance()
	{
		ObjectCollection a = new JAdESSignatureCoreList();
		return a;
	}
	public override CloneableItem CreateItem()
	{
		CloneableItem a = new JAdESSignatureCore();
		return a;
	}
	/** 
	 * Returns the signature at the given index. 
	 */
public JAdESSignatureCore GetSignatureAt(int a)
	{
		JAdESSignatureCoreList c = this;
		JAdESSignatureCore b = (JAdESSignatureCore) c.GetItem(a);
		return b;
	}
	public JAdESSignatureCoreList() : base()
	{
	}
	public override void DisposeManaged()
	{
		base.DisposeManaged();
	}
	public override void CopyFrom(ObjectCollection a)
	{
		if (!(a is JAdESSignatureCoreList)) {
			ValueUtilities.ThrowInvalidObjectType();
		}
		base.CopyFrom(a);
	}
	/// <summary>
	/// IndexerName makes this read-only indexer appear to other .NET languages as SignatureItem
	/// instead of the default Item. Its cast throws if the stored item is not a JAdESSignatureCore.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("SignatureItem")]
	public JAdESSignatureCore this[int a]
	{
		get {
			JAdESSignatureCoreList b = this;
			return b.GetSignatureAt(a);
		}
	}
// end of class JAdESSignatureCoreList
}

}
