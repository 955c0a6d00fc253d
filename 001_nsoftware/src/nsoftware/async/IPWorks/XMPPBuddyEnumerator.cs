/*
 * Turns an untyped inner enumerator into a typed one, converting each raw item to an XMPPBuddy
 * through the supplied wrap delegate at the moment Current is read. Moving and resetting pass
 * straight through to the inner enumerator.
 */
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.@async.IPWorks {
	
    public class XMPPBuddyEnumerator: IEnumerator<XMPPBuddy>, IEnumerator
    {
        private IEnumerator m_Enumerator;
        private TlsHandshake.WrapDelegate Wrap;

        internal XMPPBuddyEnumerator(IEnumerator enumerator, TlsHandshake.WrapDelegate wrap)
        {
            m_Enumerator = enumerator;
            Wrap = wrap;
        }

        protected object WrapHelper(object o)
        {
            // A null item comes back as null, and the delegate is not called for it.
            if (o != null) return Wrap(o);
            return null;
        }

public XMPPBuddy Current
{
    get { return (XMPPBuddy)WrapHelper(m_Enumerator.Current); }
}

object IEnumerator.Current
{
    get { return WrapHelper(m_Enumerator.Current); }
}


        public bool MoveNext()
        {
            return m_Enumerator.MoveNext();
        }

        public void Reset()
        {
            m_Enumerator.Reset();
        }

        public void Dispose()
        {
            // Dropping the inner reference leaves the enumerator unusable after disposal.
            m_Enumerator = null;
        }

    }
   

    
}
