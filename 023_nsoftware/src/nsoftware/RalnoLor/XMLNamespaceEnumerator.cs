/*
 * Adapts an untyped enumerator over native XML-namespace objects into IEnumerator<XMLNamespace>,
 * converting items with the WrapFunc delegate given by the list. MoveNext and Reset go straight to
 * the inner enumerator, and every read of Current wraps the current item again.
 */
namespace nsoftware.RalnoLor {
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class XMLNamespaceEnumerator : IEnumerator<XMLNamespace> {

        private System.Collections.IEnumerator m_Enumerator = null;

        internal XMLNamespaceEnumerator(System.Collections.IEnumerator enumerator, Archiving.WrapFunc Wrap) {
          m_Enumerator = enumerator;
          this.Wrap = Wrap;
        }

        /// <summary>
        /// A null item is returned as null without calling Wrap.
        /// </summary>
        protected object WrapHelper(object o) {
          return (o == null) ? null : Wrap(o);
        }

        /// <summary>
        /// Set once by the constructor from XMLNamespaceList's Wrap method.
        /// </summary>
        private Archiving.WrapFunc Wrap;

        #region IEnumerator<XMLNamespace> Members

        public XMLNamespace Current {
          get {
            return (XMLNamespace)WrapHelper(m_Enumerator.Current);
          }
        }

        #endregion

        #region IEnumerator Members

        object System.Collections.IEnumerator.Current {
          get {
            return WrapHelper(m_Enumerator.Current);
          }
        }

        public bool MoveNext() {
          return m_Enumerator.MoveNext();
        }

        public void Reset() {
          m_Enumerator.Reset();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only clears the inner enumerator reference, without disposing it; the enumerator is
        /// unusable afterwards.
        /// </summary>
        public void Dispose() {
          m_Enumerator = null;
        }

        #endregion
    }
}
