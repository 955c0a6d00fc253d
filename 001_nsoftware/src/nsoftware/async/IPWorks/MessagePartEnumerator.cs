/*
 * Turns an untyped enumerator over stored list items into a typed MessagePart enumerator. Every
 * read of Current runs the item through the supplied wrap delegate and keeps null as null.
 * MoveNext and Reset forward unchanged, and Dispose only drops the inner reference.
 */
using TlsHandshake;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.async.IPWorks {
    public class MessagePartEnumerator : IEnumerator<MessagePart> {
        private IEnumerator m_Enumerator;
        private WrapDelegate Wrap;

        internal MessagePartEnumerator(IEnumerator enumerator, WrapDelegate wrap) {
        m_Enumerator = enumerator;
        Wrap = wrap;
        }

        protected object WrapHelper(object o) {
        return (o != null) ? Wrap(o) : null;
        }

        #region IEnumerator members

        public MessagePart Current {get { return (MessagePart) WrapHelper(m_Enumerator.Current); }}
        object IEnumerator.Current {get { return WrapHelper(m_Enumerator.Current); }}
        public bool MoveNext() { return m_Enumerator.MoveNext(); }
        public void Reset() { m_Enumerator.Reset(); }
        public void Dispose() { m_Enumerator = null; }
        #endregion
    }
}
