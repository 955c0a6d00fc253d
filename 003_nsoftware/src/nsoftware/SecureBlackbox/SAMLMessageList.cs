/*
 * Defines four sealed list classes, for SAML messages, name ID mapping requests, assertions and
 * responses, each presenting a collection of core items as an IList of public wrapper objects.
 * Every value coming in is unwrapped to its core item by UnwrapHelper before it reaches the inner
 * list. Every value read out is wrapped again, by WrapHelper or, while enumerating, by Wrap
 * through a Core.ConvertingEnumerator. A read-only flag fixed at construction makes each mutating
 * member throw NotSupportedException, while reads, searches, copying and cloning stay allowed.
 * Clone builds a new list over a Core.ObjectList of cloned core items.
 */
using System;
using System.Collections;

namespace nsoftware.SecureBlackbox
{
    /// <summary>
    /// 
    ///     The typed array of the SAML messages.
    /// </summary>
    public sealed class SAMLMessageList : System.ICloneable, System.Collections.IList
    {
        /// <summary>
        /// Wraps an arbitrary IList, such as the ObjectList built by Clone; m_ListObj stays null,
        /// so GetUnderlyingObject returns null for lists made this way.
        /// </summary>
        internal SAMLMessageList(IList list, bool readOnly)
        {
            m_ListObj = null;
            m_List = list;
            this.readOnly = readOnly;
        }


        /// <summary>
        /// Wraps a typed core collection and keeps it in both fields; the Int32 argument is never
        /// read.
        /// </summary>
        internal SAMLMessageList(Core.SamlMessageCollection list, bool readOnly, Int32 dummy)
        {
            m_ListObj = list;
            m_List = list;
            this.readOnly = readOnly;
        }


        /// <summary>
        /// Returns the typed core collection only when one was given or created; lists built over a
        /// plain IList give null.
        /// </summary>
        internal Object GetUnderlyingObject()
        {
            return m_ListObj;
        }


        /// <summary>
        /// A new public list owns a fresh, empty core collection and is always writable.
        /// </summary>
        public SAMLMessageList()
        {
            m_ListObj = new Core.SamlMessageCollection();
            m_List = m_ListObj;
            this.readOnly = false;
        }


        /// <summary>
        /// Append a new item at the end.
        /// </summary>
        public Int32 Add(System.Object value)
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            // The value is unwrapped first, so the inner list stores the core MessageCore, and the
            // index the inner list returns is passed back unchanged; a null value is stored as
            // null.
            return m_List.Add(UnwrapHelper(value));
        }

        public bool Contains(System.Object value)
        {
            // Searching unwraps the argument, so a wrapper is looked up by the core item it holds,
            // not by the wrapper object itself. This matters because each read creates a new
            // wrapper, as noted on Wrap.
            return m_List.Contains(UnwrapHelper(value));
        }

