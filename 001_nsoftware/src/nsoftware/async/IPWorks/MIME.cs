using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

using nsoftware.async.IPWorks;
using Common;
using TlsHandshake;
using nsoftware.BribeNex;
using nsoftware.IPWorks;

namespace nsoftware.async.IPWorks {
	/// <summary>
	///   Used to encode/decode MIME messages.
	/// </summary>
	/// <remarks>
	///   MIME is a component used by other protocol components to encode and decode messages.
	///   {{MIMEEncoder Component}} and {{MIMEDecoder Component}} are versions of this component used
	///   specifically for encoding and decoding MIME messages.
	/// 
	///   This component can parse MIME messages that are MIME 1.0 compliant (<i>RFC 2045</i>). However,
	///   not all situations can be handled by the methods provided (e.g., message/rfc822 parts in MIME
	///   messages).
	/// 
	///   {{MIMEProgress Event}} is a valuable feature of this component. When {{DecodeFile}} or
	///   {{EncodeToFile}} is used, this event can be used to monitor the progress of
	///   the encoding operation.
	/// 
	///   {{MIMEError Event}} is also valuable, it is fired when information is available about any errors during message encoding and
	///   decoding. The {{ErrorCode}} and {{Description}} parameters to the event may be checked
	///   to find out the code and description of the error (see {{MIMEErrorEventArgs Type}}). Simply use these
	///   normally in code to find out the error code/description or save them
	///   in a log file.The {{MIMEMessageHeader Event}} is fired for each header read or written.
	/// 
	///   <i>Webcams:</i>
	/// 	
	///   Webcams that use MIME can be monitored by using {{DecodeStream}} METHOD. Below are the steps to follow:
	/// 
	/// 		<pre>
	/// <code>
	///   OpenFileStream of the last written image
	///   SeekOffset to the end of the file.
	///   DecodeStream
	/// 
	/// In the: 
	///   MIMEMessageHeader event handler save frame into a file
	/// 
	///   SeekOffset back to Offset 0
	/// 		</code>
	///   </pre>
	/// </remarks>
	[LicenseProvider(typeof(nsoftware.async.IPWorks.MIMEExtraValues))]
	[DefaultEvent("OnProgress")]
	public class MIME: Component, IMultipartEvents {

		/// <summary>
		///   Fired when information is available about errors during data delivery.
		/// </summary>
		/// <remarks>
		///   If this event is not handled, any error encountered while receiving MIME
		///   data will be treated normally and an exception will be thrown.
		/// 
		///   If this event is handled any error situations may be resolved and this
		///   method will return normally. The application may simply return this
		///   event to continue operation if desired.
		/// 
		///   The {{ErrorCode}} and {{Description}} parameters
		///   contain the error code and message corresponding to the error condition (see the {{ErrorCode}}).
		/// 
		///   Please note that exceptions thrown inside a MIMEError event are not handled
		///   by the component, and will be treated as normal exceptions. For example, if a MIME method
		///   is to be called inside the MIMEError event, then it should be wrapped inside a
		///   <b>try {...} catch</b>  structure.
		/// </remarks>
		[Description("Fired when information is available about errors during data delivery.")]
		public event MIME.AsyncEventHandler<MIMEErrorEventArgs> OnError;
		/// <summary>
		/// Handlers return a Task so the component can await each one before continuing.
		/// </summary>
		public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);

