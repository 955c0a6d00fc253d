/*
 * Wraps an engine core object as a designer-visible component whose events report mailbox
 * listings, access rights, message headers, message details and transfer progress. The constructor
 * creates the core, hands it this component and a shared lock object, seeds its default settings,
 * and then checks licensing by one of four routes. Each event keeps its handlers in a private
 * delegate field that is updated without locks, and each Fire method is how the core raises that
 * event: it fills an argument object, takes the charset from the core, runs the handlers, and
 * turns any handler exception into an EngineException. Dispose releases the license, the core and
 * the per-operation semaphores.
 */
using System;
using FtpClient;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Security.Permissions;
using System.Threading;
using System.Threading.Tasks;

namespace nsoftware.async.GardeLia {
	[LicenseProvider(typeof(ImapExtraValues))]
	[DefaultEvent("OnTransfer")]
	public partial class Imap : System.ComponentModel.Component, IImapEvents, ISslEvents {
		/// <summary>
		/// The engine core that holds settings and raises events through the Fire methods below. It
		/// is created in the constructor and disposed by MyDispose.
		/// </summary>
		private ComponentCore obj;
		/// <summary>
		/// The lock object is created before the core and passed into it, so the component and the
		/// core share this one object.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime key given to the constructor, set through RuntimeLicense, or fetched and cached
		/// by the RuntimeLicense getter.
		/// </summary>
		private string runtimeKey;
		private bool disposed = false;
		/// <summary>
		/// Becomes true once licensing has passed, either through the static licensed check or
		/// through a successful RTKCheck. RTKCheck reads it so the key check runs only once.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Set only by the final constructor branch. MyDispose disposes it and clears it to null.
		/// </summary>
		private License license;
		/// <summary>
		/// Backing delegate fields for the events. Each one is null until a handler is added, and
		/// each Fire method returns early while its field is null.
		/// </summary>
		private EventHandler<ImapConnectionStatusEventArgs> connectionStatusHandler;
		private EventHandler<ImapEndTransferEventArgs> endTransferHandler;
		private EventHandler<ImapErrorEventArgs> errorHandler;
		private EventHandler<ImapHeaderEventArgs> headerHandler;
		private EventHandler<ImapIdleInfoEventArgs> idleInfoHandler;
		private EventHandler<ImapMailboxACLEventArgs> mailboxACLHandler;
		private EventHandler<ImapMailboxListEventArgs> mailboxListHandler;
		private EventHandler<ImapMessageInfoEventArgs> messageInfoHandler;
		private EventHandler<ImapMessagePartEventArgs> messagePartHandler;
		private EventHandler<ImapPITrailEventArgs> onPITrailHandler;
		private EventHandler<ImapSSLServerAuthenticationEventArgs> onSSLServerAuthenticationHandler;
		private EventHandler<ImapSSLStatusEventArgs> onSSLStatusHandler;
		private EventHandler<ImapStartTransferEventArgs> onStartTransferHandler;
		private EventHandler<ImapTransferEventArgs> onTransferHandler;
		/// <summary>
		/// When set and different from the calling thread's SynchronizationContext, the Fire
		/// methods pass handlers to InvokeEvent instead of calling them directly.
		/// </summary>
		private SynchronizationContext invoker;
		
		#region Properties

		/// <summary>
		/// Returns null instead of throwing: any exception raised while reading the context is
		/// caught. The constructor treats a non-null result as one of its licensing routes.
		/// </summary>
		static Object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Always returns null, so GetHttpContext is non-null only when httpCtx is non-null.
		/// </summary>
		static Object GetHttpContextBase() {
			return null;
		}

		#endregion // Properties
		
