using System;
using System.ComponentModel;
using System.Windows.Forms;
using PaymentGateway;
namespace nsoftware.InPay {

  /// <summary>
  ///   The CardValidator component can check a credit card number and its magnetic stripe data.
  /// </summary>
  /// <remarks>
  ///   <para> When a credit card number is entered, CardValidator is able to check whether the given number is valid. It uses the Luhn Digit check algorithm to check the validity of the given credit card number. The CardValidator component can also check the expiration date of the credit card. It can enforce that the card has not expired according to the credit card expiration date set in CardExpMonth and CardExpYear . The magnetic stripe data of the credit card can also be supplied in the TrackData property. </para>
  /// </remarks>

  [System.ComponentModel.LicenseProvider(typeof(CardvalidatorExtraValues))] [DefaultEvent("OnError")]
  public class Cardvalidator : System.ComponentModel.Component, PaymentGateway.IValidator {
    private PaymentGateway.ValidatorCore obj;
    private object syncObj;
    private string rtk;
	License lob;


    /// <summary>
    /// A delegate used in <see cref='Cardvalidator.OnError'/> event.
    /// </summary>
    /// <exclude/>
    public delegate void OnErrorHandler(object sender, CardvalidatorErrorEventArgs e);
    private OnErrorHandler cfb;

    private System.Windows.Forms.Control invoker;

    private static readonly object licenseManagerLock = new object();
	
	private static object httpCtx = null;
	 
	/// <summary>
	/// Any failure while looking up the context is treated as no context.
	/// </summary>
	private static object GetHttpContext() {
    try {
	return httpCtx ?? GetHttpContextBase();
			   }
    catch {
		return null;
    }
	}
	
	private static object GetHttpContextBase()
    {
		return null;
    }




    /// <exclude/>
    public Cardvalidator() : this(null, null) {}
    /// <exclude/>
    public Cardvalidator(string rtk) : this(null, rtk) {}
    /// <exclude/>
    public Cardvalidator(System.ComponentModel.IContainer container) : this(container, null) {}
    bool rtk_pass = false;
    /// <exclude/>
    public Cardvalidator(System.ComponentModel.IContainer container, string rtk)
    {
      // Registering with the container first lets it dispose this component even if later setup
      // fails.
      if (container != null) container.Add(this);
      // Initial values match the DefaultValue attributes on CardExpMonth (1), CardExpYear (0),
      // CardNumber and TrackData (""). Core errors here are ignored so construction never throws.
      try {
        syncObj = new object();
        this.obj = new PaymentGateway.ValidatorCore(this, syncObj);
        obj.SetCardExpMonth(1);
        obj.SetCardExpYear(0);
        obj.SetCardNumber("");
        obj.SetTrackData("");
      }
      catch (PaymentGateway.GatewayException) {}
	  
      // When the helper check succeeds, no runtime key is needed and later RTKCheck calls do
      // nothing.
      if (PaymentGateway.StringHelper.L()) {
        rtk_pass = true;
      } else {
        // An explicit runtime key is checked at once; otherwise the LicenseManager path below is
        // used.
        if (rtk != null) {
          this.rtk = rtk;
          RTKCheck();
        }
        else {
		  // Runtime validation goes through a temporary license context. The global LicenseManager
		  // context is swapped under a lock and always restored in finally, so other components
		  // validating at the same time see the original context.
		  if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
			  lock (typeof(LicenseManager)) {
            LicenseContext savedCtx = LicenseManager.CurrentContext;
            try {
			  LicenseManager.CurrentContext = new PaymentGateway.RuntimeLicenseContext();
              LicenseManager.LockContext(licenseManagerLock);
              LicenseManager.Validate(typeof(Cardvalidator), this);
            }
            catch(Exception) {} // deliberately mask all validation related exceptions
            finally {
              LicenseManager.UnlockContext(licenseManagerLock);
              LicenseManager.CurrentContext = savedCtx;
            }
			  }
        } else {
		  // Design-time or no web context: standard validation. The returned license is kept so it
		  // can be released in MyDispose.
		  lob = LicenseManager.Validate(typeof(Cardvalidator), this);
		}
        }
      }
    }

