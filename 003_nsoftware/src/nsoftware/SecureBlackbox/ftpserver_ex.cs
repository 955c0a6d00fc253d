/*
 * Defines the FTP server's exception type and the argument classes that carry data for each server
 * event. Each argument class pairs internal fields, which only code inside the assembly can
 * assign, with public properties. Most properties are get-only. Those with setters (Accept, Allow,
 * Action, OperationStatus, Ignore, Abort, Code, Reply, some Directory properties, PSK, Ciphersuite
 * and one Charset) let an event handler write a value back into the same backing field. Every
 * field is initialised to null, 0 or false, so a field nobody assigns reads as that default.
 */
namespace nsoftware.SecureBlackbox{
using System;
using System.Runtime.Serialization;
using System.Security;
/// <summary>
/// Serializable, together with the protected constructor below, lets the exception be serialized
/// and rebuilt; the class adds no fields of its own, so both paths just defer to
/// SecureBlackboxException.
/// </summary>
[Serializable]
public class SecureBlackboxFtpserverException : SecureBlackboxException
{
	/// <summary>
	/// The three public constructors follow the usual exception pattern (none, message, message
	/// plus inner exception), each forwarding its arguments unchanged to the base class.
	/// </summary>
	public SecureBlackboxFtpserverException(): base() { }
	public SecureBlackboxFtpserverException(string msg): base(msg) { }
	public SecureBlackboxFtpserverException(string msg, Exception e): base(msg, e) { }

	/// <summary>
	/// Called by the serialization machinery; it restores only what the base class wrote, since
	/// this type stores nothing extra.
	/// </summary>
	protected SecureBlackboxFtpserverException(SerializationInfo info, StreamingContext context) : base(info, context) { }

	/// <summary>
	/// The override exists to carry the SecurityCritical attribute; its body adds nothing to info
	/// beyond what the base writes.
	/// </summary>
	[SecurityCritical]
	public override void GetObjectData (SerializationInfo info, StreamingContext context) { base.GetObjectData(info, context); }

