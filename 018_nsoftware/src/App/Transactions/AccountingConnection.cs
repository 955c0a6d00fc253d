/*
 * Manages one connection to an accounting request processor. It keeps the settings read from a
 * connection string, builds QBXML or QBPOSXML request envelopes, sends each request through
 * RequestSession, and turns error responses into QbStatus exceptions. SendRawRequest re-parses the
 * connection string on every call through EnsureParsed, so values that must last, such as the
 * final session ticket, are written back into the string rather than only into fields. Message
 * sets carry an ID from CreateMessageSetId, and SendRequest renews it after each send. When
 * UseLocalConnection is set, the Remote Connector settings are read from the registry and its
 * service is started through the service executable.
 */
using System;
using System.Windows.Forms;

namespace App.Transactions
{
    using System.Runtime.InteropServices;
    using Microsoft.Win32;
    using System.Diagnostics;

    /// <summary>
    /// Extends ConnectionBase: GetOrSetField hands names it does not know to the base class, and
    /// FireError overrides the base to forward to Events.
    /// </summary>
    class AccountingConnection : ConnectionBase
    {
		#region Constructors and Destructors
		/// <summary>
		/// Defaults match what ParseConnectionString assigns for missing keys, except that
		/// MessageSetId is generated at once, so message sets carry an ID until it is cleared. Mode
		/// 3 is the value the parser gives for dontcare.
		/// </summary>
		public AccountingConnection(Object obj) : base(obj)
		{
			applicationName = "Unnamed Application";
			applicationId = "";
			companyFile = "";
			Url = "";
			user = "";
			password = "";
			MessageSetId = CreateMessageSetId();
			connectionMode = 3;
			UserDs = false;

			Processor = new RequestSession(obj, this);
		}
		#endregion

		#region Events
		/// <summary>
		/// Receiver for warning, error, status and SSL callbacks; every Raise method and FireError
		/// does nothing while it is null.
		/// </summary>
		public IDataReceiver Events;

		public void RaiseWarning(int code, string message)
		{
			if (Events != null)
				Events.FireWarning(code, message);
		}

		/// <summary>
		/// Overrides the base error hook so errors reach the same Events receiver as warnings and
		/// status.
		/// </summary>
		public override void FireError(int code, string message)
		{
			if (Events != null)
				Events.FireError(code, message);
		}

		public void RaiseStatus(string status)
		{
			if (Events != null)
				Events.FireStatus(status);
		}

		public void RaiseSslStatus(string sslStatus)
		{
			if (Events != null)
				Events.FireSSLStatus(sslStatus);
		}

		public void RaiseSslServerAuthentication(byte[] servercert, string statusCode, string statusDescription, string serverCertSubject, bool[] accept)
		{
			if (Events != null)
				Events.FireSSLServerAuthentication(servercert, statusCode, statusDescription, serverCertSubject, accept);
		}

		#endregion

		#region Fields

		private string applicationName;
		private string applicationId;
		private string companyFile;
		private int connectionMode;
		/// <summary>
		/// Empty means message sets carry no newMessageSetID attribute, and ResetMessageSetId keeps
		/// it empty once it has been cleared.
		/// </summary>
		protected string MessageSetId;
		public string Url;
		private string user;
		private string password;
		/// <summary>
		/// Does the transport. SendRawRequest picks one of its three send methods, and
		/// point-of-sale mode is stored here rather than in this class.
		/// </summary>
		public RequestSession Processor;

		/* Stop processing a message set at the first error. */
		protected internal bool StopOnError = true;
		public bool UseNewRateUpdatePriority = true;
		protected bool UserDs = false;

		/* Set once the connection string has been parsed. */
		private bool connectionStringParsed = false;

		/* Set while a request to QuickBooks is in progress. */
		private bool busy = false;

		/* Set when the connection string asks for the local Remote Connector (UseLocalConnection). */
		private bool useLocalConnection = false;

		/* Minimum delay after a connection has been closed (DelayAfterClose in the connection string). */
		internal int DelayAfterClose = 0;
		/// <summary>
		/// Kept in the form SetConnectionString produces, with double quotes only.
		/// SetConnectionStringValue and RemoveConnectionStringKey edit it in place and clear
		/// connectionStringParsed.
		/// </summary>
		private String connectionString = "";

		/**** QBOE fields and objects****/

		/* The accepted SSL server certificate. */
		protected internal byte[] ServerCertificate = null;
		/// <summary>
		/// Certificate store settings. Changing any of them through GetOrSetField reloads
		/// ServerCertificate from the store using all four current values.
		/// </summary>
		protected internal int CertStoreType = 0;
		protected internal String CertStore = "";
		protected internal String CertStorePassword = "";
		protected internal String CertSubject = "";

		/* URL where QBOE requests are posted. */
		protected internal String QboePostUrl = "https://apps.quickbooks.com/j/AppGateway";

		/* Connection Authorization URL used to obtain the final session ticket. */
		protected internal String QboeLoginUrl = "https://login.quickbooks.com/j/qbn/sdkapp/connauth";

		/* When set, used in place of the built login URL. */
		protected internal String QboeAbsoluteLoginUrl = "";

		/* Preliminary session ticket. */
		protected internal String QboeSessionTicket = "";

		/* Final session ticket used to sign on. */
		protected internal String QboeFinalSessionTicket = "";

		/* The QBOE application login. */
		private String qboeLogin = "";

		/* The QBOE Connection Ticket for qboeLogin */
		private String qboeConnectionTicket = "";

		/** qbxmlversion */
		public string QbxmlVersion = "3.0";

		/** warningCodes */
		private String warningCodes = "";

		/// <summary>
		/// When true and a ticket is present, status 530 in CreateResponseException is raised as a
		/// warning instead of returning QbStatus 211. Both the IgnoreQBOEWarnings and the
		/// QBOEIgnoreUnsupportedFields settings write it.
		/// </summary>
		protected internal bool IgnoreQboeWarnings = false;

		/* Read the Remote Connector settings from HKCU instead of HKLM. */
		private bool useHkcu = false;

		/** Debug Trace set to TRUE */
		private bool debugTrace = false;
		
		/* Enforce maximum field length. */
		private bool enforceMaxLength = true;

		/// <summary>
		/// Firewall, proxy and local-binding values are refilled from the connection string on each
		/// parse; a missing numeric key leaves 0.
		/// </summary>
		public string FirewallHost = "";

		public string FirewallPassword = "";
		
		public int FirewallPort = 0;
		
		public int FirewallType = 0;

		public string FirewallUser = "";
		
		public string ProxyAuthorization = "";
		
		public string ProxyPassword = "";
		
		public int ProxyPort = 0;

		public int ProxySsl = 0;
		
		public string ProxyServer = "";
		
		public string ProxyUser = "";
		
		public string LocalHost = "";
		
		public int LocalPort = 0;
		#endregion

		#region Remote Connector

