/*
 * Keeps a list of users whose entries are TElHTTPSUser objects, plus an owner reference and an
 * authentication realm string. Users enter through AddHTTPSUser, which takes a plain password, or
 * through AddUniversalUser, which copies stored credential values; both end in the base AddUser.
 * The typed indexer reads entries back and rejects any entry of another class.
 */
using System;

using SBUtils;
using SBUsers;
using SBBaseClasses;

namespace SBHTTPSServer
{
	public class TElHTTPSUsers : TElUsers
	{
		protected internal SBBaseClasses.TSBDisposableBase FOwner;
		protected internal string FAuthRealm;

		protected internal override TElCustomUser DoCreateNewUser()
		{
			TElCustomUser Result;
			// Users created through this hook start with an empty name.
			Result = new TElHTTPSUser("");
			return Result;
		}
		
		protected internal TElHTTPSUser GetHTTPSUsers(int Index)
		{
			{
				var tempVar = base[Index];
				TElHTTPSUser Result;
				// Throws instead of returning null, so indexer callers never receive null for an
				// entry of the wrong class.
				if (tempVar is TElHTTPSUser) {
					Result = tempVar as TElHTTPSUser;
				} else {
					throw new EElUserStorageError("Invalid user class");
				}
				return Result;
			}
		}
		
		public TElHTTPSUsers(SBBaseClasses.TSBDisposableBase AOwner) : base(null)
		{
			FOwner = AOwner;
			// This realm applies until AuthRealm is set.
			FAuthRealm = "SecureBlackbox";
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FAuthRealm);
			this.FOwner = null;
			base.Destroy();
		}
		
		public void AddHTTPSUser(string UserName, string Password)
		{
			TElHTTPSUsers _This_ = this;
			TElHTTPSUser User;
			User = new TElHTTPSUser(UserName);
			User.Password = Password;
			_This_.AddUser(User);
		}
		
		public void UpdateHTTPSUser(string UserName, string Password)
		{
			TElHTTPSUsers _This_ = this;
			// Delete then add, so the user gets a fresh object instead of keeping its old fields.
			_This_.DeleteUser(UserName);
			_This_.AddHTTPSUser(UserName, Password);
		}
		
		public override void AddUniversalUser(TElUniversalUser User)
		{
			TElHTTPSUsers _This_ = this;
			TElHTTPSUser NewUser;
			NewUser = new TElHTTPSUser(User.Name);
			// Salt, password and HA1 come straight from the source user instead of being rebuilt
			// from a plain password.
			NewUser.SetHashedPassword(User.Salt, User.Password, false);
			NewUser.FPasswordHA1 = User.PasswordHA1;
			_This_.AddUser(NewUser);
		}

		[System.Runtime.CompilerServices.IndexerName("HTTPSUsers")]
		public TElHTTPSUser this[int Index]
		{
			get { TElHTTPSUsers _This_ = this; return _This_.GetHTTPSUsers(Index); }
		}
		
		public SBBaseClasses.TSBDisposableBase Owner
		{
			get { return FOwner; }
		}
		
		public string AuthRealm
		{
			get { return FAuthRealm; }
			set { FAuthRealm = value; }
		}
	}
}
