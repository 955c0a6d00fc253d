/*
 * Typed collection of XMPPUserInfo over raw TlsHandshake.NameValuePair2 items. The constructor
 * copies the given collection into its own ArrayList, so later changes here and in the source
 * never reach each other. Adds unwrap values to raw pairs, reads wrap them in new XMPPUserInfo
 * objects, and mutators throw NotSupportedException when the collection is read-only.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.@async.IPWorks {
	 
	 
    
    
    public sealed class XMPPUserInfoList : ICollection<XMPPUserInfo>
    {
        private IList m_List;
        private bool readOnly;

        internal XMPPUserInfoList(ICollection list, bool readOnly)
        {
            // Because of this copy, a map's Values collection is a snapshot taken when Values is
            // read.
            this.m_List = new ArrayList(list);
            this.readOnly = readOnly;
        }

        public void Add(XMPPUserInfo value)
        {
            if (readOnly) {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Add(UnwrapHelper(value));
        }
        
        public bool Contains(XMPPUserInfo value)
        {
            return m_List.Contains(UnwrapHelper(value));
        }
        
        public bool Remove(XMPPUserInfo value)
        {
            if (readOnly) {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            // Membership is tested first because IList.Remove reports nothing.
            bool r = m_List.Contains(UnwrapHelper(value));
            m_List.Remove(UnwrapHelper(value));
            return r;
        }

        public void CopyTo(XMPPUserInfo[] array, int index)
        {
            IEnumerator e = GetEnumerator();
            // Stops at the end of either the list or the array, so a short array receives only a
            // prefix.
            while (e.MoveNext() && index < array.Length) {
                array.SetValue(WrapHelper(e.Current), index++);
            }
        }
        
        public IEnumerator<XMPPUserInfo> GetEnumerator()
        {
			return new XMPPUserInfoEnumerator(m_List.GetEnumerator(), Wrap);
        }

        #region Wrap/Unwrap Helpers

        private static object Wrap(object o)
        {
		    if (o is XMPPUserInfo)
                return o;
            // Builds a new wrapper per call around the stored raw pair. Edits made through it
            // change that pair.
            return new XMPPUserInfo((TlsHandshake.NameValuePair2)o);
        }

        private static object Unwrap(object o)
        {
		    if (o is TlsHandshake.NameValuePair2)
                return o;
            return ((XMPPUserInfo)o).Unwrap();
        }

        private object WrapHelper(object o)
        {
            if (o != null) {
                return Wrap(o);
            }
            return null;
        }

        private object UnwrapHelper(object o)
        {
            if (o != null) {
                return Unwrap(o);
            }
            return null;
        }

        #endregion

public int Count
{
    get { return m_List.Count; }
}

        public void Clear() {
            if (readOnly) {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Clear();
        }

public bool IsReadOnly
{
    get { return readOnly; }
}

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // Uses a different enumerator class than the typed GetEnumerator, but with the same
            // Wrap delegate.
            return new TlsHandshake.WrappingEnumerator(m_List.GetEnumerator(), Wrap);
        }

    }

}