		/// <summary>
		/// Native registry calls, used by ReadRegistryValue only when IsWow64 reports true; their
		/// results are compared with ErrorSuccess.
		/// </summary>
		[DllImport("advapi32.dll", EntryPoint = "RegOpenKeyEx", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern int RegOpenKeyEx(nuint hKey, string subKey, int options, int samDesired, out nuint result);

		[DllImport("advapi32.dll", EntryPoint = "RegCloseKey", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern int RegCloseKey(nuint hKey);

		[DllImport("advapi32.dll", EntryPoint = "RegQueryValueEx", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern uint RegQueryValueEx(nuint hKey, string valueName, int reserved, ref RegistryValueKind type, nint data, ref int dataSize);

		[DllImport("kernel32.dll", EntryPoint = "IsWow64Process")]
		private static extern bool IsWow64Process(nint process, out bool wow64Process);

		/*
		 * Is this a 32-bit process running on a 64-bit system?
		 */
		private static bool IsWow64()
		{
			bool isWow64;
			// Returns false on OS versions below major 5 minor 1 and also when IsWow64Process
			// fails, so any failure falls back to the managed Registry path.
			if ((System.Environment.OSVersion.Version.Major == 5 && System.Environment.OSVersion.Version.Minor >= 1)
				|| System.Environment.OSVersion.Version.Major >= 6)
			{
				using (Process process = Process.GetCurrentProcess())
				{
					if (!IsWow64Process(process.Handle, out isWow64))
						return false;
					return isWow64;
				}
			}
			return false;
		}

		/*
		 * Runs a program and collects its output: [0] standard output, [1] standard error, [2] exception message.
		 */
		private static bool RunProcess(string fileName, string arguments, string[] output)
		{
			// The output array needs at least three slots. On an exception, slot 2 gets the
			// message and slots 0 and 1 may stay null. Success means the process exited with code
			// 0.
			Process process = new Process();
			try
			{
				process.StartInfo.FileName = fileName;
				process.StartInfo.Arguments = arguments;
				process.StartInfo.CreateNoWindow = true;
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.RedirectStandardOutput = true;
				process.StartInfo.RedirectStandardError = true;
				process.Start();
				// Standard output is read to its end before standard error, and then the exit is
				// awaited; the redirection needs UseShellExecute set to false.
				output[0] = process.StandardOutput.ReadToEnd();
				output[1] = process.StandardError.ReadToEnd();
				process.WaitForExit();
				return process.ExitCode == 0;
			}
			catch (System.Exception e)
			{
				output[2] = e.Message;
				return false;
			}
			finally
			{
				// Kill runs even after a normal exit, where it throws; the empty catch absorbs
				// that so Close still runs.
				try
				{
					process.Kill();
				}
				catch (System.Exception)
				{
				}
				process.Close();
			}
		}

		/// <summary>
		/// A registry read error, an empty value, and a path that names no existing file each
		/// become a NativeException with status 0.
		/// </summary>
		private static string GetRemoteConnectorPath(bool useHkcu)
		{
			string path = "";
			try
			{
				path = (string)ReadRegistryValue(useHkcu, "Path");
			}
			catch (System.Exception e)
			{
				throw new NativeException(0, "Failed to get the path of Remote Connector Service from the registry: " + e.Message);
			}
			if (string.IsNullOrEmpty(path))
				throw new NativeException(0, "Failed to get the path of Remote Connector Service from the registry.");
			if (!System.IO.File.Exists(path))
				throw new NativeException(0, "Remote Connector service can not be found at \"" + path + "\".");
			return path;
		}

		/// <summary>
		/// A null path is looked up here. StartRemoteConnectorService passes the path it already
		/// has, so its repeated polls reuse one lookup.
		/// </summary>
		private static string GetServiceState(bool useHkcu, string path)
		{
			string[] output;
			string error, state;
			if (path == null)
				path = GetRemoteConnectorPath(useHkcu);
			output = new string[3];
			if (!RunProcess(path, "/service state", output))
			{
				// The error text is the first non-empty one of the exception message, standard
				// error and standard output.
				error = output[2];
				if (string.IsNullOrEmpty(error))
					error = output[1];
				if (string.IsNullOrEmpty(error))
					error = output[0];
				throw new NativeException(0, "Failed to check state of Remote Connector: " + error);
			}
			state = output[0];
			// The state word is taken between the last ':' and the last '.', then trimmed and
			// lower-cased, so output 'Service state: Started.' gives 'started'. Output that lacks
			// either character after index 0 is returned unchanged.
			if (!string.IsNullOrEmpty(state) && state.LastIndexOf(":") > 0 && state.LastIndexOf(".") > 0)
			{
				int colon = state.LastIndexOf(":");
				int period = state.LastIndexOf(".");
				state = state.Substring(colon + 1, period - colon - 1);
				state = state.Trim().ToLower();
			}
			return state;
		}

		/// <summary>
		/// Reads one value under SOFTWARE\RemoteConnector in HKCU or HKLM. On the native path only
		/// string and DWORD values come back, and any failure there yields null rather than an
		/// exception; on the managed path a missing key yields null.
		/// </summary>
		private static object ReadRegistryValue(bool useHkcu, string name)
		{
			try
			{
				if (IsWow64())
				{
					// The buffer is pinned so its address stays fixed while RegQueryValueEx writes
					// into it; size passes its 128-byte capacity in.
					nuint key = System.UIntPtr.Zero;
					RegistryValueKind kind = RegistryValueKind.Unknown;
					int size = 128;
					byte[] buffer = new byte[128];
					GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
					nint data = handle.AddrOfPinnedObject();
					try
					{
						try
						{
							if (RegOpenKeyEx(useHkcu ? HkeyCurrentUser : HkeyLocalMachine, "SOFTWARE\\RemoteConnector", 0, KeyAccess, out key) != ErrorSuccess)
								throw new System.Exception("Failed to invoke 'RegOpenKeyEx'.");
							if (RegQueryValueEx(key, name, 0, ref kind, data, ref size) != ErrorSuccess)
								throw new System.Exception("Failed to invoke 'RegQueryValueEx'.");
							if (kind == RegistryValueKind.String)
								return Marshal.PtrToStringAuto(data);
							if (kind == RegistryValueKind.DWord)
								return Marshal.PtrToStructure(data, typeof(int));
						}
						catch (System.Exception)
						{
						}
					}
					finally
					{
						// The key and the pin are released whether or not the query succeeded.
						if (key != System.UIntPtr.Zero)
							RegCloseKey(key);
						if (handle.IsAllocated)
							handle.Free();
					}
				}
				else
				{
					RegistryKey regKey = (useHkcu ? Registry.CurrentUser : Registry.LocalMachine).OpenSubKey("SOFTWARE\\RemoteConnector", false);
					if (regKey != null)
						return regKey.GetValue(name);
				}
			}
			catch (System.Exception e)
			{
				// Failures that escape, such as those from the managed Registry calls, are
				// rewrapped with the value name in the message.
				throw new NativeException(0, "Failed to read 'SOFTWARE\\RemoteConnector\\" + name + "' value from the registry (error: " + e.Message + ").");
			}
			return null;
		}

		public static string GetLocalAuth(bool useHkcu)
		{
			// A missing or empty value is reported as a NativeException rather than returned.
			string value = (string)ReadRegistryValue(useHkcu, "LocalAuth");
			if (string.IsNullOrEmpty(value))
				throw new NativeException(0, "Failed to read 'SOFTWARE\\RemoteConnector\\LocalAuth' value from the registry.");
			return value;
		}

		public static int GetPort(bool useHkcu)
		{
			// The value must be a DWORD to pass the cast, and a negative port is rejected.
			int port = (int)ReadRegistryValue(useHkcu, "Port");
			if (port < 0)
				throw new NativeException(0, "Failed to read 'SOFTWARE\\RemoteConnector\\Port' value from the registry.");
			return port;
		}

		public static bool IsSslEnabled(bool useHkcu)
		{
			int value = (int)ReadRegistryValue(useHkcu, "SSLEnabled");
			// Any non-zero DWORD counts as enabled.
			return value != 0;
		}

		/*
		 * Makes sure the Remote Connector Windows service is running, starting it if it is stopped.
		 */
		public static void StartRemoteConnectorService(bool useHkcu)
		{
			string path = GetRemoteConnectorPath(useHkcu);
			string state = GetServiceState(useHkcu, path);
			string[] output;
			string error;
			// Only 'started' and 'stopped' are handled here; any other state throws at once
			// without an attempt to start.
			if (state.Equals("started"))
				return;
			if (!state.Equals("stopped"))
				throw new NativeException(0, "Remote Connector Windows service is not started (State: " + state + ").");
			output = new string[3];
			if (!RunProcess(path, "/service start", output))
			{
				error = output[2];
				if (string.IsNullOrEmpty(error))
					error = output[1];
				if (string.IsNullOrEmpty(error))
					error = output[0];
				throw new NativeException(0, "Failed to start Remote Connector Windows service: " + error);
			}
			// Polls up to five times, one second apart, so the service has about five seconds to
			// report 'started'. The sleep also runs after the fifth failed check, before the
			// throw.
			for (int attempt = 0; attempt < 5; attempt++)
			{
				state = GetServiceState(useHkcu, path);
				if (state.Equals("started"))
					return;
				System.Threading.Thread.Sleep(1000);
			}
			throw new NativeException(0, "Remote Connector Windows service is not started (State: " + state + ").");
		}

		#endregion

		#region Functions

		#region Compatibility and QBXML

		/// <summary>
		/// Point-of-sale mode, held in Processor, switches every envelope between QBXML and
		/// QBPOSXML. The open tag, the footer and the response paths all build on this name.
		/// </summary>
		public string GetRootElementName()
		{
			if (!this.IsQbposMode())
				return "QBXML";
			else
				return "QBPOSXML";
		}

		/*
		 * Build the XML header for the requested QBXML version
		 */
		private string BuildRequestHeader()
		{
		    string header = null;
		    // Any QBOE ticket forces version 2.0 when the current version is below 2.0, and the
		    // new value stays in QbxmlVersion for later requests.
		    if (HasAuthenticationTicket ()) {
			    if (!IsVersionSupported ("2.0")) {
				QbxmlVersion = "2.0";
			    }
		    }

		    // In desktop mode the version picks the header form. Versions 1.0 and 1.1 use a
		    // DOCTYPE line, and the others use a qbxml processing instruction. One branch strips a
		    // regional prefix: 'UK13.0' reaches that branch and gives <?qbxml version="13.0"?>.
		    if (!this.IsQbposMode())
		    {
		      if (QbxmlVersion.Equals("1.0"))
			header = "<?xml version=\"1.0\" ?>\n"
			    + "<!DOCTYPE QBXML PUBLIC \"-//INTUIT//DTD QBXML QBD 1.0//EN\" >\n"
			    + "<QBXML>";
		      else if (QbxmlVersion.Equals("1.1"))
			header = "<?xml version=\"1.0\" ?>\n"
			    + "<!DOCTYPE QBXML PUBLIC \"-//INTUIT//DTD QBXML QBD 1.1//EN\" >\n"
			    + "<QBXML>";
		      else if (QbxmlVersion.Equals("2.0"))
			header =
			    "<?xml version=\"1.0\" ?>\n"
			    + "<?qbxml version=\"2.0\"?>\n"
			    + "<QBXML>";
		      else if (QbxmlVersion.Equals("CA2.0"))
			header =
			    "<?xml version=\"1.0\" ?>\n"
			    + "<?qbxml version=\"CA2.0\"?>\n"
			    + "<QBXML>";
		      else if (this.IsQbxmlVersionAtLeast("3.1"))
			header =
			    "<?xml version=\"1.0\" ?>\n"
			    + "<?qbxml version=\""
			    + QbxmlVersion
			    + "\"?>\n"
			    + "<QBXML>";

		      else if (QbxmlVersion.StartsWith("CA") || (QbxmlVersion.Length >= 2
						 && QbxmlVersion.Substring(0,2).Equals("OZ"))
			       || (QbxmlVersion.Length >= 2 && QbxmlVersion.Substring(0,2).Equals("AU"))
			       || (QbxmlVersion.Length >= 2 && QbxmlVersion.Substring(0,2).Equals("UK")))
			header =
			    "<?xml version=\"1.0\" ?>\n"
			    + "<?qbxml version=\""
			    + QbxmlVersion.Substring(2)
			    + "\"?>\n"
			    + "<QBXML>";
		      else
			header =
			    "<?xml version=\"1.0\" ?>\n"
			    + "<?qbxml version=\""
			    + QbxmlVersion
			    + "\"?>\n"
			    + "<QBXML>";
		    }
		    else
		    {
			  // Point-of-sale headers pass the version through unchanged and open QBPOSXML.
			  header = "<?xml version=\"1.0\" ?>\n"
			      + "<?qbposxml version=\"" + QbxmlVersion + "\"?>\n"
			      + "<QBPOSXML>";
		    }

		  return header;
		}

		/*
		 * To be used to check older vs. newer versions
		 */
		public bool IsVersionSupported(string s)
		{
			// Applies the prefix rules of IsVersionAtLeast to QbxmlVersion. For example, with
			// '3.0' set, IsVersionSupported("2.0") is true.
			return IsVersionAtLeast (QbxmlVersion, s);
		}

		/*
		 * Does the connection string carry a QBOE session or connection ticket?
		 */
		public bool HasAuthenticationTicket()
		{
			// Parses first when needed. A connection string that fails to parse, registry failures
			// included, counts as having no ticket, so callers take the desktop paths instead of
			// seeing the error here.
			if (!connectionStringParsed)
			{
			try
			{
			    EnsureParsed(false);
			}
			catch (System.Exception)
			{
			    return false;
			}
			}
			// A non-empty value in any one of the three ticket fields is enough.
			return (!QboeSessionTicket.Equals("") || !qboeConnectionTicket.Equals(""))
				|| !QboeFinalSessionTicket.Equals("");
		}

		/*
		 * Compares the requested QBXML version with the given version.
		 */
		public bool IsQbxmlVersionAtLeast(string s)
		{	
		    int vi, vj, vik, vjk;

		    // An empty s returns true here. A version without a period or with a non-numeric part
		    // also returns true, because the parse failure below is caught.
		    if (s.Length == 0)
			// Anything at all is compatible with an empty string!
			return true;

		    // Regional prefixes are stripped from both sides before the major and minor numbers
		    // are compared.
		    String thisv = QbxmlVersion;
		    if (thisv.StartsWith("CA") || thisv.StartsWith("OZ")
			|| thisv.StartsWith("AU") || thisv.StartsWith("UK"))
			thisv = thisv.Substring(2);

		    if (s.StartsWith("CA") || s.StartsWith("OZ")
			|| s.StartsWith("AU") || s.StartsWith("UK"))
			s = s.Substring(2);

		    try
		    {
			    var indexPeriod = thisv.IndexOf (".");
			    vi = int.Parse(thisv.Substring(0, indexPeriod));
			    vj = int.Parse(thisv.Substring(indexPeriod + 1));
			    indexPeriod = s.IndexOf(".");
			    vik = int.Parse(s.Substring(0, indexPeriod));
			    vjk = int.Parse(s.Substring(indexPeriod + 1));
		    }
		    catch (System.Exception)
		    {
			return true;
		    }

		    if (vi > vik)
			return false;
		    if (vi == vik)
			if (vj > vjk)
			    return false;
		    return true;
		}

		/*
		 * Is thisv at the same or a higher version than s?
		 */
		public static bool IsVersionAtLeast(string thisv, string s)
		{	
		    int vi, vj, vik = 0, vjk = 0;
		    int indexOfFirstPeriod;

		    if (s.Equals(""))
			return true;

		    // A prefixed s matches only a prefixed thisv. IsVersionAtLeast("3.0", "CA2.0") is
		    // false, while IsVersionAtLeast("CA3.0", "2.1") strips thisv to '3.0' and is true.
		    if (s.StartsWith("CA") || s.StartsWith("OZ")
			|| s.StartsWith("AU") || s.StartsWith("UK"))
			{
			if (thisv.StartsWith("CA") || thisv.StartsWith("OZ")
			    || thisv.StartsWith("AU") || thisv.StartsWith("UK"))
			    {
			    thisv = thisv.Substring(2);
			    s = s.Substring(2);
			    }
			else
			    return false;
			}

		    if (thisv.StartsWith("CA") || thisv.StartsWith("OZ")
			|| thisv.StartsWith("AU") || thisv.StartsWith("UK"))
			thisv = thisv.Substring(2);

		    // Both strings must contain a period, or the result is false.
		    if (thisv.IndexOf(".") == -1 || s.IndexOf(".") == -1)
			return false;

		    indexOfFirstPeriod = thisv.IndexOf(".");

		    if (indexOfFirstPeriod == -1)
			return false;

		    // The parts compare as integers, so '13.0' is above '3.1' even though it sorts lower
		    // as text. The major part decides unless both are equal; then the minor part must be
		    // greater or equal.
		    vi = int.Parse(thisv.Substring(0, indexOfFirstPeriod));
		    vj = int.Parse(thisv.Substring(indexOfFirstPeriod + 1));

		    indexOfFirstPeriod = s.IndexOf(".");

		    if (indexOfFirstPeriod == -1)
			return false;

		    vik = int.Parse(s.Substring(0, indexOfFirstPeriod));
		    vjk = int.Parse(s.Substring(indexOfFirstPeriod + 1));

		    if (vi > vik)
			return true;
		    if (vi == vik)
			if (vj >= vjk)
			    return true;
		    return false;
		}
		#endregion

		#region Connections (Boolean and Ticket)
		protected internal string GetRequestXml() {
		    // Mode -1 keeps the current message set ID in the opening tag.
		    return BuildRequestMessage (-1);
		}

		/*
		 * Builds the request header, sign-on block and message set opening tag.
		 */
		protected internal string BuildRequestMessage(int mode)
		{
		    bool isPrev;

		    // isPrev is true when the ID was already empty. Mode 3 clears the ID for the length of
		    // the call, so the opening tag carries no newMessageSetID.
		    isPrev = GetMessageSetId().Equals("");
		    if (mode == 3)
			SetMessageSetId("");

		    try
		    {
			    string ret;
			    ret = BuildRequestHeader();

			    // Parsing before the ticket check lets a QBOEFinalSessionTicket stored in the
			    // connection string add the sign-on block.
			    if (!connectionStringParsed)
				EnsureParsed(false);
			    if (!QboeFinalSessionTicket.Equals(""))
				ret += BuildSignonTicketRequest();

			    // The text stops after the message set opening tag; GetMessageFooter supplies the
			    // matching close.
			    ret += BuildMessageSetOpenTag();
			    return ret;
		    }
		    finally
		    {
			    // The old ID is not restored. Setting '*' makes it non-empty, so ResetMessageSetId
			    // replaces it with a fresh one.
			    if (!isPrev && mode == 3)
			    {
				SetMessageSetId("*");
				ResetMessageSetId();
			    }
		    }
		}

		/// <summary>
		/// Closes the message set and root that BuildMessageSetOpenTag and BuildRequestHeader
		/// opened, for the current mode.
		/// </summary>
		protected internal string GetMessageFooter()
		{
		    if (!this.IsQbposMode())
		    {
			return "</QBXMLMsgsRq></QBXML>";
		    }
		    else
		    {
			return "</QBPOSXMLMsgsRq></QBPOSXML>";
		    }
		}
		#endregion


		#region Getters
		public void SetDebugTrace(bool value)
		{
			debugTrace = value;
		}
		
		/**
		 * Tells whether or not string values that are too long are truncated
		 * to the maximum allowed length.
		 */
		public void SetEnforceMaxLength(bool value)
		{
			enforceMaxLength = value;
		}

		public bool IsDebugTrace()
		{
			return debugTrace;
		}

		public bool IsEnforceMaxLength()
		{
			return enforceMaxLength;
		}

		public void SetQbposMode(bool value)
		{
			// The flag lives in Processor, so every IsQbposMode check reads it from there.
			Processor.SetIsPos (value);
		}
		
		public bool IsQbposMode()
		{	
			return Processor.GetIsPos();
		}

		public void NoOp(string value)
		{
		}
		#endregion


		/*
		 * Load the accepted SSL server certificate from a file.
		 */
		protected internal void LoadCertificateFile(string fileName)
		{
			// Only an IOException is translated: it clears ServerCertificate and throws QbStatus
			// 181. Other exceptions propagate and leave ServerCertificate set to the new array.
			try
			{
				CertificateFileReader file = new CertificateFileReader (fileName);
				ServerCertificate = new byte[file.p()];

				file.T (ServerCertificate, 0, ServerCertificate.Length);
				file.g ();
			}
			catch (System.IO.IOException)
			{
				ServerCertificate = null;
				throw new QbStatus (181, "Could not open certificate file.");
			}
		}

		/*
		 * This function will parse the connectionString
		 * into its relevant pieces.
		 */
		public void ParseConnectionString()
		{
			ConnectionStringPairs keys = new ConnectionStringPairs();
			ConnectionStringPairs values = new ConnectionStringPairs();

			try
			{
		    // Scans byte by byte with two token rules. An '=' outside quotes ends a key, and a
		    // closing quote ends a value. The text between a closing quote and the next '='
		    // becomes the next key.
		    byte[] ConnectionStringEncoded = TextUtility.fN
			(connectionString);
		    
		    bool isInQuote = false;
		    int i, lastStart = 0;
		    for (i = 0; i < ConnectionStringEncoded.Length; i++) {
			switch ((char)ConnectionStringEncoded[i]) {
			case '=':
			    if (isInQuote)
				break;

			    // Keys are trimmed and lower-cased, so the lookups below use lower-case names.
			    // Example: 'ApplicationName="App" CompanyFile="C:\a.qbw"' gives the keys
			    // 'applicationname' and 'companyfile' with the values 'App' and 'C:\a.qbw'.
			    keys.P (TextUtility
			  .P
				(ConnectionStringEncoded,
				 lastStart, i - lastStart).Trim()
			  .ToLower()); // Tokens are case insensitive

			    lastStart = i + 1;
			    isInQuote = false;
			    break;
			case '"':
			    // A quote ends a value only at the end of the string or before a space, the same
			    // rule SetConnectionString applies; any other quote is part of the value.
			    if (isInQuote && i < ConnectionStringEncoded.Length - 1
				&& (char)ConnectionStringEncoded[i + 1] != ' ')
				break;
			    // An opening quote records nothing; its closing partner records the text between
			    // the two.
			    if (isInQuote) {
				String tmp = TextUtility.P(
						  ConnectionStringEncoded,
						  lastStart, i - lastStart);
				values.P (tmp);
			    }
			    lastStart = i + 1;
			    isInQuote = !isInQuote;
			    break;
			}
		    }

		    // Every key needs a quoted value. 'Timeout=30' without quotes adds a key but no value,
		    // so the counts differ and status 110 results.
		    if (keys.f() != values.f())
			throw new QbStatus(110, "Invalid value for QBConnectionString.");

		    // Missing keys read as empty strings, and an empty application name falls back to the
		    // default.
		    applicationName = GetPairValue(keys, values, "applicationname");
		    if (applicationName.Equals(""))
			applicationName = "Unnamed Application";

		    applicationId = GetPairValue(keys, values, "applicationid");
		    companyFile = GetPairValue(keys, values, "companyfile");
		    Url = GetPairValue(keys, values, "url");
		    user = GetPairValue(keys, values, "user");
		    password = GetPairValue(keys,values, "password");
		    // Numeric keys go through GetPairInt, so a missing or non-numeric timeout or delay
		    // becomes 0.
		    base.k = GetPairInt (keys, values, "timeout");
		    DelayAfterClose = GetPairInt (keys, values, "delayafterclose");

		    // UserDs is true only when V, given the value and "true", returns 0.
		    UserDs = V(GetPairValue (keys, values, "userds"),
		     "true")
			== 0;

		    QboeSessionTicket = GetPairValue (keys, values, "qboesessionticket");
		    QboeFinalSessionTicket = GetPairValue (keys,
				    values, "qboefinalsessionticket");
		    qboeConnectionTicket = GetPairValue (keys,
					   values, "qboeconnectionticket");
		    qboeLogin = GetPairValue (keys, values, "qboelogin");

		    FirewallHost = GetPairValue (keys, values, "firewallhost");
		    FirewallPassword = GetPairValue (keys,
				    values, "firewallpassword");
		    FirewallPort = GetPairInt(keys,
		    values, "firewallport");
		    FirewallType = GetPairInt(keys,
		    	values, "firewalltype");
		    FirewallUser = GetPairValue(keys,
		    	values, "firewalluser");

		    ProxyAuthorization = GetPairValue (keys,values, "proxyauthorization");
		    ProxyPassword = GetPairValue (keys,
				    values, "proxypassword");
		    ProxyPort = GetPairInt (keys, values, "proxyport");
		    ProxySsl = GetPairInt (keys, values, "proxyssl");
		    ProxyServer = GetPairValue (keys, values, "proxyserver");
		    ProxyUser = GetPairValue (keys, values, "proxyuser");

		    LocalHost = GetPairValue (keys, values, "localhost");
		    LocalPort = GetPairInt (keys, values, "localport");

		    String qbVersion = GetPairValue (keys, values, "qbxmlversion");
		    String connectionModeValue = GetPairValue (keys, values,
				  "qbconnectionmode").ToLower();
		    // An empty qbxmlversion keeps the current QbxmlVersion, and an unrecognized
		    // qbconnectionmode keeps the current mode; neither is reset to a default.
		    if (!qbVersion.Equals(""))
			SetQbxmlVersion(qbVersion);
		    if (connectionModeValue.Equals("dontcare"))
			SetConnectionMode(3);
		    else if (connectionModeValue.Equals("singleusermode"))
			SetConnectionMode(1);
		    else if (connectionModeValue.Equals("multiusermode"))
			SetConnectionMode(2);

		    if (V(GetPairValue (keys, values,
			    "uselocalconnection"),
			"true")
			== 0)
		    {
			    user = "\\localuser\\";
			
			    password = GetLocalAuth(useHkcu);

			    Url = (IsSslEnabled(useHkcu)
				 ? "https://localhost:" : "http://localhost:")
				+ GetPort(useHkcu);

			    StartRemoteConnectorService(useHkcu);

			    useLocalConnection = true;
		    }
		    else
		    {
			useLocalConnection = false;
		    }

		    // Set only after every step above has succeeded.
		    connectionStringParsed = true;
			}
			catch (System.Exception e)
			{
				// Registry and service failures keep their own NativeException. Any other failure
				// resets only the application, company, URL, delay and UserDs fields and reports
				// status 110; values such as tickets or proxy settings keep what was assigned
				// before the failure.
				if (e is NativeException)
					throw;
				applicationName = "Unnamed Application";
				applicationId = "";
				companyFile = "";
				Url = "";
				DelayAfterClose = 0;
				UserDs = false;
				throw new QbStatus(110, "Invalid value for QBConnectionString.");
			}
		}

		/*
		 * Utility method to extract a tokenized value from an array of values...
		 */
		private string GetPairValue(ConnectionStringPairs keys, ConnectionStringPairs values, string key)
		{
			// A missing key gives an empty string, so callers cannot tell a missing key from an
			// explicit empty value.
			int where = keys.H (key);

			if (where == -1)
				return "";
			else
				return values.x (where);
		}

		/*
		 * Utility method to extract a tokenized value from an array of values...
		 */
		private int GetPairInt(ConnectionStringPairs keys, ConnectionStringPairs values, string key)
		{
			try
			{
				string what = GetPairValue (keys, values, key);

				// Empty and unparsable values both become 0, and no range check is applied.
				return (what.Length == 0) ? 0 : System.Int32.Parse (what);
			}
			catch (System.Exception)
			{
				return 0;
			}
		}

		public void EnsureParsed(bool connecting)
		{
			// Parses on every call. Neither the connecting argument nor connectionStringParsed is
			// consulted, so edits to the string take effect on the next request.
			ParseConnectionString ();
		}

		private void ClearConnectionTicket()
		{
			// CloseConnection calls this after closing a remote connection, to drop the
			// QBConnectionTicket entry.
			RemoveConnectionStringKey("QBConnectionTicket");
		}

		/*
		 * Replaces a key and its value in the connection string.
		 */
		private void SetConnectionStringValue(string key, string value)
		{
			// Removing first keeps one entry per key. The new pair is appended in double quotes,
			// so a later parse finds it under the lower-cased key.
			RemoveConnectionStringKey(key);
			connectionString = connectionString + " " + key + "=\"" + value + "\"";
		}

		/*
		 * Removes a key and its quoted value from the connection string.
		 */
		private void RemoveConnectionStringKey(string key)
		{
			// Marks the string for re-parsing even when nothing is removed.
			connectionStringParsed = false;
			string result;
			// The key is located by its first case-sensitive occurrence.
			int keyIndex = connectionString.IndexOf(key);
			int singleQuote, doubleQuote, closingQuote;
			if (keyIndex != -1)
			{
				try
				{
					singleQuote = connectionString.IndexOf("'", keyIndex);
					doubleQuote = connectionString.IndexOf("\"", keyIndex);
					// Whichever quote character comes first after the key decides which character
					// closes the value, and the cut runs from the key through that closing quote.
					// Any exception leaves the string unchanged.
					if (singleQuote != -1 && (doubleQuote == -1 || singleQuote < doubleQuote))
					{
						closingQuote = connectionString.IndexOf("'", singleQuote + 1);
						result = TextUtility.s(connectionString, 0, keyIndex);
						if (closingQuote < connectionString.Length)
							result += TextUtility.D(connectionString, closingQuote + 1);
						connectionString = result;
					}
					else if (doubleQuote != -1)
					{
						closingQuote = connectionString.IndexOf("\"", doubleQuote + 1);
						result = TextUtility.s(connectionString, 0, keyIndex);
						if (closingQuote < connectionString.Length)
							result += TextUtility.D(connectionString, closingQuote + 1);
						connectionString = result;
					}
				}
				catch (System.Exception)
				{
				}
			}
		}

		/**
		 * Set the connection string.
		 */
		public void SetConnectionString(string value)
		{
			// Cleared first so the next use re-parses, even when the value is unchanged.
			connectionStringParsed = false;

			if (!value.Equals (connectionString))
			{
				/*
				 * Do not allow a developer to set the connection ticket value.
				 */
				if (value.IndexOf ("QBConnectionTicket") != -1)
					throw new QbStatus (871, "You may not set QBConnectionTicket. This value is readonly.");

				// If the current string holds a connection ticket, a differing value closes the
				// connection instead of being stored.
				if (connectionString.IndexOf ("QBConnectionTicket") != -1)
				{
					CloseConnection();
					return;
				}
			}

			// The literal 'interrupt' is a command rather than a connection string. It cancels the
			// request in Processor and renews the message set ID, and connectionString stays as it
			// was.
			if (value.Equals ("interrupt")) {
			    Processor.Cancel ();
			    ResetMessageSetId ();

			} else {
			    XmlBuilder sb = new XmlBuilder ();
			    int iState = 0; /* outside single or double quotes */
			    int i;
			    /*
			     *  Parses for quotes and converts single to double quotes
			     */
			    for (i = 0; i < value.Length; i ++) {
				switch (value[i]) {
				case '\'':
				    switch (iState) {
				    case 0:
					sb.H ('"');
					iState = 1;
					break;
				    case 1:
					// A matching quote closes a value only at the end of the string or before a
					// space; anywhere else it throws status 110.
					if (i == value.Length - 1 ||
					    value[i + 1] == ' ') {
					    sb.H ('"');
					    iState = 0;
					} else {
					    throw new QbStatus
						   (110, "Invalid value for QBConnectionString (single quotes are not allowed inside single-quoted values - use double quotes instead).");
					}
					break;
				    default:
					sb.H (value[i]);
					break;
				    }
				    break;
				case '"':
				    switch (iState) {
				    case 0:
					sb.H ('"');
					iState = 2;
					break;
				    case 2:
					if (i == value.Length - 1 ||
					    value[i + 1] == ' ') {
					    sb.H ('"');
					    iState = 0;
					} else {
					    throw new QbStatus
						        (110, "Invalid value for QBConnectionString (double quotes are not allowed inside double-quoted values - use single quotes instead).");
					}
					break;
				    default:
					sb.H (value[i]);
					break;
				    }
				    break;
				default:
				    sb.H (value[i]);
				    break;
				}
			    }
			connectionString = sb.x ();

			}
		}

		public string GetConnectionString()
		{
			return connectionString;
		}

		public string GetQbxmlVersion()
		{
			return QbxmlVersion;
		}

		public virtual void SetQbxmlVersion(string value)
		{
			QbxmlVersion = value;
		}

		public void SetMessageSetId(string value)
		{
			MessageSetId = value;
		}

		public string GetMessageSetId()
		{
			return MessageSetId;
		}

		#region Authentication and QBXMLRP rev 3.0

		public int GetConnectionMode()
		{
			return connectionMode;
		}

		public void SetConnectionMode(int value)
		{
			// No range check. The parser assigns 1, 2 or 3, and any integer stored here reaches
			// Processor as the connection mode.
			connectionMode = value;
		}

		#endregion

		#region QBOE sign-on

		private string GetClientDate()
		{
			try
			{
				// Date only, in local time and in yyyy-MM-dd form.
				return System.DateTime.Now.ToString("yyyy-MM-dd");
			}
			catch (System.Exception)
			{
				throw new QbStatus(999, "Unable to create date string.");
			}
		}

		private string BuildSignonTicketRequest()
		{
			string request;
			// Needs the final session ticket and an application ID; a missing one gives status
			// 201. BuildRequestMessage inserts this block after the header.
			if (QboeFinalSessionTicket.Equals(""))
				throw new QbStatus(201, "You have not connected to QuickBooks Online.");
			if (applicationId.Equals(""))
				throw new QbStatus(201, "Application ID not specified.");
			request = "";
			request += "<SignonMsgsRq><SignonTicketRq>";
			request = request + "<ClientDateTime>" + GetClientDate() + "</ClientDateTime>";
			request = request + "<SessionTicket>" + QboeFinalSessionTicket + "</SessionTicket>";
			request += "<Language>English</Language>";
			request = request + "<AppID>" + applicationId + "</AppID>";
			request += "<AppVer>1.0</AppVer>";
			request += "</SignonTicketRq></SignonMsgsRq>";
			return request;
		}

		private string BuildSignonDesktopRequest()
		{
			string request;
			// Only the application ID and the login are checked, so the connection ticket may be
			// empty in the built request.
			if (applicationId.Equals(""))
				throw new QbStatus(201, "Application ID not specified.");
			if (qboeLogin.Equals(""))
				throw new QbStatus(201, "QBOE login not specified.");
			request = "";
			request += "<SignonMsgsRq><SignonDesktopRq>";
			request = request + "<ClientDateTime>" + GetClientDate() + "</ClientDateTime>";
			request = request + "<ApplicationLogin>" + qboeLogin + "</ApplicationLogin>";
			request = request + "<ConnectionTicket>" + qboeConnectionTicket + "</ConnectionTicket>";
			request += "<Language>English</Language>";
			request = request + "<AppID>" + applicationId + "</AppID>";
			request += "<AppVer>1.0</AppVer>";
			request += "</SignonDesktopRq></SignonMsgsRq>";
			return request;
		}

		/*
		 * Signs on with the application login and connection ticket to get the final session ticket.
		 */
		private void RequestFinalSessionTicket()
		{
			QboeFinalSessionTicket = "";
			// The request is the header, the sign-on block and the root close, with no message set
			// in between.
			string request = BuildRequestHeader() + BuildSignonDesktopRequest() + "</" + GetRootElementName() + ">";
			// SendRequest also renews the message set ID after the send.
			string response = SendRequest(request);
			QbStatus error = null;
			QbXmlRequest parser = new QbXmlRequest();
			try
			{
				parser.sP();
				parser.t(true);
				parser.Z(response);
				// A non-null result is thrown after the try, so login errors keep their own status
				// instead of becoming 901.
				error = ParseLoginResponse(parser, 0, "/" + GetRootElementName() + "/SignonMsgsRs/SignonDesktopRs");
				if (error == null)
				{
					parser.he("/" + GetRootElementName() + "/SignonMsgsRs/SignonDesktopRs/SessionTicket");
					QboeFinalSessionTicket = parser.sB();
					// Written into the connection string because every request re-parses it; a
					// value kept only in the field would be replaced by whatever the string holds.
					SetConnectionStringValue("QBOEFinalSessionTicket", QboeFinalSessionTicket);
				}
			}
			catch (System.Exception)
			{
				// Any exception from parsing, including one from ParseLoginResponse, becomes
				// status 901.
				throw new QbStatus(901, "Internal error in XML Parser (ParseForReturnedObject)");
			}
			if (error != null)
				throw error;
		}

		/*
		 * Exchanges the preliminary session ticket for the final session ticket.
		 */
		private void FetchFinalSessionTicket()
		{
			HttpRequest2 http;
			string url;
			byte[] data;
			string response;
			// All three inputs are required, and a missing one gives status 651.
			if (QboeSessionTicket.Equals(""))
				throw new QbStatus(651, "You do not have a preliminary QBOE session ticket.");
			if (qboeConnectionTicket.Equals(""))
				throw new QbStatus(651, "You do not have a QBOE connection ticket.");
			if (applicationId.Equals(""))
				throw new QbStatus(651, "You have not specified your ApplicationID.");
			http = new HttpRequest2(new SslEventSink(), new object());
			url = QboeLoginUrl + "?serviceid=2004&appid=" + applicationId
				+ "&conntkt=" + qboeConnectionTicket
				+ "&sessiontkt=" + QboeSessionTicket;
			// A non-empty QboeAbsoluteLoginUrl replaces the whole URL, query string included, so
			// the ticket parameters are not sent with it.
			if (!QboeAbsoluteLoginUrl.Equals(""))
				url = QboeAbsoluteLoginUrl;
			http.tC(0L);
			http.D(url);
			data = http.cN();
			response = TextUtility.z(data);
			// A valid reply has at least four characters and starts with '000', and the rest is
			// the ticket. For example, '000ABC' gives 'ABC'.
			if (response.Length < 4)
				throw new QbStatus(651, "Unable to connect to QuickBooks Online. (Could not obtain final session ticket.)");
			if (!TextUtility.s(response, 0, 3).Equals("000"))
				throw new QbStatus(651, "Unable to connect to QuickBooks Online. (Could not obtain final session ticket.)");
			QboeFinalSessionTicket = TextUtility.D(response, 3);
			// As in RequestFinalSessionTicket, the ticket goes into the connection string so that
			// re-parsing keeps it.
			SetConnectionStringValue("QBOEFinalSessionTicket", QboeFinalSessionTicket);
		}

		private void LoadServerCertificateFromStore()
		{
			// A NativeException from the store leaves the previous ServerCertificate in place.
			try
			{
				ConnectionSettings certificate = new ConnectionSettings(CertStoreType, CertStore, CertStorePassword, CertSubject);
				ServerCertificate = certificate.mW();
			}
			catch (NativeException)
			{
			}
		}

		#endregion

    #region Manipulate warning options

    /*
     * Is the status code listed in WarningCodes ("*" for all)?
     */
    public bool IsIgnoredWarning(int code)
    {
	// '*' ignores every code. Otherwise the code's decimal text must equal one entry of the
	// comma-separated list: '520,530' ignores 530 but not 53, and an empty list matches nothing.
	if (warningCodes.Equals("*"))
	    return true;
	String[] splitArray = TextUtility.r(warningCodes, ",", true);
	for (int j = 0; j < splitArray.Length; j++)
	    if (splitArray[j]
		.Equals("" + code))
		return true;
	return false;
    }

    #endregion

    #region Parsing + Filtering Utilities

    /// <summary>
    /// Reads the status code and message at counterPath and builds a QbStatus through
    /// CreateResponseException. Null means success or an ignored warning.
    /// </summary>
    protected internal QbStatus ParseLoginResponse(QbXmlRequest response, int severity,
				string counterPath)
    {
    try
    {
	response.he(counterPath);
	int statusCode =
	    System.Int32.Parse(response.c( 0));

	QbStatus ret = this.CreateResponseException
	    (statusCode,	    // status code
	     "QuickBooks Online login failed: "
	     + QbXmlRequest.e(response.c(1)),
	     severity				    // status severity
	     );
	
	// A zero result means success. Otherwise a code listed in WarningCodes is raised as a warning
	// and then treated as success.
	if (ret.G () == 0)
	    return null;
	else 
	{

	   // Handle it as a warning 
	   if (IsIgnoredWarning(statusCode))
	   {
	       RaiseWarning(ret.G(), ret.A());
	       
	       return null;
	   }
	   else
	       return ret;
	}
    }
    catch (System.Exception)
    {
	// Every exception, including a non-numeric status code or one thrown by a warning handler,
	// becomes status 901.
	throw new QbStatus(901, ("Internal error in XML Parser "
					  + "(ParseForReturnedObject)"));
    }
    }

    #endregion

    #region Create messageset with appropriate error handling and ID


    /*
     * Opening tag of the message set, with the onError attribute and, when set, the message set ID.
     */
    private string BuildMessageSetOpenTag()
    {
	// StopOnError picks the onError value. The ID is left out when it is empty or when any QBOE
	// ticket exists; a desktop set with an ID opens as <QBXMLMsgsRq newMessageSetID = "12-345-6"
	// onError="stopOnError">.
	String stopOnError = StopOnError ? "stopOnError" : "continueOnError";

	if (MessageSetId.Equals("") || this.HasAuthenticationTicket())
	    return
		("<" + GetRootElementName() + "MsgsRq" + " onError=\"" + stopOnError
		 + "\">");

	return
	    ("<" + GetRootElementName() + "MsgsRq" + " newMessageSetID = " + "\""
	     + MessageSetId + "\" onError=\"" + stopOnError
	     + "\">");
    }

    protected internal void ResetMessageSetId()
    {
	// Only a non-empty ID is renewed, so once cleared the ID stays empty.
	if (!MessageSetId.Equals(""))
	    MessageSetId = CreateMessageSetId();
    }

    private string CreateMessageSetId()
    {
	    // Combines this object's hash code, the tick count modulo 100000000 and a static counter
	    // that all connections share. The counter runs from 1 to 9999: at 9998 it steps to 9999,
	    // and at 9999 it resets to 0 before the increment, giving 1.
	    if (MessageSetCounter > 9998)
		    MessageSetCounter = 0;
	    return (GetHashCode () + "-"
			+ (System.DateTime.Now.Ticks % 100000000L) + "-"
			+ (++MessageSetCounter));
    }
	    #endregion

    #region Native messages to readable messages

    protected internal QbStatus CreateResponseException(int localStatusCode, string localStatustext, int severity)
    {
	// Returns rather than throws, and QbStatus(0) stands for success. In point-of-sale mode every
	// non-zero code becomes status 660.
	if (this.IsQbposMode ())
	    {
		if (localStatusCode != 0)
		    return new QbStatus (660, localStatustext);
	    }
	else
	    {
		// 2020 gets a fixed message about the session ticket. Other codes of 1000 and above are
		// mapped through QbStatus.MapErrorCode and keep the original text.
		if (localStatusCode == 2020)
		    {
			int mapped = QbStatus.MapErrorCode
			    (localStatusCode);
			return new QbStatus (mapped, "Session authentication required for this connection: you must specify QBOESessionTicket before connecting.");
		    }

		if (localStatusCode >= 1000)
		    {
			int mapped = QbStatus.MapErrorCode (localStatusCode);
			return new QbStatus (mapped, localStatustext);
		    }

		// Codes below 1000: 500 becomes 702, 510 stays 510, and 520 only raises a warning. 530 is
		// a warning only with a ticket and IgnoreQboeWarnings set, and otherwise becomes 211.
		// Other codes from 500 up become 999, and anything below 500 counts as success.
		switch (localStatusCode)
		    {
		    case 500: return new QbStatus (702, localStatustext);
		    case 510: return new QbStatus (510, localStatustext);
		    case 520: RaiseWarning (520, localStatustext);
			break;
		    case 530:
			if (HasAuthenticationTicket() && IgnoreQboeWarnings)
			    RaiseWarning (530, localStatustext);
			else 
			    return new QbStatus (211, localStatustext);
			break;
		    default:
			if (localStatusCode >= 500) {
			    int mapped = 999;
			    return new QbStatus (mapped,
					   "Unrecognized QuickBooks warning: " +
					   localStatusCode
					 + ": " + localStatustext);
			}
			break;
		    }
	    }
	return new QbStatus (0);
    }

    private QbStatus MapNativeError(int code, string nativeMessage)
    {
	int message = 0;
	string detail = "";
	// Listed codes get a fixed status and usually a fixed message. A case without a message yields
	// a QbStatus built from the status number alone.
	switch (code)
	    {
	    case 12345:
		message = 880;
		detail = "Communication was manually interrupted.";
		break;
	    case -2147220480:
		message = 901;
		detail = "XML Generation Error. The request that was issued could not be understood by the Quickbooks request processor. Please check the QBXML Version to make sure your request is supported.";
		break;
	    case -2147220479:
		message = 601;
		break;
	    case -2147220477:
		message = 602;
		break;
	    case -2147220476:
		message = 603;
		break;
	    case -2147220475:
		message = 604;
		detail = "The software to support QuickBooks interaction has not been installed on your system.";
		break;
	    case -2147220474:
		message = 605;
		detail = "Company file does not exist, or is of an incorrect version.";
		break;
	    case -2147220473:
		message = 604;
		detail = "The installation of QuickBooks is incomplete.";
		break;
	    case -2147220472:
		message = 606;
		break;
	    case -2147220471:
		message = 605;
		detail = "The version of QuickBooks currently running cannot work with the specified file.";
		break;
	    case -2147220470:
		message = 602;
		detail = "There is a different file open.";
		break;
	    case -2147220464:
		message = 607;
		break;
	    case -2147220460:
		message = 608;
		break;
	    case -2147220459:
		message = 609;
		break;
	    case -2147220458:
		message = 610;
		detail = "If QuickBooks is not running, a file must be specified.";
		break;
	    case -2147220457:
		message = 610;
		detail = "If no file is open in QuickBooks, a file must be specified.";
		break;
	    case -2147220456:
		message = 611;
		detail = "This application has not accessed this QuickBooks company data file before. The QuickBooks administrator must grant permission to access this file for the first time.";
		break;
	    case -2147220455:
		message = 611;
		detail = "The application's certificate is invalid.";
		break;
	    case -2147220454:
		message = 611;
		detail = "Access denied. This application does not have permission to access this QuickBooks company data file. The QuickBooks administrator may grant permission through the Integrated Application preferences.";
		break;
	    case -2147220451:
		message = 611;
		detail = "Automatic login access denied. If automatic login is required, the QuickBooks administrator may grant permission through the Integrated Application preferences.";
		break;
	    case -2147220450:
		message = 611;
		detail = "The application's certificate is expired. If you want to allow automatic access, log on to QuickBooks, try again, and click \"Allow Always\" when you are notified that the certificate has expired.";
		break;
	    case -2147220445:
		message = 751;
		detail = "This instance of QuickBooks does not support the requested QBXMLVersion. Please ensure that the QBXMLVersion property is set for the correct version of Quickbooks.";
		break;
	    case -2147220449:
		message = 603;
		detail = "QuickBooks Basic does not support integrated applications.";
		break;
	    case -2147220448:
		message = 611;
		detail = "Access denied by the user.";
		break;
	    case -2147220446:
		message = 612;
		detail = "QuickBooks cannot be accessed at this time. Another application is interacting with QuickBooks and both cannot run simultaneously.";
		break;
	    case -2147220452:
		message = 820;
		detail = "A QuickBooks internal error has occurred. (Suggested workaround: Try setting DelayAfterClose in QBConnectionString.)";
		break;
	    case -2147220468:
		message = 821;
		detail = "An attempt was made to use a session that was not properly initiated.";
		break;
	    case -2147220467:
		message = 822;
		detail = "An attempt was made to use a connection that is invalid or was previously closed.";
		break;
	    case -2147220465:
		message = 821;
		detail = "An attempt was made to use a connection that was not properly initiated.";
		break;
	    case -2147220466:
		message = 823;
		detail = "Not enough memory.";
		break;
	    case -2147220453:
		message = 824;
		detail = "Unable to lock the necessary information to allow this application access to the company file. Try again later.";
		break;
	    case -2147220442:
		message = 699;
		detail = "Scripts are not allowed to call QBXMLRP.";
		break;
	    case -2147220441:
		message = 699;
		detail = "Unregistered QuickBooks.";
		break;
	    case -2147220440:
		message = 699;
		detail = "The current request processor does not support the request.";
		break;
	    case -2147220439:
		message = 699;
		detail = "The current messageset is not supported.";
		break;
	    case -2147220438:
		message = 699;
		detail = "Remote access is not allowed.";
		break;
	    case -2147220437:
		message = 699;
		detail = "Unsupported interface.";
		break;
	    case -2147220436:
		message = 699;
		detail = "Certificate has been revoked.";
		break;
	    case -2147220478:
		message = 699;
		detail = "Unexpected error. Check the qbsdklog.txt file for possible, additional information.";
		break;
	    case -2147220469:
		message = 699;
		detail = "Could not get the name of the current QuickBooks company data file. ";
		break;
	    case -2147220463:
		message = 699;
		detail = "Before calling the BeginSession method, you must call the EndSession method to terminate the current session.";
		break;
	    case -2147220462:
		message = 699;
		detail = "You cannot make multiple successive calls to the OpenConnection method. Call CloseConnection before calling OpenConnection again. ";
		break;
	    case -2147220461:
		message = 699;
		detail = "QuickBooks does not support the rollbackOnError value of the onError attribute. ";
		break;
	    case -2147220444:
		message = 699;
		detail = "QuickBooks did not finish its initialization. Please try again later. ";
		break;
	    case -2147220443:
		message = 699;
		detail = "Invalid parameter.";
		break;
	    case -2147220447:
		message = -2147220447;
		detail = "The response from the Quickbooks request processor was not a valid QBXML response. Please check the qbsdklog.txt file on your machine for more details concerning this error.";
		break;
	    // Unlisted codes inside the range below fall back to 699, -1 to -4 each get their own
	    // status, and anything else is reported as a missing request processor with 851. Only this
	    // branch appends the code through TextUtility.fW and, when present,
	    // Processor.LastErrorMessage, inside '(Error: ' and ').'.
	    default:
		if (nativeMessage.Length > 0 && code == -2147220447) {
		    message = 699;
		    detail = "Error returned from QuickBooks: " + nativeMessage;
		}
		if (code >= -2147220480
		    && code <= -2147220443)
		    {
			message = 699;
			detail = "The connection to QuickBooks failed, due to an error of type " + code + ".";	
		    }
		else if (code == -2)
		    {
			message = 850;
			detail = "A required update to QuickBooks must be installed. Please download and run the latest QuickBooks update from Intuit, and try again.";
		    }
		else if (code == -1)
		    {
			message = 699;
			detail = "The connection to QuickBooks failed for an unknown reason.";
		    }
		else if (code == -4)
		    {
			message = 881;
			detail = "HTTP protocol error. 517 Server Error.";
		    }
		else if (code == -3)
		    {
			message = 851;
			detail = "The Remote Connector was unable to communicate with QuickBooks on the remote machine. Please ensure that QuickBooks 2002 Pro or higher is installed on the remote machine, with all available updates.";
		    }
		else
		    {
			message = 851;
			detail = "Unable to find the QuickBooks Request Processor on your system. Please make sure your application is running a 32-bit process and that QuickBooks 2002 Pro or higher is installed on your system, or use the Remote Connector.";
		    }
		detail = detail + " (Error: " + TextUtility.fW(code);
		if (Processor.LastErrorMessage.Length > 0)
		    {
			detail = detail + " - " + Processor.LastErrorMessage;
		    }
		detail += ").";
		break;
	    }
	// An empty detail means the status number is used alone.
	if (detail.Equals (""))
	    return new QbStatus(message);
	else
	    return new QbStatus(message, detail);
    }
    #endregion

    #region Misc. features (RequestStatus, etc)

    /**
     * Get the status of a previously sent message set.
     */
    public string CheckRequestStatus(string messageSetID)
    {
        // Asks about an earlier message set by sending its ID as both oldMessageSetID and
        // newMessageSetID, with no requests in the body.
        string mXML =
		    BuildRequestHeader()
		    + "<" + GetRootElementName() + "MsgsRq oldMessageSetID = " + "\"" + messageSetID + "\" newMessageSetID = " + "\"" + messageSetID + "\" onError=\"stopOnError\">"
		    + GetMessageFooter();
        // Goes through SendRawRequest rather than SendRequest, so the connection's own message set
        // ID is not renewed.
        string status = SendRawRequest(mXML, 0);
	    try
	    {
		    QbXmlRequest _status = new QbXmlRequest();
		    _status.sP();
		    _status.t(true);
		    _status.Z(status);
		    _status.he("/" + GetRootElementName() + "/"
				     + GetRootElementName() + "MsgsRs");
		    // An empty response list, or no statusCode value, gives 'Request not processed.'
		    if (_status.si()==0)
			return "Request not processed.";
		    _status.he("/" + GetRootElementName() + "/"
				     + GetRootElementName() + "MsgsRs/[1]");
		    string s = "";
		    for (int i=0;i<_status.j();i++)
		    {
			if (_status.f(i).Equals("statusCode"))
			    s = _status.c(i);
		    }
		    if (s.Equals(""))
		    return "Request not processed.";
		    int errCode;
		    string errText = "";
		    try
		    {
			errCode = System.Int32.Parse(s);
			for (int i=0;i<_status.j();i++)
			{
			  if (_status.f(i).Equals("statusMessage"))
			  errText = _status.c(i);
			}
		    }
		    catch (System.Exception)
		    {
			throw new QbStatus(901, "Failed to parse status in CheckRequestStatus.");
		    }
		    // Codes of 1000 and above return the mapped status number, a colon and the message;
		    // lower codes return an empty string.
		    if (errCode >= 1000)
		    return QbStatus.MapErrorCode(errCode) + ": " + errText;
		    else return "";
	    }
	    catch (NativeException e)
	    {
		// A NativeException raised while parsing is rewrapped as status 901.
		throw new QbStatus(901, "Error in CheckRequestStatus: " + e.A());
	    }
    }

	#endregion

	#region Overriden

	protected internal override string GetOrSetField(ConnectorSettings field)
		{
			// Each branch either returns the current value as text when field.Q() holds, or stores
			// the new value and falls through to return an empty string. Names not listed go to
			// the base class.
			if (field.G("IgnoreQBOEWarnings") || field.G("QBOEIgnoreUnsupportedFields"))
			{
				if (field.Q())
					return "" + IgnoreQboeWarnings;
				IgnoreQboeWarnings = field.M();
			}
			else if (field.G("sslacceptservercert"))
			{
				if (field.Q())
					return TextUtility.z(ServerCertificate);
				ServerCertificate = TextUtility.fN(field.h());
			}
			else if (field.G("QBOpenCompanyFile"))
			{
				// Read-only: it sends a request for the open company file whether or not a value
				// was supplied.
				return GetOpenCompanyFile();
			}
			else if (field.G("sslacceptservercertfile"))
			{
				// A certificate file can only be set; reading this name returns an empty string.
				if (field.Q())
					return "";
				LoadCertificateFile(field.h());
			}
			else if (field.G("SSLAcceptServerCertStoreType"))
			{
				if (field.Q())
					return "" + CertStoreType;
				CertStoreType = field.A();
				// Each store setting reloads ServerCertificate with all four current values, so
				// after any order of changes the last combination is in effect.
				LoadServerCertificateFromStore();
			}
			else if (field.G("SSLAcceptServerCertStore"))
			{
				if (field.Q())
					return CertStore;
				CertStore = field.F();
				LoadServerCertificateFromStore();
			}
			else if (field.G("SSLAcceptServerCertStorePassword"))
			{
				if (field.Q())
					return CertStorePassword;
				CertStorePassword = field.F();
				LoadServerCertificateFromStore();
			}
			else if (field.G("SSLAcceptServerCertSubject"))
			{
				if (field.Q())
					return CertSubject;
				CertSubject = field.F();
				LoadServerCertificateFromStore();
			}
			else if (field.G("DebugTrace"))
			{
				if (field.Q())
					return IsDebugTrace() ? "True" : "False";
				SetDebugTrace(field.M());
			}
			else if (field.G("EnforceMaxLength"))
			{
				if (field.Q())
					return IsEnforceMaxLength() ? "True" : "False";
				SetEnforceMaxLength(field.M());
			}
			else if (field.G("qboeposturl"))
			{
				if (field.Q())
					return QboePostUrl;
				QboePostUrl = field.F();
			}
			else if (field.G("qboeloginurl"))
			{
				if (field.Q())
					return QboeLoginUrl;
				QboeLoginUrl = field.F();
			}
			else if (field.G("qboeabsoluteloginurl"))
			{
				if (field.Q())
					return QboeAbsoluteLoginUrl;
				QboeAbsoluteLoginUrl = field.F();
			}
			else if (field.G("qbconnectionmode"))
			{
				if (field.Q())
					return "" + GetConnectionMode();
				SetConnectionMode(field.A());
			}
			else if (field.G("UseNewRateUpdatePriority"))
			{
				if (field.Q())
					return UseNewRateUpdatePriority ? "True" : "False";
				UseNewRateUpdatePriority = field.M();
			}
			else if (field.G("GetHighestVersion"))
			{
				// Returns the last line of the trimmed version list: '1.0\n2.0\n13.0' gives
				// '13.0'. A one-line list makes LastIndexOf return -1, so the text is taken from
				// index 0.
				string versions = GetSupportedVersions();
				versions = versions.Trim();
				int lastLine = versions.LastIndexOf("\n");
				return TextUtility.D(versions, lastLine + 1);
			}
			else if (field.G("GetRequestProcessorDLLVersion"))
			{
				return GetDllVersion();
			}
			else if (field.G("GetSupportedVersions"))
			{
				return GetSupportedVersions();
			}
			else if (field.G("AuthFlags"))
			{
				if (field.Q())
					return "" + Processor.GetAuthFlags();
				Processor.SetAuthFlags(field.A());
			}
			else if (field.G("IsReadOnly"))
			{
				if (field.Q())
					return Processor.GetForceClose() ? "True" : "False";
				Processor.SetForceClose(field.M());
			}
			else if (field.G("UnattendedModePref"))
			{
				if (field.Q())
					return Processor.GetUserMessageMode();
				Processor.SetUserMessageMode(field.F());
			}
			else if (field.G("PersonalDataPref"))
			{
				if (field.Q())
					return Processor.GetPersonalDataMode();
				Processor.SetPersonalDataMode(field.F());
			}
			else if (field.G("StopOnError"))
			{
				if (field.Q())
					return StopOnError ? "True" : "False";
				StopOnError = field.M();
			}
			else if (field.G("RecordToFile"))
			{
				if (field.Q())
					return Processor.GetRecordFile();
				Processor.SetRecordFile(field.F());
			}
			else if (field.G("QBOEFinalSessionTicket"))
			{
				if (field.Q())
					return QboeFinalSessionTicket;
				QboeFinalSessionTicket = field.F();
				// Also written to the connection string, so the next re-parse keeps it.
				SetConnectionStringValue("QBOEFinalSessionTicket", QboeFinalSessionTicket);
			}
			else if (field.G("QBPOS"))
			{
				if (field.Q())
					return "" + IsQbposMode();
				SetQbposMode(field.M());
			}
			else if (field.G("QBPOSVersion"))
			{
				if (field.Q())
					return "" + Processor.GetPosVersion();
				Processor.SetPosVersion(field.F());
			}
			else if (field.G("QBPOSPractice"))
			{
				if (field.Q())
					return "" + Processor.GetPosPractice();
				Processor.SetPosPractice(field.M());
			}
			else if (field.G("DelayAfterOpen"))
			{
				if (field.Q())
					return "" + Processor.GetDelayAfterOpen();
				Processor.SetDelayAfterOpen(field.A());
			}
			else if (field.G("AllowForceClose"))
			{
				if (field.Q())
					return "" + Processor.GetAllowForceClose();
				Processor.SetAllowForceClose(field.M());
			}
			else if (field.G("UserAgent"))
			{
				if (field.Q())
					return Processor.GetIntegratorName();
				Processor.SetIntegratorName(field.F());
			}
			else if (field.G("UseHKCU"))
			{
				if (field.Q())
					return useHkcu ? "True" : "False";
				useHkcu = field.M();
			}
			else if (field.G("WarningCodes"))
			{
				if (field.Q())
					return warningCodes;
				warningCodes = field.F();
			}
			else
				return base.GetOrSetField(field);

			return "";
		}

		#endregion

		#region Special Field Accessors
		/*
		 * "Special" System Developers programmatic field get/set
		 */
		public virtual void SetSpecialField(string name, string value)
		{
			// Names compare case-insensitively. Only the three QBOE URLs and the connection mode
			// are accepted, and other names throw status 401.
			if (name.ToLower().Equals("qboeposturl"))
			{
				QboePostUrl = value;	
			}
			else if (name.ToLower().Equals("qboeloginurl"))
			{
				QboeLoginUrl = value;	
			}
			else if (name.ToLower().Equals("qboeabsoluteloginurl"))
			{
				QboeAbsoluteLoginUrl = value;	
			}
			else if (name.ToLower().Equals("qbconnectionmode"))
			{
				SetConnectionMode(TextUtility.W(value));
			}
			else
			{
				throw new QbStatus (401, (name + " may not be accessed by SetSpecialField"));
			}
		}

		/*
		 * "Special" System Developers programmatic field get/set
		 */
		public virtual string GetSpecialField(string name)
		{
			// Has no qbconnectionmode entry, so that name throws 401 here even though
			// SetSpecialField accepts it.
			if (name.ToLower().Equals("qboeposturl"))
			{
				return QboePostUrl;	
			}
			else if (name.ToLower().Equals("qboeloginurl"))
			{
				return QboeLoginUrl;	
			}
			else if (name.ToLower().Equals("qboeabsoluteloginurl"))
			{
				return QboeAbsoluteLoginUrl;	
			}
			else
			{
				throw new QbStatus(401, (name + " may not be accessed by GetSpecialField"));
			}
		}

		#endregion

		#region System Specific 

		/*
		 * Gets the company file that is open in QuickBooks
		 */
		public string GetOpenCompanyFile()
		{
			string retValue = "";
			try
			{
			    // Uses request type 1, and a NativeException yields an empty string instead of an
			    // error.
			    retValue = SendRawRequest ("x", 1);
			}
			catch(NativeException)
			{
			    retValue = "";
			}
			return retValue;
		}

		/*
		 * Gets the company file from the connection string
		 */
		public string GetCompanyFile()
		{
			return companyFile;
		}

		/*
		 * Returns 1 when the open company file differs from the one in the connection string.
		 */
		public int CompareOpenCompanyFile()
		{
			string qbsdk_csd, qccs_company;

			if (!connectionStringParsed)
				EnsureParsed(false);

			qbsdk_csd = GetOpenCompanyFile ();
			// Paths are compared after '/' is turned into '\', so 'C:/Data/a.qbw' matches
			// 'C:\Data\a.qbw'. The comparison stays case-sensitive, and an empty open-file result
			// differs from any non-empty company file.
			qccs_company = companyFile.Replace('/', '\\');
			qbsdk_csd = qbsdk_csd.Replace('/', '\\');
		    
			if (!qbsdk_csd.Equals (qccs_company))
				return 1;

			return 0;
		}

		/*
		 * Get the DLL version of the RP
		 */
		internal string GetDllVersion()
		{
			return SendRawRequest ("GET DLL VERSION", 103);
		}

		/*
		 * Get the supported QBXML versions
		 */
		internal string GetSupportedVersions()
		{
			// Trimmed so the last line is a version, which the GetHighestVersion setting relies
			// on.
			return SendRawRequest ("GET QBXML VERSION LIST", 104).Trim ();
		}
		#endregion

		/*
		 * Sends a message set to QuickBooks and starts a new message set ID.
		 */
		protected internal string SendRequest(string request)
		{
			// The ID is renewed only after a successful send; an exception skips the reset, so a
			// retry reuses the same ID.
			string ret = SendRawRequest (request, 0);
			ResetMessageSetId ();

			return ret;
		}

		/*
		 * Throws when a desktop response starts with "Error:".
		 */
		private void CheckDesktopResponse(string response, int severity)
		{
			int errorNumber;
			QbStatus nativeQBError;
			// Null, empty and fewer-than-six-character responses pass. After 'Error:' one
			// character is skipped and the rest must be the number: 'Error: 12345' maps to status
			// 880, and text that does not parse gives 777.
			if (response == null)
				return;

			if (response.Equals ("") || response.Length < 6)
				return;

			if (response.Substring(0,6).Equals ("Error:"))
			{
				try
				{
					errorNumber = System.Int32.Parse (response.Substring (7));
				}
				catch (System.Exception)
				{
					throw new QbStatus(777, "parsing error");
				}

				nativeQBError = MapNativeError (errorNumber, response);

				throw nativeQBError;
			}
		}

		/*
		 * Throws when a point-of-sale response starts with "Error:".
		 */
		private void CheckPosResponse(string response, int severity)
		{

		    int errorNumber;
		    string errorMessage;

		    if (response == null)
			return;

		    if (response.Equals (""))
			return;

		    if (response.Length < 6)
			return;

		    if (response.Substring(0, 6)
			.Equals ("Error:"))
			{
			    errorMessage = "";
			    try
				{
				    // After 'Error:' and one skipped character, the number runs to the next space
				    // and the rest is the message. 'Error: 5 Bad data' throws status 5 with 'Bad
				    // data'; with no space the whole tail is the number and the message is
				    // 'Unknown error.'
				    int space_index = response.IndexOf (" ", 7);
				    if (space_index == -1) {
					errorNumber = System.Int32.Parse
					    (response.Substring(7));
					errorMessage = "Unknown error.";
				    }
				    else {
					errorNumber = System.Int32.Parse
							  (TextUtility.s(response, 7, space_index));
					errorMessage = response.Substring(space_index + 1);
				    }	   
				    // -4 becomes 660 with Processor.LastErrorMessage, and the text shows 660
				    // because errorNumber has already been replaced.
				    if (errorNumber == -4) {
					errorNumber = 660;
					errorMessage =
					    "QBPOS Error: " + errorNumber + " (" + Processor.LastErrorMessage + ").";
				    }

				}
			    catch (System.Exception)
				{
				    throw new QbStatus(777, "parsing error");
				}
			    throw new QbStatus(errorNumber, errorMessage);
			}
		}

	#region Login and Connection method

		/*
		 * Open the connection to QuickBooks, or sign on to QBOE.
		 */
		public void OpenConnection()
		{
		    // Without a ticket, request type 101 opens the desktop or remote connection. With a
		    // ticket, the final session ticket is obtained by desktop sign-on when there is no
		    // preliminary ticket, and otherwise by the HTTP exchange.
		    if (!HasAuthenticationTicket())
		    {
			SendRawRequest (".", 101);
		    }
		    else
		    {
			if (QboeSessionTicket.Equals(""))
			    RequestFinalSessionTicket ();
			else {
			    FetchFinalSessionTicket ();
			}

			if (GetQbxmlVersion().IndexOf("CA")!= -1) {
			    if (GetQbxmlVersion().IndexOf("UK")!= -1) {
				if (GetQbxmlVersion().IndexOf("OZ")!= -1) {
				    if (!IsVersionSupported("3.0")) {
					SetQbxmlVersion("3.0");
				    }
				}
			    }
			}
		    }
		}

		/*
		 * Close the connection to QuickBooks.
		 */
		public void CloseConnection()
		{
			// QBOE sessions have nothing to close. For a remote URL, the QBConnectionTicket entry
			// is also removed from the connection string after the close request.
			if (HasAuthenticationTicket())
				return;
			SendRawRequest (".", 102);
			if (!Url.Equals(""))
		    {
	       		ClearConnectionTicket();
            }
		}

		#endregion
		
		#region Actual Request Processor access, with arguments
		/*
		 * Request to the QuickBooks XMLRP...
		 */
		protected internal string SendRawRequest(string request, int requestType)
		{
			string response;
			// Rejects a nested call with status 732 while another request runs; busy is cleared in
			// finally even when the send or the check throws.
			if (busy)
				throw new QbStatus(732, "Busy interacting with QuickBooks.");
			response = "";
			try
			{
				busy = true;
				// Re-parses the connection string on every request.
				EnsureParsed(false);
				// Route: any QBOE ticket posts to QboePostUrl, an empty Url uses Processor's
				// persistent local session, and otherwise the remote path gets the URL,
				// credentials, timeout and certificate.
				if (HasAuthenticationTicket())
					response = Processor.SendRequest(request, QboePostUrl);
				else if (Url.Equals(""))
					response = Processor.SendPersistentRequest(request, requestType, applicationId, applicationName, companyFile, connectionMode, UserDs, DelayAfterClose, QbxmlVersion);
				else
					response = Processor.SendRequestWithOptions(request, requestType, Url, user, password, base.k, applicationId, applicationName, companyFile, connectionMode, DelayAfterClose, QbxmlVersion, ServerCertificate, useLocalConnection);

				// Error responses become exceptions according to the current mode before the
				// response is returned.
				if (IsQbposMode())
					CheckPosResponse(response, requestType);
				else
					CheckDesktopResponse(response, requestType);
			}
			finally
			{
				busy = false;
			}
			return response;
		}
		#endregion

	#endregion

    #region Fields (private)
	private static nuint HkeyLocalMachine = new System.UIntPtr (2147483650u);
	private static nuint HkeyCurrentUser = new System.UIntPtr (2147483649u);
	private static int KeyAccess = 257;
	private static int ErrorSuccess = 0;
	/// <summary>
	/// Static, so every connection in the process shares it through CreateMessageSetId.
	/// </summary>
	protected internal static int MessageSetCounter = 0;
	#endregion
    }
}
