/*
 * Adapts a non-generic enumerator into a typed ContentType sequence: moving and resetting go
 * straight to the inner enumerator, while each read of Current passes the inner item through the
 * supplied wrap delegate and casts it.
 */
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.RalnoLor{
    public class ContentTypeEnumerator: IEnumerator<ContentType>{
        Archiving.WrapFunc Wrap;
        IEnumerator m_Enumerator = null;
        
        internal ContentTypeEnumerator(IEnumerator enumerator, Archiving.WrapFunc wrap) {
        	m_Enumerator = enumerator;
        	Wrap = wrap;
        }

        protected object WrapHelper(object o) {
            // Null items bypass the delegate and come back as null.
            return o == null ? null : Wrap(o);
        }
        
        // IEnumerator<T>
        public ContentType Current {get { return (ContentType)WrapHelper(m_Enumerator.Current); } }

        // IEnumerator
        object IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }

        public bool MoveNext() { return m_Enumerator.MoveNext(); }

        public void Reset() {  m_Enumerator.Reset(); }
		
		// IEnumerator<T> Dispose
		public void Dispose() { m_Enumerator = null; }
    }
}
