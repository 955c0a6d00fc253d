/*
 * Converts an untyped enumerator over native relationship objects into IEnumerator<Relationship>,
 * using the list's WrapFunc delegate on each item. MoveNext and Reset are passed through
 * unchanged, and Current builds a new wrapper every time it is read.
 */
namespace nsoftware.RalnoLor {
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class RelationshipEnumerator : IEnumerator<Relationship> {

        private System.Collections.IEnumerator m_Enumerator = null;

        internal RelationshipEnumerator(System.Collections.IEnumerator enumerator, Archiving.WrapFunc Wrap) {
          m_Enumerator = enumerator;
          this.Wrap = Wrap;
        }

        /// <summary>
        /// Returns null for a null item without calling Wrap.
        /// </summary>
        protected object WrapHelper(object o) {
          return (o == null) ? null : Wrap(o);
        }

        /// <summary>
        /// Given by RelationshipList and used for each item conversion.
        /// </summary>
        private Archiving.WrapFunc Wrap;

        #region IEnumerator<Relationship> Members

        public Relationship Current {
          get {
            return (Relationship)WrapHelper(m_Enumerator.Current);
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
        /// Drops the inner enumerator without disposing it; nothing can be forwarded after this.
        /// </summary>
        public void Dispose() {
          m_Enumerator = null;
        }

        #endregion
    }
}
