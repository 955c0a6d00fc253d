/*
 * Wraps a SessionHandler kept in obj as a designer-friendly REST client component: public
 * properties and request methods forward to obj, and public Fire methods turn raised values into
 * .NET events. The constructor seeds obj with default settings and then checks the license, either
 * with a runtime key through RTKCheck or through LicenseManager. The request and query methods run
 * RTKCheck before reaching obj; property accessors go to obj directly. Fire methods call handlers
 * on the current thread or, when InvokeThrough names another SynchronizationContext, through
 * InvokeEvent, and route handler exceptions to OnError and obj.StoreEventError. EngineException2
 * thrown by obj is rethrown as GardeLiaRestException by the methods and accessors.
 */
using System;
using System.ComponentModel;
using System.Threading;
using FtpClient;

namespace nsoftware.GardeLia {
	/// <summary>
	/// LicenseManager.Validate(typeof(Rest), this), called from the constructor, looks up this
	/// attribute and uses RestExtraValues as the license provider. DefaultEvent makes OnTransfer
	/// the event a designer opens when the component is double-clicked.
	/// </summary>
	[LicenseProviderAttribute(typeof(RestExtraValues))]	
	[DefaultEvent("OnTransfer")]
	public class Rest : System.ComponentModel.Component, IRestComponent, IComponentControl {
		/// <summary>
		/// Static, so every Rest instance passes the same object to LicenseManager.LockContext and
		/// UnlockContext. UnlockContext only releases a lock taken with the same object, so both
		/// calls must use this one.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		/// <summary>
		/// Nothing in this class assigns httpCtx, so GetHttpContext returns whatever
		/// GetHttpContextBase gives. The constructor takes its runtime-context branch only when
		/// this is non-null.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// The catch turns any exception from the lookup into null, so a failed lookup sends the
		/// constructor to its plain LicenseManager.Validate branch rather than aborting
		/// construction.
		/// </summary>
		static private object GetHttpContext()
		{ try { return httpCtx ?? GetHttpContextBase(); } catch { return null; } }
		static private object GetHttpContextBase()
		{ return null; }
	
		#region Member variables

/// <summary>
/// Shared by every member: each property, method and Fire method reads or writes state through this
/// one handler, created once in the constructor and disposed in MyDispose.
/// </summary>
private SessionHandler obj;
/// <summary>
/// Handed to SessionHandler at construction and locked by InvokeEvent, so the handler and the event
/// marshaling hold the same monitor object.
/// </summary>
private System.Object syncObj;
/// <summary>
/// Runtime license key. Set by the constructor argument or the RuntimeLicense setter, filled lazily
/// by the RuntimeLicense getter, and passed to LicenseHelper2 by RTKCheck and Config.
/// </summary>
private string rtk;
/// <summary>
/// Holds the License from LicenseManager.Validate in the design-time/default branch only; the
/// runtime-context and runtime-key branches leave it null, and MyDispose disposes it when set.
/// </summary>
private System.ComponentModel.License lob;
		#endregion
		
		#region Constructors and Destructors
			/// <summary>
			/// All three public constructors chain into the two-argument one, so setup and
			/// licensing live in a single place; a null key means "no runtime key given".
			/// </summary>
			public Rest() : this(null, null) { }

		public Rest(string rtk) : this(null, rtk) { } 
		
		public Rest(System.ComponentModel.IContainer container) : this(container, null) { }
		
		/// <summary>
		/// Set after the first LicenseHelper2.F call in RTKCheck returns, so later RTKCheck calls
		/// on this instance skip the check.
		/// </summary>
		private bool rtk_pass = false;
		
		/// <summary>
		/// Order is fixed: join the container, build and seed obj, then license. Licensing runs
		/// last, so a failing Validate in the final branch throws after obj already exists; lob
		/// stays null then.
		/// </summary>
		public Rest(System.ComponentModel.IContainer container, string rtk) {
    		// Added before anything can throw, so if licensing throws the container already holds
    		// this component.
    		if (container != null)container.Add(this);
			// One try covers all setup calls. If any of them throws EngineException2, the
			// remaining defaults are skipped, the exception is dropped and construction continues
			// to the license check.
			try {
				syncObj = new System.Object();
				// obj receives this component and syncObj, so syncObj must be created first.
				obj = new SessionHandler(this, syncObj);
				// The same build string 8648 appears in About and in the BuildInfo Config answer.
				obj.EU("GardeLia");
				obj.vv("8648");
				// These seeds use the same obj calls as the property setters: Sp for Accept, So
				// for Authorization, SJ for AuthScheme, SetEnabled for BuildDOM (default true), SW
				// for FollowRedirects, pH for LocalFile, mt for Password, XV for SSLProvider and
				// nU for Timeout (60, matching its DefaultValue).
				obj.Sp("");
				obj.So("");
				obj.SJ(0);
				obj.SetEnabled(true);
				obj.SW(0);
				obj.pH("");
				obj.mt("");
				obj.XV(0);
				obj.nU(60);
				// Continues the seeding: TransferredDataLimit 0, URL, User through mH, Validate
				// true through SetIgnoreCase, XErrorPath through SetCacheKey, and XPath through
				// SetCharset, each matching its property's DefaultValue.
				obj.SetTransferredDataLimit(0L);
				obj.SetRequestUrl("");
				obj.mH("");
				obj.SetIgnoreCase(true);
				obj.SetCacheKey("");
				obj.SetCharset("");
			} catch (EngineException2) {
			}

			
			// A key from the caller wins over both LicenseManager paths; RTKCheck runs now, so
			// later method calls skip the check through rtk_pass.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			}
			else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				
				// Locking typeof(LicenseManager) serializes this swap of the process-wide
				// CurrentContext across threads running this branch.
				lock(typeof(LicenseManager)) {
					LicenseContext savedLicenseContext = LicenseManager.CurrentContext;
					try {
						// Validate runs under a fresh RuntimeLicenseContext instead of whatever
						// context is current; the old one is saved first so the finally block can
						// put it back.
						LicenseManager.CurrentContext = new RuntimeLicenseContext();
						// LockContext stops other code from replacing CurrentContext until
						// UnlockContext is called with the same licenseManagerLock object.
						LicenseManager.LockContext(licenseManagerLock);
						// The returned License is not kept and any exception from Validate is
						// swallowed, so in this branch a failed validation neither stops
						// construction nor sets lob.
						LicenseManager.Validate(typeof(Rest), this);
					}
					catch (Exception) {
					}
					finally {
						// Unlock must come before the restore: while the context is locked,
						// assigning LicenseManager.CurrentContext throws, so swapping these two
						// lines would fail to put back savedLicenseContext.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = savedLicenseContext;
					}
				}
			}
			else {
				// LicenseManager.Validate throws LicenseException when the provider grants no
				// license, so construction fails here; a granted License is kept in lob for
				// MyDispose.
				lob = LicenseManager.Validate(typeof(Rest), this);
			}
		}	

		
		#region Dispose
		

		/// <summary>
		/// lob is cleared after disposal so a repeated Dispose skips it; obj is not cleared, so
		/// each Dispose call reaches obj.Dispose again.
		/// </summary>
		private void MyDispose() {
			
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}
		
