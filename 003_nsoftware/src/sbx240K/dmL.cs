/*
 * Captures an SMTP client's extension support as plain values. L resets everything and, only when
 * EHLO is supported, sets one bit of l per supported extension, keeps the SASL mechanism list in E
 * and the maximum message size in fhi. YB copies another dmL or resets on null; dmO holds these
 * entries.
 */
using SBConstants;
using SBSMTPClient;
using SBStrUtils;

namespace sbx240K
{
    public class dmL : Qm
    {
        protected internal bool e;
        protected internal long l;
        protected internal int fhi;
        protected internal string E;
        protected internal void W()
        {
            this.e = false;
            l = 0;
            fhi = 0;
            E = Qe.G();
        }
        protected internal void L(TElSMTPClient client)
        {
            dmL self = this;
            self.W();
            if (client == null)
            {
                return;
            }
            this.e = client.ExtensionEHLOSupported;
            // Bits: 1 AUTH LOGIN, 2 AUTH PLAIN, 4 BINARY, 8 CHUNKING, 16 DSN, 32 SASL, 64 SIZE,
            // 128 status codes, 256 8BITMIME. PLAIN and SIZE alone give 2 | 64 = 66; without EHLO,
            // the flags and the size all stay 0.
            if (this.e)
            {
                if (client.ExtensionAuthLoginSupported)
                {
                    l = l | 1;
                }
                if (client.ExtensionAuthPlainSupported)
                {
                    l = l | 2;
                }
                if (client.ExtensionBinarySupported)
                {
                    l = l | 4;
                }
                if (client.ExtensionChunkingSupported)
                {
                    l = l | 8;
                }
                if (client.ExtensionDSNSupported)
                {
                    l = l | 16;
                }
                if (client.ExtensionSASLLoginSupported)
                {
                    l = l | 32;
                    // Mechanisms joined with commas, set only when SASL login is supported.
                    E = SBStrUtils.__Global.StringJoin(',', client.ExtSASLMechanisms);
                }
                if (client.ExtensionSizeSupported)
                {
                    l = l | 64;
                }
                if (client.ExtensionStatusCodesSupported)
                {
                    l = l | 128;
                }
                if (client.Extension8BitMimeSupported)
                {
                    l = l | 256;
                }
                fhi = client.MaxMessageSize;
            }
        }
        public override void YB(Qm source)
        {
            dmL self = this;
            if (source == null)
            {
                self.W();
                return;
            }
            if (!(source is dmL))
            {
                Qe.Q();
            }
            base.YB(source);
            this.e = ((dmL)source).e;
            l = ((dmL)source).l;
            fhi = ((dmL)source).fhi;
            E = ((dmL)source).E;
        }
        public override Qm vS()
        {
            return new dmL();
        }
        public dmL()
        {
            dmL self = this;
            self.W();
        }
        public override void vo()
        {
            base.vo();
        }
        public bool F()
        {
            return this.e;
        }
        public long X()
        {
            return l;
        }
        public int M()
        {
            return fhi;
        }
        public string N()
        {
            return E;
        }
    }
}