        public Int32 IndexOf(System.Object value)
        {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(Int32 index, System.Object value)
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        System.Object IList.this
            [Int32 index]
        {
            get
            {
                // This explicit IList indexer returns object instead of SAMLMessage, but it wraps
                // and unwraps exactly like the typed indexer below.
                return WrapHelper(m_List[index]);
            }
            set
            {
                if (readOnly)
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }

        public void Remove(System.Object value)
        {

            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Remove(UnwrapHelper(value));
        }

       
        public void CopyTo(Array array, Int32 index)
        {
            // Copies wrapped items into array starting at position index and stops when either the
            // list or the array runs out. Example: with three items, an array of length 4 and
            // index 2, the first two items go to positions 2 and 3, the third is left out, and no
            // exception is raised.
            IEnumerator enumerator = m_List.GetEnumerator();
            while (enumerator.MoveNext() && index < array.Length)
                array.SetValue(WrapHelper(enumerator.Current), index++);
        }
        

        /// <summary>
        /// Items already wrapped pass through. Each other read builds a new wrapper, so two reads of
        /// one index give distinct
        /// wrapper objects over the same core item.
        /// </summary>
        static System.Object Wrap(System.Object o)
        {
            // A non-null value of any other type makes this cast throw InvalidCastException.
            if (o is SAMLMessage)
                return o;
            return new SAMLMessage((Core.MessageCore)o);
        }


        static System.Object Unwrap(System.Object o)
        {
            // Core items pass straight through, so callers may hand either a SAMLMessage or a
            // MessageCore to Add, Insert, Remove, the indexers, Contains and IndexOf; any other
            // non-null type throws InvalidCastException at the cast below.
            if (o is Core.MessageCore)
                return o;
            return ((SAMLMessage)o).Unwrap();
        }


        System.Object WrapHelper(System.Object o)
        {
            // Null stays null in both directions. Wrap alone would build a SAMLMessage around a
            // null core item, and Unwrap alone would throw NullReferenceException.
            if (o != null)
                return Wrap(o);
            return null;
        }


        System.Object UnwrapHelper(System.Object o)
        {
            if (o != null)
                return Unwrap(o);
            return null;
        }


        /// <summary>
        /// The total number of items in colection.
        /// </summary>
        public Int32 Count {
            get
            {
                // Count, IsSynchronized, SyncRoot and IsFixedSize are read straight from the inner
                // list; only IsReadOnly comes from this wrapper's own flag.
                return m_List.Count;
            }
        }


        public bool IsSynchronized {
            get
            {
                return m_List.IsSynchronized;
            }
        }


        public Object SyncRoot {
            get
            {
                return m_List.SyncRoot;
            }
        }


        /// <summary>
        /// Copy items from another SAMLMessageList object.
        /// </summary>
        public void AddRange(SAMLMessageList coll)
        {
            // Each item of coll is wrapped by its enumerator, cloned, and added through Add. If
            // this list is read-only, Add throws on the first item, and an empty coll adds
            // nothing.
            foreach (SAMLMessage item in coll)
                Add((SAMLMessage)item.Clone()); 
        }

        public void Clear()
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            // Clearing acts on the inner list itself; when that list was passed in through an
            // internal constructor, any other holder of the same collection sees it emptied too.
            m_List.Clear();
        }

        
        public bool IsFixedSize {
            get
            {
                return m_List.IsFixedSize;
            }
        }


        public bool IsReadOnly {
            get
            {
                // This reports the wrapper's flag, not the inner list's IsReadOnly, so it only
                // governs changes made through this object.
                return readOnly;
            }
        }

        
        public void RemoveAt(Int32 index)
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.RemoveAt(index);
        }

        
        /// <summary>
        /// Access individual items by their ordinal index.
        /// </summary>
        public SAMLMessage this[Int32 index]
        {
            get
            {
                // Wrap yields a SAMLMessage for a core item, and a null slot comes back as null.
                return (SAMLMessage)WrapHelper(m_List[index]);
            }
            set
            {
                if (readOnly)
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }

        //IEnumerable: 
        IEnumerator IEnumerable.GetEnumerator()
        {
            // The inner enumerator is paired with Wrap as the transform, the same conversion the
            // indexers use for non-null items.
            return new Core.ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap));
        }
       

        // ICloneable: 
        /// <summary>
        /// Create a copy of the collection with cloned items.
        /// </summary>
        public object Clone()
        {
            // Each item is read through the indexer, cloned as a SAMLMessage, then unwrapped, so
            // the new Core.ObjectList holds core items. The copy keeps the read-only flag, but
            // because it is built over a plain IList, its GetUnderlyingObject returns null.
            // Example: a read-only list of two messages clones into a read-only list of two, and
            // Add on that copy throws.
            Core.ObjectList list = new Core.ObjectList();
            for (Int32 i = 0; i < Count; ++i)
                list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            return new SAMLMessageList(list, readOnly);
        }


        /// <summary>
        /// m_List serves every operation; m_ListObj is the same object when the list wraps a typed
        /// core collection, and null otherwise.
        /// </summary>
        IList m_List;
        Core.SamlMessageCollection m_ListObj;
        /// <summary>
        /// Fixed at construction; no member changes it.
        /// </summary>
        bool readOnly;
    }
}
namespace nsoftware.SecureBlackbox
{
    /// <summary>
    /// 
    ///     The typed array of the SAML name ID mapping requests.
    /// </summary>
    public sealed class SAMLNameIDMappingRequestList : System.ICloneable, System.Collections.IList
    {
        /// <summary>
        /// Lists built over a plain IList, including the copies made by Clone, keep m_ListObj null.
        /// </summary>
        internal SAMLNameIDMappingRequestList(IList list, bool readOnly)
        {
            m_ListObj = null;
            m_List = list;
            this.readOnly = readOnly;
        }

