/*
 * Defines the data objects passed to FTP server event handlers, each a subclass of EventArgs.
 * Every class except the asynchronous-completion one pairs a read-only ConnectionID with details
 * for its event. Code in the same assembly fills the internal backing fields before handing the
 * object out. Public setters exist only on the members a handler may change, such as
 * OperationStatus, Accept, Abort, PSK, Ciphersuite and Directory, and the internal fields let that
 * code read the handler's choice back afterwards.
 */
namespace nsoftware.SecureBlackbox {
  using System;

  /// <summary>
  /// Directory has a public setter, unlike Path in the remove-file class, so a handler can replace
  /// the directory name after the object is built.
  /// </summary>
  public class FTPServerRemoveDirectoryEventArgs : EventArgs {
    /// <summary>
    /// Internal only, with no public accessor, and no property in this class reads it.
    /// </summary>
    internal string Charset;

    /// <summary>
    /// Assigned inside the assembly. The public property has only a getter, so a handler can read
    /// but never change which connection the event belongs to.
    /// </summary>
    internal long _ConnectionID;
    public long ConnectionID {
      get {
        return _ConnectionID;
      }
    }

    internal string _Directory;
    public string Directory {
      get {
        return _Directory;
      }
      set {
        _Directory = value;
      }
    }

    /// <summary>
    /// Any int is stored as given. Nothing here checks or maps the value, so its meaning is defined
    /// entirely outside this class.
    /// </summary>
    internal int _OperationStatus;
    public int OperationStatus {
      get {
        return _OperationStatus;
      }
      set {
        _OperationStatus = value;
      }
    }

  }

  public class FTPServerRemoveFileEventArgs : EventArgs {
    internal string Charset;

    internal long _ConnectionID;
    public long ConnectionID {
      get {
        return _ConnectionID;
      }
    }

    internal string _Path;
    public string Path {
      get {
        return _Path;
      }
    }

    internal int _OperationStatus;
    public int OperationStatus {
      get {
        return _OperationStatus;
      }
      set {
        _OperationStatus = value;
      }
    }

  }

  /// <summary>
  /// OldPath and NewPath are both read-only, so a handler cannot redirect the rename. It can only
  /// report an outcome through OperationStatus.
  /// </summary>
  public class FTPServerRenameFileEventArgs : EventArgs {
    internal string Charset;

    internal long _ConnectionID;
    public long ConnectionID {
      get {
        return _ConnectionID;
      }
    }

    internal string _OldPath;
    public string OldPath {
      get {
        return _OldPath;
      }
    }

    internal string _NewPath;
    public string NewPath {
      get {
        return _NewPath;
      }
    }

    internal int _OperationStatus;
    public int OperationStatus {
      get {
        return _OperationStatus;
      }
      set {
        _OperationStatus = value;
      }
    }

  }

  public class FTPServerRequestAttributesEventArgs : EventArgs {
    internal string Charset;

    internal long _ConnectionID;
    public long ConnectionID {
      get {
        return _ConnectionID;
      }
    }

    internal string _Path;
    public string Path {
      get {
        return _Path;
      }
    }

    internal int _OperationStatus;
    public int OperationStatus {
      get {
        return _OperationStatus;
      }
      set {
        _OperationStatus = value;
      }
    }

  }

  /// <summary>
  /// Accept is a plain bool that defaults to false unless the internal field is assigned first. A
  /// handler that leaves it alone passes on whatever value the field already held.
  /// </summary>
  public class FTPServerTLSCertValidateEventArgs : EventArgs {
    internal string Charset;

    internal long _ConnectionID;
    public long ConnectionID {
      get {
        return _ConnectionID;
      }
    }

    internal bool _Accept;
    public bool Accept {
      get {
        return _Accept;
      }
      set {
        _Accept = value;
      }
    }

  }

  public class FTPServerTLSEstablishedEventArgs : EventArgs {
    internal string Charset;

    internal long _ConnectionID;
    public long ConnectionID {
      get {
        return _ConnectionID;
      }
    }

  }

  /// <summary>
  /// ServerName is read-only, while Abort is writable so the handler can flag the handshake. An
  /// unassigned Abort stays false.
  /// </summary>
  public class FTPServerTLSHandshakeEventArgs : EventArgs {
    internal string Charset;

    internal long _ConnectionID;
    public long ConnectionID {
      get {
        return _ConnectionID;
      }
    }

    internal string _ServerName;
    public string ServerName {
      get {
        return _ServerName;
      }
    }

