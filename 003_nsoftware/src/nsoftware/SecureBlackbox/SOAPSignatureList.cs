/*
 * Public list of SOAPSignature objects over a core list that stores SoapSignatureSettings. Items
 * are unwrapped to settings objects on the way in and wrapped in a new SOAPSignature on the way
 * out, so each read returns a fresh wrapper over the same stored object. A read-only flag, fixed
 * at construction, makes every mutating member throw NotSupportedException. Reads, lookups and
 * counts are forwarded unchanged.
 */
namespace nsoftware.SecureBlackbox {
    using System;
    using System.Runtime.CompilerServices;
    using System.Collections;

    using Core;

    public sealed class SOAPSignatureList : System.ICloneable, IList, ICollection, IEnumerable {
        /// <summary>
        /// m_List serves all operations; m_ListObj is kept only when the list is a
        /// SoapSignatureSettingsList, for GetUnderlyingObject.
        /// </summary>
        IList m_List;
        SoapSignatureSettingsList m_ListObj;
        bool readOnly;

        public SOAPSignatureList() {
            this.m_ListObj = new SoapSignatureSettingsList();
            m_List = m_ListObj;
            this.readOnly = false;
        }

        /// <summary>
        /// Leaves m_ListObj null, so GetUnderlyingObject returns null for lists made this way,
        /// including those returned by Clone.
        /// </summary>
        internal SOAPSignatureList(IList list, bool readOnly) {
          this.m_ListObj = null;
          this.m_List = list;
          this.readOnly = readOnly;
        }

        /// <summary>
        /// The int argument is unused; it only selects this overload, which also records the typed
        /// list.
        /// </summary>
        internal SOAPSignatureList(SoapSignatureSettingsList list, bool readOnly, int dummy) {
          this.m_ListObj = list;
          this.m_List = list;
          this.readOnly = readOnly;
        }

        internal object GetUnderlyingObject() {
          return this.m_ListObj;
        }

        public int Add(object value) {
          if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
          return m_List.Add(UnwrapHelper(value));
        }

        public bool Contains(object value) {
            // Lookups unwrap first, so a wrapper read from this list is found by the settings
            // object it wraps, even though each read creates a new wrapper.
            return m_List.Contains(UnwrapHelper(value));
        }

        public int IndexOf(object value) {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(int index, object value) {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        object IList.this[int index] {
            get {
                return WrapHelper(m_List[index]);
            }
            set {
                if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }
        public void Remove(object value) {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Remove(UnwrapHelper(value));
        }

        public void CopyTo(Array array, int index) {
            // Copies until either the list or the array runs out, wrapping each item; e.g. five
            // items into an array of length 4 from index 2 fill slots 2 and 3 with the first two
            // items.
            IEnumerator en = m_List.GetEnumerator();
            while (en.MoveNext() && index < array.Length) array.SetValue(WrapHelper(en.Current), index++);
        }
        
        static object Wrap(object o) {
            if (o is SOAPSignature) return o;
            return new SOAPSignature((SoapSignatureSettings) o);
        }        

        static object Unwrap(object o) {
            // Accepts either a settings object or a SOAPSignature; anything else fails the cast
            // with InvalidCastException.
            if (o is SoapSignatureSettings) return o;
            return ((SOAPSignature) o).Unwrap();
        }        

        object WrapHelper(object o) {
            if (o == null) return null;
            return Wrap(o);
        }

        object UnwrapHelper(object o) {
            if (o == null) return null;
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

        public void AddRange(SOAPSignatureList coll)
        {
          // Each item is cloned before Add, so this list gets its own copies, and Add still
          // applies the read-only check.
          foreach (SOAPSignature item in  ((IEnumerable) coll))
          {
            Add((SOAPSignature) item.Clone());
          }
        }

        public void Clear() {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Clear();
        }

        public bool IsFixedSize {
            get { return m_List.IsFixedSize; }
        }

        public bool IsReadOnly {
            get { return readOnly; }
        }

        public void RemoveAt(int index) {
            if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.RemoveAt(index);
        }

        public SOAPSignature this[int index] {
            get {
                return (SOAPSignature) WrapHelper(m_List[index]);
            }
            set {
                if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper((SOAPSignature) value);
            }
        }
      
        IEnumerator IEnumerable.GetEnumerator() {
          // Each stored item is passed through Wrap as the enumerator reads it.
          return new ConvertingEnumerator(m_List.GetEnumerator(), new ObjectTransformEvent(SOAPSignatureList.Wrap));
        }

        public object Clone() {
          ObjectList ls = new ObjectList();
          // Each item is cloned through SOAPSignature.Clone and unwrapped back to settings, and
          // null entries stay null; the new list keeps this list's read-only flag.
          for (int i = 0; i < this.Count; ++i) ls.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
          return new SOAPSignatureList(ls, this.readOnly);
        }
    }
}
