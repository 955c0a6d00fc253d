/*
 * Wraps an asynchronous SOAP engine in a designer-friendly component. Property accessors and async
 * methods forward to the engine held in obj and rethrow its MailException as IPWorksException. The
 * engine calls back into the public Fire methods to raise this component's events. Apart from the
 * keys Config answers locally, each async method runs the same sequence: reject a disposed
 * instance, confirm the runtime license once, wait on the shared objLock, install the caller's
 * cancellation token on the engine for the call, then restore CancellationToken.None. Event
 * dispatch uses the same lock's active counter, can marshal handlers onto InvokeThrough, and turns
 * a handler failure into an Error event plus an error stored on the engine. The constructor links
 * lock, event runner and engine to each other, applies default settings and then chooses a license
 * path.
 */
namespace nsoftware.@async.IPWorks {
  using System;
  using System.ComponentModel;
  using System.ComponentModel.Design;
  using System.Runtime.InteropServices;
  using System.Threading;
  using System.Threading.Tasks;
  using TlsHandshake;
  using Common;
  using SoapClient = TlsHandshake.AsyncSoapEngine;
  using SOAPParamList = nsoftware.IPWorks.SOAPParamList;
  using Proxy = nsoftware.IPWorks.Proxy;
  using ProxySettings = CertificateTools.ProxyConfiguration;
  using XMLAttributeList = nsoftware.IPWorks.XMLAttributeList;
  using XMLElementList = nsoftware.IPWorks.XMLElementList;
  using HTTPCookieList = nsoftware.IPWorks.HTTPCookieList;
  using XMLNamespaceList = nsoftware.IPWorks.XMLNamespaceList;

  /// <summary>
  /// DefaultEvent makes OnTransfer the designer's default event. LicenseProvider names the provider
  /// that LicenseManager.Validate consults in the constructor when no runtime key is passed.
  /// </summary>
  [DefaultEvent("OnTransfer")]
  [LicenseProvider(typeof(SOAPExtraValues))]
    
  public class SOAP : System.ComponentModel.Component, TlsHandshake.IIPWorksComponent, TlsHandshake.ISslEvents {

    /// <summary>
    /// Engine that does the actual SOAP and HTTP work; every property and method forwards to it.
    /// MyDispose disposes it but leaves the field assigned, so the async methods test the disposed
    /// flag before the null check.
    /// </summary>
    private SoapClient obj;
    /// <summary>
    /// Event runner built around objLock and given to the engine at construction; its Context is
    /// pointed back at the engine once the engine exists.
    /// </summary>
    private EventCallRunner syncObj;
    /// <summary>
    /// Set by Dispose. Checked at the start of each async method, and again in each finally block
    /// before the engine's cancellation token is reset.
    /// </summary>
    private bool disposed;
    /// <summary>
    /// True once the runtime key has passed validation, or when license checking is skipped;
    /// RTKCheck validates only while it is false.
    /// </summary>
    private bool rtk_pass;
    /// <summary>
    /// License returned by LicenseManager.Validate on the default construction path. MyDispose
    /// disposes and clears it; it stays null on the other paths.
    /// </summary>
    private License lob;
    /// <summary>
    /// Backing field for InvokeThrough; InvokeHandler reads it once per handler call.
    /// </summary>
    private System.Threading.SynchronizationContext invoker;

    #region Event Declarations
    /// <summary>
    /// Handlers return a Task so each Fire method can await them one at a time instead of starting
    /// them and moving on.
    /// </summary>
    public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);

