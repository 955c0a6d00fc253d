/*
 * Wraps an internal engine object, obj, as a designer-aware Component: properties and methods
 * forward to the engine, and the engine calls back through the public Fire methods to raise
 * events. The constructor creates the engine, seeds it with the same values the DefaultValue
 * attributes name, and then licenses the instance either through a runtime key checked by RTKCheck
 * or through LicenseManager.Validate. Most public methods call RTKCheck before forwarding, and
 * every accessor turns an engine VOw exception into IPWorksRestException. Each Fire method builds
 * an event-args object, sends it to the handler directly or through InvokeEvent when InvokeThrough
 * names another synchronization context, and reports a handler exception through OnError and back
 * to the engine. Dispose releases the LicenseManager license and then the engine.
 */
using System;

using System.ComponentModel;

using norviNor;

namespace nsoftware.IPWorks {
	
	/// <summary>
	/// LicenseProvider makes the LicenseManager.Validate calls in the constructor consult
	/// RestExtraValues for this type, and DefaultEvent makes OnTransfer the event a designer opens
	/// first.
	/// </summary>
	[LicenseProvider(typeof(RestExtraValues))]
	[DefaultEvent("OnTransfer")]
    public class Rest : System.ComponentModel.Component, Vlz, Val {
		/// <summary>
		/// The engine that holds all request settings and response state; every property reads or
		/// writes it, every Fire method reads its charset through ue(), and Dispose releases it.
		/// </summary>
		private norviNor.Vde obj;
    /// <summary>
    /// Lock object created before the engine and handed to it, so the engine and InvokeEvent share
    /// one monitor; InvokeEvent holds it for the whole time it waits on a posted handler.
    /// </summary>
    private object syncObj;
     /// <summary>
     /// Static, so every instance passes the same key to LicenseManager.LockContext and
     /// UnlockContext; UnlockContext only releases a lock taken with the same object.
     /// </summary>
     private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Nothing in this class assigns httpCtx, so it stays null and GetHttpContext falls through to
    /// GetHttpContextBase.
    /// </summary>
    private static object httpCtx = null;

    /// <summary>
    /// Any exception while resolving the context yields null, which steers the constructor away
    /// from the temporary LicenseContext branch and into the plain Validate branch.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }
    /// <summary>
    /// Returns null, so with httpCtx also null GetHttpContext yields null and the constructor uses
    /// either the rtk path or the plain LicenseManager.Validate path.
    /// </summary>
    private static object GetHttpContextBase() {
      return null;
    }
		
		#region Public Methods
    
		/// <summary>
		/// No container and no runtime key, so the constructor licenses the instance through
		/// LicenseManager.Validate and keeps the returned License in lob.
		/// </summary>
		public Rest() : this(null, null) {}
    
		/// <summary>
		/// A non-null key is stored and checked at once by RTKCheck instead of going through
		/// LicenseManager.
		/// </summary>
		public Rest(string rtk) : this(null, rtk) {
			
		}

    	/// <summary>
    	/// The container receives the component before licensing, so a designer container holds it
    	/// even if validation then throws.
    	/// </summary>
    	public Rest(System.ComponentModel.IContainer container) : this(container, null) {}
		
		/// <summary>
		/// Set by RTKCheck only after its check call returns, so the check runs at most once per
		/// instance unless it throws.
		/// </summary>
		bool rtk_pass = false;
    	/// <summary>
    	/// Steps run in a fixed order: join the container, build the engine around syncObj, seed
    	/// defaults, then license. Licensing last means the engine already exists when a validation
    	/// exception leaves the constructor.
    	/// </summary>
    	public Rest(System.ComponentModel.IContainer container, string rtk) {
			if (container != null) container.Add(this);
			// A VOw raised while seeding is swallowed, so construction goes on to licensing with
			// whatever values the engine accepted before the failure.
			try {
                // Must exist before the engine, because the engine constructor receives it.
                syncObj = new object();
                obj = new norviNor.Vde(this, syncObj);
					obj.SD("IPWorks");
						((norviNor.VOn)obj).l("8668");
					// These calls go through the same engine setters the public properties use,
					// for example fk for Accept, pr for Authorization, fO(0) for AuthScheme,
					// Y(true) for BuildDOM, TH(60) for Timeout, WQ(0L) for TransferredDataLimit,
					// Tu for URL, P(true) for Validate and g for XPath, so a fresh instance
					// already matches the DefaultValue attributes a designer uses.
					obj.fk("");
					obj.pr("");
					obj.fO(0);
					obj.Y(true);
					obj.Wk(0);
					obj.ur("");
					obj.uz("");
					obj.SI(0);
					obj.TH(60);
					obj.WQ(0L);
					obj.Tu("");
					obj.uC("");
					obj.P(true);
					obj.l("");
					obj.g("");
			} catch (norviNor.VOw) {
				// ignore
			}
			// Three licensing paths: an explicit key is stored and checked by RTKCheck; when an
			// HTTP context exists at runtime, Validate runs under a temporary context with any
			// failure ignored and lob left null; otherwise Validate's result goes into lob, and a
			// LicenseException from Validate leaves the constructor.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        // CurrentContext is process-wide, so locking on the LicenseManager type keeps two
        // instances from swapping and restoring it at the same time.
        lock (typeof(System.ComponentModel.LicenseManager)) {
          System.ComponentModel.LicenseContext oldcontext = System.ComponentModel.LicenseManager.CurrentContext;
          try {
            // The swapped-in XTm context is what LicenseManager.Validate consults for this one
            // call; the previous context is saved just above for restoring.
            System.ComponentModel.LicenseManager.CurrentContext = (System.ComponentModel.LicenseContext) new norviNor.XTm();
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.Validate(typeof(Rest), this);
          } catch (Exception) {
          } finally {
            // UnlockContext must come before restoring CurrentContext, because LicenseManager
            // refuses to change CurrentContext while it is locked, so reversing these two lines
            // would throw inside the finally block.
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = oldcontext;
          }
        }
      }
      else
        lob = System.ComponentModel.LicenseManager.Validate(typeof(Rest), this);
		}
		
		[Editor("nsoftware.IPWorks.AboutRestTypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DefaultValue("IPWorks 2022 - www.nsoftware.example")]
		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		public string About {
			// The getter returns fixed text, and the setter discards its value so the property can
			// show in a property grid without ever changing.
			get { return "IPWorks 2022 [Build 8668]"; }
			set {}
		}
		#region Runtime License
		
		/// <summary>
		/// Runtime key; null until the constructor, the RuntimeLicense setter or the lazy lookup in
		/// the getter fills it, and RTKCheck passes whatever it holds, null included.
		/// </summary>
		private string rtk;
		/// <summary>
		/// License granted by LicenseManager.Validate in the constructor's last branch; MyDispose
		/// releases and clears it.
		/// </summary>
		private System.ComponentModel.License lob;
		
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		[Category("REST")]
		public string RuntimeLicense {
			// Returns the stored key when it is non-empty; otherwise asks XTi.P for one and caches
			// the result in rtk. When the lookup throws, rtk keeps its old value and the getter
			// returns "" in place of null, so the next read tries the lookup again.
			get { 
                
                if (rtk != null && rtk.Length > 0)
                	return rtk;
				else {
					try {
						int ic = 0;
						rtk = XTi.P(34, typeof(Rest), ref ic);
					} catch (Exception) {}
			
					return (rtk == null ? "" : rtk);
				}
			}
			// Null or empty values are ignored, so the stored key is not wiped by an empty
			// assignment. Setting "-" first stores "-" through the length check and is then turned
			// into null by the next line, which clears the key.
			set { 
				if (value != null && value.Length > 0) {
					rtk = value; 
				}
				if (value=="-") rtk = null;
			}
		}
		
		/// <summary>
		/// Runs XTi.v with the current key only on the first call per instance; if that call
		/// throws, rtk_pass stays false and the next public method call repeats it.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				XTi.v(34, typeof(Rest), rtk);
				this.rtk_pass = true;
			}
		}
		
