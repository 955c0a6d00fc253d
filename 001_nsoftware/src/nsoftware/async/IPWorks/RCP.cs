using System;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

using System.ComponentModel;
namespace nsoftware.@async.IPWorks {
/// <summary>
/// The RCP component allows simple transfer of files using REXEC and RSHELL.
/// </summary>
///   <remarks>
/// RCP has no 'spec' document in which the format (in this case the "structure
/// of packets sent between remote hosts") of the protocol is defined, so some
/// guesswork and analysis of other implementations was required.
/// In most cases, this implementation works well, but as there's never been a
/// rigid standard defined for RCP, the possibility of incompatibility in the
/// future (and occasionally now) is real. Also, because RCP requires UNIX-like
/// remote hosts, no specific reporting of errors is available, errors are simply
/// reported as aborts or failures en masse.
///
/// RCP contains several firewall modes to assist with access through proxies and
/// bastion hosts. SOCKS4, SOCKS5, proxy, or a BSD style RCP style firewall (a
/// program named "passlist" is used) may be used. If a problem is encountered,
/// set the Trace on the component and look at the trace display that results
/// for further information.
///
/// RCP is used by setting the Protocol property to either prRSHELL or
/// prREXEC.
///
/// RCP uses BSD style authentication, by default (which is the authentication
/// that UNIX systems commonly use). Firewall (bastion host) authentication
/// may vary.
///
/// Because there's no method of renegotiation of the transfer mode via the
/// protocol itself, neither RemoteFile or LocalFile property in RCP can
/// reliably determine the type of transfer (Binary vs. Text). Therefore
/// the component defaults to Binary mode transfers ("bigended canoes" or
/// "long two bump strings" as UNIX like to call them).  Text mode transfers
/// can be forced by setting RemoteFile or LocalFile to have the char '*'
/// as the last character in the filename. Note that this overrides any
/// auto-detection.
///
/// Wildcards are not supported in RemoteFile or LocalFile .
///
/// In normal usage, just set the RemoteHost , User , Password , LocalFile ,
/// RemoteFile , Protocol , RemoteFile , and call GetFile() or
/// PutFile() .
///
/// RCP may be used in synchronous or asynchronous mode based upon the value
/// configured and whether event handlers are configured for the events
/// Connected and Disconnected .
/// </remarks>
[DefaultEvent("OnProgress")]
[System.ComponentModel.LicenseProvider(typeof(RCPExtraValues))]
public class RCP : System.ComponentModel.Component, TlsHandshake.IProgressEvents
{
  private static readonly object licenseManagerLock = new object();
  private static object httpCtx = null;

  public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);

  /// <summary>
  /// Returns the cached context when one is set, and null on any exception. In that case the
  /// constructor takes the plain LicenseManager.Validate path.
  /// </summary>
  private static object GetHttpContext()
  {
    try
    {
      if (httpCtx != null)
        return httpCtx;
      return GetHttpContextBase();
    }
    catch 
    {
      return null;
    }
  }

  private static object GetHttpContextBase()
  {
    return null;
  }

  /// <summary>
  /// Walks the whole InnerException chain and rethrows the first TaskCanceledException found.
  /// Cancellation then reaches the caller as cancellation and is not wrapped in IPWorksException.
  /// If no link is a cancellation, this returns and the caller wraps the original exception.
  /// </summary>
  private void CheckCancelException(Exception e)
  {
    for (Exception ie = e; ie != null; ie = ie.InnerException)
      if (ie is System.Threading.Tasks.TaskCanceledException) throw ie;
  }

  private TlsHandshake.ComponentCore obj;
  private TlsHandshake.EventCallRunner syncObj;
  private bool disposed;
  private string rtk;
  private bool rtk_pass;

  private System.ComponentModel.License lob;
  private readonly TlsHandshake.AsyncReentrantLock objLock = new TlsHandshake.AsyncReentrantLock();


  private SynchronizationContext invoker;
 
  /// <summary>
  /// Creates a new instance of the RCP class.
  /// </summary>
  public RCP() : this(null, null) {}

  public RCP(string rtk) : this(null, rtk) {}

  public RCP(System.ComponentModel.IContainer container) : this(container, null) {}

  /// <summary>
  /// Creates a new RCP class with the specified container
  /// </summary>
  /// <param name="container">Associates the control with an IContainer</param>
  public RCP(System.ComponentModel.IContainer container, string rtk)
  {
    if (container != null)
      container.Add(this);

    try
    {
      syncObj = new TlsHandshake.EventCallRunner(objLock);
      // These core defaults should stay in step with the [DefaultValue] attributes on the
      // properties below. The designer serializes only values that differ from them. For example,
      // FileMode is "0600" here and in its attribute, and Timeout is 60 in both.
      obj = new TlsHandshake.ComponentCore(this, syncObj); syncObj.Context = obj; obj.SetProductName(@"IPWorks");obj.SetBuildNumber(@"9785");obj.SetFileMode(@"0600");obj.SetRemotePath(@"");obj.SetCommandArgs(@"");obj.SetProtocol(0);obj.SetRemoteFile(@"");obj.SetRemoteHost(@"");obj.SetTimeout8(60);obj.SetWorkingDirectory(@"");
    }
    catch(TlsHandshake.MailException)
    {
    }

    //licensing
    if (TlsHandshake.LicenseChecker.IsLicensed())
    {
      this.rtk_pass = true;
    }
    else
    {
      if (rtk != null)
      {
        this.rtk = rtk;
        // Validates the key now, so a bad key fails at construction rather than at the first call.
        RTKCheck();
      }
      else
      {
        // Under a web context at runtime, validation goes through a temporary runtime licence
        // context instead of the caller's.
        if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
        {
          // The lock is taken on the LicenseManager type so that only one instance at a time swaps
          // LicenseManager.CurrentContext, which is process-wide.
          lock (typeof(System.ComponentModel.LicenseManager))
          {
            // Avoid reentrance into LicenseManager
            LicenseContext ocv = LicenseManager.CurrentContext;

            try
            {
              LicenseManager.CurrentContext = new TlsHandshake.RuntimeLicenseContext();
              // LockContext prevents CurrentContext from being changed by others until
              // UnlockContext is called with the same key object.
              LicenseManager.LockContext(licenseManagerLock);
              LicenseManager.Validate(typeof(RCP), this);
            }
            catch(Exception)
            {
              // design-time license problem
            }
            finally
            {
              // Unlock comes first because the saved context can only be restored once the context
              // is no longer locked.
              LicenseManager.UnlockContext(licenseManagerLock);
              LicenseManager.CurrentContext = ocv;
            }
          }
        }
        else
          lob = LicenseManager.Validate(typeof(RCP), this);
      }
    }

  }


