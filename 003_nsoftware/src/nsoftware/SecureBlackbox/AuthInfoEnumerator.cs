/*
 * Presents an untyped inner enumerator as a typed AuthInfo sequence, converting each non-null item
 * through a delegate given to the internal constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace nsoftware.SecureBlackbox
{
    public class AuthInfoEnumerator : IEnumerator<AuthInfo>, IDisposable
    {
        protected object WrapHelper(object o) { return o == null ? null : Wrap(o); }
        
        private Core.ObjectTransformEvent Wrap;
        private IEnumerator m_Enumerator = null;
        internal AuthInfoEnumerator(IEnumerator enumerator, Core.ObjectTransformEvent wrap) { m_Enumerator = enumerator; Wrap = wrap; }

        /// <summary>
        /// Converts on every read, so two reads of Current call the delegate twice.
        /// </summary>
        public AuthInfo Current { get { return (AuthInfo)WrapHelper(m_Enumerator.Current); } }
        object IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }
        public bool MoveNext() { return m_Enumerator.MoveNext(); }
        public void Reset() { m_Enumerator.Reset(); }
        /// <summary>
        /// Only drops the inner reference; later calls on this enumerator then throw.
        /// </summary>
        public void Dispose() { m_Enumerator = null; }
    }
}
