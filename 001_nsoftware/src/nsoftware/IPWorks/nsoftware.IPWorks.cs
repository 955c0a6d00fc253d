/*
 * Exposes internal name-value, link and property entries as public typed objects and lists. Each
 * list type keeps a non-generic IList of bare entries and converts inside every member: arguments
 * are unwrapped to the entry they hold before going down, and stored entries come back wrapped in
 * a fresh public object, whether read by indexer, enumerator or CopyTo. A readOnly flag set at
 * construction makes every mutating list member throw NotSupportedException, while reads stay
 * open. The entry wrappers forward property reads and writes to the held entry and turn its
 * NativeException into IPWorksException. The enumerator types apply the list's Wrap delegate to
 * each element the inner enumerator yields.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Security.Cryptography.X509Certificates;


namespace nsoftware.IPWorks {
//OAuthParamList
	public sealed class OAuthParamList : System.Collections.Generic.IList<OAuthParam>, System.Collections.IList, System.Collections.ICollection, ICloneable {
		/// <summary>
		/// Holds bare entries; every public member converts between them and wrappers at its
		/// boundary.
		/// </summary>
		private IList m_List;
		/// <summary>
		/// Fixed at construction and carried over by Clone. It guards only the members of this
		/// wrapper; the list passed in can still be changed by whoever else holds it.
		/// </summary>
		private readonly bool readOnly;
		/// <summary>
		/// Keeps the given list by reference rather than copying it. Entries the owner changes
		/// later show up here, and entries added here land in the owner's list.
		/// </summary>
		internal OAuthParamList(IList list, bool readOnly) {
			this.m_List = list; this.readOnly = readOnly;				
		}

    public void Add(OAuthParam value) {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			
			// Only this typed Add turns a NativeException from the inner list into
			// IPWorksException. The other mutators let such exceptions pass unchanged.
			try {
 			  // Only the entry held by the wrapper is stored, not the wrapper itself. A null value
 			  // is passed down as null.
 			  this.m_List.Add(this.UnwrapHelper(value));
			} catch (CertificateTools.NativeException e) {
			  throw new IPWorksException(e);
			}
		}

    public bool Contains(OAuthParam value) {
			// Equality is judged by the inner list on bare entries, so two distinct wrappers
			// around the same entry count as the same item.
			return this.m_List.Contains(this.UnwrapHelper(value));
		}

    public int IndexOf(OAuthParam value) {
			return this.m_List.IndexOf(this.UnwrapHelper(value));
		}

    public void Insert(int index, OAuthParam value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			this.m_List.Insert(index, this.UnwrapHelper(value));
		}

    public bool Remove(OAuthParam value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// Contains runs first so the return value reports whether the entry was present before
			// removal. Removing an entry that is not in the list returns false and leaves the list
			// as it was.
			bool contains = this.m_List.Contains(this.UnwrapHelper(value));
			this.m_List.Remove(this.UnwrapHelper(value));
			return contains;
		}

		public void CopyTo(OAuthParam[] array, int index) {
			// GetEnumerator already yields wrappers, and Wrap passes an existing wrapper through
			// as-is, so each item is wrapped only once. Copying stops at the end of the array:
			// with five items, an array of length 4 and index 2, only the first two items are
			// copied, into slots 2 and 3.
			IEnumerator e = this.GetEnumerator();
			while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
		}

    public System.Collections.Generic.IEnumerator<OAuthParam> GetEnumerator() {
		  // Passes the static Wrap as the transform, so each element becomes an OAuthParam only
		  // when Current is read.
		  return new OAuthParamEnumerator(this.m_List.GetEnumerator(), new CertificateTools.ObjectTransform(Wrap));
		}

		//IList implementation
    public int Add(object value) {
			// Returns the index the inner list reports for the new entry. A value that is neither
			// an OAuthParam nor a bare entry fails the cast in Unwrap with InvalidCastException.
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			return this.m_List.Add(UnwrapHelper(value));
		}

    public bool Contains(object value) {
			return this.m_List.Contains(UnwrapHelper(value));
		}

    public int IndexOf(object value) {
			return this.m_List.IndexOf(UnwrapHelper(value));
		}

    public void Insert(int index, object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			this.m_List.Insert(index, this.UnwrapHelper(value));
		}

		/// <summary>
		/// The explicit IList indexer returns object. The typed indexer further down does the same
		/// conversion but returns OAuthParam.
		/// </summary>
		object IList.this[int index] {
			// Each read builds a new wrapper around the stored entry, so two reads of one index
			// give different objects that share one entry.
			get { return this.WrapHelper(this.m_List[index]); }
			set { 
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				this.m_List[index] = this.UnwrapHelper(value); }
		}

    public void Remove(object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			this.m_List.Remove(this.UnwrapHelper(value));
		}

    public void CopyTo(Array array, int index) {
			// Unlike the typed overload, this reads the inner list directly and wraps each item
			// here. The array's element type must accept OAuthParam, or SetValue throws.
			IEnumerator e = this.m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
		}	

		//Helper methods
    private static Object Wrap(Object o) {
			// Objects that are already wrappers pass through unchanged, so wrapping twice is
			// harmless. Anything else must be a bare entry, or the cast throws.
			if (o is OAuthParam) {return o;}
			return new OAuthParam((CertificateTools.NameValueEntry)o);
	  }
	  private static Object Unwrap(Object o) {
			// Mirror of Wrap: a bare entry passes through, so both wrapped and unwrapped values
			// can be handed to any list member.
			if (o is CertificateTools.NameValueEntry) {return o;}
      return ((OAuthParam)o).Unwrap();
	  }
    private Object WrapHelper(Object o) {
      // Null maps to null in both directions, so the list can hold null slots without either cast
      // running.
      if (o != null) return Wrap(o);
			return null;
    }
    private Object UnwrapHelper(Object o) {
      if (o != null) return Unwrap(o);
			return null;
    }
  
		//Implementations
		public int Count { get { return this.m_List.Count; } }
		/// <summary>
		/// Synchronization is left to the inner list; this wrapper adds no locking of its own.
		/// </summary>
		public bool IsSynchronized { get { return this.m_List.IsSynchronized; } }
		public object SyncRoot { get { return this.m_List.SyncRoot; } }


    public void AddRange(OAuthParamList coll) {
			// Each source item is cloned before Add, so the two lists end up with separate
			// entries. Because the typed Add is used, the read-only check runs for every item.
			foreach (OAuthParam o in coll) this.Add((OAuthParam)o.Clone());
			return;
		}

    public void Clear() {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			this.m_List.Clear();
		}

		public bool IsFixedSize { get { return this.m_List.IsFixedSize; } }
		/// <summary>
		/// Reports the wrapper's own flag, not any read-only state of the inner list.
		/// </summary>
		public bool IsReadOnly { get { return this.readOnly; } }
		public void RemoveAt(int index) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			this.m_List.RemoveAt(index);
		}
    public OAuthParam this[int index] {
			// The cast holds because Wrap returns an OAuthParam for every non-null entry.
			get { return (OAuthParam)this.WrapHelper(this.m_List[index]); }
			set { 
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				this.m_List[index] = this.UnwrapHelper(value); }
    }

		//IEnumerable implementation
    IEnumerator IEnumerable.GetEnumerator() {
			// Non-generic enumeration uses the shared WrappingEnumerator with the same Wrap, so
			// both enumeration paths yield the same wrapper type.
			return new CertificateTools.WrappingEnumerator(this.m_List.GetEnumerator(), new CertificateTools.ObjectTransform(Wrap));
		}
		public object Clone() {
			Asn1Support.ObjectList temp = new Asn1Support.ObjectList();
			// Enumerating this yields wrappers. Each one is cloned and reduced back to its entry,
			// so the new ObjectList stores bare entries and shares no list with the owner. Null
			// slots stay null.
			foreach(OAuthParam o in this) temp.Add(o == null ? null : UnwrapHelper(o.Clone()));
			// The copy keeps the source's read-only setting.
			return new OAuthParamList(temp, this.readOnly);
		}
	} // OAuthParamList

	
	/// <summary>
	/// Adapts a non-generic enumerator of bare entries to IEnumerator&lt;OAuthParam&gt; by running
	/// the given transform on each element when it is read. MoveNext and Reset go straight to the
	/// inner enumerator.
	/// </summary>
	public class OAuthParamEnumerator : System.Collections.Generic.IEnumerator<OAuthParam>, System.Collections.IEnumerator, IDisposable {
		private IEnumerator m_Enumerator;
		private CertificateTools.ObjectTransform Wrap;
		internal OAuthParamEnumerator(IEnumerator enumerator, CertificateTools.ObjectTransform wrap) {
			this.m_Enumerator = enumerator; this.Wrap = wrap;				
		}
    protected Object WrapHelper(Object o) {
      if (o != null) return Wrap(o);
			return null;
    }
		/// <summary>
		/// Current is wrapped on every access, so reading it twice at one position yields two
		/// wrapper objects over one entry.
		/// </summary>
		public OAuthParam Current { get { return (OAuthParam)WrapHelper(m_Enumerator.Current); } }
		object IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }
    public bool MoveNext() { return m_Enumerator.MoveNext(); }
    public void Reset() { m_Enumerator.Reset(); }
    /// <summary>
    /// Dispose only drops the reference to the inner enumerator; it does not call Dispose on it.
    /// </summary>
    public void Dispose() { m_Enumerator = null; }
	} //OAuthParamEnumerator
//ODataEntryLink
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
  public class ODataEntryLink : ICloneable, IDisposable, CertificateTools.IDescriptiveProps  {
    /// <summary>
    /// The held entry. Both properties read from it, and Dispose sets it to null.
    /// </summary>
    CertificateTools.EntryLink obj;
		public ODataEntryLink() {
			// The public constructor starts from a new empty entry that belongs to no list.
			obj = new CertificateTools.EntryLink();
		}
	  internal ODataEntryLink(CertificateTools.EntryLink obj) {
			// Wraps an existing entry by reference, as the list's Wrap does, so this object and
			// the list see the same entry.
			this.obj = obj;
		}
		internal CertificateTools.EntryLink Unwrap() {
			// Returns the very entry held, which the list wrappers store in place of this object.
			return this.obj;
		}
		
    /// <summary>
    /// DefaultValue tells designers and property grids which value counts as unset. This property
    /// has no setter.
    /// </summary>
    [DefaultValue("")]
    public string ResourcePath { 
      get {
        try {
          // ResourcePath is served by the entry's GetHref.
          return obj.GetHref();
        } catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e);
        }
			} 
		}

    [DefaultValue("")]
    public string Title { 
      get {
        try {
          return obj.GetTitle();
        } catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e);
        }
			} 
		}

	
		/// <summary>
		/// The entry is disposed only when it implements IDisposable, and the field is cleared
		/// either way. A second Dispose call finds null and does nothing.
		/// </summary>
		public void Dispose() {
			if (obj != null) {
				System.IDisposable d = obj as System.IDisposable;
				if (d != null) {
					d.Dispose();
				}
				d = null;
			}
			obj = null;
		}

		public object Clone() {
			// The copy wraps the entry's own Clone result, so it does not share this object's
			// entry.
			return new ODataEntryLink((CertificateTools.EntryLink)obj.Clone());
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // Forwards to the entry when it supports IDescriptiveProps and otherwise returns an empty
      // array. EditorBrowsable Never hides the method from IntelliSense.
      CertificateTools.IDescriptiveProps obj1 = obj as CertificateTools.IDescriptiveProps;
      if (obj1 != null) return obj1.GetDescriptiveProps();
      return new string[]{};
    }
		[EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      CertificateTools.IDescriptiveProps obj1 = obj as CertificateTools.IDescriptiveProps;
      // Falls back to false when the entry does not implement the interface.
      if (obj1 != null) return obj1.GetShouldSerialize();
      return false;
    }
	} // ODataEntryLink


//ODataEntryLinkList
	public sealed class ODataEntryLinkList : System.Collections.Generic.IList<ODataEntryLink>, System.Collections.IList, System.Collections.ICollection, ICloneable {
		/// <summary>
		/// Bare EntryLink objects, or null; each public member wraps or unwraps at its boundary.
		/// </summary>
		private IList m_List;
		private readonly bool readOnly;
		/// <summary>
		/// Shares the passed list with the caller rather than copying it.
		/// </summary>
		internal ODataEntryLinkList(IList list, bool readOnly) {
			this.m_List = list; this.readOnly = readOnly;				
		}

    public void Add(ODataEntryLink value) {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			
			try {
 			  // The ODataEntryLink itself is not kept, only its entry, so later reads return new
 			  // wrappers.
 			  this.m_List.Add(this.UnwrapHelper(value));
			} catch (CertificateTools.NativeException e) {
			  throw new IPWorksException(e);
			}
		}

    public bool Contains(ODataEntryLink value) {
			// Matching is done by the inner list on entries, not on wrapper identity.
			return this.m_List.Contains(this.UnwrapHelper(value));
		}

    public int IndexOf(ODataEntryLink value) {
			return this.m_List.IndexOf(this.UnwrapHelper(value));
		}

    public void Insert(int index, ODataEntryLink value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			this.m_List.Insert(index, this.UnwrapHelper(value));
		}

    public bool Remove(ODataEntryLink value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// Checked before removal so the result tells whether anything was there to remove.
			bool contains = this.m_List.Contains(this.UnwrapHelper(value));
			this.m_List.Remove(this.UnwrapHelper(value));
			return contains;
		}

		public void CopyTo(ODataEntryLink[] array, int index) {
			// Items beyond the end of the array are skipped without error.
			IEnumerator e = this.GetEnumerator();
			while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
		}

    public System.Collections.Generic.IEnumerator<ODataEntryLink> GetEnumerator() {
		  // Elements become ODataEntryLink objects only as Current is read.
		  return new ODataEntryLinkEnumerator(this.m_List.GetEnumerator(), new CertificateTools.ObjectTransform(Wrap));
		}

		//IList implementation
    public int Add(object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// Read-only lists throw before any conversion; other values must be a wrapper or an
			// EntryLink, or Unwrap's cast throws.
			return this.m_List.Add(UnwrapHelper(value));
		}

    public bool Contains(object value) {
			return this.m_List.Contains(UnwrapHelper(value));
		}

    public int IndexOf(object value) {
			return this.m_List.IndexOf(UnwrapHelper(value));
		}

    public void Insert(int index, object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			this.m_List.Insert(index, this.UnwrapHelper(value));
		}

		object IList.this[int index] {
			// Gives a new wrapper over the stored entry on each read.
			get { return this.WrapHelper(this.m_List[index]); }
			set { 
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				this.m_List[index] = this.UnwrapHelper(value); }
		}

    public void Remove(object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			this.m_List.Remove(this.UnwrapHelper(value));
		}

    public void CopyTo(Array array, int index) {
			// Wraps each entry here, because the inner enumerator yields bare entries.
			IEnumerator e = this.m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
		}	

		//Helper methods
    private static Object Wrap(Object o) {
			// An ODataEntryLink passes through unchanged; any other non-null value is cast to
			// EntryLink and wrapped.
			if (o is ODataEntryLink) {return o;}
			return new ODataEntryLink((CertificateTools.EntryLink)o);
	  }
	  private static Object Unwrap(Object o) {
			// Returns an EntryLink as-is and otherwise takes the entry out of the wrapper.
			if (o is CertificateTools.EntryLink) {return o;}
      return ((ODataEntryLink)o).Unwrap();
	  }
    private Object WrapHelper(Object o) {
      if (o != null) return Wrap(o);
			return null;
    }
    private Object UnwrapHelper(Object o) {
      if (o != null) return Unwrap(o);
			return null;
    }
  
		//Implementations
		public int Count { get { return this.m_List.Count; } }
		public bool IsSynchronized { get { return this.m_List.IsSynchronized; } }
		public object SyncRoot { get { return this.m_List.SyncRoot; } }


    public void AddRange(ODataEntryLinkList coll) {
			// Adds clones, not the source's wrappers, so the lists hold separate entries.
			foreach (ODataEntryLink o in coll) this.Add((ODataEntryLink)o.Clone());
			return;
		}

    public void Clear() {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			this.m_List.Clear();
		}

		public bool IsFixedSize { get { return this.m_List.IsFixedSize; } }
		public bool IsReadOnly { get { return this.readOnly; } }
		public void RemoveAt(int index) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			this.m_List.RemoveAt(index);
		}
    public ODataEntryLink this[int index] {
			get { return (ODataEntryLink)this.WrapHelper(this.m_List[index]); }
			set { 
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				this.m_List[index] = this.UnwrapHelper(value); }
    }

		//IEnumerable implementation
    IEnumerator IEnumerable.GetEnumerator() {
			// The non-generic path applies the same Wrap as the typed enumerator.
			return new CertificateTools.WrappingEnumerator(this.m_List.GetEnumerator(), new CertificateTools.ObjectTransform(Wrap));
		}
		/// <summary>
		/// The copy holds the bare entries of the new ODataEntryLink clones, as this list does.
		/// </summary>
		public object Clone() {
			Asn1Support.ObjectList temp = new Asn1Support.ObjectList();
			foreach(ODataEntryLink o in this) temp.Add(o == null ? null : UnwrapHelper(o.Clone()));
			// The clone is read-only exactly when this list is.
			return new ODataEntryLinkList(temp, this.readOnly);
		}
	} // ODataEntryLinkList

	
	/// <summary>
	/// Yields ODataEntryLink objects over an enumerator of bare EntryLink entries by applying the
	/// stored transform at each read.
	/// </summary>
	public class ODataEntryLinkEnumerator : System.Collections.Generic.IEnumerator<ODataEntryLink>, System.Collections.IEnumerator, IDisposable {
		private IEnumerator m_Enumerator;
		private CertificateTools.ObjectTransform Wrap;
		internal ODataEntryLinkEnumerator(IEnumerator enumerator, CertificateTools.ObjectTransform wrap) {
			this.m_Enumerator = enumerator; this.Wrap = wrap;				
		}
    protected Object WrapHelper(Object o) {
      if (o != null) return Wrap(o);
			return null;
    }
		public ODataEntryLink Current { get { return (ODataEntryLink)WrapHelper(m_Enumerator.Current); } }
		object IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }
    public bool MoveNext() { return m_Enumerator.MoveNext(); }
    public void Reset() { m_Enumerator.Reset(); }
    /// <summary>
    /// Releases only the reference to the inner enumerator.
    /// </summary>
    public void Dispose() { m_Enumerator = null; }
	} //ODataEntryLinkEnumerator
//ODataEntryProperty
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
  public class ODataEntryProperty : ICloneable, IDisposable, CertificateTools.IDescriptiveProps  {
    /// <summary>
    /// The held entry that every property reads and writes.
    /// </summary>
    CertificateTools.EntryProperty obj;
		public ODataEntryProperty() {
			obj = new CertificateTools.EntryProperty();
		}
		public ODataEntryProperty(string name, string value) {
			// The new entry takes the given name and value.
			obj = new CertificateTools.EntryProperty(name, value);
		}
		public ODataEntryProperty(string name, string value, string schemaType) {
			// Same as the two-argument form, plus a schema type passed to the entry.
			obj = new CertificateTools.EntryProperty(name, value, schemaType);
		}
	  internal ODataEntryProperty(CertificateTools.EntryProperty obj) {
			// Wraps an existing entry by reference, so setters here change the entry stored in the
			// list.
			this.obj = obj;
		}
		internal CertificateTools.EntryProperty Unwrap() {
			return this.obj;
		}
		
    [DefaultValue("")]
    public string Attributes { 
      get {
        try {
          // Attributes is served by the entry's raw value.
          return obj.GetRawValue();
        } catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e);
        }
			} 
			set {
			  try {
			    // Errors from the entry on write are also turned into IPWorksException.
			    obj.SetRawValue(value);
		    }catch (CertificateTools.NativeException e) {
		      throw new IPWorksException(e);
        }
			}
		}

    [DefaultValue(false)]
    public bool IsNull { 
      get {
        try {
          // Reads the entry's null flag; the default shown to designers is false.
          return obj.IsNull();
        } catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e);
        }
			} 
			set {
			  try {
			    // Sets the entry's null flag through SetIsNull.
			    obj.SetIsNull(value);
		    }catch (CertificateTools.NativeException e) {
		      throw new IPWorksException(e);
        }
			}
		}

    [DefaultValue("")]
    public string Name { 
      get {
        try {
          return obj.GetName();
        } catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e);
        }
			} 
			set {
			  try {
			    obj.SetName(value);
		    }catch (CertificateTools.NativeException e) {
		      throw new IPWorksException(e);
        }
			}
		}

    [DefaultValue("")]
    public string SchemaType { 
      get {
        try {
          // SchemaType maps to the entry's type name.
          return obj.GetTypeName();
        } catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e);
        }
			} 
			set {
			  try {
			    obj.SetTypeName(value);
		    }catch (CertificateTools.NativeException e) {
		      throw new IPWorksException(e);
        }
			}
		}

    [DefaultValue("")]
    public string Value { 
      get {
        try {
          return obj.GetValue();
        } catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e);
        }
			} 
			set {
			  try {
			    obj.SetValue(value);
		    }catch (CertificateTools.NativeException e) {
		      throw new IPWorksException(e);
        }
			}
		}

    [DefaultValue("")]
    public string XPath { 
      get {
        try {
          // XPath is read-only and comes from the entry's source path.
          return obj.GetSourcePath();
        } catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e);
        }
			} 
		}

	
		/// <summary>
		/// Disposes the entry when it is IDisposable and then clears the reference, so repeat calls
		/// do nothing.
		/// </summary>
		public void Dispose() {
			if (obj != null) {
				System.IDisposable d = obj as System.IDisposable;
				if (d != null) {
					d.Dispose();
				}
				d = null;
			}
			obj = null;
		}

		public object Clone() {
			// The copy holds the entry's Clone result, so setters on the copy leave this entry
			// untouched.
			return new ODataEntryProperty((CertificateTools.EntryProperty)obj.Clone());
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // Returns the entry's descriptive property names, or an empty array when the entry lacks the
      // interface.
      CertificateTools.IDescriptiveProps obj1 = obj as CertificateTools.IDescriptiveProps;
      if (obj1 != null) return obj1.GetDescriptiveProps();
      return new string[]{};
    }
		[EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      CertificateTools.IDescriptiveProps obj1 = obj as CertificateTools.IDescriptiveProps;
      // Defaults to false when the entry cannot report this.
      if (obj1 != null) return obj1.GetShouldSerialize();
      return false;
    }
	} // ODataEntryProperty


//ODataEntryPropertyList
	public sealed class ODataEntryPropertyList : System.Collections.Generic.IList<ODataEntryProperty>, System.Collections.IList, System.Collections.ICollection, ICloneable {
		/// <summary>
		/// Bare EntryProperty objects, or null, in the order the inner list keeps them.
		/// </summary>
		private IList m_List;
		private readonly bool readOnly;
		/// <summary>
		/// Stores the caller's list itself, so both sides see the same entries.
		/// </summary>
		internal ODataEntryPropertyList(IList list, bool readOnly) {
			this.m_List = list; this.readOnly = readOnly;				
		}

    public void Add(ODataEntryProperty value) {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			
			try {
 			  // Stores the entry, so edits made later through the passed-in ODataEntryProperty
 			  // reach the stored item.
 			  this.m_List.Add(this.UnwrapHelper(value));
			} catch (CertificateTools.NativeException e) {
			  throw new IPWorksException(e);
			}
		}

    public bool Contains(ODataEntryProperty value) {
			// Two wrappers over one entry match the same stored item.
			return this.m_List.Contains(this.UnwrapHelper(value));
		}

    public int IndexOf(ODataEntryProperty value) {
			return this.m_List.IndexOf(this.UnwrapHelper(value));
		}

    public void Insert(int index, ODataEntryProperty value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			this.m_List.Insert(index, this.UnwrapHelper(value));
		}

    public bool Remove(ODataEntryProperty value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// The result is taken before Remove, so it reflects the state before the call.
			bool contains = this.m_List.Contains(this.UnwrapHelper(value));
			this.m_List.Remove(this.UnwrapHelper(value));
			return contains;
		}

		public void CopyTo(ODataEntryProperty[] array, int index) {
			// Each item passes through Wrap a second time, which returns it unchanged.
			IEnumerator e = this.GetEnumerator();
			while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
		}

    public System.Collections.Generic.IEnumerator<ODataEntryProperty> GetEnumerator() {
		  // Wrapping happens lazily, once per read of Current.
		  return new ODataEntryPropertyEnumerator(this.m_List.GetEnumerator(), new CertificateTools.ObjectTransform(Wrap));
		}

		//IList implementation
    public int Add(object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// Returns the inner list's index for the added entry.
			return this.m_List.Add(UnwrapHelper(value));
		}

    public bool Contains(object value) {
			return this.m_List.Contains(UnwrapHelper(value));
		}

    public int IndexOf(object value) {
			return this.m_List.IndexOf(UnwrapHelper(value));
		}

    public void Insert(int index, object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			this.m_List.Insert(index, this.UnwrapHelper(value));
		}

		object IList.this[int index] {
			// Wrapping builds a new ODataEntryProperty each time, over the same stored entry.
			get { return this.WrapHelper(this.m_List[index]); }
			set { 
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				this.m_List[index] = this.UnwrapHelper(value); }
		}

    public void Remove(object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			this.m_List.Remove(this.UnwrapHelper(value));
		}

    public void CopyTo(Array array, int index) {
			// Copies until the array is full or the list ends, whichever comes first.
			IEnumerator e = this.m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
		}	

		//Helper methods
    private static Object Wrap(Object o) {
			// Leaves wrappers as they are; anything else is cast to EntryProperty.
			if (o is ODataEntryProperty) {return o;}
			return new ODataEntryProperty((CertificateTools.EntryProperty)o);
	  }
	  private static Object Unwrap(Object o) {
			// Accepts either form and yields the bare entry.
			if (o is CertificateTools.EntryProperty) {return o;}
      return ((ODataEntryProperty)o).Unwrap();
	  }
    private Object WrapHelper(Object o) {
      if (o != null) return Wrap(o);
			return null;
    }
    private Object UnwrapHelper(Object o) {
      if (o != null) return Unwrap(o);
			return null;
    }
  
		//Implementations
		public int Count { get { return this.m_List.Count; } }
		public bool IsSynchronized { get { return this.m_List.IsSynchronized; } }
		public object SyncRoot { get { return this.m_List.SyncRoot; } }


    public void AddRange(ODataEntryPropertyList coll) {
			// Cloned items go through the typed Add, so the read-only check and error conversion
			// apply to each one.
			foreach (ODataEntryProperty o in coll) this.Add((ODataEntryProperty)o.Clone());
			return;
		}

    public void Clear() {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			this.m_List.Clear();
		}

		public bool IsFixedSize { get { return this.m_List.IsFixedSize; } }
		public bool IsReadOnly { get { return this.readOnly; } }
		public void RemoveAt(int index) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			this.m_List.RemoveAt(index);
		}
    public ODataEntryProperty this[int index] {
			// Non-null entries always wrap to ODataEntryProperty, so this cast cannot fail for
			// them.
			get { return (ODataEntryProperty)this.WrapHelper(this.m_List[index]); }
			set { 
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				this.m_List[index] = this.UnwrapHelper(value); }
    }

		//IEnumerable implementation
    IEnumerator IEnumerable.GetEnumerator() {
			// Same Wrap as the typed path, so both kinds of enumeration agree.
			return new CertificateTools.WrappingEnumerator(this.m_List.GetEnumerator(), new CertificateTools.ObjectTransform(Wrap));
		}
		public object Clone() {
			Asn1Support.ObjectList temp = new Asn1Support.ObjectList();
			// Each item is cloned and unwrapped back to an entry, so the new list does not share
			// items with this one.
			foreach(ODataEntryProperty o in this) temp.Add(o == null ? null : UnwrapHelper(o.Clone()));
			return new ODataEntryPropertyList(temp, this.readOnly);
		}
	} // ODataEntryPropertyList

	
	/// <summary>
	/// Typed enumerator over bare EntryProperty entries. The transform from the list runs on each
	/// read of Current.
	/// </summary>
	public class ODataEntryPropertyEnumerator : System.Collections.Generic.IEnumerator<ODataEntryProperty>, System.Collections.IEnumerator, IDisposable {
		private IEnumerator m_Enumerator;
		private CertificateTools.ObjectTransform Wrap;
		internal ODataEntryPropertyEnumerator(IEnumerator enumerator, CertificateTools.ObjectTransform wrap) {
			this.m_Enumerator = enumerator; this.Wrap = wrap;				
		}
    protected Object WrapHelper(Object o) {
      if (o != null) return Wrap(o);
			return null;
    }
		/// <summary>
		/// Each access of Current yields a new wrapper over the entry at the inner position.
		/// </summary>
		public ODataEntryProperty Current { get { return (ODataEntryProperty)WrapHelper(m_Enumerator.Current); } }
		object IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }
    public bool MoveNext() { return m_Enumerator.MoveNext(); }
    public void Reset() { m_Enumerator.Reset(); }
    /// <summary>
    /// Drops the inner enumerator reference without disposing it.
    /// </summary>
    public void Dispose() { m_Enumerator = null; }
	} //ODataEntryPropertyEnumerator
}
