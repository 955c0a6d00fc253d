/*
 * Defines the event-argument classes the client component hands to its event handlers, one class
 * per event. Each class has a public Charset field and internal fields that the component's Fire
 * methods fill before raising the event; handlers read them through read-only properties. A few
 * properties (SignedData, Skip, Cancel, Accept, Abort) also have setters, and the matching Fire
 * method copies those back into one-element arrays after the handlers return. That copy-back is
 * how a handler's decision reaches the code that raised the event. No class here validates or
 * copies the values it is given.
 */
namespace nsoftware.SecureBlackbox
{
    #region OnSupercoreIntercept

    /// <summary>
    /// Arguments for OnSupercoreIntercept. FireSupercoreIntercept sets the three internal fields
    /// together, and handlers can only read them.
    /// </summary>
    public class FtpclientSupercoreInterceptEventArgs: System.EventArgs {

			/// <summary>
			/// Public and writable in every class here. The firing method assigns it from obj.IP()
			/// before any handler runs and never reads it afterwards, so a value a handler writes
			/// has no effect.
			/// </summary>
			public string Charset;

      #region OpId Property
			internal int _opId;
			
			public int OpId {
				get { return _opId; }
			}
			
			#endregion
			
			#region Id Property
			internal string _id;
			
			public string Id {
				get { return _id; }
			}
			
			#endregion
			
			#region Object Property
			/// <summary>
			/// Typed as plain object, so handlers must cast it themselves. The firing code stores
			/// the reference it receives without wrapping it.
			/// </summary>
			internal object _obj;
			
			public object Obj {
				get { return _obj; }
			}
			
			#endregion
			
		}

		#endregion

    #region OnControlReceive

    /// <summary>
    /// Carries one line received on the control channel. TextLine has no setter, and
    /// FireControlReceive reads nothing back from these arguments.
    /// </summary>
    public class FtpclientControlReceiveEventArgs: System.EventArgs {

			public string Charset;

      #region TextLine Property
			internal string _TextLine;
			
			public string TextLine {
				get { return _TextLine; }
			}
			
			#endregion
			
		}

		#endregion

		#region OnControlSend

		/// <summary>
		/// Same shape as the receive arguments. FireControlSend fills TextLine and ignores the
		/// object once the handlers return.
		/// </summary>
		public class FtpclientControlSendEventArgs: System.EventArgs {

			public string Charset;

      #region TextLine Property
			internal string _TextLine;
			
			public string TextLine {
				get { return _TextLine; }
			}
			
			#endregion
			
		}

		#endregion

		#region OnError

		/// <summary>
		/// Built by FireError and also by the catch blocks of the other Fire methods, which create
		/// one directly from a wrapped handler exception. On that second path Charset is never
		/// assigned and stays null.
		/// </summary>
		public class FtpclientErrorEventArgs: System.EventArgs {

			public string Charset;

      #region ErrorCode Property
			internal int _ErrorCode;
			
			public int ErrorCode {
				get { return _ErrorCode; }
			}
			
			#endregion
			
			#region Description Property
			internal string _Description;
			
			public string Description {
				get { return _Description; }
			}
			
			#endregion
			
		}

		#endregion

    #region OnExternalSign

    /// <summary>
    /// Only SignedData is settable. FireExternalSign seeds it from signedData[0] and writes the
    /// handler's value back to that slot afterwards.
    /// </summary>
    public class FtpclientExternalSignEventArgs : System.EventArgs
    {

      public string Charset;

      #region OperationId Property
      internal string _OperationId;

      public string OperationId
      {
        get { return _OperationId; }
      }

      #endregion

      #region HashAlgorithm Property
      internal string _HashAlgorithm;

      public string HashAlgorithm
      {
        get { return _HashAlgorithm; }
      }

      #endregion

      #region Pars Property
      internal string _Pars;

      public string Pars
      {
        get { return _Pars; }
      }

      #endregion

      #region Data Property
      internal string _Data;

      public string Data
      {
        get { return _Data; }
      }

      #endregion

      #region SignedData Property
      internal string _SignedData;

      /// <summary>
      /// This setter is the handler's only way to return a result. Whatever value is left here,
      /// even the untouched seed, is copied to signedData[0].
      /// </summary>
      public string SignedData
      {
        get { return _SignedData; }
        set { _SignedData = value; }
      }

      #endregion

    }

