/*
 * Wraps engine XML attribute objects for public use and lists them. XMLAttribute forwards its
 * read-only Name, Namespace, Prefix and Value to the engine object and turns MailException into
 * IPWorksException. XMLAttributeList views a caller-supplied IList of engine objects without
 * copying it. Writes unwrap wrappers before storing, reads wrap engine objects on the way out, and
 * every mutator first checks the read-only flag. XMLAttributeEnumerator does the wrapping during
 * enumeration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Generic;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
#pragma warning disable 1591

	public class XMLAttribute:IDisposable, ICloneable, IDescriptor {
		#region Interal Members
		/// <summary>
		/// The engine attribute that every property reads; Dispose sets it to null.
		/// </summary>
		private TlsHandshake.AttributeEntry2 obj;
		#endregion

		#region Constructor
		public XMLAttribute() {
			obj = new TlsHandshake.AttributeEntry2();
		}

		//for interal use only
		internal XMLAttribute(TlsHandshake.AttributeEntry2 obj) {
			this.obj = obj;
		}

		internal TlsHandshake.AttributeEntry2 Unwrap() {
		return obj;
		}
		#endregion

		#region Properties
		/// <summary>
		/// DefaultValue is designer metadata only; the actual value comes from the engine object.
		/// </summary>
		[DefaultValue("")]

		public String Name {
			get {
				try {
		return obj.GetLocalName();
				}
				catch (TlsHandshake.MailException ex) {
					// Engine failures reach callers as IPWorksException, and other exception types
					// pass through unchanged.
					throw new IPWorksException(ex);
				}
			}
		}

		[DefaultValue("")]

		public String Namespace {
			get {
				try {
		return obj.GetNamespaceUri();
				}
				catch (TlsHandshake.MailException ex) {
					throw new IPWorksException(ex);
				}
			}
		}

		[DefaultValue("")]

		public String Prefix {
			get {
				try {
		return obj.GetPrefix();
				}
				catch (TlsHandshake.MailException ex) {
					throw new IPWorksException(ex);
				}
			}
		}

		[DefaultValue("")]

		public String Value {
			get {
				try {
		return obj.GetValue();
				}
				catch (TlsHandshake.MailException ex) {
					throw new IPWorksException(ex);
				}
			}
		}

		#endregion

		#region Methods
		public void Dispose() {
			// The engine object is disposed only if it implements IDisposable. Either way the
			// reference is dropped, so the wrapper has no engine object afterward.
			if (obj != null && (object)obj is IDisposable) {
				((IDisposable)(object)obj).Dispose();
			}
			obj = null;
		}

		public Object Clone() {
		// The new wrapper holds whatever the engine object's Clone returns.
		return new XMLAttribute((TlsHandshake.AttributeEntry2)obj.Clone());
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string[] GetDescriptiveProps() {
		if ((object)obj is IDescriptor) return ((IDescriptor)(object)obj).GetDescriptiveProps();
		// Engine objects that do not describe themselves report no properties.
		return new string[0];
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool GetShouldSerialize() {
		// Returns false when the engine object does not implement IDescriptor.
		return ((object)obj is IDescriptor) && ((IDescriptor)(object)obj).GetShouldSerialize();
		}


		#endregion
}

public sealed class XMLAttributeList: IList<XMLAttribute>, IList, ICloneable {
    #region Interal Members
    private IList m_List;
    private bool readOnly;
    #endregion

	//for interal use only
	internal XMLAttributeList(IList list, bool readOnly) {
	// The list is held by reference and not copied, so edits made here reach the caller's list,
	// and edits made there show up here.
	m_List = list;
	this.readOnly = readOnly;
	}

	#region IList<XMLAttribute> Implementation
	public void Add(XMLAttribute value) {
	if (readOnly) {
		throw new NotSupportedException("Operation prohibited: list is read-only.");
	}
	m_List.Add(UnwrapHelper(value));
	}

	public bool Contains(XMLAttribute value) {
	// Unwrapping first lets a wrapper from an earlier read match the engine item it holds, even
	// though each read builds a new wrapper.
	return m_List.Contains(UnwrapHelper(value));
	}

	public int IndexOf(XMLAttribute value) {
	return m_List.IndexOf(UnwrapHelper(value));
	}

	public void Insert(int index, XMLAttribute value) {
	if (readOnly) {
		throw new NotSupportedException("Operation prohibited: list is read-only.");
	}
	m_List.Insert(index, UnwrapHelper(value));
	}
	#endregion

	#region ICollection<XMLAttribute> Implementation
	public bool Remove(XMLAttribute value) {
	if (readOnly) {
		throw new NotSupportedException("Operation prohibited: list is read-only.");
	}
	// Presence is read first because IList.Remove returns nothing.
	bool retVal = m_List.Contains(UnwrapHelper(value));
	m_List.Remove(UnwrapHelper(value));
	return retVal;
	}

	public void CopyTo(XMLAttribute[] array, int index) {
	IEnumerator e = GetEnumerator();
	// Stops once the array is full, and extra items are dropped without an error.
	while(e.MoveNext() && index<array.Length)
		array.SetValue(WrapHelper(e.Current), index++);
	}
	#endregion

	#region Enumeration
	/// <inheritdoc/>
	public IEnumerator<XMLAttribute> GetEnumerator() {
	return new XMLAttributeEnumerator(((IEnumerable)m_List).GetEnumerator(), new WrapDelegate(Wrap));
	}
	#endregion

	#region IList Implementation
    public int Add(object value) {
	if (readOnly) {
		throw new NotSupportedException("Operation prohibited: list is read-only.");
	}
	// Returns the index that the backing list reports for the new item.
	return m_List.Add(UnwrapHelper(value));
	}

    public bool Contains(object value) {
	return m_List.Contains(UnwrapHelper(value));
	}

    public int IndexOf(object value) {
	return m_List.IndexOf(UnwrapHelper(value));
	}

    public void Insert(int index, object value) {
	if (readOnly) {
		throw new NotSupportedException("Operation prohibited: list is read-only.");
	}
	m_List.Insert(index, UnwrapHelper(value));
	}


	/// <summary>
	/// Get wraps the item on each call. Set unwraps the value and is refused on a read-only list.
	/// </summary>
	object IList.this[int index] { get { return WrapHelper(m_List[index]); }
	set {
	if (readOnly) {
		throw new NotSupportedException("Operation prohibited: list is read-only.");
	}
	m_List[index] = UnwrapHelper(value); } }

    public void Remove(object value) {
	if (readOnly) {
		throw new NotSupportedException("Operation prohibited: list is read-only.");
	}
	m_List.Remove(UnwrapHelper(value));
	}
	#endregion


	#region ICollection Implementation
    public void CopyTo(Array array, int index) {
	// Enumerates the raw list and wraps each item here, unlike the typed CopyTo, which gets
	// wrappers from the enumerator.
	IEnumerator e = ((IEnumerable)m_List).GetEnumerator();
	while(e.MoveNext() && index<array.Length)
		array.SetValue(WrapHelper(e.Current), index++);
	}

	#endregion

    private static object Wrap(object o) {
	if (o is XMLAttribute) return o;
	// Wrappers pass through unchanged. Every read of an engine item builds a new wrapper, so two
	// reads are not the same instance.
	return new XMLAttribute((TlsHandshake.AttributeEntry2)o);
    }

    private static object Unwrap(object o) {
	if (o is TlsHandshake.AttributeEntry2) return o;
	// Anything that is neither an engine attribute nor an XMLAttribute fails the cast.
	return ((XMLAttribute)o).Unwrap();
    }

    private object WrapHelper(object o) {
	if (o == null) return null;
	return Wrap(o);
	}

    private object UnwrapHelper(object o) {
	if (o == null) return null;
	return Unwrap(o);
	}

	#region ICollection<XMLAttribute> Implementation

	/// <inheritdoc/>
	int ICollection<XMLAttribute>.Count { get { return Count; } }

	/// <inheritdoc/>
	int ICollection.Count { get { return Count; } }

	/// <inheritdoc/>
	public int Count { get {
	// Count, IsSynchronized, SyncRoot and IsFixedSize all come from the backing list.
	return ((ICollection)m_List).Count; } }


	/// <inheritdoc/>
	public bool IsSynchronized { get {
	return ((ICollection)m_List).IsSynchronized; } }

	/// <inheritdoc/>
	public object SyncRoot { get {
	return ((ICollection)m_List).SyncRoot; } }

	/// <inheritdoc/>
	public void AddRange(XMLAttributeList coll) {
	// Items are added as clones of the source items and go through Add, so a read-only target
	// throws on the first item.
	foreach(XMLAttribute o in coll)
		this.Add((XMLAttribute)o.Clone());
	}

	/// <inheritdoc/>
	public void Clear() {
	if (readOnly) {
		throw new NotSupportedException("Operation prohibited: list is read-only.");
	}
	m_List.Clear();

	}
	/// <inheritdoc/>
	void ICollection<XMLAttribute>.Clear() { Clear(); }

	/// <inheritdoc/>
	void IList.Clear() { Clear(); }
	#endregion

	#region IList Implementation
	/// <inheritdoc/>
	public bool IsFixedSize { get {
	return m_List.IsFixedSize; } }

	/// <inheritdoc/>
	public bool IsReadOnly { get {
	// Reports the flag given at construction, not the backing list's own read-only state.
	return readOnly; } }

	/// <inheritdoc/>
	bool ICollection<XMLAttribute>.IsReadOnly { get {
	return IsReadOnly; } }

	/// <inheritdoc/>
	bool IList.IsReadOnly { get {
	return IsReadOnly; } }

	/// <inheritdoc/>
	public void RemoveAt(int index) {
	if (readOnly) {
		throw new NotSupportedException("Operation prohibited: list is read-only.");
	}
	m_List.RemoveAt(index);

	}
	/// <inheritdoc/>
	void IList.RemoveAt(int index) {
	this.RemoveAt(index); }

	/// <inheritdoc/>
	void IList<XMLAttribute>.RemoveAt(int index) {
	this.RemoveAt(index); }
	#endregion


	public XMLAttribute this[int index] {
	// Each get builds a fresh wrapper around the engine item. Set stores the engine item held by
	// the given wrapper.
	get { return (XMLAttribute)WrapHelper(m_List[index]); }
	set {
	if (readOnly) {
		throw new NotSupportedException("Operation prohibited: list is read-only.");
	}
	m_List[index] = UnwrapHelper(value); }
	}

	#region IEnumerable Implementation
    IEnumerator IEnumerable.GetEnumerator() {
	return new WrappingEnumerator(((IEnumerable)m_List).GetEnumerator(), new WrapDelegate(Wrap));
	}
	#endregion

	#region Clone Implementation
	public object Clone() {
	// The copy keeps the read-only flag and holds the unwrapped clones, detached from the engine list.
	Common.ObjectList o = new Common.ObjectList();
	// Count and this[i] are read on every pass. Each this[i] call builds a new wrapper, and the
	// clone taken from it is unwrapped back to an engine item.
	for (int i=0; i<Count; i++) {
	o.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone())); }
	return new XMLAttributeList(o, readOnly);
	}
	#endregion
}


/// <summary>Enumerator implementation for IPWorks collection types.</summary>
public class XMLAttributeEnumerator: IEnumerator<XMLAttribute> {
    private IEnumerator m_Enumerator;
    private WrapDelegate Wrap;

    /// <inheritdoc/>
    internal XMLAttributeEnumerator(IEnumerator enumerator, WrapDelegate wrap) {
	// Each Current read passes the inner item through the list's Wrap, so null stays null and
	// engine attributes get new wrappers.
	m_Enumerator = enumerator;
	this.Wrap = wrap;
	}

    /// <inheritdoc/>
    protected Object WrapHelper(object o) {
	if (o == null) return null;
	return Wrap(o);
	}

	/// <inheritdoc/>
	public new XMLAttribute Current { get { return (XMLAttribute)WrapHelper(m_Enumerator.Current); } }

	object IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }

	/// <inheritdoc/>
	public bool MoveNext() { return m_Enumerator.MoveNext(); }
	/// <inheritdoc/>
	public void Reset() { m_Enumerator.Reset(); }
	/// <inheritdoc/>
	public void Dispose() { m_Enumerator = null; }
}

}