        /// <summary>
        /// The typed core collection is stored in both fields; the Int32 argument is not read.
        /// </summary>
        internal SAMLNameIDMappingRequestList(Core.SamlNameIdMappingRequestCollection list, bool readOnly, Int32 dummy)
        {
            m_ListObj = list;
            m_List = list;
            this.readOnly = readOnly;
        }

        internal Object GetUnderlyingObject()
        {
            return m_ListObj;
        }

        /// <summary>
        /// Starts empty and writable, over its own new core collection.
        /// </summary>
        public SAMLNameIDMappingRequestList()
        {
            m_ListObj = new Core.SamlNameIdMappingRequestCollection();
            m_List = m_ListObj;
            this.readOnly = false;
        }

        /// <summary>
        /// Append a new item at the end.
        /// </summary>
        public Int32 Add(System.Object value)
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            // Stores the NameIdMappingRequestCore behind the value, or the value itself when it
            // already is one.
            return m_List.Add(UnwrapHelper(value));
        }

        public bool Contains(System.Object value)
        {
            // The argument is unwrapped, so a wrapper is compared as the core item it holds.
            return m_List.Contains(UnwrapHelper(value));
        }

        public Int32 IndexOf(System.Object value)
        {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(Int32 index, System.Object value)
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        System.Object IList.this[Int32 index]
        {
            get
            {
                return WrapHelper(m_List[index]);
            }

            set
            {
                if (readOnly)
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }

        public void Remove(System.Object value)
        {

            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Remove(UnwrapHelper(value));
        }

       
        public void CopyTo(Array array, Int32 index)
        {
            IEnumerator enumerator = m_List.GetEnumerator();
            // Copying stops at the end of the list or of the array, whichever comes first; a start
            // index at or past array.Length copies nothing.
            while (enumerator.MoveNext() && index < array.Length)
                array.SetValue(WrapHelper(enumerator.Current), index++);
        }
        

        static System.Object Wrap(System.Object o)
        {
            if (o is SAMLNameIDMappingRequest)
                return o;
            // A non-null value of any other type throws InvalidCastException here.
            return new SAMLNameIDMappingRequest((Core.NameIdMappingRequestCore)o);
        }


        static System.Object Unwrap(System.Object o)
        {
            if (o is Core.NameIdMappingRequestCore)
                return o;
            // Any value that is not a core item must be a SAMLNameIDMappingRequest, or this cast
            // throws InvalidCastException.
            return ((SAMLNameIDMappingRequest)o).Unwrap();
        }


        System.Object WrapHelper(System.Object o)
        {
            // Null passes through unchanged, so a null slot reads back as null and a null argument
            // reaches the inner list as null.
            if (o != null)
                return Wrap(o);
            return null;
        }


        System.Object UnwrapHelper(System.Object o)
        {
            if (o != null)
                return Unwrap(o);
            return null;
        }


        /// <summary>
        /// The total number of items in colection.
        /// </summary>
        public Int32 Count {
            get
            {
                return m_List.Count;
            }
        }


        public bool IsSynchronized {
            get
            {
                return m_List.IsSynchronized;
            }
        }


        public Object SyncRoot {
            get
            {
                return m_List.SyncRoot;
            }
        }


        /// <summary>
        /// Copy items from another SAMLNameIDMappingRequestList object.
        /// </summary>
        public void AddRange(SAMLNameIDMappingRequestList coll)
        {
            // Items are cloned one by one and added through Add, so this list must be writable;
            // coll itself may be read-only.
            foreach (SAMLNameIDMappingRequest item in coll)
                Add((SAMLNameIDMappingRequest)item.Clone()); 
        }

        public void Clear()
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Clear();
        }

        
        public bool IsFixedSize {
            get
            {
                return m_List.IsFixedSize;
            }
        }


        public bool IsReadOnly {
            get
            {
                // The read-only flag only blocks changes made through this wrapper.
                return readOnly;
            }
        }

        
        public void RemoveAt(Int32 index)
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.RemoveAt(index);
        }

        
        /// <summary>
        /// Access individual items by their ordinal index.
        /// </summary>
        public SAMLNameIDMappingRequest this[Int32 index]
        {
            get
            {
                // Every read builds a new wrapper through Wrap, so two reads of one index give
                // distinct objects over the same core item.
                return (SAMLNameIDMappingRequest)WrapHelper(m_List[index]);
            }
            set
            {
                if (readOnly)
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }

        //IEnumerable: 
        IEnumerator IEnumerable.GetEnumerator()
        {
            // foreach applies Wrap to each element coming from the inner list's enumerator.
            return new Core.ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap));
        }
       

        // ICloneable: 
        /// <summary>
        /// Create a copy of the collection with cloned items.
        /// </summary>
        public object Clone()
        {
            // The copy holds the unwrapped clones and keeps the read-only flag.
            Core.ObjectList list = new Core.ObjectList();
            for (Int32 i = 0; i < Count; ++i)
                list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            return new SAMLNameIDMappingRequestList(list, readOnly);
        }


        IList m_List;
        Core.SamlNameIdMappingRequestCollection m_ListObj;
        bool readOnly;
    }
} // nsoftware.SecureBlackbox
namespace nsoftware.SecureBlackbox
{
    /// <summary>
    /// 
    ///     The typed array of the SAML assertions.
    /// </summary>
    public sealed class SAMLAssertionList : System.ICloneable, System.Collections.IList
    {
        /// <summary>
        /// Wraps any IList; GetUnderlyingObject then returns null.
        /// </summary>
        internal SAMLAssertionList(IList list, bool readOnly)
        {
            m_ListObj = null;
            m_List = list;
            this.readOnly = readOnly;
        }


