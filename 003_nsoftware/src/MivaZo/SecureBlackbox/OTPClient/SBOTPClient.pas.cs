/*
 * Exposes one-time-password generation as a component. It keeps a key secret, a password length
 * and an optional fixed time point in fields. Each generate call checks the secret and the length,
 * builds a short-lived HOTP or TOTP client from them, asks it for one password and releases it in
 * a finally block. Reset calls InitFields, so the secret, the length and the time point go back to
 * their defaults.
 */
namespace MivaZo.SecureBlackbox.OTPClient
{
	using SecureBlackbox.Base;

	[MapID("OTPClient", 4611, "")]
	public class __OTPClient : SecureBlackbox.Base.TSBComponentBase
	{
		/// <summary>
		/// Set only when the owner is a __OTPClientMessage; for any other owner it stays null.
		/// </summary>
		protected __OTPClientMessage FMessage;
		protected byte[] FKeySecret;
		protected int FPwdLength;
		protected System.DateTime FTOTPTimePoint;

		/// <summary>
		/// Defaults are an empty secret, a length of 8 and an empty time point. The empty time
		/// point makes GenerateTOTPPassword call the GetPassword overload that takes no time
		/// argument.
		/// </summary>
		private void InitFields()
		{
			FKeySecret = SBUtils.__Global.EmptyArray();
			FPwdLength = 8;
			FTOTPTimePoint = SBDateUtils.__Global.EmptyDateTime();
		}

		public byte[] GetKeySecret()
		{
			return FKeySecret;
		}

		public void SetKeySecret(byte[] Value)
		{
			FKeySecret = SBBufferUtils.__Global.CloneArray(Value);
		}

		public int GetPwdLength()
		{
			return FPwdLength;
		}

		public void SetPwdLength(int Value)
		{
			// No range check here; zero or a negative length is rejected only when a password is
			// generated.
			FPwdLength = Value;
		}

		public string GetOTPTimePoint()
		{
			return Sbutils.DateToConfig(FTOTPTimePoint);
		}

		public void SetOTPTimePoint(string Value)
		{
			// The setting is held as a DateTime, and GetOTPTimePoint turns it back into a string
			// with DateToConfig.
			FTOTPTimePoint = Sbutils.DateFromConfig(Value);
		}

		protected override string IntGetConfig(string AName)
		{
			return base.IntGetConfig(AName);
		}

		protected override void IntSetConfig(string AName, string AValue)
		{
			base.IntSetConfig(AName, AValue);
		}

		protected override void Reset()
		{
			__OTPClient _ = this;
			base.Reset();
			_.InitFields();
		}

		public __OTPClient(object AOwner, object AParent) : base(AOwner, AParent)
		{
			__OTPClient _ = this;

			if (AOwner is __OTPClientMessage)
				FMessage = (__OTPClientMessage)AOwner;
			_.InitFields();
			ComponentManager.GetInstance().RegisterComponent();
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		[MethodIsAction("GenerateHOTPPassword")]
		public string GenerateHOTPPassword(int ACounter)
		{
			// ACounter is handed to the HOTP client unchanged, so the caller must track the moving
			// counter.
			string Result = null;

			if (FKeySecret == null || FKeySecret.Length == 0)
				Sbutils.ExceptionByCode(1048578, "Key secret is empty");

			if (FPwdLength <= 0)
				Sbutils.ExceptionByCode(1048578, "The password length is not set or is negative");

			SBOTPClient.TElHOTPClient Client = new SBOTPClient.TElHOTPClient(FKeySecret, FPwdLength);
			try
			{
				Result = Client.GetPassword(ACounter);
			}
			catch (System.Exception E)
			{
				// Errors from GetPassword go through HandleErrorAndRaise; the finally block below
				// still releases the client.
				CommonUtils.HandleErrorAndRaise(E);
			}
			finally
			{
				// ReleaseObject takes a ref object, so the client is copied into Obj and the
				// result is written back.
				object Obj = Client;
				Sbutils.ReleaseObject(ref Obj);
				Client = (SBOTPClient.TElHOTPClient)Obj;
			}

			return Result;
		}

		[MethodIsAction("GenerateTOTPPassword")]
		public string GenerateTOTPPassword(int ATimeInterval, string AHashAlgorithm)
		{
			string Result = null;

			if (FKeySecret == null || FKeySecret.Length == 0)
				Sbutils.ExceptionByCode(1048578, "Key secret is empty");

			if (FPwdLength <= 0)
				Sbutils.ExceptionByCode(1048578, "The password length is not set or is negative");

			SBOTPClient.TElTOTPClient Client = new SBOTPClient.TElTOTPClient(FKeySecret, FPwdLength);
			try
			{
				// The hash name is converted and the interval is set before any password is
				// requested, so both affect the result.
				Client.HashAlgorithm = HashUtils.StrToHashAlgorithm(AHashAlgorithm);
				Client.TimeInterval = ATimeInterval;
				try
				{
					// With no time point set, the client's no-argument overload is used. A set
					// point fixes the password to that moment, which makes results repeatable for
					// a known time.
					if (SBDateUtils.__Global.IsEmptyDateTime(FTOTPTimePoint))
						Result = Client.GetPassword();
					else
						Result = Client.GetPassword(FTOTPTimePoint);
				}
				catch (System.Exception E)
				{
					CommonUtils.HandleErrorAndRaise(E);
				}
			}
			finally
			{
				object Obj = Client;
				Sbutils.ReleaseObject(ref Obj);
				Client = (SBOTPClient.TElTOTPClient)Obj;
			}

			return Result;
		}

		public override TypesUtils.ClassUtils GetClassInfo()
		{
			return __CDClassUtils_Impl.__CDClassInstanceInstance__;
		}

		/// <summary>
		/// Class-info helper: the static constructor creates the single instance returned by
		/// GetClassInfo, and InitInstance builds a new component from an owner and a parent.
		/// </summary>
		public class __CDClassUtils_Impl : __ClassUtils
		{
			internal static readonly __CDClassUtils_Impl __CDClassInstanceInstance__;

			public override System.Type ClassType()
			{
				return typeof(__OTPClient);
			}

			static __CDClassUtils_Impl()
			{
				__CDClassInstanceInstance__ = new __CDClassUtils_Impl();
			}

			public override object InitInstance(object AOwner, object AParent)
			{
				return new __OTPClient(AOwner, AParent);
			}

			public override void RegisterClass()
			{
				base.RegisterClass();
			}

			public override void UnregisterClass()
			{
				base.UnregisterClass();
			}
		}
	}
}
