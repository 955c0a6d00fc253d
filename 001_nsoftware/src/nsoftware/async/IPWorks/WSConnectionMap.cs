/*
 * Exposes a caller-supplied dictionary of engine connection objects as a dictionary of
 * WSConnection wrappers keyed by plain objects. The dictionary is held by reference, so changes
 * made here land in it directly. Values go in unwrapped through UnwrapHelper and come out wrapped
 * through the indexer and the enumerators. No read-only flag is checked here, so refusing changes
 * is left to the backing dictionary. Clone copies the entries into a fresh Hashtable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Generic;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
#pragma warning disable 1591

public sealed class WSConnectionMap: IDictionary<Object, WSConnection>, ICloneable {
    #region Members
    private IDictionary map;
    #endregion

	#region IDictionary<TKey, TValue> Implementation
	/// <inheritdoc/>
	public void Add(object key, WSConnection value) {
	map.Add(key, UnwrapHelper(value));
	}

	/// <inheritdoc/>
	public void Add(KeyValuePair<object, WSConnection> item) {
	Add(item.Key, item.Value);
	}

	/// <inheritdoc/>
	public bool ContainsKey(object key) {
	return map.Contains(key);
	}

	/// <inheritdoc/>
	public bool Contains(KeyValuePair<object, WSConnection> item) {
	// Only the key is tested; the pair's value is not compared.
	return map.Contains(item.Key);
	}

	/// <inheritdoc/>
	public ICollection<object> Keys { get {
		return new KeyCollection(map.Keys, true); } }

	/// <inheritdoc/>
	public bool Remove(object key) {
	// Presence is read first because IDictionary.Remove returns nothing.
	bool retVal = ContainsKey(key);
	map.Remove(key);
	return retVal;
	}

	/// <inheritdoc/>
	public bool TryGetValue(object key, out WSConnection value) {
	bool retVal = ContainsKey(key);
	// The indexer is read even when the key is absent, so the value returned then depends on the
	// backing dictionary's indexer.
	value =  this[key];
	return retVal;
	}

	/// <inheritdoc/>
	public void CopyTo(KeyValuePair<Object, WSConnection>[] array, int index) {
	// Nothing checks the array length, so the array must have room for Count entries starting at
	// index.
	foreach(KeyValuePair<object, WSConnection> k in this) {
		array.SetValue(k, index++);
	}
	}

	/// <inheritdoc/>
	public bool Remove(KeyValuePair<object, WSConnection> item) {
	// Both sides are unwrapped, so a wrapper and its engine object compare by the engine object.
	// The entry is removed only when the key and the value both match.
	bool retVal = ContainsKey(item.Key) && object.Equals(UnwrapHelper(map[item.Key]), UnwrapHelper(item.Value));
	if (retVal) map.Remove(item.Key);
	return retVal;
	}

	/// <inheritdoc/>
	IEnumerator<KeyValuePair<Object, WSConnection>> IEnumerable<KeyValuePair<Object, WSConnection>>.GetEnumerator() {
	return new WSConnectionMapEnumerator(map.GetEnumerator(), new WrapDelegate(Wrap));
	}

	/// <inheritdoc/>
	public ICollection<WSConnection> Values { get {
		// Values is a read-only snapshot, because WSConnectionList copies the values on
		// construction.
		return new WSConnectionList((ICollection)map.Values, true);
	} }

    public IEnumerator GetEnumerator() {
	return new WrappingEnumerator2(map.GetEnumerator(), new WrapDelegate(Wrap));
	}

	//for interal use only
	internal WSConnectionMap(IDictionary map) {
	this.map = map;
	}

    /// <summary>
    /// Wrappers pass through unchanged, so the store may hold either form. Each read of an engine
    /// object builds a new wrapper.
    /// </summary>
    private static object Wrap(object o) {
	if (o is WSConnection) return o;
	return new WSConnection((TlsHandshake.NativeConnection)o);
    }

    private static object Unwrap(object o) {
	if (o is TlsHandshake.NativeConnection) return o;
	return ((WSConnection)o).Unwrap();
    }

    private object WrapHelper(object o) {
	if (o == null) return null;
	return Wrap(o);
	}

    private object UnwrapHelper(object o) {
	if (o == null) return null;
	return Unwrap(o);
	}

	#endregion
	#region IDictionary Implementation
	/// <inheritdoc/>
	public void Clear() {
	map.Clear();
	}
	/// <inheritdoc/>
	public bool IsReadOnly { get {
	return map.IsReadOnly; } }
	/// <inheritdoc/>
	public WSConnection this[object key] {
	get { return (WSConnection)WrapHelper(map[key]); }
	set { map[key] = UnwrapHelper(value); } }
	/// <inheritdoc/>
	public int Count { get {
	return ((ICollection)map).Count; } }
	#endregion

#region ICloneable Implementation
	public object Clone() {
	System.Collections.Hashtable map = new System.Collections.Hashtable();
	IEnumerator e = ((IEnumerable<object>)this.Keys).GetEnumerator();
	while (e.MoveNext()) {
	object o = e.Current;
	// Each value is cloned through its wrapper and stored unwrapped, so the copy holds engine
	// objects, and null values stay null. Each this[o] read builds a new wrapper.
	map.Add(o, this[o] == null ? null : UnwrapHelper(this[o].Clone()));
	}
	return new WSConnectionMap(map);
	}
#endregion
}


}