        /// <summary>
        /// Keeps the typed assertion collection in both fields so GetUnderlyingObject can return
        /// it; the Int32 argument is not read.
        /// </summary>
        internal SAMLAssertionList(Core.SamlAssertionCollection list, bool readOnly, Int32 dummy)
        {
            m_ListObj = list;
            m_List = list;
            this.readOnly = readOnly;
        }


        internal Object GetUnderlyingObject()
        {
            return m_ListObj;
        }


        public SAMLAssertionList()
        {
            m_ListObj = new Core.SamlAssertionCollection();
            m_List = m_ListObj;
            this.readOnly = false;
        }


        /// <summary>
        /// Append a new item at the end.
        /// </summary>
        public Int32 Add(System.Object value)
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            // A read-only list refuses Add before the value is touched; otherwise the value is
            // unwrapped to its AssertionCore and appended.
            return m_List.Add(UnwrapHelper(value));
        }

        public bool Contains(System.Object value)
        {
            return m_List.Contains(UnwrapHelper(value));
        }

        public Int32 IndexOf(System.Object value)
        {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(Int32 index, System.Object value)
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            // Insert, Remove, RemoveAt, Clear and both indexer setters follow the same order:
            // check the flag, unwrap, then change the inner list.
            m_List.Insert(index, UnwrapHelper(value));
        }

