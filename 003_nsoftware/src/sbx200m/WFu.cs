/*
 * Generates one-time passwords from a stored key secret: counter-based through TElHOTPClient in o,
 * and time-based through TElTOTPClient in J. Both methods first reject an empty secret or a
 * password length of zero or less through lj.H. Each builds a new client per call, passes any
 * client exception to el.Al, and afterwards passes the client to lj.MY. The length defaults to 8,
 * and an empty BaseTime lets the time-based client use its own notion of the current time.
 */
using System;

namespace sbx200m
{
	[lO("OTPClient", 4611, "")]
	public class WFu : lA
	{
		protected WFi owner;
		protected byte[] keySecret;
		protected int passwordLength;
		protected System.DateTime baseTime;
		public byte[] g()
		{
			return keySecret;
		}

		public void H(byte[] value)
		{
			// Cloned so later changes to the caller's array do not alter the stored secret.
			keySecret = SBUtils.__Global.CloneArray(value);
		}

		public int m()
		{
			return passwordLength;
		}

		public void a(int value)
		{
			passwordLength = value;
		}

		public string x()
		{
			// BaseTime is stored as a DateTime and converted from and to strings through lj.MO and
			// lj.MG.
			return lj.MG(baseTime);
		}

		public void N(string value)
		{
			baseTime = lj.MO(value);
		}

		/// <summary>
		/// Exposes BaseTime as a named setting matched case-insensitively; every other name goes to
		/// the base class.
		/// </summary>
		protected override string Wh(string name)
		{
			if (SBStrUtils.__Global.StringEquals(name, "BaseTime", true))
				return this.MG().WZ(this.BaseTime);
			else
				return base.Wh(name);
		}

		protected override void R(string name, string value)
		{
			if (SBStrUtils.__Global.StringEquals(name, "BaseTime", true))
				this.BaseTime = this.MG().d(value);
			else
				base.R(name, value);
		}

		public WFu(object component, object context) : base(component, context)
		{
			if (component is WFi)
				owner = (WFi) component;
			keySecret = SBUtils.__Global.EmptyArray();
			passwordLength = 8;
			// An empty date means "not set": J then calls GetPassword() without a time argument.
			baseTime = SBUtils.__Global.EmptyDateTime();
			Zh.d().K();
		}

		public override void MS()
		{
			base.MS();
		}

		[lh("GenerateHOTPPassword")]
		public string o(int counter)
		{
			int secretLength = keySecret != null ? keySecret.Length : 0;
			if (secretLength == 0)
				lj.H(1048578, "Key secret is empty");
			if (passwordLength <= 0)
				lj.H(1048578, "The password length is not set or is negative");
			SBOTPClient.TElHOTPClient client = new SBOTPClient.TElHOTPClient(keySecret, passwordLength);
			string password = null;
			try
			{
				try
				{
					password = client.GetPassword(counter);
				}
				catch (System.Exception ex)
				{
					el.Al(ex);
				}
			}
			finally
			{
				object temp = client;
				lj.MY(ref temp);
				client = (SBOTPClient.TElHOTPClient) temp;
			}
			return password;
		}

		[lh("GenerateTOTPPassword")]
		public string J(int timeInterval, string hashAlgorithm)
		{
			int secretLength = keySecret != null ? keySecret.Length : 0;
			if (secretLength == 0)
				lj.H(1048578, "Key secret is empty");
			if (passwordLength <= 0)
				lj.H(1048578, "The password length is not set or is negative");
			SBOTPClient.TElTOTPClient client = new SBOTPClient.TElTOTPClient(keySecret, passwordLength);
			string password = null;
			try
			{
				// The hash algorithm name is converted by WFl.q, and the interval is passed to the
				// client unchanged.
				client.HashAlgorithm = WFl.q(hashAlgorithm);
				client.TimeInterval = timeInterval;
				try
				{
					if (SBUtils.__Global.IsEmptyDateTime(baseTime))
						password = client.GetPassword();
					else
						password = client.GetPassword(baseTime);
				}
				catch (System.Exception ex)
				{
					el.Al(ex);
				}
			}
			finally
			{
				object temp = client;
				lj.MY(ref temp);
				client = (SBOTPClient.TElTOTPClient) temp;
			}
			return password;
		}

		[ln]
		protected string BaseTime
		{
			get
			{
				return this.x();
			}
			set
			{
				this.N(value);
			}
		}

		public override lV.IW MG()
		{
			return WFu.eV.Instance;
		}

		/// <summary>
		/// Factory for WFu, with a single Instance built in the static constructor.
		/// </summary>
		public class eV : lA.Ib
		{
			internal static readonly WFu.eV Instance;

			public eV()
			{
			}

			public override System.Type MO()
			{
				return typeof (WFu);
			}

			static eV()
			{
				Instance = new WFu.eV();
			}

			public override object i(object component, object context)
			{
				return new WFu(component, context);
			}

			public override void MY()
			{
				base.MY();
			}

			public override void MB()
			{
				base.MB();
			}
		}
	}
}
