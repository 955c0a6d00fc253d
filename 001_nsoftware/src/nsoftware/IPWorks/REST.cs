/*
 * Wraps a CertificateTools.DocumentParser held in obj as a designer-visible component that sends
 * HTTP requests and exposes data parsed from the responses. The constructor builds obj with `this`
 * and a shared syncObj, sets starting values, then runs a license check; after that nearly
 * everything forwards to obj. Properties turn obj's NativeException into IPWorksException tagged
 * "REST". The methods also call RTKCheck before they delegate. The public Fire methods fill an
 * event-args object, raise the matching event inline or through InvokeEvent, and pass handler
 * exceptions to OnError and back to obj, while Dispose releases the stored License before obj.
 */
using nsoftware.BribeNex;
#pragma warning disable CS1591
#pragma warning disable CS1587

using System;
using System.ComponentModel;
using System.Threading;



using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
	/// <summary>
	///   The REST component is a lightweight HTTP component for calling REST operations.
	/// </summary>
	[System.ComponentModel.LicenseProviderAttribute(typeof(nsoftware.IPWorks.RESTExtraValues))]
	[System.ComponentModel.DefaultEvent("OnTransfer")]
	public class REST : System.ComponentModel.Component, CertificateTools.IXmlEvents, CertificateTools.ISslEventListener {

			/// <summary>
			/// Static, so every REST instance shares this one key. The web-context branch of the
			/// constructor passes it to both LockContext and UnlockContext, and LicenseManager only
			/// unlocks when the same object is given to both calls.
			/// </summary>
			private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Inner object that does the real work: every property and method forwards to it. It is
		/// assigned only in the constructor, where it also receives `this` and syncObj.
		/// </summary>
		CertificateTools.DocumentParser obj;
		/// <summary>
		/// Per-instance lock object, created before obj and handed to it. InvokeEvent locks on and
		/// waits with this same object, so the component and obj share one monitor.
		/// </summary>
		private object syncObj;

		/// <summary>
		/// Runtime license key. It is set by the rtk constructor argument or by RuntimeLicense, and
		/// it is read by RTKCheck and by the LicenseInfo and FIPS branches of Config.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Becomes true after the first RTKCheck that returns without throwing, and later checks
		/// are then skipped. Nothing in this class resets it, so replacing rtk after a successful
		/// check does not start a new check.
		/// </summary>
		private bool rtk_pass;


		/// <summary>
		/// Static, so it is shared by all instances. GetHttpContext prefers it over
		/// GetHttpContextBase whenever it is not null.
		/// </summary>
		private static object httpCtx = null;
		/// <summary>
		///   Get the current HttpContext, if we're running in a web context.
		/// </summary>
		private static object GetHttpContext() {
			// Any exception from either lookup is swallowed and becomes null. The constructor then
			// treats a failed lookup the same as "not a web application" and takes the ordinary
			// license path.
			try {
				// See if the user has manually provided an HttpContext.
				if (httpCtx != null) {
					return httpCtx;
				} else {
					return GetHttpContextBase();
				}
			} catch {
				// Something went wrong.
				return null;
			}
		}

		
		/// <summary>
		///   Try to get HttpContextBase.
		/// </summary>
		private static object GetHttpContextBase() {
			// Returns null unconditionally, so GetHttpContext yields null whenever httpCtx is
			// null.
			return null;
		}


		/// <summary>
		/// Keeps the License returned by LicenseManager.Validate on the ordinary constructor path.
		/// The other two paths leave it null. MyDispose disposes it and clears it.
		/// </summary>
		private System.ComponentModel.License lob; /// License instance data object.
		/// <summary>
		/// SynchronizationContext used by the Fire methods to marshal handlers. When it is null, or
		/// equal to the calling thread's SynchronizationContext.Current, handlers run inline on the
		/// calling thread.
		/// </summary>
		private SynchronizationContext invoker;

		/// <summary>
		///   Creates a new instance with default values.
		/// </summary>
		public REST() : this(null, null) {
		}

		/// <summary>
		///   Creates a new instance with default values and the provided runtime license.
		/// </summary>
		public REST(string rtk) : this(null, rtk) {
		}

		/// <summary>
		///   Creates a component inside the specified container.
		/// </summary>
		public REST(IContainer container) : this(container, null) {
		}

		/// <summary>
		///   Creates a component inside the specified container with the provided runtime license.
		/// </summary>
		public REST(IContainer container, string rtk) {
			// Adding the component to the container ties its lifetime to that container. Disposing
			// the container disposes this component, which runs Dispose(bool) below.
			if (container != null) {
				container.Add(this);
			}

			// Creating obj and every default setter share one try. A NativeException at any step
			// skips the remaining steps and is discarded, so that exception type never escapes
			// construction and the license step still runs.
			try {
				// Must exist before obj is built, because the same object is passed into the
				// DocumentParser constructor on the next line.
				this.syncObj = new object();
				// Passing `this` hands the parser this class's IXmlEvents and ISslEventListener
				// implementation. That is the route by which the parser can reach the public Fire
				// methods.
				this.obj = new CertificateTools.DocumentParser(this, this.syncObj);

				// Product name and build number are given to obj before any other setting.
				obj.SetProduct("IPWorks");

				obj.SetBuildNumber("9785");
				// These starting values should agree with the DefaultValue attributes on the
				// matching properties, for example Accept "", URL "", Timeout 60 and
				// TransferredDataLimit 0L. The designer leaves a property out of generated code
				// when its value equals DefaultValue, so a mismatch makes the generated code and
				// the runtime defaults disagree.
				obj.SetAccept("");
				obj.SetAuthorization("");
				obj.SetAuthScheme(0);
				obj.SetNamespaceAware(true);
				obj.SetFollowRedirects(0);
				obj.SetLocalFile("");
				obj.SetPassword("");
				obj.SetSSLProvider(0);
				// Matches [DefaultValue(60)] on the Timeout property.
				obj.SetTimeout(60);
				// Matches [DefaultValue(0L)] on TransferredDataLimit.
				obj.SetTransferredDataLimit(0);
				obj.SetUrl("");
				obj.SetUsername("");
				obj.SetValidation(true);
				// XErrorPath's setter forwards to SetFilter, so this is that property's starting
				// value.
				obj.SetFilter("");
				// XPath's setter also forwards to obj.SetValue, so this clears the same value that
				// property sets.
				obj.SetValue("");
			} catch (CertificateTools.NativeException e) {
			}

			// An explicit key takes precedence over both LicenseManager paths below. It is stored
			// and checked at once through RTKCheck, LicenseManager.Validate is never called, and
			// lob stays null.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			}
			else if (GetHttpContext() != null &&
					 LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Special case: The HttpContext indicates that we're running in a web application.
				// In this special case only, license errors are not raised here, because unhandled
				// license exceptions in web apps occur outside the user's call stack.
				lock (typeof(LicenseManager)) {
					// Saved so the finally block can put the previous context back, however
					// validation ends.
					LicenseContext saveLicenseContext = LicenseManager.CurrentContext;
					try {
						// A RuntimeLicenseContext replaces the current one for this single
						// validation. The lock on typeof(LicenseManager) above stops other code
						// that locks the same object from swapping contexts at the same time.
						LicenseManager.CurrentContext = new CertificateTools.RuntimeLicenseContext();
						// Locks the context against changes by other code until UnlockContext is
						// called with the same static key.
						LicenseManager.LockContext(licenseManagerLock);
						// The returned License is not kept, so on this path lob stays null and
						// MyDispose has nothing to release for it.
						LicenseManager.Validate(typeof(REST), this);
					}
					catch (Exception) {
					}
					finally {
						// UnlockContext must come before CurrentContext is restored.
						// LicenseManager refuses to change CurrentContext while the context is
						// locked, so swapping these two lines would throw inside the finally
						// block.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = saveLicenseContext;
					}
				}
			}
			else {
				// Ordinary path. LicenseManager.Validate throws a LicenseException when no valid
				// license is found, and that exception leaves the constructor. On success the
				// License is kept in lob until MyDispose.
				this.lob = LicenseManager.Validate(typeof(nsoftware.IPWorks.REST), this);
			}
		}


		/// <summary>
		///   Information about the component.
		/// </summary>
		[Description("Information about the component. Click to visit the product web page.")]
						[DefaultValue("IPWorks 2026 - www.component-vendor.example")]
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.IPWorks.AboutRESTTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About {
			// Returns a fixed string. The empty setter lets the designer assign the property
			// without any effect.
			get { return "IPWorks 2026 [Build 9785]"; }
			set { }
		}

		/// <summary>
		///   Runtime license key (derived automatically from the development license).
		/// </summary>
		[Browsable(false)]
		[Category("REST")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			get {
				// A non-empty cached key is returned at once. An empty string counts as missing
				// and triggers a new lookup.
				if (rtk != null && rtk.Length > 0) {
					return rtk;
				}
				try {
					// c is passed by ref to the helper, and its value is not used afterwards.
					int c = 0;
					// The result is stored in rtk, so later reads return a non-empty key found
					// here directly. A thrown exception is swallowed and leaves rtk as it was.
					rtk = CertificateTools.LicenseHelper.GetRuntimeLicense(34, typeof(REST), ref c);
				} catch (Exception) {
				}
				// Null becomes "", so this getter never returns null.
				return rtk ?? "";
			}
			set {
				// Null and "" are ignored and leave the current key in place.
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				// "-" is the only value that clears the key. The check above first stores "-",
				// then this line sets rtk to null. For example, setting "-" leaves rtk null, and
				// the next get tries GetRuntimeLicense again.
				if (value == "-") {
					rtk = null;
				}
			}
		}

		private void RTKCheck() {
			// Runs the license check at most once per successful instance. Each method from
			// AddCookie onward calls this before it reaches obj.
			if (!rtk_pass) {
				CertificateTools.LicenseHelper.CheckRuntimeLicense(34, typeof(REST), rtk);
				// Set only after CheckRuntimeLicense returns. If that call throws, the flag stays
				// false and the next call checks again.
				rtk_pass = true;
			}
		}
		

		/// <summary>
		/// Called from Dispose(bool) whatever the value of disposing.
		/// </summary>
		private void MyDispose() {
		
		
			// Clearing lob after disposing it stops a second Dispose call from disposing the same
			// License twice.
			if (this.lob != null) {
				this.lob.Dispose();
				this.lob = null;
			}

			// obj is released after the license object.
			if (this.obj != null) {
				this.obj.Dispose();
			}
		}

		/// <summary>
		/// MyDispose runs for both values of disposing. The finally makes base.Dispose run even if
		/// MyDispose throws, so with disposing true the component is still removed from its
		/// container and the Disposed event still fires.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				this.MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}


		// REST Events
		/// <summary>
		///   This event is fired for plaintext segments of the input stream.
		/// </summary>
		[Description("This event is fired for plaintext segments of the input stream.")]
		public event OnCharactersHandler OnCharacters;
		/// <summary>
		/// Each event has its own delegate type taking a sender and a typed args object. The Fire
		/// method always passes `this` as the sender.
		/// </summary>
		public delegate void OnCharactersHandler(object sender, RESTCharactersEventArgs e);

		/// <summary>
		/// Every Fire method below follows the pattern shown here. They are public, but
		/// EditorBrowsable(Never) hides them from code completion.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCharacters(string text) {
      // With no subscribers, nothing is allocated and obj's charset is not read.
      if (OnCharacters != null) {
				RESTCharactersEventArgs e = new RESTCharactersEventArgs();
				// Each args object receives obj's current charset before its own fields are
				// filled.
				e.Charset = this.obj.GetCharset();
				e._Text = (string) text;

				try {
					// Marshals only when an invoker exists and differs from the current context.
					// Otherwise the handler runs on the calling thread and its exceptions go
					// straight to the catch below.
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
							// InvokeEvent blocks until the posted handler has run and rethrows its
							// exception here, so one catch handles both paths.
							this.InvokeEvent(OnCharacters, e);
					} else {
						OnCharacters(this, e);
					}
				} catch (Exception ex) {
					// A handler exception of any type is wrapped as a NativeException with code -1
					// and the event name in its message. It is not rethrown to whoever called
					// FireCharacters.
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Characters event handler: " + ex.Message);
					// Reports to OnError first, on the current thread and without the invoker.
					this.ReportEventError(ce);
					// Then hands the same wrapped exception to obj through SetEventError, which is
					// how a handler failure leaves this class.
					this.obj.SetEventError(ce);
				}
			}
    }

		/// <summary>
		///   This event is fired when a comment section is encountered.
		/// </summary>
		[Description("This event is fired when a comment section is encountered.")]
		public event OnCommentHandler OnComment;
		public delegate void OnCommentHandler(object sender, RESTCommentEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireComment(string text) {
      if (OnComment != null) {
				// Same sequence as FireCharacters: build the args, copy the charset, store the
				// text, raise the event, and send any handler error to OnError and obj.
				RESTCommentEventArgs e = new RESTCommentEventArgs();
				e.Charset = this.obj.GetCharset();
				e._Text = (string) text;

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
							this.InvokeEvent(OnComment, e);
					} else {
						OnComment(this, e);
					}
				} catch (Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Comment event handler: " + ex.Message);
					// A failing OnComment handler is reported through OnError before obj is told,
					// as in every Fire method except FireError.
					this.ReportEventError(ce);
					this.obj.SetEventError(ce);
				}
			}
    }

		/// <summary>
		///   Fired immediately after a connection completes (or fails).
		/// </summary>
		[Description("Fired immediately after a connection completes (or fails).")]
		public event OnConnectedHandler OnConnected;
		public delegate void OnConnectedHandler(object sender, RESTConnectedEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnected(int statusCode, string description) {
      if (OnConnected != null) {
				RESTConnectedEventArgs e = new RESTConnectedEventArgs();
				e.Charset = this.obj.GetCharset();
				// The (int) and (string) casts are on parameters that already have those types, so
				// the values are copied unchanged.
				e._StatusCode = (int) statusCode;
				e._Description = (string) description;

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
							this.InvokeEvent(OnConnected, e);
					} else {
						// Runs synchronously, so fields the handler changes on e are not copied
						// anywhere; this event has no in/out parameter.
						OnConnected(this, e);
					}
				} catch (Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
					this.ReportEventError(ce);
					this.obj.SetEventError(ce);
				}
			}
    }

		/// <summary>
		///   Fired to indicate changes in the connection state.
		/// </summary>
		[Description("Fired to indicate changes in the connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;
		public delegate void OnConnectionStatusHandler(object sender, RESTConnectionStatusEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
      if (OnConnectionStatus != null) {
				RESTConnectionStatusEventArgs e = new RESTConnectionStatusEventArgs();
				e.Charset = this.obj.GetCharset();
				// All three values are copied as received; connectionEvent is a free-form string,
				// and this method does not check it.
				e._ConnectionEvent = (string) connectionEvent;
				e._StatusCode = (int) statusCode;
				e._Description = (string) description;

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
							this.InvokeEvent(OnConnectionStatus, e);
					} else {
						// Handlers run one after another in subscription order through the
						// multicast delegate. The first one that throws stops the rest and moves
						// to the catch.
						OnConnectionStatus(this, e);
					}
				} catch (Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
					this.ReportEventError(ce);
					this.obj.SetEventError(ce);
				}
			}
    }

		/// <summary>
		///   Fired when a connection is closed.
		/// </summary>
		[Description("Fired when a connection is closed.")]
		public event OnDisconnectedHandler OnDisconnected;
		public delegate void OnDisconnectedHandler(object sender, RESTDisconnectedEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnected(int statusCode, string description) {
      if (OnDisconnected != null) {
				RESTDisconnectedEventArgs e = new RESTDisconnectedEventArgs();
				// The charset is read again on every call, so a charset change inside obj shows up
				// in the next event.
				e.Charset = this.obj.GetCharset();
				e._StatusCode = (int) statusCode;
				e._Description = (string) description;

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
							this.InvokeEvent(OnDisconnected, e);
					} else {
						OnDisconnected(this, e);
					}
				} catch (Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
					this.ReportEventError(ce);
					this.obj.SetEventError(ce);
				}
			}
    }

		/// <summary>
		///   This event is fired when an end-element tag is encountered.
		/// </summary>
		[Description("This event is fired when an end-element tag is encountered.")]
		public event OnEndElementHandler OnEndElement;
		public delegate void OnEndElementHandler(object sender, RESTEndElementEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndElement(string nameSpace, string element, string QName, bool isEmpty) {
      if (OnEndElement != null) {
				RESTEndElementEventArgs e = new RESTEndElementEventArgs();
				e.Charset = this.obj.GetCharset();
				// The nameSpace parameter fills _Namespace, and isEmpty is passed through as
				// received.
				e._Namespace = (string) nameSpace;
				e._Element = (string) element;
				e._QName = (string) QName;
				e._IsEmpty = (bool) isEmpty;

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
							this.InvokeEvent(OnEndElement, e);
					} else {
						OnEndElement(this, e);
					}
				} catch (Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the EndElement event handler: " + ex.Message);
					this.ReportEventError(ce);
					this.obj.SetEventError(ce);
				}
			}
    }

		/// <summary>
		///   This event is fired when leaving the scope of a namespace declaration.
		/// </summary>
		[Description("This event is fired when leaving the scope of a namespace declaration.")]
		public event OnEndPrefixMappingHandler OnEndPrefixMapping;
		public delegate void OnEndPrefixMappingHandler(object sender, RESTEndPrefixMappingEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndPrefixMapping(string prefix) {
      if (OnEndPrefixMapping != null) {
				RESTEndPrefixMappingEventArgs e = new RESTEndPrefixMappingEventArgs();
				e.Charset = this.obj.GetCharset();
				// Only the prefix is passed; the namespace URI is not part of this event.
				e._Prefix = (string) prefix;

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
							this.InvokeEvent(OnEndPrefixMapping, e);
					} else {
						OnEndPrefixMapping(this, e);
					}
				} catch (Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the EndPrefixMapping event handler: " + ex.Message);
					this.ReportEventError(ce);
					this.obj.SetEventError(ce);
				}
			}
    }

		/// <summary>
		///   Fired when a document finishes transferring.
		/// </summary>
		[Description("Fired when a document finishes transferring.")]
		public event OnEndTransferHandler OnEndTransfer;
		public delegate void OnEndTransferHandler(object sender, RESTEndTransferEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransfer(int direction) {
      if (OnEndTransfer != null) {
				RESTEndTransferEventArgs e = new RESTEndTransferEventArgs();
				e.Charset = this.obj.GetCharset();
				// direction is copied as an int and not interpreted here. FireStartTransfer and
				// FireTransfer use the same field.
				e._Direction = (int) direction;

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
							this.InvokeEvent(OnEndTransfer, e);
					} else {
						OnEndTransfer(this, e);
					}
				} catch (Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
					this.ReportEventError(ce);
					this.obj.SetEventError(ce);
				}
			}
    }

		/// <summary>
		///   Fired when information is available about errors during data delivery.
		/// </summary>
		[Description("Fired when information is available about errors during data delivery.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, RESTErrorEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
				RESTErrorEventArgs e = new RESTErrorEventArgs();
				e.Charset = this.obj.GetCharset();
				// Code and description come from obj as received, unlike ReportEventError, which
				// takes them from a wrapped handler exception.
				e._ErrorCode = (int) errorCode;
				e._Description = (string) description;

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
							this.InvokeEvent(OnError, e);
					} else {
						OnError(this, e);
					}
				} catch (Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					// Unlike the other Fire methods, this catch does not call ReportEventError. An
					// exception thrown by an OnError handler is therefore not fed back into
					// OnError and only goes to obj.
					this.obj.SetEventError(ce);
				}
			}
    }

		/// <summary>
		///   This event is fired every time an entity needs to be evaluated.
		/// </summary>
		[Description("This event is fired every time an entity needs to be evaluated.")]
		public event OnEvalEntityHandler OnEvalEntity;
		public delegate void OnEvalEntityHandler(object sender, RESTEvalEntityEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEvalEntity(string entity, string[] value) {
      if (OnEvalEntity != null) {
				RESTEvalEntityEventArgs e = new RESTEvalEntityEventArgs();
				e.Charset = this.obj.GetCharset();
				e._Entity = (string) entity;
				// value must be a non-null array with at least one element whenever a handler is
				// subscribed. Its first element is the in/out slot that the handler can replace.
				e._Value = value[0];

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
							this.InvokeEvent(OnEvalEntity, e);
					} else {
						OnEvalEntity(this, e);
					}
				} catch (Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the EvalEntity event handler: " + ex.Message);
					this.ReportEventError(ce);
					this.obj.SetEventError(ce);
				}
				// The copy-back comes after the try/catch, so it also runs when the handler threw.
				// For example, value[0] "" with a handler that sets _Value to "abc" leaves
				// value[0] as "abc" for the caller. With no subscribers, value is never touched.
				value[0] = e._Value;
			}
    }

		/// <summary>
		///   Fired every time a header line comes in.
		/// </summary>
		[Description("Fired every time a header line comes in.")]
		public event OnHeaderHandler OnHeader;
		public delegate void OnHeaderHandler(object sender, RESTHeaderEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireHeader(string field, string value) {
      if (OnHeader != null) {
				RESTHeaderEventArgs e = new RESTHeaderEventArgs();
				e.Charset = this.obj.GetCharset();
				// One call per header line: field and value arrive already split and are stored
				// without trimming here.
				e._Field = (string) field;
				e._Value = (string) value;

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
							this.InvokeEvent(OnHeader, e);
					} else {
						OnHeader(this, e);
					}
				} catch (Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
					this.ReportEventError(ce);
					this.obj.SetEventError(ce);
				}
			}
    }

		/// <summary>
		///   This event is fired when a section of ignorable whitespace is encountered.
		/// </summary>
		[Description("This event is fired when a section of ignorable whitespace is encountered.")]
		public event OnIgnorableWhitespaceHandler OnIgnorableWhitespace;
		public delegate void OnIgnorableWhitespaceHandler(object sender, RESTIgnorableWhitespaceEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireIgnorableWhitespace(string text) {
      if (OnIgnorableWhitespace != null) {
				RESTIgnorableWhitespaceEventArgs e = new RESTIgnorableWhitespaceEventArgs();
				e.Charset = this.obj.GetCharset();
				// The same text field is used as in FireCharacters, but a separate event and args
				// type keep the two kinds of text apart.
				e._Text = (string) text;

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
							this.InvokeEvent(OnIgnorableWhitespace, e);
					} else {
						OnIgnorableWhitespace(this, e);
					}
				} catch (Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the IgnorableWhitespace event handler: " + ex.Message);
					this.ReportEventError(ce);
					this.obj.SetEventError(ce);
				}
			}
    }

		/// <summary>
		///   Fired once for each log message.
		/// </summary>
		[Description("Fired once for each log message.")]
		public event OnLogHandler OnLog;
		public delegate void OnLogHandler(object sender, RESTLogEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireLog(int logLevel, string message, string logType) {
      if (OnLog != null) {
				RESTLogEventArgs e = new RESTLogEventArgs();
				e.Charset = this.obj.GetCharset();
				// logLevel and logType are passed through unchanged, and no level filtering
				// happens in this method.
				e._LogLevel = (int) logLevel;
				e._Message = (string) message;
				e._LogType = (string) logType;

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
							this.InvokeEvent(OnLog, e);
					} else {
						OnLog(this, e);
					}
				} catch (Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
					this.ReportEventError(ce);
					this.obj.SetEventError(ce);
				}
			}
    }

		/// <summary>
		///   This event fires when a meta section is encountered.
		/// </summary>
		[Description("This event fires when a meta section is encountered.")]
		public event OnMetaHandler OnMeta;
		public delegate void OnMetaHandler(object sender, RESTMetaEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireMeta(string text) {
      if (OnMeta != null) {
				RESTMetaEventArgs e = new RESTMetaEventArgs();
				e.Charset = this.obj.GetCharset();
				// Text is stored as received; parsing it is left to the handler.
				e._Text = (string) text;

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
							this.InvokeEvent(OnMeta, e);
					} else {
						OnMeta(this, e);
					}
				} catch (Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Meta event handler: " + ex.Message);
					this.ReportEventError(ce);
					this.obj.SetEventError(ce);
				}
			}
    }

		/// <summary>
		///   This event is fired when a processing instruction section is encountered.
		/// </summary>
		[Description("This event is fired when a processing instruction section is encountered.")]
		public event OnPIHandler OnPI;
		public delegate void OnPIHandler(object sender, RESTPIEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePI(string text) {
      if (OnPI != null) {
				RESTPIEventArgs e = new RESTPIEventArgs();
				e.Charset = this.obj.GetCharset();
				// Same single-text shape as FireMeta and FireComment.
				e._Text = (string) text;

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
							this.InvokeEvent(OnPI, e);
					} else {
						OnPI(this, e);
					}
				} catch (Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the PI event handler: " + ex.Message);
					this.ReportEventError(ce);
					this.obj.SetEventError(ce);
				}
			}
    }

		/// <summary>
		///   Fired when a redirection is received from the server.
		/// </summary>
		[Description("Fired when a redirection is received from the server.")]
		public event OnRedirectHandler OnRedirect;
		public delegate void OnRedirectHandler(object sender, RESTRedirectEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRedirect(string location, bool[] accept) {
      if (OnRedirect != null) {
				RESTRedirectEventArgs e = new RESTRedirectEventArgs();
				e.Charset = this.obj.GetCharset();
				e._Location = (string) location;
				// accept is an in/out slot: its first element seeds _Accept, so handlers see obj's
				// proposed answer and can overwrite it.
				e._Accept = accept[0];

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
							this.InvokeEvent(OnRedirect, e);
					} else {
						OnRedirect(this, e);
					}
				} catch (Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Redirect event handler: " + ex.Message);
					this.ReportEventError(ce);
					this.obj.SetEventError(ce);
				}
				// Written back even if the handler threw. For example, accept[0] true and a
				// handler that sets _Accept false leaves accept[0] false for obj.
				accept[0] = e._Accept;
			}
    }

		/// <summary>
		///   Fired for every cookie set by the server.
		/// </summary>
		[Description("Fired for every cookie set by the server.")]
		public event OnSetCookieHandler OnSetCookie;
		public delegate void OnSetCookieHandler(object sender, RESTSetCookieEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
      if (OnSetCookie != null) {
				RESTSetCookieEventArgs e = new RESTSetCookieEventArgs();
				e.Charset = this.obj.GetCharset();
				// Each cookie field is copied separately, and secure keeps its bool type.
				e._Name = (string) name;
				e._Value = (string) value;
				e._Expires = (string) expires;
				e._Domain = (string) domain;
				e._Path = (string) path;
				e._Secure = (bool) secure;

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
							this.InvokeEvent(OnSetCookie, e);
					} else {
						OnSetCookie(this, e);
					}
				} catch (Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the SetCookie event handler: " + ex.Message);
					this.ReportEventError(ce);
					this.obj.SetEventError(ce);
				}
			}
    }

		/// <summary>
		///   This event is fired when a special section is encountered.
		/// </summary>
		[Description("This event is fired when a special section is encountered.")]
		public event OnSpecialSectionHandler OnSpecialSection;
		public delegate void OnSpecialSectionHandler(object sender, RESTSpecialSectionEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSpecialSection(string sectionId, string text) {
      if (OnSpecialSection != null) {
				RESTSpecialSectionEventArgs e = new RESTSpecialSectionEventArgs();
				e.Charset = this.obj.GetCharset();
				// sectionId and text are copied as received.
				e._SectionId = (string) sectionId;
				e._Text = (string) text;

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
							this.InvokeEvent(OnSpecialSection, e);
					} else {
						OnSpecialSection(this, e);
					}
				} catch (Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the SpecialSection event handler: " + ex.Message);
					this.ReportEventError(ce);
					this.obj.SetEventError(ce);
				}
			}
    }

		/// <summary>
		///   Fired after the server presents its certificate to the client.
		/// </summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		public delegate void OnSSLServerAuthenticationHandler(object sender, RESTSSLServerAuthenticationEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      if (OnSSLServerAuthentication != null) {
				RESTSSLServerAuthenticationEventArgs e = new RESTSSLServerAuthenticationEventArgs();
				e.Charset = this.obj.GetCharset();
				// The certificate bytes are stored as passed, without Clone, so a handler sees the
				// same array the caller passed in.
				e._CertEncodedB = certEncoded;
				e._CertSubject = (string) certSubject;
				e._CertIssuer = (string) certIssuer;
				e._Status = (string) status;
				// Seeds the handler's answer from accept[0]. The handler's final value is copied
				// back after the catch below.
				e._Accept = accept[0];

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
							this.InvokeEvent(OnSSLServerAuthentication, e);
					} else {
						OnSSLServerAuthentication(this, e);
					}
				} catch (Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					this.ReportEventError(ce);
					this.obj.SetEventError(ce);
				}
				// Written back whether or not the handler threw. If no handler is subscribed,
				// accept[0] keeps the caller's value.
				accept[0] = e._Accept;
			}
    }

		/// <summary>
		///   Fired when secure connection progress messages are available.
		/// </summary>
		[Description("Fired when secure connection progress messages are available.")]
		public event OnSSLStatusHandler OnSSLStatus;
		public delegate void OnSSLStatusHandler(object sender, RESTSSLStatusEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLStatus(string message) {
      if (OnSSLStatus != null) {
				RESTSSLStatusEventArgs e = new RESTSSLStatusEventArgs();
				e.Charset = this.obj.GetCharset();
				// message is the only field on this args type besides Charset.
				e._Message = (string) message;

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
							this.InvokeEvent(OnSSLStatus, e);
					} else {
						OnSSLStatus(this, e);
					}
				} catch (Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					this.ReportEventError(ce);
					this.obj.SetEventError(ce);
				}
			}
    }

		/// <summary>
		///   This event is fired when a begin-element tag is encountered in the document.
		/// </summary>
		[Description("This event is fired when a begin-element tag is encountered in the document.")]
		public event OnStartElementHandler OnStartElement;
		public delegate void OnStartElementHandler(object sender, RESTStartElementEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartElement(string nameSpace, string element, string QName, bool isEmpty) {
      if (OnStartElement != null) {
				RESTStartElementEventArgs e = new RESTStartElementEventArgs();
				e.Charset = this.obj.GetCharset();
				// Same fields as FireEndElement, so handlers can pair start and end tags by QName.
				e._Namespace = (string) nameSpace;
				e._Element = (string) element;
				e._QName = (string) QName;
				e._IsEmpty = (bool) isEmpty;

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
							this.InvokeEvent(OnStartElement, e);
					} else {
						OnStartElement(this, e);
					}
				} catch (Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the StartElement event handler: " + ex.Message);
					this.ReportEventError(ce);
					this.obj.SetEventError(ce);
				}
			}
    }

		/// <summary>
		///   This event is fired when entering the scope of a namespace declaration.
		/// </summary>
		[Description("This event is fired when entering the scope of a namespace declaration.")]
		public event OnStartPrefixMappingHandler OnStartPrefixMapping;
		public delegate void OnStartPrefixMappingHandler(object sender, RESTStartPrefixMappingEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartPrefixMapping(string prefix, string URI) {
      if (OnStartPrefixMapping != null) {
				RESTStartPrefixMappingEventArgs e = new RESTStartPrefixMappingEventArgs();
				e.Charset = this.obj.GetCharset();
				e._Prefix = (string) prefix;
				// Prefix and URI are both passed, unlike FireEndPrefixMapping, which only passes
				// the prefix.
				e._URI = (string) URI;

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
							this.InvokeEvent(OnStartPrefixMapping, e);
					} else {
						OnStartPrefixMapping(this, e);
					}
				} catch (Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the StartPrefixMapping event handler: " + ex.Message);
					this.ReportEventError(ce);
					this.obj.SetEventError(ce);
				}
			}
    }

		/// <summary>
		///   Fired when a document starts transferring (after the headers).
		/// </summary>
		[Description("Fired when a document starts transferring (after the headers).")]
		public event OnStartTransferHandler OnStartTransfer;
		public delegate void OnStartTransferHandler(object sender, RESTStartTransferEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransfer(int direction) {
      if (OnStartTransfer != null) {
				RESTStartTransferEventArgs e = new RESTStartTransferEventArgs();
				e.Charset = this.obj.GetCharset();
				// direction carries the same int that FireEndTransfer and FireTransfer receive for
				// the same transfer.
				e._Direction = (int) direction;

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
							this.InvokeEvent(OnStartTransfer, e);
					} else {
						OnStartTransfer(this, e);
					}
				} catch (Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
					this.ReportEventError(ce);
					this.obj.SetEventError(ce);
				}
			}
    }

		/// <summary>
		///   Fired when the HTTP status line is received from the server.
		/// </summary>
		[Description("Fired when the HTTP status line is received from the server.")]
		public event OnStatusHandler OnStatus;
		public delegate void OnStatusHandler(object sender, RESTStatusEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStatus(string HTTPVersion, int statusCode, string description) {
      if (OnStatus != null) {
				RESTStatusEventArgs e = new RESTStatusEventArgs();
				e.Charset = this.obj.GetCharset();
				// HTTPVersion, status code and reason text are kept as separate fields.
				e._HTTPVersion = (string) HTTPVersion;
				e._StatusCode = (int) statusCode;
				e._Description = (string) description;

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
							this.InvokeEvent(OnStatus, e);
					} else {
						OnStatus(this, e);
					}
				} catch (Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Status event handler: " + ex.Message);
					this.ReportEventError(ce);
					this.obj.SetEventError(ce);
				}
			}
    }

		/// <summary>
		///   Fired while a document transfers (delivers document).
		/// </summary>
		[Description("Fired while a document transfers (delivers document).")]
		public event OnTransferHandler OnTransfer;
		public delegate void OnTransferHandler(object sender, RESTTransferEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
      if (OnTransfer != null) {
				RESTTransferEventArgs e = new RESTTransferEventArgs();
				e.Charset = this.obj.GetCharset();
				e._Direction = (int) direction;
				// bytesTransferred is a long, so counts above int range pass through unchanged.
				// percentDone is stored without any range check here.
				e._BytesTransferred = (long) bytesTransferred;
				e._PercentDone = (int) percentDone;
				// The chunk arrives as bytes and is stored without copying, so handlers receive
				// the caller's array.
				e._TextB = (byte[]) text;

				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
							this.InvokeEvent(OnTransfer, e);
					} else {
						OnTransfer(this, e);
					}
				} catch (Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
					this.ReportEventError(ce);
					this.obj.SetEventError(ce);
				}
			}
    }



		private void ReportEventError(CertificateTools.NativeException ce) {
			// Raises OnError directly on the current thread, without the invoker and without its
			// own try/catch. An exception from an OnError handler therefore leaves the Fire
			// method's catch block. Charset is not set on this args object.
			if (OnError != null) {
				RESTErrorEventArgs e = new RESTErrorEventArgs();
				// The code and message come from the wrapped exception. For failures built by the
				// Fire methods, the code is -1.
				e._ErrorCode = ce.GetCode();
				e._Description = ce.GetMessage();
				OnError(this, e);
			}
		}




		/// <summary>
		///   If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public SynchronizationContext InvokeThrough {
			// Both accessors throw IPWorksException, so reading this property fails as well as
			// writing it.
			get { throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "REST"); }
			set { throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "REST"); }
		}

		/// <summary>
		/// Posts the handler to invoker and blocks until it has run, so in/out fields such as Value
		/// and Accept are final before the Fire method copies them back. finished is set in a
		/// finally block, so the wait also ends when the handler throws. That exception is kept
		/// and rethrown here.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			// finished and handlerError are captured by the posted lambda and written on whatever
			// thread the invoker runs it.
			bool finished;
			System.Exception handlerError = null;
			// Posting and waiting both happen inside a lock on syncObj, the same object obj was
			// built with.
			lock(this.syncObj) {
				finished = false;
				// Post queues the delegate and returns at once; the loop below is what makes this
				// call synchronous.
				this.invoker.Post((object obj) => {
					try {
						// DynamicInvoke wraps a handler's exception in TargetInvocationException.
						// The catch keeps its InnerException when there is one, so the Fire method
						// sees the original exception type.
						onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
					} catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
						finished = true;
					}
				}, null);
				// Checks finished after each 10 ms wait, so the invoker must process posted work
				// for this method to return.
				while (!finished)
					CertificateTools.ThreadWaiter.Wait(this.syncObj, 10);
				if (handlerError != null) throw handlerError;
			}
		}
		/// <summary>
		///   Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// Both accessors pass straight to obj, with no RTKCheck and no try/catch, so a
			// NativeException here is not translated.
			get { return this.obj.GetSyncRoot(); }
			set { this.obj.SetSyncRoot(value); }
		}


		/// <summary>
		///   This property includes a list of acceptable MIME types for the request.
		/// </summary>
		[Category("REST")]
		[Description("This property includes a list of acceptable MIME types for the request.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Accept {
			// Pattern used by the properties below: get and set forward to obj, and a
			// NativeException becomes an IPWorksException tagged "REST". Other exception types
			// pass through unchanged. No property calls RTKCheck.
			get {
				try {
					return this.obj.GetAccept();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					this.obj.SetAccept(value);
				} catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   This property includes the Authorization string to be sent to the server.
		/// </summary>
		[Category("REST")]
		[Description("This property includes the Authorization string to be sent to the server.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Authorization {
			get {
				try {
					// The string is returned exactly as obj holds it.
					return this.obj.GetAuthorization();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					this.obj.SetAuthorization(value);
				} catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   This property specifies the authentication scheme to use when server authentication is required.
		/// </summary>
		[Category("REST")]
		[Description("This property specifies the authentication scheme to use when server authentication is required.")]
		[DefaultValue(RESTAuthSchemes.authBasic)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public RESTAuthSchemes AuthScheme {
			get {
				try {
					// The int from obj is cast to RESTAuthSchemes without a range check, so a
					// number with no named member still comes back as an enum value.
					return ((RESTAuthSchemes)this.obj.GetAuthScheme());
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					// The enum is cast back to int for obj, so any int-valued enum value is
					// accepted here.
					this.obj.SetAuthScheme((int)value);
				} catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   When set to true, this property creates an internal object model of the XML document.
		/// </summary>
		[Category("REST")]
		[Description("When set to true, this property creates an internal object model of the XML document.")]
		[DefaultValue(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool BuildDOM {
			get {
				try {
					return this.obj.HasChildren();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					this.obj.SetNamespaceAware(value);
				} catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   Whether the component is connected.
		/// </summary>
		[Category("REST")]
		[Description("Whether the component is connected.")]
		[DefaultValue(false)]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Connected {
			get {
				try {
					// Read-only: there is no setter, and ReadOnly and Browsable(false) keep it out
					// of editable designer grids.
					return this.obj.IsOpen();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   This property includes the content type for posts and puts.
		/// </summary>
		[Category("REST")]
		[Description("This property includes the content type for posts and puts.")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ContentType {
			get {
				try {
					return this.obj.GetContentType();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					// The value is stored as given; no check against PostData happens here.
					this.obj.SetContentType(value);
				} catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   A collection of cookies.
		/// </summary>
		[Category("REST")]
		[Description("A collection of cookies.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public HTTPCookieList Cookies {
			get {
				try {
					// Each read wraps obj.GetCookies() in a new HTTPCookieList with false as the
					// second argument, while Namespaces, ParsedHeaders, XAttributes and XChildren
					// pass true. Two reads give two wrapper instances.
					return new HTTPCookieList(this.obj.GetCookies(), false);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   A set of properties related to firewall access.
		/// </summary>
		[Category("REST")]
		[Description("A set of properties related to firewall access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Firewall Firewall {
			get {
				try {
					CertificateTools.FirewallSettings val = this.obj.GetFirewall();
					// A null from obj maps to null; otherwise each read builds a new Firewall
					// wrapper around obj's settings.
					return ((val == null) ? null : new Firewall(val));
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					// Null is passed through as null; otherwise Unwrap hands obj the underlying
					// FirewallSettings.
					this.obj.SetFirewall((value == null) ? null : value.Unwrap());
				} catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}
		/// <summary>
		/// The designer finds ShouldSerializeFirewall by name to decide whether to write Firewall
		/// into generated code. It does so whenever the getter returns non-null, and each check
		/// builds a wrapper.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() { return this.Firewall != null; }

		/// <summary>
		///   Determines what happens when the server issues a redirect.
		/// </summary>
		[Category("REST")]
		[Description("Determines what happens when the server issues a redirect.")]
		[DefaultValue(RESTFollowRedirects.frNever)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public RESTFollowRedirects FollowRedirects {
			get {
				try {
					// Same unchecked int-to-enum cast as AuthScheme.
					return ((RESTFollowRedirects)this.obj.GetFollowRedirects());
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					// The enum is cast to int for obj; the constructor set 0 directly.
					this.obj.SetFollowRedirects((int)value);
				} catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   This property includes the email address of the HTTP agent (optional).
		/// </summary>
		[Category("REST")]
		[Description("This property includes the email address of the HTTP agent (optional).")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string From {
			get {
				try {
					// The value is returned as obj holds it, "" when nothing was set.
					return this.obj.GetFrom();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					this.obj.SetFrom(value);
				} catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   This property includes the HTTP method used for the request.
		/// </summary>
		[Category("REST")]
		[Description("This property includes the HTTP method used for the request.")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string HTTPMethod {
			get {
				try {
					// The method string lives in obj; this property does not check it.
					return this.obj.GetRequestMethod();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					this.obj.SetRequestMethod(value);
				} catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   The current status of the component.
		/// </summary>
		[Category("REST")]
		[Description("The current status of the component.")]
		[DefaultValue(true)]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Idle {
			get {
				try {
					// Read-only view of obj.IsIdle(), hidden from serialization and marked
					// ReadOnly for the designer.
					return this.obj.IsIdle();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   This property includes a date determining the maximum age of the desired document.
		/// </summary>
		[Category("REST")]
		[Description("This property includes a date determining the maximum age of the desired document.")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string IfModifiedSince {
			get {
				try {
					return this.obj.GetIfModifiedSince();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					// The date string is passed through without parsing or format checks.
					this.obj.SetIfModifiedSince(value);
				} catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   This property includes the path to a local file for downloading. If the file exists, it is overwritten.
		/// </summary>
		[Category("REST")]
		[Description("This property includes the path to a local file for downloading. If the file exists, it is overwritten.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string LocalFile {
			get {
				try {
					return this.obj.GetLocalFile();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					// The path is passed as given; the constructor's SetLocalFile("") is the
					// default that DefaultValue("") mirrors.
					this.obj.SetLocalFile(value);
				} catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		[Category("REST")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost {
			get {
				try {
					return this.obj.GetLocalHost();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					// The value goes straight to obj; DesignerSerializationVisibility.Hidden keeps
					// it out of generated code even though it is browsable.
					this.obj.SetLocalHost(value);
				} catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   This property includes a collection of namespaces in the current stack.
		/// </summary>
		[Category("REST")]
		[Description("This property includes a collection of namespaces in the current stack.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		public XMLNamespaceList Namespaces {
			get {
				try {
					// A new XMLNamespaceList wraps obj.GetNodes() on every read.
					return new XMLNamespaceList(this.obj.GetNodes(), true);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   Other headers as determined by the user (optional).
		/// </summary>
		[Category("REST")]
		[Description("Other headers as determined by the user (optional).")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OtherHeaders {
			get {
				try {
					return this.obj.GetOtherHeaders();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					// The header text is passed through unchanged; this class does not parse or
					// join it.
					this.obj.SetOtherHeaders(value);
				} catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   This property includes a collection of headers returned from the last request.
		/// </summary>
		[Category("REST")]
		[Description("This property includes a collection of headers returned from the last request.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		public HeaderList ParsedHeaders {
			get {
				try {
					return new HeaderList(this.obj.GetRequestHeaders(), true);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   This property includes a password if authentication is to be used.
		/// </summary>
		[Category("REST")]
		[Description("This property includes a password if authentication is to be used.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Password {
			get {
				try {
					return this.obj.GetPassword();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					// Stored in obj as given; the constructor's SetPassword("") matches
					// DefaultValue("").
					this.obj.SetPassword(value);
				} catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   This property includes the data to post with the URL if the POST method is used.
		/// </summary>
		[Category("REST")]
		[Description("This property includes the data to post with the URL if the POST method is used.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public byte[] PostDataB {
			get {
				try {
					// Returns the array obj gives back. Only the setter makes a copy.
					return this.obj.GetPostData();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					// Stores a clone, so later edits to the caller's array do not reach obj. Null
					// is passed through as null.
					this.obj.SetPostData(value != null ? (byte[])value.Clone() : null);
				} catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}
		/// <summary>
		///   This property includes the data to post with the URL if the POST method is used.
		/// </summary>
		[Category("REST")]
		[Description("This property includes the data to post with the URL if the POST method is used.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string PostData {
			get {
				try {
					// Text view of the same post data, decoded with obj's charset at the time of
					// the read.
					return Asn1Support.EncodingHelper.ToText(this.obj.GetPostData(), this.obj.GetCharset());
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					// Encoded with the charset current at the time of the set. PostData and
					// PostDataB both go through obj.SetPostData, so setting one replaces what the
					// other returns.
					this.obj.SetPostData(Asn1Support.EncodingHelper.ToBytes(value, this.obj.GetCharset()));
				} catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");

				}
			}
		}
		/// <summary>
		///   Sets PostData from a range of the given byte array.
		/// </summary>
		public void SetPostData(byte[] value, int offset, int length) {
			try {
				// No bounds check happens here; offset and length go straight to
				// StringUtil.CopyRange and its result is stored. This public method does not call
				// RTKCheck, unlike AddCookie and the methods after it.
				this.obj.SetPostData(CertificateTools.StringUtil.CopyRange(value, offset, length));
			} catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "REST");
			}

		}

		/// <summary>
		///   A set of properties related to proxy access.
		/// </summary>
		[Category("REST")]
		[Description("A set of properties related to proxy access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Proxy Proxy {
			get {
				try {
					CertificateTools.ProxyConfiguration val = this.obj.GetProxySettings();
					// Same wrapping as Firewall: null stays null, and any other value gets a new
					// Proxy wrapper per read.
					return ((val == null) ? null : new Proxy(val));
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					// Null is passed through; otherwise Unwrap hands over the ProxyConfiguration.
					this.obj.SetProxySettings((value == null) ? null : value.Unwrap());
				} catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}
		/// <summary>
		/// Designer hook like ShouldSerializeFirewall; Proxy is written whenever the getter returns
		/// non-null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() { return this.Proxy != null; }

		/// <summary>
		///   This property includes the referer URL/document (optional).
		/// </summary>
		[Category("REST")]
		[Description("This property includes the referer URL/document (optional).")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Referer {
			get {
				try {
					return this.obj.GetReferer();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					this.obj.SetReferer(value);
				} catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
		/// </summary>
		[Category("REST")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					CertificateTools.Certificate2 val = this.obj.GetSSLAcceptServerCert();
					// Null from obj means no certificate is set; otherwise a new Certificate
					// wrapper is built per read.
					return ((val == null) ? null : new Certificate(val));
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					// Assigning null passes null to obj; otherwise the unwrapped Certificate2 is
					// stored.
					this.obj.SetSSLAcceptServerCert((value == null) ? null : value.Unwrap());
				} catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}
		/// <summary>
		/// Serialized only while a certificate is set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }


		/// <summary>
		///   The certificate to be used during Secure Sockets Layer (SSL) negotiation.
		/// </summary>
		[Category("REST")]
		[Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLCert {
			get {
				try {
					CertificateTools.Certificate2 val = this.obj.GetSSLCert();
					// Same null-to-null wrapping as SSLAcceptServerCert, over obj.GetSSLCert().
					return ((val == null) ? null : new Certificate(val));
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					this.obj.SetSSLCert((value == null) ? null : value.Unwrap());
				} catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}
		/// <summary>
		/// Serialized only while a client certificate is set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() { return SSLCert != null; }


		/// <summary>
		///   The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.
		/// </summary>
		[Category("REST")]
		[Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")]
		[DefaultValue(RESTSSLProviders.sslpAutomatic)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public RESTSSLProviders SSLProvider {
			get {
				try {
					// Unchecked int-to-enum cast, as with AuthScheme.
					return ((RESTSSLProviders)this.obj.GetSSLProvider());
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					// The constructor's SetSSLProvider(0) supplies the starting value.
					this.obj.SetSSLProvider((int)value);
				} catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   The server certificate for the last established connection.
		/// </summary>
		[Category("REST")]
		[Description("The server certificate for the last established connection.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Certificate SSLServerCert {
			get {
				try {
					CertificateTools.Certificate2 val = this.obj.GetSSLServerCert();
					// Read-only: there is no setter, and a null from obj becomes null.
					return ((val == null) ? null : new Certificate(val));
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}
		/// <summary>
		/// Always false, so the read-only server certificate is never written into designer code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() { return false; }


		/// <summary>
		///   This property is the first line of the last server response.
		/// </summary>
		[Category("REST")]
		[Description("This property is the first line of the last server response.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string StatusLine {
			get {
				try {
					// Read-only string from obj, returned without parsing.
					return this.obj.GetStatusLine();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   The timeout for the component.
		/// </summary>
		[Category("REST")]
		[Description("The timeout for the component.")]
		[DefaultValue(60)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int Timeout {
			get {
				try {
					// The value is passed straight through, with no range check here.
					return this.obj.GetTimeout();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					this.obj.SetTimeout(value);
				} catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   This property includes the content of the last response from the server.
		/// </summary>
		[Category("REST")]
		[Description("This property includes the content of the last response from the server.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public byte[] TransferredDataB {
			get {
				try {
					// Raw response bytes as obj returns them. The constructor's
					// TransferredDataLimit of 0 is the default for how much of them is kept.
					return this.obj.GetResponseBody();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}
		/// <summary>
		///   This property includes the content of the last response from the server.
		/// </summary>
		[Category("REST")]
		[Description("This property includes the content of the last response from the server.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string TransferredData {
			get {
				try {
					// The same body decoded as text with obj's current charset. There is no
					// setter.
					return Asn1Support.EncodingHelper.ToText(this.obj.GetResponseBody(), this.obj.GetCharset());
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   This property includes the maximum number of bytes of data to be transferred.
		/// </summary>
		[Category("REST")]
		[Description("This property includes the maximum number of bytes of data to be transferred.")]
		[DefaultValue(0L)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public long TransferredDataLimit {
			get {
				try {
					// A long, matching [DefaultValue(0L)] and the constructor's
					// SetTransferredDataLimit(0).
					return this.obj.GetTransferredDataLimit();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					this.obj.SetTransferredDataLimit(value);
				} catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   The full set of headers as received from the server.
		/// </summary>
		[Category("REST")]
		[Description("The full set of headers as received from the server.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string TransferredHeaders {
			get {
				try {
					// Read-only: the header block exactly as obj reports it.
					return this.obj.GetTransferredHeaders();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   This property includes the URL to which the information is posted.
		/// </summary>
		[Category("REST")]
		[Description("This property includes the URL to which the information is posted.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string URL {
			get {
				try {
					// Stored in obj; Get, Post, Put, Patch, Delete and Query still take their own
					// URL argument.
					return this.obj.GetUrl();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					this.obj.SetUrl(value);
				} catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   This property includes a user name if authentication is to be used.
		/// </summary>
		[Category("REST")]
		[Description("This property includes a user name if authentication is to be used.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string User {
			get {
				try {
					// Backed by obj.GetUsername and obj.SetUsername, and starts as "" from the
					// constructor.
					return this.obj.GetUsername();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					this.obj.SetUsername(value);
				} catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   This property controls whether documents are validated during parsing.
		/// </summary>
		[Category("REST")]
		[Description("This property controls whether documents are validated during parsing.")]
		[DefaultValue(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool Validate {
			get {
				try {
					return this.obj.IsAtEnd();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					this.obj.SetValidation(value);
				} catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   This property includes a collection of attributes of the current element.
		/// </summary>
		[Category("REST")]
		[Description("This property includes a collection of attributes of the current element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		public XMLAttributeList XAttributes {
			get {
				try {
					return new XMLAttributeList(this.obj.GetChildNodes(), true);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   This property includes the collection of child elements for the current element.
		/// </summary>
		[Category("REST")]
		[Description("This property includes the collection of child elements for the current element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		public XMLElementList XChildren {
			get {
				try {
					return new XMLElementList(this.obj.GetAttributes(), true);
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   This property includes the name of the current element.
		/// </summary>
		[Category("XPath")]
		[Description("This property includes the name of the current element.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string XElement {
			get {
				try {
					return this.obj.GetText();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   This property includes the XPath to check the server response for errors.
		/// </summary>
		[Category("REST")]
		[Description("This property includes the XPath to check the server response for errors.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string XErrorPath {
			get {
				try {
					return this.obj.GetFilter();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					// Forwards to obj.SetFilter, whose starting value "" the constructor sets.
					this.obj.SetFilter(value);
				} catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   This property includes the namespace of the current element.
		/// </summary>
		[Category("XPath")]
		[Description("This property includes the namespace of the current element.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string XNamespace {
			get {
				try {
					return this.obj.GetCurrentTag();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   This property includes the parent of the current element.
		/// </summary>
		[Category("XPath")]
		[Description("This property includes the parent of the current element.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string XParent {
			get {
				try {
					return this.obj.GetName();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   This property provides a way to point to a specific element in the response.
		/// </summary>
		[Category("XPath")]
		[Description("This property provides a way to point to a specific element in the response.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string XPath {
			get {
				try {
					return this.obj.GetLocalName();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					// Forwards to obj.SetValue, the same call the constructor makes with "".
					this.obj.SetValue(value);
				} catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   This property includes the prefix of the current element.
		/// </summary>
		[Category("XPath")]
		[Description("This property includes the prefix of the current element.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string XPrefix {
			get {
				try {
					return this.obj.GetNamespace();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   This property includes a snapshot of the current element in the document.
		/// </summary>
		[Category("XPath")]
		[Description("This property includes a snapshot of the current element in the document.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string XSubTree {
			get {
				try {
					return this.obj.GetSystemId();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   This property includes the text of the current element.
		/// </summary>
		[Category("XPath")]
		[Description("This property includes the text of the current element.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string XText {
			get {
				try {
					return this.obj.GetErrorText();
				}
				catch(CertificateTools.NativeException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		///   Adds a cookie to the cookie collection.
		/// </summary>
		public void AddCookie(string cookieName, string cookieValue) {
			// From here on, each method calls RTKCheck before touching obj. If the check throws,
			// obj is never called.
			RTKCheck();
			try {
				this.obj.AddCookie(cookieName, cookieValue);
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "REST");
			}
		}

		/// <summary>
		///   Returns the value of the named attribute of the current element.
		/// </summary>
		public string Attr(string attrName) {
			RTKCheck();
			try {
				// The attribute name is passed unchanged, and the result is returned as obj gives
				// it.
				return this.obj.GetXmlValue(attrName);
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "REST");
			}
		}

		/// <summary>
		///   Sets or retrieves configuration settings.
		/// </summary>
		public string Config(string configurationString) {
			// Names are compared with ==, which is ordinal and case-sensitive. "NodeID",
			// "BuildInfo", "MajorVersion", "LicenseInfo" and the SetEditionAndPlat= prefix are
			// answered here, with no RTKCheck and without reaching obj.
			if (configurationString == "NodeID") {
				return CertificateTools.NodeIdProvider.GetNodeId();
			}
			else if (configurationString == "BuildInfo") {
				return "26.0.9785";
			}
			else if (configurationString == "MajorVersion") {
				return "26";
			}
			else if(configurationString == "LicenseInfo") {
				// rtk may still be null here if no key was passed to the constructor and
				// RuntimeLicense was never set or read.
				return CertificateTools.LicenseHelper.GetLicenseInfo(34, typeof(REST), this.rtk, @"
				Contact sales: sales@vendor.example
				");
			}
			else if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
				// Takes everything after the 18-character prefix: "SetEditionAndPlat=abc" passes
				// "abc". The method then returns "".
				CertificateTools.LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
				return "";
			}

			// The string is trimmed, then tested for the prefix case-insensitively under the
			// current culture, then required to have '=' after index 0 of the untrimmed string. "
			// usefipscompliantapi=true" passes all three tests. "UseFIPSCompliantAPI" alone gives
			// IndexOf -1, so no validation runs and it continues as a plain query.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				CertificateTools.LicenseHelper.ValidateFips(this.rtk);
			}

			// Every remaining string, including FIPS settings after validation, needs RTKCheck and
			// then goes to obj.Config. obj's result is returned unchanged.
			RTKCheck();
			try {
				return this.obj.Config(configurationString);
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "REST");
			}
		}

		/// <summary>
		///   Interface for DELETE method.
		/// </summary>
		public void Delete(string URL) {
			RTKCheck();
			try {
				// The URL argument is passed as given; the URL property is not consulted here.
				this.obj.Delete(URL);
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "REST");
			}
		}

		/// <summary>
		///   This method processes pending events.
		/// </summary>
		public void DoEvents() {
			RTKCheck();
			try {
				// Forwards to obj.DoEvents under the same license check and exception translation
				// as the request methods.
				this.obj.DoEvents();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "REST");
			}
		}

		/// <summary>
		///   Interface for GET method.
		/// </summary>
		public void Get(string URL) {
			RTKCheck();
			try {
				// Any events raised during the request come back through the Fire methods above on
				// the thread that obj uses.
				this.obj.Get(URL);
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "REST");
			}
		}

		/// <summary>
		///   Tests whether a node is selected in the document.
		/// </summary>
		public bool HasXPath(string XPath) {
			RTKCheck();
			try {
				// The expression is passed unchanged, and obj's bool is returned.
				return this.obj.HasElement(XPath);
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "REST");
			}
		}

		/// <summary>
		///   This method aborts the current document transfer.
		/// </summary>
		public void Interrupt() {
			RTKCheck();
			try {
				// Forwards to obj.CancelRequest, so the result comes from obj.
				this.obj.CancelRequest();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "REST");
			}
		}

		/// <summary>
		///   Interface for PATCH method.
		/// </summary>
		public void Patch(string URL) {
			RTKCheck();
			try {
				// The body and content type come from what is already held in obj, set through
				// PostData, PostDataB or ContentType before this call.
				this.obj.Patch(URL);
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "REST");
			}
		}

		/// <summary>
		///   Interface for POST method.
		/// </summary>
		public void Post(string URL) {
			RTKCheck();
			try {
				// As with Patch, the body comes from PostData or PostDataB set beforehand.
				this.obj.Post(URL);
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "REST");
			}
		}

		/// <summary>
		///   Interface for PUT method.
		/// </summary>
		public void Put(string URL) {
			RTKCheck();
			try {
				// Uses the same stored body as Post and Patch; only the obj call differs.
				this.obj.Put(URL);
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "REST");
			}
		}

		/// <summary>
		///   Interface for QUERY method.
		/// </summary>
		public void Query(string URL) {
			RTKCheck();
			try {
				// Forwards to obj.Query with the URL argument as given.
				this.obj.Query(URL);
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "REST");
			}
		}

		/// <summary>
		///   Resets the component.
		/// </summary>
		public void Reset() {
			RTKCheck();
			try {
				// Resets obj only. rtk, rtk_pass, lob and the event subscriptions of this
				// component are left as they are.
				this.obj.Reset();
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "REST");
			}
		}

		/// <summary>
		///   Attempts the XPath expression provided.
		/// </summary>
		public bool TryXPath(string xpath) {
			RTKCheck();
			try {
				// The expression is passed unchanged, and the bool comes from obj.HasAttribute.
				return this.obj.HasAttribute(xpath);
			}
			catch(CertificateTools.NativeException e) {
				throw new IPWorksException(e, "REST");
			}
		}

	}
}
