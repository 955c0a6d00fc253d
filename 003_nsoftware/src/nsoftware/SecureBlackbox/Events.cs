using System;
using System.IO;
using System.Drawing;
using System.Drawing.Design;


using System.ComponentModel;
using nsoftware.SecureBlackbox;
using Core;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Details about a notification from the component.
	/// </summary>
	public class FTPServerSupercoreInterceptEventArgs : EventArgs {
		/// <summary>
		/// Unlike the other argument types, this charset is exposed through the public Charset
		/// property below, so a handler can read and replace it.
		/// </summary>
		internal string _charset;
		/// <summary>
		/// A unique ID for this event.
		/// </summary>
		public int OpId { get { return _opId; } }
		/// <summary>
		/// Internal fields can only be assigned inside this assembly, so handlers see OpId as
		/// read-only.
		/// </summary>
		internal int _opId;

		/// <summary>
		/// The ID of this event.
		/// </summary>
		public string Id { get { return _id; } }
		/// <summary>
		/// Read-only to handlers; null until the assembly assigns it.
		/// </summary>
		internal string _id;

		/// <summary>
		/// Object associated with this notification.
		/// </summary>
		public object Obj { get { return _obj; } }
		/// <summary>
		/// Typed as object, so a handler must cast it to use anything beyond object members.
		/// </summary>
		internal object _obj;

		/// <summary>
		/// The only public setter on this type, and the one place a handler can change the args.
		/// </summary>
		public string Charset { get { return _charset; } set { _charset = value; } }

		/// <summary>
		/// Creates a new FTPServerSupercoreInterceptEventArgs.
		/// </summary>
		public FTPServerSupercoreInterceptEventArgs() {
		}
	}

	/// <summary>
	/// Details about an incoming connection.
	/// </summary>
	public class FTPServerAcceptEventArgs : EventArgs {
		/// <summary>
		/// Internal and not exposed by any property here, so handlers never see it.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The IP address that the client is connecting from.
		/// </summary>
		public string RemoteAddress { get { return _RemoteAddress; } }
		/// <summary>
		/// The component fills this before raising the event; handlers cannot change it.
		/// </summary>
		internal string _RemoteAddress;

		/// <summary>
		/// The port that the client has supplied to use for the data connection.
		/// </summary>
		public int RemotePort { get { return _RemotePort; } }
		/// <summary>
		/// Read-only to handlers; an int holds the full 0 to 65535 port range.
		/// </summary>
		internal int _RemotePort;

		/// <summary>
		/// Set to false to reject the connection.
		/// </summary>
		public bool Accept { get { return _Accept; } set { _Accept = value;} }
		/// <summary>
		/// A bool field defaults to false, so the connection is rejected unless something sets it
		/// to true before or during the handler.
		/// </summary>
		internal bool _Accept;

		/// <summary>
		/// Creates a new FTPServerAcceptEventArgs.
		/// </summary>
		public FTPServerAcceptEventArgs() {
		}
	}

	/// <summary>
	/// Notifies the application about the end of the change directory operation.
	/// </summary>
	public class FTPServerAfterChangeDirectoryEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, not surfaced through any property of this type.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the clientconnection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// A long ID that tells apart events from different client connections on the same server.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// The switched-to directory.
		/// </summary>
		public string Directory { get { return _Directory; } }
		/// <summary>
		/// Read-only because the change has already happened when this event is raised.
		/// </summary>
		internal string _Directory;

		/// <summary>
		/// Specifies the outcome of the operation.
		/// </summary>
		public int OperationStatus { get { return _OperationStatus; } set { _OperationStatus = value;} }
		/// <summary>
		/// The only settable member here; a handler may overwrite the status after the operation.
		/// It starts at 0 unless assigned.
		/// </summary>
		internal int _OperationStatus;

		/// <summary>
		/// Creates a new FTPServerAfterChangeDirectoryEventArgs.
		/// </summary>
		public FTPServerAfterChangeDirectoryEventArgs() {
		}
	}

	/// <summary>
	/// Notifies the application about the end of the create directory operation.
	/// </summary>
	public class FTPServerAfterCreateDirectoryEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the clientconnection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies which client connection asked for the directory.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// The path of the created directory.
		/// </summary>
		public string Directory { get { return _Directory; } }
		/// <summary>
		/// Read-only; it names the directory that was already created.
		/// </summary>
		internal string _Directory;

		/// <summary>
		/// Specifies the outcome of the operation.
		/// </summary>
		public int OperationStatus { get { return _OperationStatus; } set { _OperationStatus = value;} }
		/// <summary>
		/// Settable, so a handler can replace the reported outcome; it defaults to 0.
		/// </summary>
		internal int _OperationStatus;

		/// <summary>
		/// Creates a new FTPServerAfterCreateDirectoryEventArgs.
		/// </summary>
		public FTPServerAfterCreateDirectoryEventArgs() {
		}
	}

	/// <summary>
	/// Notifies the application about the end of the remove directory operation.
	/// </summary>
	public class FTPServerAfterRemoveDirectoryEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the clientconnection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies the requesting client connection.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// The path of the removed directory.
		/// </summary>
		public string Directory { get { return _Directory; } }
		/// <summary>
		/// Read-only; the removal has already run.
		/// </summary>
		internal string _Directory;

		/// <summary>
		/// Specifies the outcome of the operation.
		/// </summary>
		public int OperationStatus { get { return _OperationStatus; } set { _OperationStatus = value;} }
		/// <summary>
		/// Settable outcome for the handler to adjust; it defaults to 0.
		/// </summary>
		internal int _OperationStatus;

		/// <summary>
		/// Creates a new FTPServerAfterRemoveDirectoryEventArgs.
		/// </summary>
		public FTPServerAfterRemoveDirectoryEventArgs() {
		}
	}

	/// <summary>
	/// Notifies the application about the end of the remove file operation.
	/// </summary>
	public class FTPServerAfterRemoveFileEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the clientconnection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies the requesting client connection.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// The path of the removed file.
		/// </summary>
		public string Path { get { return _Path; } }
		/// <summary>
		/// Read-only path of the file that was targeted.
		/// </summary>
		internal string _Path;

		/// <summary>
		/// Specifies the outcome of the operation.
		/// </summary>
		public int OperationStatus { get { return _OperationStatus; } set { _OperationStatus = value;} }
		/// <summary>
		/// Settable outcome; it defaults to 0 unless assigned.
		/// </summary>
		internal int _OperationStatus;

		/// <summary>
		/// Creates a new FTPServerAfterRemoveFileEventArgs.
		/// </summary>
		public FTPServerAfterRemoveFileEventArgs() {
		}
	}

	/// <summary>
	/// Notifies the application about the end of the rename file operation.
	/// </summary>
	public class FTPServerAfterRenameFileEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the clientconnection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies the requesting client connection.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// The name of the file before the rename operation.
		/// </summary>
		public string OldPath { get { return _OldPath; } }
		/// <summary>
		/// The old and new paths are both read-only, because the rename is already done.
		/// </summary>
		internal string _OldPath;

		/// <summary>
		/// The name of the file after the rename operation.
		/// </summary>
		public string NewPath { get { return _NewPath; } }
		/// <summary>
		/// Read-only destination path.
		/// </summary>
		internal string _NewPath;

		/// <summary>
		/// Specifies the outcome of the operation.
		/// </summary>
		public int OperationStatus { get { return _OperationStatus; } set { _OperationStatus = value;} }
		/// <summary>
		/// Settable outcome; it defaults to 0.
		/// </summary>
		internal int _OperationStatus;

		/// <summary>
		/// Creates a new FTPServerAfterRenameFileEventArgs.
		/// </summary>
		public FTPServerAfterRenameFileEventArgs() {
		}
	}

	/// <summary>
	/// Notifies the application about the end of the file attributes request.
	/// </summary>
	public class FTPServerAfterRequestAttributesEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the clientconnection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies the requesting client connection.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// Path of the file or directory.
		/// </summary>
		public string Path { get { return _Path; } }
		/// <summary>
		/// The path may name either a file or a directory.
		/// </summary>
		internal string _Path;

		/// <summary>
		/// Specifies the outcome of the operation.
		/// </summary>
		public int OperationStatus { get { return _OperationStatus; } set { _OperationStatus = value;} }
		/// <summary>
		/// Settable outcome; it defaults to 0.
		/// </summary>
		internal int _OperationStatus;

		/// <summary>
		/// Creates a new FTPServerAfterRequestAttributesEventArgs.
		/// </summary>
		public FTPServerAfterRequestAttributesEventArgs() {
		}
	}

	/// <summary>
	/// Occurs then a client attempts to authenticate itself.
	/// </summary>
	public class FTPServerAuthAttemptEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the clientconnection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Lets a handler tie this login attempt to one client connection.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// The username.
		/// </summary>
		public string Username { get { return _Username; } }
		/// <summary>
		/// Read-only; a handler can inspect the username but not rewrite it.
		/// </summary>
		internal string _Username;

		/// <summary>
		/// The password.
		/// </summary>
		public string Password { get { return _Password; } }
		/// <summary>
		/// Holds the password as a plain string in managed memory for as long as this object lives.
		/// </summary>
		internal string _Password;

		/// <summary>
		/// Set to true to allow the connection, and false to disallow.
		/// </summary>
		public bool Allow { get { return _Allow; } set { _Allow = value;} }
		/// <summary>
		/// A bool field defaults to false, so a login is refused unless it is set to true.
		/// </summary>
		internal bool _Allow;

		/// <summary>
		/// Specify an absolute path as a jail directory of a user.
		/// </summary>
		public string BasePath { get { return _BasePath; } set { _BasePath = value;} }
		/// <summary>
		/// Settable by the handler so each user can get their own jail root; it is null unless
		/// assigned.
		/// </summary>
		internal string _BasePath;

		/// <summary>
		/// Creates a new FTPServerAuthAttemptEventArgs.
		/// </summary>
		public FTPServerAuthAttemptEventArgs() {
		}
	}

	/// <summary>
	/// Notifies the application about the beginning of the change directory operation.
	/// </summary>
	public class FTPServerBeforeChangeDirectoryEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the clientconnection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies the requesting client connection.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// The directory to switch to.
		/// </summary>
		public string Directory { get { return _Directory; } }
		/// <summary>
		/// Read-only; to redirect the change, use Directory on the later ChangeDirectory event,
		/// which is settable.
		/// </summary>
		internal string _Directory;

		/// <summary>
		/// Specifies further action on the file.
		/// </summary>
		public int Action { get { return _Action; } set { _Action = value;} }
		/// <summary>
		/// The handler's decision for the pending operation, as a plain int; it defaults to 0.
		/// </summary>
		internal int _Action;

		/// <summary>
		/// Creates a new FTPServerBeforeChangeDirectoryEventArgs.
		/// </summary>
		public FTPServerBeforeChangeDirectoryEventArgs() {
		}
	}

	/// <summary>
	/// Notifies the application about the beginning of the make directory operation.
	/// </summary>
	public class FTPServerBeforeCreateDirectoryEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the clientconnection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies the requesting client connection.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// Path of the directory to create.
		/// </summary>
		public string Directory { get { return _Directory; } }
		/// <summary>
		/// Read-only target; the handler can only influence the result through Action.
		/// </summary>
		internal string _Directory;

		/// <summary>
		/// Specifies further action on the file.
		/// </summary>
		public int Action { get { return _Action; } set { _Action = value;} }
		/// <summary>
		/// The handler's decision as an int; it defaults to 0.
		/// </summary>
		internal int _Action;

		/// <summary>
		/// Creates a new FTPServerBeforeCreateDirectoryEventArgs.
		/// </summary>
		public FTPServerBeforeCreateDirectoryEventArgs() {
		}
	}

	/// <summary>
	/// Notifies the application about the beginning of the transfer (download) operation.
	/// </summary>
	public class FTPServerBeforeDownloadFileEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the clientconnection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies the requesting client connection.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// The path of the file to download.
		/// </summary>
		public string Path { get { return _Path; } }
		/// <summary>
		/// Read-only path that the client asked for.
		/// </summary>
		internal string _Path;

		/// <summary>
		/// Specifies the restart position of the file to download.
		/// </summary>
		public long RestartAt { get { return _RestartAt; } }
		/// <summary>
		/// A long offset, so restart points beyond 2 GB fit; read-only to handlers.
		/// </summary>
		internal long _RestartAt;

		/// <summary>
		/// Specifies further action on the file.
		/// </summary>
		public int Action { get { return _Action; } set { _Action = value;} }
		/// <summary>
		/// The handler's decision as an int; it defaults to 0.
		/// </summary>
		internal int _Action;

		/// <summary>
		/// Creates a new FTPServerBeforeDownloadFileEventArgs.
		/// </summary>
		public FTPServerBeforeDownloadFileEventArgs() {
		}
	}

	/// <summary>
	/// Notifies the application about the beginning of the directory listing operation.
	/// </summary>
	public class FTPServerBeforeFindEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the clientconnection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies the requesting client connection.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// The directory to list.
		/// </summary>
		public string Directory { get { return _Directory; } }
		/// <summary>
		/// Read-only; FindInit carries a settable Directory if the listing target must change.
		/// </summary>
		internal string _Directory;

		/// <summary>
		/// Specifies further action on the file.
		/// </summary>
		public int Action { get { return _Action; } set { _Action = value;} }
		/// <summary>
		/// The handler's decision as an int; it defaults to 0.
		/// </summary>
		internal int _Action;

		/// <summary>
		/// Creates a new FTPServerBeforeFindEventArgs.
		/// </summary>
		public FTPServerBeforeFindEventArgs() {
		}
	}

	/// <summary>
	/// Notifies the application about the beginning of the remove directory operation.
	/// </summary>
	public class FTPServerBeforeRemoveDirectoryEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the clientconnection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies the requesting client connection.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// Path of the directory to remove.
		/// </summary>
		public string Directory { get { return _Directory; } }
		/// <summary>
		/// Read-only target directory.
		/// </summary>
		internal string _Directory;

		/// <summary>
		/// Specifies further action on the file.
		/// </summary>
		public int Action { get { return _Action; } set { _Action = value;} }
		/// <summary>
		/// The handler's decision as an int; it defaults to 0.
		/// </summary>
		internal int _Action;

		/// <summary>
		/// Creates a new FTPServerBeforeRemoveDirectoryEventArgs.
		/// </summary>
		public FTPServerBeforeRemoveDirectoryEventArgs() {
		}
	}

	/// <summary>
	/// Notifies the application about the beginning of the remove file operation.
	/// </summary>
	public class FTPServerBeforeRemoveFileEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the clientconnection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies the requesting client connection.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// The path of the file to remove.
		/// </summary>
		public string Path { get { return _Path; } }
		/// <summary>
		/// Read-only target file.
		/// </summary>
		internal string _Path;

		/// <summary>
		/// Specifies further action on the file.
		/// </summary>
		public int Action { get { return _Action; } set { _Action = value;} }
		/// <summary>
		/// The handler's decision as an int; it defaults to 0.
		/// </summary>
		internal int _Action;

		/// <summary>
		/// Creates a new FTPServerBeforeRemoveFileEventArgs.
		/// </summary>
		public FTPServerBeforeRemoveFileEventArgs() {
		}
	}

	/// <summary>
	/// Notifies the application about the beginning of the rename file operation.
	/// </summary>
	public class FTPServerBeforeRenameFileEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the clientconnection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies the requesting client connection.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// The old name of the file.
		/// </summary>
		public string OldPath { get { return _OldPath; } }
		/// <summary>
		/// Read-only source path.
		/// </summary>
		internal string _OldPath;

		/// <summary>
		/// The new name of the file.
		/// </summary>
		public string NewPath { get { return _NewPath; } }
		/// <summary>
		/// Read-only destination path; the handler cannot redirect it here.
		/// </summary>
		internal string _NewPath;

		/// <summary>
		/// Specifies further action on the file.
		/// </summary>
		public int Action { get { return _Action; } set { _Action = value;} }
		/// <summary>
		/// The handler's decision as an int; it defaults to 0.
		/// </summary>
		internal int _Action;

		/// <summary>
		/// Creates a new FTPServerBeforeRenameFileEventArgs.
		/// </summary>
		public FTPServerBeforeRenameFileEventArgs() {
		}
	}

	/// <summary>
	/// Notifies the application about the beginning of the file attributes request.
	/// </summary>
	public class FTPServerBeforeRequestAttributesEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the clientconnection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies the requesting client connection.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// Path of the file or directory.
		/// </summary>
		public string Path { get { return _Path; } }
		/// <summary>
		/// The path may name either a file or a directory.
		/// </summary>
		internal string _Path;

		/// <summary>
		/// Specifies further action on the file.
		/// </summary>
		public int Action { get { return _Action; } set { _Action = value;} }
		/// <summary>
		/// The handler's decision as an int; it defaults to 0.
		/// </summary>
		internal int _Action;

		/// <summary>
		/// Creates a new FTPServerBeforeRequestAttributesEventArgs.
		/// </summary>
		public FTPServerBeforeRequestAttributesEventArgs() {
		}
	}

	/// <summary>
	/// Fires just before a reply is sent to the client.
	/// </summary>
	public class FTPServerBeforeSendReplyEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the clientconnection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies the client connection that will receive the reply.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// The numeric reply code.
		/// </summary>
		public int Code { get { return _Code; } set { _Code = value;} }
		/// <summary>
		/// Settable, so a handler can rewrite the numeric reply code before it is sent.
		/// </summary>
		internal int _Code;

		/// <summary>
		/// The text reply.
		/// </summary>
		public string Reply { get { return _Reply; } set { _Reply = value;} }
		/// <summary>
		/// Settable, so a handler can replace the reply text; keep it consistent with Code.
		/// </summary>
		internal string _Reply;

		/// <summary>
		/// The command that comprised the reply.
		/// </summary>
		public string Command { get { return _Command; } }
		/// <summary>
		/// Read-only, because the command that produced the reply cannot be changed at this point.
		/// </summary>
		internal string _Command;

		/// <summary>
		/// Creates a new FTPServerBeforeSendReplyEventArgs.
		/// </summary>
		public FTPServerBeforeSendReplyEventArgs() {
		}
	}

	/// <summary>
	/// Notifies the application about the beginning of the transfer (upload) operation.
	/// </summary>
	public class FTPServerBeforeUploadFileEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the clientconnection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies the requesting client connection.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// The path of the file to upload.
		/// </summary>
		public string Path { get { return _Path; } }
		/// <summary>
		/// Read-only destination path.
		/// </summary>
		internal string _Path;

		/// <summary>
		/// Specifies the restart position from which the file is being uploaded.
		/// </summary>
		public long RestartAt { get { return _RestartAt; } }
		/// <summary>
		/// A long offset, so resumes beyond 2 GB fit; read-only to handlers.
		/// </summary>
		internal long _RestartAt;

		/// <summary>
		/// Specifies whether the file is being appended to or overwritten.
		/// </summary>
		public bool Append { get { return _Append; } }
		/// <summary>
		/// Read-only flag that separates append from overwrite; it defaults to false.
		/// </summary>
		internal bool _Append;

		/// <summary>
		/// Specifies further action on the file.
		/// </summary>
		public int Action { get { return _Action; } set { _Action = value;} }
		/// <summary>
		/// The handler's decision as an int; it defaults to 0.
		/// </summary>
		internal int _Action;

		/// <summary>
		/// Creates a new FTPServerBeforeUploadFileEventArgs.
		/// </summary>
		public FTPServerBeforeUploadFileEventArgs() {
		}
	}

	/// <summary>
	/// Notifies the application about the change directory operation.
	/// </summary>
	public class FTPServerChangeDirectoryEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the clientconnection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies the requesting client connection.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// The path of the directory to switch to.
		/// </summary>
		public string Directory { get { return _Directory; } set { _Directory = value;} }
		/// <summary>
		/// Settable, unlike on the Before and After variants, so a handler can substitute the
		/// directory to switch to.
		/// </summary>
		internal string _Directory;

		/// <summary>
		/// Specifies the action taken on the event.
		/// </summary>
		public int OperationStatus { get { return _OperationStatus; } set { _OperationStatus = value;} }
		/// <summary>
		/// Settable status reporting the handler's result; it defaults to 0.
		/// </summary>
		internal int _OperationStatus;

		/// <summary>
		/// Creates a new FTPServerChangeDirectoryEventArgs.
		/// </summary>
		public FTPServerChangeDirectoryEventArgs() {
		}
	}

	/// <summary>
	/// Fires when an FTP command is successfully processed.
	/// </summary>
	public class FTPServerCommandProcessedEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the clientconnection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies the connection that sent the command.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// The current directory.
		/// </summary>
		public string CurrentDirectory { get { return _CurrentDirectory; } }
		/// <summary>
		/// The connection's working directory as it was after the command.
		/// </summary>
		internal string _CurrentDirectory;

		/// <summary>
		/// The FTP command.
		/// </summary>
		public string Command { get { return _Command; } }
		/// <summary>
		/// Read-only; every member of this type is informational.
		/// </summary>
		internal string _Command;

		/// <summary>
		/// The FTP reply code to this command.
		/// </summary>
		public int ReplyCode { get { return _ReplyCode; } }
		/// <summary>
		/// The reply code already chosen; it cannot be changed from this event.
		/// </summary>
		internal int _ReplyCode;

		/// <summary>
		/// Creates a new FTPServerCommandProcessedEventArgs.
		/// </summary>
		public FTPServerCommandProcessedEventArgs() {
		}
	}

	/// <summary>
	/// Notifies the application about a new command received. It is called when a command has been received, but before it is actually executed.
	/// </summary>
	public class FTPServerCommandReceivedEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the clientconnection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies the connection that sent the command.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// The command.
		/// </summary>
		public string Command { get { return _Command; } }
		/// <summary>
		/// The command is carried separately from its parameters.
		/// </summary>
		internal string _Command;

		/// <summary>
		/// The parameters of the command.
		/// </summary>
		public string Parameters { get { return _Parameters; } }
		/// <summary>
		/// The raw parameter text; it is read-only.
		/// </summary>
		internal string _Parameters;

		/// <summary>
		/// Specifies whether to ignore (discard) the command.
		/// </summary>
		public bool Ignore { get { return _Ignore; } set { _Ignore = value;} }
		/// <summary>
		/// A bool field defaults to false, so the command is processed unless a handler sets this
		/// to true.
		/// </summary>
		internal bool _Ignore;

		/// <summary>
		/// Creates a new FTPServerCommandReceivedEventArgs.
		/// </summary>
		public FTPServerCommandReceivedEventArgs() {
		}
	}

	/// <summary>
	/// Notifies the application about a new connection.
	/// </summary>
	public class FTPServerConnectEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the clientconnection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// This ID is the one that later events for this client carry.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// The IP address that the client is connecting from.
		/// </summary>
		public string RemoteAddress { get { return _RemoteAddress; } }
		/// <summary>
		/// Read-only client address as text.
		/// </summary>
		internal string _RemoteAddress;

		/// <summary>
		/// The port that the client has supplied to use for the data connection.
		/// </summary>
		public int Port { get { return _Port; } }
		/// <summary>
		/// Read-only port number; it fits in an int.
		/// </summary>
		internal int _Port;

		/// <summary>
		/// Creates a new FTPServerConnectEventArgs.
		/// </summary>
		public FTPServerConnectEventArgs() {
		}
	}

	/// <summary>
	/// Notifies the application about the create directory operation.
	/// </summary>
	public class FTPServerCreateDirectoryEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the clientconnection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies the requesting client connection.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// The path of the directory to create.
		/// </summary>
		public string Directory { get { return _Directory; } set { _Directory = value;} }
		/// <summary>
		/// Settable, so a handler can substitute the path that is actually created.
		/// </summary>
		internal string _Directory;

		/// <summary>
		/// Specifies the action taken on the event.
		/// </summary>
		public int OperationStatus { get { return _OperationStatus; } set { _OperationStatus = value;} }
		/// <summary>
		/// Settable status reporting the handler's result; it defaults to 0.
		/// </summary>
		internal int _OperationStatus;

		/// <summary>
		/// Creates a new FTPServerCreateDirectoryEventArgs.
		/// </summary>
		public FTPServerCreateDirectoryEventArgs() {
		}
	}

	/// <summary>
	/// Notifies the application about a disconnection.
	/// </summary>
	public class FTPServerDisconnectEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the client connection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// The only data carried here; the ID matches the one given in the Connect event args.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// Creates a new FTPServerDisconnectEventArgs.
		/// </summary>
		public FTPServerDisconnectEventArgs() {
		}
	}

	/// <summary>
	/// Notifies the application when a download task begins.
	/// </summary>
	public class FTPServerDownloadBeginEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the client connection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies the downloading connection.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// The path of the file transfered.
		/// </summary>
		public string Path { get { return _Path; } }
		/// <summary>
		/// Read-only path of the file being sent.
		/// </summary>
		internal string _Path;

		/// <summary>
		/// Creates a new FTPServerDownloadBeginEventArgs.
		/// </summary>
		public FTPServerDownloadBeginEventArgs() {
		}
	}

	/// <summary>
	/// Notifies the application after a download task is complete.
	/// </summary>
	public class FTPServerDownloadEndEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the client connection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies the downloading connection.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// The path of the file transfered.
		/// </summary>
		public string Path { get { return _Path; } }
		/// <summary>
		/// Read-only path of the file that was sent.
		/// </summary>
		internal string _Path;

		/// <summary>
		/// Creates a new FTPServerDownloadEndEventArgs.
		/// </summary>
		public FTPServerDownloadEndEventArgs() {
		}
	}

	/// <summary>
	/// Notifies the application about the transfer (download) operation.
	/// </summary>
	public class FTPServerDownloadFileEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the client connection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies the downloading connection.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// The path of the file to download.
		/// </summary>
		public string Path { get { return _Path; } }
		/// <summary>
		/// Read-only requested path.
		/// </summary>
		internal string _Path;

		/// <summary>
		/// Specifies the restart position of the file to download.
		/// </summary>
		public long RestartAt { get { return _RestartAt; } }
		/// <summary>
		/// The byte offset at which the download resumes; a long, so it is not capped at 2 GB.
		/// </summary>
		internal long _RestartAt;

		/// <summary>
		/// Specifies the action taken on the event.
		/// </summary>
		public int OperationStatus { get { return _OperationStatus; } set { _OperationStatus = value;} }
		/// <summary>
		/// Settable status reporting the handler's result; it defaults to 0.
		/// </summary>
		internal int _OperationStatus;

		/// <summary>
		/// Creates a new FTPServerDownloadFileEventArgs.
		/// </summary>
		public FTPServerDownloadFileEventArgs() {
		}
	}

	/// <summary>
	/// Carries progress figures for one download; every member is read-only.
	/// </summary>
	public class FTPServerDownloadProgressEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the client connection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies the downloading connection.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// The path of the file currently being downloaded.
		/// </summary>
		public string Path { get { return _Path; } }
		/// <summary>
		/// Path of the file in transfer.
		/// </summary>
		internal string _Path;

		/// <summary>
		/// The number of bytes downloaded.
		/// </summary>
		public long Progress { get { return _Progress; } }
		/// <summary>
		/// Bytes sent so far, as a long.
		/// </summary>
		internal long _Progress;

		/// <summary>
		/// The total number of bytes to download if known.
		/// </summary>
		public long Total { get { return _Total; } }
		/// <summary>
		/// When Total is known, a fraction is Progress divided by Total, for example 512 of 2048
		/// gives 25 percent; guard against a zero Total before dividing.
		/// </summary>
		internal long _Total;

		/// <summary>
		/// Creates a new FTPServerDownloadProgressEventArgs.
		/// </summary>
		public FTPServerDownloadProgressEventArgs() {
		}
	}

	/// <summary>
	/// Information about errors during processing.
	/// </summary>
	public class FTPServerErrorEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the clientconnection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies the affected connection.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// The error code.
		/// </summary>
		public int ErrorCode { get { return _ErrorCode; } }
		/// <summary>
		/// A numeric code; the Description member carries the text.
		/// </summary>
		internal int _ErrorCode;

		/// <summary>
		/// True if the error occurred before transition between unprotected and secure communications (AUTH TLS command), otherwise False.
		/// </summary>
		public bool Fatal { get { return _Fatal; } }
		/// <summary>
		/// Read-only; it marks errors that came before the switch to secure communication.
		/// </summary>
		internal bool _Fatal;

		/// <summary>
		/// True if the error has been received from the remote side, otherwise False.
		/// </summary>
		public bool Remote { get { return _Remote; } }
		/// <summary>
		/// Separates errors reported by the peer from errors raised locally.
		/// </summary>
		internal bool _Remote;

		/// <summary>
		/// A description of the error.
		/// </summary>
		public string Description { get { return _Description; } }
		/// <summary>
		/// Human-readable text that goes with ErrorCode.
		/// </summary>
		internal string _Description;

		/// <summary>
		/// Creates a new FTPServerErrorEventArgs.
		/// </summary>
		public FTPServerErrorEventArgs() {
		}
	}

	/// <summary>
	/// Fires when the server requires an external signature.
	/// </summary>
	public class FTPServerExternalSignEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the clientconnection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies the connection whose handshake needs the signature.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// The ID of the operation that has to be performed.
		/// </summary>
		public string OperationId { get { return _OperationId; } }
		/// <summary>
		/// Read-only token naming the operation to perform.
		/// </summary>
		internal string _OperationId;

		/// <summary>
		/// The hash algorithm, in TBB format (e.g. SHA1).
		/// </summary>
		public string HashAlgorithm { get { return _HashAlgorithm; } }
		/// <summary>
		/// A hash algorithm name such as SHA1.
		/// </summary>
		internal string _HashAlgorithm;

		/// <summary>
		/// The public key algorithm and up to two parameters, in TBB format (e.g. RSA, PKCSv15, MD5).
		/// </summary>
		public string Pars { get { return _Pars; } }
		/// <summary>
		/// Up to three comma-separated items: the key algorithm, then optional parameters.
		/// </summary>
		internal string _Pars;

		/// <summary>
		/// Either the hash value of the data to sign (in Base64 encoding) or the DER-encoded DigestInfo (in Base64 encoding).
		/// </summary>
		public string Data { get { return _Data; } }
		/// <summary>
		/// Base64 text, either a raw hash or a DER DigestInfo; the handler must sign whichever form
		/// is given.
		/// </summary>
		internal string _Data;

		/// <summary>
		/// Contains the signed value (in Base64 encoding).
		/// </summary>
		public string SignedData { get { return _SignedData; } set { _SignedData = value;} }
		/// <summary>
		/// The handler's output, Base64 encoded; it stays null if nothing is assigned.
		/// </summary>
		internal string _SignedData;

		/// <summary>
		/// Creates a new FTPServerExternalSignEventArgs.
		/// </summary>
		public FTPServerExternalSignEventArgs() {
		}
	}

	/// <summary>
	/// Notifies the application about the closing of a directory listing operation.
	/// </summary>
	public class FTPServerFindCloseEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the clientconnection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies the connection whose listing ends.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// Specifies the action taken on the event.
		/// </summary>
		public int OperationStatus { get { return _OperationStatus; } set { _OperationStatus = value;} }
		/// <summary>
		/// Settable status for closing the listing; it defaults to 0.
		/// </summary>
		internal int _OperationStatus;

		/// <summary>
		/// Creates a new FTPServerFindCloseEventArgs.
		/// </summary>
		public FTPServerFindCloseEventArgs() {
		}
	}

	/// <summary>
	/// Notifies the application about the beginning of a directory listing operation.
	/// </summary>
	public class FTPServerFindInitEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the clientconnection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies the listing connection.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// The path of the directory to open.
		/// </summary>
		public string Directory { get { return _Directory; } set { _Directory = value;} }
		/// <summary>
		/// Settable, so a handler can substitute the directory that is opened.
		/// </summary>
		internal string _Directory;

		/// <summary>
		/// Specifies the action taken on the event.
		/// </summary>
		public int OperationStatus { get { return _OperationStatus; } set { _OperationStatus = value;} }
		/// <summary>
		/// Settable status reporting the handler's result; it defaults to 0.
		/// </summary>
		internal int _OperationStatus;

		/// <summary>
		/// Creates a new FTPServerFindInitEventArgs.
		/// </summary>
		public FTPServerFindInitEventArgs() {
		}
	}

	/// <summary>
	/// Notifies the application about next file in a directory listing operation.
	/// </summary>
	public class FTPServerFindNextEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the clientconnection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies the listing connection.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// Specifies the action taken on the event.
		/// </summary>
		public int OperationStatus { get { return _OperationStatus; } set { _OperationStatus = value;} }
		/// <summary>
		/// The only output here; this type carries no entry data.
		/// </summary>
		internal int _OperationStatus;

		/// <summary>
		/// Creates a new FTPServerFindNextEventArgs.
		/// </summary>
		public FTPServerFindNextEventArgs() {
		}
	}

	/// <summary>
	/// Details about a notification from the component.
	/// </summary>
	public class FTPServerNotificationEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// ID describing notification type.
		/// </summary>
		public string EventID { get { return _EventID; } }
		/// <summary>
		/// A string identifier for the notification type.
		/// </summary>
		internal string _EventID;

		/// <summary>
		/// Parameters associated with the notification.
		/// </summary>
		public string EventParam { get { return _EventParam; } }
		/// <summary>
		/// Free-form text whose meaning depends on EventID.
		/// </summary>
		internal string _EventParam;

		/// <summary>
		/// Creates a new FTPServerNotificationEventArgs.
		/// </summary>
		public FTPServerNotificationEventArgs() {
		}
	}

	/// <summary>
	/// Notifies the application about the receiving data operation.
	/// </summary>
	public class FTPServerReadFileEventArgs : EventArgs {
		/// <summary>
		/// Internal charset, hidden from handlers.
		/// </summary>
		internal string Charset;
		/// <summary>
		/// The ID of the client connection that has triggered the event.
		/// </summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>
		/// Identifies the connection whose data is being received.
		/// </summary>
		internal long _ConnectionID;

		/// <summary>
		/// Size of bytes that are being received.
		/// </summary>
		public int Size { get { return _Size; } }
		/// <summary>
		/// A byte count held in an int, so one event covers at most int.MaxValue bytes.
		/// </summary>
		internal int _Size;

		/// <summary>
		/// Specifies the action taken on the event.
		/// </summary>
		public int OperationStatus { get { return _OperationStatus; } set { _OperationStatus = value;} }
		/// <summary>
		/// Settable status reporting the handler's result; it defaults to 0.
		/// </summary>
		internal int _OperationStatus;

		/// <summary>
		/// Creates a new FTPServerReadFileEventArgs.
		/// </summary>
		public FTPServerReadFileEventArgs() {
		}
	}
}
