/*
 * Wraps an express-checkout payment engine as a designer-friendly component. Every property and
 * method forwards to the single engine held in obj, and any GatewayException the engine throws is
 * rethrown as an InPayExpresscheckoutException. The constructor creates the engine, seeds its
 * defaults and then chooses one of several license checks; public operations call RTKCheck before
 * reaching the engine. The engine reports back through the Fire methods, which either raise events
 * directly or marshal them onto the InvokeThrough control under the syncObj lock, the same object
 * handed to the engine. Dispose releases the license and then the engine.
 */
using System;
using PaymentGateway;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing.Design;

namespace nsoftware.InPay {
	/// <summary>
	/// LicenseProviderAttribute names the provider that LicenseManager.Validate consults for this
	/// type in the constructor. DefaultEvent marks SSLStatus as the event a designer treats as
	/// primary.
	/// </summary>
	[DefaultEvent("OnSSLStatus")]
	[LicenseProviderAttribute(typeof(ExpresscheckoutExtraValues))]
	public class Expresscheckout : System.ComponentModel.Component, PaymentGateway.IInPayComponent, PaymentGateway.IComponentSettings {
		/// <summary>
		/// This is the key passed to both LicenseManager.LockContext and UnlockContext, so the same
		/// instance must reach both calls. Because it is static, every instance of the component
		/// shares it.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		/// <summary>
		/// GetHttpContext checks this first; while it stays null the lookup falls through to
		/// GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// Any exception during the lookup is swallowed and reported as null, which sends the
		/// constructor to its non-web licensing branch.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// The engine holds all request and response state. It is created once in the constructor
		/// and disposed in MyDispose, and every accessor below reads or writes it directly.
		/// </summary>
		private PaymentGateway.ExpressCheckoutEngine obj;
		/// <summary>
		/// This lock object is handed to the engine at construction and is also held by InvokeEvent
		/// for the whole of a marshalled event call.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Holds the runtime license key, taken from the constructor argument, the RuntimeLicense
		/// setter or LicenseHelper.K, and passed to LicenseHelper.Y by RTKCheck.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Holds the License returned by the final, non-web branch of the constructor; it stays
		/// null in the other branches and is released in MyDispose.
		/// </summary>
		private System.ComponentModel.License lob;
		// constructors

		public Expresscheckout() : this(null, null) {}

		public Expresscheckout(string rtk) : this(null, rtk) {}

		public Expresscheckout(System.ComponentModel.IContainer container) : this(container, null) {}

