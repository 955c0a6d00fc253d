/*
 * Wraps an IList of ResourceInfo objects as a typed list of DirEntry items, serving both
 * IList<DirEntry> and the non-generic IList. Values are converted to ResourceInfo by UnwrapHelper
 * on the way in and rebuilt as DirEntry by WrapHelper on the way out. Every mutating member first
 * checks the readOnly flag set at construction and throws NotSupportedException when it is true.
 * DirEntryEnumerator and WrappingEnumerator share the static Wrap, so enumerating also produces
 * DirEntry objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Asn1Support;
using CertificateTools;

namespace nsoftware.IPWorks {
   public sealed class DirEntryList : System.ICloneable, IList<DirEntry>, System.Collections.IList
   {
      /// <summary>
      /// The creator's list, kept by reference. It holds ResourceInfo items, and Count, SyncRoot,
      /// IsSynchronized and IsFixedSize are read from it.
      /// </summary>
      private IList m_List;
      /// <summary>
      /// Fixed at construction and copied by Clone. IsReadOnly returns this flag, not the inner
      /// list's setting.
      /// </summary>
      private bool readOnly;

      internal DirEntryList(IList list, bool readOnly)
      {
         m_List = list;
         this.readOnly = readOnly;
      }

      #region Public Methods
      public void Add(DirEntry value) 
      {
         if (readOnly) {
            throw new System.NotSupportedException("Operation prohibited: list is read-only.");
         }
         try {
            // A NativeException from the inner Add is rethrown as IPWorksException.
            m_List.Add(UnwrapHelper(value));
         } catch (NativeException ex) {
            throw new IPWorksException(ex);
         }
      }
      public bool Contains(DirEntry value) 
      {
         // Matching happens on the stored ResourceInfo, so any DirEntry wrapping the same object
         // counts as present.
         return m_List.Contains(UnwrapHelper(value));
      }
      public int IndexOf(DirEntry value) 
      {
         return m_List.IndexOf(UnwrapHelper(value));
      }
      public void Insert(int index, DirEntry value) 
      {
         if (readOnly) {
            throw new System.NotSupportedException("Operation prohibited: list is read-only.");
         }
         m_List.Insert(index, UnwrapHelper(value));
      }
      public bool Remove(DirEntry value) 
      {             
         if (readOnly) {
            throw new System.NotSupportedException("Operation prohibited: list is read-only.");
         }
         // Checked before removal because the non-generic Remove gives no result. Returns false
         // when the entry was absent.
         bool contains = m_List.Contains(UnwrapHelper(value));
         m_List.Remove(UnwrapHelper(value));
         return contains;
      }
      public void CopyTo(DirEntry[] array, int index) 
      {
         // Ends quietly at the array's end. For example, 4 items, a 2-slot array and index 0 copy
         // the first 2 items and skip the rest.
         IEnumerator e = GetEnumerator();
         while (e.MoveNext() && index < array.Length) {
            array.SetValue(WrapHelper(e.Current), index++);
         }
      }

      public IEnumerator<DirEntry> GetEnumerator() 
      {
         return new DirEntryEnumerator(m_List.GetEnumerator(), Wrap);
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
      /// Iterates m_List itself and wraps each raw item once, stopping when the array is full.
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
      /// Creates a new DirEntry on every call, sharing the stored ResourceInfo by reference. Any
      /// other non-null type fails the cast with InvalidCastException.
      /// </summary>
      private static Object Wrap(Object o) 
      {
         if (o is DirEntry) {
            return o;
         }
         return new DirEntry((ResourceInfo)o);       
      }
      
      /// <summary>
      /// DirEntry.Unwrap hands back its ResourceInfo, which is null after that entry's Dispose, so
      /// a disposed entry is stored as null.
      /// </summary>
      private static Object Unwrap(Object o) 
      {                                     
         if (o is ResourceInfo) {
            return o;
         }            
         return ((DirEntry)o).Unwrap();         
      }
      private Object WrapHelper(Object o) 
      {
         if (o != null) {
            return Wrap(o);
         }
         return null;
      }
      
      /// <summary>
      /// Null bypasses Unwrap, where it would cause a NullReferenceException, and is stored as
      /// null.
      /// </summary>
      private Object UnwrapHelper(Object o) 
      {
         if (o != null) {
            return Unwrap(o);
         }
         return null;
      }
      #endregion

#region ICollection<DirEntry> Members

public int Count {
	get {
		return m_List.Count;
	}
}

int ICollection<DirEntry>.Count {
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
/// Adds a Clone of each source entry, each wrapping a cloned ResourceInfo, through the typed Add.
/// The read-only check therefore fires on the first item, and an empty source does nothing.
/// </summary>
public void AddRange(DirEntryList coll) {
foreach (DirEntry m in coll) {
Add((DirEntry)m.Clone());
}
}

#region ICollection<DirEntry> Members

/// <summary>
/// The two explicit Clear implementations route here so that the read-only check is shared.
/// </summary>
public void Clear() {
	if (readOnly) {
		throw new System.NotSupportedException("Operation prohibited: list is read-only.");
	}
	m_List.Clear();
}

void ICollection<DirEntry>.Clear() {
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

#region ICollection<DirEntry> Members

public bool IsReadOnly {
	get {
		return readOnly;
	}
}

bool ICollection<DirEntry>.IsReadOnly {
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
/// Both explicit RemoveAt members call this method.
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

#region IList<DirEntry> Members

void IList<DirEntry>.RemoveAt(int index) {
this.RemoveAt(index);
}

/// <summary>
/// A fresh DirEntry is built on each get. A null slot reads as null, and a set stores the unwrapped
/// ResourceInfo after the read-only check.
/// </summary>
public DirEntry this[int index] { 
	get {
		return (DirEntry)WrapHelper(m_List[index]);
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
      /// Fills a new ObjectList with unwrapped clones of the non-null entries, keeps null slots as
      /// null, and carries over the readOnly flag.
      /// </summary>
      public Object Clone() 
      {
         ObjectList obj = new ObjectList();
         for (int i = 0; i < this.Count; ++i)
         {
            obj.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
         }
         return new DirEntryList(obj, readOnly);
      }
      #endregion
 
   }
   /// <summary>
   /// Turns raw ResourceInfo items into DirEntry objects at each Current read, using the list's
   /// transform.
   /// </summary>
   public class DirEntryEnumerator : IEnumerator<DirEntry>, System.Collections.IEnumerator
   {
      private IEnumerator m_Enumerator;
      private ObjectTransform Wrap;

      internal DirEntryEnumerator(IEnumerator enumerator, ObjectTransform wrap) {
         m_Enumerator = enumerator;
         Wrap = wrap;
      }

      protected object WrapHelper(object o) {
         if (o != null) {
            return Wrap(o);
         }
         return null;
      }

#region IEnumerator< DirEntry > Members

public DirEntry Current {
        get {                                                 
            return (DirEntry)WrapHelper(m_Enumerator.Current);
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
/// Only clears the inner enumerator reference, so any later MoveNext, Reset or Current throws
/// NullReferenceException.
/// </summary>
public void Dispose() {
m_Enumerator = null;
}

#endregion

   }
}