    internal bool _Abort;
    public bool Abort {
      get {
        return _Abort;
      }
      set {
        _Abort = value;
      }
    }

  }

  /// <summary>
  /// Identity reaches the handler read-only, while PSK and Ciphersuite are writable strings for the
  /// handler to fill in for that identity. Both are null unless assigned on either side.
  /// </summary>
  public class FTPServerTLSPSKEventArgs : EventArgs {
    internal string Charset;

    internal long _ConnectionID;
    public long ConnectionID {
      get {
        return _ConnectionID;
      }
    }

    internal string _Identity;
    public string Identity {
      get {
        return _Identity;
      }
    }

    internal string _PSK;
    public string PSK {
      get {
        return _PSK;
      }
      set {
        _PSK = value;
      }
    }

    internal string _Ciphersuite;
    public string Ciphersuite {
      get {
        return _Ciphersuite;
      }
      set {
        _Ciphersuite = value;
      }
    }

  }

  public class FTPServerTLSShutdownEventArgs : EventArgs {
    internal string Charset;

    internal long _ConnectionID;
    public long ConnectionID {
      get {
        return _ConnectionID;
      }
    }

  }

  public class FTPServerTransferCompletedEventArgs : EventArgs {
    internal string Charset;

    internal long _ConnectionID;
    public long ConnectionID {
      get {
        return _ConnectionID;
      }
    }

    internal int _OperationStatus;
    public int OperationStatus {
      get {
        return _OperationStatus;
      }
      set {
        _OperationStatus = value;
      }
    }

  }

  public class FTPServerUploadBeginEventArgs : EventArgs {
    internal string Charset;

    internal long _ConnectionID;
    public long ConnectionID {
      get {
        return _ConnectionID;
      }
    }

    internal string _Path;
    public string Path {
      get {
        return _Path;
      }
    }

  }

  public class FTPServerUploadEndEventArgs : EventArgs {
    internal string Charset;

    internal long _ConnectionID;
    public long ConnectionID {
      get {
        return _ConnectionID;
      }
    }

    internal string _Path;
    public string Path {
      get {
        return _Path;
      }
    }

  }

  /// <summary>
  /// RestartAt and Append are fixed before the handler runs. OperationStatus is the only member
  /// here a handler can change.
  /// </summary>
  public class FTPServerUploadFileEventArgs : EventArgs {
    internal string Charset;

    internal long _ConnectionID;
    public long ConnectionID {
      get {
        return _ConnectionID;
      }
    }

    internal string _Path;
    public string Path {
      get {
        return _Path;
      }
    }

    internal long _RestartAt;
    public long RestartAt {
      get {
        return _RestartAt;
      }
    }

    internal bool _Append;
    public bool Append {
      get {
        return _Append;
      }
    }

    internal int _OperationStatus;
    public int OperationStatus {
      get {
        return _OperationStatus;
      }
      set {
        _OperationStatus = value;
      }
    }

  }

  /// <summary>
  /// Progress and Total are stored as given, with no check that Progress stays within Total or that
  /// Total is nonzero. For example, Progress 512 and Total 2048 give 512 * 100 / 2048 = 25 percent,
  /// but a Total of 0 would make that division throw.
  /// </summary>
  public class FTPServerUploadProgressEventArgs : EventArgs {
    internal string Charset;

    internal long _ConnectionID;
    public long ConnectionID {
      get {
        return _ConnectionID;
      }
    }

    internal string _Path;
    public string Path {
      get {
        return _Path;
      }
    }

    internal long _Progress;
    public long Progress {
      get {
        return _Progress;
      }
    }

    internal long _Total;
    public long Total {
      get {
        return _Total;
      }
    }

  }

  public class FTPServerWriteFileEventArgs : EventArgs {
    internal string Charset;

    internal long _ConnectionID;
    public long ConnectionID {
      get {
        return _ConnectionID;
      }
    }

    internal int _OperationStatus;
    public int OperationStatus {
      get {
        return _OperationStatus;
      }
      set {
        _OperationStatus = value;
      }
    }

  }

  /// <summary>
  /// Carries no ConnectionID or Charset, only an error code and a description, and both are
  /// read-only to handlers.
  /// </summary>
  public class FTPServerAsyncCompletedEventArgs
    : EventArgs {
    internal int _ErrorCode;
    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }
    internal string _Description;
    public string Description {
      get {
        return _Description;
      }
    }


  }

		}
