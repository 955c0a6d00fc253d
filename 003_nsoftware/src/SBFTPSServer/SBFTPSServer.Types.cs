// Written from its callers: the SBFTPSServer unit's types that are in no file of the tree (the unit's interface
// part is absent): the event delegates TElFTPSServer raises, the file-info record its listing/MLST/SIZE/MDTM code fills,
// the data-channel states and the reply-message table. Only the members the callers use.
using System;
using System.Collections.Generic;

namespace SBFTPSServer
{
	public delegate void TSBFTPSServerTransferProgressEvent(object Sender, long Progress, long Total, ref bool Cancel);
	public delegate void TSBFTPSServerUsernameReceivedEvent(object Sender, string Username, ref bool Allow, ref bool NeedsPassword);
	public delegate void TSBFTPSServerCommandReceivedEvent(object Sender, string Command, string Parameters, ref bool Handled);
	public delegate void TSBFTPSServerCommandUnhandledEvent(object Sender, string Command, string Parameters, ref bool Handled);
	public delegate void TSBFTPSServerCommandProcessedEvent(object Sender, string Command, int ReplyCode);
	public delegate void TSBFTPSServerPasswordAuthEvent(object Sender, string Username, string Password, ref bool Allow);
	public delegate void TSBFTPSServerBeforeSendReplyEvent(object Sender, ref int Code, ref string Reply, string Command);
	public delegate void TSBFTPSServerDirectoryRequestEvent(object Sender, ref string Directory, ref int ErrorCode);
	public delegate void TSBFTPSServerRestartTransferRequestEvent(object Sender, long Position, ref bool Success);
	public delegate void TSBFTPSServerDataPortChangeEvent(object Sender, string Address, int Port, ref bool Success);
	public delegate void TSBFTPSServerPassiveModeRequestEvent(object Sender, ref string Address, ref int Port, ref bool Success);
	public delegate void TSBFTPSServerExtPassiveModeRequestEvent(object Sender, string Protocol, ref int Port, ref bool Success);
	public delegate void TSBFTPSServerDataConnectionNeededEvent(object Sender, ref TSBFTPSConnectionStatus Status);
	public delegate void TSBFTPSServerDataConnectionCloseEvent(object Sender);
	public delegate void TSBFTPSServerFileListItemRequestEvent(object Sender, TElFTPSServerFileInfo FileInfo, ref int ErrorCode);
	public delegate void TSBFTPSServerInformationRequestEvent(object Sender, ref string Info);
	public delegate void TSBFTPSServerFileRequestEvent(object Sender, string Path, ref int ErrorCode);
	public delegate void TSBFTPSServerFileAllocateEvent(object Sender, long Size, ref bool Proceed);
	public delegate void TSBFTPSServerFileInfoNeededEvent(object Sender, string Path, TElFTPSServerFileInfo FileInfo, ref int ErrorCode);
	public delegate void TSBFTPSServerFileRenameRequestEvent(object Sender, string OldName, string NewName, ref int ErrorCode);
	public delegate void TSBFTPSServerEstablishSecureConnectionEvent(object Sender, SBSSLServer.TElSSLServer Server);
	public delegate void TSBFTPSServerHostRequestEvent(object Sender, string Host, ref int Code);
	public delegate void TSBFTPSServerSiteCommandEvent(object Sender, string Parameters, ref int Code, ref string Reply);
	public delegate void TSBFTPSServerCertificateValidateEvent(object Sender, SBX509.TElX509Certificate X509Certificate, bool IsDataChannel, ref SBX509.TSBCertificateValidity Validity, ref int Reason);

	/// <summary>The unit's globals the server names unqualified.</summary>
	public class __Global
	{
		/// <summary>The time-limited (trial) build's passive-mode counter: no trial period is granted (refuses, like the other licence checks).</summary>
		public static bool TickCounter()
		{
			return false;
		}
	}

	/// <summary>The FTP server unit's error.</summary>
	public class EElFTPSServerError : SBBaseClasses.ESecureBlackboxError
	{
		public EElFTPSServerError(string AMessage) : base(0, AMessage) { }
		public EElFTPSServerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
	}

	/// <summary>The state of the data channel as the host reports it.</summary>
	public enum TSBFTPSConnectionStatus { fcsDisconnected, fcsPending, fcsConnected }

	public enum TSBFTPSInternalConnectionStatus { fcisNotConnected, fcisPending, fcisConnected, fcisEstablishingSSL, fcisShuttingDownSSL, fcisDisconnected }

	/// <summary>Entry kinds; the order is the FTP listing entry order of SBFTPUtils (unknown, directory, file, link, special, ".", "..").</summary>
	public enum TSBFTPSServerFileType { fstUnknown, fstDirectory, fstFile, fstSymlink, fstSpecial, fstCurrentDirectory, fstParentDirectory }

