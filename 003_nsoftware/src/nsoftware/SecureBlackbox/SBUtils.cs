using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox
{
    /// <summary>
    /// Wraps an untyped list of core reference objects and hands out public XMLReference wrappers.
    /// Every mutating call checks readOnly first, so a read-only view never changes the list it
    /// wraps.
    /// </summary>
    public sealed class XMLReferenceList : System.ICloneable, IList
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public XMLReferenceList()
        {
            // The list backs itself with a fresh core collection, and GetUnderlyingObject returns
            // that same object.
            m_ListObj = new Core.ReferenceCollection();
            m_List = m_ListObj;
            this.readOnly = false;
        }

        /// <summary>
        /// This form has no core collection to hand back, so GetUnderlyingObject returns null for
        /// lists built this way, including every result of Clone.
        /// </summary>
        internal XMLReferenceList(IList list, bool readOnly)
        {
            m_ListObj = null;
            m_List = list;
            this.readOnly = readOnly;
        }

        /// <summary>
        /// The unused int parameter only tells this overload apart from the IList one, since a
        /// ReferenceCollection is also an IList.
        /// </summary>
        internal XMLReferenceList(Core.ReferenceCollection list, bool readOnly, int dummy)
        {
            m_ListObj = list;
            m_List = list;
            this.readOnly = readOnly;
        }

        internal object GetUnderlyingObject()
        {
            return m_ListObj;
        }


        //
        // IList methods
        //

        /// <summary>
        /// Adds an item to the <see cref="XMLReferenceList"/> object.
        /// </summary>
        public int Add(object value)
        {
            if (readOnly)
            {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }

            // Stored items are core references, never wrappers. Unwrap accepts either form, so
            // passing a raw core reference also works.
            return m_List.Add(UnwrapHelper(value));
        }

        /// <summary>
        /// Determines whether the <see cref="XMLReferenceList"/> object contains a specific value.
        /// </summary>
        public bool Contains(object value)
        {
            // The value is unwrapped first, so the lookup compares the core reference the wrapper
            // hands back rather than the wrapper object itself.
            return m_List.Contains(UnwrapHelper(value));
        }

        /// <summary>
        /// Returns the index of a specified object in the <see cref="XMLReferenceList"/> object.
        /// </summary>
        public int IndexOf(object value)
        {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        /// <summary>
        /// Inserts an item to the <see cref="XMLReferenceList"/> object at the specified position.
        /// </summary>
        public void Insert(int index, object value)
        {
            if (readOnly)
            {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }

            m_List.Insert(index, UnwrapHelper(value));
        }

        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        object IList.this[int index]
        {
            get
            {
                // A new wrapper is built on each read, so two reads of the same index may return
                // different XMLReference instances.
                return WrapHelper(m_List[index]);
            }
            set
            {
                if (readOnly)
                {
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                }

                m_List[index] = UnwrapHelper(value);
            }
        }

        /// <summary>
        /// Removes the first occurrence of a specific object in the <see cref="XMLReferenceList"/> object.
        /// </summary>
        public void Remove(object value)
        {
            if (readOnly)
            {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }

            m_List.Remove(UnwrapHelper(value));
        }


        //
        // ICollection
        //

        /// <summary>
        /// Copies the values of a <see cref="XMLReferenceList"/> object to a one-dimensional System.Array instance beginning at the specified index.
        /// </summary>
        public void CopyTo(System.Array array, int index)
        {
            // Copying stops early when the array runs out of room, so an array that is too short
            // gets no exception, only a partial copy.
            IEnumerator enumerator = m_List.GetEnumerator();

            // The bounds check compares against array.Length only, so a negative start index is
            // not caught here.
            while (enumerator.MoveNext() && index < array.Length)
            {
                array.SetValue(WrapHelper(enumerator.Current), index++);
            }
        }

        /// <summary>
        /// Anything that is not already a wrapper is cast to the core type, so a foreign item in
        /// the list throws InvalidCastException.
        /// </summary>
        private static object Wrap(object o)
        {
            if (o is XMLReference)
            {
                return o;
            }

            return new XMLReference((Core.SignedXmlReference)o);
        }

        /// <summary>
        /// Anything that is neither a core reference nor an XMLReference fails the cast and throws
        /// InvalidCastException.
        /// </summary>
        private static object Unwrap(object o)
        {
            if (o is Core.SignedXmlReference)
            {
                return o;
            }

            return ((XMLReference)o).Unwrap();
        }

        /// <summary>
        /// Null entries pass through unchanged in both directions instead of being wrapped.
        /// </summary>
        private object WrapHelper(object o)
        {
            if (o != null)
            {
                return Wrap(o);
            }

            return null;
        }

        private object UnwrapHelper(object o)
        {
            if (o != null)
            {
                return Unwrap(o);
            }

            return null;
        }


        //
        // ICollection
        //

        /// <summary>
        /// Gets the number of elements actually contained in the <see cref="XMLReferenceList"/> object.
        /// </summary>
        public int Count
        {
            get
            {
                return m_List.Count;
            }
        }

        /// <summary>
        /// Gets a value indicating whether access to a <see cref="XMLReferenceList"/> object is synchronized (thread-safe).
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                return m_List.IsSynchronized;
            }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to a <see cref="XMLReferenceList"/> object.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return m_List.SyncRoot;
            }
        }


        /// <summary>
        /// Appends a <see cref="XMLReferenceList"/> to the end of the list.
        /// </summary>
        /// <param name="coll">The collection you want to add to the list.</param>
        public void AddRange(XMLReferenceList coll)
        {
            // Each item is cloned before it is added, so the two lists never share reference
            // objects. Adding to a read-only list still throws on the first item.
            foreach (XMLReference value in coll)
            {
                // If coll holds a null entry, the Clone call throws a NullReferenceException.
                this.Add(value.Clone());
            }
        }

        /// <summary>
        /// Removes all items from the <see cref="XMLReferenceList"/> object.
        /// </summary>
        public void Clear()
        {
            if (readOnly)
            {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }

            m_List.Clear();
        }

        //
        // IList
        //
        /// <summary>
        /// Gets a value indicating whether a <see cref="XMLReferenceList"/> object has a fixed size.
        /// </summary>
        public bool IsFixedSize
        {
            get
            {
                return m_List.IsFixedSize;
            }
        }

        /// <summary>
        /// Gets a value indicating whether a <see cref="XMLReferenceList"/> object is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return readOnly;
            }
        }

        /// <summary>
        /// Removes the item at the specified position from the <see cref="XMLReferenceList"/> object.
        /// </summary>
        /// <param name="index">The position of the element to remove.</param>
        public void RemoveAt(int index)
        {
            if (readOnly)
            {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }

            m_List.RemoveAt(index);
        }

        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        public XMLReference this[int index]
        {
            get
            {
                return (XMLReference)WrapHelper(m_List[index]);
            }
            set
            {
                if (readOnly)
                {
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                }

                m_List[index] = UnwrapHelper(value);
            }
        }

        //
        // IEnumerable
        //
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // The enumerator wraps items lazily as they are read. Wrap rather than WrapHelper is
            // used here, so a null entry would fail the cast inside Wrap.
            return new Core.ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap));
        }


        //
        // ICloneable
        //
        public object Clone()
        {
            // The copy is deep, one Clone per item, and keeps the source's read-only flag. It goes
            // through the IList constructor, so the clone has no underlying core collection.
            var result = new Core.ObjectList();
            for (int i = 0; i < this.Count; i++)
            {
                // A null entry makes the indexer return null, and it is kept as null.
                result.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            }

            return new XMLReferenceList((IList)result, readOnly);
        }






        /// <summary>
        /// m_List handles all item access. m_ListObj is set only when the backing store is a core
        /// collection.
        /// </summary>
        private IList m_List;

        private Core.ReferenceCollection m_ListObj;

        //
        // read-only enforcement
        //
        private bool readOnly;
    }
}

