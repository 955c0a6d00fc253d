/*
 * Presents a raw IList of LockInfo objects as a typed list of DAVResource wrappers, and implements
 * both IList<DAVResource> and the non-generic IList over the same storage. Every write passes the
 * value through UnwrapHelper before it reaches m_List. Every read passes the stored object back
 * through WrapHelper. Each mutating member first checks the readOnly flag fixed at construction
 * and throws NotSupportedException before touching storage. DAVResourceEnumerator and
 * WrappingEnumerator receive the same static Wrap transform, so enumeration also yields
 * DAVResource objects rather than raw items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Asn1Support;
using CertificateTools;

namespace nsoftware.IPWorks {
   public sealed class DAVResourceList : System.ICloneable, IList<DAVResource>, System.Collections.IList
   {
      /// <summary>
      /// Backing storage supplied by the creator and kept by reference. It holds unwrapped objects,
      /// and Count, SyncRoot, IsSynchronized and IsFixedSize are read straight from it.
      /// </summary>
      private IList m_List;
      /// <summary>
      /// Set once in the constructor and carried over by Clone. IsReadOnly reports this flag rather
      /// than the inner list's own setting.
      /// </summary>
      private bool readOnly;

      internal DAVResourceList(IList list, bool readOnly)
      {
         m_List = list;
         this.readOnly = readOnly;
      }

      #region Public Methods
      /// <summary>
      /// This is the only member here that turns a NativeException raised while adding into an
      /// IPWorksException.
      /// </summary>
      public void Add(DAVResource value) 
      {
         if (readOnly) {
            throw new System.NotSupportedException("Operation prohibited: list is read-only.");
         }
         try {
            m_List.Add(UnwrapHelper(value));
         } catch (NativeException ex) {
            throw new IPWorksException(ex);
         }
      }
      public bool Contains(DAVResource value) 
      {
         // The test runs on unwrapped objects, so a match depends on the inner list's equality for
         // raw items, not on which wrapper instance is passed.
         return m_List.Contains(UnwrapHelper(value));
      }
      public int IndexOf(DAVResource value) 
      {
         return m_List.IndexOf(UnwrapHelper(value));
      }
      public void Insert(int index, DAVResource value) 
      {
         if (readOnly) {
            throw new System.NotSupportedException("Operation prohibited: list is read-only.");
         }
         m_List.Insert(index, UnwrapHelper(value));
      }
      public bool Remove(DAVResource value) 
      {             
         if (readOnly) {
            throw new System.NotSupportedException("Operation prohibited: list is read-only.");
         }
         // Membership is checked first because the non-generic IList.Remove returns nothing. The
         // result is true only if the value was present before removal.
         bool contains = m_List.Contains(UnwrapHelper(value));
         m_List.Remove(UnwrapHelper(value));
         return contains;
      }
      public void CopyTo(DAVResource[] array, int index) 
      {
         // Copying stops silently once the array is full. For example, with 5 items, a 4-slot
         // array and index 2, only the first 2 items land, at slots 2 and 3.
         IEnumerator e = GetEnumerator();
         while (e.MoveNext() && index < array.Length) {
            // The enumerator already yields DAVResource objects, which Wrap returns unchanged, so
            // this second wrap has no effect on them.
            array.SetValue(WrapHelper(e.Current), index++);
         }
      }

      public IEnumerator<DAVResource> GetEnumerator() 
      {
         return new DAVResourceEnumerator(m_List.GetEnumerator(), Wrap);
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
      /// This overload reads m_List directly and wraps each raw item once. Like the typed overload,
      /// it ends without error when the array is full.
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
      /// An object that is already a DAVResource passes through unchanged. Anything else must be a
      /// LockInfo, or the cast throws InvalidCastException. A new DAVResource is built on every
      /// call, so two reads of one slot give two different wrapper instances.
      /// </summary>
      private static Object Wrap(Object o) 
      {
         if (o is DAVResource) {
            return o;
         }
         return new DAVResource((LockInfo)o);       
      }
      
      /// <summary>
      /// This is the inverse of Wrap. A LockInfo passes through; otherwise the value must be a
      /// DAVResource, and the list stores what its Unwrap returns.
      /// </summary>
      private static Object Unwrap(Object o) 
      {                                     
         if (o is LockInfo) {
            return o;
         }            
         return ((DAVResource)o).Unwrap();         
      }
      /// <summary>
      /// Null slots read back as null rather than as a wrapper around null.
      /// </summary>
      private Object WrapHelper(Object o) 
      {
         if (o != null) {
            return Wrap(o);
         }
         return null;
      }
      
      /// <summary>
      /// Null is stored as null instead of reaching Unwrap, where calling Unwrap on a null
      /// DAVResource would throw a NullReferenceException.
      /// </summary>
      private Object UnwrapHelper(Object o) 
      {
         if (o != null) {
            return Unwrap(o);
         }
         return null;
      }
      #endregion

#region ICollection<DAVResource> Members

public int Count {
	get {
		return m_List.Count;
	}
}

int ICollection<DAVResource>.Count {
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
/// Adds a Clone of each element through the typed Add, so the read-only check runs per item. An
/// empty source adds nothing and throws nothing, even when this list is read-only.
/// </summary>
public void AddRange(DAVResourceList coll) {
foreach (DAVResource m in coll) {
Add((DAVResource)m.Clone());
}
}

#region ICollection<DAVResource> Members

/// <summary>
/// The explicit ICollection&lt;DAVResource&gt;.Clear and IList.Clear both forward here, so the
/// read-only check covers every path.
/// </summary>
public void Clear() {
	if (readOnly) {
		throw new System.NotSupportedException("Operation prohibited: list is read-only.");
	}
	m_List.Clear();
}

void ICollection<DAVResource>.Clear() {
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

#region ICollection<DAVResource> Members

public bool IsReadOnly {
	get {
		return readOnly;
	}
}

bool ICollection<DAVResource>.IsReadOnly {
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
/// Both explicit RemoveAt implementations forward here and share this check.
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

#region IList<DAVResource> Members

void IList<DAVResource>.RemoveAt(int index) {
this.RemoveAt(index);
}

public DAVResource this[int index] { 
	get {
		return (DAVResource)WrapHelper(m_List[index]);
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
      /// Builds a new ObjectList item by item. Each non-null element is cloned and then unwrapped,
      /// and null slots stay null. The copy keeps this list's readOnly flag.
      /// </summary>
      public Object Clone() 
      {
         ObjectList obj = new ObjectList();
         for (int i = 0; i < this.Count; ++i)
         {
            obj.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
         }
         return new DAVResourceList(obj, readOnly);
      }
      #endregion
 
   }
   public class DAVResourceEnumerator : IEnumerator<DAVResource>, System.Collections.IEnumerator
   {
      private IEnumerator m_Enumerator;
      private ObjectTransform Wrap;

      internal DAVResourceEnumerator(IEnumerator enumerator, ObjectTransform wrap) {
         m_Enumerator = enumerator;
         Wrap = wrap;
      }

      protected object WrapHelper(object o) {
         if (o != null) {
            return Wrap(o);
         }
         return null;
      }

#region IEnumerator< DAVResource > Members

public DAVResource Current {
        get {                                                 
            // Wrapping happens on every read, so reading Current twice at one position yields two
            // separate DAVResource objects when the raw item is a LockInfo.
            return (DAVResource)WrapHelper(m_Enumerator.Current);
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
/// Only drops the inner enumerator reference. After this, MoveNext, Reset and Current throw
/// NullReferenceException.
/// </summary>
public void Dispose() {
m_Enumerator = null;
}

#endregion

   }
}