		/// <summary>
		/// Walks the InnerException chain from the outermost exception inward and rethrows the
		/// first TaskCanceledException it finds. For example, an EngineException wrapping a
		/// TaskCanceledException causes the inner exception to be thrown. If the chain holds none,
		/// the method returns and the caller decides what to do with the exception.
		/// </summary>
		private void CheckCancelException(Exception e) {
			while(e != null) {
				if (e is TaskCanceledException) {
					throw e;
				}
				e = e.InnerException;
			}
		}
		
		#region Lifecycle

		/// <summary>
		/// Each shorter constructor passes null for the container, the key, or both, to the
		/// two-argument constructor.
		/// </summary>
		public Imap() : this(null, null) { }

		public Imap(string rtk) : this(null, rtk) { }

		public Imap(IContainer container) : this(container, null) { }

		public Imap(IContainer container, string rtk) {
			// Adding to the container lets the container dispose this component together with its
			// other components.
			if (container != null) container.Add(this);

			// Default settings for the core. An EngineException from any setter is caught and
			// ignored, so the settings after the failing call keep whatever values the core
			// already had.
			try {
				// Created before the core because the core's constructor receives it.
				syncObj = new Object();
				obj = new ComponentCore(this, syncObj);
				obj.SetProductName("GardeLia");
				((ILicenseGate)obj).SetBuild("8648");
				obj.SetAuthMechanism(0);
				obj.SetAutoDecodeParts(false);
				obj.SetLocalHost("");
				// The mailbox defaults to Inbox. The other text settings start empty and the
				// numeric ones start at zero, apart from the timeout.
				obj.SetMailbox("Inbox");
				obj.SetMessageSet("");
				obj.SetLocalFile("");
				obj.SetOverwrite(false);
				obj.SetPassword("");
				obj.SetSortCriteria("");
				obj.SetStartByte(0);
				obj.SetEndByte(0);
				obj.SetTimeout(60);
				obj.SetUser("");
			}	catch (EngineException) {
			}

			// Licensing uses the first route that applies: a static licensed check, then a key
			// given to the constructor (checked by RTKCheck, which may throw out of the
			// constructor), then a runtime web context, then ordinary LicenseManager validation.
			if (ILicenseGate.IsLicensed()) {
				rtk_pass = true;
			} else if (rtk != null) {
				this.runtimeKey = rtk;
				RTKCheck();
			} else if ((GetHttpContext() != null) && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Locking on the LicenseManager type keeps concurrent constructors from
				// overlapping while they swap the process-wide CurrentContext.
				lock (typeof(System.ComponentModel.LicenseManager)) {
					System.ComponentModel.LicenseContext licAux = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						// A temporary license context is installed and locked for the Validate
						// call. Any validation failure on this route is swallowed, so construction
						// still succeeds.
						System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext2();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.Validate(typeof(Imap), this);
					} catch (Exception) {
					} finally {
						// The finally block unlocks the context and then restores the saved one.
						// This order is needed because CurrentContext cannot be changed while the
						// context is locked.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = licAux;
					}
				}
			} else {
				// Unlike the web-context route, the license is kept here so MyDispose can release
				// it. A validation failure on this route is not caught and propagates out of the
				// constructor.
				license = System.ComponentModel.LicenseManager.Validate(typeof(Imap), this);
			}
		}

		#region RTK

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("IMAP")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		public string RuntimeLicense {
			get {
				// A non-empty key that is already stored is returned without asking LicenseHelper.
				if (runtimeKey != null && runtimeKey.Length > 0) return runtimeKey;
				try {
					int ru = 0;
					// The fetched key is cached in runtimeKey, so later reads return it directly.
					// If the call throws, the key stays null and the getter returns an empty
					// string.
					runtimeKey = LicenseHelper.GetRuntimeKey(0x1f, typeof(Imap), ref ru);
				} catch (Exception) {
					/* no way to report this */
				}
				return (runtimeKey == null) ? "" : runtimeKey;
			}
			// Null and empty values are ignored. Any other value is stored first, and the value
			// "-" then clears the key back to null, so the next get fetches it again.
			set { 
				if (value != null && value.Length > 0) runtimeKey = value; 
				if (value == "-") runtimeKey = null; 
			}
		}

