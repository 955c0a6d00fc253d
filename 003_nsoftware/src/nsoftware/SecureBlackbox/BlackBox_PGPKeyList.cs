/*
 * PGPKeyList presents PGPKey objects over a core list of Core.NativePgpKey items and converts at
 * every access. Values passed in are unwrapped to native keys, and values read out are wrapped in
 * new PGPKey objects. A read-only flag is fixed at construction, and when it is set every mutating
 * member throws NotSupportedException. Core.PgpKeyCollection is the native collection behind the
 * public constructor and behind the lists that PGPKeyring hands out. It supplies factory overrides
 * for ObjectCollection, typed indexed access and lookup by key ID.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace nsoftware.SecureBlackbox {
public sealed class PGPKeyList : ICloneable, IList
{
    /// <summary>
    /// m_List receives every list call. m_ListObj is set only when the backing list is a
    /// Core.PgpKeyCollection, and is null otherwise.
    /// </summary>
    private IList m_List;
    private Core.PgpKeyCollection m_ListObj; // wrapped collection object
    private bool readOnly;
    public PGPKeyList()
    {
        m_ListObj = new Core.PgpKeyCollection();
        m_List = m_ListObj;
        readOnly = false;
    }

    /// <summary>
    /// Wraps any IList without keeping a native collection, so GetUnderlyingObject returns null for
    /// lists built here, clones included.
    /// </summary>
    internal PGPKeyList(IList list, bool readOnly) {
        m_ListObj = null;
        m_List = list;
        this.readOnly = readOnly;
    }
    /// <summary>
    /// The int parameter is never read; it only selects this overload, which keeps a reference to
    /// the live native collection rather than copying it.
    /// </summary>
    internal PGPKeyList(Core.PgpKeyCollection list, bool readOnly, int dummy) {
        m_ListObj = list;
        m_List = list;
        this.readOnly = readOnly;
    }
    internal object GetUnderlyingObject() { return m_ListObj; }


    public int Add(object value)
    {
        if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
        return m_List.Add(UnwrapHelper(value));
    }
    public bool Contains(object value) { return m_List.Contains(UnwrapHelper(value)); }
    public int IndexOf(object value) { return m_List.IndexOf(UnwrapHelper(value)); }
    public void Insert(int index, object value)
    {
        if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
        m_List.Insert(index, UnwrapHelper(value));
    }
    object IList.this[int index]
    {
        get { return WrapHelper(m_List[index]); }
        set
        {
            if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
            m_List[index] = UnwrapHelper(value);
        }
    }

    public void Remove(object value)
    {
        if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
        m_List.Remove(UnwrapHelper(value));
    }

    public void CopyTo(System.Array array, int index)
    {
        IEnumerator srcEnumerator = m_List.GetEnumerator();
        while (srcEnumerator.MoveNext())
        {
            // Stops silently once the array is full. Copying 5 keys starting at index 3 into a
            // 6-element array writes 3 keys and drops the other 2.
            if (index >= array.Length) { break; }
            array.SetValue(WrapHelper(srcEnumerator.Current), index++);
        }     
    }


    /// <summary>
    /// Values that are already PGPKey pass through, and anything else is cast to Core.NativePgpKey,
    /// so a foreign type raises InvalidCastException. Each call builds a new wrapper, so two reads
    /// of one slot return distinct PGPKey objects.
    /// </summary>
    private static object Wrap(object o)
    {
        return (o is PGPKey) ? o : new PGPKey((Core.NativePgpKey)o);
    }
    /// <summary>
    /// Mirrors Wrap: native keys pass through, and PGPKey values yield their native key via Unwrap;
    /// other types fail the cast.
    /// </summary>
    private static object Unwrap(object o)
    {
        return (o is Core.NativePgpKey) ? o : ((PGPKey)o).Unwrap(); 
    }
    /// <summary>
    /// The helpers map null to null in both directions; Wrap and Unwrap on their own do not check
    /// for it.
    /// </summary>
    private object WrapHelper(object o) { return (o != null) ? Wrap(o) : null; }
    private object UnwrapHelper(object o) { return (o != null) ? Unwrap(o) : null; }

    public int Count { get { return m_List.Count; } }
    public bool IsSynchronized { get { return m_List.IsSynchronized; } }
    public object SyncRoot { get { return m_List.SyncRoot; } }

    /// <summary>
    /// Each key is cloned before it is added, so this list never shares PGPKey objects with coll;
    /// the read-only check happens in Add.
    /// </summary>
    public void AddRange(PGPKeyList coll)
    {
        foreach (PGPKey item in coll)
        {
            Add((PGPKey)item.Clone());
        }
    }

    public void Clear()
    {
        if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
        m_List.Clear();
    }

    public bool IsFixedSize { get { return m_List.IsFixedSize; } }
    public bool IsReadOnly { get { return readOnly; } }
    public void RemoveAt(int index)
    {
        if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
        m_List.RemoveAt(index);
    }

    public PGPKey this[int index]
    {
        get { return (PGPKey)WrapHelper(m_List[index]); }
        set
        {
            if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
            m_List[index] = UnwrapHelper(value);
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        // Elements are wrapped lazily, one at a time, as the caller advances the underlying
        // enumerator.
        return new Core.ConvertingEnumerator(m_List.GetEnumerator(), Wrap);
    }

    public object Clone()
    {
        // Builds a deep copy: each key is cloned and unwrapped into a plain Core.ObjectList. The
        // clone keeps the read-only flag but has no underlying native collection.
        Core.ObjectList cloned = new Core.ObjectList();
        for (int i = 0; i < Count; i++)
        {
            cloned.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
        }
        return new PGPKeyList(cloned, readOnly);
    }
}
}

namespace Core {

[ClassInfo("PGPKeyList", "PGPKey")]
public class PgpKeyCollection: ObjectCollection, IList {


        /// <summary>
        /// CreateInstance and CreateItem let the ObjectCollection base create a collection or an
        /// item of the right concrete type.
        /// </summary>
        public override ObjectCollection CreateInstance()
        {
            ObjectCollection result = new PgpKeyCollection();
            return result;
        }


        public override CloneableItem CreateItem()
        {
            CloneableItem result = new NativePgpKey();
            return result;
        }

        public NativePgpKey GetKeyAt(int index)
        {
            PgpKeyCollection list = this;
            NativePgpKey result = (NativePgpKey)list.GetItem(index);
            return result;
        }

        public PgpKeyCollection()
        {
        }

        public override void DisposeManaged()
        {
            base.DisposeManaged();
        }


        /// <summary>
        /// Accepts only another PgpKeyCollection as a source. Any other collection goes to
        /// ValueUtilities.ThrowInvalidObjectType before the base copy runs.
        /// </summary>
        public override void CopyFrom(ObjectCollection source)
        {
            if (!(source is PgpKeyCollection))
            {
                ValueUtilities.ThrowInvalidObjectType();
            }
            base.CopyFrom(source);
        }

        /// <summary>
        /// Walks the keys in order and returns the first whose KeyId matches name under
        /// SBStrUtils.__Global.StringEquals with its flag set to true. Returns null when nothing
        /// matches or the collection is empty. It compares key IDs, not user names.
        /// </summary>
        public NativePgpKey FindKeyByName(string name)
        {
            PgpKeyCollection list = this;
            int i;
            NativePgpKey result = null;
            int last = list.Count - 1;
            for (i = 0; i <= last; i++)
            {
                if (SBStrUtils.__Global.StringEquals(list.GetKeyAt(i).KeyId, name, true))
                {
                    result = list.GetKeyAt(i);
                    break;
                }
            }
            return result;
        }

        public NativePgpKey this[int index]{
            get { return this.GetKeyAt(index); }
        }

}

}
