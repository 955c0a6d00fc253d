/*
 * Presents a list of SAMLAuthzDecisionQuery objects over a store that holds
 * Core.AuthzDecisionQueryState items. Each state is wrapped as it is read out, and each wrapper is
 * unwrapped as it is put in. Every IList member forwards to m_List after this conversion, and the
 * members that change the list first check the readOnly flag fixed at construction.
 * Core.AuthzDecisionQueryNativeList is the typed store used by the public constructor, and it
 * hands its ObjectCollection base the concrete collection and item types. Clone and AddRange copy
 * elements by cloning them.
 */
namespace nsoftware.SecureBlackbox {
	using System;
	using System.Collections;

	public sealed class SAMLAuthzDecisionQueryList : ICloneable, IList  {
        /// <summary>
        /// Store that every member goes through: either a native list or any IList passed to the
        /// internal constructor.
        /// </summary>
        IList m_List;
        /// <summary>
        /// Same object as m_List when the list was built over a native list, otherwise null, so
        /// GetUnderlyingObject returns null for lists made by Clone or by the IList constructor.
        /// </summary>
        Core.AuthzDecisionQueryNativeList m_ListObj;
        /// <summary>
        /// Only Add, Insert, Remove, RemoveAt, Clear and both indexer setters check this flag, so
        /// reads and lookups still work on a read-only list.
        /// </summary>
        bool readOnly;

        public SAMLAuthzDecisionQueryList()  {
            m_ListObj = new Core.AuthzDecisionQueryNativeList();
            m_List = m_ListObj;
            readOnly = false;
        }
        internal SAMLAuthzDecisionQueryList(IList list, bool readOnly)  {
            m_ListObj = null;
            m_List = list;
            this.readOnly = readOnly;
        }
        internal SAMLAuthzDecisionQueryList(Core.AuthzDecisionQueryNativeList list, bool readOnly, int dummy)  {
            // Keeps the given native list in both fields, so GetUnderlyingObject returns it.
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
            // The value is unwrapped before it is stored, so the store holds state objects and not
            // wrappers; null is stored as null.
            return m_List.Add(this.UnwrapHelper(value));
        }

        public bool Contains(object value) {
            // Matching uses the unwrapped object, so the result depends on the equality of the
            // stored state items, not of the wrappers.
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
                // Every read builds a new wrapper around the stored state, so two reads of one
                // index return two different wrapper objects.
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
            // Copies wrapped items starting at index and stops when the source runs out or the
            // array is full; items that do not fit are left out without an exception.
            while (en.MoveNext() && index < array.Length)
                array.SetValue(this.WrapHelper(en.Current), index++);
        }

        /// <summary>
        /// Passes an existing wrapper through unchanged; any other non-state object fails the cast
        /// with InvalidCastException.
        /// </summary>
        static object Wrap(object o) {
            if (o is SAMLAuthzDecisionQuery) return o;
	        return new SAMLAuthzDecisionQuery((Core.AuthzDecisionQueryState)o);
	    }

	    static object Unwrap(object o) {
	        if (o is Core.AuthzDecisionQueryState) return o;
		    return ((SAMLAuthzDecisionQuery)o).Unwrap();
	    }

	    /// <summary>
	    /// Null-safe front for Wrap, used by both indexers and CopyTo.
	    /// </summary>
	    object WrapHelper(object o) {
	    	if (o != null)
	            return Wrap(o);
	        else
	        	return null;
	    }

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

        public void AddRange(SAMLAuthzDecisionQueryList coll) {
            // Each element is cloned before Add, so the two lists do not hold the same wrapper
            // objects; on a read-only target the first Add throws before anything is added.
            foreach (SAMLAuthzDecisionQuery elem in coll)
                Add((SAMLAuthzDecisionQuery)elem.Clone());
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

        public SAMLAuthzDecisionQuery this[int index] {
            get {
                return (SAMLAuthzDecisionQuery)this.WrapHelper(m_List[index]);
            }
            set {
            	if (readOnly)
                	throw new NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = this.UnwrapHelper(value);
            }
        }

        IEnumerator IEnumerable.GetEnumerator() {
            // Enumerates the store through Wrap, so foreach yields wrapper objects, which is what
            // the cast in AddRange relies on.
            return new Core.ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap));
        }
        public object Clone()
        {
            // Builds a plain ObjectList of unwrapped clones. For example, a two-item list gives an
            // ObjectList holding the unwrapped results of the two clones, and null items stay
            // null.
            Core.ObjectList clone = new Core.ObjectList();
            for(int i=0; i < this.Count; i++)
                clone.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            // The copy keeps this list's readOnly flag but has no native list behind it.
            return new SAMLAuthzDecisionQueryList(clone, readOnly);
        }

    }
}

namespace Core {
    using System;
    using System.Collections;

    /// <summary>
    /// Typed store for AuthzDecisionQueryState items; CreateInstance and CreateItem return this
    /// list type and that item type when the base class asks for new objects.
    /// </summary>
    public class AuthzDecisionQueryNativeList : ObjectCollection, IList {
        public override ObjectCollection CreateInstance() {
            ObjectCollection obj = new AuthzDecisionQueryNativeList();
            return obj;
        }
        public override CloneableItem CreateItem() {
            CloneableItem obj = new AuthzDecisionQueryState();
            return obj;
        }
        public AuthzDecisionQueryState GetAuthzDecisionQuery(int index) {
        	AuthzDecisionQueryNativeList me = this;
            // The cast throws InvalidCastException if the slot holds an item of another type.
            AuthzDecisionQueryState obj = (AuthzDecisionQueryState) me.GetItem(index);
            return obj;
        }
        public AuthzDecisionQueryNativeList() : base()  {

        }
        public override void DisposeManaged() {
            base.DisposeManaged();
        }

        public override void CopyFrom(ObjectCollection source) {
            // Rejects any source that is not this list type before the base copy runs.
            if (!((object) source is AuthzDecisionQueryNativeList))
            {
                ValueUtilities.ThrowInvalidObjectType();
            }
            base.CopyFrom(source);
        }

        /// <summary>
        /// Typed read-only view over GetAuthzDecisionQuery, with no setter.
        /// </summary>
        public AuthzDecisionQueryState this[int index]
        {
            get
            {
                AuthzDecisionQueryNativeList me = this;
            	return me.GetAuthzDecisionQuery(index);
            }

        }

    }

}
