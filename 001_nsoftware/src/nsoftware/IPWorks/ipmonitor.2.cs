/*
 * Wraps a packet-monitoring engine, held as a VGX, in a designer-friendly component, together with
 * its license provider, exception type and event-argument classes. Construction builds the engine
 * and then validates a license, either from a runtime key passed in or through LicenseManager,
 * which calls IpmonitorExtraValues.GetLicense. Public properties and methods forward to the engine
 * and turn VOw exceptions into IPWorksIpmonitorException. The public methods and the Active setter
 * call RTKCheck first. The Fire methods, hidden from the editor, fill an event-args object and
 * call the handlers directly, or through InvokeEvent when InvokeThrough is set to a context other
 * than the current one.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security.Permissions;
using norviNor;
namespace nsoftware.IPWorks {
    /// <summary>
    /// Named by the LicenseProvider attribute on Ipmonitor, so LicenseManager.Validate calls
    /// GetLicense with the component being built as instance.
    /// </summary>
    internal sealed class IpmonitorExtraValues : LicenseProvider {
        /// <summary>
        /// Returns null only when context is null. A saved runtime key yields a license built from
        /// the key's bytes, and every other path ends with an XTf built from null.
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
            XTf license = null;
            if(context == null) {return null;}
            if(context.UsageMode == LicenseUsageMode.Runtime) {
                string key = null;
                // A SecurityException from reading the saved key is swallowed, which leaves key
                // null, so the method falls through to the second block.
                try {key = context.GetSavedLicenseKey(type, null);}
                catch(System.Security.SecurityException){}
                if(key != null) {
                    // The appended "\0" adds one trailing zero byte. For example, key "AB" becomes
                    // the 3 bytes 'A', 'B', 0 in Encoding.Default.
                    license = new XTf(System.Text.Encoding.Default.GetBytes(key+"\0"));
                    // A direct cast: an instance that is not an Ipmonitor throws
                    // InvalidCastException, and a null instance throws NullReferenceException on
                    // the next line.
                    Ipmonitor ctl = (Ipmonitor)instance;
                    ctl.RuntimeLicense = key;
                }
                if (license != null) {return license;}
            }
            // Reached at design time, or at runtime when no saved key was found.
            if(license == null) {
                string key = null;
                int debugdays = 0;
                // Any exception from XTi.P is swallowed, which leaves key null, so nothing is
                // saved into the context.
                try { key = XTi.P(60, type, ref debugdays);}
                catch(Exception){}
                // Whether the key persists depends on the concrete context. The base
                // LicenseContext implementation of SetSavedLicenseKey ignores it.
                if(key != null) context.SetSavedLicenseKey(type, key);
            }
            // A non-null license is returned here, so LicenseManager.Validate raises no
            // LicenseException for this path.
            return new XTf(null);
        }
    }
    /// <summary>Exception thrown by the component.</summary>
    [Serializable]
    public class IPWorksIpmonitorException : IPWorksException {
        /// <summary>Initializes a new instance of the IPWorksIpmonitorException class.</summary>
        public IPWorksIpmonitorException() : base() { }

        /// <summary>Initializes a new instance of the IPWorksIpmonitorException class.</summary>
        public IPWorksIpmonitorException(string msg) : base(msg) { }

        /// <summary>Initializes a new instance of the IPWorksIpmonitorException class.</summary>
        public IPWorksIpmonitorException(string msg, System.Exception e) : base(msg, e) { }

        /// <summary>Initializes a new instance of the IPWorksIpmonitorException class from serialized data.</summary>
        protected IPWorksIpmonitorException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        /// <summary>
        /// Adds no fields of its own, so serialization relies entirely on the base class.
        /// </summary>
        [System.Security.SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
        /// <summary>
        /// Every engine call in Ipmonitor catches VOw and rethrows through this constructor, so
        /// callers see IPWorksIpmonitorException instead.
        /// </summary>
        internal IPWorksIpmonitorException(VOw e) : base(e)
        {
        }

    }
    /// <summary>Information about errors during data delivery.</summary>
    public class IpmonitorErrorEventArgs : EventArgs {
        /// <summary>
		/// The error code that is returned with this error.
		/// </summary>
       public int ErrorCode {
          get { return _ErrorCode; }
       }

		/// <summary>
		/// Text description of the error.
		/// </summary>
       public string Description {
          get { return _Description; }
       }
         /// <summary>
         /// FireError sets this to obj.ue(), but ReportEventError does not, so there it stays null.
         /// </summary>
         internal string Charset = null;
	       internal int _ErrorCode = 0;
	       internal string _Description = null;
        public IpmonitorErrorEventArgs(){}
    }

    /// <summary>Information about the IPAddress event.</summary>
    public class IpmonitorIPAddressEventArgs : EventArgs {
        /// <summary>
		/// An IP address from this host.
		/// </summary>
       public string IpAddress {
          get { return _IpAddress; }
       }

         /// <summary>
         /// Filled from obj.ue() in FireIPAddress before the handlers run.
         /// </summary>
         internal string Charset = null;
	       internal string _IpAddress = null;
        public IpmonitorIPAddressEventArgs(){}
    }

    /// <summary>Information about the IPPacket event.</summary>
    public class IpmonitorIPPacketEventArgs : EventArgs {
        /// <summary>
		/// The sending system's IP address, in dotted-decimal format.
		/// </summary>
       public string SourceAddress {
          get { return _SourceAddress; }
       }

		/// <summary>
		/// The sending system's UDP port number.
		/// </summary>
       public int SourcePort {
          get { return _SourcePort; }
       }

		/// <summary>
		/// The receiving system's IP address, in dotted-decimal format.
		/// </summary>
       public string DestinationAddress {
          get { return _DestinationAddress; }
       }

		/// <summary>
		/// The receiving system's UDP port number.
		/// </summary>
       public int DestinationPort {
          get { return _DestinationPort; }
       }

		/// <summary>
		/// The IP version of the received packet.
		/// </summary>
       public int IPVersion {
          get { return _IPVersion; }
       }

		/// <summary>
		/// The type-of-service value from the IP packet's header.
		/// </summary>
       public int TOS {
          get { return _TOS; }
       }

		/// <summary>
		/// The Id of the message being fragmented.
		/// </summary>
       public int Id {
          get { return _Id; }
       }

		/// <summary>
		/// Flags for fragmented messages.
		/// </summary>
       public int Flags {
          get { return _Flags; }
       }

		/// <summary>
		/// The position of the fragmented data in the original datagram.
		/// </summary>
       public int Offset {
          get { return _Offset; }
       }

		/// <summary>
		/// The length of time the datagram is allowed to remain in the internet system.
		/// </summary>
       public int TTL {
          get { return _TTL; }
       }

		/// <summary>
		/// The IP header checksum.
		/// </summary>
       public int Checksum {
          get { return _Checksum; }
       }

		/// <summary>
		/// The IP protocol for this message.
		/// </summary>
       public int IPProtocol {
          get { return _IPProtocol; }
       }

		/// <summary>
		/// The packet payload.
		/// </summary>
       public byte[] PayloadB {
          get { return _PayloadB; }
       }

		/// <summary>
		/// The packet payload.
		/// </summary>
       public string Payload {
          // Recomputed on every read from PayloadB, using the Charset captured when the event was
          // raised. A null PayloadB goes straight to Vhs.P.
          get { return Vhs.P(PayloadB, Charset); }
       }

		/// <summary>
		/// The insertion time (in milliseconds) of this datagram into the datagram queue.
		/// </summary>
       public long Timestamp {
          get { return _Timestamp; }
       }

         /// <summary>
         /// Set from obj.ue() in FireIPPacket, and passed to Vhs.P by the Payload getter.
         /// </summary>
         internal string Charset = null;
	       internal string _SourceAddress = null;
	       internal int _SourcePort = 0;
	       internal string _DestinationAddress = null;
	       internal int _DestinationPort = 0;
	       internal int _IPVersion = 0;
	       internal int _TOS = 0;
	       internal int _Id = 0;
	       internal int _Flags = 0;
	       internal int _Offset = 0;
	       internal int _TTL = 0;
	       internal int _Checksum = 0;
	       internal int _IPProtocol = 0;
	       /// <summary>
	       /// Holds the array passed to FireIPPacket itself rather than a copy, so PayloadB and
	       /// Payload read the caller's buffer.
	       /// </summary>
	       internal byte[] _PayloadB = null;
	       internal long _Timestamp = 0;
        public IpmonitorIPPacketEventArgs(){}
    }









    /// <summary>
    /// The designer uses OnIPPacket as the default event. The LicenseProvider attribute sends
    /// LicenseManager.Validate to IpmonitorExtraValues.
    /// </summary>
    [DefaultEvent("OnIPPacket")]
    [LicenseProvider(typeof(IpmonitorExtraValues))]
    public class Ipmonitor : System.ComponentModel.Component, VGe {
       /// <summary>
       /// Used as the key for LockContext and UnlockContext, so only code holding this object can
       /// change LicenseManager.CurrentContext while the temporary XTm context is in place.
       /// </summary>
       private static readonly Object licenseManagerLock = new Object();

        private static object httpCtx = null;
        /// <summary>
        /// Returns httpCtx when it is set, otherwise the result of GetHttpContextBase. Any
        /// exception yields null.
        /// </summary>
        private static object GetHttpContext() {
            try {
                return httpCtx?? GetHttpContextBase();
            }
            catch {
                return null;
            }
        }
        private static object GetHttpContextBase () {
            return null;
        }

            
        /// <summary>
        /// Target of every property and method. If the VGX constructor throws VOw, this stays null,
        /// and later calls through it throw NullReferenceException.
        /// </summary>
        private VGX obj;
        /// <summary>
        /// Shared with the VGX at construction, and used as the lock object in InvokeEvent.
        /// </summary>
        private object syncObj;
        /// <summary>
        /// Cached runtime key. When it is null or empty, reading RuntimeLicense tries to derive a
        /// key again.
        /// </summary>
        private string rtk;
        /// <summary>
        /// The context behind InvokeThrough. When it is null, events run on whichever thread raises
        /// them.
        /// </summary>
        private System.Threading.SynchronizationContext invoker;
        
        

        [ParenthesizePropertyName(true)]
        [Description("Information about the component. Click to visit the product web page.")]
        [DefaultValue("IPWorks 2022 - www.componentvendor.example")]
        [System.ComponentModel.Editor("nsoftware.IPWorks.AboutIpmonitorTypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string About{
            // The setter discards the value, so the property reads the same whatever is assigned.
            get{return "IPWorks 2022 [Build 8668]";}set{}
        }
        
        [DefaultValue("")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        [Category("IPMonitor")]
        [Description("Runtime license key (derived automatically from the development license).")]
        public string RuntimeLicense {
            // A non-empty cached key is returned as is. Otherwise XTi.P(60, ...) is tried and its
            // result cached in rtk. An empty string is returned when that yields null or throws.
            // An empty result is cached, but it fails the length test, so the next read tries
            // again.
            get {if (rtk != null && rtk.Length > 0) return rtk;
              try {int debugdays = 0; rtk = XTi.P(60, typeof(Ipmonitor), ref debugdays);}
              catch(Exception){}
              return (rtk != null)? rtk : "";
            }
            // Null and empty values leave rtk unchanged. "-" is stored first and then cleared by
            // the next line, so rtk becomes null and the next read derives the key again.
            set{ if ((value != null) && (value.Length > 0)) {
                rtk = value;
              }
              if (value == "-") rtk = null;
            }
        }

        /// <summary>
        /// Set only after XTi.v returns normally. If XTi.v throws, the flag stays false and the
        /// check runs again on the next guarded call.
        /// </summary>
        private bool rtk_pass = false;
        private void RTKCheck() {
            if (!rtk_pass) {XTi.v(60, typeof(Ipmonitor), rtk); rtk_pass = true;}
        }

        /// <include file='docs.xml' path='nsoftware/IPWorks/docs[@name="Ipmonitor.Ipmonitor1"]/*' />
        ///The default constructor.
        public Ipmonitor() : this(null, null) {}


        ///The runtime license constructor.
        public Ipmonitor(String rtk) : this(null, rtk) {}


        /// <include file='docs.xml' path='nsoftware/IPWorks/docs[@name="Ipmonitor.Ipmonitor2"]/*' />
        ///The container constructor.
        public Ipmonitor(IContainer container) : this(container, null) {}


        /// <include file='docs.xml' path='nsoftware/IPWorks/docs[@name="Ipmonitor.Ipmonitor4"]/*' />
        public Ipmonitor(IContainer container, String rtk) {
            // Added first, so a container holding the component disposes it when the container is
            // disposed.
            if (container != null) container.Add(this);
            // VOw from building or setting up the engine is swallowed. Licensing still runs even
            // when obj is null or only partly set up.
            try {
              syncObj = new object();
              obj = new VGX(this, syncObj);
              obj.SD("IPWorks");
              ((VOn)obj).l("8668");}
            catch (VOw e) {}
            // An explicit key bypasses LicenseManager, leaving lob null. RTKCheck runs at once,
            // and its flag then stays set for later calls.
            if (rtk != null) {this.rtk = rtk; RTKCheck();}
            else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime){
                    lock (typeof(LicenseManager)) {
                        LicenseContext currCtx = LicenseManager.CurrentContext;
                        try {
                            LicenseManager.CurrentContext = new XTm();
                            LicenseManager.LockContext(licenseManagerLock);
                            LicenseManager.Validate(typeof(Ipmonitor), this);
                        }
                        catch(Exception e) {}
                        finally {
                            LicenseManager.UnlockContext(licenseManagerLock);
                            LicenseManager.CurrentContext = currCtx;
                        }
                    }
                } else { this.lob= LicenseManager.Validate(typeof(Ipmonitor), this);}
        }
        
        /// <summary>
        /// Runs for both explicit disposal and finalization. The finally block makes sure
        /// base.Dispose runs even if releasing lob or obj throws.
        /// </summary>
        override protected void Dispose(bool disposing) {
            try {
                MyDispose();
            }
            finally {
                base.Dispose(disposing);
            }
        }
        
        
        private void MyDispose() {
            // lob is set to null after disposal, so a second Dispose does not release it again.
            if (lob != null) { lob.Dispose(); lob = null; }
            if (obj != null) obj.Dispose();
        }
        private License lob = null;

        public delegate void OnErrorHandler(object sender, IpmonitorErrorEventArgs e);

        /// <summary>
        /// Handler list for OnError. ReportEventError also reads it to pass handler failures from
        /// the other events into OnError.
        /// </summary>
        private OnErrorHandler srh;
        /// <summary>Information about errors during data delivery.</summary>
        [Description("Information about errors during data delivery.")]
        public event OnErrorHandler OnError {
            // Lock-free update: Combine builds a new delegate from the snapshot, and
            // CompareExchange installs it only if srh still equals that snapshot. For example, if
            // two threads add A and B at once, one exchange fails, and that thread recombines with
            // the list that already holds the other handler, so neither is lost.
            add {
              OnErrorHandler current = srh;
              OnErrorHandler handler;
              do {
                handler = current;
                OnErrorHandler v = (OnErrorHandler)System.Delegate.Combine(handler, value);
                current = System.Threading.Interlocked.CompareExchange(ref srh, v, handler);
              }
              while (current != handler);
            }
            // The same retry loop with Delegate.Remove. Removing a handler that is not in the list
            // returns the same delegate, so the exchange succeeds on the first pass and nothing
            // changes.
            remove {
              OnErrorHandler current = srh;
              OnErrorHandler handler;
              do {
                handler = current;
                OnErrorHandler v = (OnErrorHandler)System.Delegate.Remove(handler, value);
                current = System.Threading.Interlocked.CompareExchange(ref srh, v, handler);
              }
              while (current != handler);
            }
        }
        /// <summary>Information about errors during data delivery.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            // No args object is built when nothing is subscribed.
            if (srh != null) {//have a listener
                IpmonitorErrorEventArgs e = new IpmonitorErrorEventArgs();
                        // These assignments run before the try, so an exception from obj.ue()
                        // reaches the caller of FireError directly.
                        e.Charset = obj.ue();
                        e._ErrorCode = errorCode;
                        e._Description = description;
                try {
                    // Goes through InvokeEvent only when a context is set and the current thread
                    // is not already on it. Otherwise the handlers run synchronously on the
                    // raising thread.
                    if ((invoker != null) && ((System.Threading.SynchronizationContext.Current != invoker))) {
                        InvokeEvent(srh, e);
                    }
                    else srh(this, e);
                }
                catch (Exception ex) {
                    // Unlike the other Fire methods, this does not call ReportEventError, so a
                    // failing Error handler does not raise OnError again. The wrapper carries code
                    // -1 and the handler's message.
                    VOw ce = new VOw (ex, -1, "An unhandled error occurred in the Error event handler: "+ex.Message);
                    obj.uM(ce);
                }
            }
        }
        public delegate void OnIPAddressHandler(object sender, IpmonitorIPAddressEventArgs e);

        private OnIPAddressHandler sri;
        /// <summary>This event is fired for each valid IP address on this host.</summary>
        [Description("This event is fired for each valid IP address on this host.")]
        public event OnIPAddressHandler OnIPAddress {
            add {
              OnIPAddressHandler current = sri;
              OnIPAddressHandler handler;
              do {
                handler = current;
                OnIPAddressHandler v = (OnIPAddressHandler)System.Delegate.Combine(handler, value);
                current = System.Threading.Interlocked.CompareExchange(ref sri, v, handler);
              }
              while (current != handler);
            }
            remove {
              OnIPAddressHandler current = sri;
              OnIPAddressHandler handler;
              do {
                handler = current;
                OnIPAddressHandler v = (OnIPAddressHandler)System.Delegate.Remove(handler, value);
                current = System.Threading.Interlocked.CompareExchange(ref sri, v, handler);
              }
              while (current != handler);
            }
        }
        /// <summary>This event is fired for each valid IP address on this host.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireIPAddress(string ipAddress) {
            // Same dispatch rules as FireError. The args object is built only when there is a
            // subscriber.
            if (sri != null) {//have a listener
                IpmonitorIPAddressEventArgs e = new IpmonitorIPAddressEventArgs();
                        e.Charset = obj.ue();
                        e._IpAddress = ipAddress;
                try {
                    if ((invoker != null) && ((System.Threading.SynchronizationContext.Current != invoker))) {
                        InvokeEvent(sri, e);
                    }
                    else sri(this, e);
                }
                catch (Exception ex) {
                    VOw ce = new VOw (ex, -1, "An unhandled error occurred in the IPAddress event handler: "+ex.Message);
                    // Runs before obj.uM, so OnError handlers see the failure first. If an Error
                    // handler throws inside ReportEventError, obj.uM is skipped and that exception
                    // leaves FireIPAddress.
                    ReportEventError(ce);
                    obj.uM(ce);
                }
            }
        }
        public delegate void OnIPPacketHandler(object sender, IpmonitorIPPacketEventArgs e);

        private OnIPPacketHandler srj;
        /// <summary>This event is fired whenever a packet is received.</summary>
        [Description("This event is fired whenever a packet is received.")]
        public event OnIPPacketHandler OnIPPacket {
            add {
              OnIPPacketHandler current = srj;
              OnIPPacketHandler handler;
              do {
                handler = current;
                OnIPPacketHandler v = (OnIPPacketHandler)System.Delegate.Combine(handler, value);
                current = System.Threading.Interlocked.CompareExchange(ref srj, v, handler);
              }
              while (current != handler);
            }
            remove {
              OnIPPacketHandler current = srj;
              OnIPPacketHandler handler;
              do {
                handler = current;
                OnIPPacketHandler v = (OnIPPacketHandler)System.Delegate.Remove(handler, value);
                current = System.Threading.Interlocked.CompareExchange(ref srj, v, handler);
              }
              while (current != handler);
            }
        }
        /// <summary>This event is fired whenever a packet is received.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireIPPacket(string sourceAddress, int sourcePort, string destinationAddress, int destinationPort, int IPVersion, int TOS, int id, int flags, int offset, int TTL, int checksum, int IPProtocol, byte[] payload, long timestamp) {
            // Copies each argument into the args object's internal fields. Nothing is validated or
            // converted, so, for example, a negative port is passed through as given.
            if (srj != null) {//have a listener
                IpmonitorIPPacketEventArgs e = new IpmonitorIPPacketEventArgs();
                        e.Charset = obj.ue();
                        e._SourceAddress = sourceAddress;
                        e._SourcePort = sourcePort;
                        e._DestinationAddress = destinationAddress;
                        e._DestinationPort = destinationPort;
                        e._IPVersion = IPVersion;
                        e._TOS = TOS;
                        e._Id = id;
                        e._Flags = flags;
                        e._Offset = offset;
                        e._TTL = TTL;
                        e._Checksum = checksum;
                        e._IPProtocol = IPProtocol;
                        e._PayloadB = payload;
                        e._Timestamp = timestamp;
                try {
                    // Same marshalling test as the other Fire methods. InvokeEvent rethrows a
                    // handler's exception, so it lands in the catch below either way.
                    if ((invoker != null) && ((System.Threading.SynchronizationContext.Current != invoker))) {
                        InvokeEvent(srj, e);
                    }
                    else srj(this, e);
                }
                catch (Exception ex) {
                    VOw ce = new VOw (ex, -1, "An unhandled error occurred in the IPPacket event handler: "+ex.Message);
                    // As in FireIPAddress, OnError is raised before obj.uM, and an exception
                    // thrown by an Error handler here escapes FireIPPacket.
                    ReportEventError(ce);
                    obj.uM(ce);
                }
            }
        }

        /// <summary>
        /// Calls the OnError handlers directly, without InvokeThrough marshalling and without
        /// setting Charset. It fills _ErrorCode from ce.P() and _Description from ce.h().
        /// Exceptions from these handlers are not caught here.
        /// </summary>
        private void ReportEventError(VOw ce) {
            if (srh != null) {//have a listener
                IpmonitorErrorEventArgs e = new IpmonitorErrorEventArgs();
                e._ErrorCode = ce.P();
                e._Description = ce.h();
                srh(this, e);
            }
        }



        /// <summary>
        /// Accepts any SynchronizationContext. Setting it to null returns to direct calls on the
        /// raising thread.
        /// </summary>
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        [DefaultValue((string)null)]
        [Browsable(true)]
        public System.Threading.SynchronizationContext InvokeThrough {
            get {
                return invoker;
            }
            set {
                invoker = value;
            }
        }
        
        /// <summary>
        /// Posts the handler call to invoker and holds the raising thread, polling VOl.g(syncObj,
        /// 10), until the posted callback's finally sets finished. The lock on syncObj is entered
        /// before posting. An exception from a handler is captured and rethrown on this thread, so
        /// the calling Fire method's catch handles it.
        /// </summary>
        private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
            lock(syncObj) {
                bool finished = false;
                System.Exception handlerError = null;
                invoker.Post(
                            (obj) => {
                                try {
                                    onEventDelegate.DynamicInvoke(new object[]{this, onEventArgs});
                                }
                                catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
                                finally {
                                    // Set in finally so the wait loop ends even if the handler
                                    // throws; that exception is kept and
                                    // rethrown here.
                                    finished = true;
                                }
                            },
                            null
                        );
            
                // The loop ends only after the posted callback has run. If the context never runs
                // posted work, this thread keeps waiting.
                while (!finished) {
                    VOl.g(syncObj, 10); // Yield for 10ms while we wait
                }
                // Throwing the stored exception this way gives it a stack trace that starts at
                // this line.
                if (handlerError != null) throw handlerError;
            }
        }

    
        [Browsable(false)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        
        public object SyncRoot {
            // Both accessors go straight to the engine, with no VOw translation and no RTKCheck.
            get { return ((VOn)obj).E(); }
            set { obj.pT(value); }
        }

        /// <include file='docs.xml' path='nsoftware/IPWorks/docs[@name="Ipmonitor.AcceptData"]/*' />
        [Description("This property enables or disables data reception (the IPPacket event)."), DefaultValue(true)]
        [Browsable(false), Category("IPMonitor"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AcceptData {
            // Neither accessor calls RTKCheck. The value is only forwarded.
            get {try {
                return obj.be();}
                catch (VOw e) {throw new IPWorksIpmonitorException(e);}            }
            set {try {
                obj.DC(value);}
                catch (VOw e) {throw new IPWorksIpmonitorException(e);}
            }
        }

        /// <include file='docs.xml' path='nsoftware/IPWorks/docs[@name="Ipmonitor.Active"]/*' />
        [Description("This property indicates whether the component is active."), DefaultValue(false)]
        [Browsable(false), Category("IPMonitor"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Active {
            get {try {
                return obj.pI();}
                catch (VOw e) {throw new IPWorksIpmonitorException(e);}            }
            // RTKCheck runs outside the try, so its exceptions are not converted to
            // IPWorksIpmonitorException. The same holds for each method below.
            set {RTKCheck();try {
                obj.Sp(value);}
                catch (VOw e) {throw new IPWorksIpmonitorException(e);}
            }
        }

        /// <include file='docs.xml' path='nsoftware/IPWorks/docs[@name="Ipmonitor.IPPacketB"]/*' />
        [Description("This property includes the contents of the current packet.")]
        [Browsable(false), ReadOnly(true), Category("IPMonitor"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public byte[] IPPacketB {
            get {try {
                // Returns whatever array obj.A() gives, with no copy made here.
                return obj.A();}
                catch (VOw e) {throw new IPWorksIpmonitorException(e);}            }
        }

        /// <include file='docs.xml' path='nsoftware/IPWorks/docs[@name="Ipmonitor.IPPacket"]/*' />
        [Description("This property includes the contents of the current packet."), DefaultValue("")]
        [Browsable(false), Category("IPMonitor"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string IPPacket {
            get {try {
                // Converts the same bytes as IPPacketB with Vhs.P and obj.ue(), the same way the
                // event args convert PayloadB.
                return Vhs.P(obj.A(), obj.ue());}
                catch (VOw e) {throw new IPWorksIpmonitorException(e);}            }
        }

        /// <include file='docs.xml' path='nsoftware/IPWorks/docs[@name="Ipmonitor.LocalHost"]/*' />
        [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted."), DefaultValue("")]
        [Browsable(true), Category("IPMonitor"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string LocalHost {
            get {try {
                // Plain forwarding with VOw translation. LocalHost has no license check.
                return obj.bx();}
                catch (VOw e) {throw new IPWorksIpmonitorException(e);}            }
            set {try {
                obj.Dn(value);}
                catch (VOw e) {throw new IPWorksIpmonitorException(e);}
            }
        }

        /// <include file='docs.xml' path='nsoftware/IPWorks/docs[@name="Ipmonitor.ActivateExt"]/*' />
        public void Activate() {
            RTKCheck();
            try {
                obj.N();}
            catch (VOw e) {throw new IPWorksIpmonitorException(e);}
        }

        /// <include file='docs.xml' path='nsoftware/IPWorks/docs[@name="Ipmonitor.Version"]/*' />
        public string Config(string configurationString) {
            // Four fixed keys are answered before RTKCheck and without the engine, with exact,
            // case-sensitive matching. For example, Config("BuildInfo") returns "22.0.8668" even
            // when the license check would fail.
            if (configurationString == "NodeID") return Xec.g() ;
            if (configurationString == "BuildInfo") return "22.0.8668";
            if (configurationString == "MajorVersion") return "22";
            if (configurationString == "LicenseInfo") return XTi.i(60, typeof(Ipmonitor), rtk, "");
            // A setting that begins with UseFIPSCompliantAPI, in any case and after optional
            // leading spaces, with '=' somewhere after its first character, also calls XTi.Y(rtk)
            // before reaching the engine. For example, " usefipscompliantapi=true" matches, while
            // "UseFIPSCompliantAPI" alone does not.
            if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
                XTi.Y(rtk);
            }
            RTKCheck();
            try {
                // Every other string, including null, goes to obj.TV, and its return value is
                // handed back unchanged.
                return obj.TV(configurationString);}
            catch (VOw e) {throw new IPWorksIpmonitorException(e);}
        }

        /// <include file='docs.xml' path='nsoftware/IPWorks/docs[@name="Ipmonitor.DeactivateExt"]/*' />
        public void Deactivate() {
            RTKCheck();
            try {
                // Each method from here on follows one pattern: the license check, one engine
                // call, and VOw rethrown as IPWorksIpmonitorException.
                obj.s();}
            catch (VOw e) {throw new IPWorksIpmonitorException(e);}
        }

        /// <include file='docs.xml' path='nsoftware/IPWorks/docs[@name="Ipmonitor.DoEventsExt"]/*' />
        public void DoEvents() {
            RTKCheck();
            try {
                obj.Ug();}
            catch (VOw e) {throw new IPWorksIpmonitorException(e);}
        }

        /// <include file='docs.xml' path='nsoftware/IPWorks/docs[@name="Ipmonitor.ListIPAddresses"]/*' />
        public void ListIPAddresses() {
            RTKCheck();
            try {
                obj.m();}
            catch (VOw e) {throw new IPWorksIpmonitorException(e);}
        }

        /// <include file='docs.xml' path='nsoftware/IPWorks/docs[@name="Ipmonitor.ParsePcapFile"]/*' />
        public void ParsePcapFile(string fileName) {
            RTKCheck();
            try {
                // fileName is passed through unchecked. Null or missing-file handling is left to
                // obj.d.
                obj.d(fileName);}
            catch (VOw e) {throw new IPWorksIpmonitorException(e);}
        }

        /// <include file='docs.xml' path='nsoftware/IPWorks/docs[@name="Ipmonitor.PauseData"]/*' />
        public void PauseData() {
            RTKCheck();
            try {
                obj.bs();}
            catch (VOw e) {throw new IPWorksIpmonitorException(e);}
        }

        /// <include file='docs.xml' path='nsoftware/IPWorks/docs[@name="Ipmonitor.ProcessData"]/*' />
        public void ProcessData() {
            RTKCheck();
            try {
                obj.bT();}
            catch (VOw e) {throw new IPWorksIpmonitorException(e);}
        }


        /// <include file='docs.xml' path='nsoftware/IPWorks/docs[@name="Ipmonitor.Reset"]/*' />
        public void Reset() {
            RTKCheck();
            try {
                // Like the other methods, this leaves rtk, rtk_pass, invoker and the event
                // handlers untouched. Only the engine is called.
                obj.JJ();}
            catch (VOw e) {throw new IPWorksIpmonitorException(e);}
        }

    }
}
