/*
 * Presents an event-driven XML reading component that wraps an engine object held in obj. The
 * engine's settings and current-element state are exposed as properties, and work such as Input,
 * ParseFile, LoadDOM and SaveDOM is forwarded to it. obj receives this component when it is
 * created. The public Fire methods, hidden from editor browsing, raise the events: each builds an
 * args object, runs the handler directly or marshals it through the InvokeThrough control, and
 * routes handler failures to OnError and obj.y. Licensing runs in the constructor and, if not
 * settled there, once before the first public method call through rtk_pass; Dispose releases the
 * license and obj.
 */
using System;
using System.ComponentModel;
using ibr90V;
using System.Web;
using System.Web.SessionState;
using System.Runtime.CompilerServices;
using nsoftware.InEDI;
using System.Windows.Forms;

namespace nsoftware.InEDI {
	/// <summary>
	/// DefaultEvent picks the event a designer opens by default, and LicenseProvider names the
	/// provider that LicenseManager.Validate consults for this type in the constructor.
	/// </summary>
	[DefaultEvent("OnStartPrefixMapping")]
	[LicenseProvider(typeof(XmlpExtraValues))]
	public class Xmlp : Component, mV {
		/// <summary>
		/// Engine instance behind every property, method and collection; created in the constructor
		/// and disposed, but not nulled, in MyDispose.
		/// </summary>
		private ch obj;
		/// <summary>
		/// Lock object handed to the engine at construction and also locked by every Fire method
		/// while it waits for a marshalled handler.
		/// </summary>
		private Object syncObj;
		/// <summary>
		/// Runtime key, either passed to the constructor, assigned through RuntimeLicense, or
		/// filled lazily by the RuntimeLicense getter.
		/// </summary>
		private string rtk;	
		/// <summary>
		/// Set only when LicenseManager.Validate succeeds in the constructor's last branch;
		/// MyDispose disposes it and clears the field so a second dispose skips it.
		/// </summary>
		private License license = null;
	
		/// <summary>
		/// Static key for LicenseManager.LockContext and UnlockContext; both calls must pass this
		/// same object or the unlock will not match the lock.
		/// </summary>
		private static readonly Object licenseManagerLock = new Object();
  
		private static HttpContext GetHttpContextBase() {
			return null;
		}
	
		/// <summary>
		/// Turns any exception from GetHttpContextBase into null, so the constructor's branch test
		/// never throws.
		/// </summary>
		private static HttpContext GetHttpContext() {
			try {
				return GetHttpContextBase();
			} catch { 
				return null; 
			}
		}
	
		/// <summary>
		/// The three convenience constructors all chain to the two-argument one, passing null for
		/// whichever of container and key is omitted.
		/// </summary>
		public Xmlp(): this(null, null) { }
		public Xmlp(String rtk): this(null, rtk) { }
		public Xmlp(IContainer container): this(container, null) { }
	
		/// <summary>
		/// False until a key check has run; each public method checks it and, when still false,
		/// calls g.w with the current rtk once, then sets it so later calls skip the check.
		/// </summary>
		private bool rtk_pass = false;

		/// <summary>
		/// Registers with the container first, then creates and configures the engine, then runs
		/// licensing; the engine exists before any licensing exception can escape.
		/// </summary>
		public Xmlp(IContainer container, String rtk) {
			if (container != null) {
				container.Add(this);
			}
			// These four calls go to the same obj members that the BuildDOM, FlushOnEOL and
			// Validate setters and the XPath setter use, with true, true, true and an empty
			// string, matching those properties' DefaultValue attributes. A Vh thrown here is
			// swallowed and construction goes on to licensing.
			try {
				syncObj = new Object();
				obj = new ch(this, syncObj);
				obj.XD(true);
				obj.XA(true);
				obj.Xf(true);
				obj.gL("");
			} catch (Vh) {
				// do nothing
			}
			// Licensing
			if (XX.hw()) {
				// When XX.hw() returns true, no key is checked now and the per-method check is
				// switched off for this instance.
				rtk_pass = true;
			} else {
				if (rtk != null) {
					// The key is stored before g.w runs, so if g.w throws, the exception leaves
					// the constructor with rtk kept but rtk_pass still false.
					this.rtk = rtk;
					g.w(54, typeof(Xmlp), rtk);
					rtk_pass = true;
				} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
					// Locking the LicenseManager type object serializes this swap with any other
					// code that locks the same object, because CurrentContext is process-wide.
					lock(typeof(LicenseManager)) {
						// The previous context is saved so the finally block can put it back even
						// when Validate throws.
						LicenseContext ctx = LicenseManager.CurrentContext;
						try {
							// Validate runs against an h context while the context is locked, and
							// any exception from it is discarded, so this branch never fails
							// construction and never sets license.
							LicenseManager.CurrentContext = new h();
							LicenseManager.LockContext(licenseManagerLock);
							LicenseManager.Validate(typeof(Xmlp), this);
						} catch (Exception) {
							// do nothing
						}
						finally {
							// Unlock comes before restoring the saved context, since
							// CurrentContext cannot be set while it is locked.
							LicenseManager.UnlockContext(licenseManagerLock);
							LicenseManager.CurrentContext = ctx;
						}
					}
				} else {
					// LicenseManager.Validate throws LicenseException when no license is granted,
					// which makes the constructor fail; on success rtk_pass stays false, so the
					// first public method call still runs g.w.
					license = LicenseManager.Validate(typeof(Xmlp), this);
				}
			}
		}
	
