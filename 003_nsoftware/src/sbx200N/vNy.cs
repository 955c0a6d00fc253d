/*
 * Checks HOTP and TOTP passwords, either for explicit key parameters or for a named user held in
 * an internal user list. P looks the user up and dispatches on that user's type: x handles HOTP
 * and s handles TOTP, each given the user's stored key, length and counter or interval. Both
 * checks build a fresh library server object, copy the shared delta into it and release it in a
 * finally block. TOTP also uses the stored base time, or the current UTC time when none is set.
 * Delta and BaseTime can be read and written by name through td and s, and oh releases the user
 * list and the user source.
 */
using System;
using SBUtils;
using SBOTPServer;

namespace sbx200N
{
	[fW("OTPServer", 4612,"")]
	public class vNy : fl
	{
		/// <summary>
		/// Set only when the constructing owner is a vNr.
		/// </summary>
		protected vNr owner;

		public override Dr.Az oB()
		{
			return vNy.UP.t;
		}

		/// <summary>
		/// Factory for vNy, built the same way as in vNU: the static constructor creates the single
		/// instance t, which oB returns, and C builds a new component.
		/// </summary>
		public class UP : fl.Ay
		{
			internal static readonly vNy.UP t;

			public UP()
			{
			}

			public override Type oR()
			{
				return typeof(vNy);
			}

			static UP()
			{
				vNy.UP.t = new vNy.UP();
			}