    /// <summary>
    /// Raised by the engine through FireConnected; handlers receive the status code and description
    /// of the completed or failed connection.
    /// </summary>
    [Description("Fired immediately after a connection completes (or fails).")]
    public event AsyncEventHandler<SOAPConnectedEventArgs> OnConnected;
    /// <summary>
    /// Called by the engine to raise OnConnected. The steps here repeat in every Fire method: build
    /// one args object, mark a handler run active on objLock, await each subscriber in order, and
    /// on any failure wrap it, report it through OnError and store it on the engine instead of
    /// rethrowing.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireConnected(int statusCode, string description, CancellationToken cancellationToken) {
      // With no subscribers nothing is built and the lock counter is untouched, so raising an
      // unused event costs only this check.
      if (OnConnected != null) {
        // The same args object is passed to every subscriber in turn, so anything a handler sets
        // on it is visible to the handlers after it.
        SOAPConnectedEventArgs e = new SOAPConnectedEventArgs(cancellationToken);
        // Charset is copied from the engine's current setting at the moment the event is raised.
        e.Charset = obj.GetCharset();
        e._StatusCode = statusCode;
        e._Description = description;
        // Marks a handler run as active on the shared lock for its whole duration; the finally
        // block balances it even when a handler throws.
        objLock.IncrementActive();
        try {
          // GetInvocationList lets each subscriber be awaited separately; invoking a multicast
          // delegate that returns Task would only hand back the last subscriber's task.
          foreach (AsyncEventHandler<SOAPConnectedEventArgs> handler in OnConnected.GetInvocationList())
          {
            // Checked before every handler, so a cancelled token stops the remaining handlers. The
            // resulting OperationCanceledException is caught below like any handler failure.
            e.CancellationToken.ThrowIfCancellationRequested();
            // Awaited in sequence: a handler does not start until the previous handler's task has
            // completed.
            await InvokeHandler(() => handler(this, e));
          }
        }
        catch (System.Exception _ex) {
          // Any failure, including a handler's exception or a cancellation, is wrapped with error
          // code -1 and the original message appended to a fixed prefix naming the event.
          MailException ex = new MailException(_ex, -1, "An unhandled error occurred in the Connected event handler: " + _ex.Message);
          // OnError subscribers hear about the failure before it is handed to the engine.
          await ReportEventError(ex, cancellationToken);
          // The failure goes to the engine's StoreEventError; this method itself returns normally.
          obj.StoreEventError(ex);
        } finally {
          // Balances IncrementActive on every path, including cancellation and handler failure.
          objLock.DecrementActive();
        }
      }
    }

    /// <summary>
    /// Raised through FireConnectionStatus with a connection-event string as well as a status code
    /// and description.
    /// </summary>
    [Description("Fired to indicate changes in the connection state.")]
    public event AsyncEventHandler<SOAPConnectionStatusEventArgs> OnConnectionStatus;
    /// <summary>
    /// Same dispatch sequence as FireConnected; the args additionally carry the connectionEvent
    /// string supplied by the engine.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken) {
      if (OnConnectionStatus != null) {
        // Token is stored on the args so handlers can observe it and the loop below can check it
        // between handlers.
        SOAPConnectionStatusEventArgs e = new SOAPConnectionStatusEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._ConnectionEvent = connectionEvent;
        e._StatusCode = statusCode;
        e._Description = description;
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<SOAPConnectionStatusEventArgs> handler in OnConnectionStatus.GetInvocationList())
          {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => handler(this, e));
          }
        }
        catch (System.Exception _ex) {
          MailException ex = new MailException(_ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + _ex.Message);
          await ReportEventError(ex, cancellationToken);
          obj.StoreEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
      }
    }

    /// <summary>
    /// Raised through FireDisconnected with the closing status code and description.
    /// </summary>
    [Description("Fired when a connection is closed.")]
    public event AsyncEventHandler<SOAPDisconnectedEventArgs> OnDisconnected;
    /// <summary>
    /// Same dispatch sequence as FireConnected, carrying the status code and description of the
    /// closed connection.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireDisconnected(int statusCode, string description, CancellationToken cancellationToken) {
      if (OnDisconnected != null) {
        SOAPDisconnectedEventArgs e = new SOAPDisconnectedEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._StatusCode = statusCode;
        e._Description = description;
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<SOAPDisconnectedEventArgs> handler in OnDisconnected.GetInvocationList())
          {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => handler(this, e));
          }
        }
        catch (System.Exception _ex) {
          MailException ex = new MailException(_ex, -1, "An unhandled error occurred in the Disconnected event handler: " + _ex.Message);
          await ReportEventError(ex, cancellationToken);
          obj.StoreEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
      }
    }

    /// <summary>
    /// Raised through FireEndTransfer with the transfer direction code supplied by the engine.
    /// </summary>
    [Description("This event is fired when a document finishes transferring.")]
    public event AsyncEventHandler<SOAPEndTransferEventArgs> OnEndTransfer;
    /// <summary>
    /// Same dispatch sequence as FireConnected; direction is passed through unchanged as an int.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireEndTransfer(int direction, CancellationToken cancellationToken) {
      if (OnEndTransfer != null) {
        SOAPEndTransferEventArgs e = new SOAPEndTransferEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._Direction = direction;
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<SOAPEndTransferEventArgs> handler in OnEndTransfer.GetInvocationList())
          {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => handler(this, e));
          }
        }
        catch (System.Exception _ex) {
          MailException ex = new MailException(_ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + _ex.Message);
          await ReportEventError(ex, cancellationToken);
          obj.StoreEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
      }
    }

    /// <summary>
    /// Raised through FireError, and also by ReportEventError when another event's handler fails.
    /// </summary>
    [Description("Fired when information is available about errors during data delivery.")]
    public event AsyncEventHandler<SOAPErrorEventArgs> OnError;
    /// <summary>
    /// Differs from the other Fire methods in its catch block: a failing Error handler is stored on
    /// the engine without calling ReportEventError, so an Error handler that throws does not cause
    /// OnError to be raised again.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireError(int errorCode, string description, CancellationToken cancellationToken) {
      if (OnError != null) {
        SOAPErrorEventArgs e = new SOAPErrorEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        // Code and description come straight from the engine call, unlike ReportEventError which
        // takes them from a wrapped exception.
        e._ErrorCode = errorCode;
        e._Description = description;
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<SOAPErrorEventArgs> handler in OnError.GetInvocationList())
          {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => handler(this, e));
          }
        }
        catch (System.Exception _ex) {
          // Wrapped with code -1 like the other events, but only stored; no second OnError raise
          // follows.
          MailException ex = new MailException(_ex, -1, "An unhandled error occurred in the Error event handler: " + _ex.Message);
          obj.StoreEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
      }
    }

    /// <summary>
    /// Raised through FireHeader once per header the engine reports, as a field and value pair.
    /// </summary>
    [Description("Fired every time a header line comes in.")]
    public event AsyncEventHandler<SOAPHeaderEventArgs> OnHeader;
    /// <summary>
    /// Same dispatch sequence as FireConnected, carrying one header field name and its value.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireHeader(string field, string value, CancellationToken cancellationToken) {
      if (OnHeader != null) {
        SOAPHeaderEventArgs e = new SOAPHeaderEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._Field = field;
        e._Value = value;
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<SOAPHeaderEventArgs> handler in OnHeader.GetInvocationList())
          {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => handler(this, e));
          }
        }
        catch (System.Exception _ex) {
          MailException ex = new MailException(_ex, -1, "An unhandled error occurred in the Header event handler: " + _ex.Message);
          await ReportEventError(ex, cancellationToken);
          obj.StoreEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
      }
    }

    /// <summary>
    /// Raised through FireLog with a level, a message and a log type string.
    /// </summary>
    [Description("Fired once for each log message.")]
    public event AsyncEventHandler<SOAPLogEventArgs> OnLog;
    /// <summary>
    /// Same dispatch sequence as FireConnected; logLevel, message and logType are copied to the
    /// args unchanged.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken) {
      if (OnLog != null) {
        SOAPLogEventArgs e = new SOAPLogEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._LogLevel = logLevel;
        e._Message = message;
        e._LogType = logType;
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<SOAPLogEventArgs> handler in OnLog.GetInvocationList())
          {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => handler(this, e));
          }
        }
        catch (System.Exception _ex) {
          MailException ex = new MailException(_ex, -1, "An unhandled error occurred in the Log event handler: " + _ex.Message);
          await ReportEventError(ex, cancellationToken);
          obj.StoreEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
      }
    }

    /// <summary>
    /// Raised through FireRedirect; handlers can change the args' accept flag to decide whether the
    /// redirect is taken.
    /// </summary>
    [Description("Fired when a redirection is received from the server.")]
    public event AsyncEventHandler<SOAPRedirectEventArgs> OnRedirect;
    /// <summary>
    /// accept is a one-element array used as an in/out flag: accept[0] seeds the args, handlers may
    /// change it, and the final value is written back for the engine to read. With no subscribers
    /// accept[0] keeps the value the engine passed in.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireRedirect(string location, bool[] accept, CancellationToken cancellationToken) {
      if (OnRedirect != null) {
        SOAPRedirectEventArgs e = new SOAPRedirectEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._Location = location;
        // Only index 0 is read; an empty array throws IndexOutOfRangeException here, before any
        // handler runs.
        e._Accept = accept[0];
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<SOAPRedirectEventArgs> handler in OnRedirect.GetInvocationList())
          {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => handler(this, e));
          }
        }
        catch (System.Exception _ex) {
          MailException ex = new MailException(_ex, -1, "An unhandled error occurred in the Redirect event handler: " + _ex.Message);
          await ReportEventError(ex, cancellationToken);
          obj.StoreEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
        // Runs after the finally block, so the write-back happens even when a handler threw.
        // Example: the engine passes {false}, the first handler sets true and the second throws;
        // accept[0] ends as true.
        accept[0] = e._Accept;
      }
    }

    /// <summary>
    /// Raised through FireSetCookie with the name, value, expiry, domain, path and secure flag of
    /// one cookie.
    /// </summary>
    [Description("Fired for every cookie set by the server.")]
    public event AsyncEventHandler<SOAPSetCookieEventArgs> OnSetCookie;
    /// <summary>
    /// Same dispatch sequence as FireConnected; all six cookie fields are copied to the args as
    /// received, with expires kept as a string.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireSetCookie(string name, string value, string expires, string domain, string path, bool secure, CancellationToken cancellationToken) {
      if (OnSetCookie != null) {
        SOAPSetCookieEventArgs e = new SOAPSetCookieEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._Name = name;
        e._Value = value;
        e._Expires = expires;
        e._Domain = domain;
        e._Path = path;
        e._Secure = secure;
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<SOAPSetCookieEventArgs> handler in OnSetCookie.GetInvocationList())
          {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => handler(this, e));
          }
        }
        catch (System.Exception _ex) {
          MailException ex = new MailException(_ex, -1, "An unhandled error occurred in the SetCookie event handler: " + _ex.Message);
          await ReportEventError(ex, cancellationToken);
          obj.StoreEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
      }
    }

    /// <summary>
    /// Raised through FireSSLServerAuthentication; handlers inspect the server certificate and can
    /// change the accept flag.
    /// </summary>
    [Description("Fired after the server presents its certificate to the client.")]
    public event AsyncEventHandler<SOAPSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;
    /// <summary>
    /// Uses the same one-element accept array as FireRedirect: accept[0] seeds the args, handlers
    /// may change it, and the last value is written back after dispatch. With no subscribers the
    /// engine's value is left unchanged.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, CancellationToken cancellationToken) {
      if (OnSSLServerAuthentication != null) {
        SOAPSSLServerAuthenticationEventArgs e = new SOAPSSLServerAuthenticationEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        // The byte array reference is stored on the args, not a copy, so the args and the engine
        // refer to the same encoded certificate bytes.
        e._CertEncodedB = certEncoded;
        e._CertSubject = certSubject;
        e._CertIssuer = certIssuer;
        e._Status = status;
        // Only index 0 is read; an empty array throws here before any handler runs.
        e._Accept = accept[0];
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<SOAPSSLServerAuthenticationEventArgs> handler in OnSSLServerAuthentication.GetInvocationList())
          {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => handler(this, e));
          }
        }
        catch (System.Exception _ex) {
          MailException ex = new MailException(_ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + _ex.Message);
          await ReportEventError(ex, cancellationToken);
          obj.StoreEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
        // Written back after the finally block, so a handler failure still leaves the last
        // handler's decision in accept[0].
        accept[0] = e._Accept;
      }
    }

    /// <summary>
    /// Raised through FireSSLStatus with one progress message string.
    /// </summary>
    [Description("Fired when secure connection progress messages are available.")]
    public event AsyncEventHandler<SOAPSSLStatusEventArgs> OnSSLStatus;
    /// <summary>
    /// Same dispatch sequence as FireConnected, carrying a single message.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireSSLStatus(string message, CancellationToken cancellationToken) {
      if (OnSSLStatus != null) {
        SOAPSSLStatusEventArgs e = new SOAPSSLStatusEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._Message = message;
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<SOAPSSLStatusEventArgs> handler in OnSSLStatus.GetInvocationList())
          {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => handler(this, e));
          }
        }
        catch (System.Exception _ex) {
          MailException ex = new MailException(_ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + _ex.Message);
          await ReportEventError(ex, cancellationToken);
          obj.StoreEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
      }
    }

    /// <summary>
    /// Raised through FireStartTransfer with the engine's direction code.
    /// </summary>
    [Description("This event is fired when a document starts transferring (after the headers).")]
    public event AsyncEventHandler<SOAPStartTransferEventArgs> OnStartTransfer;
    /// <summary>
    /// Same dispatch sequence as FireConnected; direction is passed through unchanged.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireStartTransfer(int direction, CancellationToken cancellationToken) {
      if (OnStartTransfer != null) {
        SOAPStartTransferEventArgs e = new SOAPStartTransferEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._Direction = direction;
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<SOAPStartTransferEventArgs> handler in OnStartTransfer.GetInvocationList())
          {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => handler(this, e));
          }
        }
        catch (System.Exception _ex) {
          MailException ex = new MailException(_ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + _ex.Message);
          await ReportEventError(ex, cancellationToken);
          obj.StoreEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
      }
    }

    /// <summary>
    /// Raised through FireStatus with the HTTP version, status code and description from a status
    /// line.
    /// </summary>
    [Description("Fired when the HTTP status line is received from the server.")]
    public event AsyncEventHandler<SOAPStatusEventArgs> OnStatus;
    /// <summary>
    /// Same dispatch sequence as FireConnected; the three status-line parts are copied to the args
    /// separately.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireStatus(string HTTPVersion, int statusCode, string description, CancellationToken cancellationToken) {
      if (OnStatus != null) {
        SOAPStatusEventArgs e = new SOAPStatusEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._HTTPVersion = HTTPVersion;
        e._StatusCode = statusCode;
        e._Description = description;
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<SOAPStatusEventArgs> handler in OnStatus.GetInvocationList())
          {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => handler(this, e));
          }
        }
        catch (System.Exception _ex) {
          MailException ex = new MailException(_ex, -1, "An unhandled error occurred in the Status event handler: " + _ex.Message);
          await ReportEventError(ex, cancellationToken);
          obj.StoreEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
      }
    }

    /// <summary>
    /// Raised through FireTransfer with a running byte count and percentage.
    /// </summary>
    [Description("This event is fired while the response transfers.")]
    public event AsyncEventHandler<SOAPTransferEventArgs> OnTransfer;
    /// <summary>
    /// Same dispatch sequence as FireConnected; bytesTransferred is a long, so counts past int
    /// range are carried intact, while percentDone stays an int.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public async Task FireTransfer(int direction, long bytesTransferred, int percentDone, CancellationToken cancellationToken) {
      if (OnTransfer != null) {
        SOAPTransferEventArgs e = new SOAPTransferEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        e._Direction = direction;
        e._BytesTransferred = bytesTransferred;
        e._PercentDone = percentDone;
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<SOAPTransferEventArgs> handler in OnTransfer.GetInvocationList())
          {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => handler(this, e));
          }
        }
        catch (System.Exception _ex) {
          MailException ex = new MailException(_ex, -1, "An unhandled error occurred in the Transfer event handler: " + _ex.Message);
          await ReportEventError(ex, cancellationToken);
          obj.StoreEventError(ex);
        } finally {
          objLock.DecrementActive();
        }
      }
    }
    #endregion
  
    /// <summary>
    /// Raises OnError for a failure that came from another event's handler. It runs inside that
    /// event's active window, before DecrementActive, and takes code and description from the
    /// wrapped exception, which the Fire methods build with code -1. No Charset is set on these
    /// args, and the token is stored but not checked between handlers.
    /// </summary>
    private async Task ReportEventError(MailException ex, CancellationToken cancellationToken) {
      if (OnError != null) {
        SOAPErrorEventArgs args = new SOAPErrorEventArgs(cancellationToken);
        args._ErrorCode = ex.GetErrorCode();
        args._Description = ex.GetErrorMessage();
        try
        {
          // Handlers still go through InvokeHandler, so they are marshalled onto InvokeThrough
          // like any other event.
          foreach (AsyncEventHandler<SOAPErrorEventArgs> handler in OnError.GetInvocationList())
            await InvokeHandler(() => handler(this, args));
        }
        catch (System.Exception) {
        }
      }
    }
    #region Crash safety

    /// <summary>
    /// Static token passed to LicenseManager.LockContext and UnlockContext while the constructor's
    /// ASP.NET branch holds the license context.
    /// </summary>
    private static object licenseManagerLock = new Object();
    /// <summary>
    /// Context object consulted by GetHttpContext before it falls back to GetHttpContextBase.
    /// </summary>
    private static object httpCtx = null;

    /// <summary>
    /// Any exception from the lookup counts as no HTTP context, which sends the constructor to its
    /// default LicenseManager.Validate branch.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }
    private static object GetHttpContextBase() {
      return null;
    }

    /// <summary>
    /// Walks the exception and its InnerException chain and rethrows the first
    /// TaskCanceledException, so a cancellation reaches the caller as that type instead of inside
    /// IPWorksException. Only TaskCanceledException matches, not a plain
    /// OperationCanceledException. If none is found the method returns and the caller wraps the
    /// MailException. throw e resets the rethrown exception's stack trace.
    /// </summary>
    private void CheckCancelException(System.Exception e) {
      for (; e != null; e = e.InnerException) {
        if (e is TaskCanceledException) throw e;
      }
    }
    #endregion

    #region Thread Safety

    /// <summary>
    /// Holds a SynchronizationContext. When non-null, InvokeHandler posts each event handler to it;
    /// when null, handlers run on whatever thread raised the event.
    /// </summary>
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [DefaultValue(null)]
    [Browsable(true)]
    public System.Threading.SynchronizationContext InvokeThrough { get { return invoker; } set { invoker = value; } }

    /// <summary>
    /// Runs one handler, posting it onto InvokeThrough when that context is set and is not the
    /// current one. When already on that context the handler is called inline, so the method never
    /// posts to its own context and then waits on it.
    /// </summary>
    private async Task InvokeHandler(Func<Task> invoke) {
      // Read once, so a concurrent change to InvokeThrough cannot switch contexts partway through
      // one handler call.
      var sc = invoker;
      if (sc != null && sc != System.Threading.SynchronizationContext.Current) {
        // Receives the handler's own Task once the posted callback has started it.
        // RunContinuationsAsynchronously keeps this method's continuation from running inline
        // inside the callback on the target context.
        var posted = new TaskCompletionSource<Task>(TaskCreationOptions.RunContinuationsAsynchronously);
        // A synchronous throw from invoke becomes the completion source's exception, so it still
        // reaches the awaiting Fire method and its catch block.
        sc.Post(_ => { try { posted.TrySetResult(invoke()); } catch (System.Exception ex) { posted.TrySetException(ex); } }, null);
        // The outer await waits for the post to run and yields the handler's Task; the inner await
        // waits for that handler to finish and rethrows its failure.
        await await posted.Task;
      } else {
        // No context set, or already on it: the handler is awaited directly on the current thread.
        await invoke();
      }
    }
    /// <summary>
    /// Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot { get { return obj.GetSyncRoot(); } set { obj.SetSyncRoot(value); } }

    /// <summary>
    /// Shared with EventCallRunner through the constructor. Async methods wait on it and take a
    /// key, while Fire methods raise its active count during handler runs.
    /// </summary>
    private readonly AsyncReentrantLock objLock = new AsyncReentrantLock();

    #endregion

  
    /// <summary>
    /// No container and no runtime key, so licensing goes through LicenseManager unless checking is
    /// skipped.
    /// </summary>
    public SOAP() : this((System.ComponentModel.IContainer) null) {}

    /// <summary>
    /// Passing a key selects the runtime-key license path instead of LicenseManager.
    /// </summary>
    public SOAP(string rtk) : this((System.ComponentModel.IContainer) null, rtk) {}

    /// <summary>
    /// Designer form: registers with the container and uses no runtime key.
    /// </summary>
    public SOAP(System.ComponentModel.IContainer container) : this(container, (string) null) {
    }

    /// <summary>
    /// Order matters here: the runner needs objLock, the engine needs the runner, and the runner's
    /// Context can only be set once the engine exists. Defaults are applied next, and the license
    /// path is chosen last.
    /// </summary>
    public SOAP(System.ComponentModel.IContainer container, string rtk) {
      // Registering with the container lets the container's Dispose reach this component's
      // Dispose.
      if (container != null) container.Add(this);
      try
      {
        // The runner shares objLock with the public methods and the Fire methods.
        syncObj = new EventCallRunner(objLock);
        obj = new SoapClient(this, syncObj);
        // Completes the two-way link between runner and engine; the runner has no engine until
        // this line runs.
        syncObj.Context = obj;
        obj.SetProductName("IPWorks");
        obj.SetBuildNumber("9785");
        // Each setter below gives one forwarded property its starting value; for example
        // SetTimeout(60) backs Timeout, NavigateTo("") backs URL, SetEncodingStyle backs
        // SOAPEncoding and SelectPath("") backs XPath.
        obj.SetContentEncoding("");
        obj.SetActionUri("");
        obj.SetAuthorization("");
        obj.SetAuthScheme((int)(0));
        obj.SetRedirectMode((int)(0));
        obj.SetLocalFile("");
        obj.SetMethodName("");
        obj.SetMethodNamespace("");
        obj.SetPassword("");
        obj.SetEncodingStyle("http://schemas.xmlsoap.org/soap/encoding/");
        obj.SetSslProvider((int)(0));
        obj.SetTimeout((int)(60));
        obj.SetRangeOffset((long)(0L));
        obj.NavigateTo("");
        obj.SetUsername("");
        obj.SelectPath("");
      }
      catch (MailException e) {
      }
      // Reached even if a setter above threw: the MailException is swallowed and the remaining
      // defaults are skipped. When license checking is skipped, rtk_pass is set so RTKCheck does
      // nothing and no other license path runs.
      if (LicenseChecker.IsLicenseCheckSkipped()) {
        rtk_pass = true;
        return;
      }
      // An explicit key is stored and checked at once through RTKCheck, which sets rtk_pass only
      // after ValidateRuntimeLicense returns.
      if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
      }
      else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        //ASP.NET behavior
        lock (typeof(LicenseManager)) {
          // Saves the current context so the finally block can restore it; the swap runs under a
          // lock on typeof(LicenseManager) so concurrent constructors do not interleave context
          // changes.
          LicenseContext _new_context = LicenseManager.CurrentContext;
          try {
            // Forces runtime license semantics for this one validation.
            LicenseManager.CurrentContext = new RuntimeLicenseContext();
            // While locked with this token, other code cannot replace
            // LicenseManager.CurrentContext.
            LicenseManager.LockContext(licenseManagerLock);
            // The returned License is discarded on this path, so lob stays null, and a validation
            // failure is swallowed by the catch below.
            LicenseManager.Validate(typeof(SOAP), this);
          }
          catch (Exception _x) {
            // ignore exceptions when running in ASP.NET
          }
          finally {
            // Unlock comes before restoring CurrentContext, because the context cannot be replaced
            // while it is locked.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = _new_context;
          }
        }
      }
      else {
        // LicenseManager.Validate throws a LicenseException when no valid license is found, so
        // construction fails; on success the License is kept in lob for MyDispose.
        this.lob = LicenseManager.Validate(typeof(SOAP), this);
      }
    }

    /// <summary>
    /// Validates the runtime key at most once per successful check and is called at the start of
    /// each async method. rtk_pass is set only after ValidateRuntimeLicense returns, so a failed
    /// validation is tried again on the next call.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        LicenseHelper.ValidateRuntimeLicense(55, typeof(SOAP), rtk); rtk_pass = true;
      }
    }

    /// <summary>
    /// Releases the license first and then the engine; obj is disposed but not set to null.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }

    /// <summary>
    /// MyDispose runs on both the disposing and finalizer paths, and base.Dispose runs in finally
    /// even if MyDispose throws. disposed is set only after MyDispose completes, so it stays false
    /// if MyDispose throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
        if (!disposed) disposed = true;
      }
      finally {
        base.Dispose(disposing);
      }
    }

    #region Static Methods
    #endregion

    #region Property Receivers / Providers

    /// <summary>
    /// Returns a fixed string; the setter accepts and ignores any value so designers can round-trip
    /// the property.
    /// </summary>
    [DefaultValue("IPWorks 2026 - www.nsoftware.com")]
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    [Editor("nsoftware.async.IPWorks.AboutSOAPTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public string About { get { return "IPWorks 2026 [Build 9785]"; } set { } }

    /// <summary>
    /// Cached runtime key; null means none has been set, derived, or it was cleared with "-".
    /// </summary>
    private string rtk = null;
    [DefaultValue("")]
    [Category("SOAP")]
    [Description("Runtime license key (derived automatically from the development license).")]    
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      // Returns the cached key when non-empty; otherwise asks LicenseHelper to derive one and
      // caches the result. Exceptions are swallowed and null is reported as an empty string, so
      // the getter never returns null.
      get {
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          int _ex = 0;
          rtk = LicenseHelper.GetRuntimeLicense(55, typeof(SOAP), ref _ex);
        } catch (Exception) {}
        return rtk != null ? rtk : "";
      }
      // null and empty values are ignored and keep the current key. Example: setting "-" first
      // stores "-" through the length test, then the second test replaces it with null, so the
      // next get derives a fresh key.
      set {
        if (value != null && value.Length > 0) rtk = value;
        if (value == "-") rtk = null;
      }
    }

    /// <summary>
    /// Every property below works like this one: each accessor makes one engine call and rethrows a
    /// MailException as IPWorksException tagged "SOAP", and nothing is cached in this class. Accept
    /// reads and writes the engine's content-encoding value, which the constructor starts as an
    /// empty string.
    /// </summary>
    [Category("SOAP")]
    [Description("This property includes a list of acceptable MIME types for the request.")]
    [Browsable(true)]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string Accept {
      get {
        try { return obj.GetContentEncoding();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
      set {
        try { obj.SetContentEncoding( value);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Backed by the engine's action URI; the constructor starts it empty.
    /// </summary>
    [Category("SOAP")]
    [Description("This property includes the value of the SOAP-action header.")]
    [Browsable(true)]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string ActionURI {
      get {
        try { return obj.GetActionUri();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
      set {
        try { obj.SetActionUri( value);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Read through GetAuthorizationHeader but written through SetAuthorization; the constructor
    /// starts it empty.
    /// </summary>
    [Category("SOAP")]
    [Description("This property includes the Authorization string to be sent to the server.")]
    [Browsable(true)]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string Authorization {
      get {
        try { return obj.GetAuthorizationHeader();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
      set {
        try { obj.SetAuthorization( value);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Stored in the engine as an int. The getter casts back without a range check, so an engine
    /// value outside SOAPAuthSchemes is still returned as that numeric enum value.
    /// </summary>
    [Category("SOAP")]
    [Description("This property specifies the authentication scheme to use when server authentication is required.")]
    [Browsable(true)]
    [DefaultValue(SOAPAuthSchemes.authBasic)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public SOAPAuthSchemes AuthScheme {
      get {
        try { return (SOAPAuthSchemes) obj.GetAuthScheme();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
      set {
        try { obj.SetAuthScheme((int) value);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Read-only; returns the engine's IsHttp2Available result.
    /// </summary>
    [Category("SOAP")]
    [Description("Whether the component is connected.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [DefaultValue(false)]
    public bool Connected {
      get {
        try { return obj.IsHttp2Available();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Reads GetUserAgent2 and writes SetUserAgent on the engine; the constructor does not set this
    /// value.
    /// </summary>
    [Category("SOAP")]
    [Description("This property includes the content type for SOAP request data.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("text/xml")]
    public string ContentType {
      get {
        try { return obj.GetUserAgent2();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
      set {
        try { obj.SetUserAgent( value);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }

    /// <summary>
    /// Each get builds a new HTTPCookieList around the engine's GetCookies result with the flag
    /// false, so two reads return different wrapper objects.
    /// </summary>
    [Category("SOAP")]
    [Description("A collection of cookies.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    public HTTPCookieList Cookies {
      get {
        try { return new HTTPCookieList(obj.GetCookies(), false);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Read-only; the engine's fault actor from the last response.
    /// </summary>
    [Category("SOAP")]
    [Description("This property includes the actor of any faults returned by the SOAP server.")]
    [Browsable(true)]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public string FaultActor {
      get {
        try { return obj.GetFaultActor();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Read-only; the engine's fault code from the last response.
    /// </summary>
    [Category("SOAP")]
    [Description("This property includes the code of any faults returned by the SOAP server.")]
    [Browsable(true)]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public string FaultCode {
      get {
        try { return obj.GetFaultCode();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Read-only; the engine's fault text from the last response.
    /// </summary>
    [Category("SOAP")]
    [Description("This property includes the textual description of any faults returned by the SOAP server.")]
    [Browsable(true)]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public string FaultString {
      get {
        try { return obj.GetFaultString();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }

    /// <summary>
    /// Get wraps the engine's FirewallSettings in a new Firewall, or returns null when the engine
    /// has none; set passes the unwrapped settings, or null.
    /// </summary>
    [Category("SOAP")]
    [Description("A set of properties related to firewall access.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public Firewall Firewall {
      get {
        try {
          FirewallSettings val = obj.GetFirewall();
          return val != null ? new Firewall(val) : null;
        }
          catch (MailException e) { throw new IPWorksException(e, "SOAP"); }
      }
      set {
        try { obj.SetFirewall(value != null ? value.Unwrap() : null); }
          catch (MailException e) { throw new IPWorksException(e, "SOAP"); }
      }
    }

    /// <summary>
    /// Designer serialization hook: the property is written out only when a Firewall is present. It
    /// calls the getter, so an engine error here surfaces as IPWorksException.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall() {
      return this.Firewall != null;
    }

   
    /// <summary>
    /// Stored in the engine as the redirect mode int, which the constructor sets to 0; the getter
    /// casts back without a range check.
    /// </summary>
    [Category("SOAP")]
    [Description("Determines what happens when the server issues a redirect.")]
    [Browsable(true)]
    [DefaultValue(SOAPFollowRedirects.frNever)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public SOAPFollowRedirects FollowRedirects {
      get {
        try { return (SOAPFollowRedirects) obj.GetRedirectMode();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
      set {
        try { obj.SetRedirectMode((int) value);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Read-only; returns the engine's IsAuthNone result.
    /// </summary>
    [Category("SOAP")]
    [Description("The current status of the component.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [DefaultValue(true)]
    public bool Idle {
      get {
        try { return obj.IsAuthNone();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Reads and writes the engine's accept-language value.
    /// </summary>
    [Category("SOAP")]
    [Description("This property includes a date determining the maximum age of the desired document.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    public string IfModifiedSince {
      get {
        try { return obj.GetAcceptLanguage();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
      set {
        try { obj.SetAcceptLanguage( value);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Backed by the engine's local file path; the constructor starts it empty.
    /// </summary>
    [Category("SOAP")]
    [Description("This property includes the path to a local file for downloading. If the file exists, it is overwritten.")]
    [Browsable(true)]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string LocalFile {
      get {
        try { return obj.GetLocalFile();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
      set {
        try { obj.SetLocalFile( value);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Backed by the engine's local host value; not set by the constructor.
    /// </summary>
    [Category("SOAP")]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    public string LocalHost {
      get {
        try { return obj.GetLocalHost();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
      set {
        try { obj.SetLocalHost( value);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Backed by the engine's method name; the constructor starts it empty.
    /// </summary>
    [Category("SOAP")]
    [Description("This property includes the remote Method .")]
    [Browsable(true)]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string Method {
      get {
        try { return obj.GetMethodName();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
      set {
        try { obj.SetMethodName( value);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Backed by the engine's method namespace; the constructor starts it empty.
    /// </summary>
    [Category("SOAP")]
    [Description("This property includes the URI corresponding to the SOAP Method .")]
    [Browsable(true)]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string MethodURI {
      get {
        try { return obj.GetMethodNamespace();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
      set {
        try { obj.SetMethodNamespace( value);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }

    /// <summary>
    /// Each get builds a new XMLNamespaceList around the engine's GetHeaders2 result with the flag
    /// false.
    /// </summary>
    [Category("SOAP")]
    [Description("This property includes a collection of namespaces in the current stack.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    public XMLNamespaceList Namespaces {
      get {
        try { return new XMLNamespaceList(obj.GetHeaders2(), false);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Reads and writes the engine's cookie value string.
    /// </summary>
    [Category("SOAP")]
    [Description("Other headers as determined by the user (optional).")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    public string OtherHeaders {
      get {
        try { return obj.GetCookieValue();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
      set {
        try { obj.SetCookieValue( value);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }

    /// <summary>
    /// Each get builds a new SOAPParamList around the engine's parameter collection with the flag
    /// false; AddParam and Value work on the same engine collection through async calls.
    /// </summary>
    [Category("SOAP")]
    [Description("This property includes a collection of parameters for the SOAP Method .")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    public SOAPParamList Params {
      get {
        try { return new SOAPParamList(obj.GetParameters(), false);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }

    /// <summary>
    /// Each get builds a new HeaderList around the engine's GetHeaders result, here with the flag
    /// true.
    /// </summary>
    [Category("SOAP")]
    [Description("This property includes a collection of headers returned from the last request.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    public HeaderList ParsedHeaders {
      get {
        try { return new HeaderList(obj.GetHeaders(), true);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Backed by the engine's password; the constructor starts it empty.
    /// </summary>
    [Category("SOAP")]
    [Description("This property includes a password if authentication is to be used.")]
    [Browsable(true)]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string Password {
      get {
        try { return obj.GetPassword();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
      set {
        try { obj.SetPassword( value);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Reads and writes the engine's cache-control value.
    /// </summary>
    [Category("SOAP")]
    [Description("This property includes a browser- or server-specific header line (optional).")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    public string Pragma {
      get {
        try { return obj.GetCacheControl();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
      set {
        try { obj.SetCacheControl( value);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }

    /// <summary>
    /// Get wraps the engine's proxy settings in a new Proxy, or returns null when the engine has
    /// none; set passes the unwrapped settings, or null.
    /// </summary>
    [Category("SOAP")]
    [Description("A set of properties related to proxy access.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public Proxy Proxy {
      get {
        try {
          ProxySettings val = obj.GetProxyState();
          return val != null ? new Proxy(val) : null;
        }
          catch (MailException e) { throw new IPWorksException(e, "SOAP"); }
      }
      set {
        try { obj.SetProxyState(value != null ? value.Unwrap() : null); }
          catch (MailException e) { throw new IPWorksException(e, "SOAP"); }
      }
    }

    /// <summary>
    /// Designer hook: the proxy is serialized only when the getter returns a Proxy.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    private bool ShouldSerializeProxy() {
      return this.Proxy != null;
    }

   
    /// <summary>
    /// Reads and writes the engine's referrer value.
    /// </summary>
    [Category("SOAP")]
    [Description("This property includes the referer URL/document (optional).")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    public string Referer {
      get {
        try { return obj.GetReferrer();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
      set {
        try { obj.SetReferrer( value);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Read-only; returns the engine's first parameter value.
    /// </summary>
    [Category("SOAP")]
    [Description("This property includes the value returned by the SOAP Method .")]
    [Browsable(true)]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public string ReturnValue {
      get {
        try { return obj.GetFirstParameterValue();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Backed by the engine's encoding style, which the constructor sets to the SOAP encoding URI.
    /// </summary>
    [Category("SOAP")]
    [Description("This property includes the type of SOAP encoding used for SOAP requests.")]
    [Browsable(true)]
    [DefaultValue("http://schemas.xmlsoap.org/soap/encoding/")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string SOAPEncoding {
      get {
        try { return obj.GetEncodingStyle();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
      set {
        try { obj.SetEncodingStyle( value);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Reads and writes the engine's header XML text.
    /// </summary>
    [Category("SOAP")]
    [Description("This property includes the contents of the optional SOAP header sent to the server.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    public string SOAPHeader {
      get {
        try { return obj.GetHeaderXml();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
      set {
        try { obj.SetHeaderXml( value);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Reads GetResponseText and writes SetResponseText, so the same engine text is both readable
    /// and replaceable.
    /// </summary>
    [Category("SOAP")]
    [Description("This property includes the full contents of the SOAP packet.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    public string SOAPPacket {
      get {
        try { return obj.GetResponseText();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
      set {
        try { obj.SetResponseText( value);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }

    /// <summary>
    /// Same wrap-or-null pattern as Firewall, using the engine's accepted server certificate.
    /// </summary>
    [Category("SOAP")]
    [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate SSLAcceptServerCert {
      get {
        try {
          Certificate2 val = obj.GetSslAcceptServerCert();
          return val != null ? new Certificate(val) : null;
        }
          catch (MailException e) { throw new IPWorksException(e, "SOAP"); }
      }
      set {
        try { obj.SetSslAcceptServerCert(value != null ? value.Unwrap() : null); }
          catch (MailException e) { throw new IPWorksException(e, "SOAP"); }
      }
    }

    /// <summary>
    /// Designer hook: serialized only when an accepted certificate is set.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLAcceptServerCert() {
      return this.SSLAcceptServerCert != null;
    }

   
    /// <summary>
    /// Same wrap-or-null pattern, using the engine's client certificate.
    /// </summary>
    [Category("SOAP")]
    [Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate SSLCert {
      get {
        try {
          Certificate2 val = obj.GetSslCert();
          return val != null ? new Certificate(val) : null;
        }
          catch (MailException e) { throw new IPWorksException(e, "SOAP"); }
      }
      set {
        try { obj.SetSslCert(value != null ? value.Unwrap() : null); }
          catch (MailException e) { throw new IPWorksException(e, "SOAP"); }
      }
    }

    /// <summary>
    /// Designer hook: serialized only when a certificate is set.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLCert() {
      return this.SSLCert != null;
    }

    /// <summary>
    /// Stored as an int in the engine, which the constructor sets to 0; the getter casts back
    /// without a range check.
    /// </summary>
    [Category("SOAP")]
    [Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")]
    [Browsable(true)]
    [DefaultValue(SOAPSSLProviders.sslpAutomatic)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public SOAPSSLProviders SSLProvider {
      get {
        try { return (SOAPSSLProviders) obj.GetSslProvider();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
      set {
        try { obj.SetSslProvider((int) value);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Read-only wrap of the engine's server certificate, or null when the engine has none.
    /// </summary>
    [Category("SOAP")]
    [Description("The server certificate for the last established connection.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    public Certificate SSLServerCert {
      get {
        try {
          Certificate2 val = obj.GetSslServerCert();
          return val != null ? new Certificate(val) : null;
        }
          catch (MailException e) { throw new IPWorksException(e, "SOAP"); }
      }
    }

    /// <summary>
    /// Returns false, so this read-only certificate is never written out by the designer.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLServerCert() {
      return false;
    }

   
    /// <summary>
    /// Read-only; returns the engine's status line.
    /// </summary>
    [Category("SOAP")]
    [Description("This property is the first line of the last server response.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [DefaultValue("")]
    public string StatusLine {
      get {
        try { return obj.GetStatusLine();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Passed to the engine without checks; the constructor sets 60, and any handling of zero or
    /// negative values belongs to the engine.
    /// </summary>
    [Category("SOAP")]
    [Description("The timeout for the component.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(60)]
    public int Timeout {
      get {
        try { return obj.GetTimeout();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
      set {
        try { obj.SetTimeout(value);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Returns the engine's GetRequestBody bytes as they are.
    /// </summary>
    [Category("SOAP")]
    [Description("This property includes the contents of the last response from the server.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public byte[] TransferredDataB {
      get {
        try { return obj.GetRequestBody();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }

    /// <summary>
    /// Decodes the same GetRequestBody bytes as TransferredDataB using the engine's current
    /// charset, so the two views differ only in decoding.
    /// </summary>
    [Category("SOAP")]
    [Description("This property includes the contents of the last response from the server.")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string TransferredData {
      get {
        try { return TextCodec.DecodeText(obj.GetRequestBody(), obj.GetCharset());}
        catch (MailException e) { throw new IPWorksException(e, "SOAP"); }
      }
    }
    /// <summary>
    /// Backed by the engine's range offset as a long; the constructor sets 0.
    /// </summary>
    [Category("SOAP")]
    [Description("This property specifies the maximum amount of data to be transferred.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(0L)]
    public long TransferredDataLimit {
      get {
        try { return obj.GetRangeOffset();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
      set {
        try { obj.SetRangeOffset( value);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }

    /// <summary>
    /// Read-only; returns the engine's raw data string.
    /// </summary>
    [Category("SOAP")]
    [Description("The full set of headers as received from the server.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [ReadOnly(true)]
    public string TransferredHeaders {
      get {
        try { return obj.GetRawData();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Read from GetCurrentUrl and written through NavigateTo; the constructor calls NavigateTo
    /// with an empty string.
    /// </summary>
    [Category("SOAP")]
    [Description("This property specifies the URL to retrieve.")]
    [Browsable(true)]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string URL {
      get {
        try { return obj.GetCurrentUrl();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
      set {
        try { obj.NavigateTo( value);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Backed by the engine's username; the constructor starts it empty.
    /// </summary>
    [Category("SOAP")]
    [Description("This property includes a user name if authentication is to be used.")]
    [Browsable(true)]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string User {
      get {
        try { return obj.GetUsername();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
      set {
        try { obj.SetUsername( value);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Stored as the engine's encoding mode int; the getter casts back without a range check.
    /// </summary>
    [Category("SOAP")]
    [Description("This property includes the format of data returned or set.")]
    [Browsable(true)]
    [DefaultValue(SOAPValueFormats.vfXML)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public SOAPValueFormats ValueFormat {
      get {
        try { return (SOAPValueFormats) obj.GetEncodingMode();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
      set {
        try { obj.SetEncodingMode((int) value);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Each get builds a new XMLAttributeList around the engine's GetChildNodes result with the
    /// flag true.
    /// </summary>
    [Category("SOAP")]
    [Description("This property includes a collection of attributes of the current element.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    public XMLAttributeList XAttributes {
      get {
        try { return new XMLAttributeList(obj.GetChildNodes(), true);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Each get builds a new XMLElementList around the engine's GetBodyNodes result with the flag
    /// true.
    /// </summary>
    [Category("SOAP")]
    [Description("This property includes the collection of child elements for the current element.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    public XMLElementList XChildren {
      get {
        try { return new XMLElementList(obj.GetBodyNodes(), true);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Read-only; returns the engine's node name.
    /// </summary>
    [Category("XPath")]
    [Description("This property includes the name of the element pointed to by XPath .")]
    [Browsable(true)]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public string XElement {
      get {
        try { return obj.GetNodeName();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Read-only; returns the engine's node namespace.
    /// </summary>
    [Category("XPath")]
    [Description("This property includes the namespace of the element pointed to by XPath .")]
    [Browsable(true)]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public string XNamespace {
      get {
        try { return obj.GetNodeNamespace();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Read-only; returns the engine's GetNodeValue result.
    /// </summary>
    [Category("XPath")]
    [Description("This property includes the parent of the element pointed to by XPath .")]
    [Browsable(true)]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public string XParent {
      get {
        try { return obj.GetNodeValue();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Reads GetNodeText and writes through SelectPath; the constructor selects an empty path.
    /// </summary>
    [Category("XPath")]
    [Description("This property includes a path into the SOAPPacket received by the server.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    public string XPath {
      get {
        try { return obj.GetNodeText();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
      set {
        try { obj.SelectPath( value);}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Read-only; returns the engine's GetDocumentText result.
    /// </summary>
    [Category("XPath")]
    [Description("This property includes the prefix of the element pointed to by XPath .")]
    [Browsable(true)]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public string XPrefix {
      get {
        try { return obj.GetDocumentText();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    /// <summary>
    /// Read-only; returns the engine's GetContent result.
    /// </summary>
    [Category("XPath")]
    [Description("This property includes the text of the element pointed to by XPath .")]
    [Browsable(true)]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public string XText {
      get {
        try { return obj.GetContent();}
          catch (MailException e) { throw new IPWorksException(e, "SOAP");}
      }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Overload without a token; forwards with CancellationToken.None, as does every token-less
    /// overload below.
    /// </summary>
    public async Task AddCookie 
    (string cookieName, string cookieValue) {
      await AddCookie(cookieName,cookieValue,CancellationToken.None);
    }

    /// <summary>
    /// Forwards to the engine's SetCookieAsync. Its body is the sequence every token-accepting
    /// method below repeats: disposal checks, RTKCheck, lock wait, token install, engine call,
    /// error translation, then token reset and key release.
    /// </summary>
    public async Task AddCookie 
    (string cookieName, string cookieValue, CancellationToken cancellationToken) {
      // Fails fast once Dispose has run, before any license check or lock wait.
      if (disposed)
        throw new ObjectDisposedException("SOAP");
      // Taken into a local so the whole call, including the finally block, uses one engine
      // reference.
      SoapClient localObj = this.obj;
      if (localObj == null)
        throw new ObjectDisposedException("SOAP");
      // Validation happens before the lock wait, so a bad runtime key fails without queuing.
      RTKCheck();
      // Waits on the shared lock under the caller's token; the returned flag records whether this
      // call entered the lock.
      bool _entered = await objLock.WaitForLockAsync(cancellationToken);
      // A key is taken only when the lock was entered; the finally block passes the same flag to
      // ReleaseCurrentKey.
      if (_entered)
        objLock.AcquireKey();
      try {
        // The token is installed only while this call holds the lock, so a waiting call does not
        // replace the token of the call that is running.
        if (_entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.SetCookieAsync( cookieName,  cookieValue);
        return;
      }
      catch (MailException e) {
        // A TaskCanceledException inside the MailException's chain escapes as is; any other engine
        // error becomes IPWorksException.
        CheckCancelException(e);
        throw new IPWorksException(e, "SOAP");
      }
      finally {
        // Restores CancellationToken.None so a later call that passes no token is not cancelled by
        // this one; skipped after disposal so the disposed engine is not called.
        if (_entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        // Runs on every path, with the entered flag deciding whether there is a key to release.
        objLock.ReleaseCurrentKey(_entered);
      }
    }

    public async Task AddNamespace 
    (string prefix, string namespaceURI) {
      await AddNamespace(prefix,namespaceURI,CancellationToken.None);
    }

    /// <summary>
    /// Forwards the prefix and namespace URI to the engine's AddHeaderAsync, using the same lock
    /// and token sequence as AddCookie.
    /// </summary>
    public async Task AddNamespace 
    (string prefix, string namespaceURI, CancellationToken cancellationToken) {
      if (disposed)
        throw new ObjectDisposedException("SOAP");
      SoapClient localObj = this.obj;
      if (localObj == null)
        throw new ObjectDisposedException("SOAP");
      RTKCheck();
      bool _entered = await objLock.WaitForLockAsync(cancellationToken);
      if (_entered)
        objLock.AcquireKey();
      try {
        if (_entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.AddHeaderAsync( prefix,  namespaceURI);
        return;
      }
      catch (MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "SOAP");
      }
      finally {
        if (_entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(_entered);
      }
    }

    public async Task AddParam 
    (string paramName, string paramValue) {
      await AddParam(paramName,paramValue,CancellationToken.None);
    }

    /// <summary>
    /// Forwards the name and value to the engine's AddParameterAsync; the result shows up in the
    /// Params collection.
    /// </summary>
    public async Task AddParam 
    (string paramName, string paramValue, CancellationToken cancellationToken) {
      if (disposed)
        throw new ObjectDisposedException("SOAP");
      SoapClient localObj = this.obj;
      if (localObj == null)
        throw new ObjectDisposedException("SOAP");
      RTKCheck();
      bool _entered = await objLock.WaitForLockAsync(cancellationToken);
      if (_entered)
        objLock.AcquireKey();
      try {
        if (_entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.AddParameterAsync( paramName,  paramValue);
        return;
      }
      catch (MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "SOAP");
      }
      finally {
        if (_entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(_entered);
      }
    }

    public async Task< string> Attr 
    (string attrName) {
      return await Attr(attrName,CancellationToken.None);
    }

    /// <summary>
    /// Returns the engine's GetValueAsync result for the attribute name, under the same lock and
    /// token sequence.
    /// </summary>
    public async Task< string> Attr 
    (string attrName, CancellationToken cancellationToken) {
      if (disposed)
        throw new ObjectDisposedException("SOAP");
      SoapClient localObj = this.obj;
      if (localObj == null)
        throw new ObjectDisposedException("SOAP");
      RTKCheck();
      bool _entered = await objLock.WaitForLockAsync(cancellationToken);
      if (_entered)
        objLock.AcquireKey();
      try {
        if (_entered) localObj.SetCancellationToken(cancellationToken);
        return await localObj.GetValueAsync( attrName);      }
      catch (MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "SOAP");
      }
      finally {
        if (_entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(_entered);
      }
    }

    public async Task BuildPacket 
    () {
      await BuildPacket(CancellationToken.None);
    }

    /// <summary>
    /// Forwards to the engine's NegotiateAsync with no arguments.
    /// </summary>
    public async Task BuildPacket 
    (CancellationToken cancellationToken) {
      if (disposed)
        throw new ObjectDisposedException("SOAP");
      SoapClient localObj = this.obj;
      if (localObj == null)
        throw new ObjectDisposedException("SOAP");
      RTKCheck();
      bool _entered = await objLock.WaitForLockAsync(cancellationToken);
      if (_entered)
        objLock.AcquireKey();
      try {
        if (_entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.NegotiateAsync();
        return;
      }
      catch (MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "SOAP");
      }
      finally {
        if (_entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(_entered);
      }
    }

    public async Task< string> Config 
    (string configurationString) {
      return await Config(configurationString,CancellationToken.None);
    }

    /// <summary>
    /// Answers a few fixed keys locally and passes every other string to the engine's ConfigAsync
    /// under the usual lock and token sequence.
    /// </summary>
    public async Task< string> Config 
    (string configurationString, CancellationToken cancellationToken) {
      if (disposed)
        throw new ObjectDisposedException("SOAP");
      SoapClient localObj = this.obj;
      if (localObj == null)
        throw new ObjectDisposedException("SOAP");
      // Exact, case-sensitive keys: these return before RTKCheck and without taking the lock, so
      // they answer even when the runtime key has not been validated.
      if (configurationString == "NodeID") {
        return NodeIdProvider.GetNodeId();
      }
      else if (configurationString == "BuildInfo") {
        // Fixed build string; the engine is not asked.
        return "26.0.9785";
      }
      else if (configurationString == "MajorVersion") {
        return "26";
      }
      else if (configurationString == "LicenseInfo") {
        // License details from LicenseHelper, using the same index and cached rtk as RTKCheck.
        return LicenseHelper.GetLicenseInfo(55, typeof(SOAP), rtk, "");
      }
      else if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
        // Reached for strings that, after trimming, start with UseFIPSCompliantAPI in any case and
        // contain '=' past position 0 of the untrimmed string; "usefipscompliantapi=true" matches,
        // "UseFIPSCompliantAPI" alone does not. The setting is applied here and the string still
        // goes on to the engine below.
        LicenseHelper.ApplyFipsSetting(rtk);
      }
      RTKCheck();
      bool _entered = await objLock.WaitForLockAsync(cancellationToken);
      if (_entered)
        objLock.AcquireKey();
      try {
        if (_entered) localObj.SetCancellationToken(cancellationToken);
        // All other strings, null included, are handled by the engine.
        return await localObj.ConfigAsync( configurationString);      }
      catch (MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "SOAP");
      }
      finally {
        if (_entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(_entered);
      }
    }

    public async Task DoEvents 
    () {
      await DoEvents(CancellationToken.None);
    }

    /// <summary>
    /// Forwards to the engine's DoEventsAsync under the usual lock and token sequence.
    /// </summary>
    public async Task DoEvents 
    (CancellationToken cancellationToken) {
      if (disposed)
        throw new ObjectDisposedException("SOAP");
      SoapClient localObj = this.obj;
      if (localObj == null)
        throw new ObjectDisposedException("SOAP");
      RTKCheck();
      bool _entered = await objLock.WaitForLockAsync(cancellationToken);
      if (_entered)
        objLock.AcquireKey();
      try {
        if (_entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.DoEventsAsync();
        return;
      }
      catch (MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "SOAP");
      }
      finally {
        if (_entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(_entered);
      }
    }

    public async Task EvalPacket 
    () {
      await EvalPacket(CancellationToken.None);
    }

    /// <summary>
    /// Forwards to the engine's CloseAsync.
    /// </summary>
    public async Task EvalPacket 
    (CancellationToken cancellationToken) {
      if (disposed)
        throw new ObjectDisposedException("SOAP");
      SoapClient localObj = this.obj;
      if (localObj == null)
        throw new ObjectDisposedException("SOAP");
      RTKCheck();
      bool _entered = await objLock.WaitForLockAsync(cancellationToken);
      if (_entered)
        objLock.AcquireKey();
      try {
        if (_entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.CloseAsync();
        return;
      }
      catch (MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "SOAP");
      }
      finally {
        if (_entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(_entered);
      }
    }

    public async Task< bool> HasXPath 
    (string XPath) {
      return await HasXPath(XPath,CancellationToken.None);
    }

    /// <summary>
    /// Returns the engine's HasPathAsync result for the given path.
    /// </summary>
    public async Task< bool> HasXPath 
    (string XPath, CancellationToken cancellationToken) {
      if (disposed)
        throw new ObjectDisposedException("SOAP");
      SoapClient localObj = this.obj;
      if (localObj == null)
        throw new ObjectDisposedException("SOAP");
      RTKCheck();
      bool _entered = await objLock.WaitForLockAsync(cancellationToken);
      if (_entered)
        objLock.AcquireKey();
      try {
        if (_entered) localObj.SetCancellationToken(cancellationToken);
        return await localObj.HasPathAsync( XPath);      }
      catch (MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "SOAP");
      }
      finally {
        if (_entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(_entered);
      }
    }

    public async Task Interrupt 
    () {
      await Interrupt(CancellationToken.None);
    }

    /// <summary>
    /// Forwards to the engine's CloseAsync2. It waits on the same lock as every other method, so it
    /// starts only once objLock admits it.
    /// </summary>
    public async Task Interrupt 
    (CancellationToken cancellationToken) {
      if (disposed)
        throw new ObjectDisposedException("SOAP");
      SoapClient localObj = this.obj;
      if (localObj == null)
        throw new ObjectDisposedException("SOAP");
      RTKCheck();
      bool _entered = await objLock.WaitForLockAsync(cancellationToken);
      if (_entered)
        objLock.AcquireKey();
      try {
        if (_entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.CloseAsync2();
        return;
      }
      catch (MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "SOAP");
      }
      finally {
        if (_entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(_entered);
      }
    }

    public async Task Reset 
    () {
      await Reset(CancellationToken.None);
    }

    /// <summary>
    /// Forwards to the engine's InterruptAsync.
    /// </summary>
    public async Task Reset 
    (CancellationToken cancellationToken) {
      if (disposed)
        throw new ObjectDisposedException("SOAP");
      SoapClient localObj = this.obj;
      if (localObj == null)
        throw new ObjectDisposedException("SOAP");
      RTKCheck();
      bool _entered = await objLock.WaitForLockAsync(cancellationToken);
      if (_entered)
        objLock.AcquireKey();
      try {
        if (_entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.InterruptAsync();
        return;
      }
      catch (MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "SOAP");
      }
      finally {
        if (_entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(_entered);
      }
    }

    public async Task SendPacket 
    () {
      await SendPacket(CancellationToken.None);
    }

    /// <summary>
    /// Forwards to the engine's CompleteAsync.
    /// </summary>
    public async Task SendPacket 
    (CancellationToken cancellationToken) {
      if (disposed)
        throw new ObjectDisposedException("SOAP");
      SoapClient localObj = this.obj;
      if (localObj == null)
        throw new ObjectDisposedException("SOAP");
      RTKCheck();
      bool _entered = await objLock.WaitForLockAsync(cancellationToken);
      if (_entered)
        objLock.AcquireKey();
      try {
        if (_entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.CompleteAsync();
        return;
      }
      catch (MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "SOAP");
      }
      finally {
        if (_entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(_entered);
      }
    }

    public async Task SendRequest 
    () {
      await SendRequest(CancellationToken.None);
    }

    /// <summary>
    /// Forwards to the engine's PrepareAsync.
    /// </summary>
    public async Task SendRequest 
    (CancellationToken cancellationToken) {
      if (disposed)
        throw new ObjectDisposedException("SOAP");
      SoapClient localObj = this.obj;
      if (localObj == null)
        throw new ObjectDisposedException("SOAP");
      RTKCheck();
      bool _entered = await objLock.WaitForLockAsync(cancellationToken);
      if (_entered)
        objLock.AcquireKey();
      try {
        if (_entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.PrepareAsync();
        return;
      }
      catch (MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "SOAP");
      }
      finally {
        if (_entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(_entered);
      }
    }

    public async Task< bool> TryXPath 
    (string xpath) {
      return await TryXPath(xpath,CancellationToken.None);
    }

    /// <summary>
    /// Returns the engine's MoveToPathAsync result as a bool instead of going through the XPath
    /// setter.
    /// </summary>
    public async Task< bool> TryXPath 
    (string xpath, CancellationToken cancellationToken) {
      if (disposed)
        throw new ObjectDisposedException("SOAP");
      SoapClient localObj = this.obj;
      if (localObj == null)
        throw new ObjectDisposedException("SOAP");
      RTKCheck();
      bool _entered = await objLock.WaitForLockAsync(cancellationToken);
      if (_entered)
        objLock.AcquireKey();
      try {
        if (_entered) localObj.SetCancellationToken(cancellationToken);
        return await localObj.MoveToPathAsync( xpath);      }
      catch (MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "SOAP");
      }
      finally {
        if (_entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(_entered);
      }
    }

    public async Task< string> Value 
    (string paramName) {
      return await Value(paramName,CancellationToken.None);
    }

    /// <summary>
    /// Returns the engine's GetParameterValueAsync result for the named parameter.
    /// </summary>
    public async Task< string> Value 
    (string paramName, CancellationToken cancellationToken) {
      if (disposed)
        throw new ObjectDisposedException("SOAP");
      SoapClient localObj = this.obj;
      if (localObj == null)
        throw new ObjectDisposedException("SOAP");
      RTKCheck();
      bool _entered = await objLock.WaitForLockAsync(cancellationToken);
      if (_entered)
        objLock.AcquireKey();
      try {
        if (_entered) localObj.SetCancellationToken(cancellationToken);
        return await localObj.GetParameterValueAsync( paramName);      }
      catch (MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "SOAP");
      }
      finally {
        if (_entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
        objLock.ReleaseCurrentKey(_entered);
      }
    }
    #endregion
  }

}
