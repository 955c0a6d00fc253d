/*
 * Wraps the inner object held in obj as a designer-aware Component for the SOAP signing work its
 * attributes describe. The constructor builds obj around this instance and syncObj, seeds obj's
 * defaults and then takes one of several license paths. Properties and public methods forward to
 * obj and rethrow each zi as a SecureBlackbox exception type. obj reports back through the Fire
 * methods. Each fills an event-args object, runs the handler directly or through InvokeThrough,
 * and copies writable fields back into single-element arrays used as out parameters. Public
 * methods call f.L once if the constructor left rtk_pass false, and Dispose releases lob and obj.
 */
using System;
using System.Text;
using sbx220w;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime;
using System.IO;
namespace nsoftware.SecureBlackbox {
/// <summary>
/// Makes OnTLSShutdown the event a forms designer selects by default for this component.
/// </summary>
[DefaultEvent("OnTLSShutdown")]
[LicenseProviderAttribute(typeof(SoapsignerExtraValues))]
public class Soapsigner : System.ComponentModel.Component, System.IDisposable, QJT, QJf, xy, xw, za {
	// Licensing variables
	private static readonly object licenseManagerLock = new object();
	/// <summary>
	/// GetHttpContext checks this first. While it stays null, the lookup falls through to
	/// GetHttpContextBase, which returns null, so the constructor's context branch is not taken.
	/// </summary>
	private static object httpCtx = null;
	/// <summary>
	/// Receives every property read and write and every method call. It is created once in the
	/// constructor and disposed in MyDispose. It stays null if its creation threw a zi, which the
	/// constructor swallows.
	/// </summary>
	private QJJ obj;
	/// <summary>
	/// Handed to obj at construction and locked by the Fire methods while they wait on a marshalled
	/// handler, so it has to exist before obj is created.
	/// </summary>
	private object syncObj = null;
	/// <summary>
	/// Cached runtime key. It is filled by the string constructor, by the RuntimeLicense setter or
	/// by the getter's f.S lookup, and the public methods pass it to f.L.
	/// </summary>
	private string rtk = null;
	/// <summary>
	/// Only the default license branch of the constructor assigns it. MyDispose disposes it and
	/// sets it back to null.
	/// </summary>
	private global::System.ComponentModel.License lob = null;
	/// <summary>
	/// Always yields null here, so GetHttpContext can only return what httpCtx holds.
	/// </summary>
	private static object GetHttpContextBase() { 
		return null; 
	}
	/// <summary>
	/// Any exception during the lookup yields null, and the constructor treats that the same as
	/// having no context.
	/// </summary>
	private static object GetHttpContext() {
		try {
			return httpCtx ?? GetHttpContextBase(); 
		} catch {
			return null;
		}
	}
	/// <summary>
	/// Each public constructor funnels into the (container, rtk) overload, with null meaning no
	/// container or no key.
	/// </summary>
	public Soapsigner() : this(null, null) {	}
	public Soapsigner(string rtk) : this(null, rtk) { }
	public Soapsigner(System.ComponentModel.IContainer container) : this(container, null) { }
	/// <summary>
	/// False until a license path sets it. Each public method checks it first and, while it is
	/// still false, calls f.L with the current rtk and then sets it, so later calls skip that step.
	/// </summary>
	private bool rtk_pass = false;
	public Soapsigner(System.ComponentModel.IContainer container, string rtk) {
		// Adding the component to the container makes the container dispose it when the container
		// itself is disposed.
		if (container != null) container.Add(this);
		c.L();
		// A zi thrown by any call in this block is caught and ignored. Construction and the
		// license check below still go ahead, but every default after the failing call stays
		// unset, and if the QJJ constructor itself threw, obj stays null.
		try {
			// Created before obj because obj's constructor takes it as an argument.
			syncObj = new object();
			obj = new QJJ(this, syncObj);
			// These are the same setters the public properties use, with values that match their
			// DefaultValue attributes. AutoValidateSignatures, FIPSMode,
			// IgnoreChainValidationErrors and OfflineMode start false. Encoding, InputFile,
			// OutputFile, Profile, TimestampServer and ValidationMoment start empty.
			obj.Qp(false);
			// The setter EmbedCertificateMethod writes through, given the int form of the enum.
			obj.H(1);
			((xn)obj).R("");
			((zp)obj).d(false);
			obj.QT(false);
			((xr)obj).b("");
			obj.Qc(false);
			obj.Qy("");
			obj.QH("");
			// The setter RevocationCheck writes through, given the int form of the enum.
			obj.QJ(1);
			// SecurityHeaderIndex's setter; -1 matches that property's DefaultValue. obj.C also
			// has a list overload used by References and a two-int overload used by Upgrade.
			obj.C(-1);
			obj.Qa("");
			obj.Qv("");
		}
		catch (zi) {}
		{
			//[rtk support]
			if (Qyy.H()) {
				// On this branch no key is stored and no LicenseManager call is made. Because
				// rtk_pass is now true, the public methods never call f.L for this instance.
				rtk_pass = true;
			} else if (rtk != null) {
				// Cached so the RuntimeLicense getter returns it at once instead of running the
				// f.S lookup.
				this.rtk = rtk;
				// The same call the public methods would otherwise make lazily, made here right
				// away with the supplied key. Setting rtk_pass afterwards stops them from
				// repeating it.
				f.L(923, typeof(Soapsigner), rtk);
				rtk_pass = true;

				// The RuntimeLicense getter and setter also call c.A, whenever a key becomes known
				// or is cleared.
				c.A(rtk);
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) { 
				// Records whether Monitor.Enter actually took the lock, so the outer finally
				// releases it only in that case.
				bool lockTaken = false;
				Type lockType;
				lockType = typeof(LicenseManager);
				try {
					// Locking the LicenseManager type object serializes this swap of the
					// process-wide CurrentContext against any other code that locks the same
					// object.
					System.Threading.Monitor.Enter( lockType, ref lockTaken );

					// Saved so the inner finally can put it back. CurrentContext is global to the
					// process, so leaving the temporary context in place would affect every later
					// validation.
					LicenseContext ctx = LicenseManager.CurrentContext;
					try {
						// Installs a new O as the license context for this one Validate call.
						LicenseManager.CurrentContext = new O();
						// While the context is locked, no other code can replace CurrentContext
						// until UnlockContext is called with the same key object.
						LicenseManager.LockContext(licenseManagerLock);
						// The returned License is discarded and lob stays null. Any exception is
						// swallowed, rtk_pass stays false, and the first public method call then
						// falls back to f.L.
						LicenseManager.Validate(typeof(Soapsigner), this);
					} catch(Exception) {
					} finally { 
						// Unlocking has to come first. Setting CurrentContext while it is locked
						// throws, which would leave the temporary O installed for the whole
						// process.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = ctx;
					}
				} finally { 
					// Skipped when Enter did not take the lock, because Exit on a lock that is not
					// held throws SynchronizationLockException.
					if (lockTaken) System.Threading.Monitor.Exit( lockType );
				}
			} else { 
				// Design-time or no-context path. Validate throws LicenseException when no valid
				// license is found, and nothing here catches it, so construction fails. On success
				// the License is kept in lob so MyDispose can release it.
				lob = LicenseManager.Validate(typeof(Soapsigner), this);
			}			
		}
	}
	/// <summary>
	/// Releases lob before obj. lob is set to null so a second call skips it.
	/// </summary>
	void MyDispose() {
		if (lob != null) {
			lob.Dispose();
			lob = null;
		}
		// Checked because obj is null when its creation threw a zi during construction.
		if (obj != null) obj.Dispose();
	}
	/// <summary>
	/// Information about the component. Click to visit the product web page.
	/// </summary>
	[Editor(typeof(AboutSoapsignerTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
	[DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")]
	[ParenthesizePropertyName(true)]
	[Description("Information about the component. Click to visit the product web page.")]
	public string About {
		// Returns fixed text. The empty setter below accepts and drops any value, so designer
		// serialization can assign it without effect.
		get {  return "SecureBlackbox 2022 [Build 8874]";  }
		set {}
	}
	/// <summary>
	/// A valid secureblackbox license key.
	/// </summary>
	[Browsable(false)]
	[DefaultValue("")]
	[Description("Runtime license key (derived automatically from the development license).")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("SOAPSigner")]
	public string RuntimeLicense {
		// Resolves the key in this order: the cached rtk, then the f.S lookup, then an empty
		// string.
		get {
			// An empty cached key counts as missing and triggers the lookup again on every read.
			if ((rtk != null) && (rtk.Length > 0))
				return rtk;

			// Lookup failures are swallowed. If f.S throws, the assignment never happens and rtk
			// keeps its previous null or empty value.
			try {
				// ctx is only a scratch ref argument for f.S; its value afterwards is not read.
				int ctx = 0;
				rtk = f.S(923, typeof(Soapsigner), ref ctx);
			} catch (Exception) {
			}
			// c.A sees only a non-empty key, so a failed or empty lookup leaves it untouched.
			if (!String.IsNullOrEmpty(rtk)) {
				c.A(rtk);
			}
			// Callers never get null: a missing key reads as "".
			return (rtk == null) ? "":rtk;
		}
		// The setter recognises three kinds of value: the "-" command, a real key, and null or
		// empty.
		set {
			// "-" clears the cache and passes "" to c.A, so the next get runs the f.S lookup
			// again.
			if (value == "-") {
				rtk = null;
				c.A("");
				return;
			}
			// null and "" are ignored and the previous key stays. For example, after setting "abc"
			// and then "", the getter still returns "abc"; only "-" clears it.
			if ((value != null) && (value.Length > 0)) {
				rtk = value;
				c.A(rtk);
			}
		}
	}

	/// <summary>
	/// The finally makes sure base.Dispose still runs, detaching the component from its container,
	/// even when MyDispose throws.
	/// </summary>
	protected override void Dispose(bool disposing) {
		try {
			MyDispose();
		} finally {
			base.Dispose(disposing);
		}
	}
	
	#region Events

	/// <summary>
	/// Raised only by FireSupercoreIntercept, which hands the handler an operation id, an id string
	/// and the raw sbbObj object.
	/// </summary>
	public delegate void OnSupercoreInterceptHandler(object sender, SoapsignerSupercoreInterceptEventArgs e);
	/// <summary>
	/// Allows to work with underlying SBB component.
	/// </summary>
	[Description("Allows to work with underlying SBB component.")]
	public event OnSupercoreInterceptHandler OnSupercoreIntercept;

	/// <summary>
	/// Raised by FireChainElementDownload. The handler's final Action value is copied back into the
	/// caller's action[0].
	/// </summary>
	public delegate void OnChainElementDownloadHandler(object sender, SoapsignerChainElementDownloadEventArgs e);
	/// <summary>
	/// Fires when there is a need to download a chain element from an online source.
	/// </summary>
	[Description("Fires when there is a need to download a chain element from an online source.")]
	public event OnChainElementDownloadHandler OnChainElementDownload;

	/// <summary>
	/// Raised by FireChainElementNeeded. Nothing from its args is copied back to the caller.
	/// </summary>
	public delegate void OnChainElementNeededHandler(object sender, SoapsignerChainElementNeededEventArgs e);
	/// <summary>
	/// Fires when an element required to validate the chain was not located.
	/// </summary>
	[Description("Fires when an element required to validate the chain was not located.")]
	public event OnChainElementNeededHandler OnChainElementNeeded;

	/// <summary>
	/// Raised by FireChainElementStore. The handler may replace URI, and its value flows back
	/// through URI[0].
	/// </summary>
	public delegate void OnChainElementStoreHandler(object sender, SoapsignerChainElementStoreEventArgs e);
	/// <summary>
	/// This event is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature.
	/// </summary>
	[Description("This event is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature.")]
	public event OnChainElementStoreHandler OnChainElementStore;

	/// <summary>
	/// Raised by FireChainValidated with index, subject RDN, result and details passed through
	/// unchanged. This is one-way.
	/// </summary>
	public delegate void OnChainValidatedHandler(object sender, SoapsignerChainValidatedEventArgs e);
	/// <summary>
	/// Reports the completion of a certificate chain validation.
	/// </summary>
	[Description("Reports the completion of a certificate chain validation.")]
	public event OnChainValidatedHandler OnChainValidated;

	/// <summary>
	/// Action works two-way here, exactly as it does for ChainElementDownload.
	/// </summary>
	public delegate void OnChainValidationProgressHandler(object sender, SoapsignerChainValidationProgressEventArgs e);
	/// <summary>
	/// This event is fired multiple times during chain validation to report various stages of the validation procedure.
	/// </summary>
	[Description("This event is fired multiple times during chain validation to report various stages of the validation procedure.")]
	public event OnChainValidationProgressHandler OnChainValidationProgress;

	/// <summary>
	/// Raised by FireError. Every other Fire method also raises it directly on its own thread when
	/// that method's handler throws.
	/// </summary>
	public delegate void OnErrorHandler(object sender, SoapsignerErrorEventArgs e);
	/// <summary>
	/// Information about errors during signing.
	/// </summary>
	[Description("Information about errors during signing.")]
	public event OnErrorHandler OnError;

	/// <summary>
	/// SignedData starts from signedData[0], and the handler's final value is written back there.
	/// </summary>
	public delegate void OnExternalSignHandler(object sender, SoapsignerExternalSignEventArgs e);
	/// <summary>
	/// Handles remote or external signing initiated by the SignExternal method or other source.
	/// </summary>
	[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
	public event OnExternalSignHandler OnExternalSign;

	/// <summary>
	/// Both whitespace strings are two-way through their one-element arrays.
	/// </summary>
	public delegate void OnFormatElementHandler(object sender, SoapsignerFormatElementEventArgs e);
	/// <summary>
	/// Reports the XML element that is currently being processed.
	/// </summary>
	[Description("Reports the XML element that is currently being processed.")]
	public event OnFormatElementHandler OnFormatElement;

	/// <summary>
	/// Text is two-way through text[0].
	/// </summary>
	public delegate void OnFormatTextHandler(object sender, SoapsignerFormatTextEventArgs e);
	/// <summary>
	/// Reports XML text that is currently being processed.
	/// </summary>
	[Description("Reports XML text that is currently being processed.")]
	public event OnFormatTextHandler OnFormatText;

	/// <summary>
	/// Cancel is two-way through cancel[0].
	/// </summary>
	public delegate void OnMessageLoadedHandler(object sender, SoapsignerMessageLoadedEventArgs e);
	/// <summary>
	/// This event is fired when the message has been loaded into memory.
	/// </summary>
	[Description("This event is fired when the message has been loaded into memory.")]
	public event OnMessageLoadedHandler OnMessageLoaded;

	public delegate void OnNotificationHandler(object sender, SoapsignerNotificationEventArgs e);
	/// <summary>
	/// This event notifies the application about an underlying control flow event.
	/// </summary>
	[Description("This event notifies the application about an underlying control flow event.")]
	public event OnNotificationHandler OnNotification;

	/// <summary>
	/// One-way: reference index, ID, URI, type and digest flag go to the handler and nothing
	/// returns.
	/// </summary>
	public delegate void OnReferenceValidatedHandler(object sender, SoapsignerReferenceValidatedEventArgs e);
	/// <summary>
	/// Marks the end of a reference validation.
	/// </summary>
	[Description("Marks the end of a reference validation.")]
	public event OnReferenceValidatedHandler OnReferenceValidated;

	/// <summary>
	/// One-way: only the reference index and URI are passed to the handler.
	/// </summary>
	public delegate void OnResolveReferenceHandler(object sender, SoapsignerResolveReferenceEventArgs e);
	/// <summary>
	/// Asks the application to resolve a reference.
	/// </summary>
	[Description("Asks the application to resolve a reference.")]
	public event OnResolveReferenceHandler OnResolveReference;

	/// <summary>
	/// ValidateSignature and ValidateChain are both two-way through their arrays.
	/// </summary>
	public delegate void OnSignatureFoundHandler(object sender, SoapsignerSignatureFoundEventArgs e);
	/// <summary>
	/// Signifies the start of signature validation.
	/// </summary>
	[Description("Signifies the start of signature validation.")]
	public event OnSignatureFoundHandler OnSignatureFound;

	public delegate void OnSignatureValidatedHandler(object sender, SoapsignerSignatureValidatedEventArgs e);
	/// <summary>
	/// Marks the completion of the signature validation routine.
	/// </summary>
	[Description("Marks the completion of the signature validation routine.")]
	public event OnSignatureValidatedHandler OnSignatureValidated;

	/// <summary>
	/// ValidateTimestamp and ValidateChain are both two-way through their arrays.
	/// </summary>
	public delegate void OnTimestampFoundHandler(object sender, SoapsignerTimestampFoundEventArgs e);
	/// <summary>
	/// Signifies the start of a timestamp validation routine.
	/// </summary>
	[Description("Signifies the start of a timestamp validation routine.")]
	public event OnTimestampFoundHandler OnTimestampFound;

	/// <summary>
	/// TimestampResponse and SuppressDefault are two-way, while TSA and TimestampRequest are input
	/// only.
	/// </summary>
	public delegate void OnTimestampRequestHandler(object sender, SoapsignerTimestampRequestEventArgs e);
	/// <summary>
	/// Fires when the component is ready to request a timestamp from an external TSA.
	/// </summary>
	[Description("Fires when the component is ready to request a timestamp from an external TSA.")]
	public event OnTimestampRequestHandler OnTimestampRequest;

	public delegate void OnTimestampValidatedHandler(object sender, SoapsignerTimestampValidatedEventArgs e);
	/// <summary>
	/// Reports the completion of the timestamp validation routine.
	/// </summary>
	[Description("Reports the completion of the timestamp validation routine.")]
	public event OnTimestampValidatedHandler OnTimestampValidated;

	public delegate void OnTLSCertNeededHandler(object sender, SoapsignerTLSCertNeededEventArgs e);
	/// <summary>
	/// Fires when a remote TLS party requests a client certificate.
	/// </summary>
	[Description("Fires when a remote TLS party requests a client certificate.")]
	public event OnTLSCertNeededHandler OnTLSCertNeeded;

	/// <summary>
	/// Accept is two-way through accept[0].
	/// </summary>
	public delegate void OnTLSCertValidateHandler(object sender, SoapsignerTLSCertValidateEventArgs e);
	/// <summary>
	/// This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.
	/// </summary>
	[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
	public event OnTLSCertValidateHandler OnTLSCertValidate;

	/// <summary>
	/// Abort is two-way through abort[0], and the other fields are input only.
	/// </summary>
	public delegate void OnTLSEstablishedHandler(object sender, SoapsignerTLSEstablishedEventArgs e);
	/// <summary>
	/// Fires when a TLS handshake with Host successfully completes.
	/// </summary>
	[Description("Fires when a TLS handshake with Host successfully completes.")]
	public event OnTLSEstablishedHandler OnTLSEstablished;

	/// <summary>
	/// Abort is two-way through abort[0].
	/// </summary>
	public delegate void OnTLSHandshakeHandler(object sender, SoapsignerTLSHandshakeEventArgs e);
	/// <summary>
	/// Fires when a new TLS handshake is initiated, before the handshake commences.
	/// </summary>
	[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
	public event OnTLSHandshakeHandler OnTLSHandshake;

	/// <summary>
	/// One-way: carries only the host.
	/// </summary>
	public delegate void OnTLSShutdownHandler(object sender, SoapsignerTLSShutdownEventArgs e);
	/// <summary>
	/// Reports the graceful closure of a TLS connection.
	/// </summary>
	[Description("Reports the graceful closure of a TLS connection.")]
	public event OnTLSShutdownHandler OnTLSShutdown;

	#endregion;

	#region Properties

	/// <summary>
	/// If set to a valid Control, all event calls are synchronized through it.
	/// </summary>
	[DefaultValue(null)]
	[Browsable(true)]
	[Description("If set to a valid Control, all event calls are synchronized through it.")]
	public System.Windows.Forms.Control InvokeThrough {
		// Every Fire method reads this. When it is set and InvokeRequired is true, the handler
		// runs through BeginInvoke on the control's thread instead of the calling thread.
		get { return invoker; }
		set { invoker = value; }
	}
	/// <summary>
	/// Null by default, meaning handlers run on whichever thread calls the Fire method.
	/// </summary>
	private System.Windows.Forms.Control invoker = null;

	/// <summary>
	/// Gets or sets an object that can be used to synchronize access to this component.
	/// </summary>
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	public object SyncRoot {
		// Held by obj through its zp interface rather than by a field of this class.
		get { return ((zp)obj).O(); }
		set { ((zp)obj).a(value); }
	}

	#endregion

	#region Methods

	/// <summary>
	/// Hidden from code completion and called from obj to raise OnSupercoreIntercept. Its structure
	/// is repeated by every Fire method below: build the args, run the handler, report any failure,
	/// and copy two-way fields back.
	/// </summary>
	[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
		object lck;
		// With no handler attached, nothing is built and none of the arguments is touched.
		if (OnSupercoreIntercept != null) {
			SoapsignerSupercoreInterceptEventArgs e = new SoapsignerSupercoreInterceptEventArgs();
			// Every args object gets its Charset from obj.IP() before the handler sees it.
			e.Charset = obj.IP();
			e._opId = opId;
			e._id = id;
			e._obj = sbbObj;
			try {
				// Marshalled path: with syncObj locked, the handler is posted through BeginInvoke,
				// and the loop below polls IsCompleted, calling zz.H(syncObj, 10) between checks.
				// EndInvoke then rethrows any handler exception here, so the catch below handles
				// both paths the same way.
				if (invoker != null && invoker.InvokeRequired) {
					bool lockTaken = false;
					lck = syncObj;
					try {
						System.Threading.Monitor.Enter(lck, ref lockTaken);
						// The array order {this, e} matches the delegate's (sender, e) parameters,
						// which BeginInvoke passes positionally.
						IAsyncResult ar = invoker.BeginInvoke(OnSupercoreIntercept, new object[] {this, e});
						while (!ar.IsCompleted) zz.H(syncObj, 10);
						// Finishes the asynchronous call. A handler exception thrown on the
						// control's thread resurfaces here.
						invoker.EndInvoke(ar);
					} finally {
						// Released only when Enter succeeded, including when BeginInvoke or
						// EndInvoke throws.
						if (lockTaken) System.Threading.Monitor.Exit( lck );
					}
				} else OnSupercoreIntercept(this, e);
			}
			catch(Exception funcex) {
				// A handler exception is wrapped in a zi with code -1 and a message naming the
				// event followed by the original message, instead of propagating to obj's caller.
				zi ex = new zi(funcex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + funcex.Message);
				// OnError runs directly on this thread, not through InvokeThrough, even when the
				// failing handler was marshalled. It takes its code and text from ex.p() and
				// ex.W().
				if (OnError != null) {
					SoapsignerErrorEventArgs errArgs = new SoapsignerErrorEventArgs();
					errArgs._ErrorCode = ex.p();
					errArgs._Description = ex.W();
					OnError(this, errArgs);
				}
				// obj.f receives the zi whether or not OnError has a handler.
				obj.f(ex);
			}
		}
	}

	/// <summary>
	/// action is a one-element in/out slot: its first element seeds Action, and it receives the
	/// handler's final value.
	/// </summary>
	[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireChainElementDownload(int kind, string certRDN, string CACertRDN, string location, int[] action) {
		object lck;
		if (OnChainElementDownload != null) {
			SoapsignerChainElementDownloadEventArgs e = new SoapsignerChainElementDownloadEventArgs();
			e.Charset = obj.IP();
			e._Kind = kind;
			e._CertRDN = certRDN;
			e._CACertRDN = CACertRDN;
			e._Location = location;
			// Reached only when a handler exists. action must then hold at least one element, or
			// indexing throws before the handler runs.
			e._Action = action[0];
			try {
				if (invoker != null && invoker.InvokeRequired) {
					bool lockTaken = false;
					lck = syncObj;
					try {
						System.Threading.Monitor.Enter(lck, ref lockTaken);
						IAsyncResult ar = invoker.BeginInvoke(OnChainElementDownload, new object[] {this, e});
						while (!ar.IsCompleted) zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					} finally {
						if (lockTaken) System.Threading.Monitor.Exit( lck );
					}
				} else OnChainElementDownload(this, e);
			}
			catch(Exception funcex) {
				zi ex = new zi(funcex, -1, "An unhandled error occurred in the ChainElementDownload event handler: " + funcex.Message);
				if (OnError != null) {
					SoapsignerErrorEventArgs errArgs = new SoapsignerErrorEventArgs();
					errArgs._ErrorCode = ex.p();
					errArgs._Description = ex.W();
					OnError(this, errArgs);
				}
				obj.f(ex);
			}
			// Runs after the catch as well, so a value the handler set before throwing is still
			// returned. For example, if the handler sets Action to 2 and then throws, action[0]
			// ends up as 2.
			action[0] = e._Action;
		}
	}

	/// <summary>
	/// Inputs only: kind and both RDNs go into the args and nothing is written back to the caller.
	/// </summary>
	[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireChainElementNeeded(int kind, string certRDN, string CACertRDN) {
		object lck;
		if (OnChainElementNeeded != null) {
			SoapsignerChainElementNeededEventArgs e = new SoapsignerChainElementNeededEventArgs();
			e.Charset = obj.IP();
			e._Kind = kind;
			e._CertRDN = certRDN;
			e._CACertRDN = CACertRDN;
			try {
				if (invoker != null && invoker.InvokeRequired) {
					bool lockTaken = false;
					lck = syncObj;
					try {
						System.Threading.Monitor.Enter(lck, ref lockTaken);
						IAsyncResult ar = invoker.BeginInvoke(OnChainElementNeeded, new object[] {this, e});
						while (!ar.IsCompleted) zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					} finally {
						if (lockTaken) System.Threading.Monitor.Exit( lck );
					}
				} else OnChainElementNeeded(this, e);
			}
			catch(Exception funcex) {
				zi ex = new zi(funcex, -1, "An unhandled error occurred in the ChainElementNeeded event handler: " + funcex.Message);
				if (OnError != null) {
					SoapsignerErrorEventArgs errArgs = new SoapsignerErrorEventArgs();
					errArgs._ErrorCode = ex.p();
					errArgs._Description = ex.W();
					OnError(this, errArgs);
				}
				obj.f(ex);
			}
		}
	}

	/// <summary>
	/// body goes into the args as given. URI is two-way: URI[0] seeds the args and receives the
	/// handler's final value.
	/// </summary>
	[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireChainElementStore(int kind, byte[] body, string[] URI) {
		object lck;
		if (OnChainElementStore != null) {
			SoapsignerChainElementStoreEventArgs e = new SoapsignerChainElementStoreEventArgs();
			e.Charset = obj.IP();
			e._Kind = kind;
			e._Body = body;
			// URI needs at least one element once a handler is attached.
			e._URI = URI[0];
			try {
				if (invoker != null && invoker.InvokeRequired) {
					bool lockTaken = false;
					lck = syncObj;
					try {
						System.Threading.Monitor.Enter(lck, ref lockTaken);
						IAsyncResult ar = invoker.BeginInvoke(OnChainElementStore, new object[] {this, e});
						while (!ar.IsCompleted) zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					} finally {
						if (lockTaken) System.Threading.Monitor.Exit( lck );
					}
				} else OnChainElementStore(this, e);
			}
			catch(Exception funcex) {
				zi ex = new zi(funcex, -1, "An unhandled error occurred in the ChainElementStore event handler: " + funcex.Message);
				if (OnError != null) {
					SoapsignerErrorEventArgs errArgs = new SoapsignerErrorEventArgs();
					errArgs._ErrorCode = ex.p();
					errArgs._Description = ex.W();
					OnError(this, errArgs);
				}
				obj.f(ex);
			}
			// Written back even when the handler threw, so a partial change to URI still reaches
			// the caller.
			URI[0] = e._URI;
		}
	}

	/// <summary>
	/// All four inputs go straight into the args and nothing flows back.
	/// </summary>
	[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireChainValidated(int index, string subjectRDN, int validationResult, int validationDetails) {
		object lck;
		if (OnChainValidated != null) {
			SoapsignerChainValidatedEventArgs e = new SoapsignerChainValidatedEventArgs();
			e.Charset = obj.IP();
			e._Index = index;
			e._SubjectRDN = subjectRDN;
			e._ValidationResult = validationResult;
			e._ValidationDetails = validationDetails;
			try {
				if (invoker != null && invoker.InvokeRequired) {
					bool lockTaken = false;
					lck = syncObj;
					try {
						System.Threading.Monitor.Enter(lck, ref lockTaken);
						IAsyncResult ar = invoker.BeginInvoke(OnChainValidated, new object[] {this, e});
						while (!ar.IsCompleted) zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					} finally {
						if (lockTaken) System.Threading.Monitor.Exit( lck );
					}
				} else OnChainValidated(this, e);
			}
			catch(Exception funcex) {
				zi ex = new zi(funcex, -1, "An unhandled error occurred in the ChainValidated event handler: " + funcex.Message);
				if (OnError != null) {
					SoapsignerErrorEventArgs errArgs = new SoapsignerErrorEventArgs();
					errArgs._ErrorCode = ex.p();
					errArgs._Description = ex.W();
					OnError(this, errArgs);
				}
				obj.f(ex);
			}
		}
	}

	/// <summary>
	/// Handles action[0] as an in/out slot, just as FireChainElementDownload does.
	/// </summary>
	[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireChainValidationProgress(string eventKind, string certRDN, string CACertRDN, int[] action) {
		object lck;
		if (OnChainValidationProgress != null) {
			SoapsignerChainValidationProgressEventArgs e = new SoapsignerChainValidationProgressEventArgs();
			e.Charset = obj.IP();
			e._EventKind = eventKind;
			e._CertRDN = certRDN;
			e._CACertRDN = CACertRDN;
			// Seeds Action from the caller; the handler sees this value if it does not change it.
			e._Action = action[0];
			try {
				if (invoker != null && invoker.InvokeRequired) {
					bool lockTaken = false;
					lck = syncObj;
					try {
						System.Threading.Monitor.Enter(lck, ref lockTaken);
						IAsyncResult ar = invoker.BeginInvoke(OnChainValidationProgress, new object[] {this, e});
						while (!ar.IsCompleted) zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					} finally {
						if (lockTaken) System.Threading.Monitor.Exit( lck );
					}
				} else OnChainValidationProgress(this, e);
			}
			catch(Exception funcex) {
				zi ex = new zi(funcex, -1, "An unhandled error occurred in the ChainValidationProgress event handler: " + funcex.Message);
				if (OnError != null) {
					SoapsignerErrorEventArgs errArgs = new SoapsignerErrorEventArgs();
					errArgs._ErrorCode = ex.p();
					errArgs._Description = ex.W();
					OnError(this, errArgs);
				}
				obj.f(ex);
			}
			// Copied back unconditionally, so an untouched Action returns the value that was
			// passed in.
			action[0] = e._Action;
		}
	}

	/// <summary>
	/// Follows the shared pattern, except for how a failing handler is reported.
	/// </summary>
	[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description) {
		object lck;
		if (OnError != null) {
			SoapsignerErrorEventArgs e = new SoapsignerErrorEventArgs();
			e.Charset = obj.IP();
			e._ErrorCode = errorCode;
			e._Description = description;
			try {
				if (invoker != null && invoker.InvokeRequired) {
					bool lockTaken = false;
					lck = syncObj;
					try {
						System.Threading.Monitor.Enter(lck, ref lockTaken);
						IAsyncResult ar = invoker.BeginInvoke(OnError, new object[] {this, e});
						while (!ar.IsCompleted) zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					} finally {
						if (lockTaken) System.Threading.Monitor.Exit( lck );
					}
				} else OnError(this, e);
			}
			catch(Exception funcex) {
				// This catch does not call OnError, because OnError's own handler is what failed.
				// The zi goes only to obj.f.
				zi ex = new zi(funcex, -1, "An unhandled error occurred in the Error event handler: " + funcex.Message);
				obj.f(ex);
			}
		}
	}

	/// <summary>
	/// The four strings are inputs and signedData[0] is an in/out slot. If the handler leaves
	/// SignedData alone, the original value is written back unchanged; a null passed in stays null.
	/// </summary>
	[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
		object lck;
		if (OnExternalSign != null) {
			SoapsignerExternalSignEventArgs e = new SoapsignerExternalSignEventArgs();
			e.Charset = obj.IP();
			e._OperationId = operationId;
			e._HashAlgorithm = hashAlgorithm;
			e._Pars = pars;
			e._Data = data;
			e._SignedData = signedData[0];
			try {
				if (invoker != null && invoker.InvokeRequired) {
					bool lockTaken = false;
					lck = syncObj;
					try {
						System.Threading.Monitor.Enter(lck, ref lockTaken);
						IAsyncResult ar = invoker.BeginInvoke(OnExternalSign, new object[] {this, e});
						while (!ar.IsCompleted) zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					} finally {
						if (lockTaken) System.Threading.Monitor.Exit( lck );
					}
				} else OnExternalSign(this, e);
			}
			catch(Exception funcex) {
				zi ex = new zi(funcex, -1, "An unhandled error occurred in the ExternalSign event handler: " + funcex.Message);
				if (OnError != null) {
					SoapsignerErrorEventArgs errArgs = new SoapsignerErrorEventArgs();
					errArgs._ErrorCode = ex.p();
					errArgs._Description = ex.W();
					OnError(this, errArgs);
				}
				obj.f(ex);
			}
			// Runs after the catch, so whatever SignedData holds at that point is what obj reads
			// back.
			signedData[0] = e._SignedData;
		}
	}

	/// <summary>
	/// Two in/out slots, startTagWhitespace[0] and endTagWhitespace[0], are both copied back after
	/// the handler, even when it threw.
	/// </summary>
	[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireFormatElement(string[] startTagWhitespace, string[] endTagWhitespace, int level, string path, bool hasChildElements) {
		object lck;
		if (OnFormatElement != null) {
			SoapsignerFormatElementEventArgs e = new SoapsignerFormatElementEventArgs();
			e.Charset = obj.IP();
			e._StartTagWhitespace = startTagWhitespace[0];
			e._EndTagWhitespace = endTagWhitespace[0];
			e._Level = level;
			e._Path = path;
			e._HasChildElements = hasChildElements;
			try {
				if (invoker != null && invoker.InvokeRequired) {
					bool lockTaken = false;
					lck = syncObj;
					try {
						System.Threading.Monitor.Enter(lck, ref lockTaken);
						IAsyncResult ar = invoker.BeginInvoke(OnFormatElement, new object[] {this, e});
						while (!ar.IsCompleted) zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					} finally {
						if (lockTaken) System.Threading.Monitor.Exit( lck );
					}
				} else OnFormatElement(this, e);
			}
			catch(Exception funcex) {
				zi ex = new zi(funcex, -1, "An unhandled error occurred in the FormatElement event handler: " + funcex.Message);
				if (OnError != null) {
					SoapsignerErrorEventArgs errArgs = new SoapsignerErrorEventArgs();
					errArgs._ErrorCode = ex.p();
					errArgs._Description = ex.W();
					OnError(this, errArgs);
				}
				obj.f(ex);
			}
			// Both writes happen together, so a handler that changed only one string still has the
			// other restored to its original value.
			startTagWhitespace[0] = e._StartTagWhitespace;
			endTagWhitespace[0] = e._EndTagWhitespace;
		}
	}

	/// <summary>
	/// text[0] is an in/out slot; the level, path and text type are inputs only.
	/// </summary>
	[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireFormatText(string[] text, int textType, int level, string path) {
		object lck;
		if (OnFormatText != null) {
			SoapsignerFormatTextEventArgs e = new SoapsignerFormatTextEventArgs();
			e.Charset = obj.IP();
			e._Text = text[0];
			e._TextType = textType;
			e._Level = level;
			e._Path = path;
			try {
				if (invoker != null && invoker.InvokeRequired) {
					bool lockTaken = false;
					lck = syncObj;
					try {
						System.Threading.Monitor.Enter(lck, ref lockTaken);
						IAsyncResult ar = invoker.BeginInvoke(OnFormatText, new object[] {this, e});
						while (!ar.IsCompleted) zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					} finally {
						if (lockTaken) System.Threading.Monitor.Exit( lck );
					}
				} else OnFormatText(this, e);
			}
			catch(Exception funcex) {
				zi ex = new zi(funcex, -1, "An unhandled error occurred in the FormatText event handler: " + funcex.Message);
				if (OnError != null) {
					SoapsignerErrorEventArgs errArgs = new SoapsignerErrorEventArgs();
					errArgs._ErrorCode = ex.p();
					errArgs._Description = ex.W();
					OnError(this, errArgs);
				}
				obj.f(ex);
			}
			// A handler that sets Text to null passes that null back to the caller.
			text[0] = e._Text;
		}
	}

	/// <summary>
	/// cancel[0] is an in/out slot. A handler that sets Cancel to true has that value reported back
	/// through the array.
	/// </summary>
	[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireMessageLoaded(bool[] cancel) {
		object lck;
		if (OnMessageLoaded != null) {
			SoapsignerMessageLoadedEventArgs e = new SoapsignerMessageLoadedEventArgs();
			e.Charset = obj.IP();
			e._Cancel = cancel[0];
			try {
				if ((invoker != null && invoker.InvokeRequired)) {
					bool lockTaken = false;
					lck = syncObj;
					try {
						System.Threading.Monitor.Enter(lck, ref lockTaken);
						IAsyncResult ar = invoker.BeginInvoke(OnMessageLoaded, new object[] {this, e});
						while (!ar.IsCompleted) zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					} finally {
						if (lockTaken) System.Threading.Monitor.Exit( lck );
					}
				} else OnMessageLoaded(this, e);
			}
			catch(Exception funcex) {
				zi ex = new zi(funcex, -1, "An unhandled error occurred in the MessageLoaded event handler: " + funcex.Message);
				if (OnError != null) {
					SoapsignerErrorEventArgs errArgs = new SoapsignerErrorEventArgs();
					errArgs._ErrorCode = ex.p();
					errArgs._Description = ex.W();
					OnError(this, errArgs);
				}
				obj.f(ex);
			}
			// With no handler attached this line is never reached, and cancel[0] keeps the
			// caller's value.
			cancel[0] = e._Cancel;
		}
	}

	/// <summary>
	/// One-way: the event id and its parameter string pass to the handler unchanged.
	/// </summary>
	[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireNotification(string eventID, string eventParam) {
		object lck;
		if (OnNotification != null) {
			SoapsignerNotificationEventArgs e = new SoapsignerNotificationEventArgs();
			e.Charset = obj.IP();
			e._EventID = eventID;
			e._EventParam = eventParam;
			try {
				if (invoker != null && invoker.InvokeRequired) {
					bool lockTaken = false;
					lck = syncObj;
					try {
						System.Threading.Monitor.Enter(lck, ref lockTaken);
						IAsyncResult ar = invoker.BeginInvoke(OnNotification, new object[] {this, e});
						while (!ar.IsCompleted) zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					} finally {
						if (lockTaken) System.Threading.Monitor.Exit( lck );
					}
				} else OnNotification(this, e);
			}
			catch(Exception funcex) {
				zi ex = new zi(funcex, -1, "An unhandled error occurred in the Notification event handler: " + funcex.Message);
				if (OnError != null) {
					SoapsignerErrorEventArgs errArgs = new SoapsignerErrorEventArgs();
					errArgs._ErrorCode = ex.p();
					errArgs._Description = ex.W();
					OnError(this, errArgs);
				}
				obj.f(ex);
			}
		}
	}

	/// <summary>
	/// One-way: nothing returns to the caller.
	/// </summary>
	[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireReferenceValidated(int referenceIndex, string ID, string URI, string refType, bool digestValid) {
		object lck;
		if (OnReferenceValidated != null) {
			SoapsignerReferenceValidatedEventArgs e = new SoapsignerReferenceValidatedEventArgs();
			e.Charset = obj.IP();
			e._ReferenceIndex = referenceIndex;
			e._ID = ID;
			e._URI = URI;
			e._RefType = refType;
			e._DigestValid = digestValid;
			try {
				if (invoker != null && invoker.InvokeRequired) {
					bool lockTaken = false;
					lck = syncObj;
					try {
						System.Threading.Monitor.Enter(lck, ref lockTaken);
						IAsyncResult ar = invoker.BeginInvoke(OnReferenceValidated, new object[] {this, e});
						while (!ar.IsCompleted) zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					} finally {
						if (lockTaken) System.Threading.Monitor.Exit( lck );
					}
				} else OnReferenceValidated(this, e);
			}
			catch(Exception funcex) {
				zi ex = new zi(funcex, -1, "An unhandled error occurred in the ReferenceValidated event handler: " + funcex.Message);
				if (OnError != null) {
					SoapsignerErrorEventArgs errArgs = new SoapsignerErrorEventArgs();
					errArgs._ErrorCode = ex.p();
					errArgs._Description = ex.W();
					OnError(this, errArgs);
				}
				obj.f(ex);
			}
		}
	}

	/// <summary>
	/// One-way: the handler gets the index and URI, and nothing is copied back.
	/// </summary>
	[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireResolveReference(int referenceIndex, string URI) {
		object lck;
		if (OnResolveReference != null) {
			SoapsignerResolveReferenceEventArgs e = new SoapsignerResolveReferenceEventArgs();
			e.Charset = obj.IP();
			e._ReferenceIndex = referenceIndex;
			e._URI = URI;
			try {
				if (invoker != null && invoker.InvokeRequired) {
					bool lockTaken = false;
					lck = syncObj;
					try {
						System.Threading.Monitor.Enter(lck, ref lockTaken);
						IAsyncResult ar = invoker.BeginInvoke(OnResolveReference, new object[] {this, e});
						while (!ar.IsCompleted) zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					} finally {
						if (lockTaken) System.Threading.Monitor.Exit( lck );
					}
				} else OnResolveReference(this, e);
			}
			catch(Exception funcex) {
				zi ex = new zi(funcex, -1, "An unhandled error occurred in the ResolveReference event handler: " + funcex.Message);
				if (OnError != null) {
					SoapsignerErrorEventArgs errArgs = new SoapsignerErrorEventArgs();
					errArgs._ErrorCode = ex.p();
					errArgs._Description = ex.W();
					OnError(this, errArgs);
				}
				obj.f(ex);
			}
		}
	}

	/// <summary>
	/// validateSignature[0] and validateChain[0] both seed the args and receive the handler's
	/// choices. The other inputs are one-way.
	/// </summary>
	[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireSignatureFound(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain) {
		object lck;
		if (OnSignatureFound != null) {
			SoapsignerSignatureFoundEventArgs e = new SoapsignerSignatureFoundEventArgs();
			e.Charset = obj.IP();
			e._Index = index;
			e._IssuerRDN = issuerRDN;
			e._SerialNumber = serialNumber;
			e._SubjectKeyID = subjectKeyID;
			e._CertFound = certFound;
			e._ValidateSignature = validateSignature[0];
			e._ValidateChain = validateChain[0];
			try {
				if ((invoker != null && invoker.InvokeRequired)) {
					bool lockTaken = false;
					lck = syncObj;
					try {
						System.Threading.Monitor.Enter(lck, ref lockTaken);
						IAsyncResult ar = invoker.BeginInvoke(OnSignatureFound, new object[] {this, e});
						while (!ar.IsCompleted) zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					} finally {
						if (lockTaken) System.Threading.Monitor.Exit( lck );
					}
				} else OnSignatureFound(this, e);
			}
			catch(Exception funcex) {
				zi ex = new zi(funcex, -1, "An unhandled error occurred in the SignatureFound event handler: " + funcex.Message);
				if (OnError != null) {
					SoapsignerErrorEventArgs errArgs = new SoapsignerErrorEventArgs();
					errArgs._ErrorCode = ex.p();
					errArgs._Description = ex.W();
					OnError(this, errArgs);
				}
				obj.f(ex);
			}
			// Both flags are copied back in order after the handler, even when it threw.
			validateSignature[0] = e._ValidateSignature;
			validateChain[0] = e._ValidateChain;
		}
	}

	/// <summary>
	/// One-way: the index, identifiers and validation result are passed through unchanged.
	/// </summary>
	[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireSignatureValidated(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult) {
		object lck;
		if (OnSignatureValidated != null) {
			SoapsignerSignatureValidatedEventArgs e = new SoapsignerSignatureValidatedEventArgs();
			e.Charset = obj.IP();
			e._Index = index;
			e._IssuerRDN = issuerRDN;
			e._SerialNumber = serialNumber;
			e._SubjectKeyID = subjectKeyID;
			e._ValidationResult = validationResult;
			try {
				if (invoker != null && invoker.InvokeRequired) {
					bool lockTaken = false;
					lck = syncObj;
					try {
						System.Threading.Monitor.Enter(lck, ref lockTaken);
						IAsyncResult ar = invoker.BeginInvoke(OnSignatureValidated, new object[] {this, e});
						while (!ar.IsCompleted) zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					} finally {
						if (lockTaken) System.Threading.Monitor.Exit( lck );
					}
				} else OnSignatureValidated(this, e);
			}
			catch(Exception funcex) {
				zi ex = new zi(funcex, -1, "An unhandled error occurred in the SignatureValidated event handler: " + funcex.Message);
				if (OnError != null) {
					SoapsignerErrorEventArgs errArgs = new SoapsignerErrorEventArgs();
					errArgs._ErrorCode = ex.p();
					errArgs._Description = ex.W();
					OnError(this, errArgs);
				}
				obj.f(ex);
			}
		}
	}

	/// <summary>
	/// Handles validateTimestamp[0] and validateChain[0] the way FireSignatureFound handles its two
	/// flags.
	/// </summary>
	[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireTimestampFound(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain) {
		object lck;
		if (OnTimestampFound != null) {
			SoapsignerTimestampFoundEventArgs e = new SoapsignerTimestampFoundEventArgs();
			e.Charset = obj.IP();
			e._Index = index;
			e._IssuerRDN = issuerRDN;
			e._SerialNumber = serialNumber;
			e._SubjectKeyID = subjectKeyID;
			e._CertFound = certFound;
			e._ValidateTimestamp = validateTimestamp[0];
			e._ValidateChain = validateChain[0];
			try {
				if ((invoker != null && invoker.InvokeRequired)) {
					bool lockTaken = false;
					lck = syncObj;
					try {
						System.Threading.Monitor.Enter(lck, ref lockTaken);
						IAsyncResult ar = invoker.BeginInvoke(OnTimestampFound, new object[] {this, e});
						while (!ar.IsCompleted) zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					} finally {
						if (lockTaken) System.Threading.Monitor.Exit( lck );
					}
				} else OnTimestampFound(this, e);
			}
			catch(Exception funcex) {
				zi ex = new zi(funcex, -1, "An unhandled error occurred in the TimestampFound event handler: " + funcex.Message);
				if (OnError != null) {
					SoapsignerErrorEventArgs errArgs = new SoapsignerErrorEventArgs();
					errArgs._ErrorCode = ex.p();
					errArgs._Description = ex.W();
					OnError(this, errArgs);
				}
				obj.f(ex);
			}
			// Copied back after the catch as well, so a throwing handler's partial changes
			// persist.
			validateTimestamp[0] = e._ValidateTimestamp;
			validateChain[0] = e._ValidateChain;
		}
	}

	/// <summary>
	/// timestampResponse[0] and suppressDefault[0] are two-way; TSA and the request string are
	/// inputs only.
	/// </summary>
	[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireTimestampRequest(string TSA, string timestampRequest, string[] timestampResponse, bool[] suppressDefault) {
		object lck;
		if (OnTimestampRequest != null) {
			SoapsignerTimestampRequestEventArgs e = new SoapsignerTimestampRequestEventArgs();
			e.Charset = obj.IP();
			e._TSA = TSA;
			e._TimestampRequest = timestampRequest;
			e._TimestampResponse = timestampResponse[0];
			e._SuppressDefault = suppressDefault[0];
			try {
				if ((invoker != null && invoker.InvokeRequired)) {
					bool lockTaken = false;
					lck = syncObj;
					try {
						System.Threading.Monitor.Enter(lck, ref lockTaken);
						IAsyncResult ar = invoker.BeginInvoke(OnTimestampRequest, new object[] {this, e});
						while (!ar.IsCompleted) zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					} finally {
						if (lockTaken) System.Threading.Monitor.Exit( lck );
					}
				} else OnTimestampRequest(this, e);
			}
			catch(Exception funcex) {
				zi ex = new zi(funcex, -1, "An unhandled error occurred in the TimestampRequest event handler: " + funcex.Message);
				if (OnError != null) {
					SoapsignerErrorEventArgs errArgs = new SoapsignerErrorEventArgs();
					errArgs._ErrorCode = ex.p();
					errArgs._Description = ex.W();
					OnError(this, errArgs);
				}
				obj.f(ex);
			}
			// Both slots are written back even if the handler threw, so a response set before the
			// exception still reaches the caller.
			timestampResponse[0] = e._TimestampResponse;
			suppressDefault[0] = e._SuppressDefault;
		}
	}

	/// <summary>
	/// All eight inputs are one-way.
	/// </summary>
	[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireTimestampValidated(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails) {
		object lck;
		if (OnTimestampValidated != null) {
			SoapsignerTimestampValidatedEventArgs e = new SoapsignerTimestampValidatedEventArgs();
			e.Charset = obj.IP();
			e._Index = index;
			e._IssuerRDN = issuerRDN;
			e._SerialNumber = serialNumber;
			e._SubjectKeyID = subjectKeyID;
			e._Time = time;
			e._ValidationResult = validationResult;
			e._ChainValidationResult = chainValidationResult;
			e._ChainValidationDetails = chainValidationDetails;
			try {
				if (invoker != null && invoker.InvokeRequired) {
					bool lockTaken = false;
					lck = syncObj;
					try {
						System.Threading.Monitor.Enter(lck, ref lockTaken);
						IAsyncResult ar = invoker.BeginInvoke(OnTimestampValidated, new object[] {this, e});
						while (!ar.IsCompleted) zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					} finally {
						if (lockTaken) System.Threading.Monitor.Exit( lck );
					}
				} else OnTimestampValidated(this, e);
			}
			catch(Exception funcex) {
				zi ex = new zi(funcex, -1, "An unhandled error occurred in the TimestampValidated event handler: " + funcex.Message);
				if (OnError != null) {
					SoapsignerErrorEventArgs errArgs = new SoapsignerErrorEventArgs();
					errArgs._ErrorCode = ex.p();
					errArgs._Description = ex.W();
					OnError(this, errArgs);
				}
				obj.f(ex);
			}
		}
	}

	/// <summary>
	/// One-way: host and CA names only.
	/// </summary>
	[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireTLSCertNeeded(string host, string CANames) {
		object lck;
		if (OnTLSCertNeeded != null) {
			SoapsignerTLSCertNeededEventArgs e = new SoapsignerTLSCertNeededEventArgs();
			e.Charset = obj.IP();
			e._Host = host;
			e._CANames = CANames;
			try {
				if (invoker != null && invoker.InvokeRequired) {
					bool lockTaken = false;
					lck = syncObj;
					try {
						System.Threading.Monitor.Enter(lck, ref lockTaken);
						IAsyncResult ar = invoker.BeginInvoke(OnTLSCertNeeded, new object[] {this, e});
						while (!ar.IsCompleted) zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					} finally {
						if (lockTaken) System.Threading.Monitor.Exit( lck );
					}
				} else OnTLSCertNeeded(this, e);
			}
			catch(Exception funcex) {
				zi ex = new zi(funcex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + funcex.Message);
				if (OnError != null) {
					SoapsignerErrorEventArgs errArgs = new SoapsignerErrorEventArgs();
					errArgs._ErrorCode = ex.p();
					errArgs._Description = ex.W();
					OnError(this, errArgs);
				}
				obj.f(ex);
			}
		}
	}

	/// <summary>
	/// accept[0] is an in/out slot. With no handler attached, accept[0] is left exactly as passed.
	/// </summary>
	[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
		object lck;
		if (OnTLSCertValidate != null) {
			SoapsignerTLSCertValidateEventArgs e = new SoapsignerTLSCertValidateEventArgs();
			e.Charset = obj.IP();
			e._ServerHost = serverHost;
			e._ServerIP = serverIP;
			e._Accept = accept[0];
			try {
				if ((invoker != null && invoker.InvokeRequired)) {
					bool lockTaken = false;
					lck = syncObj;
					try {
						System.Threading.Monitor.Enter(lck, ref lockTaken);
						IAsyncResult ar = invoker.BeginInvoke(OnTLSCertValidate, new object[] {this, e});
						while (!ar.IsCompleted) zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					} finally {
						if (lockTaken) System.Threading.Monitor.Exit( lck );
					}
				} else OnTLSCertValidate(this, e);
			}
			catch(Exception funcex) {
				zi ex = new zi(funcex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + funcex.Message);
				if (OnError != null) {
					SoapsignerErrorEventArgs errArgs = new SoapsignerErrorEventArgs();
					errArgs._ErrorCode = ex.p();
					errArgs._Description = ex.W();
					OnError(this, errArgs);
				}
				obj.f(ex);
			}
			// Written back after the catch, so the handler's last Accept value stands even if it
			// later threw.
			accept[0] = e._Accept;
		}
	}

	/// <summary>
	/// abort[0] is the only in/out slot; the host, version, cipher suite and connection id are
	/// inputs only.
	/// </summary>
	[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
		object lck;
		if (OnTLSEstablished != null) {
			SoapsignerTLSEstablishedEventArgs e = new SoapsignerTLSEstablishedEventArgs();
			e.Charset = obj.IP();
			e._Host = host;
			e._Version = version;
			e._Ciphersuite = ciphersuite;
			e._ConnectionId = connectionId;
			e._Abort = abort[0];
			try {
				if ((invoker != null && invoker.InvokeRequired)) {
					bool lockTaken = false;
					lck = syncObj;
					try {
						System.Threading.Monitor.Enter(lck, ref lockTaken);
						IAsyncResult ar = invoker.BeginInvoke(OnTLSEstablished, new object[] {this, e});
						while (!ar.IsCompleted) zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					} finally {
						if (lockTaken) System.Threading.Monitor.Exit( lck );
					}
				} else OnTLSEstablished(this, e);
			}
			catch(Exception funcex) {
				zi ex = new zi(funcex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + funcex.Message);
				if (OnError != null) {
					SoapsignerErrorEventArgs errArgs = new SoapsignerErrorEventArgs();
					errArgs._ErrorCode = ex.p();
					errArgs._Description = ex.W();
					OnError(this, errArgs);
				}
				obj.f(ex);
			}
			// The handler's final Abort value is returned through the array.
			abort[0] = e._Abort;
		}
	}

	/// <summary>
	/// abort[0] is an in/out slot, as in FireTLSEstablished.
	/// </summary>
	[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireTLSHandshake(string host, bool[] abort) {
		object lck;
		if (OnTLSHandshake != null) {
			SoapsignerTLSHandshakeEventArgs e = new SoapsignerTLSHandshakeEventArgs();
			e.Charset = obj.IP();
			e._Host = host;
			e._Abort = abort[0];
			try {
				if ((invoker != null && invoker.InvokeRequired)) {
					bool lockTaken = false;
					lck = syncObj;
					try {
						System.Threading.Monitor.Enter(lck, ref lockTaken);
						IAsyncResult ar = invoker.BeginInvoke(OnTLSHandshake, new object[] {this, e});
						while (!ar.IsCompleted) zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					} finally {
						if (lockTaken) System.Threading.Monitor.Exit( lck );
					}
				} else OnTLSHandshake(this, e);
			}
			catch(Exception funcex) {
				zi ex = new zi(funcex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + funcex.Message);
				if (OnError != null) {
					SoapsignerErrorEventArgs errArgs = new SoapsignerErrorEventArgs();
					errArgs._ErrorCode = ex.p();
					errArgs._Description = ex.W();
					OnError(this, errArgs);
				}
				obj.f(ex);
			}
			// Copied back unconditionally once a handler exists.
			abort[0] = e._Abort;
		}
	}

	/// <summary>
	/// One-way: only the host reaches the handler.
	/// </summary>
	[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireTLSShutdown(string host) {
		object lck;
		if (OnTLSShutdown != null) {
			SoapsignerTLSShutdownEventArgs e = new SoapsignerTLSShutdownEventArgs();
			e.Charset = obj.IP();
			e._Host = host;
			try {
				if (invoker != null && invoker.InvokeRequired) {
					bool lockTaken = false;
					lck = syncObj;
					try {
						System.Threading.Monitor.Enter(lck, ref lockTaken);
						IAsyncResult ar = invoker.BeginInvoke(OnTLSShutdown, new object[] {this, e});
						while (!ar.IsCompleted) zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					} finally {
						if (lockTaken) System.Threading.Monitor.Exit( lck );
					}
				} else OnTLSShutdown(this, e);
			}
			catch(Exception funcex) {
				zi ex = new zi(funcex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + funcex.Message);
				if (OnError != null) {
					SoapsignerErrorEventArgs errArgs = new SoapsignerErrorEventArgs();
					errArgs._ErrorCode = ex.p();
					errArgs._Description = ex.W();
					OnError(this, errArgs);
				}
				obj.f(ex);
			}
		}
	}


	#endregion;

	#region PropertiesA

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("SOAPSigner")]
	[Description("The certificates that must be rejected as trust anchors.")]
	public CertificateList BlockedCertificates {
	  // Each read wraps obj's current list in a new CertificateList, so two reads return different
	  // wrapper objects; a null from obj becomes null.
	  get {
		try {
		  QnT retVal = obj.iP();
		  return retVal == null ? null : new CertificateList(retVal, false, 0);
		} catch (zi e) {
		  throw new SecureBlackboxException(e);
		}
	  }
	  // Passes the wrapper's underlying object to obj.QG, not the wrapper itself; null is passed
	  // through as null.
	  set {
		try {
		  obj.QG(value == null ? null : (QnT)value.GetUnderlyingObject());
		} catch (zi e) {
		  throw new SecureBlackboxException(e);
		}
	  }
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("SOAPSigner")]
	[Description("A collection of certificates included in the electronic signature.")]
	public CertificateList Certificates {
	  // Getter-only lists like this one pass true as the wrapper's second argument, while the
	  // settable lists pass false.
	  get {
		try {
		  QnT retVal = obj.ih();
		  return retVal == null ? null : new CertificateList(retVal, true, 0);
		} catch (zi e) {
		  throw new SecureBlackboxException(e);
		}
	  }
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("SOAPSigner")]
	[Description("A collection of certificate revocation lists embedded into the signature by the signer.")]
	public CRLList CRLs {
	  // Getter-only, with true as the second wrapper argument, like Certificates.
	  get {
		try {
		  Qnv retVal = obj.ik();
		  return retVal == null ? null : new CRLList(retVal, true, 0);
		} catch (zi e) {
		  throw new SecureBlackboxException(e);
		}
	  }
	}

	[ReadOnly(true)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("SOAPSigner")]
	[Description("Provides access to external signing and DC parameters.")]
	public ExternalCrypto ExternalCrypto {
	  // Object-valued settings like this one rethrow as SecureBlackboxSoapsignerException, while
	  // the list properties use SecureBlackboxException.
	  get {
		try {
		  QOQ retVal = obj.iT();
		  return retVal == null ? null : new ExternalCrypto(retVal);
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	}

	/// <summary>
	/// The designer finds ShouldSerialize methods by naming convention. Returning false keeps this
	/// property out of generated designer code even though it is marked Content.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeExternalCrypto() {
		return false;
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("SOAPSigner")]
	[Description("Additional certificates for chain validation.")]
	public CertificateList KnownCertificates {
	  // Settable list: reads wrap with false as the second argument, and writes go through obj.QO.
	  get {
		try {
		  QnT retVal = obj.ii();
		  return retVal == null ? null : new CertificateList(retVal, false, 0);
		} catch (zi e) {
		  throw new SecureBlackboxException(e);
		}
	  }
	  // A list taken from another component is accepted, since only its underlying object is
	  // passed on.
	  set {
		try {
		  obj.QO(value == null ? null : (QnT)value.GetUnderlyingObject());
		} catch (zi e) {
		  throw new SecureBlackboxException(e);
		}
	  }
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("SOAPSigner")]
	[Description("Additional CRLs for chain validation.")]
	public CRLList KnownCRLs {
	  // Same wrap and unwrap pattern as KnownCertificates, using CRL types.
	  get {
		try {
		  Qnv retVal = obj.iV();
		  return retVal == null ? null : new CRLList(retVal, false, 0);
		} catch (zi e) {
		  throw new SecureBlackboxException(e);
		}
	  }
	  set {
		try {
		  obj.Qw(value == null ? null : (Qnv)value.GetUnderlyingObject());
		} catch (zi e) {
		  throw new SecureBlackboxException(e);
		}
	  }
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("SOAPSigner")]
	[Description("Additional OCSP responses for chain validation.")]
	public OCSPResponseList KnownOCSPs {
	  // Same pattern for OCSP responses, with the setter forwarding to obj.Qr.
	  get {
		try {
		  QnH retVal = obj.iR();
		  return retVal == null ? null : new OCSPResponseList(retVal, false, 0);
		} catch (zi e) {
		  throw new SecureBlackboxException(e);
		}
	  }
	  set {
		try {
		  obj.Qr(value == null ? null : (QnH)value.GetUnderlyingObject());
		} catch (zi e) {
		  throw new SecureBlackboxException(e);
		}
	  }
	}

	[ReadOnly(true)]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Category("SOAPSigner")]
	[Description("Provides access to new signature properties.")]
	public SOAPSignature NewSignature {
	  // A new SOAPSignature wrapper is built on every read around obj.S().
	  get {
		try {
		  QJw retVal = obj.S();
		  return retVal == null ? null : new SOAPSignature(retVal);
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	}

	/// <summary>
	/// Always false, so the designer never writes NewSignature into generated code.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeNewSignature() {
		return false;
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("SOAPSigner")]
	[Description("A collection of OCSP responses embedded into the signature.")]
	public OCSPResponseList OCSPs {
	  get {
		try {
		  // @in is obj's member named in, escaped because in is a C# keyword.
		  QnH retVal = obj.@in();
		  return retVal == null ? null : new OCSPResponseList(retVal, true, 0);
		} catch (zi e) {
		  throw new SecureBlackboxException(e);
		}
	  }
	}

	[ReadOnly(true)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("SOAPSigner")]
	[Description("The proxy server settings.")]
	public ProxySettings Proxy {
	  get {
		try {
		  // A new ProxySettings wrapper is built on every read; the property has no setter, so
		  // settings change through the wrapper.
		  Dv retVal = obj.im();
		  return retVal == null ? null : new ProxySettings(retVal);
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeProxy() {
		return false;
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("SOAPSigner")]
	[Description("A list of references to the data to be signed.")]
	public XMLReferenceList References {
	  get {
		try {
		  // Settable reference list; the setter below uses the list overload of obj.C.
		  QGc retVal = obj.d();
		  return retVal == null ? null : new XMLReferenceList(retVal, false, 0);
		} catch (zi e) {
		  throw new SecureBlackboxException(e);
		}
	  }
	  set {
		try {
		  obj.C(value == null ? null : (QGc)value.GetUnderlyingObject());
		} catch (zi e) {
		  throw new SecureBlackboxException(e);
		}
	  }
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("SOAPSigner")]
	[Description("Provides details of all signatures found in the SOAP message.")]
	public SOAPSignatureList Signatures {
	  get {
		try {
		  // Read-only list of signatures, wrapped with true like the other getter-only lists.
		  QJr retVal = obj.g();
		  return retVal == null ? null : new SOAPSignatureList(retVal, true, 0);
		} catch (zi e) {
		  throw new SecureBlackboxException(e);
		}
	  }
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Category("SOAPSigner")]
	[Description("The certificate to be used for signing.")]
	public Certificate SigningCertificate {
	  get {
		try {
		  Qnc retVal = obj.ig();
		  return retVal == null ? null : new Certificate(retVal);
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	  set {
		try {
		  // A single certificate is unwrapped with Unwrap rather than GetUnderlyingObject; null
		  // passes as null.
		  obj.Qf(value == null ? null : value.Unwrap());
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSigningCertificate() {
		// Unlike the other ShouldSerialize methods, this serializes only when a certificate is
		// set. It reads the getter, so a zi from obj surfaces as SecureBlackboxSoapsignerException
		// during designer serialization.
		return SigningCertificate != null;
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("SOAPSigner")]
	[Description("The signing certificate chain.")]
	public CertificateList SigningChain {
	  get {
		try {
		  // Settable chain list; writes go through obj.QU.
		  QnT retVal = obj.iy();
		  return retVal == null ? null : new CertificateList(retVal, false, 0);
		} catch (zi e) {
		  throw new SecureBlackboxException(e);
		}
	  }
	  set {
		try {
		  obj.QU(value == null ? null : (QnT)value.GetUnderlyingObject());
		} catch (zi e) {
		  throw new SecureBlackboxException(e);
		}
	  }
	}

	[ReadOnly(true)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("SOAPSigner")]
	[Description("Manages network connection settings.")]
	public SocketSettings SocketSettings {
	  get {
		try {
		  // A new SocketSettings wrapper is built on every read.
		  Db retVal = obj.iB();
		  return retVal == null ? null : new SocketSettings(retVal);
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSocketSettings() {
		return false;
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("SOAPSigner")]
	[Description("Contains a collection of timestamps for the processed document.")]
	public TimestampInfoList Timestamps {
	  get {
		try {
		  // The returned type is named in, escaped with @ because it is a keyword.
		  @in retVal = obj.iE();
		  return retVal == null ? null : new TimestampInfoList(retVal, true, 0);
		} catch (zi e) {
		  throw new SecureBlackboxException(e);
		}
	  }
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("SOAPSigner")]
	[Description("The TLS client certificate chain.")]
	public CertificateList TLSClientChain {
	  get {
		try {
		  // @is is obj's member named is, escaped for the same keyword reason.
		  QnT retVal = obj.@is();
		  return retVal == null ? null : new CertificateList(retVal, false, 0);
		} catch (zi e) {
		  throw new SecureBlackboxException(e);
		}
	  }
	  set {
		try {
		  obj.QK(value == null ? null : (QnT)value.GetUnderlyingObject());
		} catch (zi e) {
		  throw new SecureBlackboxException(e);
		}
	  }
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("SOAPSigner")]
	[Description("The TLS server's certificate chain.")]
	public CertificateList TLSServerChain {
	  get {
		try {
		  // Read-only server chain, wrapped with true like the other getter-only lists.
		  QnT retVal = obj.iQ();
		  return retVal == null ? null : new CertificateList(retVal, true, 0);
		} catch (zi e) {
		  throw new SecureBlackboxException(e);
		}
	  }
	}

	[ReadOnly(true)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("SOAPSigner")]
	[Description("Manages TLS layer settings.")]
	public TLSSettings TLSSettings {
	  get {
		try {
		  // A new TLSSettings wrapper is built on every read; it is excluded from designer
		  // serialization below.
		  zQ retVal = obj.iC();
		  return retVal == null ? null : new TLSSettings(retVal);
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeTLSSettings() {
		return false;
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("SOAPSigner")]
	[Description("A list of trusted certificates for chain validation.")]
	public CertificateList TrustedCertificates {
	  get {
		try {
		  // @if is escaped because if is a keyword; the setter forwards to obj.Qn.
		  QnT retVal = obj.@if();
		  return retVal == null ? null : new CertificateList(retVal, false, 0);
		} catch (zi e) {
		  throw new SecureBlackboxException(e);
		}
	  }
	  set {
		try {
		  obj.Qn(value == null ? null : (QnT)value.GetUnderlyingObject());
		} catch (zi e) {
		  throw new SecureBlackboxException(e);
		}
	  }
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("SOAPSigner")]
	[Description("Specifies namespaces for XPath expression.")]
	public XMLNamespaceList XPathNamespaces {
	  get {
		try {
		  // The getter goes through the xn interface cast to reach that interface's S, while the
		  // setter calls the QGU overload of obj.S directly.
		  QGU retVal = ((xn)obj).S();
		  return retVal == null ? null : new XMLNamespaceList(retVal, false, 0);
		} catch (zi e) {
		  throw new SecureBlackboxException(e);
		}
	  }
	  set {
		try {
		  obj.S(value == null ? null : (QGU)value.GetUnderlyingObject());
		} catch (zi e) {
		  throw new SecureBlackboxException(e);
		}
	  }
	}

#endregion
#region PropertiesB

	[Browsable(true)]
	[DefaultValue(false)]
	[Category("SOAPSigner")]
	[Description("Specifies whether component should validate any present signatures when the document is opened.")]
	public bool AutoValidateSignatures {
	  get {
		try {
		  // Scalar settings like this one are one forwarding call each way, with zi rethrown as
		  // SecureBlackboxSoapsignerException.
		  return obj.iL();
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	  set {
		try {
		  obj.Qp(value);
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	}

	[Browsable(true)]
	[DefaultValue(SoapsignerEmbedCertificateMethods.cwecInBinarySecurityToken)]
	[Category("SOAPSigner")]
	[Description("Controls the certificate disposition within the signature.")]
	public SoapsignerEmbedCertificateMethods EmbedCertificateMethod {
	  get {
		try {
		  // obj's int is cast to the enum without a range check, so an unknown int appears as an
		  // undefined enum value.
		  return (SoapsignerEmbedCertificateMethods)(obj.O());
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	  set {
		try {
		  // The enum's int form is passed unchecked; an undefined value gets through the cast.
		  obj.H((int)value);
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	}

	[Browsable(true)]
	[DefaultValue("")]
	[Category("SOAPSigner")]
	[Description("Specifies XML encoding.")]
	public string Encoding {
	  get {
		try {
		  // Read and written through the xn interface, matching the constructor's seeding call.
		  return ((xn)obj).E();
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	  set {
		try {
		  ((xn)obj).R((string)value);
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	}

	[Browsable(true)]
	[DefaultValue(false)]
	[Category("SOAPSigner")]
	[Description("Reserved.")]
	public bool FIPSMode {
	  get {
		try {
		  // Both the read and the write go through the zp cast, which selects zp's d among obj's
		  // several d overloads.
		  return ((zp)obj).d();
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	  set {
		try {
		  ((zp)obj).d(value);
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	}

	[Browsable(true)]
	[DefaultValue(false)]
	[Category("SOAPSigner")]
	[Description("Makes the component tolerant to chain validation errors.")]
	public bool IgnoreChainValidationErrors {
	  get {
		try {
		  return obj.iO();
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	  set {
		try {
		  obj.QT(value);
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Category("SOAPSigner")]
	[Description("Use this property to pass the input to component in the byte array form.")]
	public byte[] InputBytes {
	  get {
		try {
		  // Returns whatever the xr interface's O gives; this getter makes no copy of its own.
		  return ((xr)obj).O();
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	  set {
		try {
		  // Clone makes a shallow copy of the array, so later changes to the caller's array do not
		  // reach obj; null is passed as null.
		  obj.x(value == null ? null : (byte[])value.Clone());
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	}

	[Browsable(true)]
	[DefaultValue("")]
	[Category("SOAPSigner")]
	[Description("Specifies the SOAP message to be signed.")]
	public string InputFile {
	  get {
		try {
		  // Read through xr.C and written through xr.b, as seeded in the constructor.
		  return ((xr)obj).C();
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	  set {
		try {
		  ((xr)obj).b((string)value);
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue((object)null)]
	[Category("SOAPSigner")]
	[Description("A stream containing the SOAP message to be signed.")]
	public Stream InputStream {
	  get {
		try {
		  // Read through the xr interface, while the setter uses obj.i directly.
		  return ((xr)obj).Q();
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	  set {
		try {
		  // The stream object itself is handed to obj as given.
		  obj.i(value);
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	}

	[Browsable(true)]
	[DefaultValue(false)]
	[Category("SOAPSigner")]
	[Description("Switches the component to the offline mode.")]
	public bool OfflineMode {
	  get {
		try {
		  return obj.iw();
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	  set {
		try {
		  obj.Qc(value);
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[ReadOnly(true)]
	[Category("SOAPSigner")]
	[Description("Use this property to read the output the component object has produced.")]
	public byte[] OutputBytes {
	  get {
		try {
		  // Read-only: there is no setter, and the array comes straight from xr.E().
		  return ((xr)obj).E();
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	}

	[Browsable(true)]
	[DefaultValue("")]
	[Category("SOAPSigner")]
	[Description("A file where the signed SOAP message will be saved.")]
	public string OutputFile {
	  get {
		try {
		  // Read through xr.a(), written through obj.Qy.
		  return ((xr)obj).a();
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	  set {
		try {
		  obj.Qy((string)value);
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue((object)null)]
	[Category("SOAPSigner")]
	[Description("A stream to write the signed SOAP message to.")]
	public Stream OutputStream {
	  get {
		try {
		  // Read through obj.x() and written through obj.QQ.
		  return obj.x();
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	  set {
		try {
		  obj.QQ(value);
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	}

	[Browsable(true)]
	[DefaultValue("")]
	[Category("SOAPSigner")]
	[Description("Specifies a pre-defined profile to apply when creating the signature.")]
	public string Profile {
	  get {
		try {
		  // Read through ij and written through QH, seeded empty in the constructor.
		  return obj.ij();
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	  set {
		try {
		  obj.QH((string)value);
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	}

	[Browsable(true)]
	[DefaultValue(SoapsignerRevocationChecks.crcAuto)]
	[Category("SOAPSigner")]
	[Description("Specifies the kind(s) of revocation check to perform.")]
	public SoapsignerRevocationChecks RevocationCheck {
	  get {
		try {
		  // The int from iD is cast to the enum unchecked, just as EmbedCertificateMethod does.
		  return (SoapsignerRevocationChecks)(obj.iD());
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	  set {
		try {
		  obj.QJ((int)value);
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	}

	[Browsable(true)]
	[DefaultValue(-1)]
	[Category("SOAPSigner")]
	[Description("Specifies the SecurityHeader index.")]
	public int SecurityHeaderIndex {
	  get {
		try {
		  // Starts at -1 from the constructor's seeding call.
		  return obj.f();
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	  set {
		try {
		  obj.C((int)value);
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	}

	[Browsable(true)]
	[DefaultValue("")]
	[Category("SOAPSigner")]
	[Description("The address of the timestamping server.")]
	public string TimestampServer {
	  get {
		try {
		  // Read through ix, written through Qa, seeded empty.
		  return obj.ix();
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	  set {
		try {
		  obj.Qa((string)value);
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	}

	[Browsable(true)]
	[DefaultValue("")]
	[Category("SOAPSigner")]
	[Description("The time point at which signature validity is to be established.")]
	public string ValidationMoment {
	  get {
		try {
		  // Read through ia, written through Qv, seeded empty.
		  return obj.ia();
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	  set {
		try {
		  obj.Qv((string)value);
		} catch (zi e) {
		  throw new SecureBlackboxSoapsignerException(e);
		}
	  }
	}

#endregion
#region Methods

	/// <summary>
	/// Each public method starts with the same lazy license step, then forwards to obj and turns a
	/// zi into SecureBlackboxSoapsignerException; other exception types pass through unwrapped.
	/// </summary>
	public int AddBodyReference(string customId, bool autoGenerateId) {
		if (!rtk_pass) {
			f.L(923, typeof(Soapsigner), rtk);
			rtk_pass = true;
		}
	  try {
		// Returns obj.H's int unchanged. obj.H also has overloads used by GetTextContent,
		// SignExternal and Timestamp.
		return obj.H(customId, autoGenerateId);
	  } catch (zi e) {
		throw new SecureBlackboxSoapsignerException(e);
	  }
	}

	/// <summary>
	/// data is passed to obj as given, unlike the InputBytes setter, which clones its array.
	/// </summary>
	public int AddDataReference(string dataURI, byte[] data) {
		if (!rtk_pass) {
			f.L(923, typeof(Soapsigner), rtk);
			rtk_pass = true;
		}
	  try {
		// The int result of obj.M is returned unchanged.
		return obj.M(dataURI, data);
	  } catch (zi e) {
		throw new SecureBlackboxSoapsignerException(e);
	  }
	}

	/// <summary>
	/// All three arguments are passed unchanged to the three-argument overload of obj.S.
	/// </summary>
	public int AddReference(string targetXmlElement, string customId, bool autoGenerateId) {
		if (!rtk_pass) {
			f.L(923, typeof(Soapsigner), rtk);
			rtk_pass = true;
		}
	  try {
		return obj.S(targetXmlElement, customId, autoGenerateId);
	  } catch (zi e) {
		throw new SecureBlackboxSoapsignerException(e);
	  }
	}

	/// <summary>
	/// sigIndex goes through unchecked, so any range checking happens in obj.
	/// </summary>
	public void AddTimestampValidationData(int sigIndex) {
		if (!rtk_pass) {
			f.L(923, typeof(Soapsigner), rtk);
			rtk_pass = true;
		}
	  try {
		obj.d(sigIndex);
	  } catch (zi e) {
		throw new SecureBlackboxSoapsignerException(e);
	  }
	}

	/// <summary>
	/// Forwards sigIndex to obj.a(int) unchanged.
	/// </summary>
	public void AddValidationDataRefs(int sigIndex) {
		if (!rtk_pass) {
			f.L(923, typeof(Soapsigner), rtk);
			rtk_pass = true;
		}
	  try {
		obj.a(sigIndex);
	  } catch (zi e) {
		throw new SecureBlackboxSoapsignerException(e);
	  }
	}

	/// <summary>
	/// Forwards sigIndex to obj.f(int); this is a different overload from the f(zi) the Fire
	/// methods call.
	/// </summary>
	public void AddValidationDataValues(int sigIndex) {
		if (!rtk_pass) {
			f.L(923, typeof(Soapsigner), rtk);
			rtk_pass = true;
		}
	  try {
		obj.f(sigIndex);
	  } catch (zi e) {
		throw new SecureBlackboxSoapsignerException(e);
	  }
	}

	/// <summary>
	/// The flag is handed to obj.S(bool); nothing else changes here.
	/// </summary>
	public void Close(bool saveChanges) {
		if (!rtk_pass) {
			f.L(923, typeof(Soapsigner), rtk);
			rtk_pass = true;
		}
	  try {
		obj.S(saveChanges);
	  } catch (zi e) {
		throw new SecureBlackboxSoapsignerException(e);
	  }
	}

	public string Config(string configurationString) {
		if (!rtk_pass) {
			f.L(923, typeof(Soapsigner), rtk);
			rtk_pass = true;
		}
	  // An exact, case-sensitive "NodeID" is answered from r.A() and never reaches obj. It sits
	  // outside the try, so an exception from r.A() is not wrapped. For example, "nodeid" falls
	  // through to obj.
	  if (configurationString == ("NodeID")) {
		return r.A();
	  }
	  try {
		// Every other configuration string goes to zp's S through the interface cast.
		return ((zp)obj).S(configurationString);
	  } catch (zi e) {
		throw new SecureBlackboxSoapsignerException(e);
	  }
	}

	public string DoAction(string actionID, string actionParams) {
		if (!rtk_pass) {
			f.L(923, typeof(Soapsigner), rtk);
			rtk_pass = true;
		}
	  try {
		// Both strings go to obj.kA, and its result is returned as is.
		return obj.kA(actionID, actionParams);
	  } catch (zi e) {
		throw new SecureBlackboxSoapsignerException(e);
	  }
	}

	public string ExtractAsyncData(string asyncReply) {
		if (!rtk_pass) {
			f.L(923, typeof(Soapsigner), rtk);
			rtk_pass = true;
		}
	  try {
		// The reply string goes to obj.E(string), which is distinct from the parameterless E used
		// elsewhere.
		return obj.E(asyncReply);
	  } catch (zi e) {
		throw new SecureBlackboxSoapsignerException(e);
	  }
	}

	public string GetInnerXML(string XPath) {
		if (!rtk_pass) {
			f.L(923, typeof(Soapsigner), rtk);
			rtk_pass = true;
		}
	  try {
		// The XPath string is passed as given to obj.a(string).
		return obj.a(XPath);
	  } catch (zi e) {
		throw new SecureBlackboxSoapsignerException(e);
	  }
	}

	public string GetOuterXML(string XPath) {
		if (!rtk_pass) {
			f.L(923, typeof(Soapsigner), rtk);
			rtk_pass = true;
		}
	  try {
		// The XPath string goes to obj.J.
		return obj.J(XPath);
	  } catch (zi e) {
		throw new SecureBlackboxSoapsignerException(e);
	  }
	}

	public string GetTextContent(string XPath) {
		if (!rtk_pass) {
			f.L(923, typeof(Soapsigner), rtk);
			rtk_pass = true;
		}
	  try {
		// Uses the string overload of obj.H.
		return obj.H(XPath);
	  } catch (zi e) {
		throw new SecureBlackboxSoapsignerException(e);
	  }
	}

	public void Open() {
		if (!rtk_pass) {
			f.L(923, typeof(Soapsigner), rtk);
			rtk_pass = true;
		}
	  try {
		// Calls the parameterless obj.a() directly, whereas Sign reaches an a() through the QJc
		// interface.
		obj.a();
	  } catch (zi e) {
		throw new SecureBlackboxSoapsignerException(e);
	  }
	}

	public void Revalidate(int sigIndex) {
		if (!rtk_pass) {
			f.L(923, typeof(Soapsigner), rtk);
			rtk_pass = true;
		}
	  try {
		// sigIndex goes to obj.K unchanged.
		obj.K(sigIndex);
	  } catch (zi e) {
		throw new SecureBlackboxSoapsignerException(e);
	  }
	}

	public void SetInnerXML(string XPath, string value) {
		if (!rtk_pass) {
			f.L(923, typeof(Soapsigner), rtk);
			rtk_pass = true;
		}
	  try {
		// The XPath and the new value go to obj.Q in that order.
		obj.Q(XPath, value);
	  } catch (zi e) {
		throw new SecureBlackboxSoapsignerException(e);
	  }
	}

	public void SetTextContent(string XPath, string value) {
		if (!rtk_pass) {
			f.L(923, typeof(Soapsigner), rtk);
			rtk_pass = true;
		}
	  try {
		// Uses the two-string overload of obj.f.
		obj.f(XPath, value);
	  } catch (zi e) {
		throw new SecureBlackboxSoapsignerException(e);
	  }
	}

	public void Sign() {
		if (!rtk_pass) {
			f.L(923, typeof(Soapsigner), rtk);
			rtk_pass = true;
		}
	  try {
		((QJc)obj).a();
	  } catch (zi e) {
		throw new SecureBlackboxSoapsignerException(e);
	  }
	}

	public string SignAsyncBegin() {
		if (!rtk_pass) {
			f.L(923, typeof(Soapsigner), rtk);
			rtk_pass = true;
		}
	  try {
		// Returns obj.p()'s string directly to the caller.
		return obj.p();
	  } catch (zi e) {
		throw new SecureBlackboxSoapsignerException(e);
	  }
	}

	public void SignAsyncEnd(string asyncReply) {
		if (!rtk_pass) {
			f.L(923, typeof(Soapsigner), rtk);
			rtk_pass = true;
		}
	  try {
		// The reply string goes to obj.b(string).
		obj.b(asyncReply);
	  } catch (zi e) {
		throw new SecureBlackboxSoapsignerException(e);
	  }
	}

	public void SignExternal() {
		if (!rtk_pass) {
			f.L(923, typeof(Soapsigner), rtk);
			rtk_pass = true;
		}
	  try {
		// Calls the parameterless overload of obj.H.
		obj.H();
	  } catch (zi e) {
		throw new SecureBlackboxSoapsignerException(e);
	  }
	}

	public void Timestamp(int sigIndex, int timestampType) {
		if (!rtk_pass) {
			f.L(923, typeof(Soapsigner), rtk);
			rtk_pass = true;
		}
	  try {
		// Both ints go to the two-int overload of obj.H unchanged.
		obj.H(sigIndex, timestampType);
	  } catch (zi e) {
		throw new SecureBlackboxSoapsignerException(e);
	  }
	}

	public void Upgrade(int sigIndex, int toForm) {
		if (!rtk_pass) {
			f.L(923, typeof(Soapsigner), rtk);
			rtk_pass = true;
		}
	  try {
		// Uses the two-int overload of obj.C, not the index or list overloads used by the
		// properties.
		obj.C(sigIndex, toForm);
	  } catch (zi e) {
		throw new SecureBlackboxSoapsignerException(e);
	  }
	}

#endregion

}
}
