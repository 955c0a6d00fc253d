/*
 * Wraps an untyped enumerator so callers step through CAdESSignature values, each non-null raw
 * item converted by the delegate passed to the internal constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace nsoftware.SecureBlackbox
{
    public class CAdESSignatureEnumerator : IEnumerator<CAdESSignature>, IDisposable
    {
        /// <summary>
        /// A null raw item yields null and never reaches the delegate.
        /// </summary>
        protected object WrapHelper(object o) { return o == null ? null : Wrap(o); }
        
        private Core.ObjectTransformEvent Wrap;
        private IEnumerator m_Enumerator = null;
        internal CAdESSignatureEnumerator(IEnumerator enumerator, Core.ObjectTransformEvent wrap) { m_Enumerator = enumerator; Wrap = wrap; }

        public CAdESSignature Current { get { return (CAdESSignature)WrapHelper(m_Enumerator.Current); } }
        object IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }
        public bool MoveNext() { return m_Enumerator.MoveNext(); }
        public void Reset() { m_Enumerator.Reset(); }
        /// <summary>
        /// Clears the inner reference without disposing the inner enumerator, so calls afterwards
        /// throw.
        /// </summary>
        public void Dispose() { m_Enumerator = null; }
    }
}
