using System;
using System.Collections;
using Core;

namespace nsoftware.SecureBlackbox
{
    /// <summary>
    /// A collection of SAMLEntities.
    /// </summary>
    public sealed class SAMLEntityList : System.ICloneable, IList
    {
        #region Data

        // m_ListObj holds the internal entity collection when this list owns it;
        // m_List is the IList all operations are forwarded to.
        private IList      m_List;
        private EntityCollection       m_ListObj;
        private bool        readOnly;
        #endregion

        #region Constructors and Methods

        /// <summary>
        /// Creates an instance of SAMLEntityList.
        /// </summary>
        public SAMLEntityList()
        {
            // A list built here owns its own EntityCollection, so GetUnderlyingObject returns it.
            m_ListObj = new EntityCollection();
            m_List = m_ListObj;
            this.readOnly = false;
        }

        // Creates an instance from an IList interface.
        internal SAMLEntityList(IList list, bool readOnly)
        {
            // A list built over an arbitrary IList has no EntityCollection behind it, so
            // GetUnderlyingObject returns null for it.
            this.m_ListObj = null;
            this.m_List = list;
            this.readOnly = readOnly;
        }

        /// <summary>
        /// The unused int argument only separates this overload from the IList one, because an
        /// EntityCollection is itself an IList.
        /// </summary>
        internal SAMLEntityList(EntityCollection list, bool readOnly, int dummy)
        {
            this.m_ListObj = list;
            this.m_List = list;
            this.readOnly = readOnly;
        }

        // An internal method to get the underlying object.
        internal Object GetUnderlyingObject()
        {
            // Returns null for lists built over a plain IList, including every list made by Clone.
            return this.m_ListObj;
        }

        // The following methods are required for IList support.  They hand off to
        // the internal IList in m_List, wrapping and unwrapping their arguments
        // and return values.

