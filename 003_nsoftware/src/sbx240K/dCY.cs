/*
 * Holds one entry of the POP3 message list: U is the server's message number, Y the size in bytes
 * and C the unique ID. dCH.I fills these, and M is read back when a message is fetched or deleted.
 * O zeroes the fields, and YB copies them from another dCY, resets on null and calls Qe.Q for any
 * other type. vS gives a new empty entry.
 */
using SBConstants;

namespace sbx240K
{
    public class dCY : Qm
    {
        protected internal int U;
        protected internal long Y;
        protected internal string C;
        protected internal void O()
        {
            U = 0;
            this.Y = 0;
            this.C = Qe.G();
        }
        public override void YB(Qm source)
        {
            dCY self = this;
            if (source == null)
            {
                self.O();
                return;
            }
            if (!(source is dCY))
            {
                Qe.Q();
            }
            base.YB(source);
            U = ((dCY)source).U;
            this.Y = ((dCY)source).Y;
            this.C = ((dCY)source).C;
        }
        public override Qm vS()
        {
            return new dCY();
        }
        public dCY()
        {
            dCY self = this;
            self.O();
        }
        public override void vo()
        {
            base.vo();
        }
        public int c()
        {
            return U;
        }
        public long J()
        {
            return this.Y;
        }
        public string s()
        {
            return this.C;
        }
        /// <summary>
        /// Same as c; dCH uses it to get the number sent to the server.
        /// </summary>
        public int M()
        {
            dCY self = this;
            return self.c();
        }
        public void A(int value)
        {
            U = value;
        }
        public void J(long value)
        {
            this.Y = value;
        }
        public void L(string value)
        {
            this.C = value;
        }
    }
}
