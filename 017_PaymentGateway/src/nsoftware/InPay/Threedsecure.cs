/*
 * Wraps a ThreeDSecureEngine, held in obj, as a designer-aware component. Nearly every property
 * simply forwards its get or set to the engine, and engine errors of type ibp50gv are rethrown as
 * InPayThreedsecureException. The engine reports progress back through the explicit ibp50ch and
 * ibp50fl members. Those members build event-args objects and raise the public events, marshalling
 * the call through the InvokeThrough control when needed and passing handler failures back to the
 * engine with SetHandlerError. The constructor fills in engine defaults and then takes one of
 * three license paths, and the operation methods run a one-time runtime-key step guarded by
 * rtk_pass before they forward to the engine.
 */
using System;
using nsoftware;

namespace nsoftware.InPay {
	using nsoftware.core;
	using nsoftware.core.j2cs;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using System.Windows.Forms;

	#region Threedsecure Class
	/// <summary>
	///  Used for making transactions that require acquirer authentication.
	/// </summary>
	[LicenseProvider(typeof(ThreedsecureExtraValues))]
	[System.ComponentModel.DefaultEvent("OnSSLStatus")]
	public class Threedsecure : System.ComponentModel.Component, ibp50ch {
		/// <summary>
		/// Key passed to LicenseManager.LockContext and UnlockContext in the constructor. It is
		/// static, so every instance locks and unlocks the license context with the same object.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		#region Event handler types

		/// <summary>
		/// Each delegate pairs the sender, which is always this component, with its own args class.
		/// The callback members below fill those args from engine values and invoke the matching
		/// handler field.
		/// </summary>
		public delegate void OnCardRangeHandler(object sender, ThreedsecureCardRangeEventArgs e);
		public delegate void OnDataPacketInHandler(object sender, ThreedsecureDataPacketInEventArgs e);
		public delegate void OnDataPacketOutHandler(object sender, ThreedsecureDataPacketOutEventArgs e);
		public delegate void OnErrorHandler(object sender, ThreedsecureErrorEventArgs e);
		public delegate void OnSSLServerAuthenticationHandler(object sender, ThreedsecureSSLServerAuthenticationEventArgs e);
		public delegate void OnSSLStatusHandler(object sender, ThreedsecureSSLStatusEventArgs e);

		#endregion

		#region Member Variables And Constructors

		/// <summary>
		/// Engine that owns all protocol state. It is created in the constructor with this
		/// component as both arguments, and every property and operation method forwards to it.
		/// MyDispose disposes it only when it is non-null.
		/// </summary>
		internal ThreeDSecureEngine obj;
		/// <summary>
		/// Runtime key stored by the constructor or the RuntimeLicense setter; null means no key is
		/// held. It is passed to ibp50ml.a by the operation methods when their one-time step runs.
		/// </summary>
		private string rtk = null;
		/// <summary>
		/// Filled only when the constructor validates through LicenseManager.Validate and keeps the
		/// result. MyDispose disposes it and clears it to null.
		/// </summary>
		private System.ComponentModel.License license;

		/// <summary>
		/// Event handlers.
		/// </summary>
		private OnCardRangeHandler cardRangeHandler = null;
		private OnDataPacketInHandler dataPacketInHandler = null;
		private OnDataPacketOutHandler dataPacketOutHandler = null;
		/// <summary>
		/// Besides backing OnError, this field is also read directly by the other callback members,
		/// which raise OnError themselves when a user handler throws.
		/// </summary>
		private OnErrorHandler errorHandler = null;
		private OnSSLServerAuthenticationHandler sslServerAuthenticationHandler = null;
		private OnSSLStatusHandler sslStatusHandler = null;

		/// <summary>
		/// Backing field for InvokeThrough. When it is set and reports InvokeRequired, every event
		/// is raised with BeginInvoke on that control instead of on the engine's calling thread.
		/// </summary>
		private Control invoker;