		/// <summary>
		/// Releases the license and the engine; the license null check makes repeated calls
		/// harmless for that part.
		/// </summary>
		private void MyDispose() {
			if (license != null) {
				license.Dispose();
				license = null;
			}
			if (obj != null) obj.Dispose();
		}

		#region Properties

		[Browsable(false), DefaultValue ("")]
		[Category("XMLp")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		public String RuntimeLicense {
			// A non-empty cached key wins; otherwise g.u is tried, its result is cached in rtk,
			// any exception is ignored, and null becomes an empty string, so the getter never
			// returns null.
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int x = 0;

					// x is only a by-ref argument for g.u and its value is not used afterwards.
					rtk = g.u(54, typeof(Xmlp), ref x);
				} catch (Exception) {}
				return rtk == null? "" : rtk;
			}
			// Null or empty input leaves rtk unchanged. The value "-" is first stored and then
			// cleared to null, so the next get calls g.u again; any other non-empty value replaces
			// the key.
			set {
				if (value != null && value.Length > 0) rtk = value;
				if (value == "-") rtk = null;
			}
		}

		#endregion
		#region State Management

		/// <summary>
		/// MyDispose runs inside try so that base Component.Dispose, which removes the component
		/// from its container site, still runs if MyDispose throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try{
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		#endregion
		#region Events

		[DefaultValue("EDI Integrator V9 - www.nsoftware.com")]
		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutXmlpTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string About {
			// The getter returns a fixed build string and the setter discards its value, so the
			// property always reads the same.
			get { return "EDI Integrator V9 [Build 5111]"; }
			set {}
		}

		// Events with args
		public delegate void OnCharactersHandler(object sender, XmlpCharactersEventArgs e);
		/// <summary>
		/// Each event has its own delegate taking the sender and a matching args class, and is
		/// raised only by the Fire method of the same name.
		/// </summary>
		[Description("Fired for plain text segments of the input stream.")]
		public event OnCharactersHandler OnCharacters;
		public delegate void OnCommentHandler(object sender, XmlpCommentEventArgs e);
		[Description("Fired when a comment section is encountered.")]
		public event OnCommentHandler OnComment;
		public delegate void OnEndElementHandler(object sender, XmlpEndElementEventArgs e);
		[Description("Fired when an end-element tag is encountered.")]
		public event OnEndElementHandler OnEndElement;
		public delegate void OnEndPrefixMappingHandler(object sender, XmlpEndPrefixMappingEventArgs e);
		[Description("Fired when leaving the scope of a namespace declaration.")]
		public event OnEndPrefixMappingHandler OnEndPrefixMapping;
		public delegate void OnErrorHandler(object sender, XmlpErrorEventArgs e);
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		public delegate void OnEvalEntityHandler(object sender, XmlpEvalEntityEventArgs e);
		[Description("Fired every time an entity needs to be evaluated.")]
		public event OnEvalEntityHandler OnEvalEntity;
		public delegate void OnIgnorableWhitespaceHandler(object sender, XmlpIgnorableWhitespaceEventArgs e);
		[Description("Fired when a section of ignorable whitespace is encountered.")]
		public event OnIgnorableWhitespaceHandler OnIgnorableWhitespace;
		public delegate void OnMetaHandler(object sender, XmlpMetaEventArgs e);
		[Description("Fired when a meta section is encountered.")]
		public event OnMetaHandler OnMeta;
		public delegate void OnPIHandler(object sender, XmlpPIEventArgs e);
		[Description("Fired when a processing instruction section is encountered.")]
		public event OnPIHandler OnPI;
		public delegate void OnSpecialSectionHandler(object sender, XmlpSpecialSectionEventArgs e);
		[Description("Fired when a special section is encountered.")]
		public event OnSpecialSectionHandler OnSpecialSection;
		public delegate void OnStartElementHandler(object sender, XmlpStartElementEventArgs e);
		[Description("Fired when a begin-element tag is encountered in the document.")]
		public event OnStartElementHandler OnStartElement;
		public delegate void OnStartPrefixMappingHandler(object sender, XmlpStartPrefixMappingEventArgs e);
		[Description("Fired when entering the scope of a namespace declaration.")]
		public event OnStartPrefixMappingHandler OnStartPrefixMapping;

		/// <summary>
		/// When set to a control whose InvokeRequired is true, handlers run on that control's
		/// thread; when null, or when called on that thread already, handlers run on the caller's
		/// thread.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Windows.Forms.Control InvokeThrough {
			get { return this.invoker;}
			set { this.invoker = value;}
		}

		private Control invoker;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// Forwards to engine members hh and D rather than to the syncObj field, so it need not
			// be the object the Fire methods lock.
			get { return obj.hh(); }
			set { obj.D(value); }
		}

		/// <summary>
		/// Passes the text as raw bytes in _TextB, unlike the string-based Fire methods, with
		/// Charset taken from obj.hL() so the receiver has the engine's charset alongside the
		/// bytes.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCharacters(byte[] text) {
			XmlpCharactersEventArgs e;

			// With no subscriber, nothing is built and no charset lookup happens.
			if (OnCharacters != null) {
				e = new XmlpCharactersEventArgs();
				e.Charset = this.obj.hL();
				e._TextB = text;
				try {
					// Cross-thread path: under the syncObj lock the handler is queued on the
					// control's thread with BeginInvoke, IsCompleted is polled with a Vu.hw call
					// on each pass, and EndInvoke completes the call, so this method returns only
					// after the handler has finished.
					if (this.invoker != null && this.invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult result;	
							result = this.invoker.BeginInvoke(this.OnCharacters, new object[]{this, e});
							while(!result.IsCompleted){
								Vu.hw(this.syncObj, 10);
							}							
							this.invoker.EndInvoke(result);
						}
					}
					else{
						OnCharacters(this, e);
					}
				} catch (Exception ex) {
					// Any handler exception is wrapped in a Vh with code -1 and a message of
					// "External application error: " followed by the handler's message. OnError,
					// if subscribed, gets Xh() and Xu() of that Vh, then the Vh goes to obj.y; an
					// exception from the OnError handler itself is not caught here.
					Vh c = new Vh(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						XmlpErrorEventArgs errEvent = new XmlpErrorEventArgs();
						errEvent._ErrorCode = c.Xh();
						errEvent._Description = c.Xu();
						OnError(this, errEvent);
					}
					obj.y(c);
				}
			}
		}

		/// <summary>
		/// Same raise, marshal and error-routing pattern as FireCharacters, carrying the comment
		/// text as a string.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireComment(String text) {
			XmlpCommentEventArgs e;

			if (OnComment != null) {
				e = new XmlpCommentEventArgs();
				e.Charset = this.obj.hL();
				e._Text = text;
				try {
					if (this.invoker != null && this.invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult result;	
							result = this.invoker.BeginInvoke(this.OnComment, new object[]{this, e});
							while(!result.IsCompleted){
								Vu.hw(this.syncObj, 10);
							}							
							this.invoker.EndInvoke(result);
						}
					}
					else{
						OnComment(this, e);
					}
				} catch (Exception ex) {
					Vh c = new Vh(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						XmlpErrorEventArgs errEvent = new XmlpErrorEventArgs();
						errEvent._ErrorCode = c.Xh();
						errEvent._Description = c.Xu();
						OnError(this, errEvent);
					}
					obj.y(c);
				}
			}
		}

		/// <summary>
		/// Same pattern as FireCharacters; isEmpty is copied as given, and the namespace, local
		/// name and qualified name are passed through unchanged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndElement(String nameSpace, String element, String QName, bool isEmpty) {
			XmlpEndElementEventArgs e;

			if (OnEndElement != null) {
				e = new XmlpEndElementEventArgs();
				e.Charset = this.obj.hL();
				e._Namespace = nameSpace;
				e._Element = element;
				e._QName = QName;
				e._IsEmpty = isEmpty;
				try {
					if (this.invoker != null && this.invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult result;	
							result = this.invoker.BeginInvoke(this.OnEndElement, new object[]{this, e});
							while(!result.IsCompleted){
								Vu.hw(this.syncObj, 10);
							}							
							this.invoker.EndInvoke(result);
						}
					}
					else{
						OnEndElement(this, e);
					}
				} catch (Exception ex) {
					Vh c = new Vh(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						XmlpErrorEventArgs errEvent = new XmlpErrorEventArgs();
						errEvent._ErrorCode = c.Xh();
						errEvent._Description = c.Xu();
						OnError(this, errEvent);
					}
					obj.y(c);
				}
			}
		}

		/// <summary>
		/// Same pattern as FireCharacters, carrying only the prefix whose scope ends.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndPrefixMapping(String prefix) {
			XmlpEndPrefixMappingEventArgs e;

			if (OnEndPrefixMapping != null) {
				e = new XmlpEndPrefixMappingEventArgs();
				e.Charset = this.obj.hL();
				e._Prefix = prefix;
				try {
					if (this.invoker != null && this.invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult result;	
							result = this.invoker.BeginInvoke(this.OnEndPrefixMapping, new object[]{this, e});
							while(!result.IsCompleted){
								Vu.hw(this.syncObj, 10);
							}							
							this.invoker.EndInvoke(result);
						}
					}
					else{
						OnEndPrefixMapping(this, e);
					}
				} catch (Exception ex) {
					Vh c = new Vh(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						XmlpErrorEventArgs errEvent = new XmlpErrorEventArgs();
						errEvent._ErrorCode = c.Xh();
						errEvent._Description = c.Xu();
						OnError(this, errEvent);
					}
					obj.y(c);
				}
			}
		}

		/// <summary>
		/// Raises OnError with the given code and description, using the same marshalling as the
		/// other Fire methods.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, String description) {
			XmlpErrorEventArgs e;

			if (OnError != null) {
				e = new XmlpErrorEventArgs();
				e.Charset = this.obj.hL();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (this.invoker != null && this.invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult result;	
							result = this.invoker.BeginInvoke(this.OnError, new object[]{this, e});
							while(!result.IsCompleted){
								Vu.hw(this.syncObj, 10);
							}							
							this.invoker.EndInvoke(result);
						}
					}
					else{
						OnError(this, e);
					}
				} catch(Exception ex) {
					// Unlike the other Fire methods, a failing OnError handler is not reported
					// back to OnError; the wrapped Vh goes only to obj.y.
					Vh c = new Vh(ex, -1, "External application error: " + ex.Message);
					obj.y(c);
				}
			}
		}

		/// <summary>
		/// value is a one-element in/out array: value[0] goes into the args, and whatever e._Value
		/// holds afterwards is written back. With no subscriber, value[0] is left untouched.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEvalEntity(String entity, String[] value) {
			XmlpEvalEntityEventArgs e;

			if (OnEvalEntity != null) {
				e = new XmlpEvalEntityEventArgs();
				e.Charset = this.obj.hL();
				e._Entity = entity;
				// value must be non-null with at least one element; otherwise the exception is
				// thrown here, outside the try, and is not routed to OnError.
				e._Value = value[0];
				try {
					if (this.invoker != null && this.invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult result;	
							result = this.invoker.BeginInvoke(this.OnEvalEntity, new object[]{this, e});
							while(!result.IsCompleted){
								Vu.hw(this.syncObj, 10);
							}							
							this.invoker.EndInvoke(result);
						}
					}
					else{
						OnEvalEntity(this, e);
					}
				} catch (Exception ex) {
					Vh c = new Vh(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						XmlpErrorEventArgs errEvent = new XmlpErrorEventArgs();
						errEvent._ErrorCode = c.Xh();
						errEvent._Description = c.Xu();
						OnError(this, errEvent);
					}
					obj.y(c);
				}
				// The write-back follows the try/catch, so it also happens when the handler threw.
				// If value[0] was "abc" and the handler did not change the value, "abc" is written
				// back.
				value[0] = e._Value;
			}
		}

		/// <summary>
		/// Same pattern as FireCharacters, carrying the whitespace run as a string.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireIgnorableWhitespace(String text) {
			XmlpIgnorableWhitespaceEventArgs e;

			if (OnIgnorableWhitespace != null) {
				e = new XmlpIgnorableWhitespaceEventArgs();
				e.Charset = this.obj.hL();
				e._Text = text;
				try {
					if (this.invoker != null && this.invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult result;	
							result = this.invoker.BeginInvoke(this.OnIgnorableWhitespace, new object[]{this, e});
							while(!result.IsCompleted){
								Vu.hw(this.syncObj, 10);
							}							
							this.invoker.EndInvoke(result);
						}
					}
					else{
						OnIgnorableWhitespace(this, e);
					}
				} catch (Exception ex) {
					Vh c = new Vh(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						XmlpErrorEventArgs errEvent = new XmlpErrorEventArgs();
						errEvent._ErrorCode = c.Xh();
						errEvent._Description = c.Xu();
						OnError(this, errEvent);
					}
					obj.y(c);
				}
			}
		}

		/// <summary>
		/// Same pattern as FireCharacters, carrying the meta section text.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireMeta(String text) {
			XmlpMetaEventArgs e;

			if (OnMeta != null) {
				e = new XmlpMetaEventArgs();
				e.Charset = this.obj.hL();
				e._Text = text;
				try {
					if (this.invoker != null && this.invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult result;	
							result = this.invoker.BeginInvoke(this.OnMeta, new object[]{this, e});
							while(!result.IsCompleted){
								Vu.hw(this.syncObj, 10);
							}							
							this.invoker.EndInvoke(result);
						}
					}
					else{
						OnMeta(this, e);
					}
				} catch (Exception ex) {
					Vh c = new Vh(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						XmlpErrorEventArgs errEvent = new XmlpErrorEventArgs();
						errEvent._ErrorCode = c.Xh();
						errEvent._Description = c.Xu();
						OnError(this, errEvent);
					}
					obj.y(c);
				}
			}
		}

		/// <summary>
		/// Same pattern as FireCharacters, carrying the processing instruction text.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePI(String text) {
			XmlpPIEventArgs e;

			if (OnPI != null) {
				e = new XmlpPIEventArgs();
				e.Charset = this.obj.hL();
				e._Text = text;
				try {
					if (this.invoker != null && this.invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult result;	
							result = this.invoker.BeginInvoke(this.OnPI, new object[]{this, e});
							while(!result.IsCompleted){
								Vu.hw(this.syncObj, 10);
							}							
							this.invoker.EndInvoke(result);
						}
					}
					else{
						OnPI(this, e);
					}
				} catch (Exception ex) {
					Vh c = new Vh(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						XmlpErrorEventArgs errEvent = new XmlpErrorEventArgs();
						errEvent._ErrorCode = c.Xh();
						errEvent._Description = c.Xu();
						OnError(this, errEvent);
					}
					obj.y(c);
				}
			}
		}

		/// <summary>
		/// Same pattern as FireCharacters, with the section id passed next to its text.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSpecialSection(String sectionId, String text) {
			XmlpSpecialSectionEventArgs e;

			if (OnSpecialSection != null) {
				e = new XmlpSpecialSectionEventArgs();
				e.Charset = this.obj.hL();
				e._SectionId = sectionId;
				e._Text = text;
				try {
					if (this.invoker != null && this.invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult result;	
							result = this.invoker.BeginInvoke(this.OnSpecialSection, new object[]{this, e});
							while(!result.IsCompleted){
								Vu.hw(this.syncObj, 10);
							}							
							this.invoker.EndInvoke(result);
						}
					}
					else{
						OnSpecialSection(this, e);
					}
				} catch (Exception ex) {
					Vh c = new Vh(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						XmlpErrorEventArgs errEvent = new XmlpErrorEventArgs();
						errEvent._ErrorCode = c.Xh();
						errEvent._Description = c.Xu();
						OnError(this, errEvent);
					}
					obj.y(c);
				}
			}
		}

		/// <summary>
		/// Same pattern as FireEndElement, with the same four values for the opening tag.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartElement(String nameSpace, String element, String QName, bool isEmpty) {
			XmlpStartElementEventArgs e;

			if (OnStartElement != null) {
				e = new XmlpStartElementEventArgs();
				e.Charset = this.obj.hL();
				e._Namespace = nameSpace;
				e._Element = element;
				e._QName = QName;
				e._IsEmpty = isEmpty;
				try {
					if (this.invoker != null && this.invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult result;	
							result = this.invoker.BeginInvoke(this.OnStartElement, new object[]{this, e});
							while(!result.IsCompleted){
								Vu.hw(this.syncObj, 10);
							}							
							this.invoker.EndInvoke(result);
						}
					}
					else{
						OnStartElement(this, e);
					}
				} catch (Exception ex) {
					Vh c = new Vh(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						XmlpErrorEventArgs errEvent = new XmlpErrorEventArgs();
						errEvent._ErrorCode = c.Xh();
						errEvent._Description = c.Xu();
						OnError(this, errEvent);
					}
					obj.y(c);
				}
			}
		}

		/// <summary>
		/// Same pattern as FireCharacters, carrying the prefix and the URI it is bound to.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartPrefixMapping(String prefix, String URI) {
			XmlpStartPrefixMappingEventArgs e;

			if (OnStartPrefixMapping != null) {
				e = new XmlpStartPrefixMappingEventArgs();
				e.Charset = this.obj.hL();
				e._Prefix = prefix;
				e._URI = URI;
				try {
					if (this.invoker != null && this.invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult result;	
							result = this.invoker.BeginInvoke(this.OnStartPrefixMapping, new object[]{this, e});
							while(!result.IsCompleted){
								Vu.hw(this.syncObj, 10);
							}							
							this.invoker.EndInvoke(result);
						}
					}
					else{
						OnStartPrefixMapping(this, e);
					}
				} catch (Exception ex) {
					Vh c = new Vh(ex, -1, "External application error: " + ex.Message);
					if (OnError != null) {
						XmlpErrorEventArgs errEvent = new XmlpErrorEventArgs();
						errEvent._ErrorCode = c.Xh();
						errEvent._Description = c.Xu();
						OnError(this, errEvent);
					}
					obj.y(c);
				}
			}
		}

		#endregion
		#region Unique Properties

		/// <summary>
		/// Each get builds a new list wrapper over obj.Xj() with true as the second argument.
		/// Engine errors surface as InEDIException here, not the InEDIXmlpException the scalar
		/// properties throw.
		/// </summary>
		[Category("XMLp")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Description("Collection of namespaces in the current namespace stack.")]
		public XMLNamespaceList Namespaces { 
			get {
				try { return new XMLNamespaceList(obj.Xj(), true); }
				catch (Vh e) { throw new InEDIException(e); }
			}
		}

		/// <summary>
		/// Each get builds a new wrapper over obj.Xs(); it follows the same exception rule as
		/// Namespaces.
		/// </summary>
		[Category("XMLp")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Description("A collection of attributes of the current element.")]
		public XMLAttributeList XAttributes { 
			get {
				try { return new XMLAttributeList(obj.Xs(), true); }
				catch (Vh e) { throw new InEDIException(e); }
			}
		}

		/// <summary>
		/// Each get builds a new wrapper over obj.XN(); it follows the same exception rule as
		/// Namespaces.
		/// </summary>
		[Description("Collection of child elements of the current element.")]
		[Category("XMLp")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		public XMLElementList XChildren { 
			get {
				try { return new XMLElementList(obj.XN(), true); }
				catch (Vh e) { throw new InEDIException(e); }
			}
		}

		/// <summary>
		/// The getter and setter call differently named engine members (XA and XD), so each side
		/// has to be traced on its own when changed. Engine Vh errors become InEDIXmlpException, as
		/// in every scalar property below.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(true)]
		[Category("XMLp")]
		[Description("When True, an internal object model of the XML document is created.")]
		public bool BuildDOM { 
			get {
				try { return obj.XA(); }
				catch (Vh e) { throw new InEDIXmlpException(e); }
			}
			set {
				try { obj.XD(value); }
				catch (Vh e) { throw new InEDIXmlpException(e); }
			}
		}

		/// <summary>
		/// Reads through Xo and writes through the one-argument XT; the no-argument XT is the
		/// getter of ExtraSpaceChars.
		/// </summary>
		[Category("XMLp")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue("")]
		[Description("Extra characters for the parser to consider as name characters.")]
		public string ExtraNameChars { 
			get {
				try { return obj.Xo(); }
				catch (Vh e) { throw new InEDIXmlpException(e); }
			}
			set {
				try { obj.XT(value); }
				catch (Vh e) { throw new InEDIXmlpException(e); }
			}
		}

		/// <summary>
		/// Reads through the no-argument XT and writes through Xy(value); the no-argument Xy is the
		/// getter of FlushOnEOL.
		/// </summary>
		[Category("XMLp")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue("")]
		[Description("Extra characters for the parser to consider as white space.")]
		public string ExtraSpaceChars { 
			get {
				try { return obj.XT(); }
				catch (Vh e) { throw new InEDIXmlpException(e); }
			}
			set {
				try { obj.Xy(value); }
				catch (Vh e) { throw new InEDIXmlpException(e); }
			}
		}

		/// <summary>
		/// Reads through Xy() and writes through XA(value), the same member the constructor calls
		/// with true.
		/// </summary>
		[Category("XMLp")]
		[Browsable(true)]
		[DefaultValue(true)]
		[Description("If set, the parser flushes its text buffer after every line of text.")]
		public bool FlushOnEOL { 
			get {
				try { return obj.Xy(); }
				catch (Vh e) { throw new InEDIXmlpException(e); }
			}
			set {
				try { obj.XA(value); }
				catch (Vh e) { throw new InEDIXmlpException(e); }
			}
		}

		/// <summary>
		/// Read-only; the value comes from obj.Xf(), a different overload from the Xf(value) that
		/// the Validate setter uses.
		/// </summary>
		[Category("XMLp")]
		[DefaultValue(0)]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Current offset of the document being parsed.")]
		public int Offset { 
			get {
				try { return obj.Xf(); }
				catch (Vh e) { throw new InEDIXmlpException(e); }
			}
		}

		/// <summary>
		/// Reads through XD() and writes through Xf(value); the constructor passes true to that
		/// setter member.
		/// </summary>
		[Category("XMLp")]
		[Browsable(true)]
		[DefaultValue(true)]
		[Description("When True, the parser checks that the document consists of well-formed XML.")]
		public bool Validate { 
			get {
				try { return obj.XD(); }
				catch (Vh e) { throw new InEDIXmlpException(e); }
			}
			set {
				try { obj.Xf(value); }
				catch (Vh e) { throw new InEDIXmlpException(e); }
			}
		}

		/// <summary>
		/// This read-only property and the five others in the XPath category below report the
		/// engine's current element through getters only.
		/// </summary>
		[ReadOnly(true)]
		[Category("XPath")]
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The name of the current element.")]
		public string XElement { 
			get {
				try { return obj.gw(); }
				catch (Vh e) { throw new InEDIXmlpException(e); }
			}
		}

		[ReadOnly(true)]
		[Category("XPath")]
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The namespace of the current element.")]
		public string XNamespace { 
			get {
				try { return obj.gh(); }
				catch (Vh e) { throw new InEDIXmlpException(e); }
			}
		}

		[ReadOnly(true)]
		[Category("XPath")]
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The parent of the current element.")]
		public string XParent { 
			get {
				try { return obj.gu(); }
				catch (Vh e) { throw new InEDIXmlpException(e); }
			}
		}

		/// <summary>
		/// The only writable XPath property; the constructor initializes it through the same gL
		/// member with an empty string.
		/// </summary>
		[Category("XPath")]
		[Browsable(true)]
		[DefaultValue("")]
		[Description("Provides a way to point to a specific element in the document.")]
		public string XPath { 
			get {
				try { return obj.gm(); }
				catch (Vh e) { throw new InEDIXmlpException(e); }
			}
			set {
				try { obj.gL(value); }
				catch (Vh e) { throw new InEDIXmlpException(e); }
			}
		}

		[ReadOnly(true)]
		[Category("XPath")]
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The prefix of the current element.")]
		public string XPrefix { 
			get {
				try { return obj.gX(); }
				catch (Vh e) { throw new InEDIXmlpException(e); }
			}
		}

		[Category("XPath")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("A snapshot of the current element in the document.")]
		public string XSubTree { 
			get {
				try { return obj.XZ(); }
				catch (Vh e) { throw new InEDIXmlpException(e); }
			}
		}

		[ReadOnly(true)]
		[Category("XPath")]
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The text of the current element.")]
		public string XText { 
			get {
				try { return obj.gg(); }
				catch (Vh e) { throw new InEDIXmlpException(e); }
			}
		}

		#endregion
		#region Unique Methods

		/// <summary>
		/// Every public method below starts with the same one-time key check as here, so a key that
		/// fails in g.w makes the first call throw before the engine is reached; engine Vh errors
		/// become InEDIXmlpException.
		/// </summary>
		public String Attr(String attrName) {
			if (!rtk_pass) {
				g.w(54, typeof(Xmlp), rtk);
				rtk_pass = true;
			}
			try { return obj.XB(attrName); }
			catch (Vh e) { throw new InEDIXmlpException(e); }
		}
	
		/// <summary>
		/// The name match for "NodeID" is exact and case-sensitive: that string returns X.w()
		/// without the engine, while "nodeid" or any other string is passed to obj.hy.
		/// </summary>
		public String Config(String configurationString) {
			if (!rtk_pass) {
				g.w(54, typeof(Xmlp), rtk);
				rtk_pass = true;
			}
			if (configurationString == "NodeID") return X.w();
			try { return obj.hy(configurationString); }
			catch (Vh e) { throw new InEDIXmlpException(e); }
		}

		/// <summary>
		/// Forwards to obj.Xk after the one-time key check.
		/// </summary>
		public void Flush() {
			if (!rtk_pass) {
				g.w(54, typeof(Xmlp), rtk);
				rtk_pass = true;
			}
			try { obj.Xk(); }
			catch (Vh e) { throw new InEDIXmlpException(e); }
		}

		/// <summary>
		/// Returns the engine's answer for the given path from obj.Xj(xpath), a different overload
		/// from the Xj() that backs Namespaces.
		/// </summary>
		public bool HasXPath(string xpath) {
			if (!rtk_pass) {
				g.w(54, typeof(Xmlp), rtk);
				rtk_pass = true;
			}
			try { return obj.Xj(xpath); }
			catch (Vh e) { throw new InEDIXmlpException(e); }
		}

		/// <summary>
		/// Hands the text to obj.Xq after the key check; handlers subscribed to the events, and any
		/// InvokeThrough marshalling, apply to whatever the engine raises through the Fire methods.
		/// </summary>
		public void Input(String text) {
			if (!rtk_pass) {
				g.w(54, typeof(Xmlp), rtk);
				rtk_pass = true;
			}
			try { obj.Xq(text); }
			catch (Vh e) { throw new InEDIXmlpException(e); }
		}

		/// <summary>
		/// Passes the file name to the one-argument XN, not the no-argument XN that backs
		/// XChildren.
		/// </summary>
		public void LoadDOM(String fileName) {
			if (!rtk_pass) {
				g.w(54, typeof(Xmlp), rtk);
				rtk_pass = true;
			}
			try { obj.XN(fileName); }
			catch (Vh e) { throw new InEDIXmlpException(e); }
		}

		/// <summary>
		/// Passes the file name to the one-argument Xs, not the no-argument Xs that backs
		/// XAttributes.
		/// </summary>
		public void ParseFile(String fileName) {
			if (!rtk_pass) {
				g.w(54, typeof(Xmlp), rtk);
				rtk_pass = true;
			}
			try { obj.Xs(fileName); }
			catch (Vh e) { throw new InEDIXmlpException(e); }
		}

		/// <summary>
		/// Calls the no-argument XB, a different overload from the XB(attrName) that Attr uses.
		/// </summary>
		public void Reset() {
			if (!rtk_pass) {
				g.w(54, typeof(Xmlp), rtk);
				rtk_pass = true;
			}
			try { obj.XB(); }
			catch (Vh e) { throw new InEDIXmlpException(e); }
		}

		/// <summary>
		/// Passes the file name to obj.Xi after the key check; a Vh from it becomes
		/// InEDIXmlpException.
		/// </summary>
		public void SaveDOM(String fileName) {
			if (!rtk_pass) {
				g.w(54, typeof(Xmlp), rtk);
				rtk_pass = true;
			}
			try { obj.Xi(fileName); }
			catch (Vh e) { throw new InEDIXmlpException(e); }
		}

		#endregion
	}
}
