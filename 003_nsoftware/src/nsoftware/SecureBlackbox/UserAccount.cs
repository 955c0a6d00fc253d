namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Written from its callers (absent from the first commit): the public user account of UserAccountList. It wraps the
	/// core account (Core.UserAccount2) the engines hold. Only the members called.
	/// </summary>
	public class UserAccount {
		private readonly Core.UserAccount2 impl;

		internal UserAccount(Core.UserAccount2 impl) {
			this.impl = impl;
		}

		internal Core.UserAccount2 Unwrap() {
			return impl;
		}

		public object Clone() {
			return new UserAccount((Core.UserAccount2)impl.CloneItem());
		}
	}
}
