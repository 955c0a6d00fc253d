/*
 * Exposes a list of SAMLBinding objects over a store of Core.BindingState items. Incoming wrappers
 * are converted to their state objects by Unwrap, and outgoing states are converted to new
 * wrappers by Wrap. All IList calls pass through that conversion to m_List, and each call that
 * changes the list first checks the readOnly flag set by the constructor. Core.BindingNativeList
 * is the native store that the public constructor creates.
 */
namespace nsoftware.SecureBlackbox {
	using System;
	using System.Collections;

	public sealed class SAMLBindingList : ICloneable, IList  {
        /// <summary>
        /// Backing store: a native binding list, or an arbitrary IList given to the internal
        /// constructor, for example the ObjectList built by Clone.
        /// </summary>
        IList m_List;
        /// <summary>
        /// Non-null only when a native list backs this wrapper; GetUnderlyingObject returns this
        /// field, so it returns null otherwise.
        /// </summary>
        Core.BindingNativeList m_ListObj;
        /// <summary>
        /// Guards mutation only; Contains, IndexOf, Count, CopyTo and enumeration ignore it.
        /// </summary>
        bool readOnly;

        public SAMLBindingList()  {
            m_ListObj = new Core.BindingNativeList();
            m_List = m_ListObj;
            readOnly = false;
        }
        internal SAMLBindingList(IList list, bool readOnly)  {
            m_ListObj = null;
            m_List = list;
            this.readOnly = readOnly;
        }
        internal SAMLBindingList(Core.BindingNativeList list, bool readOnly, int dummy)  {
            // Both fields refer to the given native list, unlike the IList overload, which leaves
            // m_ListObj null.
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
            // Stores the unwrapped state, or null for a null value, and returns the index the
            // store reports.
            return m_List.Add(this.UnwrapHelper(value));
        }

        public bool Contains(object value) {
            // Looks up the unwrapped object, so results follow the stored items' own equality.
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
                // A fresh SAMLBinding is created on each read; wrappers from separate reads are
                // distinct objects over the same state.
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
            // Stops at the end of the array without error, so with a three-slot array and index 1,
            // at most two items are copied.
            while (en.MoveNext() && index < array.Length)
                array.SetValue(this.WrapHelper(en.Current), index++);
        }

        /// <summary>
        /// Wrappers are returned as they are; any other non-state object fails the cast.
        /// </summary>
        static object Wrap(object o) {
            if (o is SAMLBinding) return o;
	        return new SAMLBinding((Core.BindingState)o);
	    }

	    static object Unwrap(object o) {
	        if (o is Core.BindingState) return o;
		    return ((SAMLBinding)o).Unwrap();
	    }

	    object WrapHelper(object o) {
	    	if (o != null)
	            return Wrap(o);
	        else
	        	return null;
	    }

	    /// <summary>
	    /// Lets null pass through, since Unwrap would fail on null.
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

        public void AddRange(SAMLBindingList coll) {
            // Adds a clone of each source element, so the two lists do not hold the same wrapper
            // objects; this throws on the first element when this list is read-only.
            foreach (SAMLBinding elem in coll)
                Add((SAMLBinding)elem.Clone());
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

        public SAMLBinding this[int index] {
            get {
                return (SAMLBinding)this.WrapHelper(m_List[index]);
            }
            set {
            	if (readOnly)
                	throw new NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = this.UnwrapHelper(value);
            }
        }

        IEnumerator IEnumerable.GetEnumerator() {
            // Each item from the store is passed through Wrap, so enumeration yields SAMLBinding
            // objects rather than raw states.
            return new Core.ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap));
        }
        public object Clone()
        {
        	// Each item is cloned and unwrapped into a new ObjectList, and null entries stay null.
        	Core.ObjectList clone = new Core.ObjectList();
         for(int i=0; i < this.Count; i++)
                clone.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            // The copy inherits readOnly, and because it uses the IList constructor, its
            // GetUnderlyingObject returns null.
            return new SAMLBindingList(clone, readOnly);
        }

    }
}

namespace Core {
    using System;
    using System.Collections;

    /// <summary>
    /// Native collection for BindingState items; its factory overrides tell the ObjectCollection
    /// base which collection and item types to create.
    /// </summary>
    public class BindingNativeList : ObjectCollection, IList {
        public override ObjectCollection CreateInstance() {
            ObjectCollection obj = new BindingNativeList();
            return obj;
        }
        public override CloneableItem CreateItem() {
            CloneableItem obj = new BindingState();
            return obj;
        }
        public BindingState GetBinding(int index) {
        	BindingNativeList me = this;
            // Throws InvalidCastException when the stored item is not a BindingState.
            BindingState obj = (BindingState) me.GetItem(index);
            return obj;
        }
        public BindingNativeList() : base()  {

        }
        public override void DisposeManaged() {
            base.DisposeManaged();
        }

        public override void CopyFrom(ObjectCollection source) {
            // Only another BindingNativeList is accepted as a copy source; any other type is
            // rejected before base.CopyFrom.
            if (!((object) source is BindingNativeList))
            {
                ValueUtilities.ThrowInvalidObjectType();
            }
            base.CopyFrom(source);
        }

        /// <summary>
        /// Getter-only typed indexer that forwards to GetBinding.
        /// </summary>
        public BindingState this[int index]
        {
            get
            {
                BindingNativeList me = this;
            	return me.GetBinding(index);
            }

        }

    }

}