        /// <summary>See Collection definition</summary>
        public int Add(Object value)
        {
            if (this.readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            // The stored element is the internal SamlEntityData, not the SAMLEntity wrapper that
            // was passed in.
            return this.m_List.Add(UnwrapHelper(value));
        }

        /// <summary>See Collection definition</summary>
        public bool Contains(Object value)
        {
            // The comparison is made on the unwrapped internal object, so two separate wrappers
            // around the same data count as equal.
            return this.m_List.Contains(UnwrapHelper(value));
        }

        /// <summary>See Collection definition</summary>
        public int IndexOf(Object value)
        {
            return this.m_List.IndexOf(UnwrapHelper(value));
        }

        /// <summary>See Collection definition</summary>
        public void Insert(int index, Object value)
        {
            if (this.readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            this.m_List.Insert(index, UnwrapHelper(value));
        }

        /// <summary>See Collection definition</summary>
        Object IList.this[int index]
        {
            get
            {
                // Each read creates a new SAMLEntity wrapper, so two reads of the same index do
                // not return the same reference.
                return WrapHelper(this.m_List[index]);
            }
            set
            {
                if (this.readOnly)
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                this.m_List[index] = UnwrapHelper(value);
            }
        }

        /// <summary>See Collection definition</summary>
        public void Remove(Object value)
        {
            if (this.readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            this.m_List.Remove(UnwrapHelper(value));
        }

        // The following methods implement the ICollection interface and follow
        // the same forwarding mechanism.

        /// <summary>See Collection definition</summary>
        public void CopyTo(System.Array array, int index)
        {
            // Each element of m_List is wrapped before it is copied to the array
            System.Collections.IEnumerator e = this.m_List.GetEnumerator();
            // Copying stops early when the array is full instead of throwing, so a short array
            // silently receives only the first elements.
            while (e.MoveNext() && (index < array.Length))
            {
                array.SetValue(WrapHelper(e.Current), index++);
            }
        }

        // Converts an internal entity to its public wrapper.
        private static object Wrap(object o)
        {
            if (o is SAMLEntity)
                return o;
            // Any element that is neither type fails here with InvalidCastException.
            return new SAMLEntity((SamlEntityData) o);
        }

        // Converts a public wrapper to the internal entity type.
        private static object Unwrap(object o)
        {
            if (o is SamlEntityData)
                return o;
            // Passing an object that is neither SamlEntityData nor SAMLEntity throws
            // InvalidCastException.
            return ((SAMLEntity)o).Unwrap();
        }


        // These methods are implemented so methods of this class returning object will
        // correctly return null if m_List returns a null reference
        private Object WrapHelper(Object o)
        {
            if (o != null)
                return Wrap(o);
            return null;
        }

        /// <summary>
        /// Null passes through unchanged, so a null element can be stored and read back as null.
        /// </summary>
        private Object UnwrapHelper(Object o)
        {
            if (o != null)
                return Unwrap(o);
            return null;
        }

        /// <summary>See Collection definition</summary>
        public int Count
        {
            get
            {
                return m_List.Count;
            }
        }

        /// <summary>See Collection definition</summary>
        public bool IsSynchronized
        {
            get { return this.m_List.IsSynchronized; }
        }

        /// <summary>See Collection definition</summary>
        public Object SyncRoot
        {
            get { return this.m_List.SyncRoot; }
        }

        /// <summary>
        /// Inserts the entities in a collection into the list
        /// </summary>
        public void AddRange(SAMLEntityList coll)
        {
            // Each entity is cloned before it is added, so the two lists never share entity data.
            // This still throws if this list is read-only.
            foreach (SAMLEntity o in coll)
                Add((SAMLEntity)o.Clone());
        }

        /// <summary>Removes all entities from the list</summary>
        public void Clear()
        {
            if (this.readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Clear();
        }

        /// <summary>Specifies whether the list has a fixed size</summary>
        public bool IsFixedSize
        {
            get
            {
                return m_List.IsFixedSize;
            }
        }

        /// <summary>Indicates whether the list is read only</summary>
        public bool IsReadOnly
        {
            get
            {
                // This reports only the wrapper's own flag, not whether the underlying list is
                // read-only.
                return readOnly;
            }
        }

        /// <summary>Removes the entity at the specified index</summary>
        public void RemoveAt(int index)
        {
            if (this.readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.RemoveAt(index);
        }

        /// <summary>
        /// Provides access to the SAMLEntity at the specified index.
        /// <param>index: the index of the item to retrieve.</param>
        /// <returns>the SAMLEntity item at index</returns>
        /// </summary>
        public SAMLEntity this[int index]
        {
            get
            {
                return (SAMLEntity)WrapHelper(this.m_List[index]);
            }
            set
            {
                if (readOnly)
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                this.m_List[index] = UnwrapHelper(value);
            }

        }

        /// <summary>See Collection definition</summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            // The enumerator wraps elements without the null check used elsewhere, so it differs
            // from the indexer when an element is null.
            return new ConvertingEnumerator(m_List.GetEnumerator(), new ObjectTransformEvent(Wrap));
        }

        /// <summary>
        /// Returns a deep clone of the list
        /// </summary>
        public Object Clone()
        {
            // Clone copies each entity into a new ObjectList and keeps the read-only flag, so a
            // clone of a read-only list is also read-only.
            ObjectList entities = new ObjectList();
            for(int i = 0; i < this.Count; i++)
            {
                entities.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            }

            return (SAMLEntityList)new SAMLEntityList((IList)entities, readOnly);
        }

        #endregion
    }
}


namespace Core
{
    /// <summary>
    /// The entity store behind SAMLEntityList. CreateItem decides that new items are
    /// SamlEntityData.
    /// </summary>
    public class EntityCollection : ObjectCollection, System.Collections.IList
    {

        public override ObjectCollection CreateInstance()
        {
            ObjectCollection result = new EntityCollection();
            return result;
        }

        public override CloneableItem CreateItem()
        {
            CloneableItem result = new SamlEntityData();
            return result;
        }

        public SamlEntityData GetEntityAt(int index)
        {
            EntityCollection collection = this;
            SamlEntityData result = (SamlEntityData)collection.GetItem(index);
            return result;
        }

        public EntityCollection()
        {
        }

        public override void DisposeManaged()
        {
            base.DisposeManaged();
        }

        public override void CopyFrom(ObjectCollection source)
        {
            // The type check runs before the base copy, so a source of the wrong type leaves this
            // collection unchanged.
            if (!(source is EntityCollection))
                ValueUtilities.ThrowInvalidObjectType();
            base.CopyFrom(source);
        }

        /// <summary>
        /// IndexerName changes only the name the indexer has in metadata; C# callers still use the
        /// bracket syntax.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Entity")]
        public SamlEntityData this[int index]
        {
            get
            {
                EntityCollection collection = this;
                // This indexer is read-only; writes must go through the IList members.
                return collection.GetEntityAt(index);
            }
        }

    }
}
