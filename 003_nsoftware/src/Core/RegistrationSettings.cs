namespace Core {
	/// <summary>
	/// Written from its caller (absent from the first commit): RetrieverRegistrar asks the shared settings
	/// whether the HTTP/LDAP retriever factories are registered automatically. Nothing sets AutoRegisterFactories,
	/// so it keeps its default (false) and no factory is registered.
	/// </summary>
	public class RegistrationSettings {
		private static readonly RegistrationSettings instance = new RegistrationSettings();

		public bool AutoRegisterFactories;

		public static RegistrationSettings GetInstance() {
			return instance;
		}
	}
}