        System.Object IList.this
            [Int32 index]
        {
            get
            {
                return WrapHelper(m_List[index]);
            }
            set
            {
                if (readOnly)
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }

        public void Remove(System.Object value)
        {

            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Remove(UnwrapHelper(value));
        }

       
        public void CopyTo(Array array, Int32 index)
        {
            IEnumerator enumerator = m_List.GetEnumerator();
            // Each copied element is wrapped, so the array receives SAMLAssertion objects, or null
            // for null slots.
            while (enumerator.MoveNext() && index < array.Length)
                array.SetValue(WrapHelper(enumerator.Current), index++);
        }
        

        static System.Object Wrap(System.Object o)
        {
            if (o is SAMLAssertion)
                return o;
            return new SAMLAssertion((Core.AssertionCore)o);
        }


        static System.Object Unwrap(System.Object o)
        {
            // Core items pass through, and every write goes through UnwrapHelper, so this class
            // never puts a SAMLAssertion wrapper into the inner list.
            if (o is Core.AssertionCore)
                return o;
            return ((SAMLAssertion)o).Unwrap();
        }


        System.Object WrapHelper(System.Object o)
        {
            if (o != null)
                return Wrap(o);
            return null;
        }


        System.Object UnwrapHelper(System.Object o)
        {
            if (o != null)
                return Unwrap(o);
            return null;
        }


        /// <summary>
        /// The total number of items in colection.
        /// </summary>
        public Int32 Count {
            get
            {
                return m_List.Count;
            }
        }


        public bool IsSynchronized {
            get
            {
                return m_List.IsSynchronized;
            }
        }


        public Object SyncRoot {
            get
            {
                return m_List.SyncRoot;
            }
        }


        /// <summary>
        /// Copy items from another SAMLAssertionList object.
        /// </summary>
        public void AddRange(SAMLAssertionList coll)
        {
            // An empty coll adds nothing; a read-only target throws on the first item.
            foreach (SAMLAssertion item in coll)
                Add((SAMLAssertion)item.Clone()); 
        }

        public void Clear()
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Clear();
        }

        
        public bool IsFixedSize {
            get
            {
                return m_List.IsFixedSize;
            }
        }


        public bool IsReadOnly {
            get
            {
                return readOnly;
            }
        }

        
        public void RemoveAt(Int32 index)
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.RemoveAt(index);
        }

        
        /// <summary>
        /// Access individual items by their ordinal index.
        /// </summary>
        public SAMLAssertion this[Int32 index]
        {
            get
            {
                // A null slot reads back as null; a stored AssertionCore comes back inside a new
                // SAMLAssertion.
                return (SAMLAssertion)WrapHelper(m_List[index]);
            }
            set
            {
                if (readOnly)
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }

        //IEnumerable: 
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Core.ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap));
        }
       

        // ICloneable: 
        /// <summary>
        /// Create a copy of the collection with cloned items.
        /// </summary>
        public object Clone()
        {
            // The copy holds the unwrapped clones and keeps the read-only flag.
            Core.ObjectList list = new Core.ObjectList();
            for (Int32 i = 0; i < Count; ++i)
                list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            return new SAMLAssertionList(list, readOnly);
        }


        IList m_List;
        /// <summary>
        /// Non-null only when the list was built over a SamlAssertionCollection.
        /// </summary>
        Core.SamlAssertionCollection m_ListObj;
        bool readOnly;
    }
}
namespace nsoftware.SecureBlackbox
{
    /// <summary>
    /// 
    ///     The typed array of the SAML responses.
    /// </summary>
    public sealed class SAMLResponseList : System.ICloneable, System.Collections.IList
    {
        /// <summary>
        /// Used by Clone, which passes a Core.ObjectList; m_ListObj stays null for such lists.
        /// </summary>
        internal SAMLResponseList(IList list, bool readOnly)
        {
            m_ListObj = null;
            m_List = list;
            this.readOnly = readOnly;
        }


        /// <summary>
        /// The typed response collection backs the list and is also kept in m_ListObj; the Int32
        /// argument is not read.
        /// </summary>
        internal SAMLResponseList(Core.SamlResponseCollection list, bool readOnly, Int32 dummy)
        {
            m_ListObj = list;
            m_List = list;
            this.readOnly = readOnly;
        }


        internal Object GetUnderlyingObject()
        {
            return m_ListObj;
        }


        /// <summary>
        /// Creates and owns an empty SamlResponseCollection; the list is writable.
        /// </summary>
        public SAMLResponseList()
        {
            m_ListObj = new Core.SamlResponseCollection();
            m_List = m_ListObj;
            this.readOnly = false;
        }


        /// <summary>
        /// Append a new item at the end.
        /// </summary>
        public Int32 Add(System.Object value)
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            return m_List.Add(UnwrapHelper(value));
        }

