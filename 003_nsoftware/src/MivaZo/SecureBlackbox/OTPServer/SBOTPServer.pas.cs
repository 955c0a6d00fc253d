/*
 * Checks one-time passwords for a list of users. IsPasswordValid finds the user by name in
 * FUserList, picks HOTP or TOTP from the user's algorithm value and passes the user's secret,
 * length and interval to the matching validator. Each validator creates a temporary server object,
 * sets its Delta from FTOTPAccuracy, validates, and releases the object in a finally block.
 * FUserList is created once in the constructor and only cleared or refilled after that, while
 * FUsers points either at it or at null.
 */
namespace MivaZo.SecureBlackbox.OTPServer
{
	using SecureBlackbox.Base;

	[MapID("OTPServer", 4612, "")]
	public class __OTPServer : SecureBlackbox.Base.TSBComponentBase
	{
		protected __OTPServerMessage FMessage;
		/// <summary>
		/// Owned by this component and released in Destroy; the search in IsPasswordValid always
		/// reads this list.
		/// </summary>
		protected TDIUserList FUserList;
		/// <summary>
		/// Exposed reference: either FUserList or null, never a caller's list.
		/// </summary>
		protected TDIUserList FUsers;
		protected TDIUserBase FUserDB;
		protected int FTOTPAccuracy;
		protected System.DateTime FTOTPTimePoint;

		/// <summary>
		/// Releases any user database and empties the list. It needs FUserList to exist, which is
		/// why the constructor creates the list before calling it.
		/// </summary>
		private void InitFields()
		{
			if (FUserDB != null)
			{
				object Obj = FUserDB;
				Sbutils.ReleaseObject(ref Obj);
				FUserDB = (TDIUserBase)Obj;
			}

			FUserList.Clear();
			FTOTPTimePoint = SBDateUtils.__Global.EmptyDateTime();
		}

		public TDIUserList GetUsers()
		{
			return FUsers;
		}

		public void SetUsers(TDIUserList Value)
		{
			// Passing the current reference does nothing. Any other list has its entries assigned
			// into the owned list. Null empties the list and sets FUsers to null.
			if (Value != FUsers)
			{
				if (CommonUtils.Assigned(Value))
				{
					FUserList.Assign(Value);
					FUsers = FUserList;
				}
				else
				{
					FUserList.Clear();
					FUsers = null;
				}
			}
		}

		public int GetTOTPAccuracy()
		{
			return FTOTPAccuracy;
		}

		public void SetTOTPAccuracy(int Value)
		{
			// Becomes the Delta of both the HOTP and the TOTP validators; it is not checked here.
			FTOTPAccuracy = Value;
		}

		public string GetOTPTimePoint()
		{
			return Sbutils.DateToConfig(FTOTPTimePoint);
		}

		public void SetOTPTimePoint(string Value)
		{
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
			__OTPServer _ = this;
			base.Reset();
			_.InitFields();
		}

		public __OTPServer(object AOwner, object AParent) : base(AOwner, AParent)
		{
			__OTPServer _ = this;

			if (AOwner is __OTPServerMessage)
				FMessage = (__OTPServerMessage)AOwner;
			FUserDB = null;
			FUserList = new TDIUserList();
			FUsers = FUserList;
			_.InitFields();
			ComponentManager.GetInstance().RegisterComponent();
		}

		public override void Destroy()
		{
			// The user list and the user database are released before base.Destroy runs.
			object Obj = FUserList;
			Sbutils.ReleaseObject(ref Obj);
			FUserList = (TDIUserList)Obj;
			Obj = FUserDB;
			Sbutils.ReleaseObject(ref Obj);
			FUserDB = (TDIUserBase)Obj;

			base.Destroy();
		}