namespace Core
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using nsoftware.SecureBlackbox;

    // xmlrefs collection
    /// <summary>
    ///   <para>Collection of XML references.</para>
    /// </summary>
    /// <remarks>
    ///   <para>This class represents a collection of <see cref="SignedXmlReference"/> objects. </para>
    /// </remarks>
    [ ClassInfo( "XMLReferenceList" , "XMLReference" )]
    public class ReferenceCollection
    :
        ObjectCollection ,
        IList
    {
        #region Methods

        // For internal use.
        public override ObjectCollection CreateInstance()
        {
            // Overridden so that generic collection code that clones or copies produces a
            // ReferenceCollection rather than the base type.
            ObjectCollection result = new ReferenceCollection();
            return result;
        }

        // For internal use.
        public override CloneableItem CreateItem()
        {
            // Gives generic collection code a SignedXmlReference to fill when it creates new
            // items.
            CloneableItem result = new SignedXmlReference();
            return result;
        }

        /// <summary>
        /// <para>Gets an item from the collection by its index.</para>
        /// </summary>
        /// <remarks>
        /// <para>Use this property to retrieve an item from the collection by its index.</para>
        /// </remarks>
        public new SignedXmlReference this[ int Index ] { get { return GetReference( Index ); } }

        public SignedXmlReference GetReference( int i )
        {
            return ( SignedXmlReference )GetItem( i );
        }

        /// <summary>
        ///   <para>Creates an instance of the <see cref="ReferenceCollection"/> class.</para>
        /// </summary>
        /// <remarks>
        ///   <para>Use the constructor to create an instance of the <see cref="ReferenceCollection"/> class.</para>
        /// </remarks>
        public ReferenceCollection()
        : base()
        {
        }

        public override void DisposeManaged()
        {
            base.DisposeManaged();
        }

        /// <summary>
        ///   <para>Adds all items from the given collection to the end of this collection.</para>
        /// </summary>
        /// <remarks>
        ///   <para>Use this method to add a range of items to the end of the collection.</para>
        /// </remarks>
        /// <param name="source">
        ///   <para>The collection, whose items should be added to the collection.</para>
        /// </param>
        public override void CopyFrom( ObjectCollection source )
        {
            // Only another ReferenceCollection is accepted as a source, so items of other types
            // never enter the collection.
            if ( ! ( source is ReferenceCollection ) )
                ValueUtilities.ThrowInvalidObjectType();
            base.CopyFrom( source );
        }

        /// <summary>
        ///   <para>Finds the first object with the specified Id in the collection.</para>
        /// </summary>
        /// <remarks>
        ///   <para>Use this method to find the first object with the specified Id in the collection.</para>
        /// </remarks>
        /// <returns>
        ///   <para>The index of the object with the specified Id if successful; otherwise -1.</para>
        /// </returns>
        /// <param name="id">
        ///   <para>The Id to search for.</para>
        /// </param>
        public int IndexOfUri( string id )
        {
            // Returns -1 when nothing matches, and also when the collection is empty.
            int result = -1;
            for ( int i = 0; i < Count; i++ )
            {
                // The search matches on each reference's Id, despite the method's name. Only the
                // first match counts, so later duplicates are never found.
                if ( SBStrUtils.__Global.StringEquals( GetReference( i ).Id, id , true ) )
                {
                    result = i;
                    break;
                }
            }
            return result;
        }
        #endregion

    }
} // namespace Core

namespace nsoftware.SecureBlackbox
{
    /// <summary>
    /// Kept out of COM registration. It adds nothing to its base type.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class AboutSOAPQuickSignerTypeEditor : Core.TypeEditorBase
    {
    }
}

namespace nsoftware.SecureBlackbox
{
    [Serializable]
    public class SecureBlackboxSOAPSignerException : SecureBlackboxException
    {
        public SecureBlackboxSOAPSignerException() : base() { }

        public SecureBlackboxSOAPSignerException(string msg) : base(msg) { }

        public SecureBlackboxSOAPSignerException(string msg, Exception e) : base(msg, e) { }

        /// <summary>
        /// Internal, so only library code can build this exception straight from a core error
        /// object.
        /// </summary>
        internal SecureBlackboxSOAPSignerException(Core.SecureBlackboxErrorBase e) : base(e) { }
    }
}
