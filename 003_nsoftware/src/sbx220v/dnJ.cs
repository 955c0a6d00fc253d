/*
 * Holds an id, a name and a number alongside a ddd object that every constructor creates, and
 * exposes them through getters, most of which pass straight through to that ddd. The ddd is filled
 * from an SSL server connection's ConnectionInfo via m(connection). CM copies another dnJ into
 * this one, sp returns a fresh empty instance, and sG hands the ddd to ZS.sh before the base sG
 * runs.
 */
using SBSSLServer;

namespace sbx220v
{
    public class dnJ : ZH
    {
        protected internal string q = null;

        protected internal int J;

        protected internal long emt;

        protected internal ddd emu;

        /// <summary>
        /// Leaves q null and J and emt zero; only emu is created, so the delegating getters still
        /// have an object to call.
        /// </summary>
        public dnJ()
        {
            this.emu = new ddd();
        }

        public dnJ(long id, string name, int number)
        {
            this.emt = id;
            this.q = name;
            this.J = number;
            this.emu = new ddd();
        }

        /// <summary>
        /// Copies id, name and number by assignment, after the type check on source.
        /// </summary>
        public override void CM(ZH source)
        {
            if (!(source is dnJ))
            {
                ZS.O();
            }
            this.emt = (source as dnJ).emt;
            this.q = (source as dnJ).q;
            this.J = (source as dnJ).J;
            // Copies into this instance's own emu through ddd's CM rather than assigning the
            // source's reference.
            this.emu.CM((ZH)(source as dnJ).emu);
        }

        public override ZH sp()
        {
            return new dnJ();
        }

        /// <summary>
        /// Getters from m() onward read whatever emu holds after this call.
        /// </summary>
        public void m(TElSimpleSSLServerConnectionInfo connection)
        {
            this.emu.ia(connection.ConnectionInfo);
        }

        public string X()
        {
            return this.q;
        }

        public long F()
        {
            return this.emt;
        }

        public int R()
        {
            return this.J;
        }

        public int m()
        {
            return this.emu.Il();
        }

        public int O()
        {
            return this.emu.ID();
        }

        public string A()
        {
            return this.emu.Wq();
        }

        public bool K()
        {
            return this.emu.IJ();
        }

        public string Q()
        {
            return this.emu.Wo();
        }

        public string g()
        {
            return this.emu.WF();
        }

        public string P()
        {
            return this.emu.WR();
        }

        public int W()
        {
            return this.emu.We();
        }

        public string DY()
        {
            return this.emu.IH();
        }

        public bool DD()
        {
            return this.emu.WZ();
        }

        public string Dt()
        {
            return this.emu.IP();
        }

        public int Di()
        {
            return this.emu.Wk();
        }

        public bool DX()
        {
            return this.emu.WS();
        }

        public bool DF()
        {
            return this.emu.II();
        }

        public string DE()
        {
            return this.emu.Wv();
        }

        public int DR()
        {
            return this.emu.WU();
        }

        public int Dm()
        {
            return this.emu.Wa();
        }

        public long Dv()
        {
            return this.emu.Im();
        }

        public long DO()
        {
            return this.emu.Ig();
        }

        public string Db()
        {
            return this.emu.IN();
        }

        public string Dn()
        {
            return this.emu.WC();
        }

        /// <summary>
        /// The value goes straight to emu.ap.
        /// </summary>
        public void j(string value)
        {
            this.emu.ap(value);
        }

        public override void sG()
        {
            // A ref argument must match its parameter type exactly, so emu goes through an object
            // local and is cast back to ddd afterwards.
            object info = this.emu;
            ZS.sh(ref info);
            this.emu = (ddd)info;
            base.sG();
        }
    }
}
