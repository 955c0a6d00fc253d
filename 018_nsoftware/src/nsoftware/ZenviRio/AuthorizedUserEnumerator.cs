/*
 * Adapts a non-generic enumerator into a typed sequence of AuthorizedUser. MoveNext and Reset pass
 * straight through, and each read of Current runs the underlying element through the wrap delegate
 * given at construction.
 */
using System.Collections.Generic;
using App.Transactions;

namespace nsoftware.ZenviRio { 
    public class AuthorizedUserEnumerator : IEnumerator<AuthorizedUser>
    {
        private WrapDelegate Wrap;
        private System.Collections.IEnumerator m_Enumerator = null;

        internal AuthorizedUserEnumerator(System.Collections.IEnumerator enumerator, WrapDelegate wrap) {
            this.m_Enumerator = enumerator;
            this.Wrap = wrap;
        }

        protected object WrapHelper(object o)
        {
            // Null elements bypass the delegate and come back as null, so the delegate only ever
            // receives non-null objects.
            return o == null ? null : this.Wrap(o);
        }

        public AuthorizedUser Current
        {
            // Nothing is cached, so every read of Current calls the delegate again.
            get { return (AuthorizedUser)WrapHelper(this.m_Enumerator.Current); }
        }       
        object System.Collections.IEnumerator.Current
        {
            get { return WrapHelper(this.m_Enumerator.Current); }
        }
        public bool MoveNext()
        {
            return this.m_Enumerator.MoveNext();
        }
        public void Reset()
        {
            this.m_Enumerator.Reset();
        }
        public void Dispose()
        {
            // Only drops the reference; the inner enumerator itself is not disposed.
            this.m_Enumerator = null;
        }
    }
}
