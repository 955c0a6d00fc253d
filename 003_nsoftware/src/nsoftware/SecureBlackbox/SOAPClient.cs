/*
 * Exposes a SOAP client as a designer-friendly component by wrapping one Core.SoapClient instance,
 * held in obj and created with default settings in the constructor. Nearly every property forwards
 * to a get/set pair on that object and turns Core.SecureBlackboxErrorBase into a public exception
 * type. The action methods first run a one-time runtime key check guarded by rtk_pass, then
 * delegate to obj. The public Fire methods pack their arguments into event-args objects, raise the
 * matching event, report handler exceptions through OnError and obj.SetError, and copy changed
 * values back through one-element arrays. The two Async methods share asyncMethodName, so only one
 * of them can be running at a time.
 */
using System;
using System.ComponentModel;


namespace nsoftware.SecureBlackbox
{
/// <summary>
/// Implementing the three Core event interfaces lets this instance be passed as the first argument
/// of the Core.SoapClient constructor, together with its own lock object.
/// </summary>
public class SOAPClient
	 : IDisposable, Core.IAttachmentEvents, Core.IHttpClientEvents, Core.ISupercoreEvents
	{
		/// <summary>
		/// The wrapped core object. Apart from the runtime-key fields and the NodeID branch of
		/// Config, state reads and writes go through it. MyDispose disposes it. If a core error is
		/// thrown during construction, it may still be null.
		/// </summary>
		private Core.SoapClient obj;
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// A fresh lock object per instance, handed to the core constructor. No other member of
		/// this class reads it afterwards; SyncRoot goes through obj's context accessors instead.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Static and initially null. GetHttpContext returns it when it is non-null, and otherwise
		/// falls back to GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// The runtime key string. Null means none is set yet. The constructor stores a
		/// caller-supplied key here, the RuntimeLicense getter fills it lazily from
		/// RuntimeKeyStore, and the setter's "-" value clears it back to null.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Once true, the action methods skip CheckRuntimeKey. It becomes true in the constructor
		/// on the feature-flag path or when a key is passed, or after the first check in an action
		/// method completes without throwing.
		/// </summary>
		private bool rtk_pass;
		/// <summary>
		/// Disposed and set to null in MyDispose when non-null, before obj is disposed.
		/// </summary>
		private System.ComponentModel.License lob;
		private static object GetHttpContextBase()
		{
			return null;
		}

		/// <summary>
		/// Returns httpCtx when set, otherwise whatever GetHttpContextBase yields, which is null
		/// here. Any exception raised while resolving the context is swallowed and turned into
		/// null.
		/// </summary>
		private static object GetHttpContext()
		{
			try
			{
				return httpCtx ?? GetHttpContextBase();
			}
			catch
			{
				return null;
			}
		}
		/// <summary>
		/// Empty while no async send is running. It holds the running method's name, which is also
		/// used in the busy error message. Both Async methods read and write it, and the task's
		/// finally block resets it to empty.
		/// </summary>
		private string asyncMethodName = "";

		/// <summary>
		/// All shorter constructors chain to the (container, rtk) overload, passing null for
		/// whatever they omit.
		/// </summary>
		public SOAPClient() : this(null, null) {}

		public SOAPClient(string rtk) : this(null, rtk) {}

		public SOAPClient(IContainer container) : this(container, null) {}

		public SOAPClient(IContainer container, string rtk)
		{
			// A null container skips registration entirely. Otherwise a ContainerHandle wrapping
			// this instance is added to the container.
			if (container != null)
				container.Add(new ContainerHandle(this));

			// Runs before the try block, so any exception from connecting propagates out of the
			// constructor before obj exists.
			Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
			// Only core errors are swallowed here. If Core.SoapClient creation or any default
			// setter throws one, the remaining setters are skipped and obj may be null or partly
			// configured. Other exception types still escape the constructor.
			try
			{
				syncObj = new object();
				this.obj = new Core.SoapClient(this, syncObj);
				// The string defaults, AuthFlags 0 and Dirty false line up with the DefaultValue
				// attributes of the public properties that forward to these setters.
				// KeepAlivePolicy and SoapVersion get a raw 0, which their getters cast back to
				// the enum types.
				obj.SetAttachmentFileName("");
				obj.SetAuthFlags(0);
				obj.SetCharset("");
				obj.SetDirty(false);
				obj.SetInputFileName("");
				obj.SetKeepAlivePolicy(0);
				obj.SetContentType("");
				obj.SetRequestElementName("");
				obj.SetRequestNamespace("");
				obj.SetMultipartBoundary("");
				obj.SetOutputFileName("");
				obj.SetSoapAction("");
				obj.SetSoapVersion(0);
			}
			catch (Core.SecureBlackboxErrorBase) { }

			// When the feature flag reports support, the key check is bypassed. rtk_pass is set
			// and rtk stays null, and the early return skips the rtk branch below.
			if (Core.FeatureFlags.IsSupported())
			{
				this.rtk_pass = true;
				return;
			}

			// A supplied key is stored and checked immediately. CheckRuntimeKey sits outside any
			// try, so a failing check makes the constructor throw. If rtk is null and the flag is
			// unsupported, rtk_pass stays false and the first action method performs the check
			// instead.
			if (rtk != null)
			{
				this.rtk = rtk;
				Core.RuntimeKeyStore.CheckRuntimeKey(925, typeof(SOAPClient), rtk);
				this.rtk_pass = true;
				// The endpoint receives the key only after the check has returned. A key that
				// fails the check is never forwarded.
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				return;
			}
		}

		/// <summary>
		/// Called only from Dispose(true). lob is released before obj, and each is touched only
		/// when non-null.
		/// </summary>
		private void MyDispose()
		{

			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}

			if (obj != null)
				obj.Dispose();
		}

		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("SOAPClient")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense
		{
			// Lazy getter. A cached non-empty rtk is returned at once; otherwise the key is loaded
			// from RuntimeKeyStore. Example: rtk is null and the load throws, so the catch leaves
			// rtk null and the getter returns "". If a non-empty key loads, it is cached and
			// pushed to the endpoint.
			get
			{
				if (rtk != null && rtk.Length > 0)
					return rtk;
				try
				{
					// Passed by ref to satisfy LoadRuntimeKey's signature. Its updated value is
					// not read afterwards.
					int pid = 0;
					rtk = Core.RuntimeKeyStore.LoadRuntimeKey(925, typeof(SOAPClient), ref pid);
				}
				catch (Exception) { }
				if (!string.IsNullOrEmpty(rtk))
				{
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
				// Converts a null key into "", so callers of the getter never receive null.
				if (rtk != null)
					return rtk;
				return "";
			}
			set
			{
				// "-" acts as a clear command: rtk becomes null and the endpoint is given an empty
				// key. Null or empty values fall through both branches, leaving the current key
				// unchanged. Neither path touches rtk_pass, so a check already passed stays
				// passed.
				if (value == "-")
				{
					rtk = null;
					Neo.NeoOuterLayerEndpoint.SetRtk("");
					return;
				}
				if (value != null && value.Length > 0)
				{
					rtk = value;
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
			}
		}

		/// <summary>
		/// The standard disposable pattern: only the disposing=true path releases anything, and
		/// that path always goes through MyDispose.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				MyDispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			// Called after Dispose(true) so the runtime skips finalization for this object once
			// managed cleanup has run.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Each delegate takes this component as sender plus a dedicated event-args type. The two
		/// Completed delegates share SOAPClientAsyncCompletedEventArgs.
		/// </summary>
		public delegate void OnBeforeReceiveAttachmentHandler(object sender, SOAPClientBeforeReceiveAttachmentEventArgs e);
		public delegate void OnBeforeSendAttachmentHandler(object sender, SOAPClientBeforeSendAttachmentEventArgs e);
		public delegate void OnCookieHandler(object sender, SOAPClientCookieEventArgs e);
		public delegate void OnDocumentBeginHandler(object sender, SOAPClientDocumentBeginEventArgs e);
		public delegate void OnDocumentEndHandler(object sender, SOAPClientDocumentEndEventArgs e);
		public delegate void OnErrorHandler(object sender, SOAPClientErrorEventArgs e);
		public delegate void OnExternalSignHandler(object sender, SOAPClientExternalSignEventArgs e);
		public delegate void OnHeadersPreparedHandler(object sender, SOAPClientHeadersPreparedEventArgs e);
		public delegate void OnHeadersReceivedHandler(object sender, SOAPClientHeadersReceivedEventArgs e);
		public delegate void OnNotificationHandler(object sender, SOAPClientNotificationEventArgs e);
		public delegate void OnProgressHandler(object sender, SOAPClientProgressEventArgs e);
		public delegate void OnRedirectionHandler(object sender, SOAPClientRedirectionEventArgs e);
		public delegate void OnSendMessageCompletedHandler(object sender, SOAPClientAsyncCompletedEventArgs e);
		public delegate void OnSendMessageWithAttachmentsCompletedHandler(object sender, SOAPClientAsyncCompletedEventArgs e);
		public delegate void OnSupercoreInterceptHandler(object sender, SOAPClientSupercoreInterceptEventArgs e);
		public delegate void OnTLSCertNeededHandler(object sender, SOAPClientTLSCertNeededEventArgs e);
		public delegate void OnTLSCertValidateHandler(object sender, SOAPClientTLSCertValidateEventArgs e);
		public delegate void OnTLSEstablishedHandler(object sender, SOAPClientTLSEstablishedEventArgs e);
		public delegate void OnTLSHandshakeHandler(object sender, SOAPClientTLSHandshakeEventArgs e);
		public delegate void OnTLSPSKHandler(object sender, SOAPClientTLSPSKEventArgs e);
		public delegate void OnTLSShutdownHandler(object sender, SOAPClientTLSShutdownEventArgs e);

		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		[Description("Marks the start of receiving an attachment.")]
		public event OnBeforeReceiveAttachmentHandler OnBeforeReceiveAttachment;
		[Description("Marks the start of sending an attachment.")]
		public event OnBeforeSendAttachmentHandler OnBeforeSendAttachment;
		[Description("Fired to report a received cookie.")]
		public event OnCookieHandler OnCookie;
		[Description("Marks the start of the incoming HTML document or file.")]
		public event OnDocumentBeginHandler OnDocumentBegin;
		[Description("Marks the successful receipt of the incoming HTML document or file.")]
		public event OnDocumentEndHandler OnDocumentEnd;
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;
		[Description("Fires when the request headers have been formed and are about to be sent to the server.")]
		public event OnHeadersPreparedHandler OnHeadersPrepared;
		[Description("Fires when the HTTP response headers have just been received from the server.")]
		public event OnHeadersReceivedHandler OnHeadersReceived;
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		[Description("Fires periodically during the data transfer.")]
		public event OnProgressHandler OnProgress;
		[Description("Fires when the server suggests a redirect.")]
		public event OnRedirectionHandler OnRedirection;
		/// <summary>
		/// SendMessageCompleted is raised from the SendMessageAsync task. Whether any handler is
		/// attached decides if a core error becomes a faulted task or an error code inside the
		/// event args.
		/// </summary>
		public event OnSendMessageCompletedHandler SendMessageCompleted;
		/// <summary>
		/// Plays the same role for SendMessageWithAttachmentsAsync that SendMessageCompleted plays
		/// for SendMessageAsync.
		/// </summary>
		public event OnSendMessageWithAttachmentsCompletedHandler SendMessageWithAttachmentsCompleted;
		[Description("Fires when a remote TLS party requests a client certificate.")]
		public event OnTLSCertNeededHandler OnTLSCertNeeded;
		[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;
		[Description("Fires when a TLS handshake with Host successfully completes.")]
		public event OnTLSEstablishedHandler OnTLSEstablished;
		[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
		public event OnTLSHandshakeHandler OnTLSHandshake;
		[Description("Notifies the application about the PSK key exchange.")]
		public event OnTLSPSKHandler OnTLSPSK;
		[Description("Reports the graceful closure of a TLS connection.")]
		public event OnTLSShutdownHandler OnTLSShutdown;
		/// <summary>
		/// Every Fire method follows this shape. With no subscriber, it builds no args and does
		/// nothing. Otherwise it builds args, sets Charset from obj.GetName(), and invokes the
		/// event. A handler exception is wrapped with error code -1 and a message naming the event,
		/// passed to OnError if attached, and then stored with obj.SetError. It is not rethrown to
		/// the caller.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj)
		{
			if (OnSupercoreIntercept != null)
			{
				SOAPClientSupercoreInterceptEventArgs e = new SOAPClientSupercoreInterceptEventArgs();
				 
				e.Charset = this.obj.GetName();

				// These args fields are filled directly because they are the raw operation id,
				// identifier and core object the subscriber inspects.
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;

				try
				{
					OnSupercoreIntercept(this, e);
				}
				catch (Exception ex)
				{
					// Wrapping keeps the handler's exception as the inner cause while giving it
					// the -1 code, so OnError and SetError receive the same code and description.
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					if (OnError != null)
					{
						SOAPClientErrorEventArgs errarg = new SOAPClientErrorEventArgs();
						errarg._ErrorCode = ex2.GetErrorCode();
						errarg._Description = ex2.GetDescription();
						OnError(this, errarg);
					}
					// SetError runs after OnError, so the error is recorded on the core object
					// whether or not an OnError subscriber exists.
					obj.SetError(ex2);
				}
			}
		}
		/// <summary>
		/// No inputs or outputs beyond the args object itself. It follows the common pattern
		/// described above FireSupercoreIntercept.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeReceiveAttachment()
		{
			if (OnBeforeReceiveAttachment != null)
			{
				SOAPClientBeforeReceiveAttachmentEventArgs e = new SOAPClientBeforeReceiveAttachmentEventArgs();
				 
				e.Charset = this.obj.GetName();

				try
				{
					OnBeforeReceiveAttachment(this, e);
				}
				catch (Exception ex)
				{
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the BeforeReceiveAttachment event handler: " + ex.Message);
					if (OnError != null)
					{
						SOAPClientErrorEventArgs errarg = new SOAPClientErrorEventArgs();
						errarg._ErrorCode = ex2.GetErrorCode();
						errarg._Description = ex2.GetDescription();
						OnError(this, errarg);
					}
					obj.SetError(ex2);
				}
			}
		}
		/// <summary>
		/// lastAttachment is a one-element in/out array. Only index 0 is read and written, so
		/// callers must pass an array of length at least 1.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeSendAttachment(bool[] lastAttachment)
		{
			if (OnBeforeSendAttachment != null)
			{
				SOAPClientBeforeSendAttachmentEventArgs e = new SOAPClientBeforeSendAttachmentEventArgs();
				 
				e.Charset = this.obj.GetName();

				e._LastAttachment = lastAttachment[0];

				try
				{
					OnBeforeSendAttachment(this, e);
				}
				catch (Exception ex)
				{
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the BeforeSendAttachment event handler: " + ex.Message);
					if (OnError != null)
					{
						SOAPClientErrorEventArgs errarg = new SOAPClientErrorEventArgs();
						errarg._ErrorCode = ex2.GetErrorCode();
						errarg._Description = ex2.GetDescription();
						OnError(this, errarg);
					}
					obj.SetError(ex2);
				}
				// The write-back sits outside the try, so it runs even when the handler threw. Any
				// change the handler made to LastAttachment before throwing is still returned.
				lastAttachment[0] = e._LastAttachment;
			}
		}
		/// <summary>
		/// The cookie text is passed in only; nothing is copied back from the args.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCookie(string cookieText)
		{
			if (OnCookie != null)
			{
				SOAPClientCookieEventArgs e = new SOAPClientCookieEventArgs();
				 
				e.Charset = this.obj.GetName();

				e._CookieText = cookieText;

				try
				{
					OnCookie(this, e);
				}
				catch (Exception ex)
				{
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Cookie event handler: " + ex.Message);
					if (OnError != null)
					{
						SOAPClientErrorEventArgs errarg = new SOAPClientErrorEventArgs();
						errarg._ErrorCode = ex2.GetErrorCode();
						errarg._Description = ex2.GetDescription();
						OnError(this, errarg);
					}
					obj.SetError(ex2);
				}
			}
		}
		/// <summary>
		/// No data besides Charset is set on the args. It follows the common dispatch and
		/// error-handling shape.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDocumentBegin()
		{
			if (OnDocumentBegin != null)
			{
				SOAPClientDocumentBeginEventArgs e = new SOAPClientDocumentBeginEventArgs();
				 
				e.Charset = this.obj.GetName();

				try
				{
					OnDocumentBegin(this, e);
				}
				catch (Exception ex)
				{
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the DocumentBegin event handler: " + ex.Message);
					if (OnError != null)
					{
						SOAPClientErrorEventArgs errarg = new SOAPClientErrorEventArgs();
						errarg._ErrorCode = ex2.GetErrorCode();
						errarg._Description = ex2.GetDescription();
						OnError(this, errarg);
					}
					obj.SetError(ex2);
				}
			}
		}
		/// <summary>
		/// Same shape as FireDocumentBegin, with no extra arguments.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDocumentEnd()
		{
			if (OnDocumentEnd != null)
			{
				SOAPClientDocumentEndEventArgs e = new SOAPClientDocumentEndEventArgs();
				 
				e.Charset = this.obj.GetName();

				try
				{
					OnDocumentEnd(this, e);
				}
				catch (Exception ex)
				{
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the DocumentEnd event handler: " + ex.Message);
					if (OnError != null)
					{
						SOAPClientErrorEventArgs errarg = new SOAPClientErrorEventArgs();
						errarg._ErrorCode = ex2.GetErrorCode();
						errarg._Description = ex2.GetDescription();
						OnError(this, errarg);
					}
					obj.SetError(ex2);
				}
			}
		}
		/// <summary>
		/// Unlike the other Fire methods, a throwing handler here is not routed back into OnError,
		/// which would re-enter the same handler. The wrapped exception goes only to obj.SetError.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			if (OnError != null)
			{
				SOAPClientErrorEventArgs e = new SOAPClientErrorEventArgs();
				 
				e.Charset = this.obj.GetName();

				e._ErrorCode = errorCode;
				e._Description = description;

				try
				{
					OnError(this, e);
				}
				catch (Exception ex)
				{
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.SetError(ex2);
				}
			}
		}
		/// <summary>
		/// signedData is a one-element in/out array. Index 0 seeds e._SignedData and receives the
		/// handler's result afterwards. Example: if the handler leaves SignedData untouched,
		/// signedData[0] ends up holding the value it started with.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
		{
			if (OnExternalSign != null)
			{
				SOAPClientExternalSignEventArgs e = new SOAPClientExternalSignEventArgs();
				 
				e.Charset = this.obj.GetName();

				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				e._SignedData = signedData[0];

				try
				{
					OnExternalSign(this, e);
				}
				catch (Exception ex)
				{
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
					if (OnError != null)
					{
						SOAPClientErrorEventArgs errarg = new SOAPClientErrorEventArgs();
						errarg._ErrorCode = ex2.GetErrorCode();
						errarg._Description = ex2.GetDescription();
						OnError(this, errarg);
					}
					obj.SetError(ex2);
				}
				// Copied back after the try/catch, so it also happens when the handler threw.
				signedData[0] = e._SignedData;
			}
		}
		/// <summary>
		/// No extra arguments. Subscribers see only Charset plus whatever the args type itself
		/// exposes.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeadersPrepared()
		{
			if (OnHeadersPrepared != null)
			{
				SOAPClientHeadersPreparedEventArgs e = new SOAPClientHeadersPreparedEventArgs();
				 
				e.Charset = this.obj.GetName();

				try
				{
					OnHeadersPrepared(this, e);
				}
				catch (Exception ex)
				{
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the HeadersPrepared event handler: " + ex.Message);
					if (OnError != null)
					{
						SOAPClientErrorEventArgs errarg = new SOAPClientErrorEventArgs();
						errarg._ErrorCode = ex2.GetErrorCode();
						errarg._Description = ex2.GetDescription();
						OnError(this, errarg);
					}
					obj.SetError(ex2);
				}
			}
		}
		/// <summary>
		/// Same shape as FireHeadersPrepared.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeadersReceived()
		{
			if (OnHeadersReceived != null)
			{
				SOAPClientHeadersReceivedEventArgs e = new SOAPClientHeadersReceivedEventArgs();
				 
				e.Charset = this.obj.GetName();

				try
				{
					OnHeadersReceived(this, e);
				}
				catch (Exception ex)
				{
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the HeadersReceived event handler: " + ex.Message);
					if (OnError != null)
					{
						SOAPClientErrorEventArgs errarg = new SOAPClientErrorEventArgs();
						errarg._ErrorCode = ex2.GetErrorCode();
						errarg._Description = ex2.GetDescription();
						OnError(this, errarg);
					}
					obj.SetError(ex2);
				}
			}
		}
		/// <summary>
		/// The event ID and parameter are passed in only; nothing is written back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam)
		{
			if (OnNotification != null)
			{
				SOAPClientNotificationEventArgs e = new SOAPClientNotificationEventArgs();
				 
				e.Charset = this.obj.GetName();

				e._EventID = eventID;
				e._EventParam = eventParam;

				try
				{
					OnNotification(this, e);
				}
				catch (Exception ex)
				{
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (OnError != null)
					{
						SOAPClientErrorEventArgs errarg = new SOAPClientErrorEventArgs();
						errarg._ErrorCode = ex2.GetErrorCode();
						errarg._Description = ex2.GetDescription();
						OnError(this, errarg);
					}
					obj.SetError(ex2);
				}
			}
		}
		/// <summary>
		/// cancel[0] seeds e._Cancel and is overwritten with the handler's value afterwards.
		/// Example: cancel[0] is false, the handler sets Cancel to true, so cancel[0] is true when
		/// this returns. total and current are passed as given, with no range check here.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireProgress(long total, long current, bool[] cancel)
		{
			if (OnProgress != null)
			{
				SOAPClientProgressEventArgs e = new SOAPClientProgressEventArgs();
				 
				e.Charset = this.obj.GetName();

				e._Total = total;
				e._Current = current;
				e._Cancel = cancel[0];

				try
				{
					OnProgress(this, e);
				}
				catch (Exception ex)
				{
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
					if (OnError != null)
					{
						SOAPClientErrorEventArgs errarg = new SOAPClientErrorEventArgs();
						errarg._ErrorCode = ex2.GetErrorCode();
						errarg._Description = ex2.GetDescription();
						OnError(this, errarg);
					}
					obj.SetError(ex2);
				}
				cancel[0] = e._Cancel;
			}
		}
		/// <summary>
		/// Two in/out values: newURL[0] and allowRedirection[0] are both seeded into the args and
		/// both copied back after the handler, even if it threw. oldURL is input only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRedirection(string oldURL, string[] newURL, bool[] allowRedirection)
		{
			if (OnRedirection != null)
			{
				SOAPClientRedirectionEventArgs e = new SOAPClientRedirectionEventArgs();
				 
				e.Charset = this.obj.GetName();

				e._OldURL = oldURL;
				e._NewURL = newURL[0];
				e._AllowRedirection = allowRedirection[0];

				try
				{
					OnRedirection(this, e);
				}
				catch (Exception ex)
				{
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Redirection event handler: " + ex.Message);
					if (OnError != null)
					{
						SOAPClientErrorEventArgs errarg = new SOAPClientErrorEventArgs();
						errarg._ErrorCode = ex2.GetErrorCode();
						errarg._Description = ex2.GetDescription();
						OnError(this, errarg);
					}
					obj.SetError(ex2);
				}
				newURL[0] = e._NewURL;
				allowRedirection[0] = e._AllowRedirection;
			}
		}
		/// <summary>
		/// Both host and CANames are inputs only. This method copies nothing back from the args.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertNeeded(string host, string CANames)
		{
			if (OnTLSCertNeeded != null)
			{
				SOAPClientTLSCertNeededEventArgs e = new SOAPClientTLSCertNeededEventArgs();
				 
				e.Charset = this.obj.GetName();

				e._Host = host;
				e._CANames = CANames;

				try
				{
					OnTLSCertNeeded(this, e);
				}
				catch (Exception ex)
				{
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message);
					if (OnError != null)
					{
						SOAPClientErrorEventArgs errarg = new SOAPClientErrorEventArgs();
						errarg._ErrorCode = ex2.GetErrorCode();
						errarg._Description = ex2.GetDescription();
						OnError(this, errarg);
					}
					obj.SetError(ex2);
				}
			}
		}
		/// <summary>
		/// accept[0] seeds e._Accept and receives the handler's decision. With no subscriber, the
		/// method returns before touching the array, so accept[0] keeps whatever value the caller
		/// put there.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept)
		{
			if (OnTLSCertValidate != null)
			{
				SOAPClientTLSCertValidateEventArgs e = new SOAPClientTLSCertValidateEventArgs();
				 
				e.Charset = this.obj.GetName();

				e._ServerHost = serverHost;
				e._ServerIP = serverIP;
				e._Accept = accept[0];

				try
				{
					OnTLSCertValidate(this, e);
				}
				catch (Exception ex)
				{
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
					if (OnError != null)
					{
						SOAPClientErrorEventArgs errarg = new SOAPClientErrorEventArgs();
						errarg._ErrorCode = ex2.GetErrorCode();
						errarg._Description = ex2.GetDescription();
						OnError(this, errarg);
					}
					obj.SetError(ex2);
				}
				accept[0] = e._Accept;
			}
		}
		/// <summary>
		/// abort[0] is the only value copied back. host, version, ciphersuite and connectionId are
		/// assigned to the args and are not read back afterwards.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort)
		{
			if (OnTLSEstablished != null)
			{
				SOAPClientTLSEstablishedEventArgs e = new SOAPClientTLSEstablishedEventArgs();
				 
				e.Charset = this.obj.GetName();

				e._Host = host;
				e._Version = version;
				e._Ciphersuite = ciphersuite;
				e._ConnectionId = connectionId;
				e._Abort = abort[0];

				try
				{
					OnTLSEstablished(this, e);
				}
				catch (Exception ex)
				{
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
					if (OnError != null)
					{
						SOAPClientErrorEventArgs errarg = new SOAPClientErrorEventArgs();
						errarg._ErrorCode = ex2.GetErrorCode();
						errarg._Description = ex2.GetDescription();
						OnError(this, errarg);
					}
					obj.SetError(ex2);
				}
				abort[0] = e._Abort;
			}
		}
		/// <summary>
		/// As in FireTLSEstablished, only abort[0] is seeded and written back. host is input only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(string host, bool[] abort)
		{
			if (OnTLSHandshake != null)
			{
				SOAPClientTLSHandshakeEventArgs e = new SOAPClientTLSHandshakeEventArgs();
				 
				e.Charset = this.obj.GetName();

				e._Host = host;
				e._Abort = abort[0];

				try
				{
					OnTLSHandshake(this, e);
				}
				catch (Exception ex)
				{
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
					if (OnError != null)
					{
						SOAPClientErrorEventArgs errarg = new SOAPClientErrorEventArgs();
						errarg._ErrorCode = ex2.GetErrorCode();
						errarg._Description = ex2.GetDescription();
						OnError(this, errarg);
					}
					obj.SetError(ex2);
				}
				abort[0] = e._Abort;
			}
		}
		/// <summary>
		/// Host and hint are inputs, and no array parameter exists here, so nothing flows back
		/// through this method's parameters.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSPSK(string host, string hint)
		{
			if (OnTLSPSK != null)
			{
				SOAPClientTLSPSKEventArgs e = new SOAPClientTLSPSKEventArgs();
				 
				e.Charset = this.obj.GetName();

				e._Host = host;
				e._Hint = hint;

				try
				{
					OnTLSPSK(this, e);
				}
				catch (Exception ex)
				{
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
					if (OnError != null)
					{
						SOAPClientErrorEventArgs errarg = new SOAPClientErrorEventArgs();
						errarg._ErrorCode = ex2.GetErrorCode();
						errarg._Description = ex2.GetDescription();
						OnError(this, errarg);
					}
					obj.SetError(ex2);
				}
			}
		}
		/// <summary>
		/// Host is the only input. Nothing is written back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(string host)
		{
			if (OnTLSShutdown != null)
			{
				SOAPClientTLSShutdownEventArgs e = new SOAPClientTLSShutdownEventArgs();
				 
				e.Charset = this.obj.GetName();

				e._Host = host;

				try
				{
					OnTLSShutdown(this, e);
				}
				catch (Exception ex)
				{
					Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
					if (OnError != null)
					{
						SOAPClientErrorEventArgs errarg = new SOAPClientErrorEventArgs();
						errarg._ErrorCode = ex2.GetErrorCode();
						errarg._Description = ex2.GetDescription();
						OnError(this, errarg);
					}
					obj.SetError(ex2);
				}
			}
		}
		/// <summary>
		/// Forwards to the core object's context accessors. This is independent of the private
		/// syncObj handed to the core at construction.
		/// </summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public object SyncRoot
		{
			get { return obj.GetContext(); }
			set { obj.SetContext(value); }
		}
		/// <summary>
		/// Each get wraps the core list in a new CertificateList(val, false, 0), and a null core
		/// list yields null. The setter casts the wrapper's underlying object back to
		/// Core.CertificateList2, and passing null clears the core list. Errors surface as
		/// SecureBlackboxException, not the SOAP-specific type.
		/// </summary>
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		[Description("The certificates that must be rejected as trust anchors.")]
		[Browsable(false)]
		[Category("SOAPClient")]
		public CertificateList BlockedCertificates
		{
			get
			{
				try
				{
					Core.CertificateList2 val = obj.GetBlockedCertificates();
					return val != null ? new CertificateList(val, false, 0) : null;
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetBlockedCertificates(((value != null) ? ((Core.CertificateList2)(value.GetUnderlyingObject() )) : null ));
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Read-only. Every read builds a fresh TLSConnectionInfo around the core's handshake info,
		/// or returns null when the core has none.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("SOAPClient")]
		[Description("Returns the details of the underlying network connection.")]
		[ReadOnly(true)]
		public TLSConnectionInfo ConnectionInfo
		{
			get
			{
				try
				{
					Core.ConnectionInfoCore val = obj.GetHandshakeInfo();
					return val != null ? new TLSConnectionInfo(val) : null;
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}

		/// <summary>
		/// ShouldSerialize&lt;Name&gt; methods are picked up by reflection in the component
		/// designer. Returning false keeps this read-only wrapper out of generated designer code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeConnectionInfo()
		{
			return false;
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("SOAPClient")]
		[Description("Provides access to external signing and DC parameters.")]
		[ReadOnly(true)]
		public ExternalCrypto ExternalCrypto
		{
			get
			{
				try
				{
					Core.ExternalCryptoSettings val = obj.GetSigningPolicy();
					return val != null ? new ExternalCrypto(val) : null;
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}

		/// <summary>
		/// Returns false for the same designer-serialization reason as
		/// ShouldSerializeConnectionInfo.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto()
		{
			return false;
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("SOAPClient")]
		[Description("Additional certificates for chain validation.")]
		[Browsable(false)]
		public CertificateList KnownCertificates
		{
			get
			{
				try
				{
					Core.CertificateList2 val = obj.GetKnownCertificates();
					return val != null ? new CertificateList(val, false, 0) : null;
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetKnownCertificates(((value != null) ? ((Core.CertificateList2)( value.GetUnderlyingObject() )) : null ));
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[Category("SOAPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Description("Additional CRLs for chain validation.")]
		public CRLList KnownCRLs
		{
			get
			{
				try
				{
					Core.CrlList val = obj.GetKnownCrls();
					return val != null ? new CRLList(val, false, 0) : null;
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetKnownCrls(((value != null) ? ((Core.CrlList)( value.GetUnderlyingObject() )) : null ));
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[Description("Additional OCSP responses for chain validation.")]
		[Category("SOAPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public OCSPResponseList KnownOCSPs
		{
			get
			{
				try
				{
					Core.OcspResponseList val = obj.GetKnownOcsps();
					return val != null ? new OCSPResponseList(val, false, 0) : null;
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetKnownOcsps(((value != null) ? ((Core.OcspResponseList)( value.GetUnderlyingObject() )) : null ));
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The proxy server settings.")]
		[ReadOnly(true)]
		[Browsable(true)]
		[Category("SOAPClient")]
		public ProxySettings Proxy
		{
			get
			{
				try
				{
					Core.ProxyOptions val = obj.GetProtocolSettings();
					return val != null ? new ProxySettings(val) : null;
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy()
		{
			return false;
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Contains HTTP request headers.")]
		[Category("SOAPClient")]
		[Browsable(false)]
		public StringNameValuePairList RequestHeaders
		{
			get
			{
				try
				{
					Core.StringNameValuePairCollection val = obj.GetPreparedHeaders();
					return val != null ? new StringNameValuePairList(val, false, 0) : null;
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[Category("SOAPClient")]
		[Description("Provides access to common HTTP request properties.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public HTTPRequestParameters RequestParameters
		{
			get
			{
				try
				{
					Core.RequestParameterStore val = obj.GetRequestHolder();
					return val != null ? new HTTPRequestParameters(val) : null;
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetRequestHolder((value != null) ? value.Unwrap() : null);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}

		/// <summary>
		/// Calls the getter, which builds a wrapper, so the result is true whenever the core has a
		/// request store. If the getter throws SecureBlackboxSOAPClientException, this method
		/// throws it too.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeRequestParameters()
		{
			return RequestParameters != null;
		}
		[Category("SOAPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Description("Contains the HTTP server's response headers.")]
		public StringNameValuePairList ResponseHeaders
		{
			// Built with the true flag, as TLSServerChain is, where the request-side and settable
			// lists pass false. Both read data received from the server.
			get
			{
				try
				{
					Core.StringNameValuePairCollection val = obj.GetReceivedHeaders();
					return val != null ? new StringNameValuePairList(val, true, 0) : null;
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[ReadOnly(true)]
		[Category("SOAPClient")]
		[Description("Contains the HTTP server's response parameters.")]
		public HTTPResponseParameters ResponseParameters
		{
			get
			{
				try
				{
					Core.HttpResponseAdapter val = obj.GetConnectionHolder();
					return val != null ? new HTTPResponseParameters(val) : null;
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeResponseParameters()
		{
			return false;
		}
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("SOAPClient")]
		[Description("Manages network connection settings.")]
		public SocketSettings SocketSettings
		{
			get
			{
				try
				{
					Core.SocketSettingsStore val = obj.GetSocketSettings();
					return val != null ? new SocketSettings(val) : null;
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings()
		{
			return false;
		}
		[Browsable(false)]
		[Category("SOAPClient")]
		[Description("The TLS client certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList TLSClientChain
		{
			get
			{
				try
				{
					Core.CertificateList2 val = obj.GetClientChain();
					return val != null ? new CertificateList(val, false, 0) : null;
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetClientChain(((value != null) ? ((Core.CertificateList2)( value.GetUnderlyingObject() )) : null ));
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The TLS server's certificate chain.")]
		[Category("SOAPClient")]
		[Browsable(false)]
		public CertificateList TLSServerChain
		{
			get
			{
				try
				{
					Core.CertificateList2 val = obj.GetReceivedCertificates();
					return val != null ? new CertificateList(val, true, 0) : null;
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[Browsable(true)]
		[Category("SOAPClient")]
		[Description("Manages TLS layer settings.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TLSSettings TLSSettings
		{
			get
			{
				try
				{
					Core.TlsSettingsData val = obj.GetSessionSettings();
					return val != null ? new TLSSettings(val) : null;
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings()
		{
			return false;
		}
		[Browsable(false)]
		[Category("SOAPClient")]
		[Description("A list of trusted certificates for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList TrustedCertificates
		{
			get
			{
				try
				{
					Core.CertificateList2 val = obj.GetTrustedCertificates();
					return val != null ? new CertificateList(val, false, 0) : null;
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetTrustedCertificates(((value != null) ? ((Core.CertificateList2)( value.GetUnderlyingObject() )) : null ));
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[Browsable(false)]
		[Category("SOAPClient")]
		[Description("Use this property to pass an attachment to component in the byte array form.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] AttachmentBytes
		{
			get
			{
				try
				{
					return obj.GetAttachmentBytes();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
			set
			{
				try
				{
					// Clones the incoming array, so later edits by the caller do not reach the
					// core. The getter hands back the core's array without cloning here.
					obj.SetAttachmentBytes((value != null) ? ((byte[])(value.Clone())) : null);				
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[Category("SOAPClient")]
		[Description("Specifies the attachment file to be sent with the request.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string AttachmentFile
		{
			get
			{
				try
				{
					return obj.GetAttachmentFileName();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetAttachmentFileName(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[Category("SOAPClient")]
		[Description("A stream containing an attachment to be sent.")]
		[Browsable(false)]
		[DefaultValue((string)null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.IO.Stream AttachmentStream
		{
			get
			{
				try
				{
					return obj.GetAttachmentInputStream();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetAttachmentInputStream(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[DefaultValue(0)]
		[Category("SOAPClient")]
		[Description("Defines allowed HTTP authentication types.")]
		[Browsable(true)]
		public int AuthTypes
		{
			get
			{
				try
				{
					return obj.GetAuthFlags();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetAuthFlags(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[Category("SOAPClient")]
		[Description("Specifies SOAP message encoding.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string Encoding
		{
			get
			{
				try
				{
					return obj.GetCharset();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetCharset(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[Category("SOAPClient")]
		[Description("Specifies the entity that caused the fault.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string FaultActor
		{
			get
			{
				try
				{
					return obj.GetFaultActor();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[ReadOnly(true)]
		[Description("Specifies the error code.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue("")]
		[Category("SOAPClient")]
		public string FaultCode
		{
			get
			{
				try
				{
					return obj.GetFaultCode();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[ReadOnly(true)]
		[Browsable(false)]
		[Description("Contains application-specific error information.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("SOAPClient")]
		public string FaultDetail
		{
			get
			{
				try
				{
					return obj.GetFaultDetail();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[ReadOnly(true)]
		[Description("Specifies a human-readable description of the fault.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("SOAPClient")]
		public string FaultString
		{
			get
			{
				try
				{
					return obj.GetFaultString();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[Category("SOAPClient")]
		[Description("Reserved.")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool FIPSMode
		{
			get
			{
				try
				{
					return obj.GetDirty();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetDirty(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[Category("SOAPClient")]
		[Description("Use this property to pass the input to component in byte array form.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] InputBytes
		{
			get
			{
				try
				{
					return obj.GetInputBytes();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
			set
			{
				try
				{
					// Clones on set, as AttachmentBytes does, so the caller's array stays
					// independent of what the core holds.
					obj.SetInputBytes((value != null) ? ((byte[])(value.Clone())) : null);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[Description("A path to the file containing the SOAP message to be sent.")]
		[DefaultValue("")]
		[Category("SOAPClient")]
		[Browsable(true)]
		public string InputFile
		{
			get
			{
				try
				{
					return obj.GetInputFileName();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetInputFileName(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[Category("SOAPClient")]
		[Description("A stream containing the SOAP message to be sent.")]
		[Browsable(false)]
		[DefaultValue((string)null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.IO.Stream InputStream
		{
			get
			{
				try
				{
					return obj.GetInputStream();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetInputStream(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[Description("Defines the keep-alive handling policy.")]
		[DefaultValue(SOAPClientKeepAlivePolicies.ckapStandardDefined)]
		[Category("SOAPClient")]
		[Browsable(true)]
		public SOAPClientKeepAlivePolicies KeepAlivePolicy
		{
			get
			{
				try
				{
					return (SOAPClientKeepAlivePolicies)obj.GetKeepAlivePolicy();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetKeepAlivePolicy((int)value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[Category("SOAPClient")]
		[Description("Specifies the SOAP message MIME type.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string MimeType
		{
			get
			{
				try
				{
					return obj.GetContentType();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetContentType(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[Description("Specifies the SOAP operation name.")]
		[DefaultValue("")]
		[Browsable(true)]
		[Category("SOAPClient")]
		public string OperationName
		{
			get
			{
				try
				{
					return obj.GetRequestElementName();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetRequestElementName(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[Browsable(true)]
		[Category("SOAPClient")]
		[DefaultValue("")]
		[Description("Specifies the SOAP message operation namespace URI.")]
		public string OperationNamespaceURI
		{
			get
			{
				try
				{
					return obj.GetRequestNamespace();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetRequestNamespace(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[Category("SOAPClient")]
		[Description("Specifies the operation name of the response message.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string OperationResponseName
		{
			get
			{
				try
				{
					return obj.GetOperationName();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[ReadOnly(true)]
		[Description("Specifies the response SOAP message operation namespace URI.")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SOAPClient")]
		public string OperationResponseNamespaceURI
		{
			get
			{
				try
				{
					return obj.GetOperationNamespace();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[Category("SOAPClient")]
		[Description("Returns the text content of the response message.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string OperationResponseTextContent
		{
			get
			{
				try
				{
					return obj.GetOperationText();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(false)]
		[Category("SOAPClient")]
		[Description("Returns the XML content of the response SOAP message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OperationResponseXML
		{
			get
			{
				try
				{
					return obj.GetOperationXml();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SOAPClient")]
		[Description("Use this property to read the attachment received from the service.")]
		[ReadOnly(true)]
		public byte[] OutputAttachmentBytes
		{
			get
			{
				try
				{
					return obj.GetAttachmentResponseBytes();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[Browsable(true)]
		[Description("A path to a file where to save the attachment data.")]
		[DefaultValue("")]
		[Category("SOAPClient")]
		public string OutputAttachmentFile
		{
			get
			{
				try
				{
					return obj.GetMultipartBoundary();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetMultipartBoundary(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[Category("SOAPClient")]
		[Description("A stream to write the attachment data to.")]
		[DefaultValue((string)null)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.IO.Stream OutputAttachmentStream
		{
			get
			{
				try
				{
					return obj.GetMultipartOutputStream();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetMultipartOutputStream(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[Category("SOAPClient")]
		[Description("Use this property to read the output the component object has produced.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public byte[] OutputBytes
		{
			get
			{
				try
				{
					return obj.GetResponseBytes();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[Browsable(true)]
		[DefaultValue("")]
		[Description("A file where the response will be saved.")]
		[Category("SOAPClient")]
		public string OutputFile
		{
			get
			{
				try
				{
					return obj.GetOutputFileName();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetOutputFileName(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue((string)null)]
		[Category("SOAPClient")]
		[Description("A stream to write the response to.")]
		public System.IO.Stream OutputStream
		{
			get
			{
				try
				{
					return obj.GetOutputStream();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetOutputStream(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[Browsable(false)]
		[Category("SOAPClient")]
		[Description("Contains the Reason Phrase element of the server's response.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string ReasonPhrase
		{
			get
			{
				try
				{
					return obj.GetReasonPhrase();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[Browsable(true)]
		[Description("Specifies the SOAP action.")]
		[DefaultValue("")]
		[Category("SOAPClient")]
		public string SOAPAction
		{
			get
			{
				try
				{
					return obj.GetSoapAction();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetSoapAction(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[Browsable(true)]
		[Category("SOAPClient")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(SOAPClientSOAPResponseTypes.srtUnknown)]
		[Description("The type of the response.")]
		public SOAPClientSOAPResponseTypes SOAPResponseType
		{
			get
			{
				try
				{
					return (SOAPClientSOAPResponseTypes)obj.GetResponseType();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[Description("Specifies SOAP version.")]
		[DefaultValue(SOAPClientSOAPVersions.spvAuto)]
		[Browsable(true)]
		[Category("SOAPClient")]
		public SOAPClientSOAPVersions SOAPVersion
		{
			get
			{
				try
				{
					return (SOAPClientSOAPVersions)obj.GetSoapVersion();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetSoapVersion((int)(value));
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Contains the Status Code element of the server's response.")]
		[Browsable(false)]
		[DefaultValue(0)]
		[Category("SOAPClient")]
		public int StatusCode
		{
			get
			{
				try
				{
					return obj.GetStatusCode();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxSOAPClientException(ex);
				}
			}
		}
		/// <summary>
		/// Like every action method, it runs CheckRuntimeKey once and then remembers success in
		/// rtk_pass. rtk may still be null here. If the check throws, the exception escapes
		/// unwrapped and rtk_pass stays false, so the next call checks again.
		/// </summary>
		public string Config(string configurationString)
		{
			if (!rtk_pass)
			{
				Core.RuntimeKeyStore.CheckRuntimeKey(925, typeof(SOAPClient), rtk);
				rtk_pass = true;
			}

			// An exact, case-sensitive "NodeID" match is answered locally, without involving obj.
			// Any other string goes to the core's HandleConfig.
			if (configurationString == "NodeID")
			{
				return NodeInfo.NodeIdentity.GetNodeId();
			}
			try
			{
				return obj.HandleConfig(configurationString);
			}
			catch (Core.SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxSOAPClientException(ex);
			}
		}
		/// <summary>
		/// Passes both strings to the core unchanged, after the same one-time key check.
		/// </summary>
		public string DoAction(string actionID, string actionParams)
		{
			if (!rtk_pass)
			{
				Core.RuntimeKeyStore.CheckRuntimeKey(925, typeof(SOAPClient), rtk);
				rtk_pass = true;
			}

			try
			{
				return obj.DoAction(actionID, actionParams);
			}
			catch (Core.SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxSOAPClientException(ex);
			}
		}
		/// <summary>
		/// Delegates to the core Reset after the key check. Fields in this wrapper, including rtk
		/// and asyncMethodName, are left as they are.
		/// </summary>
		public void Reset()
		{
			if (!rtk_pass)
			{
				Core.RuntimeKeyStore.CheckRuntimeKey(925, typeof(SOAPClient), rtk);
				rtk_pass = true;
			}

			try
			{
				obj.Reset();
			}
			catch (Core.SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxSOAPClientException(ex);
			}
		}
		/// <summary>
		/// The synchronous send runs on the caller's thread. Core errors become
		/// SecureBlackboxSOAPClientException.
		/// </summary>
		public void SendMessage(string url)
		{
			if (!rtk_pass)
			{
				Core.RuntimeKeyStore.CheckRuntimeKey(925, typeof(SOAPClient), rtk);
				rtk_pass = true;
			}

			try
			{
				obj.SendMessage(url);
			}
			catch (Core.SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxSOAPClientException(ex);
			}
		}

		/// <summary>
		/// The key check and the busy check both run synchronously, before any task exists. A
		/// failed check or a concurrent call throws directly to the caller instead of returning a
		/// faulted task.
		/// </summary>
		public System.Threading.Tasks.Task SendMessageAsync(string url)
		{
			if (!rtk_pass)
			{
				Core.RuntimeKeyStore.CheckRuntimeKey(925, typeof(SOAPClient), rtk);
				rtk_pass = true;
			}

			// The check and the assignment below are separate steps, so the guard only blocks a
			// call made after the previous one has set asyncMethodName.
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new InvalidOperationException($"The previous call to '{asyncMethodName}' has not yet completed.");
			}
			// Set before the task starts. A second Async call made before this task's finally
			// block runs gets InvalidOperationException.
			asyncMethodName = "SendMessageAsync";
			// Task.Factory.StartNew queues the send on the current task scheduler. The lambda
			// captures url and this instance.
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				// Only SecureBlackboxErrorBase is caught here, and it is reported through the
				// completed event rather than thrown, unless no handler is attached. The returned task
				// then completes normally even when the send failed. Any other exception type skips the
				// catch, still runs the finally block, and faults the task.
				Core.SecureBlackboxErrorBase ex = null;
				try
				{
					obj.SendMessage(url);
				}
				catch (Core.SecureBlackboxErrorBase ex2)
				{
					ex = ex2;
					// Without a subscriber, the error is rethrown wrapped and faults the returned
					// task. With a subscriber, it is only remembered in ex for the completed
					// event.
					if (SendMessageCompleted == null) throw new SecureBlackboxSOAPClientException(ex2);
				}
				finally
				{
					// Cleared before the completed event fires, so a SendMessageCompleted handler
					// may start another Async call without hitting the busy check.
					asyncMethodName = "";
					if (SendMessageCompleted != null)
					{
						SOAPClientAsyncCompletedEventArgs e = new SOAPClientAsyncCompletedEventArgs();
						// On success, ex is null and the args keep their default error code and
						// description.
						if (ex != null)
						{
							e._ErrorCode = ex.GetErrorCode();
							e._Description = ex.GetDescription();
						}
						SendMessageCompleted(this, e);
					}
				}
			});
		}
		/// <summary>
		/// The same synchronous wrapper as SendMessage, passing primaryMessageId to the core
		/// unchanged.
		/// </summary>
		public void SendMessageWithAttachments(string url, string primaryMessageId)
		{
			if (!rtk_pass)
			{
				Core.RuntimeKeyStore.CheckRuntimeKey(925, typeof(SOAPClient), rtk);
				rtk_pass = true;
			}

			try
			{
				obj.SendMessageWithAttachments(url, primaryMessageId);
			}
			catch (Core.SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxSOAPClientException(ex);
			}
		}

		/// <summary>
		/// Mirrors SendMessageAsync, including the shared asyncMethodName guard, but calls
		/// SendMessageWithAttachments and reports through SendMessageWithAttachmentsCompleted.
		/// </summary>
		public System.Threading.Tasks.Task SendMessageWithAttachmentsAsync(string url, string primaryMessageId)
		{
			if (!rtk_pass)
			{
				Core.RuntimeKeyStore.CheckRuntimeKey(925, typeof(SOAPClient), rtk);
				rtk_pass = true;
			}

			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new InvalidOperationException($"The previous call to '{asyncMethodName}' has not yet completed.");
			}
			asyncMethodName = "SendMessageWithAttachmentsAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxErrorBase ex = null;
				try
				{
					obj.SendMessageWithAttachments(url, primaryMessageId);
				}
				catch (Core.SecureBlackboxErrorBase ex2)
				{
					ex = ex2;
					if (SendMessageWithAttachmentsCompleted == null) throw new SecureBlackboxSOAPClientException(ex2);
				}
				finally
				{
					// Reset before raising SendMessageWithAttachmentsCompleted, so its handler can
					// launch either Async method again.
					asyncMethodName = "";
					if (SendMessageWithAttachmentsCompleted != null)
					{
						SOAPClientAsyncCompletedEventArgs e = new SOAPClientAsyncCompletedEventArgs();
						if (ex != null)
						{
							e._ErrorCode = ex.GetErrorCode();
							e._Description = ex.GetDescription();
						}
						SendMessageWithAttachmentsCompleted(this, e);
					}
				}
			});
		}
	}
}
