/*
 * Generates one-time passwords from a stored key secret. The HOTP method works from a counter; the
 * TOTP method works from a time interval, a hash name and an optional fixed time. Both read the
 * key, password length and time from fields set by the accessor pairs, and both check the key and
 * the length first. Each builds a short-lived library client and disposes of it in a finally
 * block. ResetSettings restores the defaults at construction and on xN, and the nested VJ class
 * creates instances and reports the type.
 */
using System;
using aN;
namespace velsaNo
{
    [aU("OTPClient",4611,"")]
    public class JkH : za
    {
        /// <summary>
        /// Holds the first constructor argument only when it is a Jks; otherwise it stays null.
        /// </summary>
        protected Jks gcb;
        protected byte[] p;
        protected int gcc;
        protected DateTime L;
        /// <summary>
        /// Defaults are an empty key, a length of 8 and an empty time. With the empty time, TOTP
        /// takes the client's own current time instead of a fixed moment.
        /// </summary>
        void ResetSettings()
        {
            this.p=SBUtils.__Global.EmptyArray();
            this.gcc=8;
            this.L=SBDateUtils.__Global.EmptyDateTime();
        }
        public byte[] o()
        {
            return this.p;
        }
        public void a(byte[] d)
        {
            // A copy is stored, so later changes to the caller's array do not alter the key.
            this.p=SBBufferUtils.__Global.CloneArray(d);
        }
        public int I()
        {
            return this.gcc;
        }
        public void q(int d)
        {
            this.gcc=d;
        }
        public string j()
        {
            // The time is kept as a DateTime: R parses text with aT.e and j formats it back with
            // aT.U.
            return aT.U(this.L);
        }
        public void R(string d)
        {
            this.L=aT.e(d);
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
            JkH client=this;
            base.xN();
            // The base reset runs first, and then this class's own fields go back to their
            // defaults.
            client.ResetSettings();
        }
        public JkH(object d,object g) : base(d,g)
        {
            JkH client=this;
            if (d is Jks) this.gcb=((Jks)d);
            client.ResetSettings();
            Jfd.e().X();
        }
        public override void xC()
        {
            base.xC();
        }
        [ae("GenerateHOTPPassword")]
        public string U(int d)
        {
            // A null key and an empty key both count as length zero and raise the same error
            // before any client is built.
            if ((this.p==null?0:this.p.Length)==0) aT.Ed(1048578,"Key secret is empty");
            // A length of zero or below is rejected here, so the client is never built with it.
            if (this.gcc<=0) aT.Ed(1048578,"The password length is not set or is negative");
            SBOTPClient.TElHOTPClient client=new SBOTPClient.TElHOTPClient(this.p,this.gcc);
            string password=default;
            try
            {
                try
                {
                    // d is passed to the client as the counter. Library errors go to zq.kW, and if
                    // that returns, the method returns null.
                    password=client.GetPassword(d);
                }
                catch (Exception ex)
                {
                    zq.kW(ex);
                }
            }
            finally
            {
                // aT.j receives the reference by ref, and whatever it leaves is written back into
                // the local.
                object disposed=client;
                aT.j(ref disposed);
                client=(SBOTPClient.TElHOTPClient)disposed;
            }
            return password;
        }
        [ae("GenerateTOTPPassword")]
        public string q(int d, string g)
        {
            if ((this.p==null?0:this.p.Length)==0) aT.Ed(1048578,"Key secret is empty");
            if (this.gcc<=0) aT.Ed(1048578,"The password length is not set or is negative");
            SBOTPClient.TElTOTPClient client=new SBOTPClient.TElTOTPClient(this.p,this.gcc);
            string password=default;
            try
            {
                // Jkr.L raises an error for hash names it does not map. That error comes before
                // any password is computed, and the finally still disposes of the client.
                client.HashAlgorithm=Jkr.L(g);
                client.TimeInterval=d;
                try
                {
                    // With no time set, the client works from its own current time. Otherwise it
                    // uses the fixed time L, so the same code can be produced again for that
                    // moment.
                    if (SBDateUtils.__Global.IsEmptyDateTime(this.L))
                    password=client.GetPassword();
                    else
                    password=client.GetPassword(this.L);
                }
                catch (Exception ex)
                {
                    zq.kW(ex);
                }
            }
            finally
            {
                object disposed=client;
                aT.j(ref disposed);
                client=(SBOTPClient.TElTOTPClient)disposed;
            }
            return password;
        }
        public override aN.sd xT()
        {
            return JkH.VJ.K;
        }
        public class VJ : za.se
        {
            /// <summary>
            /// The single shared instance that xT returns.
            /// </summary>
            internal static readonly JkH.VJ K=new JkH.VJ();
            public VJ()
            {
            }
            public override Type xH()
            {
                return typeof(JkH);
            }
            public override object p(object d,object g)
            {
                return new JkH(d,g);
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
