/*
 * Wraps an SBUsers.TElUniversalUser in a settings item and forwards most properties to it. The
 * optional Manager collection decides whether renames are allowed. It also receives OnUserChanged
 * callbacks when the password, base path, speed limits, key secret or SSH key change, provided
 * NotifyOnChange is set and a handler exists. The Key bytes live in this class, not in the wrapped
 * user, and are cloned on every set. AssignUser replaces the wrapped user with a new one built
 * from another user's data, and CopyFrom uses it.
 */
namespace CadesSigning
{
	[ElementInfo("UserAccount", 284, "")]
	public class UserAccount : SettingsItem
	{
		/// <summary>
		/// Stays null unless CopyFrom takes one from a source; while null, renames are always
		/// allowed and no change is ever reported.
		/// </summary>
		protected internal UserCollection Manager;
		protected internal SBUsers.TElUniversalUser FUser;
		protected internal byte[] KeyData;

		public override void CopyFrom(SettingsItem source)
		{
			UserAccount self = this;


			if (!(source is UserAccount))
			{
				ErrorUtils.RaiseInvalidTypeError();
			}


			// The user data and key are copied, but Manager is the same collection reference
			// shared with the source.
			self.AssignUser(((UserAccount)source).NativeUser);
			self.SetKey(((UserAccount)source).Key);
			Manager = ((UserAccount)source).Manager;
		}

		public override SettingsItem CreateEmpty()
		{
			SettingsItem item = new UserAccount();


			return item;
		}

		/// <summary>
		/// Releases the current wrapped user through FreeAndNil, then builds a new one named after
		/// User and copies its data with Assign. A null User throws NullReferenceException at
		/// User.Name.
		/// </summary>
		public void AssignUser(SBUsers.TElUniversalUser User)
		{
			if (FUser != null)
			{
				object current = FUser;
				ErrorUtils.FreeAndNil(ref current);
				FUser = (SBUsers.TElUniversalUser)current;
			}


			FUser = new SBUsers.TElUniversalUser(User.Name);
			FUser.Assign(User);
		}

		public string GetUserName()
		{
			string result = FUser.Name;


			return result;
		}

		public void SetUserName(string value)
		{
			bool allowed = true;


			// A rename is refused only when a manager exists and its AllowRename is false; the
			// refusal goes to ErrorUtils.RaiseError with the fixed message, and FUser.Name stays
			// as it was.
			if ((Manager != null ? true : false) && !Manager.AllowRename)
			{
				allowed = false;
			}


			if ((allowed))
			{
				FUser.Name = value;
			}
			else
			{
				ErrorUtils.RaiseError(1048584, "Cannot change username");
			}
		}

		public string GetPassword()
		{
			string result = FUser.Password;


			return result;
		}

		public void SetPassword(string value)
		{
			FUser.Password = value;

			// Notification needs all three: a manager, NotifyOnChange set, and a non-null
			// OnUserChanged handler. The same call, with -1, the current user name and 3, is
			// repeated in the other notifying setters.
			if ((Manager != null ? true : false) && Manager.NotifyOnChange && (Manager.OnUserChanged != null))
			{
				Manager.OnUserChanged(this, -1, FUser.Name, 3);
			}
		}

		public string GetBasePath()
		{
			string result = FUser.BasePath;


			return result;
		}

		public void SetBasePath(string value)
		{
			FUser.BasePath = value;

			if ((Manager != null ? true : false) && Manager.NotifyOnChange && (Manager.OnUserChanged != null))
			{
				Manager.OnUserChanged(this, -1, FUser.Name, 3);
			}
		}

		public int GetOutgoingSpeedLimit()
		{
			int result = FUser.OutgoingSpeedLimit;


			return result;
		}

		public void SetOutgoingSpeedLimit(int value)
		{
			FUser.OutgoingSpeedLimit = value;

			if ((Manager != null ? true : false) && Manager.NotifyOnChange && (Manager.OnUserChanged != null))
			{
				Manager.OnUserChanged(this, -1, FUser.Name, 3);
			}
		}

		public int GetIncomingSpeedLimit()
		{
			int result = FUser.IncomingSpeedLimit;


			return result;
		}

		public void SetIncomingSpeedLimit(int value)
		{
			FUser.IncomingSpeedLimit = value;

			if ((Manager != null ? true : false) && Manager.NotifyOnChange && (Manager.OnUserChanged != null))
			{
				Manager.OnUserChanged(this, -1, FUser.Name, 3);
			}
		}

		public byte[] GetKey()
		{
			byte[] result = KeyData;


			return result;
		}

		public void SetKey(byte[] value)
		{
			KeyData = SBBufferUtils.__Global.CloneArray(value);
		}

		public void SetKey(byte[] data, int start, int count)
		{
			KeyData = SBBufferUtils.__Global.CloneArray(data, start, count);
		}

		public string GetComment()
		{
			string result = FUser.Comment;


			return result;
		}

		public void SetComment(string value)
		{
			// Unlike the password or base path setters, this one and the hash, OTP, password
			// length and certificate setters never notify the manager.
			FUser.Comment = value;
		}

		public string GetHashAlgorithm()
		{
			string result = AlgorithmMapper.HashAlgorithmToString(FUser.HashAlgorithm);


			return result;
		}

		public void SetHashAlgorithm(string value)
		{
			FUser.HashAlgorithm = AlgorithmMapper.StringToHashAlgorithm(value);
		}

		public int GetOTPValue()
		{
			int result = FUser.OTPValue;


			return result;
		}