	/// <summary>Information about the component. Click to visit the product web page.</summary>
	[System.ComponentModel.ParenthesizePropertyName(true)]
	[Editor("nsoftware.async.IPWorks.AboutRCPTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[Description("Information about the component. Click to visit the product web page.")]
	[DefaultValue("IPWorks 2026 - www.component-vendor.example")]
  public string About
  {
    get { return @"IPWorks 2026 [Build 9785]"; }
    // The setter ignores the value so the designer can assign About without effect.
    set {  }
  }
	/// <summary>Setting this property to the appropriate value allows RCP to be used in an unlicensed fashion.</summary>
	[DefaultValue("")]
	[Category("RCP")]
	[Description("Runtime license key (derived automatically from the development license).")]
	[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public string RuntimeLicense
	{
		get
		{
			// An explicitly supplied key always wins over a derived one.
			if (this.rtk != null && this.rtk.Length > 0)
				return this.rtk;
			else
			{
				try
				{
					int loaderr = 0;
          // Derives a key and caches it in rtk, so later reads return the same value. Any failure
          // is swallowed, and the getter then returns "" rather than null.
          this.rtk = TlsHandshake.LicenseHelper.GetRuntimeKey(45, typeof(RCP), ref loaderr);
				}
				catch(Exception) {}
				return (this.rtk != null) ? this.rtk : "";
			}
		}
		set 
		{
			// A null or empty value leaves the current key in place.
			if (value != null && value.Length > 0)
				this.rtk = value;
			// "-" clears the key. It is non-empty, so the line above first stores it, and this
			// line then replaces it with null.
			if (value == "-")
				rtk = null;
		}
	}
	/// <summary>
	/// Once validation has passed, later calls return at once. A failed validation leaves rtk_pass
	/// false, so every public method retries it.
	/// </summary>
	private void RTKCheck()
	{
		if (this.rtk_pass) return;
		TlsHandshake.LicenseHelper.ValidateRuntimeKey(45, typeof(RCP), rtk);
		this.rtk_pass = true;
	}

  private void MyDispose()
  {
    // lob is nulled after release so that a second Dispose does not release it again.
    if (this.lob != null)
    {
      this.lob.Dispose();
      this.lob = null;
    }

    if (obj != null)
      obj.Dispose();
  }

  /// <summary>
  /// Clean up resources.
  /// </summary>
  protected override void Dispose(bool disposing)
  {
    try
    {
      // If MyDispose throws, disposed stays false. The finally still lets the base Component
      // release its container registration.
      MyDispose();
      if (!disposed)
      {
        disposed = true;
      }
    }
    finally
    {
      base.Dispose(disposing);
    }
  }



		/// <summary>
		/// Fired immediately after a connection completes (or fails).
		///
		/// This event fires immediately when the client has connected to a
		/// remote host or if the process of connecting has failed.
		/// In RCP, only one connection is made at a time. GetFile and PutFile
		/// block until the transfer is complete. However, it is advantageous
		/// to set a breakpoint on the Connected event in the debugger to
		/// verify that connections fail (or succeed) when you believe they
		/// have.
		/// The StatusCode parameter and Description parameter show
		/// the state of the connection when the event fires.
		/// In the case of an unsuccessful connection, the StatusCode is a nonzero error
		/// code, and the Description describes the reason for the error. Error codes and reason
		/// from the server begin at 400. A list of error codes and their descriptions appear below.
		/// </summary>
		[Description("Fired immediately after a connection completes (or fails).")]
		  public event AsyncEventHandler<RCPConnectedEventArgs> OnConnected;

		/// <summary>
		/// Raises the Connected event for this component.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]public async Task FireConnected(int statusCode, string description, CancellationToken cancellationToken)
		{
			// The args object is built only when someone subscribed. One instance is shared by all
			// handlers, so changes one handler makes are visible to the next.
			if (OnConnected != null)
			{
				RCPConnectedEventArgs e = new RCPConnectedEventArgs(cancellationToken);

        e.Charset = obj.GetCharset();
				e._StatusCode = statusCode;e._Description = description;
				// Marks an event as active on objLock for the whole handler run. The finally below
				// always undoes it, even when a handler throws or the token is cancelled.
				objLock.IncrementActive();
				try
				{
					// Handlers run one at a time in subscription order, and each is awaited before
					// the next starts. If one throws, the remaining handlers are skipped.
					Delegate[] el = OnConnected.GetInvocationList();
          foreach (AsyncEventHandler<RCPConnectedEventArgs> handler in el)
          {
            // Checked before every handler. A cancelled token therefore skips the rest, and the
            // resulting exception goes down the same error path as a handler failure.
            e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(delegate {return handler(this, e);});
          }
					return;
				}
				catch (Exception ex)
				{
					// Code -1 marks a failure raised inside an event handler rather than by the
					// transfer itself.
					TlsHandshake.MailException __ex = new TlsHandshake.MailException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
          await ReportEventError(__ex, cancellationToken);

          // Runs after the OnError subscribers have been told, so they see the failure before the
          // core reacts to it.
          obj.OnError(__ex);
				}
				finally
				{
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>
		/// Fired to indicate changes in the connection state.
		///
		/// This event fires to indicate the current status of the connection process. In some
		/// protocols, such as HTTP and SOCKS, the proxy may respond with multiple
		/// headers, that allow the response to be returned through intermediate
		/// configuration. These intermediate responses cause both the Connection
		/// close and Connection open events to fire if there are multiple
		/// responses from the server to the client. The
		/// StatusCode parameter and the Reason parameter show the state
		/// of the connection when the event fires. In each case, StatusCode is a numeric value
		/// with a nonzero value indicating some type of error, and the Reason paramater describes
		/// the status more verbosely.
		/// </summary>
		[Description("Fired to indicate changes in the connection state.")]
		  public event AsyncEventHandler<RCPConnectionStatusEventArgs> OnConnectionStatus;

		/// <summary>
		/// Raises the ConnectionStatus event for this component.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]public async Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken)
		{
			if (OnConnectionStatus != null)
			{
				RCPConnectionStatusEventArgs e = new RCPConnectionStatusEventArgs(cancellationToken);

        e.Charset = obj.GetCharset();
				e._ConnectionEvent = connectionEvent;e._StatusCode = statusCode;e._Description = description;
				objLock.IncrementActive();
				try
				{
					// Same order and failure rules as FireConnected: one handler at a time,
					// cancellation checked before each, and the first exception stops the rest.
					Delegate[] el = OnConnectionStatus.GetInvocationList();
          foreach (AsyncEventHandler<RCPConnectionStatusEventArgs> handler in el)
          {
            e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(delegate {return handler(this, e);});
          }
					return;
				}
				catch (Exception ex)
				{
					TlsHandshake.MailException __ex = new TlsHandshake.MailException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
          await ReportEventError(__ex, cancellationToken);

          obj.OnError(__ex);
				}
				finally
				{
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>
		/// Fired when a connection is closed.
		///
		/// This event is fired when a connection is closed. The
		/// StatusCode parameter and Description parameter show
		/// the state of the connection when the event fires.
		/// </summary>
		[Description("Fired when a connection is closed.")]
		  public event AsyncEventHandler<RCPDisconnectedEventArgs> OnDisconnected;

		/// <summary>
		/// Raises the Disconnected event for this component.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]public async Task FireDisconnected(int statusCode, string description, CancellationToken cancellationToken)
		{
			if (OnDisconnected != null)
			{
				RCPDisconnectedEventArgs e = new RCPDisconnectedEventArgs(cancellationToken);

        e.Charset = obj.GetCharset();
				e._StatusCode = statusCode;e._Description = description;
				objLock.IncrementActive();
				try
				{
					// Same order and failure rules as FireConnected.
					Delegate[] el = OnDisconnected.GetInvocationList();
          foreach (AsyncEventHandler<RCPDisconnectedEventArgs> handler in el)
          {
            e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(delegate {return handler(this, e);});
          }
					return;
				}
				catch (Exception ex)
				{
					TlsHandshake.MailException __ex = new TlsHandshake.MailException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
          await ReportEventError(__ex, cancellationToken);

          obj.OnError(__ex);
				}
				finally
				{
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>
		/// Fired when information is available about errors during data delivery.
		///
		/// This event is fired in case of error. The ErrorCode and
		/// Description provide details about the error.
		/// </summary>
		[Description("Fired when information is available about errors during data delivery.")]
		  public event AsyncEventHandler<RCPErrorEventArgs> OnError;

		/// <summary>
		/// Raises the Error event for this component.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]public async Task FireError(int errorCode, string description, CancellationToken cancellationToken)
		{
			// This path does not call ReportEventError. A failing Error handler is handed straight
			// to obj.OnError instead of being raised into the same OnError handlers again.
			if (OnError != null)
			{
				RCPErrorEventArgs e = new RCPErrorEventArgs(cancellationToken);

        e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;e._Description = description;
				objLock.IncrementActive();
				try
				{
					Delegate[] el = OnError.GetInvocationList();
          foreach (AsyncEventHandler<RCPErrorEventArgs> handler in el)
          {
            e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(delegate {return handler(this, e);});
          }
					return;
				}
				catch (Exception ex)
				{
					TlsHandshake.MailException __ex = new TlsHandshake.MailException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.OnError(__ex);

				}
				finally
				{
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>
		/// This event is fired whenever data are being transferred between the localhost and RemoteHost .
		///
		/// This event is fired during GetFile and PutFile to indicate the
		/// progress of the transfer. PercentDone will always return -1
		/// when the server does not return the file size, this is typical of many
		/// servers.
		/// </summary>
		[Description("This event is fired whenever data are being transferred between the localhost and RemoteHost .")]
		  public event AsyncEventHandler<RCPProgressEventArgs> OnProgress;

		/// <summary>
		/// Raises the Progress event for this component.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]public async Task FireProgress(int percentDone, CancellationToken cancellationToken)
		{
			if (OnProgress != null)
			{
				RCPProgressEventArgs e = new RCPProgressEventArgs(cancellationToken);

        e.Charset = obj.GetCharset();
				e._PercentDone = percentDone;
				objLock.IncrementActive();
				try
				{
					// Same order and failure rules as FireConnected. PercentDone is passed through
					// unchanged, including -1.
					Delegate[] el = OnProgress.GetInvocationList();
          foreach (AsyncEventHandler<RCPProgressEventArgs> handler in el)
          {
            e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(delegate {return handler(this, e);});
          }
					return;
				}
				catch (Exception ex)
				{
					TlsHandshake.MailException __ex = new TlsHandshake.MailException(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
          await ReportEventError(__ex, cancellationToken);

          obj.OnError(__ex);
				}
				finally
				{
					objLock.DecrementActive();
				}
			}
		}
  
  /// <summary>
  /// Passes an event-handler failure to every OnError subscriber. Exceptions from those subscribers
  /// are swallowed, so the first failure stays the one that propagates through obj.OnError. Charset
  /// is not set on these args, and the token is not checked between handlers.
  /// </summary>
  private async Task ReportEventError(TlsHandshake.MailException ce, CancellationToken cancellationToken)
  {
    if (OnError != null)
    {
      RCPErrorEventArgs args = new RCPErrorEventArgs(cancellationToken);
      args._ErrorCode = ce.GetErrorCode();
      args._Description = ce.GetErrorMessage();
      try
      {
        Delegate[] el = OnError.GetInvocationList();
        foreach (AsyncEventHandler<RCPErrorEventArgs> handler in el)
          await InvokeHandler(delegate {return handler(this, args);});
      }
      catch (Exception) {}
    }
  }
  
	/// <summary>
	/// If set to a valid Control, all event calls are synchronized through it.
	/// </summary>
	[Description("If set to a valid Control, all event calls are synchronized through it.")]
	[DefaultValue(null), Browsable(true)]
  public SynchronizationContext InvokeThrough { get { return this.invoker; } set { this.invoker = value; } }

	/// <summary>
	/// Runs an event handler on InvokeThrough when that context is set and is not the current one.
	/// Otherwise it calls the handler inline, with no extra hop.
	/// </summary>
	private async Task InvokeHandler(Func<Task> invoke)
	{
		SynchronizationContext ctx = invoker;		
		if (ctx != null && ctx != SynchronizationContext.Current)
		{
			// The result is typed Task<Task> because invoke() returns the handler's own Task.
			// RunContinuationsAsynchronously stops the awaiting code from resuming inline on the
			// posting context's thread inside TrySetResult.
			TaskCompletionSource<Task> posted = new TaskCompletionSource<Task>(TaskCreationOptions.RunContinuationsAsynchronously);
      
			ctx.Post((state) => {					
				try
				{
					// If invoke() throws before it returns a Task, the catch below records the
					// exception, so the awaiter still fails instead of hanging.
					posted.TrySetResult(invoke());
				}
				catch(Exception e)
				{
					posted.TrySetException(e);
				}
			}, null);
			
			// The outer await waits until the posted callback has run. The inner await waits for
			// the handler's Task itself, so a faulted handler rethrows here.
			await await posted.Task;
		}
		else
			await invoke();
	}

		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public object SyncRoot
	{
		get {
      // Both accessors go straight to the core, so the value is whatever the core holds.
      return obj.GetSyncRoot();}
		set{
      obj.OnStateChanged2(value);}
	}

	/// <summary>This property includes the file mode for the RemoteFile .</summary>
	///   <remarks>
	/// This property specifies the file mode for the remote file. The default value is
	/// "0600" which should work in nearly all cases. However, if your server uses different
	/// values, this property may be set before performing the file transfer.
	/// </remarks>
	[Category("RCP")]
	[Description("This property includes the file mode for the RemoteFile .")]
	[DefaultValue("0600")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string FileMode
	{
		get
		{
			try
			{
				return obj.GetFileMode();
			}
			catch (TlsHandshake.MailException e)
			{
				// Core MailExceptions are rethrown as IPWorksException tagged "RCP". Every
				// property accessor below follows the same rule.
				throw new IPWorksException(e, "RCP");
			}
		}

		set
		{
			try
			{
				obj.SetFileMode(value);
			}
			catch (TlsHandshake.MailException e)
			{
				throw new IPWorksException(e, "RCP");
			}
		}
	}

	/// <summary>A set of properties related to firewall access.</summary>
	///   <remarks>
	/// If your component is to be used from behind a firewall, the properties
	/// of this type define access. Any type of firewall may be used - SOCKS
	/// versions 1-5, or generic tunnellers. The firewall type is set by setting
	/// the Firewall.FirewallType property, and other properties as necessary.
	/// </remarks>
	[Category("RCP")]
	[Description("A set of properties related to firewall access.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Browsable(true)]
	public Firewall Firewall
	{
		get
		{
			try
			{
				CertificateTools.FirewallSettings settings = this.obj.GetProxy();
				// Each read builds a new Firewall wrapper around the core's settings, and returns
				// null when the core has none.
				return (settings != null) ? new Firewall(settings) : null;
			}
			catch (TlsHandshake.MailException e)
			{
				throw new IPWorksException(e, "RCP");
			}
		}

		set
		{
			try
			{
				// Assigning null passes null to the core instead of unwrapping.
				this.obj.SetProxy((value != null) ? value.Unwrap() : null);
			}
			catch (TlsHandshake.MailException e)
			{
				throw new IPWorksException(e, "RCP");
			}
		}
	}

	/// <summary>
	/// Designer convention: Firewall is serialized only while the core reports settings.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeFirewall()
	{
		return this.Firewall != null;
	}

	/// <summary>The current status of the component.</summary>
	[Category("RCP")]
	[Description("The current status of the component.")]
	[DefaultValue(true)]
	[Browsable(true), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public bool Idle
	{
		get
		{
			try
			{
				return obj.IsIdle();
			}
			catch (TlsHandshake.MailException e)
			{
				throw new IPWorksException(e, "RCP");
			}
		}
	}


	/// <summary>This property includes the file on the local host.</summary>
	///   <remarks>
	/// Before calling PutFile, this property must be set to the filename (or pathname) of the
	/// file to be sent.
	///
	/// The component will attempt to autodetect the file type by looking at the extension of
	/// the local file. If the extension is not standard, the mode for the transfer will default to
	/// binary (image) mode. You may override this detection by providing an asterisk (*) as the
	/// last character in the pathname. This indicates that the component should send the file
	/// using ASCII (text) mode.
	/// </remarks>
	[Category("RCP")]
	[Description("This property includes the file on the local host.")]
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string LocalFile
	{
		get
		{
			try
			{
				return obj.GetRemotePath();
			}
			catch (TlsHandshake.MailException e)
			{
				throw new IPWorksException(e, "RCP");
			}
		}

		set
		{
			try
			{
				obj.SetRemotePath(value);
			}
			catch (TlsHandshake.MailException e)
			{
				throw new IPWorksException(e, "RCP");
			}
		}
	}

	/// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
	///   <remarks>
	/// If this property is left unspecified (default), the operating system will choose the local interface(s) to use. On a machine with multiple IP addresses this may result in the use of a different local interface depending on the RemoteHost. Alternatively, by setting this property, the application can direct the component to use the specified local interface. If using unassigned local interfaces then subscribe to the PacketOut event to intercept all packets and modify the source fields to make them appropriate for the local interface.
	/// If a local host is set, the component binds to that IP address locally for all outgoing connections. One reason you might do this is to force connections out a particular interface in a router or firewall situation.  If your machine has more than one IP address, and you wish to allow connections only on a particular one, you would set the LocalHost to that IP.
	/// Setting this property at runtime (while not idle) has no effect on connections already in progress. New connections will fail if LocalHost is set to an unusable value at the time of connecting.
	/// This property may also be set to the name of the local host as well, in which case the OS determines the IP address.
	/// Note: By default this property provides Dual Stack support (IPv4 and IPv6). If IPv6 is not available, it will fall back to IPv4.
	/// </remarks>
	[Category("RCP")]
	[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string LocalHost
	{
		get
		{
			try
			{
				return obj.GetLocalHost();
			}
			catch (TlsHandshake.MailException e)
			{
				throw new IPWorksException(e, "RCP");
			}
		}

		set
		{
			try
			{
				obj.SetLocalHost(value);
			}
			catch (TlsHandshake.MailException e)
			{
				throw new IPWorksException(e, "RCP");
			}
		}
	}

	/// <summary>This property includes the Transmission Control Protocol (TCP) port in the local host where the component binds.</summary>
	///   <remarks>
	/// This sets the local port that the component will use. If set to 0 (default), port will be assigned by the system.
	/// </remarks>
	[Category("RCP")]
	[Description("This property includes the Transmission Control Protocol (TCP) port in the local host where the component binds.")]
	[DefaultValue(0)]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public int LocalPort
	{
		get
		{
			try
			{
				return obj.GetLocalPort();
			}
			catch (TlsHandshake.MailException e)
			{
				throw new IPWorksException(e, "RCP");
			}
		}

		set
		{
			try
			{
				obj.SetLocalPort(value);
			}
			catch (TlsHandshake.MailException e)
			{
				throw new IPWorksException(e, "RCP");
			}
		}
	}

	/// <summary>This property includes the password associated with User .</summary>
	///   <remarks>
	/// This property includes the password associated with the user. If is is set and Protocol
	/// is set to prRexec, the component will send the additional header to provide
	/// authentication to the remote host. If is not set and Protocol is set to
	/// prRexec, the component will run the transfer without requesting further authentication from
	/// the remote host. In prRshell mode, this property will be ignored.
	/// </remarks>
	[Category("RCP")]
	[Description("This property includes the password associated with User .")]
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string Password
	{
		get
		{
			try
			{
				return obj.GetCommandArgs();
			}
			catch (TlsHandshake.MailException e)
			{
				throw new IPWorksException(e, "RCP");
			}
		}

		set
		{
			try
			{
				obj.SetCommandArgs(value);
			}
			catch (TlsHandshake.MailException e)
			{
				throw new IPWorksException(e, "RCP");
			}
		}
	}

	/// <summary>This property sets the protocol to use for the transfer.</summary>
	///   <remarks>
	/// This property sets the UNIX-style command that the component will use to perform the transfer.
	/// By default this value is set to prREXEC.
	/// </remarks>
	[Category("RCP")]
	[Description("This property sets the protocol to use for the transfer.")]
	[DefaultValue(RCPProtocols.protRexec)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public RCPProtocols Protocol
	{
		get
		{
			try
			{
				// The int from the core is cast without a range check, so a value outside
				// RCPProtocols still comes back as an enum value.
				return (RCPProtocols) obj.GetProtocol();
			}
			catch (TlsHandshake.MailException e)
			{
				throw new IPWorksException(e, "RCP");
			}
		}

		set
		{
			try
			{
				// The enum's underlying int is what the core stores. The constructor sets 0
				// directly.
				obj.SetProtocol((int) value);
			}
			catch (TlsHandshake.MailException e)
			{
				throw new IPWorksException(e, "RCP");
			}
		}
	}

	/// <summary>This property includes the file on the remote host.</summary>
	///   <remarks>
	/// Before calling PutFile, this property must be set to the filename (or pathname) of the
	/// file to be sent.
	/// </remarks>
	[Category("RCP")]
	[Description("This property includes the file on the remote host.")]
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string RemoteFile
	{
		get
		{
			try
			{
				return obj.GetRemoteFile();
			}
			catch (TlsHandshake.MailException e)
			{
				throw new IPWorksException(e, "RCP");
			}
		}

		set
		{
			try
			{
				obj.SetRemoteFile(value);
			}
			catch (TlsHandshake.MailException e)
			{
				throw new IPWorksException(e, "RCP");
			}
		}
	}

	/// <summary>This property includes the remote host to which to connect.</summary>
	///   <remarks>
	/// The remote host will be connected to when GetFile or PutFile are called.
	/// </remarks>
	[Category("RCP")]
	[Description("This property includes the remote host to which to connect.")]
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string RemoteHost
	{
		get
		{
			try
			{
				return obj.GetRemoteHost();
			}
			catch (TlsHandshake.MailException e)
			{
				throw new IPWorksException(e, "RCP");
			}
		}

		set
		{
			try
			{
				obj.SetRemoteHost(value);
			}
			catch (TlsHandshake.MailException e)
			{
				throw new IPWorksException(e, "RCP");
			}
		}
	}

	/// <summary>This property includes the port for the service (REXEC or RSHELL).</summary>
	///   <remarks>
	/// This property may be used to explicitly specify a remote port for the transfer. A default
	/// value is provided based on the value of Protocol .
	/// </remarks>
	[Category("RCP")]
	[Description("This property includes the port for the service (REXEC or RSHELL).")]
	[DefaultValue(0)]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public int RemotePort
	{
		get
		{
			try
			{
				return obj.GetRemotePort();
			}
			catch (TlsHandshake.MailException e)
			{
				throw new IPWorksException(e, "RCP");
			}
		}

		set
		{
			try
			{
				obj.SetRemotePort(value);
			}
			catch (TlsHandshake.MailException e)
			{
				throw new IPWorksException(e, "RCP");
			}
		}
	}

	/// <summary>The timeout for the component.</summary>
	///   <remarks>
	/// This property describes a timeout for the component. The component uses several different
	/// Timeout properties to control timeout behavior of blocking operations
	/// Settings this value to 0 allows the component to run in a non-blocking fashion.
	/// However, this may cause errors depending on the current state of the component and whether
	/// the component is able to immediately complete the request. If the immediate request
	/// causes an error to occur since it would block and Timeout=0, an error
	/// will be fired with an error code of WOULD_BLOCK.
	/// By default, the Timeout property is set to 60. This means that all
	/// blocking operations will be timed out after 60 seconds if they
	/// do not complete successfully. This means that the component will fire an
	/// Error event with the error code TIMEOUT if the request did not complete
	/// successfully within one minute.
	/// Note:  Timeout is always in seconds. HTTP uses a default of 0 (infinite).
	/// </remarks>
	[Category("RCP")]
	[Description("The timeout for the component.")]
	[DefaultValue(60)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public int Timeout
	{
		get
		{
			try
			{
				return obj.GetTimeout();
			}
			catch (TlsHandshake.MailException e)
			{
				throw new IPWorksException(e, "RCP");
			}
		}

		set
		{
			try
			{
				obj.SetTimeout8(value);
			}
			catch (TlsHandshake.MailException e)
			{
				throw new IPWorksException(e, "RCP");
			}
		}
	}

	/// <summary>This property includes identification of the remote user for a transfer.</summary>
	///   <remarks>
	/// This property includes the name of the remote user which will appear on the additional
	/// authentication headers that the client will send when Protocol is set to
	/// prRexec. In the case when Protocol is set to prRshell, this property
	/// will be sent to the remote host to indicate the remote user. When issuing PutFile or
	/// GetFile commands, this information must be present.
	/// </remarks>
	[Category("RCP")]
	[Description("This property includes identification of the remote user for a transfer.")]
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string User
	{
		get
		{
			try
			{
				return obj.GetWorkingDirectory();
			}
			catch (TlsHandshake.MailException e)
			{
				throw new IPWorksException(e, "RCP");
			}
		}

		set
		{
			try
			{
				obj.SetWorkingDirectory(value);
			}
			catch (TlsHandshake.MailException e)
			{
				throw new IPWorksException(e, "RCP");
			}
		}
	}

	/// <summary>config.</summary>
	/// <param name="configurationString">configurationString</param>	
	/// <returns></returns>
	public Task<string> Config(string configurationString)
	{
		return Config(configurationString, CancellationToken.None);
	}

	/// <summary>config.</summary>
	/// <param name="configurationString"></param>	
	/// <param name="cancellationToken"></param>
	/// <returns></returns>
	public async Task<string> Config(string configurationString, CancellationToken cancellationToken)
	{
		if (disposed)
		{
			throw new System.ObjectDisposedException("RCP");
		}

    // Takes a local copy of the core, so the rest of the call uses one reference even if disposal
    // happens meanwhile.
    TlsHandshake.ComponentCore locObj = obj;
		if (locObj == null)
		{
			throw new ObjectDisposedException("RCP");
		}
		
		// These exact, case-sensitive keys are answered locally. They run before RTKCheck and the
		// lock, so they work without a validated key and while another call holds the lock.
		if (configurationString == "NodeID")
			return TlsHandshake.NodeIdProvider.GetNodeId();
		else if (configurationString == "BuildInfo")
			return "26.0.9785";
		else if (configurationString == "MajorVersion")
			return "26";
		else if (configurationString == "LicenseInfo")
			return TlsHandshake.LicenseHelper.GetLicenseInfo(45, typeof(RCP), rtk, "");
		else if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
			TlsHandshake.LicenseHelper.EnableFips(rtk);

		RTKCheck();
		// WaitForLockAsync reports whether this call actually entered the lock. The cancellation
		// token is installed and cleared only when it did.
		bool __lockEnter = await objLock.WaitForLockAsync(cancellationToken);
		if (__lockEnter) objLock.AcquireKey();
		try
		{
			if (__lockEnter) 
				locObj.SetCancellationToken(cancellationToken);
			return await locObj.ConfigAsync(configurationString);
		}
    catch (TlsHandshake.MailException ex)
    {
      CheckCancelException(ex);
			throw new IPWorksException(ex, "RCP");
		}
		finally
		{
			// After disposal the core is not touched again. ReleaseCurrentKey receives the same
			// flag so that release matches whether the lock was entered.
			if (__lockEnter && !disposed)
			  locObj.SetCancellationToken(CancellationToken.None);
			objLock.ReleaseCurrentKey(__lockEnter);
		}
	}

	/// <summary>Does nothing.</summary>
	/// <remarks>
	/// DoEvents is supplied for the purposes of constructing a single tasking flow of execution. 
	/// However, all operations in the component are single tasked, and the AsyncMode (default) 
	/// executes entirely within a crude but effective message loop implemented by the component.
	/// 
	/// Alternatively, note that Interrupt is similar to calling DoEvents but will return 
	/// since it does not look for new incoming events.
	/// </remarks>
	public Task DoEvents()
	{
		return DoEvents(CancellationToken.None);
	}

	/// <summary>Does nothing.</summary>
	/// <remarks>
	/// DoEvents is supplied for the purposes of constructing a single tasking flow of execution. 
	/// However, all operations in the component are single tasked, and the AsyncMode (default) 
	/// executes entirely within a crude but effective message loop implemented by the component.
	/// 
	/// Alternatively, note that Interrupt is similar to calling DoEvents but will return 
	/// since it does not look for new incoming events.
	/// </remarks>
	/// <param name="cancellationToken"></param>
	public async Task DoEvents(CancellationToken cancellationToken)
	{
		if (disposed)
		{
			throw new System.ObjectDisposedException("RCP");
		}

    TlsHandshake.ComponentCore locObj = obj;
		if (locObj == null)
		{
			throw new ObjectDisposedException("RCP");
		}

		RTKCheck();
		// Same locking and token pattern as Config: wait, install the token, call the core, then
		// clear the token unless disposed and release the lock.
		bool __lockEnter = await objLock.WaitForLockAsync(cancellationToken);
		if (__lockEnter) objLock.AcquireKey();
		try
		{
			if (__lockEnter) 
				locObj.SetCancellationToken(cancellationToken);
			await locObj.StopAsync();
		}
    catch (TlsHandshake.MailException ex)
    {
      CheckCancelException(ex);
			throw new IPWorksException(ex, "RCP");
		}
		finally
		{
			if (__lockEnter && !disposed)
			  locObj.SetCancellationToken(CancellationToken.None);
			objLock.ReleaseCurrentKey(__lockEnter);
		}
	}

	/// <summary>Performs a file transfer from RemoteHost to the local host.</summary>
	///   <remarks>
	/// This method causes the component to send commands to RemoteHost for the purpose
	/// of requesting a file for download. Before initiating the transfer, it is necessary to set
	/// certain properties. Chiefly among them are:
	///
	/// RemotePort
	/// RemoteHost
	/// LocalFile
	/// User (and Password if using Rexec)
	///
	/// Once these are set issuing the GetFile command should instruct the component to begin a
	/// transfer of a remote file to the local host.  When the transfer is completed (successfully or
	/// not) the GetFile method call will return.
	///
	/// During the transfer, the Progress event will fire indicating the progress of the transfer.
	///
	/// </remarks>
	public Task GetFile()
	{
		return GetFile(CancellationToken.None);
	}

	/// <summary>Performs a file transfer from RemoteHost to the local host.</summary>
	///   <remarks>
	/// This method causes the component to send commands to RemoteHost for the purpose
	/// of requesting a file for download. Before initiating the transfer, it is necessary to set
	/// certain properties. Chiefly among them are:
	///
	/// RemotePort
	/// RemoteHost
	/// LocalFile
	/// User (and Password if using Rexec)
	///
	/// Once these are set issuing the GetFile command should instruct the component to begin a
	/// transfer of a remote file to the local host.  When the transfer is completed (successfully or
	/// not) the GetFile method call will return.
	///
	/// During the transfer, the Progress event will fire indicating the progress of the transfer.
	///
	/// </remarks>
	/// <param name="cancellationToken"></param>
	public async Task GetFile(CancellationToken cancellationToken)
	{
		if (disposed)
		{
			throw new System.ObjectDisposedException("RCP");
		}

    TlsHandshake.ComponentCore locObj = obj;
		if (locObj == null)
		{
			throw new ObjectDisposedException("RCP");
		}

		RTKCheck();
		// The transfer runs under objLock, so it is serialized with the other locked methods on
		// this instance.
		bool __lockEnter = await objLock.WaitForLockAsync(cancellationToken);
		if (__lockEnter) objLock.AcquireKey();
		try
		{
			if (__lockEnter) 
				locObj.SetCancellationToken(cancellationToken);
			await locObj.DownloadAsync();
		}
    catch (TlsHandshake.MailException ex)
    {
      // Cancellation surfaces as TaskCanceledException. Any other core error becomes an
      // IPWorksException tagged "RCP".
      CheckCancelException(ex);
			throw new IPWorksException(ex, "RCP");
		}
		finally
		{
			if (__lockEnter && !disposed)
			  locObj.SetCancellationToken(CancellationToken.None);
			objLock.ReleaseCurrentKey(__lockEnter);
		}
	}

	/// <summary>Stops the execution of a method and returns execution to the caller.</summary>
	///   <remarks>
	/// There are certain situations in which it is desirable to stop the execution flow of
	/// one of the other methods. For example, the component can only do one thing at a
	/// time (conceptually). Therefore, its method calls block, like the Berkeley sockets blocking
	/// mode. If a method is taking too long (awaiting response) or it is clear that a response will
	/// not arrive within the methods execution time, then setting Interrupt to True will
	/// cause the method to return.
	///
	/// Note that control does not always return to the caller immediately.
	///
	/// Likewise, a method can only be interrupted from an event handler or from a transfer.
	/// </remarks>
	public Task Interrupt()
	{
		return Interrupt(CancellationToken.None);
	}

	/// <summary>Stops the execution of a method and returns execution to the caller.</summary>
	///   <remarks>
	/// There are certain situations in which it is desirable to stop the execution flow of
	/// one of the other methods. For example, the component can only do one thing at a
	/// time (conceptually). Therefore, its method calls block, like the Berkeley sockets blocking
	/// mode. If a method is taking too long (awaiting response) or it is clear that a response will
	/// not arrive within the methods execution time, then setting Interrupt to True will
	/// cause the method to return.
	///
	/// Note that control does not always return to the caller immediately.
	///
	/// Likewise, a method can only be interrupted from an event handler or from a transfer.
	/// </remarks>
	/// <param name="cancellationToken"></param>
	public async Task Interrupt(CancellationToken cancellationToken)
	{
		if (disposed)
		{
			throw new System.ObjectDisposedException("RCP");
		}

    TlsHandshake.ComponentCore locObj = obj;
		if (locObj == null)
		{
			throw new ObjectDisposedException("RCP");
		}

		RTKCheck();
		// Same locking pattern as Config, applied to the interrupt request.
		bool __lockEnter = await objLock.WaitForLockAsync(cancellationToken);
		if (__lockEnter) objLock.AcquireKey();
		try
		{
			if (__lockEnter) 
				locObj.SetCancellationToken(cancellationToken);
			await locObj.InterruptAsync();
		}
    catch (TlsHandshake.MailException ex)
    {
      CheckCancelException(ex);
			throw new IPWorksException(ex, "RCP");
		}
		finally
		{
			if (__lockEnter && !disposed)
			  locObj.SetCancellationToken(CancellationToken.None);
			objLock.ReleaseCurrentKey(__lockEnter);
		}
	}

	/// <summary>Performs a file transfer to RemoteHost from the local host.</summary>
	///   <remarks>
	/// This method causes the component to send commands to RemoteHost for the purpose
	/// of delivering a file. Before initiating the transfer, it is necessary to set
	/// certain properties. Chiefly among them are:
	///
	/// RemotePort
	/// RemoteHost
	/// LocalFile
	/// User (and Password if using Rexec)
	///
	/// Once these are set issuing the PutFile command should instruct the component to begin a
	/// transfer of a local file to the remote host.  When the transfer is completed (successfully or
	/// not) the PutFile method call will return.
	///
	/// During the transfer, the Progress event will fire indicating the progress of the transfer.
	///
	/// </remarks>
	public Task PutFile()
	{
		return PutFile(CancellationToken.None);
	}

	/// <summary>Performs a file transfer to RemoteHost from the local host.</summary>
	///   <remarks>
	/// This method causes the component to send commands to RemoteHost for the purpose
	/// of delivering a file. Before initiating the transfer, it is necessary to set
	/// certain properties. Chiefly among them are:
	///
	/// RemotePort
	/// RemoteHost
	/// LocalFile
	/// User (and Password if using Rexec)
	///
	/// Once these are set issuing the PutFile command should instruct the component to begin a
	/// transfer of a local file to the remote host.  When the transfer is completed (successfully or
	/// not) the PutFile method call will return.
	///
	/// During the transfer, the Progress event will fire indicating the progress of the transfer.
	///
	/// </remarks>
	/// <param name="cancellationToken"></param>
	public async Task PutFile(CancellationToken cancellationToken)
	{
		if (disposed)
		{
			throw new System.ObjectDisposedException("RCP");
		}

    TlsHandshake.ComponentCore locObj = obj;
		if (locObj == null)
		{
			throw new ObjectDisposedException("RCP");
		}

		RTKCheck();
		// Same locking and cancellation pattern as GetFile.
		bool __lockEnter = await objLock.WaitForLockAsync(cancellationToken);
		if (__lockEnter) objLock.AcquireKey();
		try
		{
			if (__lockEnter) 
				locObj.SetCancellationToken(cancellationToken);
			await locObj.UploadAsync();
		}
    catch (TlsHandshake.MailException ex)
    {
      CheckCancelException(ex);
			throw new IPWorksException(ex, "RCP");
		}
		finally
		{
			if (__lockEnter && !disposed)
			  locObj.SetCancellationToken(CancellationToken.None);
			objLock.ReleaseCurrentKey(__lockEnter);
		}
	}

	/// <summary>Resets all properties and transfer settings to their default value.</summary>
	public Task Reset()
	{
		return Reset(CancellationToken.None);
	}

	/// <summary>Resets all properties and transfer settings to their default value.</summary>
	/// <param name="cancellationToken"></param>
	public async Task Reset(CancellationToken cancellationToken)
	{
		if (disposed)
		{
			throw new System.ObjectDisposedException("RCP");
		}

    TlsHandshake.ComponentCore locObj = obj;
		if (locObj == null)
		{
			throw new ObjectDisposedException("RCP");
		}

		RTKCheck();
		// Same locking and cancellation pattern as the other methods.
		bool __lockEnter = await objLock.WaitForLockAsync(cancellationToken);
		if (__lockEnter) objLock.AcquireKey();
		try
		{
			if (__lockEnter) 
				locObj.SetCancellationToken(cancellationToken);
			await locObj.ConnectAsync();
		}
    catch (TlsHandshake.MailException ex)
    {
      CheckCancelException(ex);
			throw new IPWorksException(ex, "RCP");
		}
		finally
		{
			if (__lockEnter && !disposed)
			  locObj.SetCancellationToken(CancellationToken.None);
			objLock.ReleaseCurrentKey(__lockEnter);
		}
	}

  }
}
