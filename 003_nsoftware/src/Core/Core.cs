namespace Core
{
	/// <summary>
	/// Error codes for the local signing web server; the values run consecutively from the generic
	/// code, so a new code takes the next free value.
	/// </summary>
	public class WebServerErrorCodes
	{
		///<summary>HTTP server generic error.</summary>
		public const int SB_ERROR_DC_WEBSERVER = 0x11000C8;
		///<summary>HTTP server failed to start.</summary>
		public const int SB_ERROR_DC_WEBSERVER_START_FAILED = 0x11000C9;
		///<summary>Cannot start an instance of HTTP server, because an instance is already running.</summary>
		public const int SB_ERROR_DC_WEBSERVER_ALREADY_RUNNING = 0x11000CA;
		///<summary>HTTP server received a request in invalid format.</summary>
		public const int SB_ERROR_DC_WEBSERVER_INVALID_REQUEST_FORMAT = 0x11000CB;
		///<summary>The password prompt was cancelled by user.</summary>
		public const int SB_ERROR_DC_WEBSERVER_PASSWORD_CANCELLED = 0x11000CC;
		///<summary>A certificate already exists.</summary>
		public const int SB_ERROR_DC_WEBSERVER_CERT_EXISTS = 0x11000CD;
		///<summary>PKCS11 operation failed.</summary>
		public const int SB_ERROR_DC_WEBSERVER_PKCS11_FAILED = 0x11000CE;
		/// <summary>
		/// Raised when a request to the SVC64 service fails.
		/// </summary>
		public const int SB_ERROR_DC_WEBSERVER_REQUEST_SVC64_FAILED = 0x11000CF;
	}

	public class WebServerDefaults
	{
		
		///<summary>Default HTTP server port number.</summary>
		public const int SB_DC_WEBSERVER_PORT = 8888;
	}
	
	/// <summary>
	/// Captions shown in dialogs that read or create a key storage.
	/// </summary>
	public class KeyStorageCaptions
	{
		public const string KeysStorageReadCaption = "Read keys storage";
		public const string KeysStorageCreateCaption = "Create keys storage";
	}
}