    [ParenthesizePropertyName(true)] [DefaultValue("E-Payment Integrator 2020 - www.nsoftware.com")] [System.ComponentModel.Editor(typeof(nsoftware.InPay.AboutCardvalidatorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))] [Description("Information about the component. Click to visit the product web page.")]
    public string About {
      get { return "E-Payment Integrator 2020 [Build 7877]"; }
      set {}
    }


    /// <exclude/>
    [Browsable(false)] [Category("CardValidator")] [Description("Runtime license key (derived automatically from the development license).")] [DefaultValue("")] [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      // Returns the explicit key if one is set; otherwise asks the helper once and caches any
      // result. Never returns null.
      get {if (rtk != null && rtk.Length > 0) return rtk;
        else try { int resI = 0; rtk = PaymentGateway.LicenseHelper.K(71, typeof(Cardvalidator), ref resI); } catch (Exception) {}
        return rtk ?? ""; }
      // Null or empty values are ignored, so the key cannot be cleared that way; "-" is the only
      // value that clears it.
      set {if (value != null && value.Length > 0) rtk = value; if (value == "-") rtk = null;}
    }


    private void RTKCheck()
    {
      // Runs the key check once per instance; after the first success, every method that calls
      // this skips it.
      if (!rtk_pass) 
	  {
        PaymentGateway.LicenseHelper.Y(71, typeof(nsoftware.InPay.Cardvalidator), rtk); 
        rtk_pass = true; 
      }
    }