	/// <summary>
	/// One file or directory as the host describes it. IncludedAttributes is a bit set: 1 size, 2 creation date, 4 type,
	/// 8 modification date, 16 owner/group, 32 Unix permissions (the bits TElFTPSServer tests with AttributeIncluded).
	/// </summary>
	public class TElFTPSServerFileInfo
	{
		public string Name = "";
		public TSBFTPSServerFileType FileType;
		public long Size;
		public DateTime CreationDate;
		public DateTime ModificationDate;
		public string Owner = "";
		public string Group = "";
		public int UnixPermissions;
		public int IncludedAttributes;

		public bool AttributeIncluded(int Attribute)
		{
			return (IncludedAttributes & Attribute) != 0;
		}

		public void Reset()
		{
			Name = ""; Owner = ""; Group = "";
			FileType = TSBFTPSServerFileType.fstUnknown;
			Size = 0; UnixPermissions = 0;
			CreationDate = DateTime.MinValue; ModificationDate = DateTime.MinValue;
		}
	}

	/// <summary>
	/// Reply texts by code, optionally per command ("" is the code's default). Texts may hold the placeholders the
	/// server replaces: %cmd%, %param%, %dir%, %address%.
	/// </summary>
	public class TElFTPSServerMessageTable
	{
		private readonly Dictionary<string, string> FMessages = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public string Greeting = "FTP server ready";

		public TElFTPSServerMessageTable()
		{
			string[] defaults = {
				"110", "Restart marker reply", "120", "Service ready in a few minutes", "125", "Data connection already open; transfer starting",
				"150", "File status okay; about to open data connection", "200", "Command okay", "202", "Command not implemented, superfluous at this site",
				"211", "System status", "212", "Directory status", "213", "File status", "214", "Help message", "215", "UNIX Type: L8",
				"220", "Service ready", "221", "Service closing control connection", "225", "Data connection open; no transfer in progress",
				"226", "Closing data connection; transfer complete", "227", "Entering Passive Mode %address%", "229", "Entering Extended Passive Mode",
				"230", "User logged in, proceed", "234", "Security mechanism accepted", "250", "Requested file action okay, completed",
				"257", "\"%dir%\" is the current directory", "331", "User name okay, need password", "332", "Need account for login",
				"350", "Requested file action pending further information", "421", "Service not available, closing control connection",
				"425", "Can't open data connection", "426", "Connection closed; transfer aborted", "450", "Requested file action not taken",
				"451", "Requested action aborted: local error in processing", "452", "Requested action not taken: insufficient storage space",
				"500", "Syntax error, command unrecognized", "501", "Syntax error in parameters or arguments", "502", "Command not implemented",
				"503", "Bad sequence of commands", "504", "Command not implemented for that parameter", "530", "Not logged in",
				"532", "Need account for storing files", "534", "Request denied for policy reasons", "550", "Requested action not taken: file unavailable",
				"551", "Requested action aborted: page type unknown", "552", "Requested file action aborted: exceeded storage allocation",
				"553", "Requested action not taken: file name not allowed" };
			for (int i = 0; i < defaults.Length; i += 2)
				FMessages[defaults[i]] = defaults[i + 1];
			FMessages["257 MKD"] = "\"%dir%\" created";
		}

		public string GetMessage(int Code, string Command)
		{
			string s;
			if (!string.IsNullOrEmpty(Command) && FMessages.TryGetValue(Code.ToString() + " " + Command, out s))
				return s;
			if (FMessages.TryGetValue(Code.ToString(), out s))
				return s;
			return "";
		}

		public void SetMessage(int Code, string Message, string Command)
		{
			FMessages[string.IsNullOrEmpty(Command) ? Code.ToString() : Code.ToString() + " " + Command] = Message;
		}
	}
}

namespace SBFTPSCommon
{
	// Written from its callers: the members of the absent SBFTPSCommon globals the FTP server calls.
	public class __Global
	{
		public static bool IsWhitespace(byte C)
		{
			return C == 32 || C == 9 || C == 10 || C == 13;
		}

		/// <summary>The RFC 3659 time-val form, YYYYMMDDHHMMSS in UTC.</summary>
		public static string DateTimeToFTPTimeVal(DateTime Value)
		{
			return Value.ToString("yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The ten-character LIST form: 'd' when bit 0x200 is set (the server passes 1023 for a directory without
		/// permissions, 511 for a file), then rwx for owner, group and others.
		/// </summary>
		public static string UnixPermissionsToStringRwx(uint Permissions)
		{
			char[] r = new char[10];
			r[0] = (Permissions & 0x200) != 0 ? 'd' : '-';
			string rwx = "rwx";
			for (int i = 0; i < 9; i++)
				r[i + 1] = (Permissions & (1u << (8 - i))) != 0 ? rwx[i % 3] : '-';
			return new string(r);
		}

		/// <summary>The MLSD "UNIX.mode" fact: the permission bits in octal.</summary>
		public static string UnixPermissionsToStringOct(uint Permissions)
		{
			return System.Convert.ToString(Permissions & 0x1FF, 8).PadLeft(4, '0');
		}
	}
}

namespace SBSSLCommon
{
	// Written from its caller: the error TElFTPSServer raises when no certificate-validation handler is set.
	public class EElSecureServerError : SBBaseClasses.ESecureBlackboxError
	{
		public EElSecureServerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
	}
}
