/*
 * Snapshot of a POP3 server's capabilities, filled by dCH from its TElPOP3Client after connecting
 * and after login. E() resets to defaults, with C at -1. Given a client, E(client) resets, marks l
 * true, sets one bit of fib per supported extension, and keeps the SASL list, expire value, login
 * delay and implementation text. YB copies another dmQ or resets on null.
 */
using SBConstants;
using SBPOP3Client;
using SBStrUtils;

namespace sbx240K
{
    public class dmQ : Qm
    {
        protected internal bool l;
        protected internal int C;
        protected internal long fib;
        protected internal int J;
        protected internal string fic;
        protected internal string v;
        protected internal void E()
        {
            l = false;
            // -1 until a client's expire value is read.
            this.C = -1;
            fib = 0;
            J = 0;
            fic = Qe.G();
            v = Qe.G();
        }
        protected internal void E(TElPOP3Client client)
        {
            dmQ self = this;
            self.E();
            if (client == null)
            {
                return;
            }
            // Bits: 1 APOP, 2 EXPIRE, 4 IMPLEMENTATION, 8 LOGIN-DELAY, 16 RESP-CODES, 32 SASL, 64
            // TOP, 128 UIDL, 256 USER. APOP, UIDL and USER give 1 + 128 + 256 = 385.
            l = true;
            if (client.ExtAPOPSupported)
            {
                fib = fib | 1;
            }
            if (client.ExtEXPIRESupported)
            {
                fib = fib | 2;
            }
            if (client.ExtIMPLEMENTATIONSupported)
            {
                fib = fib | 4;
            }
            if (client.ExtLOGIN_DELAYSupported)
            {
                fib = fib | 8;
            }
            if (client.ExtRESP_CODESSupported)
            {
                fib = fib | 16;
            }
            if (client.ExtSASLSupported)
            {
                fib = fib | 32;
                // Kept only when SASL is supported; otherwise it stays at its reset value.
                v = SBStrUtils.__Global.StringJoin(',', client.ExtSASLMechanisms);
            }
            if (client.ExtTOPSupported)
            {
                fib = fib | 64;
            }
            if (client.ExtUIDLSupported)
            {
                fib = fib | 128;
            }
            if (client.ExtUSERSupported)
            {
                fib = fib | 256;
            }
            // Copied whether or not the matching extension bit is set.
            this.C = client.ExtExpire;
            J = client.ExtLoginDelay;
            fic = client.ExtImplementation;
        }
        public override void YB(Qm source)
        {
            dmQ self = this;
            if (source == null)
            {
                self.E();
                return;
            }
            if (!(source is dmQ))
            {
                Qe.Q();
            }
            base.YB(source);
            l = ((dmQ)source).l;
            this.C = ((dmQ)source).C;
            fib = ((dmQ)source).fib;
            J = ((dmQ)source).J;
            fic = ((dmQ)source).fic;
            v = ((dmQ)source).v;
        }
        public override Qm vS()
        {
            return new dmQ();
        }
        public dmQ()
        {
            dmQ self = this;
            self.E();
        }
        public override void vo()
        {
            base.vo();
        }
        public bool W()
        {
            return l;
        }
        public long c()
        {
            return fib;
        }
        public int h()
        {
            return this.C;
        }
        public int G()
        {
            return J;
        }
        public string u()
        {
            return fic;
        }
        public string b()
        {
            return v;
        }
    }
}