    /// <summary>
    /// Releases the license first, then the core; both are safe to call again because lob is
    /// nulled.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (this.obj != null) 
        this.obj.Dispose(); 
    }

    /// <exclude/>
    protected override void Dispose(bool disposing)
    {
       // base.Dispose runs even if releasing the core throws, so container bookkeeping is always
       // done.
       try {
          MyDispose();
      } finally {
          base.Dispose(disposing);
       }
    }
    /// <summary>
    /// Fired when information is available about errors during data delivery.
    /// </summary>
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError
    {
      // Lock-free add: retries the Combine until no other thread has swapped the handler list
      // between the read and the CompareExchange, so concurrent subscriptions are never lost.
      add { OnErrorHandler handler = cfb;
            OnErrorHandler prev;
            do {
              prev = handler;
              OnErrorHandler newh = (OnErrorHandler)System.Delegate.Combine(prev, value);
              handler = System.Threading.Interlocked.CompareExchange<OnErrorHandler>(ref cfb, newh, prev);
            } while (!Object.ReferenceEquals(handler, prev)); }
      // Same retry loop as add; removing a handler that was never added leaves the list as it was.
      remove { OnErrorHandler handler = cfb;
               OnErrorHandler prev;
               do {
                 prev = handler;
                 OnErrorHandler newh = (OnErrorHandler)System.Delegate.Remove(prev, value);
                 handler = System.Threading.Interlocked.CompareExchange<OnErrorHandler>(ref cfb, newh, prev);
               } while (!Object.ReferenceEquals(handler, prev)); }
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)] 
    public void FireError(int errorCode, string description) {
      // Reading cfb once per check keeps a race with unsubscribe from raising a null handler call.
      // Handlers run on the control's thread when InvokeThrough needs marshalling, otherwise on
      // the caller's thread.
      if (cfb != null) {
        CardvalidatorErrorEventArgs e = new CardvalidatorErrorEventArgs();
        e.Charset = ((PaymentGateway.StringHelper)obj).P();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          if (invoker != null && invoker.InvokeRequired) InvokeEvent(cfb, e); else cfb(this, e);
        } catch (Exception ex) {
                  PaymentGateway.GatewayException ce = new PaymentGateway.GatewayException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.Z(ce);
        }
      }
    }

    /// <summary>
    /// Raises OnError directly on the current thread without marshalling or catching handler
    /// exceptions. Charset stays null here, unlike FireError.
    /// </summary>
    private void ReportEventError(PaymentGateway.GatewayException ce) {
      if (cfb != null) {
        CardvalidatorErrorEventArgs e = new CardvalidatorErrorEventArgs();
        e._ErrorCode = ce.T();
        e._Description = ce.W();
        cfb(this, e);
      }
    }


    /// <summary>
    /// If set to a valid Control, all event calls are synchronized through it.
    /// </summary>
    [Browsable(true)] [DefaultValue(null)] [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public System.Windows.Forms.Control InvokeThrough {
      get { return this.invoker; }
      set { this.invoker = value; }
    }

    /// <summary>
    /// Blocks until the UI thread has run the handler, polling every 10 ms while holding syncObj,
    /// so events raised on this component are delivered one at a time and in order.
    /// </summary>
    private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
      lock(this.syncObj) {
        System.IAsyncResult ar = this.invoker.BeginInvoke(onEventDelegate, new object[] { this, onEventArgs });
        while (!ar.IsCompleted) PaymentGateway.ThreadWaiter.L(this.syncObj, 10);
        // EndInvoke rethrows any exception from the handler on this thread, where FireError
        // catches it.
        this.invoker.EndInvoke(ar);
      }
    }




    /// <summary>
    /// Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] [Description("Gets or sets an object that can be used to synchronize access to this component.")] [Browsable(false)]
    public object SyncRoot {
      get {return ((PaymentGateway.StringHelper)obj).X(); }
      set {obj.V(value); }
    }

    /// <summary>
    /// Expiration month of the credit card specified in CardNumber .
    /// </summary>
    /// <remarks>
    ///   <para> This property specifies the expiration month of the credit card. 1 indicates January, 2 indicates February, and 12 indicates December. This property, in conjunction with the CardExpYear property, determines the expiration date of the credit card. The expiration date of the credit card is enforced when the Validate method is called. Refer to the CardExpYear property for information on specifying the year portion of the expiration date. </para>
    /// </remarks>
    [Browsable(true)] [Category("CardValidator")] [Description("Expiration month of the credit card specified in CardNumber .")] [DefaultValue(1)] [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int CardExpMonth {
      // Core exceptions are rewrapped so callers only see InPayCardvalidatorException; the same
      // pattern is used by every property below.
      get {try { return obj.GetCardExpMonth(); } catch(PaymentGateway.GatewayException ex) {throw new InPayCardvalidatorException(ex); }}
      set {try { obj.SetCardExpMonth(value);   } catch(PaymentGateway.GatewayException ex) {throw new InPayCardvalidatorException(ex); }}
    }



    /// <summary>
    /// Expiration year of the credit card specified in CardNumber .
    /// </summary>
    /// <remarks>
    ///   <para> This property specifies the expiration year of the credit card, and in conjunction with the CardExpMonth property, determines the expiration date of the credit card. The expiration date of the credit card is enforced when the Validate method is called. </para>
    /// </remarks>
    [Browsable(true)] [Category("CardValidator")] [Description("Expiration year of the credit card specified in CardNumber .")] [DefaultValue(0)] [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int CardExpYear {
      get {try { return obj.GetCardExpYear(); } catch(PaymentGateway.GatewayException ex) {throw new InPayCardvalidatorException(ex); }}
      set {try { obj.SetCardExpYear(value);   } catch(PaymentGateway.GatewayException ex) {throw new InPayCardvalidatorException(ex); }}
    }



    /// <summary>
    /// Credit card number to be validated.
    /// </summary>
    /// <remarks>
    ///   <para> This property is set to the credit card number of the credit card to validate. The credit card number is an identifying number containing 13 or 16 digits. It usually appears on the face of the credit card. </para>
    /// </remarks>
    [Browsable(true)] [Category("CardValidator")] [Description("Credit card number to be validated.")] [DefaultValue("")] [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string CardNumber {
      get {try { return obj.GetCardNumber(); } catch(PaymentGateway.GatewayException ex) {throw new InPayCardvalidatorException(ex); }}
      set {try { obj.SetCardNumber(value);   } catch(PaymentGateway.GatewayException ex) {throw new InPayCardvalidatorException(ex); }}
    }



    /// <summary>
    /// Indicates the results of the Luhn Digit Check algorithm.
    /// </summary>
    /// <exclude/>
    [Browsable(false)] [Category("CardValidator")] [Description("Indicates the results of the Luhn Digit Check algorithm.")] [DefaultValue(CardvalidatorCardTypes.vctUnknown)] [ReadOnly(true)] [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public CardvalidatorCardTypes CardType {
      get {try { return (CardvalidatorCardTypes) obj.GetCardType(); } catch(PaymentGateway.GatewayException ex) {throw new InPayCardvalidatorException(ex); }}
    }


    /// <summary>
    /// Human-readable description of the CardType .
    /// </summary>
    [Browsable(true)] [Category("CardValidator")] [Description("Human-readable description of the CardType .")] [DefaultValue("")] [ReadOnly(true)] [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string CardTypeDescription {
      get {try { return obj.GetCardTypeDescription(); } catch(PaymentGateway.GatewayException ex) {throw new InPayCardvalidatorException(ex); }}
    }


    /// <summary>
    /// Indicates whether the card is expired or not.
    /// </summary>
    /// <remarks>
    ///   <para> This read-only property will indicate whether the card has expired or not. It becomes valid after the Validate method is invoked. A value of true indicates that the card has not expired. A value of false indicates that the card has expired. </para>
    /// </remarks>
    [Browsable(true)] [Category("CardValidator")] [Description("Indicates whether the card is expired or not.")] [DefaultValue(false)] [ReadOnly(true)] [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool DateCheckPassed {
      // Meaningful only after ValidateCard; true means not expired.
      get {try { return obj.GetDateCheckPassed(); } catch(PaymentGateway.GatewayException ex) {throw new InPayCardvalidatorException(ex); }}
    }


    /// <summary>
    /// Indicates the results of the Luhn Digit Check algorithm.
    /// </summary>
    /// <remarks>
    /// This read-only property will indicate the results of the Luhn Digit check
    /// algorithm (also called Modulus 10 Check).  This algorithm is called by Validate
    /// and a value of true of this property means that the CardNumber passed
    /// the check.  A false value indicates that the CardNumber did not pass the check.
    ///               </remarks>
    [Browsable(true)] [Category("CardValidator")] [Description("Indicates the results of the Luhn Digit Check algorithm.")] [DefaultValue(false)] [ReadOnly(true)] [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool DigitCheckPassed {
      // Result of the Luhn check from the last ValidateCard. For example, 79927398713 passes:
      // doubling every second digit from the right gives digit sum 70, which is divisible by 10.
      get {try { return obj.GetDigitCheckPassed(); } catch(PaymentGateway.GatewayException ex) {throw new InPayCardvalidatorException(ex); }}
    }



    /// <summary>
    /// Magnetic stripe data read off the credit card.
    /// </summary>
    [Browsable(true)] [Category("CardValidator")] [Description("Magnetic stripe data read off the credit card.")] [DefaultValue("")] [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string TrackData {
      get {try { return obj.GetTrackData(); } catch(PaymentGateway.GatewayException ex) {throw new InPayCardvalidatorException(ex); }}
      set {try { obj.SetTrackData(value);   } catch(PaymentGateway.GatewayException ex) {throw new InPayCardvalidatorException(ex); }}
    }


    /// <summary>
    /// Indicates the type of the specified TrackData .
    /// </summary>
    /// <remarks>
    ///   <para> This property indicates the track data type of the TrackData property. It becomes valid after the Validate method is called. </para>
    /// </remarks>
    [Browsable(false)] [Category("CardValidator")] [Description("Indicates the type of the specified TrackData .")] [DefaultValue(CardvalidatorTrackTypes.ttUnknown)] [ReadOnly(true)] [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public CardvalidatorTrackTypes TrackType {
      // Set by ValidateCard; before that it reflects the reset state.
      get {try { return (CardvalidatorTrackTypes) obj.GetTrackType(); } catch(PaymentGateway.GatewayException ex) {throw new InPayCardvalidatorException(ex); }}
    }



    /// <summary>
    ///  This method is used to read any of the configuration keys available in this component, and is provided so that users may inquire as to the values of any of the keys maintained internally.
    /// </summary>
    /// <remarks>
    /// ConfigurationString may contain 
    /// the following value.
    /// <ul>
    /// <li> <b>BuildInfo</b> This is the build info</li>
    /// <li> <b>NodeID</b> This is the Node Id</li>
    /// <li>  <b>LicenseInfo</b> This is the License Info</li>
    /// </ul>
    /// </remarks>
    public string Config(string configurationString)
    {
      // These three keys are answered locally without the runtime key check; every other key goes
      // through RTKCheck and then the core.
      if (configurationString == "NodeID")
        return PaymentGateway.BuildInfo.Y();
      else if (configurationString == "BuildInfo")
        return "20.0.7877";
      else if(configurationString == "LicenseInfo")
      {
        string ExtraValue = "";
        return PaymentGateway.LicenseHelper.w(71, typeof(Cardvalidator), rtk, ExtraValue);
      }
      RTKCheck();
      try {
        return ((PaymentGateway.StringHelper)this.obj).m(configurationString);
      }
      catch(PaymentGateway.GatewayException ex) {
        throw new InPayCardvalidatorException(ex);
      }
    }

    /// <summary>
    /// Resets the CardValidator class.
    /// </summary>
    /// <remarks>
    ///   <para> Calling this method will reset all the properties that were originally set to their default values. It will also reset any error conditions set in the CardValidator component. </para>
    /// </remarks>
    public void Reset()
    {
      // Restores the initial property values and clears error state.
      RTKCheck(); try { obj.Reset();
      }

      catch(PaymentGateway.GatewayException ex) {
        throw new InPayCardvalidatorException(ex);
      }

    }

    /// <summary>
    /// Validates the CardNumber , CardExpMonth , CardExpYear , and TrackData information.
    /// </summary>
    /// <remarks>
    ///   <para> The credit card number specified in the CardNumber property is checked to see if it passes the Luhn Digit Check algorithm and if the credit card is expired. Use the DigitCheckPassed and DateCheckPassed properties to get the result. </para>
    ///   <para> The DateCheckPassed property will indicate whether the card has expired or not. It becomes valid after the Validate method is called. A value of true indicates that the card has not expired. A value of false indicates that the card has expired. </para>
    ///   <para> This algorithm is called by Validate and a return value of true of the property means that the CardNumber passed the check. A false value indicates that the CardNumber did not pass the check. </para>
    /// </remarks>
    public void ValidateCard()
    {
      // Runs both the digit and expiry checks; read the results from DigitCheckPassed,
      // DateCheckPassed, CardType and TrackType.
      RTKCheck(); try { obj.ValidateCard();
      }

      catch(PaymentGateway.GatewayException ex) {
        throw new InPayCardvalidatorException(ex);
      }

    }


  } // end of main class
  /// <summary>
  /// License provider named by the LicenseProvider attribute on Cardvalidator;
  /// LicenseManager.Validate calls GetLicense.
  /// </summary>
  sealed class CardvalidatorExtraValues : LicenseProvider {
      public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
	  PaymentGateway.ByteLicense expm = null;
	  // Without a context there is nothing to read or save, so no license is issued.
	  if (null == context) return null;
        if (context.UsageMode == LicenseUsageMode.Runtime) {
          string key = null;
          // At runtime a key saved at design time takes precedence and is copied into the
          // instance's RuntimeLicense. The trailing NUL terminates the key bytes.
          try {key = context.GetSavedLicenseKey(type, null);}
          catch(System.Security.SecurityException) {}  // ignore any partial-trust exceptions
          if (key != null) {
            expm = new PaymentGateway.ByteLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
            Cardvalidator ctl =(Cardvalidator) instance;
            ctl.RuntimeLicense = key;
          }
          if (expm != null) return expm;
		  }
          // No saved key, or design time: ask the helper for a key and save it into the context so
          // it can be embedded for runtime use.
          if (expm == null) {
            string key = null;
            int building = 0;
          try { key = PaymentGateway.LicenseHelper.K(71, type, ref building); } catch (Exception) {}
            if ( key != null) context.SetSavedLicenseKey(type, key);
          }
          // Always returns a license object, so Validate does not throw for a missing key here.
          return new PaymentGateway.ByteLicense(null);
	  }
  }
  
}
