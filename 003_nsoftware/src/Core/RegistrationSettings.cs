namespace Core {
	/// <summary>
	/// Written from its caller (absent from the first commit): RetrieverRegistrar asks the shared settings
	/// whether the HTTP/LDAP retriever factories are registered automatically. Nothing sets AutoRegisterFactories; it
	/// is on, as the engines' EnsureInitialized calls expect ("downloads have handlers before the first validation").
	/// </summary>
	public class RegistrationSettings {
		private static readonly RegistrationSettings instance = new RegistrationSettings();

		public bool AutoRegisterFactories = true;

		public static RegistrationSettings GetInstance() {
			return instance;
		}
	}
}
