/*
 * Exposes a non-generic dictionary of raw TlsHandshake.NameValuePair2 values as a dictionary keyed
 * by object with XMPPUserInfo values. Values are unwrapped on the way in and wrapped in fresh
 * XMPPUserInfo objects on the way out, while keys pass through untouched. The map shares the
 * dictionary passed to its internal constructor. Values returns a read-only snapshot, and Clone
 * builds an independent Hashtable of cloned values.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.@async.IPWorks
{
    public sealed class XMPPUserInfoMap : System.ICloneable, 
        IDictionary<Object, XMPPUserInfo>, System.Collections.IEnumerable
    {
        /// <summary>
        /// Shared backing dictionary. Read-only status comes from it alone.
        /// </summary>
        private IDictionary map;
        
        public void Add(Object key, XMPPUserInfo value)
        {
            // Duplicate keys follow the backing dictionary's Add rules. A Hashtable, for example,
            // throws ArgumentException.
            map.Add(key, UnwrapHelper(value));
        }

        public void Add(KeyValuePair <Object, XMPPUserInfo> item)
        {
            Add(item.Key, item.Value);
        }
        
        public bool ContainsKey(Object key)
        {
            return map.Contains(key);
        }
        
        public bool Contains(KeyValuePair <Object, XMPPUserInfo> item)
        {
            // Only the key is checked, and the value in item is ignored.
            return map.Contains(item.Key);
        }

public ICollection<Object> Keys
{
    get { return new TlsHandshake.KeyCollection(map.Keys, true); }
}

        public bool Remove(Object key)
        {
            bool r = ContainsKey(key);
            map.Remove(key);
            return r;
        }
        
        public bool TryGetValue(Object key, out XMPPUserInfo value)
        {
            bool r = ContainsKey(key);
            // The indexer is read whether or not the key exists. For a Hashtable a missing key
            // gives null, and null stays null.
            value = this[key];
            return r;
        }
        
        public void CopyTo(KeyValuePair <Object, XMPPUserInfo>[] array, int index)
        {
            IEnumerator e = GetEnumerator();
            while (e.MoveNext() && index < array.Length) {
                // Each entry arrives as a KeyValuePair whose value is already wrapped. Copying
                // stops when the array fills.
                array.SetValue(e.Current, index++);
            }
        }
        
        public bool Remove(KeyValuePair <Object, XMPPUserInfo> item)
        {
            // Removes only when the stored value equals the given one after both are unwrapped.
            // Two wrappers over the same raw pair therefore count as equal.
            bool r = ContainsKey(item.Key) && object.Equals(UnwrapHelper(map[item.Key]), UnwrapHelper(item.Value));
            if (r) map.Remove(item.Key);
            return r;
        }

        IEnumerator<KeyValuePair <Object, XMPPUserInfo>> IEnumerable<KeyValuePair <Object, XMPPUserInfo>>.GetEnumerator()
        {
			return new XMPPUserInfoMapEnumerator(map.GetEnumerator(), Wrap);
        }

public ICollection<XMPPUserInfo> Values
{
    // Builds a new copied list on each read. It is read-only, so adding to it throws.
    get { return new XMPPUserInfoList(map.Values, true); }
}
        
        public IEnumerator GetEnumerator()
        {
			// foreach over an XMPPUserInfoMap variable binds to this public method, not to the
			// explicit generic GetEnumerator.
			return new TlsHandshake.WrappingEnumerator2(map.GetEnumerator(), Wrap);
        }
        
	#region Internal Use
        internal XMPPUserInfoMap(IDictionary map)
        {
            this.map = map;
		}
		//end XMPPUserInfoMap constructor - internal use
	#endregion		

        #region Wrap/Unwrap Helpers

        private static object Wrap(object o)
        {
		    if (o is XMPPUserInfo)
                return o;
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

        #region Collection Members

        public void Clear()
        {
            map.Clear();
        }

public bool IsReadOnly
{
    get { return map.IsReadOnly; }
}

        public XMPPUserInfo this[Object key]
        {
get { return (XMPPUserInfo)WrapHelper(map[key]); }
// Setting null stores null.
set { map[key] = UnwrapHelper(value); }
        }

public int Count
{
    get { return map.Count; }
}

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // Keys are shared and values are cloned one by one, with null values kept null. The
            // result is Hashtable-backed whatever dictionary this map wraps.
            Hashtable clone = new Hashtable();
            foreach (Object key in this.Keys) {
                clone.Add(key, this[key] == null ? null : UnwrapHelper(((XMPPUserInfo)this[key]).Clone()));
            }
            return new XMPPUserInfoMap(clone);
        }

		#endregion
    }
	
}
