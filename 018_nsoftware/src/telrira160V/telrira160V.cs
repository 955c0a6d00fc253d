/*
 * Declares a contract for a request processor with connection, session and request members and
 * get/set pairs for its settings, plus a class whose static constructor fills three mode values.
 */
namespace telrira160V {
	internal interface IRequestProcessor {
		void Initialize();
		void OpenConnection(string appId, string appName);
		string BeginSession(string companyFile, int mode);
		/// <summary>
		/// Takes a ticket string, the same type that BeginSession returns and EndSession accepts,
		/// plus the request text.
		/// </summary>
		string ProcessRequest(string ticket, string request);
		void EndSession(string ticket);
		void CloseConnection();
		string GetCompanyFileName(string ticket);
		string GetVersionText();
		int GetReleaseNumber();
		short GetMajorVersion();
		short GetMinorVersion();
		string GetSupportedVersions(string ticket);
		int GetConnectionMode();
		void SetConnectionMode(int value);
		bool GetRemoteAccess();
		void SetRemoteAccess(bool value);
		int GetTimeout();
		void SetTimeout(int value);
		int GetPort();
		void SetPort(int value);
		void SetApplicationId(string value);
		string GetUrl();
		void SetUrl(string value);
		string GetLastResponse();
		bool GetKeepAlive();
		void SetKeepAlive(bool value);
		bool GetUnattended();
		void SetUnattended(bool value);
	}
	internal sealed class ModeValues : DT {
		/// <summary>
		/// Runs once, before ModeValues is first used, giving e, h and s the values 0, 1 and 2.
		/// </summary>
		static ModeValues() {
			e = 0;
			h = 1;
			s = 2;
		}
	}
}
