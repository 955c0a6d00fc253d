/*
 * Checks one-time passwords on the server side. IsPasswordValid looks up a user by name in the
 * list u and checks the password by HOTP or TOTP, depending on that user's type, with the user's
 * stored values. Each check method builds a short-lived library server, sets its Delta from gcd
 * and disposes of it in a finally block. u is the owned user list, and v either points at u or is
 * null. ResetState disposes of L, clears u and empties the fixed time.
 */
using System;
using System.Runtime.CompilerServices;
using aN;
using SBOTPServer;
namespace velsaNo
{
    [aU("OTPServer",4612,"")]
    public class Jki : za
    {
        /// <summary>
        /// J is set only when the owner is a JkV.
        /// </summary>
        protected JkV J;
        protected Jdk u;
        /// <summary>
        /// v aliases u or is null; it never refers to a list passed in by a caller.
        /// </summary>
        protected Jdk v;
        protected JdP L;
        protected int gcd;
        protected DateTime gce;
        void ResetState()
        {
            if (this.L!=null)
            {
                object disposed=this.L;
                aT.j(ref disposed);
                this.L=(JdP)disposed;
            }
            u.Clear();
            this.gce=SBDateUtils.__Global.EmptyDateTime();
        }
        public Jdk o()
        {
            return this.v;
        }
        /// <summary>
        /// Setting the same object does nothing. When zq.ka accepts the new list, it is passed to
        /// u.Ep and v points at u; otherwise u is cleared and v becomes null.
        /// </summary>
        public void kC(Jdk d)
        {
            if (d!=this.v)
            if (zq.ka(d))
            {
                u.Ep((ac)d);
                this.v=this.u;
            }
            else
            {
                u.Clear();
                v=null;
            }
        }
        public int I()
        {
            return gcd;
        }
        public void ky(int d)
        {
            this.gcd=d;
        }
        public string j()
        {
            return aT.U(this.gce);
        }
        public void kg(string d)
        {
            this.gce=aT.e(d);
        }
        protected override string EQ(string d)
        {
            return base.EQ(d);
        }
        protected override void S(string d, string g)
        {
            base.S(d, g);
        }
        protected override void xN()
        {
            Jki server=this;
            base.xN();
            server.ResetState();
        }
        public Jki(object d,object g) : base(d,g)
        {
            Jki server=this;
            if (d is JkV) J=((JkV)d);
            L=null;
            // u must exist before ResetState runs, because ResetState calls u.Clear.
            u=new Jdk();
            v=this.u;
            server.ResetState();
            Jfd.e().X();
        }
        public override void xC()
        {
            object disposed=u;
            aT.j(ref disposed);
            u=(Jdk)disposed;
            disposed=L;
            aT.j(ref disposed);
            L=(JdP)disposed;
            base.xC();
        }
        [ae("IsPasswordValid")]
        public bool M(string d, string g)
        {
            Jki server=this;
            bool valid=false;
            bool found=false;
            // end is raised by one to serve as an exclusive bound. With 2 users, end goes from 1
            // to 2 and indexes 0 and 1 are checked.
            int end=this.u.get_Count()-1;
            int index=0;
            if (index<=end)
            {
                end++;
                do
                {
                    if (SBStrUtils.__Global.StringEquals(u.o(index).I(),d,true))
                    {
                        // Type 1 calls the four-argument HOTP check, and type 2 calls the
                        // five-argument TOTP check with the hash name. A name match with any other
                        // type leaves found false, and the search goes on.
                        switch (u.o(index).kj())
                        {
                            case 1:
                                valid=server.f(u.o(index).L(),u.o(index).Y(),u.o(index).v(),g);
                                found=true;
                                break;
                            case 2:
                                valid=server.f(u.o(index).L(),u.o(index).Y(),u.o(index).v(),u.o(index).U(),g);
                                found=true;
                                break;
                        }
                        if (found)
                        break;
                    }
                    index++;
                }
                while (!(index==end));
            }
            // Reached when no user both matched the name and had type 1 or 2.
            if (!found) aT.Ed(25165825,"User not found");
            return valid;
        }
        [ae("IsTOTPPasswordValid")]
        public bool f(byte[] d,int g, int h, string i, string k)
        {
            bool valid=false;
            TElTOTPServer server=new TElTOTPServer(null);
            try
            {
                // The same Delta from gcd is used by both the TOTP check and the HOTP check.
                server.Delta=this.gcd;
                try
                {
                    // With no fixed time set, the check uses the current UTC time; otherwise it
                    // uses gce.
                    if (SBDateUtils.__Global.IsEmptyDateTime(this.gce))
                    valid=server.IsPasswordValid(d,g,h,Jkr.L(i),k,SBDateUtils.__Global.DateTimeUtcNow());
                    else
                    valid=server.IsPasswordValid(d,g,h,Jkr.L(i),k,this.gce);
                }
                catch (Exception ex)
                {
                    // Errors go to zq.kW, and if that returns, the result is false.
                    zq.kW(ex);
                }
            }
            finally
            {
                object disposed=server;
                aT.j(ref disposed);
                server=(TElTOTPServer)disposed;
            }
            return valid;
        }
        [ae("IsHOTPPasswordValid")]
        public bool f(byte[] d,int g, int h, string i)
        {
            bool valid=false;
            TElHOTPServer server=new TElHOTPServer(null);
            try
            {
                server.Delta=this.gcd;
                try
                {
                    valid=server.IsPasswordValid(d,g,h,i);
                }
                catch (Exception ex)
                {
                    zq.kW(ex);
                }
            }
            finally
            {
                object disposed=server;
                aT.j(ref disposed);
                server=(TElHOTPServer)disposed;
            }
            return valid;
        }
        /// <summary>
        /// km and kN only forward to ky and kg.
        /// </summary>
        [SpecialName]
        public void km(int d)
        {
            Jki server=this;
            server.ky(d);
        }
        [SpecialName]
        public void kN(string d)
        {
            Jki server=this;
            server.kg(d);
        }
        public override aN.sd xT()
        {
            return Jki.Vf.r;
        }
        public class Vf : za.se
        {
            internal static readonly Jki.Vf r=new Jki.Vf();
            public Vf()
            {
            }
            public override Type xH()
            {
                return typeof(Jki);
            }
            public override object p(object d,object g)
            {
                return new Jki(d,g);
            }
            public override void xd()
            {
                base.xd();
            }
            public override void xS()
            {
                base.xS();
            }
        }
    }
}