		/// <summary>
		/// Becomes true after LicenseHelper.Y has run or after the constructor's early
		/// StringHelper.L() exit. RTKCheck tests it so that Y runs at most once per instance,
		/// unless it throws.
		/// </summary>
		private bool rtk_pass = false;
		public Expresscheckout(System.ComponentModel.IContainer container, string rtk) {
			// Adding the component to the container lets the container dispose it together with
			// its other components.
			if (container != null)
				container.Add(this);
			// If any of these seeding calls throws a GatewayException, the remaining calls are
			// skipped, the exception is dropped and construction goes on to the license checks.
			try {
				// The lock object has to exist before the engine, because the engine receives it
				// in its constructor.
				syncObj = new object();
				obj = new PaymentGateway.ExpressCheckoutEngine (this, syncObj);
				// The text settings start empty, matching the DefaultValue("") attributes on the
				// properties that read them back.
				obj.SetBuyerEmail("");
				obj.SetCancelURL("");
				obj.SetInvoiceNumber("");
				obj.h("");
				((PaymentGateway.TransactionRequest)obj).SetDescription("");
				((PaymentGateway.TransactionRequest)obj).SetAmount("");
				obj.ee("");
				obj.SetPayerId("");
				obj.SetPaymentAction(0);
				obj.SetReturnURL("");
				obj.SetShippingAmount("");
				obj.y("");
				obj.SetTaxAmount("");
				// This is the same call the Timeout setter makes, so 30 becomes the initial
				// Timeout, as its DefaultValue(30) states.
				obj.rn(30);
				obj.SetToken("");
				// This is the same call the URL setter makes, so this endpoint is the URL
				// property's initial value and matches its DefaultValue attribute.
				obj.Sw("https://api-3t.paypal.com/nvp");
				obj.ec("");
			} catch (PaymentGateway.GatewayException ) {
			}

			// When StringHelper.L() is true, the instance is marked as checked and the constructor
			// returns without looking at any key or calling LicenseManager.
			if (PaymentGateway.StringHelper.L()) {
				rtk_pass = true;
				return;
			}
			// An explicit key takes precedence over the LicenseManager paths. It is stored and
			// checked at once through RTKCheck, which also sets rtk_pass so later calls skip the
			// check.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			}
			else if (GetHttpContext() != null && (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)) {
				// In the web runtime branch, the global LicenseManager.CurrentContext is swapped
				// for a RuntimeLicenseContext. Locking on the LicenseManager type keeps other code
				// that locks the same type from swapping it at the same moment. If neither this
				// branch nor the key branch applies, the last branch validates under the current
				// context and keeps the result in lob.
				lock (typeof(System.ComponentModel.LicenseManager)) {
					System.ComponentModel.LicenseContext oldContext =
						System.ComponentModel.LicenseManager.CurrentContext;
					
					try {
						System.ComponentModel.LicenseManager.CurrentContext = new PaymentGateway.RuntimeLicenseContext();
						// LockContext is called after the swap, so that while Validate runs no
						// other code can change CurrentContext without this same key.
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						// The License returned here is discarded and any exception is swallowed,
						// so lob stays null and a failed validation does not stop construction in
						// this branch.
						System.ComponentModel.LicenseManager.Validate(typeof(Expresscheckout), this);
					}
					catch (System.Exception) {}
					finally {
						// Unlocking has to come before restoring the old context, because
						// CurrentContext cannot be reassigned while it is locked. The finally
						// block makes both steps happen even after a failure.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = oldContext;
					}
				}
			} else
				lob = System.ComponentModel.LicenseManager.Validate(typeof(Expresscheckout), this);
		}
		[ParenthesizePropertyName(true), Editor(typeof(AboutExpresscheckoutTypeEditor), typeof(UITypeEditor)), Description("Information about the component. Click to visit the product web page."), DefaultValue("E-Payment Integrator 2020 - www.nsoftware.example")]
		public string About {
			get {
				// The getter always returns a fixed build string and the setter ignores its value,
				// so the property can be written by a designer but never changes.
				return "E-Payment Integrator 2020 [Build 7877]";
			}
			set {
			}
		}
		[Category("ExpressCheckout"), ParenthesizePropertyName(true), DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content), Description("Runtime license key (derived automatically from the development license)."), DefaultValue(""), Browsable(false)]
		public string RuntimeLicense {
			get {
				// A stored non-empty key is returned as is. Otherwise a key is requested from
				// LicenseHelper.K and cached in rtk, and any exception leaves it unset, so the
				// getter returns "" rather than null.
				if ((rtk != null) && (rtk.Length > 0))
					return rtk;
				else {
					try {
						int ret_code = 0;
						rtk = PaymentGateway.LicenseHelper.K(20, typeof(Expresscheckout), ref ret_code);
					}
					catch (System.Exception) {
					}
					return rtk != null ? rtk : "";
				}
			}
			set {
				// Null or empty values leave the key unchanged. "-" first passes the length test
				// and is stored, and is then replaced with null, which clears the key so the next
				// read asks LicenseHelper.K again.
				if ((value != null) && (value.Length > 0))
					rtk = value;
				if (value == "-")
					rtk = null;
			}
		}
		/// <summary>
		/// The key is validated through LicenseHelper.Y only while rtk_pass is false. If Y throws,
		/// rtk_pass stays false and the next public method call tries again. Property accessors
		/// never call this; only the methods below do.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				PaymentGateway.LicenseHelper.Y(20, typeof(Expresscheckout), rtk);
				rtk_pass = true;
			}
		}

		private void MyDispose() {
			// The license is released first and lob is nulled, so a second dispose does not
			// release it again. The engine reference is kept and disposed on every call.
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null)
				obj.Dispose();
		}

		protected override void Dispose(bool disposing) {
			// The finally block ensures that Component.Dispose still runs even if releasing the
			// license or the engine throws.
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

		public delegate void OnErrorHandler(object sender, ExpresscheckoutErrorEventArgs e);
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			ExpresscheckoutErrorEventArgs e = null;
			// Event arguments are built only when a handler is attached; with no subscribers the
			// call does nothing.
			if (OnError != null) {
				e = new ExpresscheckoutErrorEventArgs();
				// The Charset on the event arguments comes from the engine through
				// StringHelper.P(), as in the other Fire methods.
				e.Charset = ((PaymentGateway.StringHelper)obj).P();
				e._ErrorCode = errorCode;e._Description = description;
				try {
					// The call is marshalled through InvokeEvent only when the InvokeThrough
					// control reports that it is on a different thread. Otherwise the handlers run
					// synchronously on the calling thread.
					if (invoker != null && invoker.InvokeRequired)
						InvokeEvent((System.Delegate)OnError, e);
					else
						OnError((object)this, e);
				} catch (System.Exception ex) {
					// A handler exception is wrapped with code -1 and handed to the engine through
					// Z. Unlike the other Fire methods, this one does not call ReportEventError,
					// which would raise this same failing Error handler again.
					PaymentGateway.GatewayException ibpEx = new PaymentGateway.GatewayException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.Z(ibpEx);
				}	
			}
		}

		public delegate void OnSSLServerAuthenticationHandler(object sender, ExpresscheckoutSSLServerAuthenticationEventArgs e);
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			ExpresscheckoutSSLServerAuthenticationEventArgs e = null;
			if (OnSSLServerAuthentication != null) {
				e = new ExpresscheckoutSSLServerAuthenticationEventArgs();
				e.Charset = ((PaymentGateway.StringHelper)obj).P();
				e._CertEncodedB = (byte[])certEncoded;
				e._CertSubject = certSubject;e._CertIssuer = certIssuer;e._Status = status;e._Accept = accept[0];
				try {
					if (invoker != null && invoker.InvokeRequired)
						InvokeEvent((System.Delegate)OnSSLServerAuthentication, e);
					else
						OnSSLServerAuthentication((object)this, e);
				} catch (System.Exception ex) {
					PaymentGateway.GatewayException ibpEx = new PaymentGateway.GatewayException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					ReportEventError(ibpEx);
					obj.Z(ibpEx);
				}
				// The decision is copied back even when the handler threw, so a change made before
				// the exception still takes effect.
				accept[0] = e._Accept;
			}
		}

		public delegate void OnSSLStatusHandler(object sender, ExpresscheckoutSSLStatusEventArgs e);
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			ExpresscheckoutSSLStatusEventArgs e = null;
			if (OnSSLStatus != null) {
				e = new ExpresscheckoutSSLStatusEventArgs();
				e.Charset = ((PaymentGateway.StringHelper)obj).P();
				e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired)
						InvokeEvent((System.Delegate)OnSSLStatus, e);
					else
						OnSSLStatus((object)this, e);
				} catch (System.Exception ex) {
					PaymentGateway.GatewayException ibpEx = new PaymentGateway.GatewayException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					ReportEventError(ibpEx);
					obj.Z(ibpEx);
				}
			}
		}

		/// <summary>
		/// Raises OnError directly on the current thread, never through InvokeThrough, with the
		/// code and description taken from the wrapped exception through T() and W(); Charset is
		/// left unset. An exception thrown by that Error handler escapes from the calling Fire
		/// method's catch block before Z is reached.
		/// </summary>
		private void ReportEventError(PaymentGateway.GatewayException ne) {
			if (OnError != null) {
				ExpresscheckoutErrorEventArgs e = new ExpresscheckoutErrorEventArgs();
				e._ErrorCode = ne.T();
				e._Description = ne.W();
				OnError((object)this, e);
			}
		}
		/// <summary>
		/// This field is null by default, which makes every Fire method call its handlers directly.
		/// </summary>
		private Control invoker = null;
		/// <summary>Specifies a control on which all event calls are synchronized.
		///  </summary>
		/// <remarks>
		/// <p>
		/// This is useful when your application needs to update the user interface state in an event. Set it to any Control, and any call to the component's events will be synchronized to that Control's message queue.
		/// </p>
		/// </remarks>
		[DefaultValue(null), Description("If set to a valid Control, all event calls are synchronized through it."), Browsable(true)]
		public Control InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>
		/// While holding syncObj, this posts the delegate to the control's thread with BeginInvoke
		/// and calls ThreadWaiter.L with syncObj and 10 until the call completes. Control.EndInvoke
		/// then rethrows any handler exception on this thread, so the calling Fire method's catch
		/// block handles it as if the handler had run directly.
		/// </summary>
		private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs)
		{
			IAsyncResult asyncResult;
			lock (syncObj) 
			{
				asyncResult = invoker.BeginInvoke(onEventDelegate, new object[] { this, onEventArgs });
				while(!asyncResult.IsCompleted)
				{
					PaymentGateway.ThreadWaiter.L(syncObj, 10);
				}
				invoker.EndInvoke(asyncResult);
			}
		}
					

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot { get { return ((PaymentGateway.StringHelper)obj).X(); } set { obj.V(value); } }

		[ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("ExpressCheckout"), Browsable(true), Description("Acknowledgement code received from PayPal."), DefaultValue("")]
		public string Ack {
			// This and every property below rethrow the engine's GatewayException as an
			// InPayExpresscheckoutException that wraps the original, and none of them runs
			// RTKCheck.
			get {
				try {
					return ((PaymentGateway.IPaymentCredentials)obj).i();
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("ExpressCheckout"), Browsable(true), Description("Buyer's email address."), DefaultValue("")]
		public string BuyerEmail {
			get {
				try {
					return obj.GetBuyerEmail();
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
			set {
				try {
					obj.SetBuyerEmail(value);
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		[Category("ExpressCheckout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Description("URL to which the customer is returned if he decides not to pay with PayPal."), DefaultValue("")]
		public string CancelURL {
			get {
				try {
					return obj.GetCancelURL();
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
			set {
				try {
					obj.SetCancelURL(value);
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		[Category("ExpressCheckout"), Browsable(true), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Payer's contact telephone number."), DefaultValue("")]
		public string ContactPhone {
			get {
				try {
					return obj.GetContactPhone();
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		[Category("ExpressCheckout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true), Description("A set of properties related to firewall access.")]
		public Firewall Firewall {
			// Each read builds a new Firewall wrapper around the engine's settings, or returns
			// null when the engine has none. Setting null passes null to the engine; any other
			// value is unwrapped to the engine's own object first.
			get {
				try {
					PaymentGateway.FirewallSettings retVal = obj.Wt();
            	    return retVal != null ? new Firewall(retVal) : null;
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
			set {
				try {
					obj.Kc(value != null ? value.Unwrap() : null);
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return this.Firewall != null;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), Category("ExpressCheckout"), Browsable(true), Description("The current status of the component."), DefaultValue(true)]
		public bool Idle {
			get {
				try {
					return obj.DD();
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		[Category("ExpressCheckout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Description("Your own unique invoice or tracking number."), DefaultValue("")]
		public string InvoiceNumber {
			get {
				try {
					return obj.GetInvoiceNumber();
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
			set {
				try {
					obj.SetInvoiceNumber(value);
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		[Category("ExpressCheckout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(false), Description("This is the collection of items being purchased.")]
		public PayPalPaymentItemList Items {
			get {
				try {
					// A fresh list wrapper over the engine's item collection is created on every
					// read.
					return new PayPalPaymentItemList(obj.GetItems(), false);
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		[Category("ExpressCheckout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Description("An informational note about this settlement that will be displayed in the  payer's transaction history."), DefaultValue("")]
		public string Note {
			get {
				try {
					return ((PaymentGateway.TransactionRequest)obj).GetNote();
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
			set {
				try {
					obj.SetNote(value);
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		[Category("ExpressCheckout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Description("Description of items the customer is purchasing."), DefaultValue("")]
		public string OrderDescription {
			get {
				try {
					return ((PaymentGateway.TransactionRequest)obj).GetDescription();
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
			set {
				try {
					((PaymentGateway.TransactionRequest)obj).SetDescription(value);
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("ExpressCheckout"), Browsable(true), Description("The total cost of the order to the customer."), DefaultValue("")]
		public string OrderTotal {
			get {
				try {
					return ((PaymentGateway.TransactionRequest)obj).GetAmount();
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
			set {
				try {
					((PaymentGateway.TransactionRequest)obj).SetAmount(value);
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		[Category("ExpressCheckout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Description("Password for communicating with PayPal."), DefaultValue("")]
		public string Password {
			get {
				try {
					return ((PaymentGateway.IPaymentCredentials)obj).X();
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
			set {
				try {
					obj.ee(value);
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		[ReadOnly(true), Category("ExpressCheckout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true), Description("The person being billed for the current purchase.")]
		public ExpressCheckoutPayer Payer {
			get {
				try {
					PaymentGateway.PayerInfo retVal = obj.GetPayer();
					return retVal != null ? new ExpressCheckoutPayer(retVal) : null;
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializePayer() {
			return false;
		}
		[Category("ExpressCheckout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Description("Unique encrypted PayPal customer account number."), DefaultValue("")]
		public string PayerId {
			get {
				try {
					return obj.GetPayerId();
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
			set {
				try {
					obj.SetPayerId(value);
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		[ReadOnly(true), Category("ExpressCheckout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true), Description("This contains details about the express checkout payment.")]
		public PayPalPayment Payment {
			get {
				try {
					PaymentGateway.BillingInfo retVal = ((PaymentGateway.TransactionRequest)obj).GetPaymentInfo();
					return retVal != null ? new PayPalPayment(retVal) : null;
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializePayment() {
			return false;
		}
		[Category("ExpressCheckout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Description("How you want to obtain payment."), DefaultValue(ExpresscheckoutPaymentActions.aSale)]
		public ExpresscheckoutPaymentActions PaymentAction {
			// The value is converted by plain integer casts in both directions, so the enum's
			// numeric values must match the engine's codes. An unmatched number from the engine
			// comes back as an unnamed enum value.
			get {
				try {
					return (ExpresscheckoutPaymentActions) obj.GetPaymentAction();
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
			set {
				try {
					obj.SetPaymentAction((int)value);
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		[Category("ExpressCheckout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true), Description("A set of properties related to proxy access.")]
		public Proxy Proxy {
			get {
				try {
					PaymentGateway.ProxyData retVal = obj.DC();
            	    return retVal != null ? new Proxy(retVal) : null;
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
			set {
				try {
					obj.SH(value != null ? value.Unwrap() : null);
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return this.Proxy != null;
		}
		[Category("ExpressCheckout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), Browsable(true), Description("The time-stamped token value."), DefaultValue("")]
		public string ResponseToken {
			get {
				try {
					return obj.GetResponseToken();
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		[Category("ExpressCheckout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Description("URL to which the customer's browser is returned after choosing to pay with PayPal."), DefaultValue("")]
		public string ReturnURL {
			get {
				try {
					return obj.GetReturnURL();
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
			set {
				try {
					obj.SetReturnURL(value);
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		[Category("ExpressCheckout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Description("Total shipping costs for this order."), DefaultValue("")]
		public string ShippingTotal {
			get {
				try {
					return obj.GetShippingAmount();
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
			set {
				try {
					obj.SetShippingAmount(value);
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		[Category("ExpressCheckout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Description("Value to use with PayPal's Signature Authentication scheme."), DefaultValue("")]
		public string Signature {
			get {
				try {
					return ((PaymentGateway.IPaymentCredentials)obj).B();
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
			set {
				try {
					obj.y(value);
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		[Category("ExpressCheckout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor)), Browsable(true), Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		public Certificate SSLAcceptServerCert {
			// The getter wraps the engine's certificate data in a new Certificate on each read,
			// and the setter unwraps it, with null passed through in both directions; SSLCert uses
			// the same pattern.
			get {
				try {
					PaymentGateway.CertificateData retVal = obj.tF();
            	    return retVal != null ? new Certificate(retVal) : null;
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
			set {
				try {
					obj.ct(value != null ? value.Unwrap() : null);
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			// The designer persists this certificate only when one is set.
			return SSLAcceptServerCert != null;
		}
		[Category("ExpressCheckout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor)), Browsable(true), Description("The certificate to be used during SSL negotiation.")]
		public Certificate SSLCert {
			get {
				try {
					PaymentGateway.CertificateData retVal = obj.rA();
            	    return retVal != null ? new Certificate(retVal) : null;
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
			set {
				try {
					obj.rM(value != null ? value.Unwrap() : null);
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return SSLCert != null;
		}
		[ReadOnly(true), Category("ExpressCheckout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true), Description("The server certificate for the last established connection.")]
		public Certificate SSLServerCert {
			get {
				try {
					PaymentGateway.CertificateData retVal = obj.tR();
            	    return retVal != null ? new Certificate(retVal) : null;
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			return false;
		}
		[Category("ExpressCheckout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Description("Sum of tax for all items included in this order."), DefaultValue("")]
		public string TaxTotal {
			get {
				try {
					return obj.GetTaxAmount();
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
			set {
				try {
					obj.SetTaxAmount(value);
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		[Category("ExpressCheckout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Description("A timeout for the component."), DefaultValue(30)]
		public int Timeout {
			get {
				try {
					return ((PaymentGateway.ITimeoutSettings)obj).J();
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
			set {
				try {
					obj.rn(value);
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		[Category("ExpressCheckout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Description("This property is used to reference a specific Express Checkout transaction in the PayPal network."), DefaultValue("")]
		public string Token {
			get {
				try {
					return obj.GetToken();
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
			set {
				try {
					obj.SetToken(value);
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		[Category("ExpressCheckout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Description("URL all PayPal payment transactions are posted to."), DefaultValue("https://api-3t.paypal.com/nvp")]
		public string URL {
			get {
				try {
					return obj.Dv();
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
			set {
				try {
					obj.Sw(value);
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		[Category("ExpressCheckout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Description("User name for communicating with Paypal."), DefaultValue("")]
		public string User {
			get {
				try {
					return ((PaymentGateway.IPaymentCredentials)obj).L();
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
			set {
				try {
					obj.ec(value);
				} catch ( PaymentGateway.GatewayException e ) {
					throw new InPayExpresscheckoutException(e);
				}
			}
		}
		 // methods 
		 /// <summary> Adds a custom name/value field to the request.</summary>
		public void AddCustomField(string name, string value) {
			// This and every method below first run RTKCheck and then make a single engine call,
			// rethrowing GatewayException as InPayExpresscheckoutException.
			RTKCheck();
			try {
				obj.E(name, value);
			} catch ( PaymentGateway.GatewayException e ) {
				throw new InPayExpresscheckoutException(e);
			}
		}

		/// <summary> Captures the transaction agreed to in an earlier Express Checkout.
		/// Arguments:</summary>
		/// <param name="authorizationId">The original authorization ID.</param>
		/// <param name="amount">The amount to be captured by this transaction.</param>
		public void Capture(string authorizationId, string amount) {
			// The ID and amount are passed to the engine as strings without any parsing or
			// validation here.
			RTKCheck();
			try {
				obj.Capture(authorizationId, amount);
			} catch ( PaymentGateway.GatewayException e ) {
				throw new InPayExpresscheckoutException(e);
			}
		}

		/// <summary> Submits the agreed-upon checkout transaction.</summary>
		public void CheckoutPayment() {
			RTKCheck();
			try {
				obj.CheckoutPayment();
			} catch ( PaymentGateway.GatewayException e ) {
				throw new InPayExpresscheckoutException(e);
			}
		}

		public string Config(string configurationString) {
			// Three names are answered locally and before RTKCheck: "NodeID" from BuildInfo.Y(),
			// "BuildInfo" as a fixed string and "LicenseInfo" from LicenseHelper.w with the
			// current key. The comparison is exact and case-sensitive, so "buildinfo" goes through
			// the license check and on to the engine's m().
			if (configurationString == "NodeID")
				return PaymentGateway.BuildInfo.Y();
			if (configurationString == "BuildInfo")
				return "20.0.7877";
			if (configurationString == "LicenseInfo")
				return PaymentGateway.LicenseHelper.w(20, typeof(Expresscheckout), rtk, "");
			RTKCheck();
			try {
				return ((PaymentGateway.StringHelper)obj).m(configurationString);
			} catch ( PaymentGateway.GatewayException e ) {
				throw new InPayExpresscheckoutException(e);
			}
		}

		/// <summary> This method runs any pending events. Calling this method may cause events to fire and is one way to check for incoming messages.</summary>
		public void DoEvents() {
			RTKCheck();
			try {
				// Any events the engine raises here reach handlers through the Fire methods, and
				// are marshalled if InvokeThrough is set.
				obj.HH();
			} catch ( PaymentGateway.GatewayException e ) {
				throw new InPayExpresscheckoutException(e);
			}
		}

		/// <summary> Get the payer information from a completed Express Checkout transaction.</summary>
		public void GetCheckoutDetails() {
			RTKCheck();
			try {
				obj.GetCheckoutDetails();
			} catch ( PaymentGateway.GatewayException e ) {
				throw new InPayExpresscheckoutException(e);
			}
		}

		/// <summary> This method allows you to access any returned response variable by name.
		/// Arguments:
		/// </summary>
		/// <param name="name">Response variable name.</param>
		public string GetResponseVar(string name) {
			RTKCheck();
			try {
				// The name is passed unchanged to the engine's eg, and its result is returned.
				return obj.eg(name);
			} catch ( PaymentGateway.GatewayException e ) {
				throw new InPayExpresscheckoutException(e);
			}
		}

		/// <summary> This method interrupts the processing of the transaction activity with the PayPal payment gateway.</summary>
		public void Interrupt() {
			RTKCheck();
			try {
				// Even interrupting goes through RTKCheck first, so an unchecked key is validated
				// before the engine's rb is reached.
				obj.rb();
			} catch ( PaymentGateway.GatewayException e ) {
				throw new InPayExpresscheckoutException(e);
			}
		}

		/// <summary> This method resets the component to its original state.</summary>
		public void Reset() {
			RTKCheck();
			try {
				obj.Reset();
			} catch ( PaymentGateway.GatewayException e ) {
				throw new InPayExpresscheckoutException(e);
			}
		}

		/// <summary> This method performs the first step in the three-stage Express Checkout payment process, setting up the payment request in the system of the payment gateway.</summary>
		public void SetCheckout() {
			RTKCheck();
			try {
				// The existing summary calls this the first of three steps; GetCheckoutDetails and
				// CheckoutPayment are the other engine calls in this class that match that
				// sequence.
				obj.SetCheckout();
			} catch ( PaymentGateway.GatewayException e ) {
				throw new InPayExpresscheckoutException(e);
			}
		}

		/// <summary> Voids a transaction that has been agreed to in an earlier Express Checkout.
		/// Arguments:</summary>
		/// <param name="authorizationId">The original authorization ID specifying the authorization to void.</param>
		public void VoidTransaction(string authorizationId) {
			RTKCheck();
			try {
				// The public method name differs from the engine call it forwards to, which is
				// Void.
				obj.Void(authorizationId);
			} catch ( PaymentGateway.GatewayException e ) {
				throw new InPayExpresscheckoutException(e);
			}
		}

	}
}
