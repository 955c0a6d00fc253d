/*
 * Gives callers a list of SAMLManageNameIDRequest objects over a store of Core.NameIdRequestCore
 * items. Values are unwrapped to core items on the way in and wrapped in new
 * SAMLManageNameIDRequest objects on the way out. Each IList member forwards to m_List after this
 * conversion, and every member that changes contents first checks the readOnly flag.
 * Core.ManageNameIDRequestNativeList is the native store created by the public constructor; it
 * tells its ObjectCollection base which collection and item types to create.
 */
namespace nsoftware.SecureBlackbox {
	using System;
	using System.Collections;

	public sealed class SAMLManageNameIDRequestList : ICloneable, IList  {
        /// <summary>
        /// Target of every forwarded call, either the native request list or an IList supplied
        /// internally, as Clone does with an ObjectList.
        /// </summary>
        IList m_List;
        /// <summary>
        /// Set only by the public constructor and the three-argument constructor; it is null for
        /// lists made from a plain IList.
        /// </summary>
        Core.ManageNameIDRequestNativeList m_ListObj;
        /// <summary>
        /// Set once in a constructor; Add, Insert, Remove, RemoveAt, Clear and both indexer setters
        /// throw NotSupportedException while it is true.
        /// </summary>
        bool readOnly;

        public SAMLManageNameIDRequestList()  {
            m_ListObj = new Core.ManageNameIDRequestNativeList();
            m_List = m_ListObj;
            readOnly = false;
        }
        internal SAMLManageNameIDRequestList(IList list, bool readOnly)  {
            m_ListObj = null;
            m_List = list;
            this.readOnly = readOnly;
        }
        /// <summary>
        /// Stores the native list in both fields, so GetUnderlyingObject returns it.
        /// </summary>
        internal SAMLManageNameIDRequestList(Core.ManageNameIDRequestNativeList list, bool readOnly, int dummy)  {
            m_ListObj = list;
            m_List = list;
            this.readOnly = readOnly;
        }
        internal object GetUnderlyingObject() {
            return m_ListObj;
        }
        public int Add(object value) {
            if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            // Adds the core item behind the wrapper, with null kept as null, and returns the
            // store's index.
            return m_List.Add(this.UnwrapHelper(value));
        }

        public bool Contains(object value) {
            // Searches for the unwrapped core item, so matching depends on the stored items'
            // equality.
            return m_List.Contains(this.UnwrapHelper(value));
        }

        public int IndexOf(object value) {
            return m_List.IndexOf(this.UnwrapHelper(value));
        }

        public void Insert(int index, object value) {
            if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, this.UnwrapHelper(value));
        }

        object IList.this[int index] {
            get {
                // A new wrapper is built on each access, so the wrapper objects from separate
                // reads are never the same reference.
                return this.WrapHelper(m_List[index]);
            }
            set {
            	if (readOnly)
                	throw new NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = this.UnwrapHelper(value);
            }
        }

        public void Remove(object value) {
            if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Remove(this.UnwrapHelper(value));
        }

        public void CopyTo(Array array, int index) {
            IEnumerator en = m_List.GetEnumerator();
            // Copies until either the list or the array ends; for example, an array of length 2
            // with index 0 receives only the first two items of a longer list.
            while (en.MoveNext() && index < array.Length)
                array.SetValue(this.WrapHelper(en.Current), index++);
        }

        /// <summary>
        /// Returns wrappers unchanged and wraps NameIdRequestCore items; any other non-null object
        /// throws InvalidCastException.
        /// </summary>
        static object Wrap(object o) {
            if (o is SAMLManageNameIDRequest) return o;
	        return new SAMLManageNameIDRequest((Core.NameIdRequestCore)o);
	    }

	    static object Unwrap(object o) {
	        if (o is Core.NameIdRequestCore) return o;
		    return ((SAMLManageNameIDRequest)o).Unwrap();
	    }

	    object WrapHelper(object o) {
	    	if (o != null)
	            return Wrap(o);
	        else
	        	return null;
	    }

	    /// <summary>
	    /// Keeps null as null instead of passing it to Unwrap.
	    /// </summary>
	    object UnwrapHelper(object o) {
	    	if (o != null)
	            return Unwrap(o);
	        else
	        	return null;
	    }

        // Properties.

        public int Count {
            get { return m_List.Count; }
        }
        public bool IsSynchronized {
            get { return m_List.IsSynchronized; }
        }
        public object SyncRoot {
            get { return m_List.SyncRoot; }
        }

        public void AddRange(SAMLManageNameIDRequestList coll) {
            // Clones each source element before adding it, so the two lists hold different wrapper
            // objects; the read-only check throws on the first element.
            foreach (SAMLManageNameIDRequest elem in coll)
                Add((SAMLManageNameIDRequest)elem.Clone());
        }

        public void Clear() {
            if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Clear();
        }

        public bool IsFixedSize {
            get { return m_List.IsFixedSize; }
        }
        public bool IsReadOnly {
            get { return readOnly; }
        }

        public void RemoveAt(int index) {
            if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.RemoveAt(index);
        }

        public SAMLManageNameIDRequest this[int index] {
            get {
                return (SAMLManageNameIDRequest)this.WrapHelper(m_List[index]);
            }
            set {
            	if (readOnly)
                	throw new NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = this.UnwrapHelper(value);
            }
        }

        IEnumerator IEnumerable.GetEnumerator() {
            // Items come out of enumeration after Wrap, so foreach over this list yields
            // SAMLManageNameIDRequest objects.
            return new Core.ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap));
        }
        public object Clone()
        {
        	// Fills a new ObjectList with the unwrapped clone of each element, and null elements
        	// stay null.
        	Core.ObjectList clone = new Core.ObjectList();
         for(int i=0; i < this.Count; i++)
                clone.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            // The clone keeps readOnly but is built on the ObjectList, so it has no native list.
            return new SAMLManageNameIDRequestList(clone, readOnly);
        }

    }
}

namespace Core {
    using System;
    using System.Collections;

    /// <summary>
    /// Native collection for NameIdRequestCore items; the overrides give the base class the
    /// concrete collection and item types.
    /// </summary>
    public class ManageNameIDRequestNativeList : ObjectCollection, IList {
        public override ObjectCollection CreateInstance() {
            ObjectCollection obj = new ManageNameIDRequestNativeList();
            return obj;
        }
        public override CloneableItem CreateItem() {
            CloneableItem obj = new NameIdRequestCore();
            return obj;
        }
        public NameIdRequestCore GetManageNameIDRequest(int index) {
        	ManageNameIDRequestNativeList me = this;
            // The cast throws InvalidCastException if the stored item is not a NameIdRequestCore.
            NameIdRequestCore obj = (NameIdRequestCore) me.GetItem(index);
            return obj;
        }
        public ManageNameIDRequestNativeList() : base()  {

        }
        public override void DisposeManaged() {
            base.DisposeManaged();
        }

        public override void CopyFrom(ObjectCollection source) {
            // Accepts only another ManageNameIDRequestNativeList as the source and rejects
            // anything else before the base copy.
            if (!((object) source is ManageNameIDRequestNativeList))
            {
                ValueUtilities.ThrowInvalidObjectType();
            }
            base.CopyFrom(source);
        }

        /// <summary>
        /// Typed indexer with no setter, reading through GetManageNameIDRequest.
        /// </summary>
        public NameIdRequestCore this[int index]
        {
            get
            {
                ManageNameIDRequestNativeList me = this;
            	return me.GetManageNameIDRequest(index);
            }

        }

    }

}