	/// <summary>
	/// Internal, so only code in this assembly can build the exception from a sbx220w.zi value; e
	/// goes straight to the matching base constructor.
	/// </summary>
	internal SecureBlackboxFtpserverException(sbx220w.zi e) : base(e) { }
}

#region EventArgsClasses

/// <summary>
/// Unlike the other argument classes, Charset here is a public settable property rather than a bare
/// internal field, while OpId, Id and Obj stay read-only to handlers.
/// </summary>
public class FtpserverSupercoreInterceptEventArgs : EventArgs
{
	internal int _opId = 0;
	public int OpId { get{ return _opId; } }
	/// <summary>
	/// The setter writes into _charset, so any code in the assembly that reads _charset after the
	/// handler returns sees the handler's value.
	/// </summary>
	internal string _charset = null;
	public string Charset {
        get { return _charset; }
        set { _charset = value; }
    }
	internal string _id = null;
	public string Id { get { return _id; } }
	/// <summary>
	/// Obj is typed as object, so a handler has to cast it; if nothing assigns _obj it stays null.
	/// </summary>
	internal object _obj = null;
	public object Obj { get { return _obj; } }
}
/// <summary>
/// Accept arguments carry no ConnectionID, only the remote endpoint, unlike the per-connection
/// classes below.
/// </summary>
public class FtpserverAcceptEventArgs : EventArgs
{
	/// <summary>
	/// In this and every later class Charset is an internal field with no property, so handlers can
	/// neither read nor change it; only code within the assembly reaches it.
	/// </summary>
	internal string Charset = null;
	internal string _RemoteAddress = null;
	public string RemoteAddress { get { return _RemoteAddress; }  }
	internal int _RemotePort = 0;
	public int RemotePort { get { return _RemotePort; }  }
	/// <summary>
	/// _Accept starts as false, so a handler that never sets Accept leaves the value false.
	/// </summary>
	internal bool _Accept = false;
	public bool Accept {
        get { return _Accept; }
        set { _Accept = value; }
    }
}
/// <summary>
/// The After* classes expose OperationStatus as a settable int starting at 0; whatever a handler
/// stores is what _OperationStatus holds once the handler returns.
/// </summary>
public class FtpserverAfterChangeDirectoryEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Directory = null;
	public string Directory { get { return _Directory; }  }
	internal int _OperationStatus = 0;
	public int OperationStatus {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }
}
public class FtpserverAfterCreateDirectoryEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Directory = null;
	public string Directory { get { return _Directory; }  }
	internal int _OperationStatus = 0;
	public int OperationStatus {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }
}
public class FtpserverAfterRemoveDirectoryEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Directory = null;
	public string Directory { get { return _Directory; }  }
	internal int _OperationStatus = 0;
	public int OperationStatus {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }
}
public class FtpserverAfterRemoveFileEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Path = null;
	public string Path { get { return _Path; }  }
	internal int _OperationStatus = 0;
	public int OperationStatus {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }
}
/// <summary>
/// Rename arguments hold both the old and the new path, and both are read-only to the handler; only
/// OperationStatus can be written.
/// </summary>
public class FtpserverAfterRenameFileEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _OldPath = null;
	public string OldPath { get { return _OldPath; }  }
	internal string _NewPath = null;
	public string NewPath { get { return _NewPath; }  }
	internal int _OperationStatus = 0;
	public int OperationStatus {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }
}
public class FtpserverAfterRequestAttributesEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Path = null;
	public string Path { get { return _Path; }  }
	internal int _OperationStatus = 0;
	public int OperationStatus {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }
}
/// <summary>
/// Username and Password are read-only; the handler's only output is Allow, which starts false, so
/// a handler that does nothing leaves it false.
/// </summary>
public class FtpserverAuthAttemptEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Username = null;
	public string Username { get { return _Username; }  }
	internal string _Password = null;
	public string Password { get { return _Password; }  }
	internal bool _Allow = false;
	public bool Allow {
        get { return _Allow; }
        set { _Allow = value; }
    }
}
/// <summary>
/// The Before* classes expose Action, an int starting at 0, as their writable result; these classes
/// define no meaning for particular numbers.
/// </summary>
public class FtpserverBeforeChangeDirectoryEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Directory = null;
	public string Directory { get { return _Directory; }  }
	internal int _Action = 0;
	public int Action {
        get { return _Action; }
        set { _Action = value; }
    }
}
public class FtpserverBeforeCreateDirectoryEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Directory = null;
	public string Directory { get { return _Directory; }  }
	internal int _Action = 0;
	public int Action {
        get { return _Action; }
        set { _Action = value; }
    }
}
/// <summary>
/// RestartAt is a long offset given to the handler read-only; it stays 0 unless set inside the
/// assembly.
/// </summary>
public class FtpserverBeforeDownloadFileEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Path = null;
	public string Path { get { return _Path; }  }
	internal long _RestartAt = 0;
	public long RestartAt { get { return _RestartAt; }  }
	internal int _Action = 0;
	public int Action {
        get { return _Action; }
        set { _Action = value; }
    }
}
public class FtpserverBeforeFindEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Directory = null;
	public string Directory { get { return _Directory; }  }
	internal int _Action = 0;
	public int Action {
        get { return _Action; }
        set { _Action = value; }
    }
}
public class FtpserverBeforeRemoveDirectoryEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Directory = null;
	public string Directory { get { return _Directory; }  }
	internal int _Action = 0;
	public int Action {
        get { return _Action; }
        set { _Action = value; }
    }
}
public class FtpserverBeforeRemoveFileEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Path = null;
	public string Path { get { return _Path; }  }
	internal int _Action = 0;
	public int Action {
        get { return _Action; }
        set { _Action = value; }
    }
}
public class FtpserverBeforeRenameFileEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _OldPath = null;
	public string OldPath { get { return _OldPath; }  }
	internal string _NewPath = null;
	public string NewPath { get { return _NewPath; }  }
	internal int _Action = 0;
	public int Action {
        get { return _Action; }
        set { _Action = value; }
    }
}
public class FtpserverBeforeRequestAttributesEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Path = null;
	public string Path { get { return _Path; }  }
	internal int _Action = 0;
	public int Action {
        get { return _Action; }
        set { _Action = value; }
    }
}
/// <summary>
/// A handler may rewrite both Code and Reply here, while Command stays read-only.
/// </summary>
public class FtpserverBeforeSendReplyEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal int _Code = 0;
	public int Code {
        get { return _Code; }
        set { _Code = value; }
    }
	internal string _Reply = null;
	public string Reply {
        get { return _Reply; }
        set { _Reply = value; }
    }
	internal string _Command = null;
	public string Command { get { return _Command; }  }
}
/// <summary>
/// Upload arguments add a read-only Append flag beside RestartAt; both keep their defaults of false
/// and 0 unless set inside the assembly.
/// </summary>
public class FtpserverBeforeUploadFileEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Path = null;
	public string Path { get { return _Path; }  }
	internal long _RestartAt = 0;
	public long RestartAt { get { return _RestartAt; }  }
	internal bool _Append = false;
	public bool Append { get { return _Append; }  }
	internal int _Action = 0;
	public int Action {
        get { return _Action; }
        set { _Action = value; }
    }
}
/// <summary>
/// Unlike the After* classes, this class and the CreateDirectory, FindInit and RemoveDirectory
/// arguments make Directory settable. A handler can therefore replace the directory string as well
/// as OperationStatus.
/// </summary>
public class FtpserverChangeDirectoryEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Directory = null;
	public string Directory {
        get { return _Directory; }
        set { _Directory = value; }
    }
	internal int _OperationStatus = 0;
	public int OperationStatus {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }
}
/// <summary>
/// Every public property here is get-only, so a handler cannot pass anything back through these
/// arguments.
/// </summary>
public class FtpserverCommandProcessedEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _CurrentDirectory = null;
	public string CurrentDirectory { get { return _CurrentDirectory; }  }
	internal string _Command = null;
	public string Command { get { return _Command; }  }
	internal int _ReplyCode = 0;
	public int ReplyCode { get { return _ReplyCode; }  }
}
/// <summary>
/// Ignore is the only writable member and starts as false; Command and Parameters are read-only
/// strings.
/// </summary>
public class FtpserverCommandReceivedEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Command = null;
	public string Command { get { return _Command; }  }
	internal string _Parameters = null;
	public string Parameters { get { return _Parameters; }  }
	internal bool _Ignore = false;
	public bool Ignore {
        get { return _Ignore; }
        set { _Ignore = value; }
    }
}
/// <summary>
/// Connect reports the port as Port, where the accept arguments use RemotePort; both are int fields
/// starting at 0.
/// </summary>
public class FtpserverConnectEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _RemoteAddress = null;
	public string RemoteAddress { get { return _RemoteAddress; }  }
	internal int _Port = 0;
	public int Port { get { return _Port; }  }
}
public class FtpserverCreateDirectoryEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Directory = null;
	public string Directory {
        get { return _Directory; }
        set { _Directory = value; }
    }
	internal int _OperationStatus = 0;
	public int OperationStatus {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }
}
/// <summary>
/// Disconnect arguments carry only the connection ID and the internal Charset.
/// </summary>
public class FtpserverDisconnectEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
}
/// <summary>
/// DownloadBegin and DownloadEnd have the same shape, a connection ID and a path, both read-only.
/// </summary>
public class FtpserverDownloadBeginEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Path = null;
	public string Path { get { return _Path; }  }
}
public class FtpserverDownloadEndEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Path = null;
	public string Path { get { return _Path; }  }
}
/// <summary>
/// DownloadFile mirrors BeforeDownloadFile (Path, RestartAt) but has a writable OperationStatus
/// instead of Action.
/// </summary>
public class FtpserverDownloadFileEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Path = null;
	public string Path { get { return _Path; }  }
	internal long _RestartAt = 0;
	public long RestartAt { get { return _RestartAt; }  }
	internal int _OperationStatus = 0;
	public int OperationStatus {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }
}
/// <summary>
/// Progress and Total are longs, so counts above the int range fit. Total may be 0 here, so a
/// handler computing a percentage must check it first; for example, Progress 512 of Total 2048
/// gives 512 * 100 / 2048 = 25.
/// </summary>
public class FtpserverDownloadProgressEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Path = null;
	public string Path { get { return _Path; }  }
	internal long _Progress = 0;
	public long Progress { get { return _Progress; }  }
	internal long _Total = 0;
	public long Total { get { return _Total; }  }
}
/// <summary>
/// Error arguments have no ConnectionID; ErrorCode starts at 0 and Description at null.
/// </summary>
public class FtpserverErrorEventArgs : EventArgs
{
	internal string Charset = null;
	internal int _ErrorCode = 0;
	public int ErrorCode { get { return _ErrorCode; }  }
	internal string _Description = null;
	public string Description { get { return _Description; }  }
}
/// <summary>
/// FindClose and FindNext carry only the connection ID and a settable OperationStatus; FindInit
/// also lets Directory be replaced.
/// </summary>
public class FtpserverFindCloseEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal int _OperationStatus = 0;
	public int OperationStatus {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }
}
public class FtpserverFindInitEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Directory = null;
	public string Directory {
        get { return _Directory; }
        set { _Directory = value; }
    }
	internal int _OperationStatus = 0;
	public int OperationStatus {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }
}
public class FtpserverFindNextEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal int _OperationStatus = 0;
	public int OperationStatus {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }
}
/// <summary>
/// Notification arguments consist of two read-only strings, EventID and EventParam, and no
/// connection ID.
/// </summary>
public class FtpserverNotificationEventArgs : EventArgs
{
	internal string Charset = null;
	internal string _EventID = null;
	public string EventID { get { return _EventID; }  }
	internal string _EventParam = null;
	public string EventParam { get { return _EventParam; }  }
}
/// <summary>
/// Size is an int, unlike the long counts in the progress arguments, and it is read-only to the
/// handler.
/// </summary>
public class FtpserverReadFileEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal int _Size = 0;
	public int Size { get { return _Size; }  }
	internal int _OperationStatus = 0;
	public int OperationStatus {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }
}
public class FtpserverRemoveDirectoryEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Directory = null;
	public string Directory {
        get { return _Directory; }
        set { _Directory = value; }
    }
	internal int _OperationStatus = 0;
	public int OperationStatus {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }
}
/// <summary>
/// RemoveFile keeps Path read-only, unlike the directory classes whose Directory can be replaced.
/// </summary>
public class FtpserverRemoveFileEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Path = null;
	public string Path { get { return _Path; }  }
	internal int _OperationStatus = 0;
	public int OperationStatus {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }
}
public class FtpserverRenameFileEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _OldPath = null;
	public string OldPath { get { return _OldPath; }  }
	internal string _NewPath = null;
	public string NewPath { get { return _NewPath; }  }
	internal int _OperationStatus = 0;
	public int OperationStatus {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }
}
/// <summary>
/// RequestAttributes matches AfterRequestAttributes field for field: read-only Path, settable
/// OperationStatus.
/// </summary>
public class FtpserverRequestAttributesEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Path = null;
	public string Path { get { return _Path; }  }
	internal int _OperationStatus = 0;
	public int OperationStatus {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }
}
/// <summary>
/// Only Accept can be written, and it starts as false, so a handler that does not set it leaves it
/// false.
/// </summary>
public class FtpserverTLSCertValidateEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal bool _Accept = false;
	public bool Accept {
        get { return _Accept; }
        set { _Accept = value; }
    }
}
public class FtpserverTLSEstablishedEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
}
/// <summary>
/// ServerName is read-only; setting Abort is the handler's only output, and it starts as false.
/// </summary>
public class FtpserverTLSHandshakeEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _ServerName = null;
	public string ServerName { get { return _ServerName; }  }
	internal bool _Abort = false;
	public bool Abort {
        get { return _Abort; }
        set { _Abort = value; }
    }
}
/// <summary>
/// Identity is read-only, while PSK and Ciphersuite can both be replaced by the handler; both start
/// as null.
/// </summary>
public class FtpserverTLSPSKEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Identity = null;
	public string Identity { get { return _Identity; }  }
	internal string _PSK = null;
	public string PSK {
        get { return _PSK; }
        set { _PSK = value; }
    }
	internal string _Ciphersuite = null;
	public string Ciphersuite {
        get { return _Ciphersuite; }
        set { _Ciphersuite = value; }
    }
}
/// <summary>
/// TLSShutdown, like TLSEstablished, carries only the connection ID.
/// </summary>
public class FtpserverTLSShutdownEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
}
/// <summary>
/// TransferCompleted has just the connection ID and a settable OperationStatus starting at 0.
/// </summary>
public class FtpserverTransferCompletedEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal int _OperationStatus = 0;
	public int OperationStatus {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }
}
public class FtpserverUploadBeginEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Path = null;
	public string Path { get { return _Path; }  }
}
public class FtpserverUploadEndEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Path = null;
	public string Path { get { return _Path; }  }
}
/// <summary>
/// UploadFile mirrors BeforeUploadFile (Path, RestartAt, Append) but has a writable OperationStatus
/// instead of Action.
/// </summary>
public class FtpserverUploadFileEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Path = null;
	public string Path { get { return _Path; }  }
	internal long _RestartAt = 0;
	public long RestartAt { get { return _RestartAt; }  }
	internal bool _Append = false;
	public bool Append { get { return _Append; }  }
	internal int _OperationStatus = 0;
	public int OperationStatus {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }
}
/// <summary>
/// Same layout as the download progress arguments: long Progress and Total, both read-only, so the
/// same zero-Total check applies.
/// </summary>
public class FtpserverUploadProgressEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal string _Path = null;
	public string Path { get { return _Path; }  }
	internal long _Progress = 0;
	public long Progress { get { return _Progress; }  }
	internal long _Total = 0;
	public long Total { get { return _Total; }  }
}
/// <summary>
/// WriteFile arguments hold no size or path, only the connection ID and a settable OperationStatus.
/// </summary>
public class FtpserverWriteFileEventArgs : EventArgs
{
	internal string Charset = null;
	internal long _ConnectionID = 0;
	public long ConnectionID { get { return _ConnectionID; }  }
	internal int _OperationStatus = 0;
	public int OperationStatus {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }
}
#endregion // EventArgsClasses
}