    #endregion

    #region OnFileOperation

    /// <summary>
    /// Skip and Cancel start from the caller's array slots. FireFileOperation copies both back
    /// after the handlers, so flags a handler leaves alone keep the caller's original values.
    /// </summary>
    public class FtpclientFileOperationEventArgs : System.EventArgs
    {

      public string Charset;

      #region Operation Property
      internal int _Operation;

      public int Operation
      {
        get { return _Operation; }
      }

      #endregion

      #region RemotePath Property
      internal string _RemotePath;

      public string RemotePath
      {
        get { return _RemotePath; }
      }

      #endregion

      #region LocalPath Property
      internal string _LocalPath;

      public string LocalPath
      {
        get { return _LocalPath; }
      }

      #endregion

      #region Skip Property
      internal bool _Skip;

      /// <summary>
      /// Example: the caller passes skip = {false} and a handler sets Skip = true. After
      /// FireFileOperation returns, skip[0] is true.
      /// </summary>
      public bool Skip
      {
        get { return _Skip; }
        set { _Skip = value; }
      }

      #endregion

      #region Cancel Property
      internal bool _Cancel;

      public bool Cancel
      {
        get { return _Cancel; }
        set { _Cancel = value; }
      }

      #endregion

    }

    #endregion

    #region OnFileOperationResult

    /// <summary>
    /// Only Cancel flows back to the caller. ErrorCode and Comment are read-only values for the
    /// handler to inspect.
    /// </summary>
    public class FtpclientFileOperationResultEventArgs : System.EventArgs
    {

      public string Charset;

      #region Operation Property
      internal int _Operation;

      public int Operation
      {
        get { return _Operation; }
      }

      #endregion

      #region RemotePath Property
      internal string _RemotePath;

      public string RemotePath
      {
        get { return _RemotePath; }
      }

      #endregion

      #region LocalPath Property
      internal string _LocalPath;

      public string LocalPath
      {
        get { return _LocalPath; }
      }

      #endregion

      #region ErrorCode Property
      internal int _ErrorCode;

      public int ErrorCode
      {
        get { return _ErrorCode; }
      }

      #endregion

      #region Comment Property
      internal string _Comment;

      public string Comment
      {
        get { return _Comment; }
      }

      #endregion

      #region Cancel Property
      internal bool _Cancel;

      /// <summary>
      /// Seeded from cancel[0] and copied back by FireFileOperationResult after the handlers run.
      /// </summary>
      public bool Cancel
      {
        get { return _Cancel; }
        set { _Cancel = value; }
      }

      #endregion

    }

    #endregion

    #region OnListEntry

    /// <summary>
    /// One instance is built per reported name and carries only the filename string. The
    /// component's CurrentListEntry property is read separately.
    /// </summary>
    public class FtpclientListEntryEventArgs : System.EventArgs
    {

      public string Charset;

      #region Filename Property
      internal string _Filename;

      public string Filename
      {
        get { return _Filename; }
      }

      #endregion

    }

    #endregion

    #region OnNotification

    /// <summary>
    /// Both values pass through as strings with no parsing. What they mean is decided by whatever
    /// calls FireNotification.
    /// </summary>
    public class FtpclientNotificationEventArgs : System.EventArgs
    {

      public string Charset;

      #region EventID Property
      internal string _EventID;

      public string EventID
      {
        get { return _EventID; }
      }

      #endregion

      #region EventParam Property
      internal string _EventParam;

      public string EventParam
      {
        get { return _EventParam; }
      }

      #endregion

    }

    #endregion

    #region OnProgress

    /// <summary>
    /// Total and Current are 64-bit, so sizes and offsets beyond the int range fit. Cancel is
    /// seeded from cancel[0] and copied back by FireProgress.
    /// </summary>
    public class FtpclientProgressEventArgs : System.EventArgs
    {

      public string Charset;

      #region Total Property
      internal long _Total;

      public long Total
      {
        get { return _Total; }
      }

      #endregion

      #region Current Property
      internal long _Current;

      public long Current
      {
        get { return _Current; }
      }

      #endregion

      #region Cancel Property
      internal bool _Cancel;

      /// <summary>
      /// Example: a handler that sets Cancel = true once Current reaches 500 of a Total of 1000
      /// leaves cancel[0] true when FireProgress returns.
      /// </summary>
      public bool Cancel
      {
        get { return _Cancel; }
        set { _Cancel = value; }
      }