		public void SetOTPValue(int value)
		{
			FUser.OTPValue = value;
		}

		public int GetPasswordLen()
		{
			int result = FUser.PasswordLen;


			return result;
		}

		public void SetPasswordLen(int value)
		{
			FUser.PasswordLen = value;
		}

		public byte[] GetCert()
		{
			byte[] result = FUser.Cert;


			return result;
		}

		/// <summary>
		/// This overload stores the caller's array itself, while the range overload below clones
		/// the selected bytes.
		/// </summary>
		public void SetCert(byte[] value)
		{
			FUser.Cert = value;
		}

		public void SetCert(byte[] data, int start, int count)
		{
			FUser.Cert = SBBufferUtils.__Global.CloneArray(data, start, count);
		}

		public byte[] GetKeySecret()
		{
			byte[] result = FUser.KeySecret;


			return result;
		}

		public void SetKeySecret(byte[] value)
		{
			FUser.KeySecret = value;

			if ((Manager != null ? true : false) && Manager.NotifyOnChange && (Manager.OnUserChanged != null))
			{
				Manager.OnUserChanged(this, -1, FUser.Name, 3);
			}
		}

		public void SetKeySecret(byte[] data, int start, int count)
		{
			FUser.KeySecret = SBBufferUtils.__Global.CloneArray(data, start, count);

			if ((Manager != null ? true : false) && Manager.NotifyOnChange && (Manager.OnUserChanged != null))
			{
				Manager.OnUserChanged(this, -1, FUser.Name, 3);
			}
		}

		public byte[] GetSSHKey()
		{
			byte[] result = FUser.SSHKey;


			return result;
		}

		public void SetSSHKey(byte[] value)
		{
			FUser.SSHKey = value;

			if ((Manager != null ? true : false) && Manager.NotifyOnChange && (Manager.OnUserChanged != null))
			{
				Manager.OnUserChanged(this, -1, FUser.Name, 3);
			}
		}

		public void SetSSHKey(byte[] data, int start, int count)
		{
			FUser.SSHKey = SBBufferUtils.__Global.CloneArray(data, start, count);

			if ((Manager != null ? true : false) && Manager.NotifyOnChange && (Manager.OnUserChanged != null))
			{
				Manager.OnUserChanged(this, -1, FUser.Name, 3);
			}
		}

		public int GetOTPAlgorithm()
		{
			int result = FUser.OTPAlgorithm;


			return result;
		}

		public void SetOTPAlgorithm(int value)
		{
			FUser.OTPAlgorithm = value;
		}

		/// <summary>
		/// The wrapped user starts with the name "anonymous"; KeyData stays null.
		/// </summary>
		public UserAccount()
		{
			FUser = new SBUsers.TElUniversalUser("anonymous");
			Manager = null;
		}

		/// <summary>
		/// Manager is null here, so filling in the initial values raises no change notification.
		/// </summary>
		[ActionAttribute("", true)]
		public UserAccount(string userName, string password, int outgoingSpeedLimit, int incomingSpeedLimit, string basePath, byte[] key)
		{
			FUser = new SBUsers.TElUniversalUser(userName);
			FUser.Password = password;
			FUser.OutgoingSpeedLimit = outgoingSpeedLimit;
			FUser.IncomingSpeedLimit = incomingSpeedLimit;
			FUser.BasePath = basePath;
			KeyData = SBBufferUtils.__Global.CloneArray(key);
			Manager = null;
		}

		/// <summary>
		/// The wrapped user is released through FreeAndNil and FUser is set to whatever that call
		/// leaves in the reference, before the base reset runs.
		/// </summary>
		public override void Reset()
		{
			object current = FUser;


			ErrorUtils.FreeAndNil(ref current);


			FUser = (SBUsers.TElUniversalUser)current;
			base.Reset();
		}

		public string UserName
		{
			get
			{
				UserAccount self = this;


				return self.GetUserName();
			}

			set
			{
				UserAccount self = this;


				self.SetUserName(value);
			}
		}

		public string Password
		{
			get
			{
				UserAccount self = this;


				return self.GetPassword();
			}

			set
			{
				UserAccount self = this;


				self.SetPassword(value);
			}
		}

		public string BasePath
		{
			get
			{
				UserAccount self = this;


				return self.GetBasePath();
			}

			set
			{
				UserAccount self = this;


				self.SetBasePath(value);
			}
		}

		public int OutgoingSpeedLimit
		{
			get
			{
				UserAccount self = this;


				return self.GetOutgoingSpeedLimit();
			}

			set
			{
				UserAccount self = this;


				self.SetOutgoingSpeedLimit(value);
			}
		}

		public int IncomingSpeedLimit
		{
			get
			{
				UserAccount self = this;


				return self.GetIncomingSpeedLimit();
			}

			set
			{
				UserAccount self = this;


				self.SetIncomingSpeedLimit(value);
			}
		}

		public byte[] Key
		{
			get
			{
				UserAccount self = this;


				return self.GetKey();
			}

			set
			{
				UserAccount self = this;


				self.SetKey(value);
			}
		}

		public int OTPAlgorithm
		{
			get
			{
				UserAccount self = this;


				return self.GetOTPAlgorithm();
			}

			set
			{
				UserAccount self = this;


				self.SetOTPAlgorithm(value);
			}
		}

		/// <summary>
		/// Gives out the wrapped user itself, so changes made through it bypass the rename check
		/// and the change notifications.
		/// </summary>
		[HiddenMember(false)]
		public SBUsers.TElUniversalUser NativeUser
		{
			get
			{
				return FUser;
			}
		}
	}
}