		#endregion
		
		/// <summary>
		/// lob is released and then nulled, so a second Dispose does not release it again; the
		/// engine is disposed after the license.
		/// </summary>
		private void MyDispose() {
			if(lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null)
				obj.Dispose();
		}
		
		#region Dispose
		
		/// <summary>
		/// The finally block makes Component's own cleanup run even when releasing the license or
		/// the engine throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{

			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}
		
		#endregion
		

		#region Events
		
			
				/// <summary>
				/// Fires with one text segment; FireCharacters shows the steps that the other Fire
				/// methods repeat with their own arguments.
				/// </summary>
				[Description("Fired for plain text segments of the input stream.")]
				public event Rest.OnCharactersHandler OnCharacters;
				public delegate void OnCharactersHandler(object sender, RestCharactersEventArgs e);
				
				/// <summary>
				/// Called from the engine, not by user code, which is why it is hidden from
				/// IntelliSense.
				/// </summary>
				[EditorBrowsable(EditorBrowsableState.Never)]
				public void FireCharacters(string text) {
					// With no subscriber nothing is built, so the engine's charset is not read and
					// no args object is allocated.
					if (OnCharacters == null) return;

					// Each firing gets a new args object whose Charset is read from the engine at
					// that moment, so a handler sees the charset in effect when the event fired.
					RestCharactersEventArgs e = new RestCharactersEventArgs();
					e.Charset = obj.ue();
					
					e._Text = text;
					
					
					try 
					{
						// InvokeEvent is used only when InvokeThrough is set and the calling
						// thread is not already in that context; for example, a firing from a
						// worker thread while InvokeThrough holds a UI context is posted, while a
						// firing already on that UI thread calls the handler directly and so never
						// waits on itself.
						if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
							InvokeEvent(OnCharacters, e);
						} else OnCharacters(this, e);
}
					catch (Exception Ex)
					{
						// Any handler exception, including one rethrown by InvokeEvent, is wrapped
						// with code -1 and the event name, shown to OnError through
						// ReportEventError, and then passed to the engine through uM.
						norviNor.VOw ev = new norviNor.VOw(Ex, -1, "An unhandled error occurred in the Characters event handler: " + Ex.Message);
						ReportEventError(ev);
						obj.uM(ev);
					}

					
				}
				
			
				/// <summary>
				/// Same dispatch steps as FireCharacters; the handler receives the comment text in
				/// Text.
				/// </summary>
				[Description("Fired when a comment section is encountered.")]
				public event Rest.OnCommentHandler OnComment;
				public delegate void OnCommentHandler(object sender, RestCommentEventArgs e);
				
				[EditorBrowsable(EditorBrowsableState.Never)]
				public void FireComment(string text) {
					if (OnComment == null) return;

					// The args carry only the comment text and the engine charset.
					RestCommentEventArgs e = new RestCommentEventArgs();
					e.Charset = obj.ue();
					
					e._Text = text;
					
					
					try 
					{
						if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
							InvokeEvent(OnComment, e);
						} else OnComment(this, e);
}
					catch (Exception Ex)
					{
						norviNor.VOw ev = new norviNor.VOw(Ex, -1, "An unhandled error occurred in the Comment event handler: " + Ex.Message);
						ReportEventError(ev);
						obj.uM(ev);
					}

					
				}
				
			
				/// <summary>
				/// Raised with the connection outcome as a status code and its description.
				/// </summary>
				[Description("This event is fired immediately after a connection completes (or fails).")]
				public event Rest.OnConnectedHandler OnConnected;
				public delegate void OnConnectedHandler(object sender, RestConnectedEventArgs e);
				
				[EditorBrowsable(EditorBrowsableState.Never)]
				public void FireConnected(int statusCode, string description) {
					if (OnConnected == null) return;

					// StatusCode and Description are copied as given; this wrapper does not check
					// the code or map it to a message.
					RestConnectedEventArgs e = new RestConnectedEventArgs();
					e.Charset = obj.ue();
					
					e._StatusCode = statusCode;
					e._Description = description;
					
					
					try 
					{
						if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
							InvokeEvent(OnConnected, e);
						} else OnConnected(this, e);
}
					catch (Exception Ex)
					{
						norviNor.VOw ev = new norviNor.VOw(Ex, -1, "An unhandled error occurred in the Connected event handler: " + Ex.Message);
						ReportEventError(ev);
						obj.uM(ev);
					}

					
				}
				
			
				/// <summary>
				/// Raised for connection state changes, with a state label, a status code and a
				/// description.
				/// </summary>
				[Description("This event is fired to indicate changes in the connection state.")]
				public event Rest.OnConnectionStatusHandler OnConnectionStatus;
				public delegate void OnConnectionStatusHandler(object sender, RestConnectionStatusEventArgs e);
				
				[EditorBrowsable(EditorBrowsableState.Never)]
				public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
					if (OnConnectionStatus == null) return;

					// All three values are copied into the args as given; nothing here interprets
					// the state label.
					RestConnectionStatusEventArgs e = new RestConnectionStatusEventArgs();
					e.Charset = obj.ue();
					
					e._ConnectionEvent = connectionEvent;
					e._StatusCode = statusCode;
					e._Description = description;
					
					
					try 
					{
						if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
							InvokeEvent(OnConnectionStatus, e);
						} else OnConnectionStatus(this, e);
}
					catch (Exception Ex)
					{
						norviNor.VOw ev = new norviNor.VOw(Ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + Ex.Message);
						ReportEventError(ev);
						obj.uM(ev);
					}

					
				}
				
			
				/// <summary>
				/// Raised when the connection closes, with the same pair of code and description
				/// that Connected carries.
				/// </summary>
				[Description("This event is fired when a connection is closed.")]
				public event Rest.OnDisconnectedHandler OnDisconnected;
				public delegate void OnDisconnectedHandler(object sender, RestDisconnectedEventArgs e);
				
				[EditorBrowsable(EditorBrowsableState.Never)]
				public void FireDisconnected(int statusCode, string description) {
					if (OnDisconnected == null) return;

					// Built the same way as the Connected args, from the closing status code and
					// description.
					RestDisconnectedEventArgs e = new RestDisconnectedEventArgs();
					e.Charset = obj.ue();
					
					e._StatusCode = statusCode;
					e._Description = description;
					
					
					try 
					{
						if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
							InvokeEvent(OnDisconnected, e);
						} else OnDisconnected(this, e);
}
					catch (Exception Ex)
					{
						norviNor.VOw ev = new norviNor.VOw(Ex, -1, "An unhandled error occurred in the Disconnected event handler: " + Ex.Message);
						ReportEventError(ev);
						obj.uM(ev);
					}

					
				}
				
			
				/// <summary>
				/// Raised at an element's end tag; isEmpty is passed through as given for a tag
				/// that had no content.
				/// </summary>
				[Description("Fired when an end-element tag is encountered.")]
				public event Rest.OnEndElementHandler OnEndElement;
				public delegate void OnEndElementHandler(object sender, RestEndElementEventArgs e);
				
				[EditorBrowsable(EditorBrowsableState.Never)]
				public void FireEndElement(string nameSpace, string element, string QName, bool isEmpty) {
					if (OnEndElement == null) return;

					// Namespace, local name, qualified name and the empty flag go into the args
					// unchanged.
					RestEndElementEventArgs e = new RestEndElementEventArgs();
					e.Charset = obj.ue();
					
					e._Namespace = nameSpace;
					e._Element = element;
					e._QName = QName;
					e._IsEmpty = isEmpty;
					
					
					try 
					{
						if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
							InvokeEvent(OnEndElement, e);
						} else OnEndElement(this, e);
}
					catch (Exception Ex)
					{
						norviNor.VOw ev = new norviNor.VOw(Ex, -1, "An unhandled error occurred in the EndElement event handler: " + Ex.Message);
						ReportEventError(ev);
						obj.uM(ev);
					}

					
				}
				
			
				/// <summary>
				/// Raised when a namespace prefix goes out of scope; only the prefix is passed.
				/// </summary>
				[Description("Fired when leaving the scope of a namespace declaration.")]
				public event Rest.OnEndPrefixMappingHandler OnEndPrefixMapping;
				public delegate void OnEndPrefixMappingHandler(object sender, RestEndPrefixMappingEventArgs e);
				
				[EditorBrowsable(EditorBrowsableState.Never)]
				public void FireEndPrefixMapping(string prefix) {
					if (OnEndPrefixMapping == null) return;

					RestEndPrefixMappingEventArgs e = new RestEndPrefixMappingEventArgs();
					e.Charset = obj.ue();
					
					e._Prefix = prefix;
					
					
					try 
					{
						if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
							InvokeEvent(OnEndPrefixMapping, e);
						} else OnEndPrefixMapping(this, e);
}
					catch (Exception Ex)
					{
						norviNor.VOw ev = new norviNor.VOw(Ex, -1, "An unhandled error occurred in the EndPrefixMapping event handler: " + Ex.Message);
						ReportEventError(ev);
						obj.uM(ev);
					}

					
				}
				
			
				/// <summary>
				/// Raised when a transfer completes; direction is the same int that StartTransfer
				/// and Transfer carry.
				/// </summary>
				[Description("This event is fired when a document finishes transferring.")]
				public event Rest.OnEndTransferHandler OnEndTransfer;
				public delegate void OnEndTransferHandler(object sender, RestEndTransferEventArgs e);
				
				[EditorBrowsable(EditorBrowsableState.Never)]
				public void FireEndTransfer(int direction) {
					if (OnEndTransfer == null) return;

					// Only the direction and the charset are set; no byte count is included here.
					RestEndTransferEventArgs e = new RestEndTransferEventArgs();
					e.Charset = obj.ue();
					
					e._Direction = direction;
					
					
					try 
					{
						if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
							InvokeEvent(OnEndTransfer, e);
						} else OnEndTransfer(this, e);
}
					catch (Exception Ex)
					{
						norviNor.VOw ev = new norviNor.VOw(Ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + Ex.Message);
						ReportEventError(ev);
						obj.uM(ev);
					}

					
				}
				
			
				/// <summary>
				/// Raised for delivery errors with a code and a description; ReportEventError also
				/// builds this event's args when another handler throws.
				/// </summary>
				[Description("Information about errors during data delivery.")]
				public event Rest.OnErrorHandler OnError;
				public delegate void OnErrorHandler(object sender, RestErrorEventArgs e);
				
				[EditorBrowsable(EditorBrowsableState.Never)]
				public void FireError(int errorCode, string description) {
					if (OnError == null) return;

					// Built the same way as the other events, but its failure handling below
					// differs.
					RestErrorEventArgs e = new RestErrorEventArgs();
					e.Charset = obj.ue();
					
					e._ErrorCode = errorCode;
					e._Description = description;
					
					
					try 
					{
						if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
							InvokeEvent(OnError, e);
						} else OnError(this, e);
}
					catch (Exception Ex)
					{
						norviNor.VOw ev = new norviNor.VOw(Ex, -1, "An unhandled error occurred in the Error event handler: " + Ex.Message);
						// Unlike every other Fire method, a failing OnError handler is not passed
						// to ReportEventError, so an exception from OnError is sent to the engine
						// through uM without raising OnError again.
						obj.uM(ev);
					}

					
				}
				
			
				/// <summary>
				/// Lets a handler supply or replace an entity's value; the array parameter carries
				/// that value back to the engine.
				/// </summary>
				[Description("Fired every time an entity needs to be evaluated.")]
				public event Rest.OnEvalEntityHandler OnEvalEntity;
				public delegate void OnEvalEntityHandler(object sender, RestEvalEntityEventArgs e);
				
				[EditorBrowsable(EditorBrowsableState.Never)]
				public void FireEvalEntity(string entity, string[] value) {
					if (OnEvalEntity == null) return;

					RestEvalEntityEventArgs e = new RestEvalEntityEventArgs();
					e.Charset = obj.ue();
					
					e._Entity = entity;
					// Only element 0 is read; the handler changes it through the args' Value.
					e._Value = value[0];
					
					
					try 
					{
						if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
							InvokeEvent(OnEvalEntity, e);
						} else OnEvalEntity(this, e);
}
					catch (Exception Ex)
					{
						norviNor.VOw ev = new norviNor.VOw(Ex, -1, "An unhandled error occurred in the EvalEntity event handler: " + Ex.Message);
						ReportEventError(ev);
						obj.uM(ev);
					}

					
					
					// Runs after the try and catch, so whatever Value holds when the handler
					// returns or throws is written back for the engine to use.
					value[0] = e._Value;
					
				}
				
			
				/// <summary>
				/// Raised once per received header line with its field name and value.
				/// </summary>
				[Description("This event is fired every time a header line comes in.")]
				public event Rest.OnHeaderHandler OnHeader;
				public delegate void OnHeaderHandler(object sender, RestHeaderEventArgs e);
				
				[EditorBrowsable(EditorBrowsableState.Never)]
				public void FireHeader(string field, string value) {
					if (OnHeader == null) return;

					// Field and value are copied as given; header parsing happens before this
					// call.
					RestHeaderEventArgs e = new RestHeaderEventArgs();
					e.Charset = obj.ue();
					
					e._Field = field;
					e._Value = value;
					
					
					try 
					{
						if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
							InvokeEvent(OnHeader, e);
						} else OnHeader(this, e);
}
					catch (Exception Ex)
					{
						norviNor.VOw ev = new norviNor.VOw(Ex, -1, "An unhandled error occurred in the Header event handler: " + Ex.Message);
						ReportEventError(ev);
						obj.uM(ev);
					}

					
				}
				
			
				/// <summary>
				/// Raised with a run of whitespace the parser treats as ignorable.
				/// </summary>
				[Description("Fired when a section of ignorable whitespace is encountered.")]
				public event Rest.OnIgnorableWhitespaceHandler OnIgnorableWhitespace;
				public delegate void OnIgnorableWhitespaceHandler(object sender, RestIgnorableWhitespaceEventArgs e);
				
				[EditorBrowsable(EditorBrowsableState.Never)]
				public void FireIgnorableWhitespace(string text) {
					if (OnIgnorableWhitespace == null) return;

					RestIgnorableWhitespaceEventArgs e = new RestIgnorableWhitespaceEventArgs();
					e.Charset = obj.ue();
					
					e._Text = text;
					
					
					try 
					{
						if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
							InvokeEvent(OnIgnorableWhitespace, e);
						} else OnIgnorableWhitespace(this, e);
}
					catch (Exception Ex)
					{
						norviNor.VOw ev = new norviNor.VOw(Ex, -1, "An unhandled error occurred in the IgnorableWhitespace event handler: " + Ex.Message);
						ReportEventError(ev);
						obj.uM(ev);
					}

					
				}
				
			
				/// <summary>
				/// Raised once per log message with its level, text and type label.
				/// </summary>
				[Description("This event fires once for each log message.")]
				public event Rest.OnLogHandler OnLog;
				public delegate void OnLogHandler(object sender, RestLogEventArgs e);
				
				[EditorBrowsable(EditorBrowsableState.Never)]
				public void FireLog(int logLevel, string message, string logType) {
					if (OnLog == null) return;

					// Level, message and type are passed through without filtering; any level
					// check happens before this call.
					RestLogEventArgs e = new RestLogEventArgs();
					e.Charset = obj.ue();
					
					e._LogLevel = logLevel;
					e._Message = message;
					e._LogType = logType;
					
					
					try 
					{
						if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
							InvokeEvent(OnLog, e);
						} else OnLog(this, e);
}
					catch (Exception Ex)
					{
						norviNor.VOw ev = new norviNor.VOw(Ex, -1, "An unhandled error occurred in the Log event handler: " + Ex.Message);
						ReportEventError(ev);
						obj.uM(ev);
					}

					
				}
				
			
				/// <summary>
				/// Raised with the text of a meta section.
				/// </summary>
				[Description("Fired when a meta section is encountered.")]
				public event Rest.OnMetaHandler OnMeta;
				public delegate void OnMetaHandler(object sender, RestMetaEventArgs e);
				
				[EditorBrowsable(EditorBrowsableState.Never)]
				public void FireMeta(string text) {
					if (OnMeta == null) return;

					RestMetaEventArgs e = new RestMetaEventArgs();
					e.Charset = obj.ue();
					
					e._Text = text;
					
					
					try 
					{
						if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
							InvokeEvent(OnMeta, e);
						} else OnMeta(this, e);
}
					catch (Exception Ex)
					{
						norviNor.VOw ev = new norviNor.VOw(Ex, -1, "An unhandled error occurred in the Meta event handler: " + Ex.Message);
						ReportEventError(ev);
						obj.uM(ev);
					}

					
				}
				
			
				/// <summary>
				/// Raised with the text of a processing instruction.
				/// </summary>
				[Description("Fired when a processing instruction section is encountered.")]
				public event Rest.OnPIHandler OnPI;
				public delegate void OnPIHandler(object sender, RestPIEventArgs e);
				
				[EditorBrowsable(EditorBrowsableState.Never)]
				public void FirePI(string text) {
					if (OnPI == null) return;

					RestPIEventArgs e = new RestPIEventArgs();
					e.Charset = obj.ue();
					
					e._Text = text;
					
					
					try 
					{
						if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
							InvokeEvent(OnPI, e);
						} else OnPI(this, e);
}
					catch (Exception Ex)
					{
						norviNor.VOw ev = new norviNor.VOw(Ex, -1, "An unhandled error occurred in the PI event handler: " + Ex.Message);
						ReportEventError(ev);
						obj.uM(ev);
					}

					
				}
				
			
				/// <summary>
				/// Lets a handler accept or refuse a redirect; the accept array carries the
				/// decision back.
				/// </summary>
				[Description("This event is fired when a redirection is received from the server.")]
				public event Rest.OnRedirectHandler OnRedirect;
				public delegate void OnRedirectHandler(object sender, RestRedirectEventArgs e);
				
				[EditorBrowsable(EditorBrowsableState.Never)]
				public void FireRedirect(string location, bool[] accept) {
					if (OnRedirect == null) return;

					RestRedirectEventArgs e = new RestRedirectEventArgs();
					e.Charset = obj.ue();
					
					e._Location = location;
					// The handler starts from the engine's proposed value, so leaving Accept
					// unchanged keeps the engine's choice.
					e._Accept = accept[0];
					
					
					try 
					{
						if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
							InvokeEvent(OnRedirect, e);
						} else OnRedirect(this, e);
}
					catch (Exception Ex)
					{
						norviNor.VOw ev = new norviNor.VOw(Ex, -1, "An unhandled error occurred in the Redirect event handler: " + Ex.Message);
						ReportEventError(ev);
						obj.uM(ev);
					}

					
					
					// Written back even when the handler threw, so the engine reads the Accept
					// value as it stood at the moment of failure.
					accept[0] = e._Accept;
					
				}
				
			
				/// <summary>
				/// Raised for each cookie the server sets, with its name, value, expiry, domain,
				/// path and secure flag.
				/// </summary>
				[Description("This event is fired for every cookie set by the server.")]
				public event Rest.OnSetCookieHandler OnSetCookie;
				public delegate void OnSetCookieHandler(object sender, RestSetCookieEventArgs e);
				
				[EditorBrowsable(EditorBrowsableState.Never)]
				public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
					if (OnSetCookie == null) return;

					// The six cookie fields are copied as given; expires stays a string and is not
					// parsed here.
					RestSetCookieEventArgs e = new RestSetCookieEventArgs();
					e.Charset = obj.ue();
					
					e._Name = name;
					e._Value = value;
					e._Expires = expires;
					e._Domain = domain;
					e._Path = path;
					e._Secure = secure;
					
					
					try 
					{
						if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
							InvokeEvent(OnSetCookie, e);
						} else OnSetCookie(this, e);
}
					catch (Exception Ex)
					{
						norviNor.VOw ev = new norviNor.VOw(Ex, -1, "An unhandled error occurred in the SetCookie event handler: " + Ex.Message);
						ReportEventError(ev);
						obj.uM(ev);
					}

					
				}
				
			
				/// <summary>
				/// Raised with a section id and that section's text.
				/// </summary>
				[Description("Fired when a special section is encountered.")]
				public event Rest.OnSpecialSectionHandler OnSpecialSection;
				public delegate void OnSpecialSectionHandler(object sender, RestSpecialSectionEventArgs e);
				
				[EditorBrowsable(EditorBrowsableState.Never)]
				public void FireSpecialSection(string sectionId, string text) {
					if (OnSpecialSection == null) return;

					RestSpecialSectionEventArgs e = new RestSpecialSectionEventArgs();
					e.Charset = obj.ue();
					
					e._SectionId = sectionId;
					e._Text = text;
					
					
					try 
					{
						if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
							InvokeEvent(OnSpecialSection, e);
						} else OnSpecialSection(this, e);
}
					catch (Exception Ex)
					{
						norviNor.VOw ev = new norviNor.VOw(Ex, -1, "An unhandled error occurred in the SpecialSection event handler: " + Ex.Message);
						ReportEventError(ev);
						obj.uM(ev);
					}

					
				}
				
			
				/// <summary>
				/// Lets a handler decide whether to accept the server certificate; the accept array
				/// carries the decision back the same way FireRedirect does.
				/// </summary>
				[Description("Fired after the server presents its certificate to the client.")]
				public event Rest.OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
				public delegate void OnSSLServerAuthenticationHandler(object sender, RestSSLServerAuthenticationEventArgs e);
				
				[EditorBrowsable(EditorBrowsableState.Never)]
				public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
					if (OnSSLServerAuthentication == null) return;

					RestSSLServerAuthenticationEventArgs e = new RestSSLServerAuthenticationEventArgs();
					e.Charset = obj.ue();
					
					e._CertEncodedB = certEncoded;
					e._CertSubject = certSubject;
					e._CertIssuer = certIssuer;
					e._Status = status;
					// The starting value of Accept is the engine's own verdict, so a handler that
					// only logs leaves that verdict in force.
					e._Accept = accept[0];
					
					
					try 
					{
						if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
							InvokeEvent(OnSSLServerAuthentication, e);
						} else OnSSLServerAuthentication(this, e);
}
					catch (Exception Ex)
					{
						norviNor.VOw ev = new norviNor.VOw(Ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + Ex.Message);
						ReportEventError(ev);
						obj.uM(ev);
					}

					
					
					// As in FireRedirect, the answer is copied back after the catch, so it is
					// returned even when the handler failed.
					accept[0] = e._Accept;
					
				}
				
			
				/// <summary>
				/// Raised with progress messages about the secure connection.
				/// </summary>
				[Description("Shows the progress of the secure connection.")]
				public event Rest.OnSSLStatusHandler OnSSLStatus;
				public delegate void OnSSLStatusHandler(object sender, RestSSLStatusEventArgs e);
				
				[EditorBrowsable(EditorBrowsableState.Never)]
				public void FireSSLStatus(string message) {
					if (OnSSLStatus == null) return;

					RestSSLStatusEventArgs e = new RestSSLStatusEventArgs();
					e.Charset = obj.ue();
					
					e._Message = message;
					
					
					try 
					{
						if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
							InvokeEvent(OnSSLStatus, e);
						} else OnSSLStatus(this, e);
}
					catch (Exception Ex)
					{
						norviNor.VOw ev = new norviNor.VOw(Ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + Ex.Message);
						ReportEventError(ev);
						obj.uM(ev);
					}

					
				}
				
			
				/// <summary>
				/// Raised at an element's start tag, with the same four fields as EndElement.
				/// </summary>
				[Description("Fired when a begin-element tag is encountered in the document.")]
				public event Rest.OnStartElementHandler OnStartElement;
				public delegate void OnStartElementHandler(object sender, RestStartElementEventArgs e);
				
				[EditorBrowsable(EditorBrowsableState.Never)]
				public void FireStartElement(string nameSpace, string element, string QName, bool isEmpty) {
					if (OnStartElement == null) return;

					// Namespace, local name, qualified name and the empty flag are copied
					// unchanged.
					RestStartElementEventArgs e = new RestStartElementEventArgs();
					e.Charset = obj.ue();
					
					e._Namespace = nameSpace;
					e._Element = element;
					e._QName = QName;
					e._IsEmpty = isEmpty;
					
					
					try 
					{
						if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
							InvokeEvent(OnStartElement, e);
						} else OnStartElement(this, e);
}
					catch (Exception Ex)
					{
						norviNor.VOw ev = new norviNor.VOw(Ex, -1, "An unhandled error occurred in the StartElement event handler: " + Ex.Message);
						ReportEventError(ev);
						obj.uM(ev);
					}

					
				}
				
			
				/// <summary>
				/// Raised when a namespace prefix comes into scope, with the prefix and its URI.
				/// </summary>
				[Description("Fired when entering the scope of a namespace declaration.")]
				public event Rest.OnStartPrefixMappingHandler OnStartPrefixMapping;
				public delegate void OnStartPrefixMappingHandler(object sender, RestStartPrefixMappingEventArgs e);
				
				[EditorBrowsable(EditorBrowsableState.Never)]
				public void FireStartPrefixMapping(string prefix, string URI) {
					if (OnStartPrefixMapping == null) return;

					RestStartPrefixMappingEventArgs e = new RestStartPrefixMappingEventArgs();
					e.Charset = obj.ue();
					
					e._Prefix = prefix;
					e._URI = URI;
					
					
					try 
					{
						if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
							InvokeEvent(OnStartPrefixMapping, e);
						} else OnStartPrefixMapping(this, e);
}
					catch (Exception Ex)
					{
						norviNor.VOw ev = new norviNor.VOw(Ex, -1, "An unhandled error occurred in the StartPrefixMapping event handler: " + Ex.Message);
						ReportEventError(ev);
						obj.uM(ev);
					}

					
				}
				
			
				/// <summary>
				/// Raised when the body transfer begins, after headers, with the transfer
				/// direction.
				/// </summary>
				[Description("This event is fired when a document starts transferring (after the headers).")]
				public event Rest.OnStartTransferHandler OnStartTransfer;
				public delegate void OnStartTransferHandler(object sender, RestStartTransferEventArgs e);
				
				[EditorBrowsable(EditorBrowsableState.Never)]
				public void FireStartTransfer(int direction) {
					if (OnStartTransfer == null) return;

					RestStartTransferEventArgs e = new RestStartTransferEventArgs();
					e.Charset = obj.ue();
					
					e._Direction = direction;
					
					
					try 
					{
						if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
							InvokeEvent(OnStartTransfer, e);
						} else OnStartTransfer(this, e);
}
					catch (Exception Ex)
					{
						norviNor.VOw ev = new norviNor.VOw(Ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + Ex.Message);
						ReportEventError(ev);
						obj.uM(ev);
					}

					
				}
				
			
				/// <summary>
				/// Raised on the response status line with the protocol version, status code and
				/// reason text.
				/// </summary>
				[Description("This event is fired when the HTTP status line is received from the server.")]
				public event Rest.OnStatusHandler OnStatus;
				public delegate void OnStatusHandler(object sender, RestStatusEventArgs e);
				
				[EditorBrowsable(EditorBrowsableState.Never)]
				public void FireStatus(string HTTPVersion, int statusCode, string description) {
					if (OnStatus == null) return;

					// The version string, code and description are copied as given; StatusLine
					// keeps the whole line on the engine side.
					RestStatusEventArgs e = new RestStatusEventArgs();
					e.Charset = obj.ue();
					
					e._HTTPVersion = HTTPVersion;
					e._StatusCode = statusCode;
					e._Description = description;
					
					
					try 
					{
						if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
							InvokeEvent(OnStatus, e);
						} else OnStatus(this, e);
}
					catch (Exception Ex)
					{
						norviNor.VOw ev = new norviNor.VOw(Ex, -1, "An unhandled error occurred in the Status event handler: " + Ex.Message);
						ReportEventError(ev);
						obj.uM(ev);
					}

					
				}
				
			
				/// <summary>
				/// Raised repeatedly during a transfer with the direction, running byte count,
				/// percentage and the current chunk.
				/// </summary>
				[Description("This event is fired while a document transfers (delivers document).")]
				public event Rest.OnTransferHandler OnTransfer;
				public delegate void OnTransferHandler(object sender, RestTransferEventArgs e);
				
				[EditorBrowsable(EditorBrowsableState.Never)]
				public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
					if (OnTransfer == null) return;

					// _TextB holds the engine's chunk array itself; bytesTransferred is a long, so
					// counts beyond int range are reported without loss.
					RestTransferEventArgs e = new RestTransferEventArgs();
					e.Charset = obj.ue();
					
					e._Direction = direction;
					e._BytesTransferred = bytesTransferred;
					e._PercentDone = percentDone;
					e._TextB = text;
					
					
					try 
					{
						if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
							InvokeEvent(OnTransfer, e);
						} else OnTransfer(this, e);
}
					catch (Exception Ex)
					{
						norviNor.VOw ev = new norviNor.VOw(Ex, -1, "An unhandled error occurred in the Transfer event handler: " + Ex.Message);
						ReportEventError(ev);
						obj.uM(ev);
					}

					
				}

		/// <summary>
		/// Shared by the Fire methods' catch blocks; it fills ErrorCode and Description from ce and
		/// calls OnError directly on the current thread, not through InvokeThrough, and leaves
		/// Charset unset, unlike the args the Fire methods build.
		/// </summary>
		private void ReportEventError(norviNor.VOw ce) {
			// With no OnError subscriber the handler failure reaches only the engine, through the
			// uM call that follows in each Fire method.
			if (OnError == null) return;

			RestErrorEventArgs ea = new RestErrorEventArgs();
			ea._ErrorCode = ce.P();
			ea._Description = ce.h();

			OnError(this, ea);
		}
		#endregion
		#region InvokeThrough
		
		/// <summary>
		/// When null, every event runs on the thread the engine fires it from; when set, firings
		/// from other contexts are posted to it and waited for.
		/// </summary>
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		public System.Threading.SynchronizationContext InvokeThrough {
			get { return this.invoker; }
			set { this.invoker = value; }
		}

		/// <summary>
		/// Backing field for InvokeThrough; every Fire method compares it with
		/// SynchronizationContext.Current.
		/// </summary>
		private System.Threading.SynchronizationContext invoker;
		
		/// <summary>
		/// Posts the handler to the invoker context and blocks the firing thread until it has run,
		/// so the engine gets results such as Accept or Value back in order. The lock on syncObj is
		/// held the whole time, so only one posted event is outstanding at once.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock(this.syncObj) {
                bool finished = false;
                System.Exception handlerError = null;
				// Post is asynchronous, so the flag below is the only signal that the handler has
				// run. An exception from the handler is kept and rethrown to
				// this caller.
				invoker.Post((object obj)=>{
						// The lambda's obj parameter is Post's state argument, which is null here,
						// not the engine field; the handler gets this and the args through
						// DynamicInvoke.
						try 
						{
							// DynamicInvoke wraps a handler's exception in
							// TargetInvocationException, which is why the catch keeps
							// InnerException when present.
							onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
						}
						catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
						finally
						{
							// Set in finally so the wait below ends whether the handler returned
							// or threw.
							finished = true;
						}
				}, null);
				// The flag is re-checked after each call to norviNor.VOl.g with syncObj and 10; if
				// the context never runs posted work, this loop does not end.
				while (!finished)
					norviNor.VOl.g(syncObj, 10);
				// Rethrowing here puts the handler's failure into the calling Fire method's catch,
				// which then reports it through OnError and uM.
				if (handlerError != null) throw handlerError;
			}
		}
		
		#endregion
		[Browsable(false)] [DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot { 
			// Reading goes through the engine's VOn view and writing through pT, so the lock
			// object lives in the engine, not in this wrapper.
			get { return ((norviNor.VOn)this.obj).E(); } 
			set { this.obj.pT(value); }
		}
		
		[DefaultValue("")]
		[Browsable(true)]
		[Description("This property includes a list of acceptable MIME types for the request.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("REST")]
		public string Accept {
			// Like every accessor below, the getter and setter forward to the engine and change
			// only a VOw into IPWorksRestException; other exception types pass through unchanged.
			get {
				try {
					return obj.ge();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
                    
					obj.fk(value);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}

		[DefaultValue("")]
		[Browsable(true)]
		[Description("This property includes the Authorization string to be sent to the server.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("REST")]
		public string Authorization {
			get {
				try {
					return obj.TW();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
                    
					obj.pr(value);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}

		[DefaultValue(RestAuthSchemes.authBasic)]
		[Browsable(true)]
		[Description("The authentication scheme to use when server authentication is required.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("REST")]
		public RestAuthSchemes AuthScheme {
			get {
				try {
					// The int from the engine is cast without checking, so a number with no
					// matching RestAuthSchemes member still comes back as an enum value; the
					// setter likewise passes any cast int to fO.
					return (RestAuthSchemes)obj.gB();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
                    
					obj.fO((int)value);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("When True, an internal object model of the XML document is created.")]
		[DefaultValue(true)]
		[Category("REST")]
		public bool BuildDOM {
			get {
				try {
					return obj.d();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
                    
					obj.Y(value);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}

		[Category("REST")]
		[Browsable(false)]
		[Description("This shows whether the component is connected.")]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Connected {
			get {
				try {
					// Both getting and setting go through the engine, so assigning this flag hands
					// the request to the engine rather than storing a value here.
					return obj.TB();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
                    
					obj.ua(value);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}

		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes the content type for posts and puts.")]
		[Category("REST")]
		public string ContentType {
			get {
				try {
					return obj.Iu();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
                    
					obj.Tr(value);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}

		[Description("This property includes a collection of cookies.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("REST")]
		public HTTPCookieList Cookies {
			get {
				try {
					// Each read builds a new HTTPCookieList over the engine's collection, with
					// false as the second argument; the other list properties below pass true.
					return new HTTPCookieList(obj.TL(), false);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}
		
		[Browsable(true)]
		[Description("A set of properties related to firewall access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("REST")]
		public Firewall Firewall {
			get {
				try {
					// A null from the engine comes back as null; otherwise each read wraps the
					// engine object in a new Firewall.
					norviNor.Xyh fmFirewall = obj.Xp();
					return fmFirewall != null ? new Firewall(fmFirewall) : null;
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
					// Unwrap hands the engine its own object back, and null is passed through as
					// null.
					obj.yr(value != null ? value.Unwrap() : null);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}
		
		/// <summary>Tells the designer whether to persist the sub-properties of 'Firewall'.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			// Found by the designer through the ShouldSerialize naming rule; it reads the
			// property, so each check builds a Firewall wrapper.
			return this.Firewall != null;
		}
		
		[DefaultValue(RestFollowRedirects.frNever)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("REST")]
		[Description("This property determines what happens when the server issues a redirect.")]
		[Browsable(true)]
		public RestFollowRedirects FollowRedirects {
			get {
				try {
					// The same unchecked int-to-enum cast as AuthScheme; the constructor seeds 0
					// through Wk.
					return (RestFollowRedirects)obj.Ti();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
                    
					obj.Wk((int)value);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}

		[Description("This property includes the email address of the HTTP agent (optional).")]
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("REST")]
		public string From {
			get {
				try {
					return obj.gK();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
                    
					obj.fQ(value);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}

		[Browsable(false)]
		[Description("This property includes the HTTP method used for the request.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("REST")]
		public string HTTPMethod {
			get {
				try {
					return obj.Td();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
                    
					obj.EP(value);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}
		
		[DefaultValue(true)]
		[Browsable(true)]
		[Category("REST")]
		[Description("The current status of the component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public bool Idle {
			get {
				try {
					// Read-only, so the designer shows it but offers no setter.
					return obj.gq();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}
		
		[Browsable(false)]
		[Description("This property includes a date determining the maximum age of the desired document.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("REST")]
		public string IfModifiedSince {
			get {
				try {
					return obj.gN();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
                    
					obj.fj(value);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}
		
		[DefaultValue("")]
		[Browsable(true)]
		[Category("REST")]
		[Description("This property includes the path to a local file for downloading. If the file exists, it is overwritten.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string LocalFile {
			get {
				try {
					return obj.TK();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
                    
					obj.ur(value);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}

		[DefaultValue("")]
		[Browsable(true)]
		[Category("REST")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost {
			get {
				try {
					return obj.To();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
                    
					obj.pX(value);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}

		[Description("This property includes a collection of namespaces in the current stack.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("REST")]
		public XMLNamespaceList Namespaces {
			get {
				try {
					// A fresh XMLNamespaceList is created for each read, so a reference kept from
					// an earlier read is a separate wrapper from the next one.
					return new XMLNamespaceList(obj.w(), true);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}
		
		[DefaultValue("")]
		[Browsable(false)]
		[Category("REST")]
		[Description("This property includes other headers as determined by the user (optional).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OtherHeaders {
			get {
				try {
					return obj.Ip();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
                    
					obj.Te(value);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}

		[Description("This property includes a collection of headers returned from the last request.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("REST")]
		public HeaderList ParsedHeaders {
			get {
				try {
					// Wraps the headers of the last request in a new HeaderList on each read.
					return new HeaderList(obj.Tx(), true);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}

		[DefaultValue("")]
		[Category("REST")]
		[Description("This property includes a password if authentication is to be used.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Password {
			get {
				try {
					return obj.TH();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
                    
					obj.uz(value);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}
		
		[Browsable(false)]
		[Description("This property includes the data to post with the URL if the POST method is used.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("REST")]
		public byte[] PostDataB {
			get {
				try {
					// Returns the engine's array as is, with no copy made here.
					return obj.gs();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
					// The setter stores a clone, so changing the caller's array after assignment
					// does not change the posted data; null is passed through.
					obj.hG(value != null ? (byte[])value.Clone() : null);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Description("This property includes the data to post with the URL if the POST method is used.")]
		[Category("REST")]
		public string PostData {
			get {
				try {
					// String view of the same data as PostDataB: bytes and the charset from
					// obj.ue() go through norviNor.Vhs, so the text depends on the charset current
					// at read time.
					return norviNor.Vhs.P(obj.gs(), obj.ue());
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
					// Writing text goes through the same hG setter as PostDataB, after conversion
					// with the current charset.
					obj.hG(norviNor.Vhs.A(value, obj.ue()));
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}
		
		/// <summary>
		/// Sends a slice of value to the same hG setter; the array, offset and length go to
		/// norviNor.VOf.F, and this method does not call RTKCheck first.
		/// </summary>
		public void SetPostData(byte[] value, int offset, int length) {
			try {
				obj.hG(norviNor.VOf.F(value, offset, length));
			}
			catch(norviNor.VOw oEx) {
				throw new IPWorksRestException(oEx); 
			}
		}

		[Browsable(true)]
		[Description("This property includes a set of properties related to proxy access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("REST")]
		public Proxy Proxy {
			get {
				try {
					norviNor.Vma fmProxy = obj.gw();
					// Same null-or-wrap rule as Firewall: each read builds a new Proxy around the
					// engine object.
					return fmProxy != null ? new Proxy(fmProxy) : null;
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
					obj.hj(value != null ? value.Unwrap() : null);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}
		
		/// <summary>Tells the designer whether to persist the sub-properties of 'Proxy'.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			// Designer persistence hook for Proxy; it persists only when the engine reports a
			// Proxy object.
			return this.Proxy != null;
		}
		
		[DefaultValue("")]
		[Browsable(false)]
		[Description("This property includes the referer URL/document (optional).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("REST")]
		public string Referer {
			get {
				try {
					return obj.gV();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
                    
					obj.fx(value);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}

		[Browsable(true)]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("REST")]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					norviNor.Xcn fmSSLAcceptServerCert = obj.Xr();
					// Each read wraps the engine certificate in a new Certificate, or returns null
					// when the engine has none.
					return fmSSLAcceptServerCert != null ? new Certificate(fmSSLAcceptServerCert) : null;
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
					obj.SH(value != null ? value.Unwrap() : null);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}
		
		/// <summary>Tells the designer whether to persist the sub-properties of 'SSLAcceptServerCert'.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			// Persisted by the designer only when a certificate is set.
			return SSLAcceptServerCert != null;
		}

		[Browsable(true)]
		[Description("The certificate to be used during SSL negotiation.")]
		[Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("REST")]
		public Certificate SSLCert {
			get {
				try {
					// Same wrapping rule as SSLAcceptServerCert, applied to the local certificate.
					norviNor.Xcn fmSSLCert = obj.XV();
					return fmSSLCert != null ? new Certificate(fmSSLCert) : null;
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
					obj.SJ(value != null ? value.Unwrap() : null);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}
		
		/// <summary>Tells the designer whether to persist the sub-properties of 'SSLCert'.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			// Persisted by the designer only when a certificate is set.
			return SSLCert != null;
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(RestSSLProviders.sslpAutomatic)]
		[Description("This specifies the SSL/TLS implementation to use.")]
		[Category("REST")]
		public RestSSLProviders SSLProvider {
			get {
				try {
					// Unchecked enum cast, as with AuthScheme; the constructor seeds 0 through SI.
					return (RestSSLProviders)obj.Xa();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
                    
					obj.SI((int)value);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}

		[Browsable(true)]
		[Description("The server certificate for the last established connection.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("REST")]
		[ReadOnly(true)]
		public Certificate SSLServerCert {
			get {
				try {
					norviNor.Xcn fmSSLServerCert = obj.XG();
					// Read-only state from the last connection; null when the engine holds no
					// certificate.
					return fmSSLServerCert != null ? new Certificate(fmSSLServerCert) : null;
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}
		
		/// <summary>Tells the designer whether to persist the sub-properties of 'SSLServerCert'.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			// Always false, because this value comes from a connection and must not be written
			// into designer code.
			return false;
		}


		[DefaultValue("")]
		[Browsable(false)]
		[Description("This property is the first line of the last server response.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("REST")]
		[ReadOnly(true)]
		public string StatusLine {
			get {
				try {
					// The whole first response line; FireStatus receives the same line already
					// split into version, code and text.
					return obj.gz();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}

		[Browsable(true)]
		[Description("A timeout for the component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(60)]
		[Category("REST")]
		public int Timeout {
			get {
				try {
					// The DefaultValue of 60 matches the TH(60) seed in the constructor.
					return obj.t();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
                    
					obj.TH(value);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}

		[Browsable(false)]
		[ReadOnly(true)]
		[Description("This property includes the content of the last response from the server.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("REST")]
		public byte[] TransferredDataB {
			get {
				try {
					// Raw response bytes as held by the engine; TransferredData decodes the same
					// bytes.
					return obj.TF();
				}
				catch (norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx);
				}
			}
		}

		[DefaultValue("")]
		[Browsable(false)]
		[Description("This property includes the content of the last response from the server.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("REST")]
		public string TransferredData {
			get {
				try {
					// Decoded with the charset current when read, so changing the charset between
					// reads can change the text for the same bytes.
					return norviNor.Vhs.P(obj.TF(), obj.ue());
				}
				catch (norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx);
				}
			}
		}

		[DefaultValue(0L)]
		[Browsable(true)]
		[Description("This property includes the maximum number of bytes of data to be transferred.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("REST")]
		public long TransferredDataLimit {
			get {
				try {
					// The constructor seeds 0L through WQ, matching the DefaultValue attribute.
					return obj.Tq();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
                    
					obj.WQ(value);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}

		[DefaultValue("")]
		[Browsable(false)]
		[ReadOnly(true)]
		[Description("This property includes the full set of headers as received from the server.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("REST")]
		public string TransferredHeaders {
			get {
				try {
					// Unparsed header text; ParsedHeaders gives the same data as a list.
					return obj.Tw();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}

		[DefaultValue("")]
		[Browsable(true)]
		[Description("This property includes the URL to which the information is posted.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("REST")]
		public string URL {
			get {
				try {
					return obj.Je();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
                    
					obj.Tu(value);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}

		[Browsable(true)]
		[Description("This property includes a user name if authentication is to be used.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[Category("REST")]
		public string User {
			get {
				try {
					return obj.Tn();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
                    
					obj.uC(value);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("When True, the parser checks that the document consists of well-formed XML.")]
		[DefaultValue(true)]
		[Category("REST")]
		public bool Validate {
			get {
				try {
					return obj.x();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
                    
					obj.P(value);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}

		[Description("A collection of attributes of the current element.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("REST")]
		public XMLAttributeList XAttributes {
			get {
				try {
					return new XMLAttributeList(obj.gT(), true);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}

		[Description("Collection of child elements of the current element.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("REST")]
		public XMLElementList XChildren {
			get {
				try {
					// A new XMLElementList over the current element's children is built for each
					// read.
					return new XMLElementList(obj.s(), true);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}

		[DefaultValue("")]
		[Browsable(true)]
		[Category("XPath")]
		[ReadOnly(true)]
		[Description("This property includes the name of the current element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string XElement {
			get {
				try {
					// This and the other XPath-category getters report the element the engine's
					// current XPath points to, so their values change after XPath is set.
					return obj.c();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}

		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes the XPath to check the server response for errors.")]
		[Category("REST")]
		public string XErrorPath {
			get {
				try {
					return obj.gi();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
                    
					// The setter goes through l, the same call the constructor makes with "" to
					// seed this value.
					obj.l(value);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}

		[Description("This property includes the namespace of the current element.")]
		[Browsable(true)]
		[Category("XPath")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string XNamespace {
			get {
				try {
					return obj.O();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}

		[DefaultValue("")]
		[Browsable(true)]
		[ReadOnly(true)]
		[Description("The parent of the current element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("XPath")]
		public string XParent {
			get {
				try {
					return obj.U();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}
		
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property provides a way to point to a specific element in the response.")]
		[Category("XPath")]
		public string XPath {
			get {
				try {
					return obj.N();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
			set {
				try {
                    
					// Setting XPath moves the engine's current element, which XElement, XText,
					// XSubTree, XAttributes and XChildren then report.
					obj.g(value);
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}
		
		[Description("This property includes the prefix of the current element.")]
		[Browsable(true)]
		[Category("XPath")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string XPrefix {
			get {
				try {
					return obj.h();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}
		
		[Description("A snapshot of the current element in the document.")]
		[Browsable(true)]
		[Category("XPath")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string XSubTree {
			get {
				try {
					return obj.gr();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}
		
		[Description("This property includes the text of the current element.")]
		[Browsable(true)]
		[Category("XPath")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string XText {
			get {
				try {
					return obj.gg();
				}
				catch(norviNor.VOw oEx) {
					throw new IPWorksRestException(oEx); 
				}
			}
		}
		
		public void AddCookie(string cookieName, string cookieValue) {
			// Like every method from here on, it runs the one-time runtime key check before
			// forwarding, so the first call on an instance can throw from RTKCheck.
			RTKCheck();
			try {
				obj.m(cookieName, cookieValue);
			}
			catch(norviNor.VOw oEx) {
				throw new IPWorksRestException(oEx); 
			}
		}

		public string Attr(string attrName) {
			RTKCheck();
			try {
				return obj.m(attrName);
			}
			catch(norviNor.VOw oEx) {
				throw new IPWorksRestException(oEx); 
			}
		}

		/// <summary>
		/// Four exact-case keys are answered here without the engine and without RTKCheck; every
		/// other string is checked and then sent to the engine through TV.
		/// </summary>
		public string Config(string configurationString) {
			// The match is exact and case-sensitive, so "nodeid" falls through to the engine.
			if (configurationString=="NodeID")
				return norviNor.Xec.g();
			else if (configurationString=="BuildInfo")
				return "22.0.8668";
			else if (configurationString=="MajorVersion")
				return "22";
			else if (configurationString=="LicenseInfo")
				return XTi.i(34, typeof(Rest), rtk, "");
			else if (configurationString != null && configurationString.TrimStart(new char[]{}).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
				XTi.Y(rtk);

			// A UseFIPSCompliantAPI setting reaches here too: for " usefipscompliantapi=true" the
			// trimmed text matches without regard to case, '=' is found past index 0, XTi.Y runs
			// with rtk, and then the original untrimmed string goes to the engine.
			RTKCheck();
			try {
				return obj.TV(configurationString);
			}
			catch(norviNor.VOw oEx) {
				throw new IPWorksRestException(oEx); 
			}
		}

		/// <summary>
		/// The URL parameter is passed to the engine as given; it does not go through the URL
		/// property setter.
		/// </summary>
		public void Delete(string URL) {
			RTKCheck();
			try {
				obj.uu(URL);
			}
			catch(norviNor.VOw oEx) {
				throw new IPWorksRestException(oEx); 
			}
		}

		/// <summary>
		/// Forwards to the engine's Ug after the key check; no event dispatch happens in this
		/// wrapper.
		/// </summary>
		public void DoEvents() {
			RTKCheck();
			try {
				obj.Ug();
			}
			catch(norviNor.VOw oEx) {
				throw new IPWorksRestException(oEx); 
			}
		}

		/// <summary>
		/// Same check-then-forward pattern as Delete, through the engine's up call.
		/// </summary>
		public void Get(string URL) {
			RTKCheck();
			try {
				obj.up(URL);
			}
			catch(norviNor.VOw oEx) {
				throw new IPWorksRestException(oEx); 
			}
		}

		/// <summary>
		/// Returns the engine's answer for the given path; engine failures surface as
		/// IPWorksRestException.
		/// </summary>
		public bool HasXPath(string XPath) {
			RTKCheck();
			try {
				return obj.A(XPath);
			}
			catch(norviNor.VOw oEx) {
				throw new IPWorksRestException(oEx); 
			}
		}

		/// <summary>
		/// Forwards to the engine's IL after the key check; the wrapper keeps no state of its own
		/// about the request.
		/// </summary>
		public void Interrupt() {
			RTKCheck();
			try {
				obj.IL();
			}
			catch(norviNor.VOw oEx) {
				throw new IPWorksRestException(oEx); 
			}
		}

		/// <summary>
		/// Sends the URL to the engine's uS; the body comes from whatever PostData or PostDataB
		/// last set.
		/// </summary>
		public void Post(string URL) {
			RTKCheck();
			try {
				obj.uS(URL);
			}
			catch(norviNor.VOw oEx) {
				throw new IPWorksRestException(oEx); 
			}
		}

		/// <summary>
		/// Same pattern as Post, through the engine's uy.
		/// </summary>
		public void Put(string URL) {
			RTKCheck();
			try {
				obj.uy(URL);
			}
			catch(norviNor.VOw oEx) {
				throw new IPWorksRestException(oEx); 
			}
		}

		/// <summary>
		/// Forwards to the engine's IT; rtk, rtk_pass, lob and InvokeThrough are fields of this
		/// wrapper and the call does not touch them.
		/// </summary>
		public void Reset() {
			RTKCheck();
			try {
				obj.IT();
			}
			catch(norviNor.VOw oEx) {
				throw new IPWorksRestException(oEx); 
			}
		}

		/// <summary>
		/// Returns the engine's bool for the path; it has the same check-and-convert shape as
		/// HasXPath but goes to a different engine call.
		/// </summary>
		public bool TryXPath(string xpath) {
			RTKCheck();
			try {
				return obj.w(xpath);
			}
			catch(norviNor.VOw oEx) {
				throw new IPWorksRestException(oEx); 
			}
		}

		#endregion
		
    }
}