		/// <summary>
		/// base.Dispose sits in finally so the Component base still removes itself from its site
		/// and raises Disposed even when MyDispose throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}
		#endregion

		#endregion //Constructors and Destructors
		
		#region Properties
		/// <summary>
		/// When set to a SynchronizationContext other than the one current on the firing thread,
		/// Fire methods hand handlers to InvokeEvent, which posts them to this context and waits;
		/// null or the current context means a direct call.
		/// </summary>
		[Browsable(true)]
[DefaultValue((string)null)]
[Description("If set to a valid Control, all event calls are synchronized through it.")]

		public System.Threading.SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}
		
		
			
		/// <summary>
		/// The getter always returns the fixed product and build string; the setter drops any
		/// value, so assigning About, including from designer-generated code, has no effect.
		/// </summary>
		[ParenthesizePropertyName(true)]
		[DefaultValue("GardeLia 2022 - www.vendor.example")]
		[Description("Information about the component. Click to visit the product web page.")]
		[Editor("nsoftware.GardeLia.AboutRestTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About {
			get { return "GardeLia 2022 [Build 8648]"; } 
			set {  }
		}
		
			
		/// <summary>
		/// Hidden from the property grid but serialized as content, so designer-generated code can
		/// persist the key.
		/// </summary>
		[Category("REST")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public string RuntimeLicense {
			get {
				// A non-empty cached key is returned as is, so LicenseHelper2.d is consulted at
				// most until it once yields a non-empty value.
				if (rtk != null && rtk.Length > 0) return rtk;
				try { int rtype = 0;
				// rtype is passed by reference and not read afterwards. If LicenseHelper2.d
				// throws, the getter returns "" and rtk keeps its prior value, so the next read
				// tries again.
				rtk = LicenseHelper2.d(34, typeof(Rest), ref rtype); } catch (Exception) { return ""; } 
				return rtk ?? ""; 
			}
			// Null and "" are ignored. For "-", the first test stores "-" and the second then sets
			// rtk to null, so "-" clears the key and the next getter read derives it afresh.
			set { if (value != null && value.Length > 0) { rtk = value; }
			if (value == "-")rtk = null; }
		}
		
		
		
		
		
		
		
		/// <summary>
		/// Runs LicenseHelper2.F with rtk at most once successfully per instance. rtk_pass is set
		/// only after F returns, so if F throws the flag stays false and the next call checks
		/// again.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				LicenseHelper2.F(34, typeof(Rest), rtk);
				rtk_pass = true;
			}
		}
		
		#endregion
		
		#region Events
		#region OnCharacters Event
		/// <summary>
		/// Each event below follows one pattern: a delegate type, the event, and a hidden public
		/// Fire method that copies its arguments into fresh event args and invokes the handlers.
		/// </summary>
		public delegate void OnCharactersHandler(object sender, RestCharactersEventArgs e);
		
		[Description("Fired for plain text segments of the input stream.")]
		public event OnCharactersHandler OnCharacters;
		
		/// <summary>
		/// Does nothing when no handler is attached. e.Charset is read from obj.pH() before the
		/// try, so an EngineException2 from that call reaches the caller of FireCharacters instead
		/// of OnError.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCharacters(string text) {
			RestCharactersEventArgs e = new RestCharactersEventArgs();
			
			if (OnCharacters != null) {
				e.Charset = obj.pH();
				e._Text = text;
				try {
					
    					// Comparing by reference: a null invoker, or the context already current
    					// on this thread, calls handlers directly; any other context goes through
    					// InvokeEvent. Called directly, a multicast delegate stops at the first
    					// handler that throws, so later handlers are skipped.
    					if ((invoker != null) && (invoker != SynchronizationContext.Current) ) {
                        	InvokeEvent(OnCharacters, e);
					} else OnCharacters(this, e);
				}
				catch (Exception ex) {
					// A handler exception is wrapped with code -1 and never escapes to the caller
					// of Fire. It goes to OnError and then back to obj through StoreEventError.
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the Characters event handler: " + ex.Message);
						ReportEventError(ie);
						obj.StoreEventError(ie);
				}			
			}			
		}
		#endregion
		
		#region OnComment Event
		public delegate void OnCommentHandler(object sender, RestCommentEventArgs e);
		
		[Description("Fired when a comment section is encountered.")]
		public event OnCommentHandler OnComment;
		
		/// <summary>
		/// Comment text from the parser, delivered like FireCharacters; handler errors get the -1
		/// code and the Comment event name in their message.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireComment(string text) {
			RestCommentEventArgs e = new RestCommentEventArgs();
			
			if (OnComment != null) {
				e.Charset = obj.pH();
				e._Text = text;
				try {
					
    					if ((invoker != null) && (invoker != SynchronizationContext.Current) ) {
                        	InvokeEvent(OnComment, e);
					} else OnComment(this, e);
				}
				catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the Comment event handler: " + ex.Message);
						ReportEventError(ie);
						obj.StoreEventError(ie);
				}			
			}			
		}
		#endregion
		
		#region OnConnected Event
		public delegate void OnConnectedHandler(object sender, RestConnectedEventArgs e);
		
		[Description("This event is fired immediately after a connection completes (or fails).")]
		public event OnConnectedHandler OnConnected;
		
		/// <summary>
		/// statusCode and description go into the args as given; this method neither checks nor
		/// maps them.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description) {
			RestConnectedEventArgs e = new RestConnectedEventArgs();
			
			if (OnConnected != null) {
				e.Charset = obj.pH();
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					
    					if ((invoker != null) && (invoker != SynchronizationContext.Current) ) {
                        	InvokeEvent(OnConnected, e);
					} else OnConnected(this, e);
				}
				catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
						ReportEventError(ie);
						obj.StoreEventError(ie);
				}			
			}			
		}
		#endregion
		
		#region OnConnectionStatus Event
		public delegate void OnConnectionStatusHandler(object sender, RestConnectionStatusEventArgs e);
		
		[Description("This event is fired to indicate changes in the connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;
		
		/// <summary>
		/// Carries three values: connectionEvent, statusCode and description, copied unchanged into
		/// the args before dispatch.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			RestConnectionStatusEventArgs e = new RestConnectionStatusEventArgs();
			
			if (OnConnectionStatus != null) {
				e.Charset = obj.pH();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					
    					if ((invoker != null) && (invoker != SynchronizationContext.Current) ) {
                        	InvokeEvent(OnConnectionStatus, e);
					} else OnConnectionStatus(this, e);
				}
				catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
						ReportEventError(ie);
						obj.StoreEventError(ie);
				}			
			}			
		}
		#endregion
		
		#region OnDisconnected Event
		public delegate void OnDisconnectedHandler(object sender, RestDisconnectedEventArgs e);
		
		[Description("This event is fired when a connection is closed.")]
		public event OnDisconnectedHandler OnDisconnected;
		
		/// <summary>
		/// Same dispatch and error path as FireConnected, with the status code and description for
		/// the closed connection.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description) {
			RestDisconnectedEventArgs e = new RestDisconnectedEventArgs();
			
			if (OnDisconnected != null) {
				e.Charset = obj.pH();
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					
    					if ((invoker != null) && (invoker != SynchronizationContext.Current) ) {
                        	InvokeEvent(OnDisconnected, e);
					} else OnDisconnected(this, e);
				}
				catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
						ReportEventError(ie);
						obj.StoreEventError(ie);
				}			
			}			
		}
		#endregion
		
		#region OnEndElement Event
		public delegate void OnEndElementHandler(object sender, RestEndElementEventArgs e);
		
		[Description("Fired when an end-element tag is encountered.")]
		public event OnEndElementHandler OnEndElement;
		
		/// <summary>
		/// isEmpty is copied unchanged from the caller alongside the namespace, local name and
		/// qualified name.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndElement(string nameSpace, string element, string QName, bool isEmpty) {
			RestEndElementEventArgs e = new RestEndElementEventArgs();
			
			if (OnEndElement != null) {
				e.Charset = obj.pH();
				e._Namespace = nameSpace;
				e._Element = element;
				e._QName = QName;
				e._IsEmpty = isEmpty;
				try {
					
    					if ((invoker != null) && (invoker != SynchronizationContext.Current) ) {
                        	InvokeEvent(OnEndElement, e);
					} else OnEndElement(this, e);
				}
				catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the EndElement event handler: " + ex.Message);
						ReportEventError(ie);
						obj.StoreEventError(ie);
				}			
			}			
		}
		#endregion
		
		#region OnEndPrefixMapping Event
		public delegate void OnEndPrefixMappingHandler(object sender, RestEndPrefixMappingEventArgs e);
		
		[Description("Fired when leaving the scope of a namespace declaration.")]
		public event OnEndPrefixMappingHandler OnEndPrefixMapping;
		
		/// <summary>
		/// Only the prefix is passed; unlike FireStartPrefixMapping there is no URI.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndPrefixMapping(string prefix) {
			RestEndPrefixMappingEventArgs e = new RestEndPrefixMappingEventArgs();
			
			if (OnEndPrefixMapping != null) {
				e.Charset = obj.pH();
				e._Prefix = prefix;
				try {
					
    					if ((invoker != null) && (invoker != SynchronizationContext.Current) ) {
                        	InvokeEvent(OnEndPrefixMapping, e);
					} else OnEndPrefixMapping(this, e);
				}
				catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the EndPrefixMapping event handler: " + ex.Message);
						ReportEventError(ie);
						obj.StoreEventError(ie);
				}			
			}			
		}
		#endregion
		
		#region OnEndTransfer Event
		public delegate void OnEndTransferHandler(object sender, RestEndTransferEventArgs e);
		
		[Description("This event is fired when a document finishes transferring.")]
		public event OnEndTransferHandler OnEndTransfer;
		
		/// <summary>
		/// direction is passed through as an int; this method gives its values no meaning.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction) {
			RestEndTransferEventArgs e = new RestEndTransferEventArgs();
			
			if (OnEndTransfer != null) {
				e.Charset = obj.pH();
				e._Direction = direction;
				try {
					
    					if ((invoker != null) && (invoker != SynchronizationContext.Current) ) {
                        	InvokeEvent(OnEndTransfer, e);
					} else OnEndTransfer(this, e);
				}
				catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
						ReportEventError(ie);
						obj.StoreEventError(ie);
				}			
			}			
		}
		#endregion
		
		#region OnError Event
		public delegate void OnErrorHandler(object sender, RestErrorEventArgs e);
		
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		
		/// <summary>
		/// Same dispatch as the others, but its catch skips ReportEventError: that helper raises
		/// OnError, which is the handler that just failed.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			RestErrorEventArgs e = new RestErrorEventArgs();
			
			if (OnError != null) {
				e.Charset = obj.pH();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					
    					if ((invoker != null) && (invoker != SynchronizationContext.Current) ) {
                        	InvokeEvent(OnError, e);
					} else OnError(this, e);
				}
				catch (Exception ex) {
					// A failing OnError handler is therefore only stored in obj, with code -1, and
					// not reported again.
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
						obj.StoreEventError(ie);
				}			
			}			
		}
		#endregion
		
		#region OnEvalEntity Event
		public delegate void OnEvalEntityHandler(object sender, RestEvalEntityEventArgs e);
		
		[Description("Fired every time an entity needs to be evaluated.")]
		public event OnEvalEntityHandler OnEvalEntity;
		
		/// <summary>
		/// value works as an in/out slot: value[0] goes into the args and, after the handlers (or
		/// their failure), e._Value is copied back. With no handler attached value[0] is left
		/// untouched. Example: value[0] = "&amp;amp;", a handler sets Value to "&amp;"; the caller
		/// then sees "&amp;".
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEvalEntity(string entity, string[] value) {
			RestEvalEntityEventArgs e = new RestEvalEntityEventArgs();
			
			if (OnEvalEntity != null) {
				e.Charset = obj.pH();
				e._Entity = entity;
				e._Value = value[0];
				try {
					
    					if ((invoker != null) && (invoker != SynchronizationContext.Current) ) {
                        	InvokeEvent(OnEvalEntity, e);
					} else OnEvalEntity(this, e);
				}
				catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the EvalEntity event handler: " + ex.Message);
						ReportEventError(ie);
						obj.StoreEventError(ie);
				}			
				// Runs after the catch, so a value set by a handler before it threw is still
				// returned to the caller. With InvokeThrough set, InvokeEvent waits for the posted
				// handler, so this read sees its result.
				value[0] = e._Value;
			}			
		}
		#endregion
		
		#region OnHeader Event
		public delegate void OnHeaderHandler(object sender, RestHeaderEventArgs e);
		
		[Description("This event is fired every time a header line comes in.")]
		public event OnHeaderHandler OnHeader;
		
		/// <summary>
		/// Raised once per header line with its field and value, copied unchanged into the args.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeader(string field, string value) {
			RestHeaderEventArgs e = new RestHeaderEventArgs();
			
			if (OnHeader != null) {
				e.Charset = obj.pH();
				e._Field = field;
				e._Value = value;
				try {
					
    					if ((invoker != null) && (invoker != SynchronizationContext.Current) ) {
                        	InvokeEvent(OnHeader, e);
					} else OnHeader(this, e);
				}
				catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
						ReportEventError(ie);
						obj.StoreEventError(ie);
				}			
			}			
		}
		#endregion
		
		#region OnIgnorableWhitespace Event
		public delegate void OnIgnorableWhitespaceHandler(object sender, RestIgnorableWhitespaceEventArgs e);
		
		[Description("Fired when a section of ignorable whitespace is encountered.")]
		public event OnIgnorableWhitespaceHandler OnIgnorableWhitespace;
		
		/// <summary>
		/// Carries the whitespace text as given; delivered like FireCharacters.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireIgnorableWhitespace(string text) {
			RestIgnorableWhitespaceEventArgs e = new RestIgnorableWhitespaceEventArgs();
			
			if (OnIgnorableWhitespace != null) {
				e.Charset = obj.pH();
				e._Text = text;
				try {
					
    					if ((invoker != null) && (invoker != SynchronizationContext.Current) ) {
                        	InvokeEvent(OnIgnorableWhitespace, e);
					} else OnIgnorableWhitespace(this, e);
				}
				catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the IgnorableWhitespace event handler: " + ex.Message);
						ReportEventError(ie);
						obj.StoreEventError(ie);
				}			
			}			
		}
		#endregion
		
		#region OnLog Event
		public delegate void OnLogHandler(object sender, RestLogEventArgs e);
		
		[Description("This event fires once for each log message.")]
		public event OnLogHandler OnLog;
		
		/// <summary>
		/// logLevel, message and logType are copied into the args unchanged; no filtering by level
		/// happens here.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(int logLevel, string message, string logType) {
			RestLogEventArgs e = new RestLogEventArgs();
			
			if (OnLog != null) {
				e.Charset = obj.pH();
				e._LogLevel = logLevel;
				e._Message = message;
				e._LogType = logType;
				try {
					
    					if ((invoker != null) && (invoker != SynchronizationContext.Current) ) {
                        	InvokeEvent(OnLog, e);
					} else OnLog(this, e);
				}
				catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
						ReportEventError(ie);
						obj.StoreEventError(ie);
				}			
			}			
		}
		#endregion
		
		#region OnMeta Event
		public delegate void OnMetaHandler(object sender, RestMetaEventArgs e);
		
		[Description("Fired when a meta section is encountered.")]
		public event OnMetaHandler OnMeta;
		
		/// <summary>
		/// Meta section text, delivered with the same dispatch and error wrapping as
		/// FireCharacters.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireMeta(string text) {
			RestMetaEventArgs e = new RestMetaEventArgs();
			
			if (OnMeta != null) {
				e.Charset = obj.pH();
				e._Text = text;
				try {
					
    					if ((invoker != null) && (invoker != SynchronizationContext.Current) ) {
                        	InvokeEvent(OnMeta, e);
					} else OnMeta(this, e);
				}
				catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the Meta event handler: " + ex.Message);
						ReportEventError(ie);
						obj.StoreEventError(ie);
				}			
			}			
		}
		#endregion
		
		#region OnPI Event
		public delegate void OnPIHandler(object sender, RestPIEventArgs e);
		
		[Description("Fired when a processing instruction section is encountered.")]
		public event OnPIHandler OnPI;
		
		/// <summary>
		/// Processing-instruction text, delivered with the same dispatch and error wrapping as
		/// FireCharacters.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePI(string text) {
			RestPIEventArgs e = new RestPIEventArgs();
			
			if (OnPI != null) {
				e.Charset = obj.pH();
				e._Text = text;
				try {
					
    					if ((invoker != null) && (invoker != SynchronizationContext.Current) ) {
                        	InvokeEvent(OnPI, e);
					} else OnPI(this, e);
				}
				catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the PI event handler: " + ex.Message);
						ReportEventError(ie);
						obj.StoreEventError(ie);
				}			
			}			
		}
		#endregion
		
		#region OnRedirect Event
		public delegate void OnRedirectHandler(object sender, RestRedirectEventArgs e);
		
		[Description("This event is fired when a redirection is received from the server.")]
		public event OnRedirectHandler OnRedirect;
		
		/// <summary>
		/// accept is an in/out flag in accept[0]: its current value seeds e._Accept and a handler's
		/// change is written back after dispatch. With no handler attached accept[0] keeps whatever
		/// the caller put in it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRedirect(string location, bool[] accept) {
			RestRedirectEventArgs e = new RestRedirectEventArgs();
			
			if (OnRedirect != null) {
				e.Charset = obj.pH();
				e._Location = location;
				e._Accept = accept[0];
				try {
					
    					if ((invoker != null) && (invoker != SynchronizationContext.Current) ) {
                        	InvokeEvent(OnRedirect, e);
					} else OnRedirect(this, e);
				}
				catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the Redirect event handler: " + ex.Message);
						ReportEventError(ie);
						obj.StoreEventError(ie);
				}			
				// Written back even when the handler threw, so a change made before the exception
				// still counts.
				accept[0] = e._Accept;
			}			
		}
		#endregion
		
		#region OnSetCookie Event
		public delegate void OnSetCookieHandler(object sender, RestSetCookieEventArgs e);
		
		[Description("This event is fired for every cookie set by the server.")]
		public event OnSetCookieHandler OnSetCookie;
		
		/// <summary>
		/// Six cookie fields are copied one to one; expires stays a string exactly as received.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
			RestSetCookieEventArgs e = new RestSetCookieEventArgs();
			
			if (OnSetCookie != null) {
				e.Charset = obj.pH();
				e._Name = name;
				e._Value = value;
				e._Expires = expires;
				e._Domain = domain;
				e._Path = path;
				e._Secure = secure;
				try {
					
    					if ((invoker != null) && (invoker != SynchronizationContext.Current) ) {
                        	InvokeEvent(OnSetCookie, e);
					} else OnSetCookie(this, e);
				}
				catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the SetCookie event handler: " + ex.Message);
						ReportEventError(ie);
						obj.StoreEventError(ie);
				}			
			}			
		}
		#endregion
		
		#region OnSpecialSection Event
		public delegate void OnSpecialSectionHandler(object sender, RestSpecialSectionEventArgs e);
		
		[Description("Fired when a special section is encountered.")]
		public event OnSpecialSectionHandler OnSpecialSection;
		
		/// <summary>
		/// sectionId and text are passed through without interpretation.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSpecialSection(string sectionId, string text) {
			RestSpecialSectionEventArgs e = new RestSpecialSectionEventArgs();
			
			if (OnSpecialSection != null) {
				e.Charset = obj.pH();
				e._SectionId = sectionId;
				e._Text = text;
				try {
					
    					if ((invoker != null) && (invoker != SynchronizationContext.Current) ) {
                        	InvokeEvent(OnSpecialSection, e);
					} else OnSpecialSection(this, e);
				}
				catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the SpecialSection event handler: " + ex.Message);
						ReportEventError(ie);
						obj.StoreEventError(ie);
				}			
			}			
		}
		#endregion
		
		#region OnSSLServerAuthentication Event
		public delegate void OnSSLServerAuthenticationHandler(object sender, RestSSLServerAuthenticationEventArgs e);
		
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		
		/// <summary>
		/// certEncoded is placed in the args as the same array reference, not cloned here.
		/// accept[0] flows in and out as in FireRedirect: the caller's default goes to handlers,
		/// and their final Accept value is copied back after dispatch, even after an exception.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			RestSSLServerAuthenticationEventArgs e = new RestSSLServerAuthenticationEventArgs();
			
			if (OnSSLServerAuthentication != null) {
				e.Charset = obj.pH();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					
    					if ((invoker != null) && (invoker != SynchronizationContext.Current) ) {
                        	InvokeEvent(OnSSLServerAuthentication, e);
					} else OnSSLServerAuthentication(this, e);
				}
				catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
						ReportEventError(ie);
						obj.StoreEventError(ie);
				}			
				accept[0] = e._Accept;
			}			
		}
		#endregion
		
		#region OnSSLStatus Event
		public delegate void OnSSLStatusHandler(object sender, RestSSLStatusEventArgs e);
		
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;
		
		/// <summary>
		/// One message per progress step, delivered with the same dispatch and error wrapping as
		/// FireCharacters.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			RestSSLStatusEventArgs e = new RestSSLStatusEventArgs();
			
			if (OnSSLStatus != null) {
				e.Charset = obj.pH();
				e._Message = message;
				try {
					
    					if ((invoker != null) && (invoker != SynchronizationContext.Current) ) {
                        	InvokeEvent(OnSSLStatus, e);
					} else OnSSLStatus(this, e);
				}
				catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
						ReportEventError(ie);
						obj.StoreEventError(ie);
				}			
			}			
		}
		#endregion
		
		#region OnStartElement Event
		public delegate void OnStartElementHandler(object sender, RestStartElementEventArgs e);
		
		[Description("Fired when a begin-element tag is encountered in the document.")]
		public event OnStartElementHandler OnStartElement;
		
		/// <summary>
		/// Mirrors FireEndElement: namespace, local name, qualified name and isEmpty are copied
		/// unchanged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartElement(string nameSpace, string element, string QName, bool isEmpty) {
			RestStartElementEventArgs e = new RestStartElementEventArgs();
			
			if (OnStartElement != null) {
				e.Charset = obj.pH();
				e._Namespace = nameSpace;
				e._Element = element;
				e._QName = QName;
				e._IsEmpty = isEmpty;
				try {
					
    					if ((invoker != null) && (invoker != SynchronizationContext.Current) ) {
                        	InvokeEvent(OnStartElement, e);
					} else OnStartElement(this, e);
				}
				catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the StartElement event handler: " + ex.Message);
						ReportEventError(ie);
						obj.StoreEventError(ie);
				}			
			}			
		}
		#endregion
		
		#region OnStartPrefixMapping Event
		public delegate void OnStartPrefixMappingHandler(object sender, RestStartPrefixMappingEventArgs e);
		
		[Description("Fired when entering the scope of a namespace declaration.")]
		public event OnStartPrefixMappingHandler OnStartPrefixMapping;
		
		/// <summary>
		/// The namespace prefix and its URI go into the args together; FireEndPrefixMapping later
		/// carries only the prefix.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartPrefixMapping(string prefix, string URI) {
			RestStartPrefixMappingEventArgs e = new RestStartPrefixMappingEventArgs();
			
			if (OnStartPrefixMapping != null) {
				e.Charset = obj.pH();
				e._Prefix = prefix;
				e._URI = URI;
				try {
					
    					if ((invoker != null) && (invoker != SynchronizationContext.Current) ) {
                        	InvokeEvent(OnStartPrefixMapping, e);
					} else OnStartPrefixMapping(this, e);
				}
				catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the StartPrefixMapping event handler: " + ex.Message);
						ReportEventError(ie);
						obj.StoreEventError(ie);
				}			
			}			
		}
		#endregion
		
		#region OnStartTransfer Event
		public delegate void OnStartTransferHandler(object sender, RestStartTransferEventArgs e);
		
		[Description("This event is fired when a document starts transferring (after the headers).")]
		public event OnStartTransferHandler OnStartTransfer;
		
		/// <summary>
		/// Paired with FireEndTransfer by the same direction argument; neither checks the value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction) {
			RestStartTransferEventArgs e = new RestStartTransferEventArgs();
			
			if (OnStartTransfer != null) {
				e.Charset = obj.pH();
				e._Direction = direction;
				try {
					
    					if ((invoker != null) && (invoker != SynchronizationContext.Current) ) {
                        	InvokeEvent(OnStartTransfer, e);
					} else OnStartTransfer(this, e);
				}
				catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
						ReportEventError(ie);
						obj.StoreEventError(ie);
				}			
			}			
		}
		#endregion
		
		#region OnStatus Event
		public delegate void OnStatusHandler(object sender, RestStatusEventArgs e);
		
		[Description("This event is fired when the HTTP status line is received from the server.")]
		public event OnStatusHandler OnStatus;
		
		/// <summary>
		/// Passes the HTTP version, status code and description as three separate values, copied
		/// unchanged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStatus(string HTTPVersion, int statusCode, string description) {
			RestStatusEventArgs e = new RestStatusEventArgs();
			
			if (OnStatus != null) {
				e.Charset = obj.pH();
				e._HTTPVersion = HTTPVersion;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					
    					if ((invoker != null) && (invoker != SynchronizationContext.Current) ) {
                        	InvokeEvent(OnStatus, e);
					} else OnStatus(this, e);
				}
				catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the Status event handler: " + ex.Message);
						ReportEventError(ie);
						obj.StoreEventError(ie);
				}			
			}			
		}
		#endregion
		
		#region OnTransfer Event
		public delegate void OnTransferHandler(object sender, RestTransferEventArgs e);
		
		[Description("This event is fired while a document transfers (delivers document).")]
		public event OnTransferHandler OnTransfer;
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
			RestTransferEventArgs e = new RestTransferEventArgs();
			
			if (OnTransfer != null) {
				e.Charset = obj.pH();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				e._TextB = text;
				try {
					
    					if ((invoker != null) && (invoker != SynchronizationContext.Current) ) {
                        	InvokeEvent(OnTransfer, e);
					} else OnTransfer(this, e);
				}
				catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
						ReportEventError(ie);
						obj.StoreEventError(ie);
				}			
			}			
		}
		#endregion
		
		
		/// <summary>
		/// Raises OnError for a failure in another event's handler, using the code and text from
		/// ce's S() and e(). It runs on the current thread, without InvokeThrough, and outside any
		/// try, so an exception from an OnError handler leaves the Fire method's catch and
		/// obj.StoreEventError is not reached. Charset is not set on these args.
		/// </summary>
		private void ReportEventError(EngineException2 ce)
		{
			if (OnError != null)
			{
				RestErrorEventArgs args2 = new RestErrorEventArgs();
				args2._ErrorCode = ce.S();
				args2._Description = ce.e();
				OnError(this, args2);
			}
		}

		
		#endregion
		
		#region Methods
			
		/// <summary>
		/// Cookie name and value go to obj.Jf as given; nothing here checks or encodes them.
		/// </summary>
		public void AddCookie(string cookieName, string cookieValue) {
			// Each public method runs the license check first, then turns EngineException2 into
			// GardeLiaRestException so callers see a single exception type.
			RTKCheck();
			
			try {
				obj.Jf(cookieName, cookieValue);
			} catch (EngineException2 e) {
				throw new GardeLiaRestException(e);
			}
		}
		
		/// <summary>
		/// Returns obj.GetValue for the attribute name; any failure surfaces as
		/// GardeLiaRestException.
		/// </summary>
		public string Attr(string attrName) {
			RTKCheck();
			
			try {
				return obj.GetValue(attrName);
			} catch (EngineException2 e) {
				throw new GardeLiaRestException(e);
			}
		}
		
		/// <summary>
		/// These keys are answered locally, before RTKCheck, so they work without a passed license
		/// check. Every other string goes through obj.DoConfig.
		/// </summary>
		public string Config(string configurationString) {
			// These four keys are matched exactly and case-sensitively, return before RTKCheck and
			// are not wrapped in try, so nothing thrown by NodeIdentity or LicenseHelper2 here is
			// converted to GardeLiaRestException.
			if (configurationString == "NodeID") return NodeIdentity.q();
			if (configurationString == "BuildInfo") return "22.0.8648";
			if (configurationString == "MajorVersion") return "22";
			if (configurationString == "LicenseInfo") return LicenseHelper2.xE(34, typeof(Rest), rtk, "");
			// A setting starting with UseFIPSCompliantAPI (leading spaces and case ignored) that
			// contains '=' after the first character first calls LicenseHelper2.V with rtk, then
			// still flows on to RTKCheck and DoConfig. Example: " usefipscompliantapi=true" passes
			// both tests, since IndexOf runs on the untrimmed string and finds '=' at 20. A null
			// string skips this test and reaches DoConfig.
			if(configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
			       LicenseHelper2.V(rtk);
			RTKCheck();
			try {
				return obj.DoConfig(configurationString);
			} catch (EngineException2 e) {
				throw new GardeLiaRestException(e);
			}
		}

		
		
		
		/// <summary>
		/// Hands the URL to obj.DoDelete after the license check; the URL is not validated here.
		/// </summary>
		public void Delete(string URL) {
			RTKCheck();
			
			try {
				obj.DoDelete(URL);
			} catch (EngineException2 e) {
				throw new GardeLiaRestException(e);
			}
		}
		

		
		/// <summary>
		/// Goes through obj's ITimeoutControl implementation, the same interface the Timeout getter
		/// uses.
		/// </summary>
		public void DoEvents() {
			RTKCheck();
			
			try {
				((ITimeoutControl)obj).qT();
			} catch (EngineException2 e) {
				throw new GardeLiaRestException(e);
			}
		}
		

		
		/// <summary>
		/// Get starts the request through obj.StartRequest with the URL argument; nothing here
		/// touches the URL property.
		/// </summary>
		public void Get(string URL) {
			RTKCheck();
			
			try {
				obj.StartRequest(URL);
			} catch (EngineException2 e) {
				throw new GardeLiaRestException(e);
			}
		}
		

		
		
		/// <summary>
		/// Returns the bool from obj.HasEntry for the given path; errors become
		/// GardeLiaRestException rather than false.
		/// </summary>
		public bool HasXPath(string XPath) {
			RTKCheck();
			
			try {
				return obj.HasEntry(XPath);
			} catch (EngineException2 e) {
				throw new GardeLiaRestException(e);
			}
		}
		

		
		/// <summary>
		/// Forwards to obj.DoInterrupt; like the other methods it runs RTKCheck first, so a pending
		/// license check runs before the interrupt.
		/// </summary>
		public void Interrupt() {
			RTKCheck();
			
			try {
				obj.DoInterrupt();
			} catch (EngineException2 e) {
				throw new GardeLiaRestException(e);
			}
		}
		

		
		
		/// <summary>
		/// Post maps to obj.StartUpload and Put to obj.StartSecure; the two verbs reach different
		/// obj calls.
		/// </summary>
		public void Post(string URL) {
			RTKCheck();
			
			try {
				obj.StartUpload(URL);
			} catch (EngineException2 e) {
				throw new GardeLiaRestException(e);
			}
		}
		

		
		
		public void Put(string URL) {
			RTKCheck();
			
			try {
				obj.StartSecure(URL);
			} catch (EngineException2 e) {
				throw new GardeLiaRestException(e);
			}
		}
		

		
		/// <summary>
		/// Forwards to obj.Reset after the license check; no field of this wrapper, such as rtk,
		/// rtk_pass or invoker, is changed.
		/// </summary>
		public void Reset() {
			RTKCheck();
			
			try {
				obj.Reset();
			} catch (EngineException2 e) {
				throw new GardeLiaRestException(e);
			}
		}
		

		
		
		/// <summary>
		/// Returns obj.IsStale for the path. Unlike HasXPath it uses a different obj call, so the
		/// two can answer differently for the same path.
		/// </summary>
		public bool TryXPath(string xpath) {
			RTKCheck();
			
			try {
				return obj.IsStale(xpath);
			} catch (EngineException2 e) {
				throw new GardeLiaRestException(e);
			}
		}
		
		
		#endregion
		
		#region Events Processing
		/// <summary>
		/// Backing field for InvokeThrough; read by every Fire method and used by InvokeEvent.
		/// </summary>
		private SynchronizationContext invoker;

		/// <summary>
		/// Turns the asynchronous SynchronizationContext.Post into a blocking call: the handler is
		/// posted, then the firing thread waits until the callback sets finished. This wait is why
		/// FireRedirect, FireEvalEntity and FireSSLServerAuthentication can copy values back from
		/// the args right after dispatch.
		/// </summary>
		private void InvokeEvent(System.Delegate onEventDelegate, Object onEventArgs) {
 				// syncObj, shared with obj, is held for the whole post-and-wait, so at most one
 				// marshaled event per component is in flight at a time through this method.
 				lock(syncObj) {
            			bool finished = false;
            			Exception handlerError = null;
            			// The anonymous method captures finished and handlerError, so the firing
            			// thread sees what the callback wrote to them.
            			invoker.Post(delegate(Object obj) {
                			try {
	                    			// DynamicInvoke wraps a handler exception in
	                    			// TargetInvocationException; the catch unwraps it through
	                    			// InnerException so callers see the handler's own exception.
	                    			onEventDelegate.DynamicInvoke(new Object[] { this, onEventArgs });
                			} catch (Exception ex) {
                    				// Kept here and raised again on the firing thread below.
                    				handlerError = ex.InnerException ?? ex;
                			} finally {
                    				// Set in finally so the waiting loop ends whether the handler
                    				// returned or threw.
                    				finished = true;
                			}
            			},
            			null);
            			// Polls finished, calling ThreadWaiter2.by with syncObj and 10 between
            			// checks; the loop has no upper bound, so it keeps waiting until the
            			// posted callback has run.
            			while (!finished)
            			{
             				ThreadWaiter2.by(syncObj, 10);
            			}				
            			// Raised on the firing thread, where the Fire method's catch wraps it as
            			// EngineException2 code -1 like a direct handler failure.
            			if (handlerError != null) throw handlerError;
				}
            }
        #endregion

		#region Unwrapped properties
			
		/// <summary>
		/// Reads through obj's ISyncRootProvider implementation and writes through obj.mU; neither
		/// accessor wraps exceptions.
		/// </summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public object SyncRoot {
			get {
				return ((ISyncRootProvider)obj).u();
			}
			set {
				obj.mU(value);
			}
		}
		
			
		
		/// <summary>
		/// Accessors in this region neither call RTKCheck nor add logic: each forwards to one obj
		/// call and rethrows EngineException2 as GardeLiaRestException. The constructor seeds
		/// Accept through the same Sp call.
		/// </summary>
		[Browsable(true)]
		[Category("REST")]
		[DefaultValue("")]
		[Description("This property includes a list of acceptable MIME types for the request.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Accept {
			get {
				try {
					return obj.GetAccept();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.Sp(value);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		
		
		/// <summary>
		/// Read with obj.iF and written with obj.So, the call the constructor uses to seed "".
		/// </summary>
		[Browsable(true)]
		[Category("REST")]
		[DefaultValue("")]
		[Description("This property includes the Authorization string to be sent to the server.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Authorization {
			get {
				try {
					return obj.iF();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.So(value);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// The enum is cast to and from int on the way to obj, so any int obj returns is cast to
		/// RestAuthSchemes without a range check.
		/// </summary>
		[Browsable(true)]
		[Category("REST")]
		[DefaultValue(RestAuthSchemes.authBasic)]
		[Description("The authentication scheme to use when server authentication is required.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public RestAuthSchemes AuthScheme {
			get {
				try {
					return (RestAuthSchemes)obj.iy();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.SJ((int) value);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// Read with obj.IsCached, written with obj.SetEnabled; the constructor seeds true through
		/// the same setter.
		/// </summary>
		[Category("REST")]
		[DefaultValue(true)]
		[Description("When True, an internal object model of the XML document is created.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public bool BuildDOM {
			get {
				try {
					return obj.IsCached();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.SetEnabled(value);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// Writable as well as readable; setting it passes the bool to obj.pn.
		/// </summary>
		[Category("REST")]
		[DefaultValue(false)]
		[Browsable(false)]
		[Description("This shows whether the component is connected.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Connected {
			get {
				try {
					return obj.nm();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.pn(value);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		[Category("REST")]
		[DefaultValue("")]
		[Browsable(false)]
		[Description("This property includes the content type for posts and puts.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ContentType {
			get {
				try {
					return obj.te();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.lZ(value);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// Builds a new HTTPCookieList around obj.iv() on each read; unlike Namespaces,
		/// ParsedHeaders and the X lists, it passes false as the second argument.
		/// </summary>
		[Category("REST")]
		[Browsable(false)]
		[Description("This property includes a collection of cookies.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public HTTPCookieList Cookies {
			get {
				try {
					return new HTTPCookieList(obj.iv(), false);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// Each read wraps obj's FirewallSettings in a new Firewall, and null stays null; writing
		/// unwraps the given Firewall, or passes null.
		/// </summary>
		[Description("A set of properties related to firewall access.")]
		[Category("REST")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Firewall Firewall {
			get {
				try {
					FirewallSettings retVal = obj.qr();
					return (retVal != null) ? new Firewall(retVal) : null;
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.bV(value != null ? value.Unwrap() : null);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// Designer serialization calls this to decide whether to write Firewall; it goes through
		/// the getter, so it also reaches obj.qr.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() { return this.Firewall != null; }
		
		/// <summary>
		/// The enum is cast to and from int at the obj boundary, as for AuthScheme.
		/// </summary>
		[DefaultValue(RestFollowRedirects.frNever)]
		[Category("REST")]
		[Browsable(true)]
		[Description("This property determines what happens when the server issues a redirect.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public RestFollowRedirects FollowRedirects {
			get {
				try {
					return (RestFollowRedirects)obj.iD();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.SW((int) value);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		[Browsable(false)]
		[DefaultValue("")]
		[Description("This property includes the email address of the HTTP agent (optional).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("REST")]
		public string From {
			get {
				try {
					return obj.GetFrom();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.SetFrom(value);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		
		[Category("REST")]
		[DefaultValue("")]
		[Browsable(false)]
		[Description("This property includes the HTTP method used for the request.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string HTTPMethod {
			get {
				try {
					return obj.GetHTTPMethod();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.SetHTTPMethod(value);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// Read-only; returns obj.IsIdle on each read, with no cached copy here.
		/// </summary>
		[Category("REST")]
		[DefaultValue(true)]
		[ReadOnly(true)]
		[Browsable(true)]
		[Description("The current status of the component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Idle {
			get {
				try {
					return obj.IsIdle();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		[Category("REST")]
		[DefaultValue("")]
		[Browsable(false)]
		[Description("This property includes a date determining the maximum age of the desired document.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string IfModifiedSince {
			get {
				try {
					return obj.GetIfModifiedSince();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.SetIfModifiedSince(value);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// Written with obj.pH(value). The Fire methods, PostData and TransferredData call obj.pH()
		/// with no argument for their charset value.
		/// </summary>
		[DefaultValue("")]
		[Category("REST")]
		[Browsable(true)]
		[Description("This property includes the path to a local file for downloading. If the file exists, it is overwritten.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string LocalFile {
			get {
				try {
					return obj.pD();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.pH(value);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		[DefaultValue("")]
		[Category("REST")]
		[Browsable(true)]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost {
			get {
				try {
					return obj.pa();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.mf(value);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		
		/// <summary>
		/// A new XMLNamespaceList over obj.GetEntries() is built on every read.
		/// </summary>
		[Category("REST")]
		[Browsable(false)]
		[Description("This property includes a collection of namespaces in the current stack.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public XMLNamespaceList Namespaces {
			get {
				try {
					return new XMLNamespaceList(obj.GetEntries(), true);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		[Category("REST")]
		[DefaultValue("")]
		[Browsable(false)]
		[Description("This property includes other headers as determined by the user (optional).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OtherHeaders {
			get {
				try {
					return obj.nW();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.ms(value);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// A new HeaderList over obj.iG() is built on every read.
		/// </summary>
		[Category("REST")]
		[Browsable(false)]
		[Description("This property includes a collection of headers returned from the last request.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public HeaderList ParsedHeaders {
			get {
				try {
					return new HeaderList(obj.iG(), true);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		[Category("REST")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("This property includes a password if authentication is to be used.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Password {
			get {
				try {
					return obj.nv();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.mt(value);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// The setter clones the array, so later changes to the caller's buffer do not reach obj.
		/// PostData and SetPostData write through the same obj.lY and PostData reads the same
		/// obj.tX, so setting any of them replaces what the others return.
		/// </summary>
		[Category("REST")]
		[Browsable(false)]
		[Description("This property includes the data to post with the URL if the POST method is used.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] PostDataB {
			get {
				try {
					return obj.tX();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.lY(value == null ? null : (byte[])value.Clone());
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		[Category("REST")]
		[DefaultValue("")]
		[Browsable(false)]
		[Description("This property includes the data to post with the URL if the POST method is used.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string PostData {
			// Both directions go through FtpClient.StringConverter with obj.pH() as the second
			// argument, the same value given to event args as Charset.
			get {
				try {
					return FtpClient.StringConverter.F(obj.tX(), obj.pH());
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.lY(FtpClient.StringConverter.i(value, obj.pH()));
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		/// <summary>
		/// Skips RTKCheck like the property setters. value, offset and length go to
		/// ByteArrayHelper.u and its result to obj.lY.
		/// </summary>
		public void SetPostData(byte[] value, int offset, int length) {
			try {
				obj.lY(ByteArrayHelper.u(value, offset, length));
			} catch (EngineException2 e) {
				throw new GardeLiaRestException(e);
			}
		}
		
		/// <summary>
		/// Like Firewall: each read wraps obj's AuthenticationInfo in a new Proxy or returns null,
		/// and a write unwraps or passes null.
		/// </summary>
		[Category("REST")]
		[Browsable(true)]
		[Description("This property includes a set of properties related to proxy access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Proxy Proxy {
			get {
				try {
					AuthenticationInfo retVal = obj.tB();
					return (retVal != null) ? new Proxy(retVal) : null;
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.lR(value != null ? value.Unwrap() : null);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// Designer serialization uses this to skip Proxy when obj reports none; it calls the
		/// getter and so obj.tB.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() { return this.Proxy != null; }
		
		[Browsable(false)]
		[DefaultValue("")]
		[Description("This property includes the referer URL/document (optional).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("REST")]
		public string Referer {
			get {
				try {
					return obj.GetReferer();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.SetReferer(value);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// Get wraps obj.qc's CertificateHandle in a new Certificate each time; set unwraps the
		/// given Certificate or passes null.
		/// </summary>
		[Category("REST")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					CertificateHandle retVal = obj.qc();
					return (retVal != null) ? new Certificate(retVal) : null;
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.Xr(value != null ? value.Unwrap() : null);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// Returns true only when a certificate is set, so an empty value is left out of generated
		/// code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }
		
		/// <summary>
		/// Read through obj.qN and written through obj.XS, with the same wrap/unwrap and null
		/// handling as SSLAcceptServerCert.
		/// </summary>
		[Category("REST")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The certificate to be used during SSL negotiation.")]
		[Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLCert {
			get {
				try {
					CertificateHandle retVal = obj.qN();
					return (retVal != null) ? new Certificate(retVal) : null;
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.XS(value != null ? value.Unwrap() : null);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() { return SSLCert != null; }
		
		
		/// <summary>
		/// Cast to and from int at the obj boundary; the constructor seeds 0 through XV.
		/// </summary>
		[DefaultValue(RestSSLProviders.sslpAutomatic)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Description("This specifies the SSL/TLS implementation to use.")]
		[Category("REST")]
		public RestSSLProviders SSLProvider {
			get {
				try {
					return (RestSSLProviders)obj.qV();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.XV((int) value);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// Read-only, wrapping obj.qP's handle in a new Certificate or returning null.
		/// </summary>
		[Category("REST")]
		[ReadOnly(true)]
		[Browsable(true)]
		[Description("The server certificate for the last established connection.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Certificate SSLServerCert {
			get {
				try {
					CertificateHandle retVal = obj.qP();
					return (retVal != null) ? new Certificate(retVal) : null;
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// Always false, so designer serialization never writes SSLServerCert.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() { return false; }
		
		/// <summary>
		/// Read-only; returns obj.im on each read.
		/// </summary>
		[Category("REST")]
		[Browsable(false)]
		[DefaultValue("")]
		[Description("This property is the first line of the last server response.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string StatusLine {
			get {
				try {
					return obj.im();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// Read through obj's ITimeoutControl implementation and written through obj.nU, with 60 as
		/// the constructor default.
		/// </summary>
		[Category("REST")]
		[DefaultValue(60)]
		[Browsable(true)]
		[Description("A timeout for the component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int Timeout {
			get {
				try {
					return ((ITimeoutControl)obj).V();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.nU(value);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// Returns obj.iW's array straight from the getter; TransferredData reads the same bytes
		/// and converts them with obj.pH().
		/// </summary>
		[Category("REST")]
		[Browsable(false)]
		[Description("This property includes the content of the last response from the server.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public byte[] TransferredDataB {
			get {
				try {
					return obj.iW();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		[Category("REST")]
		[DefaultValue("")]
		[Browsable(false)]
		[Description("This property includes the content of the last response from the server.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string TransferredData {
			get {
				try {
					return FtpClient.StringConverter.F(obj.iW(), obj.pH());
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// A long on both sides; the constructor seeds 0L through the same setter.
		/// </summary>
		[DefaultValue(0L)]
		[Category("REST")]
		[Browsable(true)]
		[Description("This property includes the maximum number of bytes of data to be transferred.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public long TransferredDataLimit {
			get {
				try {
					return obj.GetTransferredDataLimit();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.SetTransferredDataLimit(value);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// Read-only; returns obj.iX on each read.
		/// </summary>
		[Category("REST")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(false)]
		[Description("This property includes the full set of headers as received from the server.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string TransferredHeaders {
			get {
				try {
					return obj.iX();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// Forwarded through GetRequestUrl and SetRequestUrl. Get, Post, Put and Delete take their
		/// own URL argument and do not read this property here.
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[Category("REST")]
		[Description("This property includes the URL to which the information is posted.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string URL {
			get {
				try {
					return obj.GetRequestUrl();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.SetRequestUrl(value);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// Read with obj.nk and written with obj.mH, the call the constructor uses to seed "".
		/// </summary>
		[Category("REST")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("This property includes a user name if authentication is to be used.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string User {
			get {
				try {
					return obj.nk();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.mH(value);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// Read through obj.HasPendingData and written through obj.SetIgnoreCase; the constructor
		/// seeds true with SetIgnoreCase.
		/// </summary>
		[Category("REST")]
		[DefaultValue(true)]
		[Description("When True, the parser checks that the document consists of well-formed XML.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public bool Validate {
			get {
				try {
					return obj.HasPendingData();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.SetIgnoreCase(value);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// A new XMLAttributeList over obj.GetHeaders() is built on every read.
		/// </summary>
		[Browsable(false)]
		[Description("A collection of attributes of the current element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("REST")]
		public XMLAttributeList XAttributes {
			get {
				try {
					return new XMLAttributeList(obj.GetHeaders(), true);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// A new XMLElementList over obj.GetItems() is built on every read.
		/// </summary>
		[Browsable(false)]
		[Category("REST")]
		[Description("Collection of child elements of the current element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public XMLElementList XChildren {
			get {
				try {
					return new XMLElementList(obj.GetItems(), true);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// Read-only; returns obj.GetVersion() on each read.
		/// </summary>
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[Category("XPath")]
		[Description("This property includes the name of the current element.")]
		[DefaultValue("")]
		public string XElement {
			get {
				try {
					return obj.GetVersion();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// Read through GetCacheKey and written through SetCacheKey, seeded "" in the constructor.
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[Category("REST")]
		[Description("This property includes the XPath to check the server response for errors.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string XErrorPath {
			get {
				try {
					return obj.GetCacheKey();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.SetCacheKey(value);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// Read-only; returns obj.GetContent() on each read.
		/// </summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[Category("XPath")]
		[Description("This property includes the namespace of the current element.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string XNamespace {
			get {
				try {
					return obj.GetContent();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// Read-only; returns obj.GetCharset() on each read.
		/// </summary>
		[Category("XPath")]
		[ReadOnly(true)]
		[Browsable(true)]
		[Description("The parent of the current element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string XParent {
			get {
				try {
					return obj.GetCharset();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// Read through GetKeyName and written through SetCharset; the constructor seeds "" with
		/// SetCharset, and XParent reads GetCharset.
		/// </summary>
		[Browsable(true)]
		[Category("XPath")]
		[Description("This property provides a way to point to a specific element in the response.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string XPath {
			get {
				try {
					return obj.GetKeyName();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
			set {
				try {
					obj.SetCharset(value);
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		
		/// <summary>
		/// Read-only; returns obj.GetBody() on each read.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Category("XPath")]
		[Description("This property includes the prefix of the current element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string XPrefix {
			get {
				try {
					return obj.GetBody();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// Read-only; returns obj.GetHeaderText() on each read.
		/// </summary>
		[Category("XPath")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[ReadOnly(true)]
		[Description("A snapshot of the current element in the document.")]
		public string XSubTree {
			get {
				try {
					return obj.GetHeaderText();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		
		/// <summary>
		/// Read-only; returns obj.GetMessage() on each read.
		/// </summary>
		[Category("XPath")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Description("This property includes the text of the current element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		public string XText {
			get {
				try {
					return obj.GetMessage();
				} catch (EngineException2 e) {
					throw new GardeLiaRestException(e);
				}
			}
		}
		#endregion
		
    }
    
}
