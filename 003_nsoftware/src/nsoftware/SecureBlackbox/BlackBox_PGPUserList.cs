/*
 * PGPUserList is the user counterpart of PGPKeyList: a list of PGPUser objects over a core list of
 * Core.PgpUserCore items. Values going in are unwrapped and values coming out are wrapped afresh
 * on every access. A read-only flag set at construction blocks every mutating member with
 * NotSupportedException. Core.PgpUserCollection backs the public constructor and provides typed
 * factories and indexed access for the ObjectCollection base.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace nsoftware.SecureBlackbox {
public sealed class PGPUserList : ICloneable, IList
{
    /// <summary>
    /// All calls go to m_List. m_ListObj is non-null only when the list was built over a
    /// Core.PgpUserCollection.
    /// </summary>
    private IList m_List;
    private Core.PgpUserCollection m_ListObj; // wrapped collection object
    private bool readOnly;
    public PGPUserList()
    {
        m_ListObj = new Core.PgpUserCollection();
        m_List = m_ListObj;
        readOnly = false;
    }

    /// <summary>
    /// Used for lists without a native collection, such as clones, so GetUnderlyingObject returns
    /// null for them.
    /// </summary>
    internal PGPUserList(IList list, bool readOnly) {
        m_ListObj = null;
        m_List = list;
        this.readOnly = readOnly;
    }
    /// <summary>
    /// The unused int only picks this overload, which keeps the live native collection so changes
    /// made through the wrapper reach it directly.
    /// </summary>
    internal PGPUserList(Core.PgpUserCollection list, bool readOnly, int dummy) {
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
            // A full array ends the copy quietly instead of throwing, so any remaining users are
            // not copied.
            if (index >= array.Length) { break; }
            array.SetValue(WrapHelper(srcEnumerator.Current), index++);
        }     
    }


    /// <summary>
    /// PGPUser values are returned as they are, and other values must be Core.PgpUserCore or the
    /// cast fails. A new PGPUser is created on each call.
    /// </summary>
    private static object Wrap(object o)
    {
        return (o is PGPUser) ? o : new PGPUser((Core.PgpUserCore)o);
    }
    /// <summary>
    /// Reverses Wrap by asking a PGPUser for its core object; core objects pass through unchanged.
    /// </summary>
    private static object Unwrap(object o)
    {
        return (o is Core.PgpUserCore) ? o : ((PGPUser)o).Unwrap(); 
    }
    /// <summary>
    /// Null stays null through these helpers, while Wrap and Unwrap assume a non-null value.
    /// </summary>
    private object WrapHelper(object o) { return (o != null) ? Wrap(o) : null; }
    private object UnwrapHelper(object o) { return (o != null) ? Unwrap(o) : null; }

    public int Count { get { return m_List.Count; } }
    public bool IsSynchronized { get { return m_List.IsSynchronized; } }
    public object SyncRoot { get { return m_List.SyncRoot; } }

    /// <summary>
    /// Adds clones rather than the source objects, and Add enforces the read-only flag for each
    /// item.
    /// </summary>
    public void AddRange(PGPUserList coll)
    {
        foreach (PGPUser item in coll)
        {
            Add((PGPUser)item.Clone());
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

    public PGPUser this[int index]
    {
        get { return (PGPUser)WrapHelper(m_List[index]); }
        set
        {
            if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
            m_List[index] = UnwrapHelper(value);
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        // The converting enumerator applies Wrap to each element as it is reached.
        return new Core.ConvertingEnumerator(m_List.GetEnumerator(), Wrap);
    }

    public object Clone()
    {
        // Each user is cloned and stored unwrapped in a Core.ObjectList. The new list copies the
        // read-only flag but is built with the IList constructor.
        Core.ObjectList cloned = new Core.ObjectList();
        for (int i = 0; i < Count; i++)
        {
            cloned.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
        }
        return new PGPUserList(cloned, readOnly);
    }
}
}

namespace Core {

[ClassInfo("PGPUserList", "PGPUser")]
public class PgpUserCollection: ObjectCollection, IList {


        /// <summary>
        /// These factories tell the ObjectCollection base which concrete collection and item types
        /// to create.
        /// </summary>
        public override ObjectCollection CreateInstance()
        {
            ObjectCollection result = new PgpUserCollection();
            return result;
        }


        public override CloneableItem CreateItem()
        {
            CloneableItem result = new PgpUserCore();
            return result;
        }

        public PgpUserCore GetUserAt(int index)
        {
            PgpUserCollection list = this;
            PgpUserCore result = (PgpUserCore)list.GetItem(index);
            return result;
        }

        public PgpUserCollection()
        {
        }

        public override void DisposeManaged()
        {
            base.DisposeManaged();
        }


        /// <summary>
        /// Only a PgpUserCollection is a valid source; other types go to
        /// ValueUtilities.ThrowInvalidObjectType before base.CopyFrom.
        /// </summary>
        public override void CopyFrom(ObjectCollection source)
        {
            if (!(source is PgpUserCollection))
            {
                ValueUtilities.ThrowInvalidObjectType();
            }
            base.CopyFrom(source);
        }

        /// <summary>
        /// Typed read access to the core user at index, through GetUserAt.
        /// </summary>
        public PgpUserCore this[int index]{
            get { return this.GetUserAt(index); }
        }

}

}