		[MethodIsAction("IsPasswordValid")]
		public bool IsPasswordValid(string AUser, string APassword)
		{
			__OTPServer _ = this;
			bool Result = false;
			bool UserFound = false;

			int Count = FUserList.Count;
			for (int i = 0; i < Count; i++)
			{
				if (!SBStrUtils.__Global.StringEquals(FUserList.GetUser(i).GetUserName(), AUser, true))
					continue;

				int Algorithm = FUserList.GetUser(i).GetAlgorithm();
				// Algorithm 1 goes to HOTP and 2 goes to TOTP. Any other value skips the entry, so
				// a name whose entries all carry other values ends in "User not found".
				if (Algorithm == 1)
					Result = _.IsHOTPPasswordValid(FUserList.GetUser(i).GetKeySecret(), FUserList.GetUser(i).GetPasswordLength(), FUserList.GetUser(i).GetInterval(), APassword);
				else if (Algorithm == 2)
					Result = _.IsTOTPPasswordValid(FUserList.GetUser(i).GetKeySecret(), FUserList.GetUser(i).GetPasswordLength(), FUserList.GetUser(i).GetInterval(), FUserList.GetUser(i).GetHashAlgorithm(), APassword);
				else
					continue;

				// Reached only after a validator ran. The break stops at the first matching entry,
				// so a false result there is returned and later entries with the same name are not
				// tried.
				UserFound = true;
				break;
			}

			if (UserFound == false)
			{
				// Raised only when no entry matched; a wrong password returns false instead of
				// throwing.
				Sbutils.ExceptionByCode(25165825, "User not found");
			}

			return Result;
		}

		[MethodIsAction("IsTOTPPasswordValid")]
		public bool IsTOTPPasswordValid(byte[] AKeySecret, int APasswordLength, int ATimeStep, string AHashAlgorithm, string APassword)
		{
			bool Result = false;

			SBOTPServer.TElTOTPServer srv = new SBOTPServer.TElTOTPServer(null);

			try
			{
				srv.Delta = FTOTPAccuracy;
				try
				{
					// An empty time point checks against the current UTC time, and a set one
					// checks against that fixed moment.
					if (SBDateUtils.__Global.IsEmptyDateTime(FTOTPTimePoint))
						Result = srv.IsPasswordValid(AKeySecret, APasswordLength, ATimeStep, HashUtils.StrToHashAlgorithm(AHashAlgorithm), APassword, SBDateUtils.__Global.DateTimeUtcNow());
					else
						Result = srv.IsPasswordValid(AKeySecret, APasswordLength, ATimeStep, HashUtils.StrToHashAlgorithm(AHashAlgorithm), APassword, FTOTPTimePoint);
				}
				catch (System.Exception E)
				{
					CommonUtils.HandleErrorAndRaise(E);
				}
			}
			finally
			{
				object Obj = srv;
				Sbutils.ReleaseObject(ref Obj);
				srv = (SBOTPServer.TElTOTPServer)Obj;
			}

			return Result;
		}

		[MethodIsAction("IsHOTPPasswordValid")]
		public bool IsHOTPPasswordValid(byte[] AKeySecret, int APasswordLength, int AInitCounter, string APassword)
		{
			bool Result = false;

			SBOTPServer.TElHOTPServer srv = new SBOTPServer.TElHOTPServer(null);

			try
			{
				srv.Delta = FTOTPAccuracy;
				try
				{
					// Errors from the validator are re-raised through HandleErrorAndRaise after
					// the server object is released.
					Result = srv.IsPasswordValid(AKeySecret, APasswordLength, AInitCounter, APassword);
				}
				catch (System.Exception E)
				{
					CommonUtils.HandleErrorAndRaise(E);
				}
			}
			finally
			{
				object Obj = srv;
				Sbutils.ReleaseObject(ref Obj);
				srv = (SBOTPServer.TElHOTPServer)Obj;
			}

			return Result;
		}

		/// <summary>
		/// SpecialName setter that forwards to SetTOTPAccuracy.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void set_TOTPAccuracy(int Value)
		{
			__OTPServer _ = this;
			_.SetTOTPAccuracy(Value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void set_OTPTimePoint(string Value)
		{
			__OTPServer _ = this;
			_.SetOTPTimePoint(Value);
		}

		public override TypesUtils.ClassUtils GetClassInfo()
		{
			return __CDClassUtils_Impl.__CDClassInstanceInstance__;
		}

		public class __CDClassUtils_Impl : __ClassUtils
		{
			internal static readonly __CDClassUtils_Impl __CDClassInstanceInstance__;

			public override System.Type ClassType()
			{
				return typeof(__OTPServer);
			}

			static __CDClassUtils_Impl()
			{
				__CDClassInstanceInstance__ = new __CDClassUtils_Impl();
			}

			public override object InitInstance(object AOwner, object AParent)
			{
				return new __OTPServer(AOwner, AParent);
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
