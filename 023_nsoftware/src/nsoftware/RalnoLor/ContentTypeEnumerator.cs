/*
 * Adapts an untyped enumerator over native content-type objects into IEnumerator<ContentType>,
 * wrapping each item through the WrapFunc delegate that the list supplies. MoveNext and Reset pass
 * straight to the inner enumerator. Only Current converts, and it does so on every read, so
 * repeated reads give separate wrappers.
 */
namespace nsoftware.RalnoLor {
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class ContentTypeEnumerator : IEnumerator<ContentType> {

        private System.Collections.IEnumerator m_Enumerator = null;

        internal ContentTypeEnumerator(System.Collections.IEnumerator enumerator, Archiving.WrapFunc Wrap) {
          m_Enumerator = enumerator;
          this.Wrap = Wrap;
        }

        /// <summary>
        /// Null items are returned as null without calling the delegate.
        /// </summary>
        protected object WrapHelper(object o) {
          return (o == null) ? null : Wrap(o);
        }

        /// <summary>
        /// Supplied by the owning list; it decides how each raw item becomes a ContentType.
        /// </summary>
        private Archiving.WrapFunc Wrap;

        #region IEnumerator<ContentType> Members

        public ContentType Current {
          get {
            return (ContentType)WrapHelper(m_Enumerator.Current);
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
        /// Only drops the reference to the inner enumerator, which is not itself disposed; any
        /// later MoveNext, Reset or Current call has nothing to forward to.
        /// </summary>
        public void Dispose() {
          m_Enumerator = null;
        }

        #endregion
    }
}
