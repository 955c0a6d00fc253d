/*
 * Gives typed QualifiedInfo access over an untyped enumerator, converting each non-null raw item
 * through the delegate passed in at construction.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace nsoftware.SecureBlackbox
{
    public class QualifiedInfoEnumerator : IEnumerator<QualifiedInfo>, IDisposable
    {
        protected object WrapHelper(object o) { return o == null ? null : Wrap(o); }
        
        private Core.ObjectTransformEvent Wrap;
        private IEnumerator m_Enumerator = null;
        internal QualifiedInfoEnumerator(IEnumerator enumerator, Core.ObjectTransformEvent wrap) { m_Enumerator = enumerator; Wrap = wrap; }

        /// <summary>
        /// Conversion happens per read, not per step, so repeated reads of Current invoke the
        /// delegate again.
        /// </summary>
        public QualifiedInfo Current { get { return (QualifiedInfo)WrapHelper(m_Enumerator.Current); } }
        object IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }
        public bool MoveNext() { return m_Enumerator.MoveNext(); }
        public void Reset() { m_Enumerator.Reset(); }
        /// <summary>
        /// Afterwards the inner reference is null and every member throws.
        /// </summary>
        public void Dispose() { m_Enumerator = null; }
    }
}