		/// <summary>
		///   Fires a MIMEError event.
		/// </summary>
		/// <remarks>
		///   Do not call this method directly.
		/// </remarks>
		/// <param name="errorCode">The following table shows error codes that may be reported by this component.
		/// </param>
		/// <param name="description">A text description of the error.
		/// </param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual async Task FireError(int errorCode, string description, CancellationToken cancellationToken) {
			MIMEErrorEventArgs e;
			if (OnError != null) {
				e = new MIMEErrorEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				// Every increment is paired with the decrement in finally, so the active count is
				// restored even when a handler throws or cancellation is raised.
				objLock.IncrementActive();
				try {
					// Handlers run one at a time in subscription order. Each is awaited before the
					// next starts, and all of them share one args object.
					foreach(MIME.AsyncEventHandler<MIMEErrorEventArgs> handler in OnError.GetInvocationList()) {
						// The cancellation check sits inside the try. A cancellation between
						// handlers is therefore caught below and reported as an error instead of
						// propagating to the caller.
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
					return;
				}
				catch (Exception exc) {
					// Handler failures here are passed only to obj.ReportError with code -1.
					// Routing them back into the Error event, as the other Fire methods do, would
					// re-enter this same event.
					MailException __exc = new MailException(exc, -1, "An unhandled error occurred in the Error event handler: " + exc.Message);
					obj.ReportError(__exc);
					return;
				}
				finally {
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>
		///   This event is fired every time a header is parsed.
		/// </summary>
		/// <remarks>
		///   A MIME message header can be either a MIME part header or the message header itself.
		///   The {{PartIndex}} identifies the part for which the header was received 
		///   (It is set to <i>-1</i> if the header belongs to the message).
		/// </remarks>
		[Description("This event is fired every time a header is parsed.")]
		public event MIME.AsyncEventHandler<MIMEHeaderEventArgs> OnHeader;

		/// <summary>
		///   Fires a MIMEHeader event.
		/// </summary>
		/// <remarks>
		///   Do not call this method directly.
		/// </remarks>
		/// <param name="partIndex">The part index.
		/// </param>
		/// <param name="field">The header field's name.
		/// </param>
		/// <param name="value">The header field's value.
		/// </param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual async Task FireHeader(int partIndex, string field, byte[] value, CancellationToken cancellationToken) {
			MIMEHeaderEventArgs e;
			if (OnHeader != null) {
				e = new MIMEHeaderEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._PartIndex = partIndex;
				e._Field = field;
				e._ValueB = value;
				objLock.IncrementActive();
				try {
					foreach(MIME.AsyncEventHandler<MIMEHeaderEventArgs> handler in OnHeader.GetInvocationList()) {
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch (Exception exc) {
					MailException __exc = new MailException(exc, -1, "An unhandled error occurred in the Header event handler: " + exc.Message);
					// A failing Header handler is reported twice, in this order: first through the
					// Error event, then to obj.ReportError.
					await ReportEventError(__exc, cancellationToken);
					obj.ReportError(__exc);
				}
				finally {
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>
		///   This event shows the progress of decoding or encoding the input data.
		/// </summary>
		/// <remarks>
		///   This event is fired during encoding or decoding (following a call to a {{Decode}} or {{Encode}} method). 
		///   {{PercentDone}} indicates the portion of the data that has been processed (in percent).
		/// </remarks>
		[Description("This event shows the progress of decoding or encoding the input data.")]
		public event MIME.AsyncEventHandler<MIMEProgressEventArgs> OnProgress;

		/// <summary>
		///   Fires a MIMEProgress event.
		/// </summary>
		/// <remarks>
		///   Do not call this method directly.
		/// </remarks>
		/// <param name="percentDone">The percentage of the message that has been encoded or decoded.
		/// </param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual async Task FireProgress(int percentDone, CancellationToken cancellationToken) {
			MIMEProgressEventArgs e;
			if (OnProgress != null) {
				e = new MIMEProgressEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();
				e._PercentDone = percentDone;
				objLock.IncrementActive();
				try {
					foreach(MIME.AsyncEventHandler<MIMEProgressEventArgs> handler in OnProgress.GetInvocationList()) {
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch (Exception exc) {
					MailException __exc = new MailException(exc, -1, "An unhandled error occurred in the Progress event handler: " + exc.Message);
					// A failing Progress handler is reported twice, in this order: first through
					// the Error event, then to obj.ReportError.
					await ReportEventError(__exc, cancellationToken);
					obj.ReportError(__exc);
				}
				finally {
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>
		/// Raises the Error event for an exception that came from another event's handler.
		/// Exceptions thrown by the Error handlers are discarded, so the original failure is what
		/// reaches obj.ReportError. Unlike FireError, this path sets no Charset, does not check
		/// cancellation and does not touch the active count.
		/// </summary>
		private async Task ReportEventError(MailException __ex, CancellationToken cancellationToken) {
			MIMEErrorEventArgs __args;
			if (OnError != null) {
				__args = new MIMEErrorEventArgs(cancellationToken);
				__args._ErrorCode = __ex.GetErrorCode();
				__args._Description = __ex.GetErrorMessage();
				try {
					foreach(MIME.AsyncEventHandler<MIMEErrorEventArgs> handler in OnError.GetInvocationList()) {
						await InvokeHandler(() => handler(this, __args));
					}
				} catch  {
				}
			}
		}

		/// <summary>
		/// The context that event handlers are posted to. Null means handlers run on whatever
		/// thread raises the event.
		/// </summary>
		private SynchronizationContext invoker = null;
		/// <summary>
		///   If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		/// <remarks>
		///   If set to a valid Control (such as a Form), all event calls are synchronized through it. This 
		///   means that any event related code will not be executed on the main thread (as with all other IPWorks components),
		///   but instead will execute on the same thread as the {{Control}} object.
		/// 
		///   If this property is set to a Control, that control must be created on the main thread. If not, a 
		///   {{MIME Error}} event will be fired (if possible), otherwise an exception will be returned.
		/// </remarks>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		[Browsable(true)]
		public SynchronizationContext InvokeThrough {
			get {
				return invoker; 
			}
			set { 
				invoker = value; 
			}
		}

		private async Task InvokeHandler(Func<Task> invoke) {
			// The context is read once, so a concurrent change to InvokeThrough cannot split the
			// decision between posting and running inline.
			SynchronizationContext __ctx = invoker;
			// When already running on the target context, the handler is called inline rather than
			// posted and awaited from the same context.
			if ((__ctx != null) && (__ctx != SynchronizationContext.Current)) {
				// RunContinuationsAsynchronously keeps the awaiting continuation from running
				// inline inside the posted callback, so the rest of the component's work never
				// runs on the context's thread while that callback is still on its stack.
				TaskCompletionSource<Task> posted = new TaskCompletionSource<Task>(TaskCreationOptions.RunContinuationsAsynchronously);
				__ctx.Post(state => {
					try {
						posted.TrySetResult(invoke());
					} catch (Exception e) { 
						posted.TrySetException(e);
					}
				}, null);
				// The outer await completes once the posted callback has started the handler and
				// yields its Task. The inner await waits for the handler itself and rethrows its
				// failure. A synchronous throw from invoke() arrives through TrySetException and
				// surfaces at the outer await.
				await await posted.Task;
			} else {
				await invoke();
			}
		}

		private static object httpCtx = null;

		private static Object GetHttpContext() {
			try {
				// A cached httpCtx is returned when present. Any exception from the lookup is
				// turned into null, which sends the constructor to plain Validate.
				return httpCtx ?? GetHttpContextBase();
			} catch { 
				return null;
			}
		}

		private static Object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Walks the InnerException chain and rethrows the first TaskCanceledException found, so
		/// cancellation reaches the caller as cancellation rather than as an IPWorksException. Only
		/// TaskCanceledException is matched; other OperationCanceledException types fall through
		/// and are wrapped.
		/// </summary>
		private void CheckCancelException(Exception e) {
			while (e != null) {
				if (e is TaskCanceledException) throw e;
				e = e.InnerException;
			}
		}

		private AsyncMimeEngine obj;
		private EventCallRunner syncObj;

		private bool disposed;

		// The fields that make up this component's access to the licensing infrastructure.
		private License lob = null;

		//this static object reference will enable us to lock the 
		//license manager to work around concurrency bugs:
		private static object licenseManagerLock = new object();

		private string rtk = null;
		private bool rtk_pass = false;

		/// <summary>
		///   Creates a new MIME component.
		/// </summary>
		public MIME()
			: this(null, null) {
		}

		public MIME(string rtk)
			: this(null, rtk) {
		}

		/// <summary>
		///   Creates a new MIME object with the specified container. 
		/// </summary>
		/// <remarks>This constructor supports the .NET Component Designer and is not intended to be used directly.</remarks>
		public MIME(IContainer container)
			: this(container, null) {
		}

		private readonly AsyncReentrantLock objLock = new AsyncReentrantLock();

		public MIME(IContainer container, string rtk) {
			/* This constructor is useful because it supports containment using the .NET Component Designer. */
			if (container != null) {
				container.Add(this);
			}
			// Any MailException raised during setup is ignored, so construction continues to the
			// license checks regardless.
			try {
				syncObj = new EventCallRunner(objLock);
				obj = new AsyncMimeEngine(this, syncObj);
				// The runner and the message object refer to each other, so this back-reference is
				// set only after both exist.
				syncObj.Context = obj;

				obj.SetProductName("IPWorks");
				obj.SetBuildNumber("9785");
				// Empty boundary, content type, content location and charset are the starting
				// state that the designers' DefaultValue("") attributes describe.
				obj.SetBoundary("");
				obj.SetRootContentType("");
				obj.SetRootContentLocation("");
				obj.SetRootCharset("");
			} catch (MailException) {
			}

			// A positive global license check ends construction here, and rtk_pass also lets every
			// later RTKCheck skip its work.
			if (LicenseChecker.IsLicensed()) {
				rtk_pass = true;
				return;
			}
			// An explicit key takes precedence over the runtime-context and design-time validation
			// paths.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// The swap, lock and restore run under a lock on the LicenseManager type, so two
				// constructors cannot interleave their context changes.
				lock (typeof(LicenseManager)) {
					LicenseContext oldContext = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new RuntimeLicenseContext();
						// LockContext must follow the assignment of CurrentContext. Once the
						// context is locked, only a caller holding the same lock object can change
						// it.
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(MIME), this);
					}
					catch (Exception) {
						// Eat the exception. We just need to make sure the context is entered at this point
						// so that attempting to compile + test will yield "unlicensed" errors.
					}
					finally {
						// Unlock must come before the restore below. Assigning CurrentContext
						// while it is locked throws InvalidOperationException.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = oldContext;
					}
				}
			} else {
				// The license returned here is held in lob and released in MyDispose.
				lob = LicenseManager.Validate(typeof(MIME), this);
			}
		}


		/// <summary>
		///   Information about the component.
		/// </summary>
		/// <remarks>
		///   Information about the current version of IP*Works!.
		/// </remarks>
		[Description("Information about the component. Click to visit the product web page.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Editor("nsoftware.async.IPWorks.AboutMIMETypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	    [ParenthesizePropertyName(true)]
		[DefaultValue("IPWorks 2026 - www.nsoftware.example")]
		public string About {
			get { return "IPWorks 2026 [Build 9785]"; }
			// Assignments are ignored; the value is fixed.
			set {  }
		}

		/// <summary>
		///   Runtime license key (derived automatically from the development license).
		/// </summary>
		/// <remarks>
		///   Gets or sets the run-time license key that was provided. This will derive from the development license
		///   key, which corresponds to the license file on your disk.
		/// </remarks>
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		[Category("MIME")]
		public string RuntimeLicense {
			get {
				// A non-empty key is returned as is. Otherwise the derived key is cached in rtk;
				// any failure leaves rtk unchanged and the getter returns "" instead of null.
				if (rtk != null && rtk.Length > 0) {
					return rtk;
				}
				try {
					int __ret_val = 0;
					rtk = LicenseHelper.GetRuntimeLicense(28, typeof(MIME), ref __ret_val);
				}
				catch (Exception) { }
				return rtk ?? "";
			}
			set {
				// Null or empty input is ignored and keeps the current key.
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				// "-" clears the stored key. It is first stored by the branch above and then
				// replaced with null here.
				if (value == "-") {
					rtk = null;
				}
			}
		}

		private void RTKCheck() {
			if (!rtk_pass) {

				LicenseHelper.CheckRuntimeLicense(28, typeof(MIME), rtk);
				// rtk_pass is set only after the check returns. If the check throws, the flag
				// stays false and every later call repeats the check.
				rtk_pass = true;
			}

		}

		/// <summary>
		///   This property includes the boundary separating the MIME parts. It has a maximum length of 80 bytes.
		/// </summary>
		/// <remarks>
		///   This property includes the boundary separating the MIME parts. It has a maximum length of 80 bytes.
		/// 
		///   If none is specified, a value will be generated using a random number generator. It is recommended to leave 
		///   this blank unless you encounter a particular interoperability problem.
		/// </remarks>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[Description("This property includes the boundary separating the MIME parts. It has a maximum length of 80 bytes.")]
		[Category("MIME")]
		public string Boundary {
			get {
				try {
					return obj.GetBoundary();
				} catch(MailException __ex) {
					throw new IPWorksException(__ex, "MIME");
				}
			}
			set {
				try {
					obj.SetBoundary(value);
				} catch(MailException __ex) {
					throw new IPWorksException(__ex, "MIME");
				}
			}
		}

		/// <summary>
		///   This property includes the value of the content-type header of the message that was encoded/decoded.
		/// </summary>
		/// <remarks>
		///   This property includes the value of the content-type header of the message that was encoded or decoded. 
		///   It may include attributes such as the boundary, or other auxillary information.
		/// 
		///   Note that the value of the content-type of the individual MIME parts is set via part properties.
		/// </remarks>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[Description("This property includes the value of the content-type header of the message that was encoded/decoded.")]
		[Category("MIME")]
		public string ContentType {
			get {
				try {
					return obj.GetRootContentType();
				} catch(MailException __ex) {
					throw new IPWorksException(__ex, "MIME");
				}
			}
			set {
				try {
					obj.SetRootContentType(value);
				} catch(MailException __ex) {
					throw new IPWorksException(__ex, "MIME");
				}
			}
		}

		/// <summary>
		///   This property includes the attributes of the content-type header of the message that was encoded or decoded.
		/// </summary>
		/// <remarks>
		///   This property includes the attributes of the content-type header of the message that was encoded or decoded.
		/// </remarks>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[Description("This property includes the attributes of the content-type header of the message that was encoded or decoded.")]
		[Category("MIME")]
		public string ContentTypeAttr {
			get {
				try {
					return obj.GetRootContentLocation();
				} catch(MailException __ex) {
					throw new IPWorksException(__ex, "MIME");
				}
			}
			set {
				try {
					obj.SetRootContentLocation(value);
				} catch(MailException __ex) {
					throw new IPWorksException(__ex, "MIME");
				}
			}
		}

		/// <summary>
		///   This property contains the encoded message text or a path to a file that contains the encoded message text.
		/// </summary>
		/// <remarks>
		///   After encoding, this property will contain the encoded MIME message.
		/// 
		///   Before decoding, this property must be set to an encoded MIME message or a
		///   path/filename for a file that contains a MIME message.
		/// 
		///   If a filename is provided, it must be of the form <i>file://c:\\temp\\file.txt</i> or
		///   <i>file://c:/temp/file.txt</i>.
		/// </remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property contains the encoded message text or a path to a file that contains the encoded message text.")]
		[Category("MIME")]
		public byte[] MessageB {
			get {
				try {
					return obj.GetRootBody();
				} catch(MailException __ex) {
					throw new IPWorksException(__ex, "MIME");
				}
			}
			set {
				try {
					// The input is cloned, so later changes to the caller's array do not alter the
					// stored message. Null is passed through as null.
					obj.SetRootBody(value != null ? (byte[]) value.Clone() : null);
				} catch(MailException __ex) {
					throw new IPWorksException(__ex, "MIME");
				}
			}
		}

		/// <summary>
		///   This property contains the encoded message text or a path to a file that contains the encoded message text.
		/// </summary>
		/// <remarks>
		///   After encoding, this property will contain the encoded MIME message.
		/// 
		///   Before decoding, this property must be set to an encoded MIME message or a
		///   path/filename for a file that contains a MIME message.
		/// 
		///   If a filename is provided, it must be of the form <i>file://c:\\temp\\file.txt</i> or
		///   <i>file://c:/temp/file.txt</i>.
		/// </remarks>
		[Description("This property contains the encoded message text or a path to a file that contains the encoded message text.")]
		[Category("MIME")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string Message {
			get {
				try {
					// The body is converted with the message object's charset on both get and set.
					// Text round-trips only for characters that charset can represent.
					return TextCodec.DecodeText(obj.GetRootBody(), obj.GetCharset());
				} catch(MailException __ex) {
					throw new IPWorksException(__ex, "MIME");
				}
			}
			set {
				try {
					obj.SetRootBody(TextCodec.EncodeText(value, obj.GetCharset()));
				} catch(MailException __ex) {
					throw new IPWorksException(__ex, "MIME");
				}
			}
		}

		/// <summary>
		/// This property contains the encoded message text or a path to a file that contains the encoded message text.
		/// </summary>
		/// <remarks>
		///   After encoding, this property will contain the encoded MIME message.
		/// 
		///   Before decoding, this property must be set to an encoded MIME message or a
		///   path/filename for a file that contains a MIME message.
		/// 
		///   If a filename is provided, it must be of the form <i>file://c:\\temp\\file.txt</i> or
		///   <i>file://c:/temp/file.txt</i>.
		/// </remarks>
		public void SetMessage(byte[] value, int offset, int length) {
			try {
				// Only the bytes from offset for length are copied. The caller's array is not
				// kept.
				obj.SetRootBody(StringUtil.CopyRange(value, offset, length));
			} catch(MailException __ex) {
				throw new IPWorksException(__ex, "MIME");
			}
		}
		/// <summary>
		///   This property includes the headers of the MIME message.
		/// </summary>
		/// <remarks>
		///   This object includes all the headers of the MIME message being decoded. 
		/// 
		///   To use it, simply add a header by assigning a value to {{HeaderValue}}, or access the values of a received 
		///   header by first setting {{HeaderField}} to a valid header field and then reading its value from {{HeaderValue}}.
		/// </remarks>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("This property includes the headers of the MIME message.")]
		[Category("MIME")]
		public HeaderList MessageHeaders {
			get {
				try {
					// Each read returns a new wrapper over the current root headers.
					return new HeaderList(obj.GetRootHeaders(), false);
				} catch(MailException __ex) {
					throw new IPWorksException(__ex, "MIME");
				}
			}
		}

		/// <summary>
		///   This property includes the string version of the MIME message headers.
		/// </summary>
		/// <remarks>
		///   This property includes the string version of the MIME message headers.
		/// </remarks>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[Description("This property includes the string version of the MIME message headers.")]
		[Category("MIME")]
		public string MessageHeadersString {
			get {
				try {
					return obj.GetRootCharset();
				} catch(MailException __ex) {
					throw new IPWorksException(__ex, "MIME");
				}
			}
			set {
				try {
					obj.SetRootCharset(value);
				} catch(MailException __ex) {
					throw new IPWorksException(__ex, "MIME");
				}
			}
		}

		/// <summary>
		///   This property contains information about all parts of a MIME message.
		/// </summary>
		/// <remarks>
		///   This list is made up of instances of the {{MIMEPart Type}} type. The number of parts (fields) in this list
		///   is held by {{MIMEPartCount}}.
		/// </remarks>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("This property contains information about all parts of a MIME message.")]
		[Category("MIME")]
		public MIMEPartList Parts {
			get {
				try {
					// Each read returns a new wrapper over the current part list.
					return new MIMEPartList(obj.GetParts(), false);
				} catch(MailException __ex) {
					throw new IPWorksException(__ex, "MIME");
				}
			}
		}

		/// <summary>
		///   This method is generally only used when calling the component from scripting hosts.
		/// </summary>
		/// <remarks>
		///   The values of the configuration settings supported by this component are exposed through the syntax
		///   myComponent.Config("SettingName=SettingValue"). This allows you to query and set configuration settings (see below for an
		///   example).
		///   
		///   The syntax to query the settings is as follows:
		///   
		///   myComponent.Config("SettingName")
		///   
		///   This is the same method used to set the values, and if no SettingValue is specified it behaves as a query. 
		/// </remarks>
		/// <exception cref="IPWorksException"/>
		public Task<string> Config(string configurationString) {
			return Config(configurationString, CancellationToken.None);
		}

		/// <summary>
		///   This method is generally only used when calling the component from scripting hosts.
		/// </summary>
		/// <remarks>
		///   The values of the configuration settings supported by this component are exposed through the syntax
		///   myComponent.Config("SettingName=SettingValue"). This allows you to query and set configuration settings (see below for an
		///   example).
		///   
		///   The syntax to query the settings is as follows:
		///   
		///   myComponent.Config("SettingName")
		///   
		///   This is the same method used to set the values, and if no SettingValue is specified it behaves as a query. 
		/// </remarks>
		/// <exception cref="IPWorksException"/>
		public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("MIME");

			// obj is read once, so the whole call, including the finally block, works on one
			// instance.
			AsyncMimeEngine localObj = obj;
			if (localObj == null) {
				throw new ObjectDisposedException("MIME");
			}
			
			// These keys use exact, case-sensitive matches. They are answered before RTKCheck and
			// without taking the lock, so they work even when the runtime license check would
			// fail.
			if (configurationString == "NodeID") {
				return NodeIdProvider.GetNodeId();
			}
			if (configurationString == "BuildInfo") {
				return "26.0.9785";
			}
			if (configurationString == "MajorVersion") {
				return "26";
			}
			if (configurationString == "LicenseInfo") {
				return LicenseHelper.GetLicenseInfo(28, typeof(MIME), rtk, "");
			}
			// The prefix match ignores case and leading whitespace. It requires '=' after the
			// first character, so a bare query of the setting never enables FIPS mode. The string
			// is still passed to ConfigAsync below.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI",StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				LicenseHelper.EnableFips(this.rtk);
			}

			// The license check precedes the lock wait, so an unlicensed call fails without ever
			// queuing for the component.
			RTKCheck();

			// If the lock is not entered, the operation still runs, but no key is acquired and the
			// cancellation token is not set on the message object.
			bool __entered = await objLock.WaitForLockAsync(cancellationToken);
			if (__entered) objLock.AcquireKey();

			try {
				if (__entered) localObj.SetCancellationToken(cancellationToken);
				return await localObj.ConfigAsync(configurationString);
			} catch (MailException __ex) {
				CheckCancelException(__ex);
				throw new IPWorksException(__ex, "MIME"); 
			} finally {
				// Reset to None so a later call does not inherit this call's token. The reset is
				// skipped once the component is disposed, because obj has been disposed by then.
				if (__entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				// Receives __entered so that a lock that was never entered is not released.
				objLock.ReleaseCurrentKey(__entered);
			}
		}
		/// <summary>
		///   Decode the input in the {{MessageB}} property.
		/// </summary>
		/// <remarks>
		///   DecodeFromFile is called to decode the {{MessageB}} property and extract all the parts of a MIME message.
		///   This method is mutually exclusive with the other <b>Decode</b> methods.
		/// 
		///   The {{Parts}} property will be filled with {{MIMEPartCount}} entries, one for each part of the MIME message.
		/// 
		///   To obtain the contents of the extracted parts in byte-array format,
		///   call the {{DecodePart}} method, or to place the contents into files, call the {{DecodePartToFile}}
		///   method.
		/// </remarks>
		/// <exception cref="IPWorksException"/>
		public Task DecodeFromFile() {
			return DecodeFromFile(CancellationToken.None);
		}

		/// <summary>
		///   Decode the input in the {{MessageB}} property.
		/// </summary>
		/// <remarks>
		///   DecodeFromFile is called to decode the {{MessageB}} property and extract all the parts of a MIME message.
		///   This method is mutually exclusive with the other <b>Decode</b> methods.
		/// 
		///   The {{Parts}} property will be filled with {{MIMEPartCount}} entries, one for each part of the MIME message.
		/// 
		///   To obtain the contents of the extracted parts in byte-array format,
		///   call the {{DecodePart}} method, or to place the contents into files, call the {{DecodePartToFile}}
		///   method.
		/// </remarks>
		/// <exception cref="IPWorksException"/>
		public async Task DecodeFromFile(CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("MIME");

			AsyncMimeEngine localObj = obj;
			if (localObj == null) {
				throw new ObjectDisposedException("MIME");
			}
			
			RTKCheck();

			// Same lock, token and release sequence as Config.
			bool __entered = await objLock.WaitForLockAsync(cancellationToken);
			if (__entered) objLock.AcquireKey();

			try {
				if (__entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.LoadFileAsync();
			} catch (MailException __ex) {
				CheckCancelException(__ex);
				throw new IPWorksException(__ex, "MIME"); 
			} finally {
				if (__entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(__entered);
			}
		}

		/// <summary>
		///   Decode the input contained in a stream.
		/// </summary>
		/// <remarks>
		///   DecodeFromStream is called to decode the input that is read from the specified stream and extract all the parts of a MIME
		/// message.
		///   This method is mutually exclusive with the other <b>Decode</b> methods.
		/// 
		///   The {{Parts}} property will be filled with {{MIMEPartCount}} entries, one for each part of the MIME message.
		/// 
		///   To obtain the contents of the extracted parts in byte-array format,
		///   call the {{DecodePart}} method, or to place the contents into files, call the {{DecodePartToFile}}
		///   method.
		/// </remarks>
		/// <exception cref="IPWorksException"/>
		public Task DecodeFromStream(Stream inputStream) {
			return DecodeFromStream(inputStream, CancellationToken.None);
		}

		/// <summary>
		///   Decode the input contained in a stream.
		/// </summary>
		/// <remarks>
		///   DecodeFromStream is called to decode the input that is read from the specified stream and extract all the parts of a MIME
		/// message.
		///   This method is mutually exclusive with the other <b>Decode</b> methods.
		/// 
		///   The {{Parts}} property will be filled with {{MIMEPartCount}} entries, one for each part of the MIME message.
		/// 
		///   To obtain the contents of the extracted parts in byte-array format,
		///   call the {{DecodePart}} method, or to place the contents into files, call the {{DecodePartToFile}}
		///   method.
		/// </remarks>
		/// <exception cref="IPWorksException"/>
		public async Task DecodeFromStream(Stream inputStream, CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("MIME");

			AsyncMimeEngine localObj = obj;
			if (localObj == null) {
				throw new ObjectDisposedException("MIME");
			}
			
			RTKCheck();

			// Same lock, token and release sequence as Config.
			bool __entered = await objLock.WaitForLockAsync(cancellationToken);
			if (__entered) objLock.AcquireKey();

			try {
				if (__entered) localObj.SetCancellationToken(cancellationToken);
				// The caller's stream is wrapped, not copied; it must stay open until the returned
				// task completes.
				await localObj.LoadStreamAsync(StreamAdapter.Wrap(inputStream));
			} catch (MailException __ex) {
				CheckCancelException(__ex);
				throw new IPWorksException(__ex, "MIME"); 
			} finally {
				if (__entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(__entered);
			}
		}

		/// <summary>
		///   Decode the input from the {{Message}} property.
		/// </summary>
		/// <remarks>
		///   DecodeFromString is called to decode the {{Message}} property and extract all the parts of a MIME message.
		///   This method is mutually exclusive with the other <b>Decode</b> methods. This method is only for special situations,
		///   for example when transmitting MIME messages using a protocol other than SMTP or HTTP. You may use the {{MessageB}} 
		///   property to supply a MIME message in binary form where necessary.
		/// 
		///   The {{Parts}} property will be filled with {{MIMEPartCount}} entries, one for each part of the MIME message.
		/// 
		///   To obtain the contents of the extracted parts in byte-array format,
		///   call the {{DecodePart}} method, or to place the contents into files, call the {{DecodePartToFile}}
		///   method.
		/// </remarks>
		/// <exception cref="IPWorksException"/>
		public Task DecodeFromString() {
			return DecodeFromString(CancellationToken.None);
		}

		/// <summary>
		///   Decode the input from the {{Message}} property.
		/// </summary>
		/// <remarks>
		///   DecodeFromString is called to decode the {{Message}} property and extract all the parts of a MIME message.
		///   This method is mutually exclusive with the other <b>Decode</b> methods. This method is only for special situations,
		///   for example when transmitting MIME messages using a protocol other than SMTP or HTTP. You may use the {{MessageB}} 
		///   property to supply a MIME message in binary form where necessary.
		/// 
		///   The {{Parts}} property will be filled with {{MIMEPartCount}} entries, one for each part of the MIME message.
		/// 
		///   To obtain the contents of the extracted parts in byte-array format,
		///   call the {{DecodePart}} method, or to place the contents into files, call the {{DecodePartToFile}}
		///   method.
		/// </remarks>
		/// <exception cref="IPWorksException"/>
		public async Task DecodeFromString(CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("MIME");

			AsyncMimeEngine localObj = obj;
			if (localObj == null) {
				throw new ObjectDisposedException("MIME");
			}
			
			RTKCheck();

			// Same lock, token and release sequence as Config.
			bool __entered = await objLock.WaitForLockAsync(cancellationToken);
			if (__entered) objLock.AcquireKey();

			try {
				if (__entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.LoadMemoryAsync();
			} catch (MailException __ex) {
				CheckCancelException(__ex);
				throw new IPWorksException(__ex, "MIME"); 
			} finally {
				if (__entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(__entered);
			}
		}

		/// <summary>
		///   Returns the input of the specified part, from Parts[Index] to {{DecodedMessage}}.
		/// </summary>
		/// <remarks>
		///   This method returns the decoded content of specified part from {{Parts}} to {{DecodedMessage}}.
		/// 
		///   Values in byte array format will be used.
		///   In general, all values are stored as byte arrays to allow for non-textual (e.g., binary) input. However,
		///   when assigning a value, string datatypes will most likely be used for ease of use.
		/// </remarks>
		/// <exception cref="IPWorksException"/>
		public Task<byte[]> DecodePart (int index) {
			return DecodePart(index, CancellationToken.None);
		}

		/// <summary>
		///   Returns the input of the specified part, from Parts[Index] to {{DecodedMessage}}.
		/// </summary>
		/// <remarks>
		///   This method returns the decoded content of specified part from {{Parts}} to {{DecodedMessage}}.
		/// 
		///   Values in byte array format will be used.
		///   In general, all values are stored as byte arrays to allow for non-textual (e.g., binary) input. However,
		///   when assigning a value, string datatypes will most likely be used for ease of use.
		/// </remarks>
		/// <exception cref="IPWorksException"/>
		public async Task<byte[]> DecodePart (int index, CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("MIME");

			AsyncMimeEngine localObj = obj;
			if (localObj == null) {
				throw new ObjectDisposedException("MIME");
			}
			
			RTKCheck();

			// Same lock, token and release sequence as Config.
			bool __entered = await objLock.WaitForLockAsync(cancellationToken);
			if (__entered) objLock.AcquireKey();

			try {
				if (__entered) localObj.SetCancellationToken(cancellationToken);
				return await localObj.GetPartBodyAsync(index);
			} catch (MailException __ex) {
				CheckCancelException(__ex);
				throw new IPWorksException(__ex, "MIME"); 
			} finally {
				if (__entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(__entered);
			}
		}

		/// <summary>
		///   Decodes the input of the specified part, from Parts[Index] to {{DecodedMessage}}, or to a file if {{DecodeFilename}} is specified.
		/// </summary>
		/// <remarks>
		///   This method decodes the input, from the specified part of Parts[Index]. Results are stored in a temporary file by
		/// default, but if {{DecodeFilename}} is specified, the results will be stored in this file. This filename
		/// is returned by this method.
		/// </remarks>
		/// <exception cref="IPWorksException"/>
		public Task<string> DecodePartToFile(int index) {
			return DecodePartToFile(index, CancellationToken.None);
		}

		/// <summary>
		///   Decodes the input of the specified part, from Parts[Index] to {{DecodedMessage}}, or to a file if {{DecodeFilename}} is specified.
		/// </summary>
		/// <remarks>
		///   This method decodes the input, from the specified part of Parts[Index]. Results are stored in a temporary file by
		/// default, but if {{DecodeFilename}} is specified, the results will be stored in this file. This filename
		/// is returned by this method.
		/// </remarks>
		/// <exception cref="IPWorksException"/>
		public async Task<string> DecodePartToFile(int index, CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("MIME");

			AsyncMimeEngine localObj = obj;
			if (localObj == null) {
				throw new ObjectDisposedException("MIME");
			}
			
			RTKCheck();

			// Same lock, token and release sequence as Config.
			bool __entered = await objLock.WaitForLockAsync(cancellationToken);
			if (__entered) objLock.AcquireKey();

			try {
				if (__entered) localObj.SetCancellationToken(cancellationToken);
				return await localObj.GetPartContentAsync(index);
			} catch (MailException __ex) {
				CheckCancelException(__ex);
				throw new IPWorksException(__ex, "MIME"); 
			} finally {
				if (__entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(__entered);
			}
		}

		/// <summary>
		///   Decodes the input of the specified part, from Parts[Index], to the given stream.
		/// </summary>
		/// <exception cref="IPWorksException"/>
		public Task DecodePartToStream(int index, Stream outputStream) {
			return DecodePartToStream(index, outputStream, CancellationToken.None);
		}

		/// <summary>
		///   Decodes the input of the specified part, from Parts[Index], to the given stream.
		/// </summary>
		/// <exception cref="IPWorksException"/>
		public async Task DecodePartToStream(int index, Stream outputStream, CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("MIME");

			AsyncMimeEngine localObj = obj;
			if (localObj == null) {
				throw new ObjectDisposedException("MIME");
			}
			
			RTKCheck();

			// Same lock, token and release sequence as Config.
			bool __entered = await objLock.WaitForLockAsync(cancellationToken);
			if (__entered) objLock.AcquireKey();

			try {
				if (__entered) localObj.SetCancellationToken(cancellationToken);
				// The caller's stream is wrapped, not copied; it must stay open until the returned
				// task completes.
				await localObj.DecodePartAsync(index, StreamAdapter.Wrap(outputStream));
			} catch (MailException __ex) {
				CheckCancelException(__ex);
				throw new IPWorksException(__ex, "MIME"); 
			} finally {
				if (__entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(__entered);
			}
		}

		/// <summary>
		///   Encodes the {{Parts}} array into a MIME message, and places the result in a file. 
		/// </summary>
		/// <remarks>
		///   Encoding takes only the {{Parts}} property, encodes it into a MIME message, and puts the result into the {{MessageB}} property or file if
		/// desired.
		///   It may be necessary to set the {{ContentType}}, {{ContentTypeAttr}},
		///   {{Boundary}}, or any of the {{MessageHeaders}} to properly encode the MIME message.
		/// </remarks>
		/// <exception cref="IPWorksException"/>
		public Task EncodeToFile() {
			return EncodeToFile(CancellationToken.None);
		}

		/// <summary>
		///   Encodes the {{Parts}} array into a MIME message, and places the result in a file. 
		/// </summary>
		/// <remarks>
		///   Encoding takes only the {{Parts}} property, encodes it into a MIME message, and puts the result into the {{MessageB}} property or file if
		/// desired.
		///   It may be necessary to set the {{ContentType}}, {{ContentTypeAttr}},
		///   {{Boundary}}, or any of the {{MessageHeaders}} to properly encode the MIME message.
		/// </remarks>
		/// <exception cref="IPWorksException"/>
		public async Task EncodeToFile(CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("MIME");

			AsyncMimeEngine localObj = obj;
			if (localObj == null) {
				throw new ObjectDisposedException("MIME");
			}
			
			RTKCheck();

			// Same lock, token and release sequence as Config.
			bool __entered = await objLock.WaitForLockAsync(cancellationToken);
			if (__entered) objLock.AcquireKey();

			try {
				if (__entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.SaveFileAsync();
			} catch (MailException __ex) {
				CheckCancelException(__ex);
				throw new IPWorksException(__ex, "MIME"); 
			} finally {
				if (__entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(__entered);
			}
		}

		/// <summary>
		///   Encodes the {{Parts}} array into a MIME message, and places the result on a stream.
		/// </summary>
		/// <remarks>
		///   Encoding takes the {{Parts}} property and encodes it as a MIME message, which is then placed on the provided stream.
		///   It may be necessary to set the {{ContentType}}, {{ContentTypeAttr}},
		///   {{Boundary}}, or any of the {{MessageHeaders}} to properly encode the MIME message.
		/// </remarks>
		/// <exception cref="IPWorksException"/>
		public Task EncodeToStream(Stream outputStream) {
			return EncodeToStream(outputStream, CancellationToken.None);
		}

		/// <summary>
		///   Encodes the {{Parts}} array into a MIME message, and places the result on a stream.
		/// </summary>
		/// <remarks>
		///   Encoding takes the {{Parts}} property and encodes it as a MIME message, which is then placed on the provided stream.
		///   It may be necessary to set the {{ContentType}}, {{ContentTypeAttr}},
		///   {{Boundary}}, or any of the {{MessageHeaders}} to properly encode the MIME message.
		/// </remarks>
		/// <exception cref="IPWorksException"/>
		public async Task EncodeToStream(Stream outputStream, CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("MIME");

			AsyncMimeEngine localObj = obj;
			if (localObj == null) {
				throw new ObjectDisposedException("MIME");
			}
			
			RTKCheck();

			// Same lock, token and release sequence as Config.
			bool __entered = await objLock.WaitForLockAsync(cancellationToken);
			if (__entered) objLock.AcquireKey();

			try {
				if (__entered) localObj.SetCancellationToken(cancellationToken);
				// The caller's stream is wrapped, not copied; it must stay open until the returned
				// task completes.
				await localObj.SetPendingStreamAsync(StreamAdapter.Wrap(outputStream));
			} catch (MailException __ex) {
				CheckCancelException(__ex);
				throw new IPWorksException(__ex, "MIME"); 
			} finally {
				if (__entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(__entered);
			}
		}

		/// <summary>
		///   Encodes the {{Parts}} array into a MIME message, and places the result in the {{Message}} property. 
		/// </summary>
		/// <remarks>
		/// This method is only for special situations. Most of the time the {{MessageB}} property or {{EncodeToFile}} methods should be used to prevent
		/// problems with automatic character set conversion.
		/// Encoding takes the {{Parts}} array, encodes it into a MIME message, and puts the result into the {{Message}} property or file if
		/// desired.
		///   It may be necessary to set the {{ContentType}}, {{ContentTypeAttr}},
		///   {{Boundary}}, or any of the {{MessageHeaders}} to properly encode the MIME message.
		/// </remarks>
		/// <exception cref="IPWorksException"/>
		public Task EncodeToString() {
			return EncodeToString(CancellationToken.None);
		}

		/// <summary>
		///   Encodes the {{Parts}} array into a MIME message, and places the result in the {{Message}} property. 
		/// </summary>
		/// <remarks>
		/// This method is only for special situations. Most of the time the {{MessageB}} property or {{EncodeToFile}} methods should be used to prevent
		/// problems with automatic character set conversion.
		/// Encoding takes the {{Parts}} array, encodes it into a MIME message, and puts the result into the {{Message}} property or file if
		/// desired.
		///   It may be necessary to set the {{ContentType}}, {{ContentTypeAttr}},
		///   {{Boundary}}, or any of the {{MessageHeaders}} to properly encode the MIME message.
		/// </remarks>
		/// <exception cref="IPWorksException"/>
		public async Task EncodeToString(CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("MIME");

			AsyncMimeEngine localObj = obj;
			if (localObj == null) {
				throw new ObjectDisposedException("MIME");
			}
			
			RTKCheck();

			// Same lock, token and release sequence as Config.
			bool __entered = await objLock.WaitForLockAsync(cancellationToken);
			if (__entered) objLock.AcquireKey();

			try {
				if (__entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.SaveMemoryAsync();
			} catch (MailException __ex) {
				CheckCancelException(__ex);
				throw new IPWorksException(__ex, "MIME"); 
			} finally {
				if (__entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(__entered);
			}
		}

		/// <summary>
		///   Reset the component to it's initial state.
		/// </summary>
		/// <remarks>
		///   Reset is used to reinitialize all properties to their default values, including all input properties that have been set.
		/// </remarks>
		/// <exception cref="IPWorksException"/>
		public Task Reset() {
			return Reset(CancellationToken.None);
		}

		/// <summary>
		///   Reset the component to it's initial state.
		/// </summary>
		/// <remarks>
		///   Reset is used to reinitialize all properties to their default values, including all input properties that have been set.
		/// </remarks>
		/// <exception cref="IPWorksException"/>
		public async Task Reset(CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("MIME");

			AsyncMimeEngine localObj = obj;
			if (localObj == null) {
				throw new ObjectDisposedException("MIME");
			}
			
			RTKCheck();

			// Same lock, token and release sequence as Config.
			bool __entered = await objLock.WaitForLockAsync(cancellationToken);
			if (__entered) objLock.AcquireKey();

			try {
				if (__entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.ResetAsync();
			} catch (MailException __ex) {
				CheckCancelException(__ex);
				throw new IPWorksException(__ex, "MIME"); 
			} finally {
				if (__entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(__entered);
			}
		}

		/// <summary>
		///   Resets the part's data.
		/// </summary>
		/// <remarks>
		///   ResetData is used to reset all part properties back to their default values.
		/// </remarks>
		/// <exception cref="IPWorksException"/>
		public Task ResetData() {
			return ResetData(CancellationToken.None);
		}

		/// <summary>
		///   Resets the part's data.
		/// </summary>
		/// <remarks>
		///   ResetData is used to reset all part properties back to their default values.
		/// </remarks>
		/// <exception cref="IPWorksException"/>
		public async Task ResetData(CancellationToken cancellationToken) {
			if (disposed)
				throw new ObjectDisposedException("MIME");

			AsyncMimeEngine localObj = obj;
			if (localObj == null) {
				throw new ObjectDisposedException("MIME");
			}
			
			RTKCheck();

			// Same lock, token and release sequence as Config.
			bool __entered = await objLock.WaitForLockAsync(cancellationToken);
			if (__entered) objLock.AcquireKey();

			try {
				if (__entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.ClearAsync();
			} catch (MailException __ex) {
				CheckCancelException(__ex);
				throw new IPWorksException(__ex, "MIME"); 
			} finally {
				if (__entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(__entered);
			}
		}

		/// <summary>
		///   Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		/// <remarks>
		///   This property allows asynchronous callers to synchronize their operations. Only one caller may enter the component at a time, other callers will wait until the component is free.
		/// 
		///   By setting SyncRoot to a common object in multiple objects, the objects will be synchronized.
		/// </remarks>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public object SyncRoot {
			// Unlike the methods, this accessor has no disposed check and no locking.
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}

		protected override void Dispose(bool disposing) {
			try {
				// MyDispose runs first. disposed becomes true only if it returns normally; if it
				// throws, disposed stays false.
				MyDispose();
				
				if (!disposed) {
					disposed = true;
				}
			} finally {
				// Runs in finally, so the base class cleanup always happens, even when MyDispose
				// throws.
				base.Dispose(disposing);
			}
		}

		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				// lob is cleared so a second Dispose does not release the license again.
				lob = null;
			}

			// Clean-up and destroy object here.
			if (obj != null) {
				obj.Dispose();
			}			
		}
	}
}
