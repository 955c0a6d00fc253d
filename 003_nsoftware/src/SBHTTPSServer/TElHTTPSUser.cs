// Absent from the first commit: the HTTP server's user, written from its caller (the first-commit TElHTTPSUsers):
// name, password (as given, or the stored hash and salt a universal user carries) and the Digest HA1 value. A salted
// password cannot be checked here (the salted form appears nowhere in the tree): "unsupported", as for the universal user.
using System;
using SBUsers;

namespace SBHTTPSServer
{
	public class TElHTTPSUser : TElCustomUser
	{
		protected internal string FPassword = "";
		protected internal string FSalt = "";
		protected internal string FPasswordHA1 = "";

		public TElHTTPSUser(string Name) : base(Name)
		{
		}

		public string Password
		{
			get { return FPassword; }
			set { FPassword = value; FSalt = ""; }
		}

		public void SetHashedPassword(string Salt, string Password, bool Hash)
		{
			FSalt = Salt ?? "";
			FPassword = Password ?? "";
		}

		public bool IsValidPassword(string Password)
		{
			if (!SBStrUtils.__Global.StringIsEmpty(FSalt))
				throw new NotSupportedException("Salted passwords are not supported");
			return FPassword == Password;
		}
	}
}