      #endregion

    }

    #endregion

    #region OnTextDataLine

    /// <summary>
    /// Carries one transferred text line. Nothing in it is read back after the handlers return.
    /// </summary>
    public class FtpclientTextDataLineEventArgs : System.EventArgs
    {

      public string Charset;

      #region TextLine Property
      internal string _TextLine;

      public string TextLine
      {
        get { return _TextLine; }
      }

      #endregion

    }

    #endregion

    #region OnTLSCertNeeded

    /// <summary>
    /// Host and CANames are read-only, and FireTLSCertNeeded copies nothing back from these
    /// arguments.
    /// </summary>
    public class FtpclientTLSCertNeededEventArgs : System.EventArgs
    {

      public string Charset;

      #region Host Property
      internal string _Host;

      public string Host
      {
        get { return _Host; }
      }

      #endregion

      #region CANames Property
      internal string _CANames;

      public string CANames
      {
        get { return _CANames; }
      }

      #endregion

    }

    #endregion

    #region OnTLSCertValidate

    /// <summary>
    /// Accept is the only value returned to the caller. It starts from accept[0], so leaving it
    /// alone preserves whatever default the caller passed.
    /// </summary>
    public class FtpclientTLSCertValidateEventArgs : System.EventArgs
    {

      public string Charset;

      #region ServerHost Property
      internal string _ServerHost;

      public string ServerHost
      {
        get { return _ServerHost; }
      }

      #endregion

      #region ServerIP Property
      internal string _ServerIP;

      public string ServerIP
      {
        get { return _ServerIP; }
      }

      #endregion

      #region Accept Property
      internal bool _Accept;

      public bool Accept
      {
        get { return _Accept; }
        set { _Accept = value; }
      }

      #endregion

    }

    #endregion

    #region OnTLSEstablished

    /// <summary>
    /// Abort is seeded from abort[0] and copied back. ConnectionId holds the same array reference
    /// the caller passed in, so changing its elements changes the caller's array.
    /// </summary>
    public class FtpclientTLSEstablishedEventArgs : System.EventArgs
    {

      public string Charset;

      #region Host Property
      internal string _Host;

      public string Host
      {
        get { return _Host; }
      }

      #endregion

      #region Version Property
      internal string _Version;

      public string Version
      {
        get { return _Version; }
      }

      #endregion

      #region Ciphersuite Property
      internal string _Ciphersuite;

      public string Ciphersuite
      {
        get { return _Ciphersuite; }
      }

      #endregion

      #region ConnectionId Property
      internal byte[] _ConnectionId;

      public byte[] ConnectionId
      {
        get { return _ConnectionId; }
      }

      #endregion

      #region Abort Property
      internal bool _Abort;

      public bool Abort
      {
        get { return _Abort; }
        set { _Abort = value; }
      }

      #endregion

    }

    #endregion

    #region OnTLSHandshake

    /// <summary>
    /// Abort is the handler's only output; FireTLSHandshake returns it to abort[0].
    /// </summary>
    public class FtpclientTLSHandshakeEventArgs : System.EventArgs
    {

      public string Charset;

      #region Host Property
      internal string _Host;

      public string Host
      {
        get { return _Host; }
      }

      #endregion

      #region Abort Property
      internal bool _Abort;

      public bool Abort
      {
        get { return _Abort; }
        set { _Abort = value; }
      }

      #endregion

    }

    #endregion

    #region OnTLSPSK

    /// <summary>
    /// Host and Hint are read-only, and FireTLSPSK copies nothing back.
    /// </summary>
    public class FtpclientTLSPSKEventArgs : System.EventArgs
    {

      public string Charset;

      #region Host Property
      internal string _Host;

      public string Host
      {
        get { return _Host; }
      }

      #endregion

      #region Hint Property
      internal string _Hint;

      public string Hint
      {
        get { return _Hint; }
      }

      #endregion

    }

    #endregion

    #region OnTLSShutdown

    /// <summary>
    /// Reports only the host. Handlers have no field through which to influence anything.
    /// </summary>
    public class FtpclientTLSShutdownEventArgs: System.EventArgs {

			public string Charset;

      #region Host Property
			internal string _Host;
			
			public string Host {
				get { return _Host; }
			}
			
			#endregion
			
		}

		#endregion
}
