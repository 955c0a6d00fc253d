/*
 * Trv snapshots the POP3 extensions that a TElPOP3Client reports, and Trr is a Je collection whose
 * xQ factory creates Trv items. q first resets everything through G. For a non-null client it then
 * sets k, packs each supported extension into the bit mask p, joins the SASL mechanisms with
 * commas and copies the expire, login-delay and implementation values. ig copies every field from
 * another Trv, and the getters expose the snapshot.
 */
using System.Collections.Generic;

namespace sbx240M
{
    public class Trv : Ja 
	{
        protected internal bool k;
        protected internal int fkh;
        protected internal long p;
        protected internal int c;
        protected internal string fki;
        protected internal string fkj;

        /// <summary>
        /// Resets the snapshot to empty: no client captured, expire -1, mask 0, delay 0 and empty
        /// strings. The constructor and q both start here, so bits from an earlier client never
        /// survive.
        /// </summary>
        protected internal void G()
        {
            k = false;
            fkh = -1;
            p = 0;
            this.c = 0;
            fki = "";
            fkj = "";
        }

        protected internal void q(SBPOP3Client.TElPOP3Client client)
        {
            G();
            if (client == null)
                return;
            k = true;
            // Bit values are APOP 1, EXPIRE 2, IMPLEMENTATION 4, LOGIN-DELAY 8, RESP-CODES 16,
            // SASL 32, TOP 64, UIDL 128 and USER 256; a server offering only TOP and UIDL gives p
            // = 64 + 128 = 192.
            if (client.ExtAPOPSupported)
                this.p |= 1;
            if (client.ExtEXPIRESupported)
                this.p |= 2;
            if (client.ExtIMPLEMENTATIONSupported)
                this.p |= 4;
            if (client.ExtLOGIN_DELAYSupported)
                this.p |= 8;
            if (client.ExtRESP_CODESSupported)
                this.p |= 16;
            if (client.ExtSASLSupported) {
                this.p |= 32;
                fkj = SBStrUtils.__Global.StringJoin(',', client.ExtSASLMechanisms);
            }
            if (client.ExtTOPSupported)
                this.p |= 64;
            if (client.ExtUIDLSupported)
                this.p |= 128;
            if (client.ExtUSERSupported)
                this.p |= 256;
            fkh = client.ExtExpire;
            this.c = client.ExtLoginDelay;
            fki = client.ExtImplementation;
        }
        public override void ig(Ja source)
        {
            // A null source resets this snapshot instead of copying from it.
            if (source == null) {
                G();
                return;
            }
            if (!(source is Trv))
				Jx.C();
            base.ig(source);
            k = (source as Trv).k;
            fkh = (source as Trv).fkh;
            p = (source as Trv).p;
            this.c = (source as Trv).c;
            fki = (source as Trv).fki;
            fkj = (source as Trv).fkj;
        }

        public override Ja xm() { return new Trv(); }

        public Trv()
        {
            G();
        }

        public override void xg() { base.xg(); }

        public bool l() { return k; }

        public long n() { return p; }

        public int y() { return fkh; }

        public int V() { return this.c; }

        public string u() { return fki; }

        public string S() { return fkj; }
    }
    
    public class Trr : Je, System.Collections.IList
	{
        public override Je xb() { return new Trr(); }

        public Trr()
        {
        }

        public override Ja xQ() { return new Trv(); }


        public override void xg() { base.xg(); }
    }
}
