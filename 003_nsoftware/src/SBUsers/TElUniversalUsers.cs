/*
 * Keeps a user list whose entries are TElUniversalUser objects, together with an authentication
 * realm string. New blank entries come from DoCreateNewUser, and the add methods pass this list to
 * the user class's metaclass AddUser. The UniversalUsers indexer returns entries typed as
 * TElUniversalUser and throws EElUserStorageError for any other class.
 */
using System;
using System.Runtime.CompilerServices;
using SBUtils;
using SBConstants;
using SBUsers;
using SBStrUtils;
using SBX509;
using SBBaseClasses;


namespace SBUsers
{
	public partial class TElUniversalUsers : TElUsers
	{
		protected  internal string FAuthRealm;



		protected  internal override TElCustomUser DoCreateNewUser()
		{
			TElCustomUser result;
			// Blank entries are created with an empty user name.
			result = new TElUniversalUser("");
			return result;
		}

		protected  internal TElUniversalUser GetUniversalUsers(int Index)
		{
			// The base list holds TElCustomUser, so each entry is type-checked before the cast.
			TElCustomUser c = base[Index];
			if ( c is TElUniversalUser) 
				return (TElUniversalUser) c;
			else 
				throw new EElUserStorageError("Invalid user class");
		}

		public void AddUniversalUser(string UserName, string Password)
		{
			TElUniversalUser.MetaClass.Instance.AddUser(this, UserName, Password);
		}

		public void  AddUniversalUser(string UserName, string Password, string BasePath)
		{
			TElUniversalUser.MetaClass.Instance.AddUser(this, UserName, Password, BasePath);
		}

		public void  AddUniversalUser(string UserName, string Password, string BasePath, int OutgoingSpeedLimit, int IncomingSpeedLimit)
		{
			TElUniversalUser.MetaClass.Instance.AddUser(this, UserName, Password, BasePath, OutgoingSpeedLimit, IncomingSpeedLimit);
		}

		public void  UpdateUniversalUser(string UserName, string Password)
		{
			// This replaces the entry rather than editing it: the user is deleted and then
			// re-added with only name and password, so no base path or speed limits are passed to
			// the new entry.
			DeleteUser(UserName);
			AddUniversalUser(UserName, Password);
		}

		[IndexerName("UniversalUsers")]
		public TElUniversalUser this[int Index]
		{
			get
			{
				return GetUniversalUsers(Index);
			}
		}

		public string AuthRealm
		{
			get
			{
				return FAuthRealm;
			}
			set
			{
				FAuthRealm = value;
			}
		}

		public TElUniversalUsers(TSBComponentBase AOwner) : base(AOwner)
		{
		}
	}
}
