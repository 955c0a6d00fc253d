using System;
using System.Collections.Generic;
using SSU = Archiving.NativeXmlNamespace;

namespace Compression.Bzip2{
    /// <summary>
    /// Keeps one list of namespace declarations per element that declared any, and counts elements
    /// pushed since without declarations instead of storing a list for each.
    /// </summary>
    internal sealed class ScopeStack {
        private IList<SSU> m_prefixes;

        public IList<SSU> CurrentScope()
        {
            return m_prefixes;
        }

        public void Reset()
        {
            m_stack.Clear();
            m_prefixes = null;
            m_startNewElement = 0;
        }
        /**
         * Adds a local namespace to the current element context.
         * All namespaces that are defined on the current element are stored together.
         * @param ns the namespace
         */
        public void Add(SSU ns)
        {
            if (m_prefixes == null)
            {
                // Pending elements without declarations become null placeholders so Pop stays
                // aligned; the element now declaring gets the list added below, hence one fewer
                // placeholder.
                if (m_startNewElement > 0)
                {
                    for (int i = 0; i < m_startNewElement - 1; ++i)
                    {
                        m_stack.Add(null);
                    }
                    m_startNewElement = 0;
                }
                m_prefixes = new List<SSU>();
                m_stack.Add(m_prefixes);
            }
            m_prefixes.Add(ns);
        }

        /// <summary>
        /// Only marks a new element; no list is allocated until that element declares a namespace.
        /// </summary>
        public void Push()
        {
            m_prefixes = null;
            m_startNewElement++;
        }

        /**
         * Decreases the current element context.
         */
        public void Pop()
        {
            // Popping an element that never declared anything only lowers the pending count, and
            // the stack is left untouched unless that count reaches zero.
            bool ignore = false;
            if (m_startNewElement > 0)
            {
                m_startNewElement--;
                if (m_startNewElement != 0) return;
                ignore = true;
            }
            int stackSize = m_stack.Count;
            if (!ignore && stackSize > 0)
            {
                stackSize--;
                m_stack.RemoveAt(stackSize);
            }
            // The scope reverts to the enclosing element's list, which may be a null placeholder.
            m_prefixes = (stackSize > 0) ? m_stack[stackSize - 1] : null;
        }

        /**
         * Gets the namespace for a prefix; only searches the namespace stack 
         * for this object.
         *
         * @param prefix Prefix whose namespace should be queried.
         * @return Namespace bound to the specified prefix.
         */
        public SSU Find(String p)
        {
            // A null prefix is treated as the empty prefix, which is the default namespace.
            if(p == null) p = "";
            IList<SSU> stack;
            // Searched from innermost to outermost so the nearest declaration of a prefix wins;
            // placeholders are skipped.
            for (int i = m_stack.Count -1; i >= 0; --i)
            {
                stack = m_stack[i];
                if (stack != null)
                {
                    for (int k = 0; k < stack.Count; k++)
                    {
                        SSU ns = (SSU)stack[k];
                        if (p.Equals(ns.GetPrefix()))
                            return ns;
                    }
                }
            }
            return null;
        }

        private IList<IList<SSU>> m_stack     = new List<IList<SSU>>();
        private int     m_startNewElement = 0;
    } // ScopeStack

}