			public override object C(object ownerObject, object data)
			{
				return new vNy(ownerObject, data);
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

        [fZ("IsPasswordValid")]
        public bool P(string userName, string password)
        {
            bool result = false;
            bool found = false;
            // With an empty list last is -1 and the loop body never runs, so the user-not-found
            // path is taken.
            int last = this.users.get_Count() - 1;
            for (int i = 0; i <= last; i++)
            {
                if (SBStrUtils.__Global.StringEquals(this.users.A(i).L(), userName, true))
                {
                    // Type 1 is checked as HOTP and type 2 as TOTP. Any other type hits continue,
                    // which moves to the next user without setting found, so a later user with the
                    // same name can still match.
                    switch (this.users.A(i).Ls())
                    {
                        case 1:
                            result = this.x(this.users.A(i).O(), this.users.A(i).A(), this.users.A(i).x(), password);
                            break;
                        case 2:
                            result = this.s(this.users.A(i).O(), this.users.A(i).A(), this.users.A(i).x(), this.users.A(i).U(), password);
                            break;
                        default:
                            continue;
                    }
                    // Reached only after a check has run, so the first matching user of a known
                    // type decides the result.
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                // If Di.w returns, false is returned.
                Di.w(25165825, "User not found");
            }
            return result;
        }

        [fZ("IsTOTPPasswordValid")]
        public bool s(byte[] key, int passwordLength, int timeInterval, string hashAlgorithm, string password)
        {
            bool result = false;
            TElTOTPServer tElTOTPServer = new TElTOTPServer(null);
            try
            {
                // The current delta is copied into each new server object, so changing it affects
                // later checks only.
                tElTOTPServer.Delta = this.delta;
                try
                {
                    // An empty base time means validation against UTCNow; otherwise the fixed
                    // baseTime is used.
                    if (SBUtils.__Global.IsEmptyDateTime(this.baseTime))
                    {
                        result = tElTOTPServer.IsPasswordValid(key, passwordLength, timeInterval, vNQ.b(hashAlgorithm), password, SBUtils.__Global.UTCNow());
                    }
                    else
                    {
                        result = tElTOTPServer.IsPasswordValid(key, passwordLength, timeInterval, vNQ.b(hashAlgorithm), password, this.baseTime);
                    }
                }
                catch (Exception ex)
                {
                    // An exception leaves result false if fQ.tH returns.
                    fQ.tH(ex);
                }
            }
            finally
            {
                object val = (object)tElTOTPServer;
                Di.L(ref val);
                tElTOTPServer = (TElTOTPServer)val;
            }
            return result;
        }

        [fZ("IsHOTPPasswordValid")]
        public bool x(byte[] key, int passwordLength, int counter, string password)
        {
            bool result = false;
            TElHOTPServer tElHOTPServer = new TElHOTPServer(null);
            try
            {
                tElHOTPServer.Delta = this.delta;
                try
                {
                    // Unlike s, this check takes no time value; the counter and the delta are the
                    // only inputs besides the key, length and password.
                    result = tElHOTPServer.IsPasswordValid(key, passwordLength, counter, password);
                }
                catch (Exception ex)
                {
                    fQ.tH(ex);
                }
            }
            finally
            {
                object val = (object)tElHOTPServer;
                Di.L(ref val);
                tElHOTPServer = (TElHOTPServer)val;
            }
            return result;
        }

        protected vUi users;
		protected vUi assignedUsers;

		public vUi V()
		{
			return this.assignedUsers;
		}

		/// <summary>
		/// Assigning the current reference does nothing. A non-null value is passed to users.tW,
		/// and assignedUsers then points at the internal list, not at value, so V returns that
		/// internal list. Null clears the list, and V then returns null.
		/// </summary>
		public void M(vUi value)
		{
			if (value != this.assignedUsers)
			{
				if (value != null)
				{
					this.users.tW(value);
					this.assignedUsers = this.users;
				}
				else
				{
					this.users.Clear();
					this.assignedUsers = null;
				}
			}
		}

		protected vUE userSource;
		protected int delta;

		[Dv]
		protected int fw_
		{
			get
			{
				return this.w();
			}
			set
			{
				this.P(value);
			}
		}

		public int w()
		{
			return this.delta;
		}

		public void P(int value)
		{
			this.delta = value;
		}

		protected System.DateTime baseTime;

		[Dv]
		protected string a
		{
			get
			{
				return this.D();
			}
			set
			{
				this.g(value);
			}
		}

		public string D()
		{
			return Di.g(this.baseTime);
		}

		public void g(string value)
		{
			this.baseTime = Di.b(value);
		}

		protected override string td(string name)
		{
			// Names match case-insensitively; Delta is widened to long for oi, and BaseTime goes
			// through its string form a.
			if (SBStrUtils.__Global.StringEquals(name, "Delta", true))
			{
				return this.oB().oi((long)this.fw_);
			}
			else
			{
				if (SBStrUtils.__Global.StringEquals(name, "BaseTime", true))
				{
					return this.oB().oi(this.a);
				}
				else
				{
					return base.td(name);
				}
			}
		}

		protected override void s(string name, string value)
		{
			if (SBStrUtils.__Global.StringEquals(name, "Delta", true))
			{
				// tY receives the current delta along with the text.
				this.fw_ = this.oB().tY(value, this.fw_);
			}
			else
			{
				if (SBStrUtils.__Global.StringEquals(name, "BaseTime", true))
				{
					this.a = this.oB().A(value);
				}
				else
				{
					base.s(name, value);
				}
			}
		}

		public vNy(object ownerObject, object data) : base(ownerObject, data)
		{
			if (ownerObject is vNr)
			{
				this.owner = (vNr)ownerObject;
			}
			this.userSource = null;
			// users and assignedUsers start as the same list, so V returns it before any
			// assignment is made.
			this.users = new vUi();
			this.assignedUsers = this.users;
			this.baseTime = SBUtils.__Global.EmptyDateTime();
			AZ.D().x();
		}

		public override void oh()
		{
			// Both users and userSource are passed to Di.L by reference and the results stored
			// back before the base class is released.
			object obj = this.users;
			Di.L(ref obj);
			this.users = (vUi)obj;
			obj = this.userSource;
			Di.L(ref obj);
			this.userSource = (vUE)obj;
			base.oh();
		}
	}
}
