/*
 * Presents a non-generic enumerator as a sequence of PackageProperty values, forwarding MoveNext
 * and Reset unchanged and converting the inner item through the wrap delegate on every Current
 * read, so nothing is cached between reads.
 */
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.RalnoLor{
    public class PackagePropertyEnumerator: IEnumerator<PackageProperty>{
        Archiving.WrapFunc Wrap;
        IEnumerator m_Enumerator = null;
        
        internal PackagePropertyEnumerator(IEnumerator enumerator, Archiving.WrapFunc wrap) {
        	m_Enumerator = enumerator;
        	Wrap = wrap;
        }

        protected object WrapHelper(object o) {
            // A null inner item is returned as null without invoking the delegate.
            return o == null ? null : Wrap(o);
        }
        
        // IEnumerator<T>
        public PackageProperty Current {get { return (PackageProperty)WrapHelper(m_Enumerator.Current); } }

        // IEnumerator
        object IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }

        public bool MoveNext() { return m_Enumerator.MoveNext(); }

        public void Reset() {  m_Enumerator.Reset(); }
		
		// IEnumerator<T> Dispose
		public void Dispose() { m_Enumerator = null; }
    }
}
