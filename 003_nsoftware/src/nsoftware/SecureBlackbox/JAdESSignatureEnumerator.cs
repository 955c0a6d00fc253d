/*
 * Turns an untyped enumerator into a typed JAdESSignature sequence: MoveNext and Reset pass
 * straight through, while Current converts the raw item with a supplied delegate.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace nsoftware.SecureBlackbox
{
    public class JAdESSignatureEnumerator : IEnumerator<JAdESSignature>, IDisposable
    {
        protected object WrapHelper(object o) { return o == null ? null : Wrap(o); }
        
        private Core.ObjectTransformEvent Wrap;
        private IEnumerator m_Enumerator = null;
        internal JAdESSignatureEnumerator(IEnumerator enumerator, Core.ObjectTransformEvent wrap) { m_Enumerator = enumerator; Wrap = wrap; }

        /// <summary>
        /// The cast throws InvalidCastException if the delegate returns another type; null stays
        /// null.
        /// </summary>
        public JAdESSignature Current { get { return (JAdESSignature)WrapHelper(m_Enumerator.Current); } }
        object IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }
        public bool MoveNext() { return m_Enumerator.MoveNext(); }
        public void Reset() { m_Enumerator.Reset(); }
        /// <summary>
        /// Only nulls the inner reference, so any call after Dispose throws.
        /// </summary>
        public void Dispose() { m_Enumerator = null; }
    }
}
