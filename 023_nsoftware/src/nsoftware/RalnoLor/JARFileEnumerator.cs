/*
 * Adapts an untyped enumerator into one that yields JARFile items, passing each item through the
 * wrap delegate given at construction while moving and resetting go straight to the inner
 * enumerator.
 */
namespace nsoftware.RalnoLor {
    using System.Collections;
    using System.Collections.Generic;
    public class JARFileEnumerator : IEnumerator<JARFile> {
        private Archiving.WrapFunc Wrap;
        private IEnumerator m_Enumerator = null;
        internal JARFileEnumerator(IEnumerator enumerator, Archiving.WrapFunc wrap) {
            m_Enumerator = enumerator;
            Wrap = wrap;
        }
        protected object WrapHelper(object o) {
            // Null items stay null without calling Wrap.
            return o == null ? null : Wrap(o);
        }
        public JARFile Current {
            get { 
#pragma warning disable 0618
                return (JARFile)WrapHelper(m_Enumerator.Current);
#pragma warning restore 0618
            }
        }
        /// <summary>
        /// Returns the same wrapped object without the JARFile cast.
        /// </summary>
        object IEnumerator.Current {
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
        public void Dispose() {
            // Only drops the inner reference, so any later Current, MoveNext or Reset throws
            // NullReferenceException.
            m_Enumerator = null;
        }
    }
    
}
