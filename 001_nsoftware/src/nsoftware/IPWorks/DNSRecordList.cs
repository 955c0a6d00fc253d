/*
 * Exposes an IList of raw DnsResourceRecord objects as a typed list of DNSRecord wrappers, through
 * both IList<DNSRecord> and the non-generic IList. Writes go through UnwrapHelper, which stores
 * the DnsResourceRecord returned by DNSRecord.Unwrap, and reads go through WrapHelper, which
 * builds a DNSRecord around the stored record. Every mutator first tests the readOnly flag given
 * at construction and throws NotSupportedException when it is set. DNSRecordEnumerator and
 * WrappingEnumerator apply the same static Wrap while iterating, so each enumerated item is a
 * DNSRecord.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Asn1Support;
using CertificateTools;

namespace nsoftware.IPWorks {
   public sealed class DNSRecordList : System.ICloneable, IList<DNSRecord>, System.Collections.IList
   {
      /// <summary>
      /// Held by reference from the constructor. It contains raw records, and the Count, SyncRoot,
      /// IsSynchronized and IsFixedSize properties come from it.
      /// </summary>
      private IList m_List;
      /// <summary>
      /// Kept by Clone and reported by IsReadOnly in place of the inner list's own setting.
      /// </summary>
      private bool readOnly;

      internal DNSRecordList(IList list, bool readOnly)
      {
         m_List = list;
         this.readOnly = readOnly;
      }

      #region Public Methods
      public void Add(DNSRecord value) 
      {
         if (readOnly) {
            throw new System.NotSupportedException("Operation prohibited: list is read-only.");
         }
         // Any NativeException raised while storing is turned into an IPWorksException.
         try {
            m_List.Add(UnwrapHelper(value));
         } catch (NativeException ex) {
            throw new IPWorksException(ex);
         }
      }
      public bool Contains(DNSRecord value) 
      {
         // Equality is evaluated by the inner list on the raw DnsResourceRecord, so a different
         // DNSRecord wrapper around the same record still matches.
         return m_List.Contains(UnwrapHelper(value));
      }
      public int IndexOf(DNSRecord value) 
      {
         return m_List.IndexOf(UnwrapHelper(value));
      }
      public void Insert(int index, DNSRecord value) 
      {
         if (readOnly) {
            throw new System.NotSupportedException("Operation prohibited: list is read-only.");
         }
         m_List.Insert(index, UnwrapHelper(value));
      }
      public bool Remove(DNSRecord value) 
      {             
         if (readOnly) {
            throw new System.NotSupportedException("Operation prohibited: list is read-only.");
         }
         // Presence is tested before removing because IList.Remove returns void. The method
         // reports true only when the record was in the list.
         bool contains = m_List.Contains(UnwrapHelper(value));
         m_List.Remove(UnwrapHelper(value));
         return contains;
      }
      public void CopyTo(DNSRecord[] array, int index) 
      {
         // Stops when the array runs out, with no error. For example, 3 items, a 3-slot array and
         // index 1 copy only the first 2 items.
         IEnumerator e = GetEnumerator();
         while (e.MoveNext() && index < array.Length) {
            array.SetValue(WrapHelper(e.Current), index++);
         }
      }

      public IEnumerator<DNSRecord> GetEnumerator() 
      {
         return new DNSRecordEnumerator(m_List.GetEnumerator(), Wrap);
      }
      #endregion

      #region IList Members

      public int Add(object value) 
      {
         if (readOnly){
            throw new System.NotSupportedException("Operation prohibited: list is read-only.");
         }
         return m_List.Add(UnwrapHelper(value));
      }

      public bool Contains(object value) 
      {
         return m_List.Contains(UnwrapHelper(value));
      }

      public int IndexOf(object value) 
      {
         return m_List.IndexOf(UnwrapHelper(value));
      }

      public void Insert(int index, object value) 
      {
         if (readOnly) {
            throw new System.NotSupportedException("Operation prohibited: list is read-only.");
         }
         m_List.Insert(index, UnwrapHelper(value));
      }
      object IList.this[int index] 
      {
         get 
         {
            return WrapHelper(m_List[index]);
         }
         set 
         {
            if (readOnly){
               throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List[index] = UnwrapHelper(value);
         }
      }

      public void Remove(object value) 
      {
         if (readOnly) {
            throw new System.NotSupportedException("Operation prohibited: list is read-only.");
         }
         m_List.Remove(UnwrapHelper(value));
      }
      #endregion

      #region ICollection Members

      /// <summary>
      /// Reads m_List directly and wraps each stored record once, stopping at the array's end.
      /// </summary>
      public void CopyTo(System.Array array, int index) 
      {
         IEnumerator e = m_List.GetEnumerator();
         while (e.MoveNext() && index < array.Length) {
            array.SetValue(WrapHelper(e.Current), index++);
         }
      }
      #endregion

      #region Private Members
      /// <summary>
      /// A new DNSRecord is created on every call through its internal constructor, which keeps the
      /// stored DnsResourceRecord by reference. Setting FieldIndex on a wrapper read from this list
      /// therefore changes the record held in the list. A non-null item of any other type fails the
      /// cast with InvalidCastException.
      /// </summary>
      private static Object Wrap(Object o) 
      {
         if (o is DNSRecord) {
            return o;
         }
         return new DNSRecord((DnsResourceRecord)o);       
      }
      
      /// <summary>
      /// DNSRecord.Unwrap returns its inner record, so a DNSRecord that has been disposed unwraps
      /// to null and is stored as a null entry.
      /// </summary>
      private static Object Unwrap(Object o) 
      {                                     
         if (o is DnsResourceRecord) {
            return o;
         }            
         return ((DNSRecord)o).Unwrap();         
      }
      private Object WrapHelper(Object o) 
      {
         if (o != null) {
            return Wrap(o);
         }
         return null;
      }
      
      /// <summary>
      /// Null never reaches Unwrap, where it would throw NullReferenceException. It is stored as
      /// null instead.
      /// </summary>
      private Object UnwrapHelper(Object o) 
      {
         if (o != null) {
            return Unwrap(o);
         }
         return null;
      }
      #endregion

#region ICollection<DNSRecord> Members

public int Count {
	get {
		return m_List.Count;
	}
}

int ICollection<DNSRecord>.Count {
	get {
		return this.Count;
	}
}

#endregion

#region ICollection Members

int ICollection.Count {
	get {
		return this.Count;
	}
}

public bool IsSynchronized {
	get {
		return m_List.IsSynchronized;
	}
}

public object SyncRoot {
	get {
		return m_List.SyncRoot;
	}
}

#endregion

/// <summary>
/// Each source item is cloned, giving a DNSRecord over a Clone of its DnsResourceRecord, and is
/// added through the typed Add. The read-only check therefore runs per item, and an empty source
/// changes nothing.
/// </summary>
public void AddRange(DNSRecordList coll) {
foreach (DNSRecord m in coll) {
Add((DNSRecord)m.Clone());
}
}

#region ICollection<DNSRecord> Members

/// <summary>
/// Both explicit Clear implementations forward here to share the read-only check.
/// </summary>
public void Clear() {
	if (readOnly) {
		throw new System.NotSupportedException("Operation prohibited: list is read-only.");
	}
	m_List.Clear();
}

void ICollection<DNSRecord>.Clear() {
this.Clear();
}

#endregion

#region IList Members

void IList.Clear() {
this.Clear();
}

public bool IsFixedSize {
	get {
		return m_List.IsFixedSize;
	}
}

#endregion

#region ICollection<DNSRecord> Members

public bool IsReadOnly {
	get {
		return readOnly;
	}
}

bool ICollection<DNSRecord>.IsReadOnly {
	get {
		return this.IsReadOnly;
	}
}

#endregion

#region IList Members

bool IList.IsReadOnly {
	get {
		return this.IsReadOnly;
	}
}

/// <summary>
/// The IList and IList&lt;DNSRecord&gt; RemoveAt forms both call this method.
/// </summary>
public void RemoveAt(int index) {
	if (readOnly) {
		throw new System.NotSupportedException("Operation prohibited: list is read-only.");
	}
	m_List.RemoveAt(index);
}

void IList.RemoveAt(int index) {
this.RemoveAt(index);
}
#endregion

#region IList<DNSRecord> Members

void IList<DNSRecord>.RemoveAt(int index) {
this.RemoveAt(index);
}

/// <summary>
/// Each get wraps the stored record afresh, so reference comparison between two reads of one slot
/// is false. A null slot reads as null.
/// </summary>
public DNSRecord this[int index] { 
	get {
		return (DNSRecord)WrapHelper(m_List[index]);
	}
	set {
		if (readOnly) {
			throw new System.NotSupportedException("Operation prohibited: list is read-only.");
		}
		m_List[index] = UnwrapHelper(value);
	}
}

#endregion

#region IEnumerable Members

System.Collections.IEnumerator IEnumerable.GetEnumerator() {
return new WrappingEnumerator(m_List.GetEnumerator(), Wrap);
}

#endregion
	#region ICloneable Members

      /// <summary>
      /// Copies into a new ObjectList. Each non-null record is cloned through DNSRecord.Clone and
      /// then unwrapped, nulls are kept, and the readOnly flag carries over.
      /// </summary>
      public Object Clone() 
      {
         ObjectList obj = new ObjectList();
         for (int i = 0; i < this.Count; ++i)
         {
            obj.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
         }
         return new DNSRecordList(obj, readOnly);
      }
      #endregion
 
   }
   /// <summary>
   /// Converts raw records to DNSRecord objects as they are read, using the transform supplied by
   /// the list.
   /// </summary>
   public class DNSRecordEnumerator : IEnumerator<DNSRecord>, System.Collections.IEnumerator
   {
      private IEnumerator m_Enumerator;
      private ObjectTransform Wrap;

      internal DNSRecordEnumerator(IEnumerator enumerator, ObjectTransform wrap) {
         m_Enumerator = enumerator;
         Wrap = wrap;
      }

      protected object WrapHelper(object o) {
         if (o != null) {
            return Wrap(o);
         }
         return null;
      }

#region IEnumerator< DNSRecord > Members

public DNSRecord Current {
        get {                                                 
            // Conversion runs on every access rather than once per MoveNext.
            return (DNSRecord)WrapHelper(m_Enumerator.Current);
        }
    }

#endregion

#region IEnumerator Members

object System.Collections.IEnumerator.Current {
	get {
		return WrapHelper(m_Enumerator.Current);
	}
}

public bool MoveNext() {
return m_Enumerator.MoveNext();
}

public void Reset() {
	m_Enumerator.Reset();
}

#endregion

#region IDisposable Members

/// <summary>
/// Releases only the reference to the inner enumerator. Any later MoveNext, Reset or Current call
/// throws NullReferenceException.
/// </summary>
public void Dispose() {
m_Enumerator = null;
}

#endregion

   }
}
