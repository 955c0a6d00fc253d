/*
 * Wraps engine XML comment objects and lists them. XMLComment holds one engine text item, which is
 * created empty, built from a string, or taken from an existing item. It forwards Text get and set
 * to that item and turns MailException into IPWorksException. XMLCommentList views a
 * caller-supplied IList of engine items by reference. Writes unwrap wrappers before storing, reads
 * build wrappers, and each mutator checks the read-only flag first. XMLCommentEnumerator applies
 * the same wrapping while enumerating.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Generic;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
#pragma warning disable 1591

	public class XMLComment:IDisposable, ICloneable, IDescriptor {
		#region Interal Members
		/// <summary>
		/// The engine text item behind Text; Dispose sets it to null.
		/// </summary>
		private TlsHandshake.TextItem obj;
		#endregion

		#region Constructor
		public XMLComment() {
			obj = new TlsHandshake.TextItem();
		}

		public XMLComment(String text) {
			obj = new TlsHandshake.TextItem(text);
		}

		//for interal use only
		internal XMLComment(TlsHandshake.TextItem obj) {
			this.obj = obj;
		}

		internal TlsHandshake.TextItem Unwrap() {
		return obj;
		}
		#endregion

		#region Properties
		/// <summary>
		/// DefaultValue only informs designers; the starting text is whatever the engine item
		/// holds.
		/// </summary>
		[DefaultValue("")]

		public String Text {
			get {
				try {
		return obj.GetText();
				}
				catch (TlsHandshake.MailException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
		// The value goes straight to the engine item, and a MailException from it is rethrown as
		// IPWorksException.
		obj.SetText(value);
				}
				catch (TlsHandshake.MailException ex) {
					throw new IPWorksException(ex);
				}
			}
		}

		#endregion

		#region Methods
		public void Dispose() {
			// Disposes the engine item only when it implements IDisposable, then always drops the
			// reference.
			if (obj != null && (object)obj is IDisposable) {
				((IDisposable)(object)obj).Dispose();
			}
			obj = null;
		}

		public Object Clone() {
		// Clones at the engine level and wraps the result in a new XMLComment.
		return new XMLComment((TlsHandshake.TextItem)obj.Clone());
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string[] GetDescriptiveProps() {
		if ((object)obj is IDescriptor) return ((IDescriptor)(object)obj).GetDescriptiveProps();
		// An engine item without IDescriptor reports an empty array.
		return new string[0];
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool GetShouldSerialize() {
		// Short-circuits to false for an engine item without IDescriptor.
		return ((object)obj is IDescriptor) && ((IDescriptor)(object)obj).GetShouldSerialize();
		}


		#endregion
}

public sealed class XMLCommentList: IList<XMLComment>, IList, ICloneable {
    #region Interal Members
    private IList m_List;
    private bool readOnly;
    #endregion

	//for interal use only
	internal XMLCommentList(IList list, bool readOnly) {
	// No copy is made, so this list and its source are the same list.
	m_List = list;
	this.readOnly = readOnly;
	}

	#region IList<XMLComment> Implementation
	public void Add(XMLComment value) {
	if (readOnly) {
		throw new NotSupportedException("Operation prohibited: list is read-only.");
	}
	m_List.Add(UnwrapHelper(value));
	}

	public bool Contains(XMLComment value) {
	// Matching is on the unwrapped engine item, so any wrapper around that item is found.
	return m_List.Contains(UnwrapHelper(value));
	}

	public int IndexOf(XMLComment value) {
	return m_List.IndexOf(UnwrapHelper(value));
	}

	public void Insert(int index, XMLComment value) {
	if (readOnly) {
		throw new NotSupportedException("Operation prohibited: list is read-only.");
	}
	m_List.Insert(index, UnwrapHelper(value));
	}
	#endregion

	#region ICollection<XMLComment> Implementation
	public bool Remove(XMLComment value) {
	if (readOnly) {
		throw new NotSupportedException("Operation prohibited: list is read-only.");
	}
	// IList.Remove gives no result, so presence is checked before the call.
	bool retVal = m_List.Contains(UnwrapHelper(value));
	m_List.Remove(UnwrapHelper(value));
	return retVal;
	}

	public void CopyTo(XMLComment[] array, int index) {
	IEnumerator e = GetEnumerator();
	// Copying ends at the array's end without error, so later items are skipped.
	while(e.MoveNext() && index<array.Length)
		array.SetValue(WrapHelper(e.Current), index++);
	}
	#endregion

	#region Enumeration
	/// <inheritdoc/>
	public IEnumerator<XMLComment> GetEnumerator() {
	return new XMLCommentEnumerator(((IEnumerable)m_List).GetEnumerator(), new WrapDelegate(Wrap));
	}
	#endregion

	#region IList Implementation
    public int Add(object value) {
	if (readOnly) {
		throw new NotSupportedException("Operation prohibited: list is read-only.");
	}
	// Passes back the position that the backing list reports.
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
	/// The untyped indexer wraps on get and unwraps on set, and it refuses set on a read-only list.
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
	// Wraps raw list items itself, since it enumerates the backing list directly.
	IEnumerator e = ((IEnumerable)m_List).GetEnumerator();
	while(e.MoveNext() && index<array.Length)
		array.SetValue(WrapHelper(e.Current), index++);
	}

	#endregion

    private static object Wrap(object o) {
	// Wrappers pass through. Engine items get a new wrapper on every read.
	if (o is XMLComment) return o;
	return new XMLComment((TlsHandshake.TextItem)o);
    }

    private static object Unwrap(object o) {
	if (o is TlsHandshake.TextItem) return o;
	// Input that is neither an engine text item nor an XMLComment fails the cast.
	return ((XMLComment)o).Unwrap();
    }

    private object WrapHelper(object o) {
	if (o == null) return null;
	return Wrap(o);
	}

    private object UnwrapHelper(object o) {
	if (o == null) return null;
	return Unwrap(o);
	}

	#region ICollection<XMLComment> Implementation

	/// <inheritdoc/>
	int ICollection.Count { get { return Count; } }

	/// <inheritdoc/>
	int ICollection<XMLComment>.Count { get { return Count; } }

	/// <inheritdoc/>
	public int Count { get {
	// Counts come from the backing list, so they track changes made through it.
	return ((ICollection)m_List).Count; } }


	/// <inheritdoc/>
	public bool IsSynchronized { get {
	return ((ICollection)m_List).IsSynchronized; } }

	/// <inheritdoc/>
	public object SyncRoot { get {
	return ((ICollection)m_List).SyncRoot; } }

	/// <inheritdoc/>
	public void AddRange(XMLCommentList coll) {
	// Adds a clone of each source item through Add, so a read-only target throws
	// NotSupportedException on the first one.
	foreach(XMLComment o in coll)
		this.Add((XMLComment)o.Clone());
	}

	/// <inheritdoc/>
	public void Clear() {
	if (readOnly) {
		throw new NotSupportedException("Operation prohibited: list is read-only.");
	}
	m_List.Clear();

	}
	/// <inheritdoc/>
	void ICollection<XMLComment>.Clear() { Clear(); }

	/// <inheritdoc/>
	void IList.Clear() { Clear(); }
	#endregion

	#region IList Implementation
	/// <inheritdoc/>
	public bool IsFixedSize { get {
	return m_List.IsFixedSize; } }

	/// <inheritdoc/>
	public bool IsReadOnly { get {
	// The flag given at construction decides this, not the backing list.
	return readOnly; } }

	/// <inheritdoc/>
	bool ICollection<XMLComment>.IsReadOnly { get {
	return IsReadOnly; } }

	/// <inheritdoc/>
	bool IList.IsReadOnly { get {
	return IsReadOnly; } }

	/// <inheritdoc/>
	public void RemoveAt(int index) {
	if (readOnly) {
		throw new NotSupportedException("Operation prohibited: list is read-only.");
	}
	// Takes an index, so nothing needs unwrapping. Index range checks are left to the backing
	// list.
	m_List.RemoveAt(index);

	}
	/// <inheritdoc/>
	void IList.RemoveAt(int index) {
	this.RemoveAt(index); }

	/// <inheritdoc/>
	void IList<XMLComment>.RemoveAt(int index) {
	this.RemoveAt(index); }
	#endregion


	public XMLComment this[int index] {
	// A get wraps the engine item anew each time. A set stores the engine item from the given
	// wrapper.
	get { return (XMLComment)WrapHelper(m_List[index]); }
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
	// The copy keeps the read-only flag and holds the unwrapped clones, detached from this list's
	// engine list.
	Common.ObjectList o = new Common.ObjectList();
	// Every pass rereads Count and this[i]. Each this[i] read yields a new wrapper, and its clone
	// is unwrapped to an engine item.
	for (int i=0; i<Count; i++) {
	o.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone())); }
	return new XMLCommentList(o, readOnly);
	}
	#endregion
}


/// <summary>Enumerator implementation for IPWorks collection types.</summary>
public class XMLCommentEnumerator: IEnumerator<XMLComment> {
    private IEnumerator m_Enumerator;
    private WrapDelegate Wrap;

    /// <inheritdoc/>
    internal XMLCommentEnumerator(IEnumerator enumerator, WrapDelegate wrap) {
	// The delegate passed in is the list's Wrap, applied to each Current read, with null kept as
	// null.
	m_Enumerator = enumerator;
	this.Wrap = wrap;
	}

    /// <inheritdoc/>
    protected Object WrapHelper(object o) {
	if (o == null) return null;
	return Wrap(o);
	}

	/// <inheritdoc/>
	public new XMLComment Current { get { return (XMLComment)WrapHelper(m_Enumerator.Current); } }

	object IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }

	/// <inheritdoc/>
	public bool MoveNext() { return m_Enumerator.MoveNext(); }
	/// <inheritdoc/>
	public void Reset() { m_Enumerator.Reset(); }
	/// <inheritdoc/>
	public void Dispose() { m_Enumerator = null; }
}

}