        public bool Contains(System.Object value)
        {
            // The lookup uses the unwrapped ResponseCore, so the wrapper object passed in is not
            // itself compared.
            return m_List.Contains(UnwrapHelper(value));
        }

        public Int32 IndexOf(System.Object value)
        {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(Int32 index, System.Object value)
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        System.Object IList.this
            [Int32 index]
        {
            get
            {
                return WrapHelper(m_List[index]);
            }
            set
            {
                if (readOnly)
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }

        public void Remove(System.Object value)
        {

            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            // The read-only check comes before unwrapping, so a read-only list throws
            // NotSupportedException even for a value it does not contain.
            m_List.Remove(UnwrapHelper(value));
        }

       
        public void CopyTo(Array array, Int32 index)
        {
            IEnumerator enumerator = m_List.GetEnumerator();
            while (enumerator.MoveNext() && index < array.Length)
                array.SetValue(WrapHelper(enumerator.Current), index++);
        }
        

        static System.Object Wrap(System.Object o)
        {
            if (o is SAMLResponse)
                return o;
            // Builds a new SAMLResponse around the ResponseCore on every call; no wrappers are
            // cached.
            return new SAMLResponse((Core.ResponseCore)o);
        }


        static System.Object Unwrap(System.Object o)
        {
            if (o is Core.ResponseCore)
                return o;
            // Any non-null value that is neither a ResponseCore nor a SAMLResponse throws
            // InvalidCastException here.
            return ((SAMLResponse)o).Unwrap();
        }


        System.Object WrapHelper(System.Object o)
        {
            if (o != null)
                return Wrap(o);
            return null;
        }


        System.Object UnwrapHelper(System.Object o)
        {
            if (o != null)
                return Unwrap(o);
            return null;
        }


        /// <summary>
        /// The total number of items in colection.
        /// </summary>
        public Int32 Count {
            get
            {
                return m_List.Count;
            }
        }


        public bool IsSynchronized {
            get
            {
                return m_List.IsSynchronized;
            }
        }


        public Object SyncRoot {
            get
            {
                return m_List.SyncRoot;
            }
        }


        /// <summary>
        /// Copy items from another SAMLResponseList object.
        /// </summary>
        public void AddRange(SAMLResponseList coll)
        {
            // Items of coll arrive wrapped from its enumerator and are cloned before Add, which
            // unwraps the clones into this list.
            foreach (SAMLResponse item in coll)
                Add((SAMLResponse)item.Clone()); 
        }

        public void Clear()
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Clear();
        }

        
        public bool IsFixedSize {
            get
            {
                return m_List.IsFixedSize;
            }
        }


        public bool IsReadOnly {
            get
            {
                return readOnly;
            }
        }

        
        public void RemoveAt(Int32 index)
        {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            // The index goes straight to the inner list, whose own range checks apply.
            m_List.RemoveAt(index);
        }

        
        /// <summary>
        /// Access individual items by their ordinal index.
        /// </summary>
        public SAMLResponse this[Int32 index]
        {
            get
            {
                return (SAMLResponse)WrapHelper(m_List[index]);
            }
            set
            {
                if (readOnly)
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }

        //IEnumerable: 
        IEnumerator IEnumerable.GetEnumerator()
        {
            // Wrap is the transform given to the enumerator, matching what the indexers return for
            // non-null items.
            return new Core.ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap));
        }
       

        // ICloneable: 
        /// <summary>
        /// Create a copy of the collection with cloned items.
        /// </summary>
        public object Clone()
        {
            // The copy holds the unwrapped clones and keeps the read-only flag.
            Core.ObjectList list = new Core.ObjectList();
            // Example: three responses give a new list over a Core.ObjectList of three cloned core
            // items, whose GetUnderlyingObject returns null; a null slot stays null.
            for (Int32 i = 0; i < Count; ++i)
                list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            return new SAMLResponseList(list, readOnly);
        }


        IList m_List;
        Core.SamlResponseCollection m_ListObj;
        /// <summary>
        /// Set only by the constructors.
        /// </summary>
        bool readOnly;
    }
}
