using System;
using System.Collections.Generic;
using SBBaseClasses;

// The SBUsers unit is absent from the first commit but for TElUniversalUsers and the TSBOnCreateNewUserEvent delegate.
// Written from their callers (TElUniversalUsers, Core.UserAccount2, Core.UserCollection): the user record, the universal user
// and the user list, with only the members called.
namespace SBUsers
{
	public class EElUserStorageError : ESecureBlackboxError
	{
		public EElUserStorageError(string AMessage) : base(AMessage) { }
	}

	public class TElCustomUser : TSBDisposableBase
	{
		protected internal string FName;

		public TElCustomUser(string Name)
		{
			FName = Name;
		}

		public virtual void Assign(TElCustomUser Source)
		{
			FName = Source.FName;
		}

		public virtual TElCustomUser Clone()
		{
			TElCustomUser Result = new TElCustomUser(FName);
			Result.Assign(this);
			return Result;
		}

		public string Name
		{
			get { return FName; }
			set { FName = value; }
		}
	}

	/// <summary>
	/// A user of the servers: password, paths and limits, certificate and SSH key, and the one-time-password settings
	/// (key secret, length, algorithm 1 = HOTP / 2 = TOTP, counter or time interval, hash algorithm: SHA-1 by default, in the
	/// id set UserAccount2 maps names with). Salted passwords
	/// (the salted storage form is not known here) raise "unsupported".
	/// </summary>
	public partial class TElUniversalUser : TElCustomUser
	{
		protected internal string FPassword = "";
		protected internal string FSalt = "";
		protected internal bool FUseSaltedPasswords;

		public TElUniversalUser(string Name) : base(Name)
		{
			BasePath = "";
			Email = "";
			Comment = "";
			HashAlgorithm = 28929;
		}

		public string Email, BasePath, Comment;
		public string PasswordHA1 = "";
		public int OutgoingSpeedLimit, IncomingSpeedLimit, HashAlgorithm, OTPValue, PasswordLen, OTPAlgorithm;
		public byte[] Cert, KeySecret, SSHKey;

		public bool UseSaltedPasswords
		{
			get { return FUseSaltedPasswords; }
			set { FUseSaltedPasswords = value; }
		}

		public string Salt
		{
			get { return FSalt; }
		}

		public string Password
		{
			get { return FPassword; }
			set
			{
				if (FUseSaltedPasswords)
					throw new NotSupportedException("Salted passwords are not supported");
				FPassword = value;
			}
		}

		public bool IsValidPassword(string Password)
		{
			if (!SBStrUtils.__Global.StringIsEmpty(FSalt))
				throw new NotSupportedException("Salted passwords are not supported");
			return FPassword == Password;
		}

		public override void Assign(TElCustomUser Source)
		{
			base.Assign(Source);
			TElUniversalUser S = Source as TElUniversalUser;
			if (S == null)
				return;
			FPassword = S.FPassword; FSalt = S.FSalt; FUseSaltedPasswords = S.FUseSaltedPasswords;
			Email = S.Email; BasePath = S.BasePath; Comment = S.Comment; AuthRealm = S.AuthRealm;
			OutgoingSpeedLimit = S.OutgoingSpeedLimit; IncomingSpeedLimit = S.IncomingSpeedLimit; HashAlgorithm = S.HashAlgorithm;
			OTPValue = S.OTPValue; PasswordLen = S.PasswordLen; OTPAlgorithm = S.OTPAlgorithm;
			Cert = SBBufferUtils.__Global.CloneArray(S.Cert); KeySecret = SBBufferUtils.__Global.CloneArray(S.KeySecret); SSHKey = SBBufferUtils.__Global.CloneArray(S.SSHKey);
		}

		public override TElCustomUser Clone()
		{
			TElUniversalUser Result = new TElUniversalUser(FName);
			Result.Assign(this);
			return Result;
		}

		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			public void AddUser(TElUsers Users, string UserName, string Password)
			{
				AddUser(Users, UserName, Password, "", 0, 0);
			}

			public void AddUser(TElUsers Users, string UserName, string Password, string BasePath)
			{
				AddUser(Users, UserName, Password, BasePath, 0, 0);
			}

			public void AddUser(TElUsers Users, string UserName, string Password, string BasePath, int OutgoingSpeedLimit, int IncomingSpeedLimit)
			{
				TElUniversalUser User = new TElUniversalUser(UserName);
				User.Password = Password;
				User.BasePath = BasePath;
				User.OutgoingSpeedLimit = OutgoingSpeedLimit;
				User.IncomingSpeedLimit = IncomingSpeedLimit;
				Users.AddUser(User);
			}
		}
	}

	/// <summary>The user list: names unique (ignoring case) when UniqueUsernames is set.</summary>
	public abstract class TElUsers : TSBComponentBase
	{
		protected internal List<TElCustomUser> FUsers = new List<TElCustomUser>();

		public bool UniqueUsernames;

		public TElUsers(TSBComponentBase AOwner) : base()
		{
		}

		protected internal abstract TElCustomUser DoCreateNewUser();

		public TElCustomUser this[int Index]
		{
			get { return FUsers[Index]; }
		}

		public int Count
		{
			get { return FUsers.Count; }
		}

		public int IndexOfUser(string UserName)
		{
			for (int i = 0; i < FUsers.Count; i++)
				if (SBStrUtils.__Global.StringEquals(FUsers[i].Name, UserName, true))
					return i;
			return -1;
		}

		public int AddUser(TElCustomUser User)
		{
			if (UniqueUsernames && IndexOfUser(User.Name) >= 0)
				throw new EElUserStorageError("User already exists");
			FUsers.Add(User);
			return FUsers.Count - 1;
		}

		/// <summary>Adds the universal user as it is; lists of other user classes make their own from it.</summary>
		public virtual void AddUniversalUser(TElUniversalUser User)
		{
			AddUser(User);
		}

		public void DeleteUser(string UserName)
		{
			int i = IndexOfUser(UserName);
			if (i >= 0)
				FUsers.RemoveAt(i);
		}

		public void Clear()
		{
			FUsers.Clear();
		}
	}
}