		/// <summary>
		/// Returns null, so GetHttpContext also yields null, and the constructor's no-key path
		/// takes its first LicenseManager.Validate branch.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Any exception from GetHttpContextBase is swallowed and turned into null, so this call
		/// never throws into the constructor.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return GetHttpContextBase();
			} catch {
				return null;
			}
		}

		/// <summary>
		/// The three shorter constructors chain to the two-argument one, passing null for whichever
		/// of the container and the runtime key is not supplied.
		/// </summary>
		public Threedsecure() : this(null, null) {}
		public Threedsecure(string rtk) : this(null, rtk) {}
		public Threedsecure(System.ComponentModel.IContainer container) : this(container, null) {}

		/// <summary>
		/// False until the runtime-key step has run or was found unnecessary. Each operation method
		/// checks it, and on the first call after a false state it calls ibp50ml.a(26,
		/// typeof(Threedsecure), rtk) and sets it true, so that step runs at most once per
		/// instance.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// The component is added to the container first, so disposing the container also disposes
		/// this component. After that come engine creation, the default values and the license
		/// step, in that order.
		/// </summary>
		public  Threedsecure(System.ComponentModel.IContainer container, String rtk) {
			if (container != null) container.Add(this);
			// The engine receives this component twice. The explicit ibp50ch and ibp50fl members
			// of the component are how the engine reports card ranges, packets, SSL events and
			// errors back.
			try {obj = new ThreeDSecureEngine(this, this);
			obj.SetAuthenticationErrorURL("");
			obj.SetBrowserAcceptHeader("");
			obj.SetBrowserDeviceCategory("");
			obj.SetBrowserUserAgentHeader("");
			// These defaults ("01", "00", "840", "2", "000000" and a timeout of 30) match the
			// DefaultValue attributes on the matching properties. Because of that, a designer
			// treats a freshly created component as unchanged and does not serialize them.
			obj.SetCardExpMonth("01");
			obj.SetCardExpYear("00");
			obj.SetCardNumber("");
			obj.SetCurrencyCode("840");
			obj.SetCurrencyExponent("2");
			obj.SetDirectoryServerURL("");
			obj.SetEnrollmentErrorURL("");
			obj.SetExtension("");
			obj.SetMerchantBankId("000000");
			obj.SetMerchantCountryCode("840");
			obj.SetMerchantName("");
			obj.SetMerchantNumber("");
			obj.SetMerchantPassword("");
			obj.SetMerchantURL("");
			obj.SetMessageId("");
			// An empty array is stored rather than null, so RootCertificate starts out with a
			// zero-length value.
			obj.SetRootCertificate(new byte[] {});
			obj.SetSerialNumber("");
			obj.SetTimeout(30);
			obj.SetTransactionAmount("");
			obj.SetTransactionDate("");
			obj.SetTransactionDescription("");
			obj.SetTransactionDisplayAmount("");
			// An ibp50gv thrown anywhere in the block is swallowed. The setters after the failing
			// one are skipped, and construction still continues to the license step.
			obj.SetTransactionId("");} catch (ibp50gv) {}

			// When ibp50h5.a() is true, the flag is set immediately, and no key is stored or
			// checked here.
			if (ibp50h5.a()) {
				rtk_pass = true;
			} else
			if (rtk != null) {
				this.rtk = rtk;
				ibp50ml.a(26, typeof(Threedsecure), rtk);
				rtk_pass = true;
			}
			else {
				// With no key, validation runs through LicenseManager using the provider named in
				// the LicenseProvider attribute. Validate throws LicenseException if no license
				// can be granted. The return leaves rtk_pass false, so the first operation call
				// later runs the one-time step.
				if (GetHttpContext() == null || LicenseManager.CurrentContext.UsageMode != LicenseUsageMode.Runtime) {
					license = LicenseManager.Validate(typeof(Threedsecure), this);
					return;
				}
				// Locking on typeof(LicenseManager) serializes this block across instances. The
				// process-wide CurrentContext is swapped to an ibp50g3 and locked with
				// licenseManagerLock, then the type is validated with the result and any exception
				// discarded. The finally block unlocks first and only then restores the saved
				// context, because CurrentContext cannot be assigned while it is locked.
				lock(typeof(LicenseManager)) {
					LicenseContext context = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new ibp50g3();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(Threedsecure), this);
					} catch (Exception) {
					} finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = context;
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// The license is nulled after disposal, so a second Dispose call does not dispose it
		/// again. The engine is disposed but the field is left pointing at it.
		/// </summary>
		private void MyDispose() {
			if (license != null) {
				license.Dispose();
				license = null;
			}
			if (obj != null) obj.Dispose();
		}

		  /// <summary>
		  ///   Runtime license key (derived automatically from the development license).
		  /// </summary>
		  [Description("Runtime license key (derived automatically from the development license).")]
		  [Category("ThreeDSecure")]
		  [DefaultValue("")]
		  [Browsable(false)]
		  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		  public string RuntimeLicense {
			  get {
				  // When no key is held, the ref-length overload of ibp50ml.a is asked for one and
				  // the result is stored in rtk. Exceptions are swallowed, and a null result is
				  // reported as an empty string, so this getter never returns null.
				  if (rtk == null  || rtk.Length <= 0) {
				  try {
					int len = 0;
					rtk = ibp50ml.a(26, typeof(Threedsecure), ref len);
				  } catch (Exception) {
				  }
				  return rtk == null ? "" : rtk;
				  } else
				  return rtk;
			  }
			  // A null or empty value leaves the current key unchanged. The value "-" has length
			  // one, so it is first assigned and then immediately cleared to null. For example,
			  // setting "-" after "ABC" leaves rtk null, and the next get asks ibp50ml.a again.
			  set {
				  if (value != null && value.Length > 0)
					  rtk = value;
				  if (value == "-")
					  rtk = null;
			  }
		  }

		/// <summary>
		/// The finally block makes sure base.Dispose runs, which removes the component from its
		/// container and raises Disposed, even if releasing the license or the engine throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

		
		///<summary>
		/// Information about the component. Click to visit the product web page.
		///</summary>
		[DefaultValue("E-Payment Integrator V5 - www.nsoftware.com")]
		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutThreedsecureTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About {
			// The getter returns a fixed build string, and the empty setter discards anything
			// assigned, so the value can never change.
			get {
				return "E-Payment Integrator V5 [Build 4415]";
			}
			set { }
		}

		/// <summary>
		/// Fired when the response to a card range request is received.
		/// </summary>
		[Description("Fired when the response to a card range request is received.")]
		public event OnCardRangeHandler OnCardRange {
			// MethodImplOptions.Synchronized locks on the instance around add and remove. This
			// stops concurrent subscribe and unsubscribe calls from losing an update to the
			// delegate field. The same pattern is used for every event below.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { cardRangeHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { cardRangeHandler -= value; }
		}

		/// <summary>
		/// Fired when receiving a data packet from the server.
		/// </summary>
		[Description("Fired when receiving a data packet from the server.")]
		public event OnDataPacketInHandler OnDataPacketIn {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { dataPacketInHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { dataPacketInHandler -= value; }
		}

		/// <summary>
		/// Fired when sending a data packet to the server.
		/// </summary>
		[Description("Fired when sending a data packet to the server.")]
		public event OnDataPacketOutHandler OnDataPacketOut {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { dataPacketOutHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { dataPacketOutHandler -= value; }
		}

		/// <summary>
		/// Information about errors during data delivery.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { errorHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { errorHandler -= value; }
		}

		/// <summary>
		/// Fired after the server presents its certificate to the client.
		/// </summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { sslServerAuthenticationHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { sslServerAuthenticationHandler -= value; }
		}

		/// <summary>
		/// Shows the progress of the secure connection.
		/// </summary>
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { sslStatusHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { sslStatusHandler -= value; }
		}


		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable (true)]
		public Control InvokeThrough {
			// Setting null turns marshalling off, so events are raised directly on whatever thread
			// the engine calls back on.
			get {
				return invoker;
			}
			set {
				invoker = value;
			}
		}

		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public Object SyncRoot {
			// Both directions go to the engine. The setter reaches SetSyncRoot through the engine
			// viewed as ibp50h5.
			get { return obj.GetSyncRoot(); }
			set { ((ibp50h5)obj).SetSyncRoot(value); }
		}


		/// <summary>
		/// Raises OnCardRange only when a handler is attached, with the three range strings copied
		/// into the args. If InvokeThrough needs marshalling, the handler is queued with
		/// BeginInvoke under lock(this), and ibp50jb.a(this, 10) is polled until the call
		/// completes. EndInvoke then rethrows any handler exception on this thread, so it reaches
		/// the catch. For example, a handler throwing with message "x" produces an ibp50gv built
		/// with -1 and "External application error: x".
		/// </summary>
		void ibp50ch.a(String rangeStart, String rangeEnd, String rangeAction) {
			if (cardRangeHandler != null) {
				ThreedsecureCardRangeEventArgs e = new ThreedsecureCardRangeEventArgs();
				e._RangeStart = rangeStart;
				e._RangeEnd = rangeEnd;
				e._RangeAction = rangeAction;
				try {
					if (invoker != null && (invoker.InvokeRequired)) {
						lock (this) {
							IAsyncResult result;
							result = invoker.BeginInvoke(cardRangeHandler, new object[] {this, e});
							while (!result.IsCompleted) ibp50jb.a(this, 10);
							invoker.EndInvoke(result);
						}
					}
					else cardRangeHandler(this, e);
				} catch (Exception exc) {
					// OnError is raised here directly on the current thread, not through the
					// invoker. SetHandlerError is called whether or not an error handler exists,
					// so the engine always learns of the failure.
					ibp50gv exc3 = new ibp50gv(exc, -1, "External application error: " + exc.Message);
					if (errorHandler != null) {
						ThreedsecureErrorEventArgs er = new ThreedsecureErrorEventArgs();
						er._ErrorCode = exc3.a();
						er._Description = exc3.b();
						errorHandler(this, er);
					}
					obj.SetHandlerError(exc3);
				}
			} 
		}

		/// <summary>
		/// Same raise-and-report sequence as the card range callback. The incoming packet array is
		/// assigned to the args by reference, so a handler that changes its bytes changes the array
		/// the engine passed in.
		/// </summary>
		void ibp50ch.a(byte[] dataPacket) {
			if (dataPacketInHandler != null) {
				ThreedsecureDataPacketInEventArgs e = new ThreedsecureDataPacketInEventArgs();
				e._DataPacketB = dataPacket;
				try {
					if (invoker != null && (invoker.InvokeRequired)) {
						lock (this) {
							IAsyncResult result;
							result = invoker.BeginInvoke(dataPacketInHandler, new object[] {this, e});
							while (!result.IsCompleted) ibp50jb.a(this, 10);
							invoker.EndInvoke(result);
						}
					}
					else dataPacketInHandler(this, e);
				} catch (Exception exc) {
					ibp50gv exc3 = new ibp50gv(exc, -1, "External application error: " + exc.Message);
					if (errorHandler != null) {
						ThreedsecureErrorEventArgs er = new ThreedsecureErrorEventArgs();
						er._ErrorCode = exc3.a();
						er._Description = exc3.b();
						errorHandler(this, er);
					}
					obj.SetHandlerError(exc3);
				}
			} 
		}

		/// <summary>
		/// Mirror of the incoming-packet callback for packets sent to the server, with the same
		/// marshalling and the same error reporting through OnError and SetHandlerError.
		/// </summary>
		void ibp50ch.b(byte[] dataPacket) {
			if (dataPacketOutHandler != null) {
				ThreedsecureDataPacketOutEventArgs e = new ThreedsecureDataPacketOutEventArgs();
				e._DataPacketB = dataPacket;
				try {
					if (invoker != null && (invoker.InvokeRequired)) {
						lock (this) {
							IAsyncResult result;
							result = invoker.BeginInvoke(dataPacketOutHandler, new object[] {this, e});
							while (!result.IsCompleted) ibp50jb.a(this, 10);
							invoker.EndInvoke(result);
						}
					}
					else dataPacketOutHandler(this, e);
				} catch (Exception exc) {
					ibp50gv exc3 = new ibp50gv(exc, -1, "External application error: " + exc.Message);
					if (errorHandler != null) {
						ThreedsecureErrorEventArgs er = new ThreedsecureErrorEventArgs();
						er._ErrorCode = exc3.a();
						er._Description = exc3.b();
						errorHandler(this, er);
					}
					obj.SetHandlerError(exc3);
				}
			} 
		}
		/// <summary>
		/// Raises OnError with the given code and description, and does nothing when no handler is
		/// attached. If the error handler itself throws, the failure goes only to SetHandlerError
		/// and OnError is not raised again, so a failing error handler is not called back for its
		/// own exception.
		/// </summary>
		private void FireError(int errorCode, String description) {
			if (errorHandler != null) {
				ThreedsecureErrorEventArgs e = new ThreedsecureErrorEventArgs();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null && (invoker.InvokeRequired)) {
						lock (this) {
							IAsyncResult result;
							result = invoker.BeginInvoke(errorHandler, new object[] {this, e});
							while (!result.IsCompleted) ibp50jb.a(this, 10);
							invoker.EndInvoke(result);
						}
					}
					else errorHandler(this, e);
				} catch (Exception exc) {
					ibp50gv exc3 = new ibp50gv(exc, -1, "External application error: " + exc.Message);
					obj.SetHandlerError(exc3);
				}
			} 
		}

		/// <summary>
		/// The accept parameter is a one-element array that works as an in-out flag. The args start
		/// from accept[0], the handler may change Accept, and the result is written back after the
		/// handler runs. For example, the engine passes {false}, a handler sets Accept to true, and
		/// accept[0] becomes true. With no handler attached, the array is left untouched.
		/// </summary>
		void ibp50fl.t(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (sslServerAuthenticationHandler != null) {
				ThreedsecureSSLServerAuthenticationEventArgs e = new ThreedsecureSSLServerAuthenticationEventArgs();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock (this) {
							IAsyncResult result;
							result = invoker.BeginInvoke(sslServerAuthenticationHandler, new object[] {this, e});
							while (!result.IsCompleted) ibp50jb.a(this, 10);
							invoker.EndInvoke(result);
						}
					}
					else sslServerAuthenticationHandler(this, e);
				} catch (Exception exc) {
					ibp50gv exc3 = new ibp50gv(exc, -1, "External application error: " + exc.Message);
					if (errorHandler != null) {
						ThreedsecureErrorEventArgs er = new ThreedsecureErrorEventArgs();
						er._ErrorCode = exc3.a();
						er._Description = exc3.b();
						errorHandler(this, er);
					}
					obj.SetHandlerError(exc3);
				}
				// The write-back happens after the try block, so it also runs when the handler
				// threw. Whatever Accept held at the moment of the throw is what gets returned to
				// the engine.
				accept[0] = e._Accept;
			} 
		}

		/// <summary>
		/// Raises OnSSLStatus with the engine's progress message, using the same marshalling and
		/// the same failure reporting as the other callbacks.
		/// </summary>
		void ibp50fl.b7(String message) {
			if (sslStatusHandler != null) {
				ThreedsecureSSLStatusEventArgs e = new ThreedsecureSSLStatusEventArgs();
				e._Message = message;
				try {
					if (invoker != null && (invoker.InvokeRequired)) {
						lock (this) {
							IAsyncResult result;
							result = invoker.BeginInvoke(sslStatusHandler, new object[] {this, e});
							while (!result.IsCompleted) ibp50jb.a(this, 10);
							invoker.EndInvoke(result);
						}
					}
					else sslStatusHandler(this, e);
				} catch (Exception exc) {
					ibp50gv exc3 = new ibp50gv(exc, -1, "External application error: " + exc.Message);
					if (errorHandler != null) {
						ThreedsecureErrorEventArgs er = new ThreedsecureErrorEventArgs();
						er._ErrorCode = exc3.a();
						er._Description = exc3.b();
						errorHandler(this, er);
					}
					obj.SetHandlerError(exc3);
				}
			} 
			
		}

		///<summary>
		///A collection of card ranges to be added to or removed from the cache.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("A collection of card ranges to be added to or removed from the cache.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		public CardRangeList CardRanges {
			get {
				// Each read builds a new CardRangeList around the engine's collection, so two
				// reads return different wrapper objects.
				return new CardRangeList(obj.GetCardRanges(), true);
			}
		}

		///<summary>
		///A set of properties related to proxy access.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("A set of properties related to proxy access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Proxy Proxy {
			get {
				// A new Proxy wrapper is built on each read, or null when the engine holds none.
				// The setter unwraps the value, or passes null, and rethrows engine errors as
				// InPayThreedsecureException.
				ibp50u m = obj.GetProxy();
				return m == null ? null : new Proxy(m);
			}
			set {
				try { obj.SetProxy(value == null ? null : value.Unwrap()); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}
		/// <summary>
		/// The designer finds ShouldSerialize methods by name through reflection. This one asks for
		/// the proxy to be persisted only when the engine currently holds one.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() { return Proxy == null ? false : true; }

		///<summary>
		///Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Certificate SSLAcceptServerCert {
			get {
				ibp50jz m = obj.GetSSLAcceptServerCert();
				return m == null ? null : new Certificate(m);
			}
			set {
				try { obj.SetSSLAcceptServerCert(value == null ? null : value.Unwrap()); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}
		/// <summary>
		/// Persists SSLAcceptServerCert only when it is non-null. Each read of the property builds
		/// a new Certificate wrapper from the engine's value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert == null ? false : true; }

		///<summary>
		///The certificate to be used during SSL negotiation.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("The certificate to be used during SSL negotiation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Certificate SSLCert {
			get {
				ibp50jz m = obj.GetSSLCert();
				return m == null ? null : new Certificate(m);
			}
			set {
				try { obj.SetSSLCert(value == null ? null : value.Unwrap()); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}
		/// <summary>
		/// Same null test for SSLCert, so an unset client certificate is left out of
		/// designer-generated code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() { return SSLCert == null ? false : true; }

		///<summary>
		///The server certificate for the last established connection.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("The server certificate for the last established connection.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Certificate SSLServerCert {
			get {
				ibp50jz m = obj.GetSSLServerCert();
				return m == null ? null : new Certificate(m);
			}
		}
		/// <summary>
		/// Always returns false. The server certificate is read-only and is filled by the engine
		/// during a connection, so it is never persisted.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() { return false; }
		///<summary>
		///Fully qualified URL of an Access Control Server.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Fully qualified URL of an Access Control Server.")]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public String ACSURL {
			get {
				// Read-only and hidden from the designer. This and the other result properties
				// that follow only report what the engine holds after an operation and cannot be
				// set here.
				return obj.GetACSURL();
			}
		}

		///<summary>
		///Cardholder Authentication Verification Value.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Cardholder Authentication Verification Value.")]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public String AuthenticationCAVV {
			get {
				return obj.GetAuthenticationCAVV();
			}
		}

		///<summary>
		///Indicates the algorithm used to generate the AuthenticationCAVV value.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Indicates the algorithm used to generate the AuthenticationCAVV value.")]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public String AuthenticationCAVVAlgorithm {
			get {
				return obj.GetAuthenticationCAVVAlgorithm();
			}
		}

		///<summary>
		///Contains the signing certificate for the PARes message returned by the ACS.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Contains the signing certificate for the PARes message returned by the ACS.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public byte[] AuthenticationCertificateB {
			get {
				return obj.GetAuthenticationCertificate();
			}
		}

		///<summary>
		///Contains the signing certificate for the PARes message returned by the ACS.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Contains the signing certificate for the PARes message returned by the ACS.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public String AuthenticationCertificate {
			get {
				// String view of the same bytes that AuthenticationCertificateB returns, converted
				// by ibp50h.a.
				return ibp50h.a(obj.GetAuthenticationCertificate());
			}
		}

		///<summary>
		///Value to be passed in the authorization message.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Value to be passed in the authorization message.")]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public String AuthenticationECI {
			get {
				return obj.GetAuthenticationECI();
			}
		}

		///<summary>
		///Location where authentication errors are posted to.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Location where authentication errors are posted to.")]
		[DefaultValue("")]
		[Browsable(true)]
		public String AuthenticationErrorURL {
			get {
				return obj.GetAuthenticationErrorURL();
			}
			set {
			// Every writable property follows this pattern: the value goes to the engine, and an
			// ibp50gv raised there is rethrown as InPayThreedsecureException, so callers only have
			// to catch the public exception type.
			try { obj.SetAuthenticationErrorURL(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///Indicates whether a transaction qualifies as an authenticated transaction.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Indicates whether a transaction qualifies as an authenticated transaction.")]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public String AuthenticationStatus {
			get {
				return obj.GetAuthenticationStatus();
			}
		}

		///<summary>
		///Date and time Payer Authentication Response message was signed by the ACS.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Date and time Payer Authentication Response message was signed by the ACS.")]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public String AuthenticationTime {
			get {
				return obj.GetAuthenticationTime();
			}
		}

		///<summary>
		///HTTP accept header sent from the cardholder's browser.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("HTTP accept header sent from the cardholder's browser.")]
		[DefaultValue("")]
		[Browsable(true)]
		public String BrowserAcceptHeader {
			get {
				return obj.GetBrowserAcceptHeader();
			}
			set {
			try { obj.SetBrowserAcceptHeader(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///Indicates the type of cardholder device.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Indicates the type of cardholder device.")]
		[DefaultValue("")]
		[Browsable(true)]
		public String BrowserDeviceCategory {
			get {
				return obj.GetBrowserDeviceCategory();
			}
			set {
			try { obj.SetBrowserDeviceCategory(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///HTTP user-agent header sent from the customer's browser.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("HTTP user-agent header sent from the customer's browser.")]
		[DefaultValue("")]
		[Browsable(true)]
		public String BrowserUserAgentHeader {
			get {
				return obj.GetBrowserUserAgentHeader();
			}
			set {
			try { obj.SetBrowserUserAgentHeader(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///Indicates whether the CardNumber can be authenticated.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Indicates whether the CardNumber can be authenticated.")]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public String CardEnrolled {
			get {
				return obj.GetCardEnrolled();
			}
		}

		///<summary>
		///Expiration month of the credit card specified in CardNumber.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Expiration month of the credit card specified in CardNumber.")]
		[DefaultValue("01")]
		[Browsable(true)]
		public String CardExpMonth {
			get {
				return obj.GetCardExpMonth();
			}
			set {
			// The default "01" set in the constructor matches this property's DefaultValue
			// attribute. CardExpYear pairs with it, defaulting to "00".
			try { obj.SetCardExpMonth(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///Expiration year of the credit card specified in CardNumber.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Expiration year of the credit card specified in CardNumber.")]
		[DefaultValue("00")]
		[Browsable(true)]
		public String CardExpYear {
			get {
				return obj.GetCardExpYear();
			}
			set {
			try { obj.SetCardExpYear(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///Customer's credit card number to be authenticated.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Customer's credit card number to be authenticated.")]
		[DefaultValue("")]
		[Browsable(true)]
		public String CardNumber {
			get {
				return obj.GetCardNumber();
			}
			set {
			try { obj.SetCardNumber(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///Identifies the type of currency used by the merchant.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Identifies the type of currency used by the merchant.")]
		[DefaultValue("840")]
		[Browsable(true)]
		public String CurrencyCode {
			get {
				return obj.GetCurrencyCode();
			}
			set {
			// Defaults to "840" from the constructor. MerchantCountryCode is also given "840", and
			// CurrencyExponent is given "2".
			try { obj.SetCurrencyCode(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///Minor units of currency.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Minor units of currency.")]
		[DefaultValue("2")]
		[Browsable(true)]
		public String CurrencyExponent {
			get {
				return obj.GetCurrencyExponent();
			}
			set {
			try { obj.SetCurrencyExponent(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///Contains the data packet sent to the server.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Contains the data packet sent to the server.")]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public String DataPacketOut {
			get {
				return obj.GetDataPacketOut();
			}
		}

		///<summary>
		///The address of the Directory Server.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("The address of the Directory Server.")]
		[DefaultValue("")]
		[Browsable(true)]
		public String DirectoryServerURL {
			get {
				return obj.GetDirectoryServerURL();
			}
			set {
			try { obj.SetDirectoryServerURL(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///Location where card range and enrollment verification errors are posted to.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Location where card range and enrollment verification errors are posted to.")]
		[DefaultValue("")]
		[Browsable(true)]
		public String EnrollmentErrorURL {
			get {
				return obj.GetEnrollmentErrorURL();
			}
			set {
			try { obj.SetEnrollmentErrorURL(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///Contains an XML-formatted error packet after receiving an invalid response from the Directory or Access Control Server.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Contains an XML-formatted error packet after receiving an invalid response from the Directory or Access Control Server.")]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public String ErrorPacket {
			get {
				return obj.GetErrorPacket();
			}
		}

		///<summary>
		///Any data necessary to support additional features.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Any data necessary to support additional features.")]
		[DefaultValue("")]
		[Browsable(true)]
		public String Extension {
			get {
				return obj.GetExtension();
			}
			set {
			try { obj.SetExtension(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///The number which identifies the merchant's bank or processor.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("The number which identifies the merchant's bank or processor.")]
		[DefaultValue("000000")]
		[Browsable(true)]
		public String MerchantBankId {
			get {
				return obj.GetMerchantBankId();
			}
			set {
			try { obj.SetMerchantBankId(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///Identifies the country where the merchant is located.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Identifies the country where the merchant is located.")]
		[DefaultValue("840")]
		[Browsable(true)]
		public String MerchantCountryCode {
			get {
				return obj.GetMerchantCountryCode();
			}
			set {
			try { obj.SetMerchantCountryCode(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///Contains the name of the merchant.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Contains the name of the merchant.")]
		[DefaultValue("")]
		[Browsable(true)]
		public String MerchantName {
			get {
				return obj.GetMerchantName();
			}
			set {
			try { obj.SetMerchantName(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///A unique number used to identify the merchant within the VisaNet system.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("A unique number used to identify the merchant within the VisaNet system.")]
		[DefaultValue("")]
		[Browsable(true)]
		public String MerchantNumber {
			get {
				return obj.GetMerchantNumber();
			}
			set {
			try { obj.SetMerchantNumber(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///Merchant's password.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Merchant's password.")]
		[DefaultValue("")]
		[Browsable(true)]
		public String MerchantPassword {
			get {
				return obj.GetMerchantPassword();
			}
			set {
			try { obj.SetMerchantPassword(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///Merchant's URL.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Merchant's URL.")]
		[DefaultValue("")]
		[Browsable(true)]
		public String MerchantURL {
			get {
				return obj.GetMerchantURL();
			}
			set {
			try { obj.SetMerchantURL(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///Unique identification number for each message.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Unique identification number for each message.")]
		[DefaultValue("")]
		[Browsable(true)]
		public String MessageId {
			get {
				return obj.GetMessageId();
			}
			set {
			try { obj.SetMessageId(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///Indicates the 3-D Secure protocol version.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Indicates the 3-D Secure protocol version.")]
		[DefaultValue("1.0.2")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public String ProtocolVersion {
			// Not among the values the constructor sets, so its initial value is whatever the
			// engine starts with. It is hidden from the property grid and from designer
			// serialization.
			get {
				return obj.GetProtocolVersion();
			}
			set {
			try { obj.SetProtocolVersion(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///The date after which no further authorizations should be performed.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("The date after which no further authorizations should be performed.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public String RecurEndDate {
			get {
				return obj.GetRecurEndDate();
			}
			set {
			try { obj.SetRecurEndDate(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///An integer indicating the minimum number of days between authorizations.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("An integer indicating the minimum number of days between authorizations.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public String RecurFrequency {
			get {
				return obj.GetRecurFrequency();
			}
			set {
			try { obj.SetRecurFrequency(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///An integer indicating the maximum number of permitted authorizations for installment payments.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("An integer indicating the maximum number of permitted authorizations for installment payments.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public String RecurInstallments {
			get {
				return obj.GetRecurInstallments();
			}
			set {
			try { obj.SetRecurInstallments(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///Contains the response returned by the Directory Server or ACS.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Contains the response returned by the Directory Server or ACS.")]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public String ResponsePacket {
			get {
				return obj.GetResponsePacket();
			}
		}

		///<summary>
		///Contains the certificate used to verify the signature of the PARes message returned by the ACS.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Contains the certificate used to verify the signature of the PARes message returned by the ACS.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public byte[] RootCertificateB {
			get {
				return obj.GetRootCertificate();
			}
			set {
				// The setter clones the array, so later changes to the caller's array do not reach
				// the engine. Null is passed through as null.
				try { obj.SetRootCertificate(value == null ? null : (byte[])value.Clone()); } catch (ibp50gv __ex) {throw new InPayThreedsecureException(__ex);}
			}
		}

		///<summary>
		///Contains the certificate used to verify the signature of the PARes message returned by the ACS.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Contains the certificate used to verify the signature of the PARes message returned by the ACS.")]
		[DefaultValue("")]
		[Browsable(true)]
		public String RootCertificate {
			get {
				// Both directions convert through ibp50h.a, between the engine's byte array and a
				// string.
				return ibp50h.a(obj.GetRootCertificate());
			}
			set {
			try { obj.SetRootCertificate(ibp50h.a(value)); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}
		/// <summary>
		/// Sends only the slice described by offset and length, built by ibp50eb.i, to the engine.
		/// Unlike the operation methods, it runs no one-time runtime-key step.
		/// </summary>
		public void SetRootCertificate(byte[] value, int offset, int length) {
			try { obj.SetRootCertificate(ibp50eb.i(value, offset, length)); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
		}
		///<summary>
		///Serial number indicating the state of the current card range cache.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Serial number indicating the state of the current card range cache.")]
		[DefaultValue("")]
		[Browsable(true)]
		public String SerialNumber {
			get {
				return obj.GetSerialNumber();
			}
			set {
			try { obj.SetSerialNumber(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///A timeout for the component.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("A timeout for the component.")]
		[DefaultValue(30)]
		[Browsable(true)]
		public int Timeout {
			get {
				// An integer property whose default of 30 is also set explicitly in the
				// constructor.
				return obj.GetTimeout();
			}
			set {
			try { obj.SetTimeout(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///Purchase amount to be authorized.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Purchase amount to be authorized.")]
		[DefaultValue("")]
		[Browsable(true)]
		public String TransactionAmount {
			get {
				return obj.GetTransactionAmount();
			}
			set {
			try { obj.SetTransactionAmount(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///Optionally contains the date of the transaction.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Optionally contains the date of the transaction.")]
		[DefaultValue("")]
		[Browsable(true)]
		public String TransactionDate {
			get {
				return obj.GetTransactionDate();
			}
			set {
			try { obj.SetTransactionDate(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///Brief description of goods to be purchased.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Brief description of goods to be purchased.")]
		[DefaultValue("")]
		[Browsable(true)]
		public String TransactionDescription {
			get {
				return obj.GetTransactionDescription();
			}
			set {
			try { obj.SetTransactionDescription(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///Purchase amount to be authorized.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Purchase amount to be authorized.")]
		[DefaultValue("")]
		[Browsable(true)]
		public String TransactionDisplayAmount {
			get {
				return obj.GetTransactionDisplayAmount();
			}
			set {
			try { obj.SetTransactionDisplayAmount(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///Contains a unique transaction identifier.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Contains a unique transaction identifier.")]
		[DefaultValue("")]
		[Browsable(true)]
		public String TransactionId {
			get {
				return obj.GetTransactionId();
			}
			set {
			try { obj.SetTransactionId(value); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
			}
		}

		///<summary>
		///Vendor-specific error code or explanatory text.
		///</summary>
		[Category("ThreeDSecure")]
		[Description("Vendor-specific error code or explanatory text.")]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public String VendorCode {
			get {
				return obj.GetVendorCode();
			}
		}

		/// <summary>
		/// Checks the authentication response returned by the server.
		/// </summary>
		public void CheckAuthenticationResponse(string responseData) {
			// The one-time key step runs here if the constructor did not complete it. The response
			// string is then handed to the engine, and engine errors are rethrown as
			// InPayThreedsecureException.
			if (!(rtk_pass)) {
				ibp50ml.a(26, typeof(Threedsecure), rtk);
				rtk_pass = true;
			}
			try { obj.CheckAuthenticationResponse(responseData); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
		}

		/// <summary>
		/// Sets or retrieves configuration information.
		/// </summary>
		public string Config(string configurationString) {
			if (!(rtk_pass)) {
				ibp50ml.a(26, typeof(Threedsecure), rtk);
				rtk_pass = true;
			}
			// Only the exact, case-sensitive string "NodeID" is answered locally by
			// nsoftware.core.ibp50if.a() without involving the engine. Any other string, such as
			// "nodeid", is forwarded to obj.Config.
			if (configurationString == "NodeID") {
				return nsoftware.core.ibp50if.a();
			}
			try { return obj.Config(configurationString); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }			
		}
		/// <summary>
		/// Returns the encoded authentication message as a string.
		/// </summary>
		public string GetAuthenticationPacket() {
			// Returns the engine's packet string after the one-time key step, converting engine
			// errors to the public exception type.
			if (!(rtk_pass)) {
				ibp50ml.a(26, typeof(Threedsecure), rtk);
				rtk_pass = true;
			}
			try { return obj.GetAuthenticationPacket(); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
		}

		/// <summary>
		/// Interrupt the current method.
		/// </summary>
		public void Interrupt() {
			// Runs the same one-time key step and then asks the engine to interrupt the current
			// operation.
			if (!(rtk_pass)) {
				ibp50ml.a(26, typeof(Threedsecure), rtk);
				rtk_pass = true;
			}
			try { obj.Interrupt(); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
		}

		/// <summary>
		/// Requests the card ranges.
		/// </summary>
		public void RequestCardRanges() {
			// After the key step, the engine performs the request. Any ranges that come back are
			// reported through the card range callback, which raises OnCardRange.
			if (!(rtk_pass)) {
				ibp50ml.a(26, typeof(Threedsecure), rtk);
				rtk_pass = true;
			}
			try { obj.RequestCardRanges(); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
		}

		/// <summary>
		/// Clears all instance variables.
		/// </summary>
		public void Reset() {
			// Resets the engine's state after the one-time key step. rtk_pass is not cleared, so
			// the key step is not repeated.
			if (!(rtk_pass)) {
				ibp50ml.a(26, typeof(Threedsecure), rtk);
				rtk_pass = true;
			}
			try { obj.Reset(); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
		}

		/// <summary>
		/// Verifies whether the card is enrolled.
		/// </summary>
		public void VerifyEnrollment() {
			// Runs the key step if it is still pending, then has the engine perform the enrollment
			// check. Results are read afterwards from properties such as CardEnrolled and ACSURL.
			if (!(rtk_pass)) {
				ibp50ml.a(26, typeof(Threedsecure), rtk);
				rtk_pass = true;
			}
			try { obj.VerifyEnrollment(); } catch(ibp50gv __ex) { throw new InPayThreedsecureException(__ex); }
		}

	}
	#endregion

}
