/*
 * Steps through TLSConnectionInfo values by handing movement to an untyped inner enumerator and
 * converting each non-null raw item with a supplied delegate.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace nsoftware.SecureBlackbox
{
    public class TLSConnectionInfoEnumerator : IEnumerator<TLSConnectionInfo>, IDisposable
    {
        /// <summary>
        /// Null raw items are returned as null without calling the delegate.
        /// </summary>
        protected object WrapHelper(object o) { return o == null ? null : Wrap(o); }
        
        private Core.ObjectTransformEvent Wrap;
        private IEnumerator m_Enumerator = null;
        internal TLSConnectionInfoEnumerator(IEnumerator enumerator, Core.ObjectTransformEvent wrap) { m_Enumerator = enumerator; Wrap = wrap; }

        public TLSConnectionInfo Current { get { return (TLSConnectionInfo)WrapHelper(m_Enumerator.Current); } }
        object IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }
        /// <summary>
        /// Position and end of sequence come entirely from the inner enumerator.
        /// </summary>
        public bool MoveNext() { return m_Enumerator.MoveNext(); }
        public void Reset() { m_Enumerator.Reset(); }
        public void Dispose() { m_Enumerator = null; }
    }
}
