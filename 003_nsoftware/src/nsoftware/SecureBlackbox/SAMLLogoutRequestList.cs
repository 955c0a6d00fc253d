/*
 * Wraps a store of Core.LogoutRequestCore items as a list of SAMLLogoutRequest objects. Objects
 * passing in are reduced to their core item by Unwrap, and objects passing out are given a new
 * SAMLLogoutRequest by Wrap. Every IList member then forwards to m_List, and the members that
 * change the list refuse to run when the readOnly flag given at construction is set.
 * Core.LogoutRequestNativeList is the native store created by the public constructor; Clone and
 * AddRange copy each element through its Clone method.
 */
namespace nsoftware.SecureBlackbox {
	using System;
	using System.Collections;

	public sealed class SAMLLogoutRequestList : ICloneable, IList  {
        /// <summary>
        /// The list every member forwards to, either a LogoutRequestNativeList or another IList
        /// passed in internally.
        /// </summary>
        IList m_List;
        /// <summary>
        /// Refers to the same object as m_List only when a native list is in use, otherwise null;
        /// GetUnderlyingObject returns it.
        /// </summary>
        Core.LogoutRequestNativeList m_ListObj;
        /// <summary>
        /// Checked by the mutating members alone; lookups, counting, copying and enumeration run
        /// regardless.
        /// </summary>
        bool readOnly;

        public SAMLLogoutRequestList()  {
            m_ListObj = new Core.LogoutRequestNativeList();
            m_List = m_ListObj;
            readOnly = false;
        }
        internal SAMLLogoutRequestList(IList list, bool readOnly)  {
            m_ListObj = null;
            m_List = list;
            this.readOnly = readOnly;
        }
        internal SAMLLogoutRequestList(Core.LogoutRequestNativeList list, bool readOnly, int dummy)  {
            // Unlike the IList constructor, this one records the native list so
            // GetUnderlyingObject can return it.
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
            // The store receives the core item rather than the wrapper, or null when the value is
            // null.
            return m_List.Add(this.UnwrapHelper(value));
        }

        public bool Contains(object value) {
            // The test runs on the unwrapped object, so equality is that of the stored core items.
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
                // Wraps on every read, so identical reads give separate SAMLLogoutRequest objects
                // over the same core item.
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
            // Fills the array from index until the list or the array ends, whichever comes first;
            // there is no exception when the array is too short.
            while (en.MoveNext() && index < array.Length)
                array.SetValue(this.WrapHelper(en.Current), index++);
        }

        /// <summary>
        /// An object that is already a wrapper is returned unchanged; other objects must be
        /// LogoutRequestCore or the cast throws.
        /// </summary>
        static object Wrap(object o) {
            if (o is SAMLLogoutRequest) return o;
	        return new SAMLLogoutRequest((Core.LogoutRequestCore)o);
	    }

	    static object Unwrap(object o) {
	        if (o is Core.LogoutRequestCore) return o;
		    return ((SAMLLogoutRequest)o).Unwrap();
	    }

	    object WrapHelper(object o) {
	    	if (o != null)
	            return Wrap(o);
	        else
	        	return null;
	    }

	    /// <summary>
	    /// Guards Unwrap against null, which is kept as null.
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

        public void AddRange(SAMLLogoutRequestList coll) {
            // The source elements are cloned one by one and added, so this list does not take over
            // the source's wrapper objects; a read-only list throws on the first element.
            foreach (SAMLLogoutRequest elem in coll)
                Add((SAMLLogoutRequest)elem.Clone());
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

        public SAMLLogoutRequest this[int index] {
            get {
                return (SAMLLogoutRequest)this.WrapHelper(m_List[index]);
            }
            set {
            	if (readOnly)
                	throw new NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = this.UnwrapHelper(value);
            }
        }

        IEnumerator IEnumerable.GetEnumerator() {
            // Wrap is applied to the items as they are enumerated, so callers receive
            // SAMLLogoutRequest objects.
            return new Core.ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap));
        }
        public object Clone()
        {
        	// Copies element by element: each non-null wrapper is cloned and unwrapped into a
        	// plain ObjectList, and null entries are kept.
        	Core.ObjectList clone = new Core.ObjectList();
         for(int i=0; i < this.Count; i++)
                clone.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
            // The result carries the same readOnly flag and has no native list, so its
            // GetUnderlyingObject returns null.
            return new SAMLLogoutRequestList(clone, readOnly);
        }

    }
}

namespace Core {
    using System;
    using System.Collections;

    /// <summary>
    /// Native collection for LogoutRequestCore items, whose overrides supply the collection and
    /// item types the ObjectCollection base creates.
    /// </summary>
    public class LogoutRequestNativeList : ObjectCollection, IList {
        public override ObjectCollection CreateInstance() {
            ObjectCollection obj = new LogoutRequestNativeList();
            return obj;
        }
        public override CloneableItem CreateItem() {
            CloneableItem obj = new LogoutRequestCore();
            return obj;
        }
        public LogoutRequestCore GetLogoutRequest(int index) {
        	LogoutRequestNativeList me = this;
            // An item that is not a LogoutRequestCore makes this cast throw InvalidCastException.
            LogoutRequestCore obj = (LogoutRequestCore) me.GetItem(index);
            return obj;
        }
        public LogoutRequestNativeList() : base()  {

        }
        public override void DisposeManaged() {
            base.DisposeManaged();
        }

        public override void CopyFrom(ObjectCollection source) {
            // A source of any other collection type is rejected before base.CopyFrom runs.
            if (!((object) source is LogoutRequestNativeList))
            {
                ValueUtilities.ThrowInvalidObjectType();
            }
            base.CopyFrom(source);
        }

        /// <summary>
        /// Indexer with only a getter, forwarding to GetLogoutRequest.
        /// </summary>
        public LogoutRequestCore this[int index]
        {
            get
            {
                LogoutRequestNativeList me = this;
            	return me.GetLogoutRequest(index);
            }

        }

    }

}
