/*
 * Generates HOTP and TOTP one-time passwords from a stored secret key and password length by
 * wrapping short-lived library client objects. Callers set the key, the length (default 8) and an
 * optional base time first. Each generate call then checks those values, builds a fresh client,
 * asks it for a password and hands it to Di.L in a finally block. Library exceptions go to fQ.tH
 * and leave the result null. The BaseTime setting can also be read and written by name through the
 * td and s overrides, and the nested UT type creates instances.
 */
using System;
using SBUtils;
using SBOTPClient;

namespace sbx200N
{
	[fW("OTPClient", 4611,"")]
	public class vNU : fl
	{
		/// <summary>
		/// Set only when the constructing owner is a vNO; otherwise it stays null.
		/// </summary>
		protected vNO owner;

        [fZ("GenerateHOTPPassword")]
        public string L(int counter)
        {
            string result = null;
            // A null key and a zero-length key both count as empty; if Di.w returns instead of
            // throwing, the code carries on and builds the client anyway.
            if ((this.keySecret == null ? 0 : this.keySecret.Length) == 0)
            {
                Di.w(1048578, "Key secret is empty");
            }
            if (this.passwordLength <= 0)
            {
                Di.w(1048578, "The password length is not set or is negative");
            }
            TElHOTPClient tElHOTPClient = new TElHOTPClient(this.keySecret, this.passwordLength);
            try
            {
                result = tElHOTPClient.GetPassword(counter);
            }
            catch (Exception ex)
            {
                // After an exception result stays null, so null is returned if fQ.tH returns.
                fQ.tH(ex);
            }
            finally
            {
                // Runs even when GetPassword fails, so the client is always passed to Di.L.
                object val = (object)tElHOTPClient;
                Di.L(ref val);
                tElHOTPClient = (TElHOTPClient)val;
            }
            return result;
        }

        [fZ("GenerateTOTPPassword")]
        public string w(int timeInterval, string hashAlgorithm)
        {
            string result = null;
            if ((this.keySecret == null ? 0 : this.keySecret.Length) == 0)
            {
                Di.w(1048578, "Key secret is empty");
            }
            if (this.passwordLength <= 0)
            {
                Di.w(1048578, "The password length is not set or is negative");
            }
            TElTOTPClient tElTOTPClient = new TElTOTPClient(this.keySecret, this.passwordLength);
            try
            {
                // An unrecognised algorithm name is reported inside vNQ.b; if that returns,
                // HMAC-SHA1 is used.
                tElTOTPClient.HashAlgorithm = vNQ.b(hashAlgorithm);
                tElTOTPClient.TimeInterval = timeInterval;
                try
                {
                    // An empty base time selects the GetPassword overload without a time argument;
                    // otherwise the password is computed for the stored baseTime.
                    if (SBUtils.__Global.IsEmptyDateTime(this.baseTime))
                    {
                        result = tElTOTPClient.GetPassword();
                    }
                    else
                    {
                        result = tElTOTPClient.GetPassword(this.baseTime);
                    }
                }
                catch (Exception ex)
                {
                    fQ.tH(ex);
                }
            }
            finally
            {
                object val = (object)tElTOTPClient;
                Di.L(ref val);
                tElTOTPClient = (TElTOTPClient)val;
            }
            return result;
        }

        /// <summary>
        /// Returns the stored array itself, unlike M, which stores a clone of the array it is
        /// given.
        /// </summary>
        public byte[] w()
		{
			return this.keySecret;
		}

		public void M(byte[] value)
		{
			// Cloning keeps later changes to the caller's array from altering the stored key.
			this.keySecret = SBUtils.__Global.CloneArray(value);
		}

		public int V()
		{
			return this.passwordLength;
		}

		public void P(int value)
		{
			this.passwordLength = value;
		}

		protected byte[] keySecret;
		protected int passwordLength;

		/// <summary>
		/// String form of baseTime, converted through Di.g when read and Di.b when written.
		/// </summary>
		[Dv]
		protected string t
		{
			get
			{
				return this.b();
			}
			set
			{
				this.g(value);
			}
		}

		public string b()
		{
			return Di.g(this.baseTime);
		}

		public void g(string value)
		{
			this.baseTime = Di.b(value);
		}

		protected System.DateTime baseTime;
		/// <summary>
		/// Matches the name BaseTime case-insensitively and returns it through the string property
		/// t; every other name goes to the base class.
		/// </summary>
		protected override string td(string name)
		{
			if (SBStrUtils.__Global.StringEquals(name, "BaseTime", true))
			{
				return this.oB().oi(this.t);
			}
			else
			{
				return base.td(name);
			}
		}

		protected override void s(string name, string value)
		{
			if (SBStrUtils.__Global.StringEquals(name, "BaseTime", true))
			{
				this.t = this.oB().A(value);
			}
			else
			{
				base.s(name, value);
			}
		}

		/// <summary>
		/// Defaults are an empty key, length 8 and an empty base time, so TOTP generation uses the
		/// overload without a time argument until a base time is set.
		/// </summary>
		public vNU(object ownerObject, object data) : base(ownerObject, data)
		{
			if (ownerObject is vNO)
			{
				this.owner = (vNO)ownerObject;
			}
			this.keySecret = SBUtils.__Global.EmptyArray();
			this.passwordLength = 8;
			this.baseTime = SBUtils.__Global.EmptyDateTime();
			AZ.D().x();
		}

		public override void oh()
		{
			base.oh();
		}

		public override Dr.Az oB()
		{
			return vNU.UT.X;
		}

		/// <summary>
		/// Factory for vNU. The static constructor creates the one shared instance X, which oB
		/// returns, and C builds a new component for a given owner and data.
		/// </summary>
		public class UT : fl.Ay
		{
			internal static readonly vNU.UT X;

			public UT()
			{
			}

			public override Type oR()
			{
				return typeof(vNU);
			}

			static UT()
			{
				vNU.UT.X = new vNU.UT();
			}

			public override object C(object ownerObject, object data)
			{
				return new vNU(ownerObject, data);
			}

			public override void on()
			{
				base.on();
			}

			public override void ov()
			{
				base.ov();
			}
		}
	}
}