		/// <summary>
		/// CheckRuntimeKey is expected to throw when the key is rejected. In that case rtk_pass
		/// stays false and the constructor propagates the exception.
		/// </summary>
		void RTKCheck() {
			if (!rtk_pass) {
				LicenseHelper.CheckRuntimeKey(0x1f, typeof(Imap), runtimeKey);
				rtk_pass = true;
			}
		}

		#endregion //RTK

		/// <summary>
		/// Has no guard of its own, so it runs on every Dispose call. The license is cleared to
		/// null after disposal, but obj keeps its reference, so obj.Dispose is called again on each
		/// repeated Dispose.
		/// </summary>
		private void MyDispose() {
			if (license != null) {
				license.Dispose();
				license = null;
			}
			if (obj != null) obj.Dispose();
		}
		
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
				// The disposed flag makes the semaphore disposal below run only on the first call.
				if (!disposed) {
					disposed = true;
					AddMessageFlagsGuard.Dispose();
					AppendToMailboxGuard.Dispose();
					CheckMailboxGuard.Dispose();
					CloseMailboxGuard.Dispose();
					ConfigGuard.Dispose();
					ConnectGuard.Dispose();
					CopyToMailboxGuard.Dispose();
					CreateMailboxGuard.Dispose();
					DeleteFromMailboxGuard.Dispose();
					DeleteMailboxGuard.Dispose();
					DeleteMailboxACLGuard.Dispose();
					DisconnectGuard.Dispose();
					DoEventsGuard.Dispose();
					ExamineMailboxGuard.Dispose();
					ExpungeMailboxGuard.Dispose();
					FetchMessageHeadersGuard.Dispose();
					FetchMessageInfoGuard.Dispose();
					FetchMessagePartGuard.Dispose();
					FetchMessagePartHeadersGuard.Dispose();
					FetchMessageTextGuard.Dispose();
					GetMailboxACLGuard.Dispose();
					InterruptGuard.Dispose();
					ListMailboxesGuard.Dispose();
					ListSubscribedMailboxesGuard.Dispose();
					LocalizeDateGuard.Dispose();
					MoveToMailboxGuard.Dispose();
					NoopGuard.Dispose();
					RenameMailboxGuard.Dispose();
					ResetGuard.Dispose();
					ResetMessageFlagsGuard.Dispose();
					SearchMailboxGuard.Dispose();
					SelectMailboxGuard.Dispose();
					SetMailboxACLGuard.Dispose();
					SetMessageStreamGuard.Dispose();
					StartIdleGuard.Dispose();
					StopIdleGuard.Dispose();
					SubscribeMailboxGuard.Dispose();
					UnsetMessageFlagsGuard.Dispose();
					UnsubscribeMailboxGuard.Dispose();
				}
			} finally {
				// Runs even if MyDispose or a semaphore disposal throws, so Component still
				// removes itself from its container and raises Disposed.
				base.Dispose(disposing);
			}
		}

		#endregion

		#region Properties

		[DefaultValue("GardeLia 2022 - www.component-vendor.example")]
		[Description("Information about the component. Click to visit the product web page.")]
		[Editor("nsoftware.async.GardeLia.AboutImapTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[ParenthesizePropertyName(true)]
		public string About {
			// The getter returns a fixed string and the setter discards its value, so assignments
			// in code or in the designer have no effect.
			get { return "GardeLia 2022 [Build 8648]"; }
			set { }
		}

		#endregion
		/// <summary>
		/// Each SemaphoreSlim(1,1) starts with one free slot and allows at most one, so only one
		/// holder can have it at a time. There is one semaphore per operation name.
		/// </summary>
		private System.Threading.SemaphoreSlim AddMessageFlagsGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim AppendToMailboxGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim CheckMailboxGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim CloseMailboxGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim ConfigGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim ConnectGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim CopyToMailboxGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim CreateMailboxGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim DeleteFromMailboxGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim DeleteMailboxGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim DeleteMailboxACLGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim DisconnectGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim DoEventsGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim ExamineMailboxGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim ExpungeMailboxGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim FetchMessageHeadersGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim FetchMessageInfoGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim FetchMessagePartGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim FetchMessagePartHeadersGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim FetchMessageTextGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim GetMailboxACLGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim InterruptGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim ListMailboxesGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim ListSubscribedMailboxesGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim LocalizeDateGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim MoveToMailboxGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim NoopGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim RenameMailboxGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim ResetGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim ResetMessageFlagsGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim SearchMailboxGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim SelectMailboxGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim SendCommandGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim SetMailboxACLGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim SetMessageStreamGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim StartIdleGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim StopIdleGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim SubscribeMailboxGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim UnsetMessageFlagsGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim UnsubscribeMailboxGuard = new System.Threading.SemaphoreSlim(1,1);

		#region Events

		[Description("This event is fired to indicate changes in the connection state.")]
		public event EventHandler<ImapConnectionStatusEventArgs> OnConnectionStatus {
			// Lock-free add: read the current delegate, build the combined delegate, and store it
			// only if the field still holds what was read. Delegates are immutable, so Combine
			// builds a new list and leaves the old one unchanged.
			add {
				EventHandler<ImapConnectionStatusEventArgs> seen = connectionStatusHandler, prior;
				do {
					prior = seen;
					// CompareExchange returns the value that was in the field. If another thread
					// changed the field after the read, that value differs from prior, and the
					// loop retries with the newer list instead of losing the other thread's
					// change.
					seen = Interlocked.CompareExchange(ref connectionStatusHandler, (EventHandler<ImapConnectionStatusEventArgs>)Delegate.Combine(prior, value), prior);
				} while (!ReferenceEquals(seen, prior));
			}
			// Removal uses the same retry loop with Delegate.Remove. Removing a handler that was
			// never added leaves the list unchanged, and removing the last one sets the field back
			// to null.
			remove {
				EventHandler<ImapConnectionStatusEventArgs> seen = connectionStatusHandler, prior;
				do {
					prior = seen;
					seen = Interlocked.CompareExchange(ref connectionStatusHandler, (EventHandler<ImapConnectionStatusEventArgs>)Delegate.Remove(prior, value), prior);
				} while (!ReferenceEquals(seen, prior));
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			// With no subscribers, the method returns before building arguments, so the core's
			// charset is not read either.
			if (connectionStatusHandler == null) return;
			ImapConnectionStatusEventArgs e = new ImapConnectionStatusEventArgs();
			// The charset is copied from the core at fire time, so each argument object reflects
			// the core's current setting.
			e.Charset = obj.GetCharset();
			e._ConnectionEvent = connectionEvent;
			e._StatusCode = statusCode;
			e._Description = description;
			try {
				// Handlers are marshalled only when a context was captured and the current thread
				// is running under a different one. Otherwise they run synchronously on the
				// calling thread.
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(connectionStatusHandler, e);
				}
				else {
					connectionStatusHandler(this, e);
				}
			}
			catch(Exception ex) {
 				// A handler exception is wrapped with code -1 and its message, reported through
 				// ReportEventError, and then handed to the core's InternalThrow.
 				EngineException le = new EngineException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
 				ReportEventError(le);
				obj.InternalThrow(le);
			}
		}
		
		[Description("This event is fired when the message or the part data finishes transferring.")]
		public event EventHandler<ImapEndTransferEventArgs> OnEndTransfer {
			add {
				EventHandler<ImapEndTransferEventArgs> seen = endTransferHandler, prior;
				do {
					prior = seen;
					seen = Interlocked.CompareExchange(ref endTransferHandler, (EventHandler<ImapEndTransferEventArgs>)Delegate.Combine(prior, value), prior);
				} while (!ReferenceEquals(seen, prior));
			}
			remove {
				EventHandler<ImapEndTransferEventArgs> seen = endTransferHandler, prior;
				do {
					prior = seen;
					seen = Interlocked.CompareExchange(ref endTransferHandler, (EventHandler<ImapEndTransferEventArgs>)Delegate.Remove(prior, value), prior);
				} while (!ReferenceEquals(seen, prior));
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction) {
			// Follows the same pattern as FireConnectionStatus: an early return with no handlers,
			// a charset copy, direct or marshalled invocation, and wrapping of handler exceptions.
			if (endTransferHandler == null) return;
			ImapEndTransferEventArgs e = new ImapEndTransferEventArgs();
			e.Charset = obj.GetCharset();
			e._Direction = direction;
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(endTransferHandler, e);
				}
				else {
					endTransferHandler(this, e);
				}
			}
			catch(Exception ex) {
 				EngineException le = new EngineException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
 				ReportEventError(le);
				obj.InternalThrow(le);
			}
		}

		
		[Description("Information about errors during data delivery.")]
		public event EventHandler<ImapErrorEventArgs> OnError {
			add {
				EventHandler<ImapErrorEventArgs> seen = errorHandler, prior;
				do {
					prior = seen;
					seen = Interlocked.CompareExchange(ref errorHandler, (EventHandler<ImapErrorEventArgs>)Delegate.Combine(prior, value), prior);
				} while (!ReferenceEquals(seen, prior));
			}
			remove {
				EventHandler<ImapErrorEventArgs> seen = errorHandler, prior;
				do {
					prior = seen;
					seen = Interlocked.CompareExchange(ref errorHandler, (EventHandler<ImapErrorEventArgs>)Delegate.Remove(prior, value), prior);
				} while (!ReferenceEquals(seen, prior));
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (errorHandler == null) return;
			ImapErrorEventArgs e = new ImapErrorEventArgs();
			e.Charset = obj.GetCharset();
			e._ErrorCode = errorCode;
			e._Description = description;
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(errorHandler, e);
				}
				else {
					errorHandler(this, e);
				}
			}
			catch(Exception ex) {
 				// Unlike the other Fire methods, this one passes the wrapped exception straight to
 				// InternalThrow without calling ReportEventError.
 				EngineException le = new EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				obj.InternalThrow(le);
			}
		}
		
		[Description("This event is fired every time a header line comes in.")]
		public event EventHandler<ImapHeaderEventArgs> OnHeader {
			add {
				EventHandler<ImapHeaderEventArgs> seen = headerHandler, prior;
				do {
					prior = seen;
					seen = Interlocked.CompareExchange(ref headerHandler, (EventHandler<ImapHeaderEventArgs>)Delegate.Combine(prior, value), prior);
				} while (!ReferenceEquals(seen, prior));
			}
			remove {
				EventHandler<ImapHeaderEventArgs> seen = headerHandler, prior;
				do {
					prior = seen;
					seen = Interlocked.CompareExchange(ref headerHandler, (EventHandler<ImapHeaderEventArgs>)Delegate.Remove(prior, value), prior);
				} while (!ReferenceEquals(seen, prior));
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeader(string field, string value) {
			if (headerHandler == null) return;
			ImapHeaderEventArgs e = new ImapHeaderEventArgs();
			e.Charset = obj.GetCharset();
			e._Field = field;
			e._Value = value;
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(headerHandler, e);
				}
				else {
					headerHandler(this, e);
				}
			}
			catch(Exception ex) {
 				EngineException le = new EngineException(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
 				ReportEventError(le);
				obj.InternalThrow(le);
			}
		}
		
		[Description("This event fires whenever responses from the server are received while idling.")]
		public event EventHandler<ImapIdleInfoEventArgs> OnIdleInfo {
			add {
				EventHandler<ImapIdleInfoEventArgs> seen = idleInfoHandler, prior;
				do {
					prior = seen;
					seen = Interlocked.CompareExchange(ref idleInfoHandler, (EventHandler<ImapIdleInfoEventArgs>)Delegate.Combine(prior, value), prior);
				} while (!ReferenceEquals(seen, prior));
			}
			remove {
				EventHandler<ImapIdleInfoEventArgs> seen = idleInfoHandler, prior;
				do {
					prior = seen;
					seen = Interlocked.CompareExchange(ref idleInfoHandler, (EventHandler<ImapIdleInfoEventArgs>)Delegate.Remove(prior, value), prior);
				} while (!ReferenceEquals(seen, prior));
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireIdleInfo(string message, bool[] cancel) {
			if (idleInfoHandler == null) return;
			ImapIdleInfoEventArgs e = new ImapIdleInfoEventArgs();
			e.Charset = obj.GetCharset();
			e._Message = message;
			// Reading cancel[0] happens only after the handler check, so with no subscribers even
			// a null or empty array is never touched.
			e._Cancel = cancel[0];
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(idleInfoHandler, e);
				}
				else {
					idleInfoHandler(this, e);
				}
			}
			catch(Exception ex) {
 				EngineException le = new EngineException(ex, -1, "An unhandled error occurred in the IdleInfo event handler: " + ex.Message);
 				ReportEventError(le);
				obj.InternalThrow(le);
			}
			// Runs after the try block, so the flag set by the handlers reaches the caller
			// whenever control returns past the catch. For example, a handler that sets Cancel to
			// true leaves cancel[0] true.
			cancel[0] = e._Cancel;
		}
		
		[Description("This event fires for each set of access control rights returned by the server.")]
		public event EventHandler<ImapMailboxACLEventArgs> OnMailboxACL {
			add {
				EventHandler<ImapMailboxACLEventArgs> seen = mailboxACLHandler, prior;
				do {
					prior = seen;
					seen = Interlocked.CompareExchange(ref mailboxACLHandler, (EventHandler<ImapMailboxACLEventArgs>)Delegate.Combine(prior, value), prior);
				} while (!ReferenceEquals(seen, prior));
			}
			remove {
				EventHandler<ImapMailboxACLEventArgs> seen = mailboxACLHandler, prior;
				do {
					prior = seen;
					seen = Interlocked.CompareExchange(ref mailboxACLHandler, (EventHandler<ImapMailboxACLEventArgs>)Delegate.Remove(prior, value), prior);
				} while (!ReferenceEquals(seen, prior));
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireMailboxACL(string mailbox, string user, string rights) {
			// The core calls this once for each access-rights entry it reports, and each call
			// raises the event once with a mailbox, a user and a rights string.
			if (mailboxACLHandler == null) return;
			ImapMailboxACLEventArgs e = new ImapMailboxACLEventArgs();
			e.Charset = obj.GetCharset();
			e._Mailbox = mailbox;
			e._User = user;
			e._Rights = rights;
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(mailboxACLHandler, e);
				}
				else {
					mailboxACLHandler(this, e);
				}
			}
			catch(Exception ex) {
 				EngineException le = new EngineException(ex, -1, "An unhandled error occurred in the MailboxACL event handler: " + ex.Message);
 				ReportEventError(le);
				obj.InternalThrow(le);
			}
		}
		
		[Description("This event fires for each mailbox received through the ListMailboxes and ListSubscribedMailboxes methods.")]
		public event EventHandler<ImapMailboxListEventArgs> OnMailboxList {
			add {
				EventHandler<ImapMailboxListEventArgs> seen = mailboxListHandler, prior;
				do {
					prior = seen;
					seen = Interlocked.CompareExchange(ref mailboxListHandler, (EventHandler<ImapMailboxListEventArgs>)Delegate.Combine(prior, value), prior);
				} while (!ReferenceEquals(seen, prior));
			}
			remove {
				EventHandler<ImapMailboxListEventArgs> seen = mailboxListHandler, prior;
				do {
					prior = seen;
					seen = Interlocked.CompareExchange(ref mailboxListHandler, (EventHandler<ImapMailboxListEventArgs>)Delegate.Remove(prior, value), prior);
				} while (!ReferenceEquals(seen, prior));
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireMailboxList(string mailbox, string separator, string flags) {
			// The mailbox name, hierarchy separator and flags are passed through exactly as the
			// core supplies them. No parsing happens here.
			if (mailboxListHandler == null) return;
			ImapMailboxListEventArgs e = new ImapMailboxListEventArgs();
			e.Charset = obj.GetCharset();
			e._Mailbox = mailbox;
			e._Separator = separator;
			e._Flags = flags;
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(mailboxListHandler, e);
				}
				else {
					mailboxListHandler(this, e);
				}
			}
			catch(Exception ex) {
 				EngineException le = new EngineException(ex, -1, "An unhandled error occurred in the MailboxList event handler: " + ex.Message);
 				ReportEventError(le);
				obj.InternalThrow(le);
			}
		}
		
		[Description("This event is fired with information for the messages retrieved by the server.")]
		public event EventHandler<ImapMessageInfoEventArgs> OnMessageInfo {
			add {
				EventHandler<ImapMessageInfoEventArgs> seen = messageInfoHandler, prior;
				do {
					prior = seen;
					seen = Interlocked.CompareExchange(ref messageInfoHandler, (EventHandler<ImapMessageInfoEventArgs>)Delegate.Combine(prior, value), prior);
				} while (!ReferenceEquals(seen, prior));
			}
			remove {
				EventHandler<ImapMessageInfoEventArgs> seen = messageInfoHandler, prior;
				do {
					prior = seen;
					seen = Interlocked.CompareExchange(ref messageInfoHandler, (EventHandler<ImapMessageInfoEventArgs>)Delegate.Remove(prior, value), prior);
				} while (!ReferenceEquals(seen, prior));
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireMessageInfo(string messageId, string subject, string messageDate, string from, string flags, long size) {
			if (messageInfoHandler == null) return;
			ImapMessageInfoEventArgs e = new ImapMessageInfoEventArgs();
			e.Charset = obj.GetCharset();
			e._MessageId = messageId;
			e._Subject = subject;
			e._MessageDate = messageDate;
			e._From = from;
			e._Flags = flags;
			e._Size = size;
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(messageInfoHandler, e);
				}
				else {
					messageInfoHandler(this, e);
				}
			}
			catch(Exception ex) {
 				EngineException le = new EngineException(ex, -1, "An unhandled error occurred in the MessageInfo event handler: " + ex.Message);
 				ReportEventError(le);
				obj.InternalThrow(le);
			}
		}
		
		[Description("This event is fired for each message part when FetchMessageInfo is called.")]
		public event EventHandler<ImapMessagePartEventArgs> OnMessagePart {
			// Uses the same compare-and-exchange add and remove loops as the other events, with
			// the messagePartHandler field as backing store.
			add {
				EventHandler<ImapMessagePartEventArgs> seen = messagePartHandler, prior;
				do {
					prior = seen;
					seen = Interlocked.CompareExchange(ref messagePartHandler, (EventHandler<ImapMessagePartEventArgs>)Delegate.Combine(prior, value), prior);
				} while (!ReferenceEquals(seen, prior));
			}
			remove {
				EventHandler<ImapMessagePartEventArgs> seen = messagePartHandler, prior;
				do {
					prior = seen;
					seen = Interlocked.CompareExchange(ref messagePartHandler, (EventHandler<ImapMessagePartEventArgs>)Delegate.Remove(prior, value), prior);
				} while (!ReferenceEquals(seen, prior));
			}
		}
		#endregion
	}
}
