using System;
using System.Collections;
using Core;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// Presents a list of UserAccount2 objects as UserAccount objects. Arguments are unwrapped on
    /// the way in and results wrapped on the way out, so callers never see the inner type. Every
    /// change (add, insert, set, remove, clear) first checks readOnly and throws
    /// NotSupportedException when it is set. Reads and lookups always pass through. The list may be
    /// backed by its own UserCollection or by any IList handed in.
    /// </summary>
    public sealed class UserAccountList : ICloneable, IList {
        private IList m_List;
        private UserCollection m_ListObj;
        private bool readOnly;

        #region "Constructors"
        public UserAccountList() {
            m_ListObj = new UserCollection();
            m_List = m_ListObj;
            readOnly = false;
        }

        /// <summary>
        /// Leaves m_ListObj null, so GetUnderlyingObject returns null for lists built this way.
        /// </summary>
        internal UserAccountList(IList list, bool readOnly) {
            m_ListObj = null;
            m_List = list;
            this.readOnly = readOnly;
        }

        /// <summary>
        /// The unused int only separates this overload from the IList one, since a UserCollection
        /// is also an IList.
        /// </summary>
        internal UserAccountList(UserCollection list, bool readOnly, int dummy) {
            m_ListObj = list;
            m_List = list;
            this.readOnly = readOnly;
        }
        #endregion

        internal object GetUnderlyingObject() {
            return m_ListObj;
        }

        #region IList methods
        public int Add(object value) {
            if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");

            return m_List.Add(UnwrapHelper(value));
        }

        public bool Contains(object value) {
            return m_List.Contains(UnwrapHelper(value));
        }

        /// <summary>
        /// The argument is unwrapped first, so the lookup compares the stored UserAccount2 objects,
        /// not wrappers.
        /// </summary>
        public int IndexOf(object value) {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(int index, object value) {
            if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");

            m_List.Insert(index, UnwrapHelper(value));
        }

        object IList.this[int index] {
            get { return WrapHelper(m_List[index]); }
            set {
                if (readOnly)
                    throw new NotSupportedException("Operation prohibited: list is read-only.");

                m_List[index] = UnwrapHelper(value);
            }
        }

        public void Remove(object value) {
            if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");

            m_List.Remove(UnwrapHelper(value));
        }

        /// <summary>
        /// Stops quietly when the array is full. With five items, an array of length 3 and index 1,
        /// only the first two items land, in slots 1 and 2.
        /// </summary>
        public void CopyTo(Array array, int index) {
            // we cannot simply call CopyTo on the original
            // since the underlying objects have to be wrapped,
            // so we do the wrapping manually on a enumeration
            IEnumerator e = m_List.GetEnumerator();
            while (e.MoveNext() && index < array.Length) {
                array.SetValue(WrapHelper(e.Current), index++);
            }
        }

        /// <summary>
        /// Builds a new UserAccount on every call, so reading the same index twice gives two
        /// distinct wrapper objects around one stored user.
        /// </summary>
        private static object Wrap(object o) {
            if (o is UserAccount)
                return o;
            return new UserAccount((UserAccount2)o);
        }

        /// <summary>
        /// Any object that is neither UserAccount2 nor UserAccount fails the cast with
        /// InvalidCastException.
        /// </summary>
        private static object Unwrap(object o) {
            if (o is UserAccount2)
                return o;
            return ((UserAccount)o).Unwrap();
        }

        private object WrapHelper(object o) {
            if (o == null)
                return null;
            return Wrap(o);
        }

        private object UnwrapHelper(object o) {
            if (o == null)
                return null;
            return Unwrap(o);
        }

        public int Count {
            get { return m_List.Count; }
        }

        public bool IsSynchronized {
            get { return m_List.IsSynchronized; }
        }

        public object SyncRoot {
            get { return m_List.SyncRoot; }
        }

        /// <summary>
        /// Each element is cloned and goes through Add, so a read-only target throws on the first
        /// element.
        /// </summary>
        public void AddRange(UserAccountList coll) {
            foreach (UserAccount obj in coll) {
                Add((UserAccount)obj.Clone());
            }
        }

        public void Clear() {
            if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");

            m_List.Clear();
        }

        public bool IsFixedSize {
            get { return m_List.IsFixedSize; }
        }

        /// <summary>
        /// Reports this wrapper's own flag, not the inner list's.
        /// </summary>
        public bool IsReadOnly {
            get { return readOnly; }
        }

        public void RemoveAt(int index) {
            if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");

            m_List.RemoveAt(index);
        }

        public UserAccount this[int index] {
            get { return (UserAccount)WrapHelper(m_List[index]); }
            set {
                if (readOnly)
                    throw new NotSupportedException("Operation prohibited: list is read-only.");

                m_List[index] = UnwrapHelper(value);
            }
        }
        #endregion

        #region IEnumerable methods
        IEnumerator IEnumerable.GetEnumerator() {
            return new ConvertingEnumerator(m_List.GetEnumerator(), new ObjectTransformEvent(Wrap));
        }
        #endregion

        #region ICloneable methods
        /// <summary>
        /// Copies cloned, unwrapped users into a new ObjectList, keeping null entries and the
        /// readOnly flag. The copy is built through the IList constructor, so its
        /// GetUnderlyingObject returns null.
        /// </summary>
        public object Clone() {
            ObjectList l = new ObjectList();
            for (int i = 0; i < Count; i++) {
                l.Add(this[i] == null ? null : UnwrapHelper(((UserAccount)(this[i])).Clone()));
            }

            return new UserAccountList((IList)l, readOnly);
        }
        #endregion
    }
}
