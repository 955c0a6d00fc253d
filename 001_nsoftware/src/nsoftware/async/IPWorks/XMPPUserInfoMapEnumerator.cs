/*
 * Typed enumerator over a dictionary enumerator, converting each raw value to an XMPPUserInfo
 * through the supplied delegate when Current is read. The generic Current yields a key/value pair,
 * but the non-generic Current yields only the wrapped value and drops the key.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.@async.IPWorks {

    public class XMPPUserInfoMapEnumerator: IEnumerator<KeyValuePair<Object, XMPPUserInfo>>, IEnumerator
    {
        private IEnumerator m_Enumerator;
        private TlsHandshake.WrapDelegate Wrap;

        internal XMPPUserInfoMapEnumerator(IEnumerator enumerator, TlsHandshake.WrapDelegate wrap)
        {
            m_Enumerator = enumerator;
            Wrap = wrap;
        }

        protected object WrapHelper(object o)
        {
            if (o != null) return Wrap(o);
            return null;
        }

public KeyValuePair<Object, XMPPUserInfo> Current
{
    get
    {
        // The cast needs the inner enumerator to yield DictionaryEntry items, as IDictionary
        // enumerators do.
        DictionaryEntry de = (DictionaryEntry)m_Enumerator.Current;
        return new KeyValuePair<Object, XMPPUserInfo>(de.Key, (XMPPUserInfo)WrapHelper(de.Value));
    }
}

object IEnumerator.Current
{
    get { DictionaryEntry de = (DictionaryEntry)m_Enumerator.Current; return WrapHelper(de.Value); }
}


        public bool MoveNext()
        {
            return m_Enumerator.MoveNext();
        }

        public void Reset()
        {
            m_Enumerator.Reset();
        }

        public void Dispose()
        {
            // Dropping the inner reference leaves the enumerator unusable after disposal.
            m_Enumerator = null;
        }

    }
}
