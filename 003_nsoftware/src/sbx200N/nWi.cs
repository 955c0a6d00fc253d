/*
 * Generates one-time passwords from a stored secret. t produces a counter-based password through
 * TElHOTPClient, and h a time-based one through TElTOTPClient. Both use keySecret and
 * passwordLength after the same two precondition checks. The time-based call uses baseTime once it
 * has been set; baseTime is held as a DateTime but read and written as a string through m, y and
 * the BaseTime property, which HE and T use for string configuration.
 */
using System;

namespace sbx200N
{
    [sj("OTPClient", 4611, "")]
    public class nWi : sT
    {
        protected nWd ownerComponent;
        protected byte[] keySecret;
        /// <summary>
        /// Default 8; a value of 0 or less is rejected only when a password is generated, not when
        /// it is set.
        /// </summary>
        protected int passwordLength;
        /// <summary>
        /// Starts as the empty date; while it stays empty, h calls the client's GetPassword without
        /// a time.
        /// </summary>
        protected System.DateTime baseTime;
        public override fY.bp Ml()
        {
            return nWi.To.Instance;
        }

        public class To : sT.bD
        {
            internal static readonly nWi.To Instance = new To();

            public override Type Ms()
            {
                return typeof(nWi);
            }
            public To() : base()
            {
            }

            public override object b(object owner, object container)
            {
                return new nWi(owner, container);
            }

            public override void Mu()
            {
                base.Mu();
            }

            public override void MF()
            {
                base.MF();
            }
        }

        private static void Release<T>(ref T value) where T : class
        {
            object temp = value;
            fc.Q(ref temp);
            value = (T) temp;
        }

        public byte[] x()
        {
            return this.keySecret;
        }

        public void B(byte[] value)
        {
            // Stores a copy, so later changes to the caller's array do not affect the passwords.
            this.keySecret = SBUtils.__Global.CloneArray(value);
        }

        public int y()
        {
            return passwordLength;
        }

        public void a(int value)
        {
            passwordLength = value;
        }

        public string m()
        {
            return fc.L(baseTime);
        }

        public void y(string value)
        {
            baseTime = fc.y(value);
        }

        protected override string HE(string PropName)
        {
            nWi componentCopy = this;
            if (SBStrUtils.__Global.StringEquals(PropName, "BaseTime", true))
                return Ml().Mq(componentCopy.BaseTime);
            return base.HE(PropName);
        }

        protected override void T(string PropName, string s)
        {
            nWi componentCopy = this;
            // set fields
            if (SBStrUtils.__Global.StringEquals(PropName, "BaseTime", true))
                componentCopy.BaseTime = Ml().D(s);
            else
                // call inherited ( to pass this property to ancestors )
                base.T(PropName, s);
        }

        public nWi(object owner, object container) : base(owner, container)
        {
            if (owner is nWd)
                ownerComponent = (nWd) owner;
            keySecret = new byte[] { };
            passwordLength = 8;
            baseTime = SBUtils.__Global.EmptyDateTime();
            zE.p().f();
        }

        public override void MP()
        {
            base.MP();
        }

        [fE("GenerateHOTPPassword")]
        public string t(int Counter)
        {
            // Null and empty secrets both give a length of 0 and lead to fc.y before any client is
            // created.
            int keyLength;
            {
                byte[] key = keySecret;
                if (key != null)
                    keyLength = key.Length;
                else
                    keyLength = 0;
            }
            if (keyLength == 0)
                fc.y(1048578, "Key secret is empty");
            if (passwordLength <= 0)
                fc.y(1048578, "The password length is not set or is negative");
            SBOTPClient.TElHOTPClient otp = new SBOTPClient.TElHOTPClient(keySecret, passwordLength);
            string result = default(string);
            try
            {
                try
                {
                    // When GetPassword throws, the exception goes to sr.oV and result is not
                    // assigned here.
                    result = otp.GetPassword(Counter);
                }
                catch (System.Exception ex)
                {
                    sr.oV(ex);
                }
            }
            finally
            {
                Release(ref otp);
            }

            return result;
        }

        [fE("GenerateTOTPPassword")]
        public string h(int TimeInterval, string HashAlgorithm)
        {
            int keyLength;
            {
                byte[] key = keySecret;
                if (key != null)
                    keyLength = key.Length;
                else
                    keyLength = 0;
            }
            if (keyLength == 0)
                fc.y(1048578, "Key secret is empty");
            if (passwordLength <= 0)
                fc.y(1048578, "The password length is not set or is negative");
            SBOTPClient.TElTOTPClient otp = new SBOTPClient.TElTOTPClient(keySecret, passwordLength);
            string result = default(string);
            try
            {
                // The algorithm name is converted by nWr.y, and both settings are applied before
                // any password is requested.
                otp.HashAlgorithm = nWr.y(HashAlgorithm);
                otp.TimeInterval = TimeInterval;
                try
                {
                    // A set baseTime is passed to GetPassword; otherwise the parameterless
                    // overload is used.
                    if (SBUtils.__Global.IsEmptyDateTime(baseTime))
                        result = otp.GetPassword();
                    else
                        result = otp.GetPassword(baseTime);
                }
                catch (System.Exception ex)
                {
                    sr.oV(ex);
                }
            }
            finally
            {
                Release(ref otp);
            }

            return result;
        }

        [fK]
        protected string BaseTime
        {
            get
            {
                nWi componentCopy = this;
                return componentCopy.m();
            }
            set
            {
                nWi componentCopy = this;
                componentCopy.y(value);
            }
        }
    }
}
