/*
 * Runs an SNMP agent as a .NET component by owning one MibParsing.SnmpEngine and forwarding most
 * properties and operations to it. The constructor creates that engine with this component as its
 * host and a private lock object. Engine callbacks arrive through the public Fire methods. Each
 * one copies its arguments into an event-args object, runs the subscribed handler either directly
 * or on the InvokeThrough control's thread, and writes any handler-changed values back into the
 * one-element arrays it was given. A handler exception is wrapped, reported through OnError when
 * someone listens, and handed to the engine through KeepHandlerException. The operations from
 * AddUser to Value first run a one-time license step guarded by rtk_pass, and every engine
 * SnmpException is rethrown as a component exception.
 */
namespace nsoftware.IPWorksSSNMP
{
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;

using System.ComponentModel.Design;
using MibParsing;

    /// <summary>
    /// The LicenseProvider attribute ties the LicenseManager.Validate calls on this type to
    /// SnmpagentExtraValues. DefaultEvent makes OnSetRequest the event a designer opens by default.
    /// </summary>
    [System.ComponentModel.LicenseProvider(typeof(nsoftware.IPWorksSSNMP.SnmpagentExtraValues))]
    [System.ComponentModel.DefaultEvent("OnSetRequest")]
    public class Snmpagent : System.ComponentModel.Component, MibParsing.ISnmpAgentHost
    {
        /// <summary>
        /// Fallback used by GetHttpContext when httpCtx is null; as written it yields null.
        /// </summary>
        static object GetHttpContextBase() {
            return null;
        }
        
        /// <summary>
        /// Returns httpCtx when it is set and the fallback otherwise. Any exception from either is
        /// turned into null, so the constructor's branch test that calls this method cannot throw
        /// from here.
        /// </summary>
        static object GetHttpContext() {
            try {
                return httpCtx != null ? httpCtx : GetHttpContextBase();
            } catch (System.Exception ) {
                return null;
            }
        }
        
        /// <summary>
        /// Token passed to LicenseManager.LockContext and UnlockContext, so only code holding this
        /// same object can release the context lock taken during the constructor's temporary
        /// context swap.
        /// </summary>
        static readonly object licenseManagerLock = new Object();
        static object httpCtx = null;
        
        // Fields.
        private MibParsing.SnmpEngine obj;
        /// <summary>
        /// Lock object handed to the engine at construction. The Fire methods hold it while they
        /// wait for a marshalled handler to finish.
        /// </summary>
        private object syncObj;
        // Runtime license
        private string rtk;
        /// <summary>
        /// License returned by LicenseManager.Validate in the constructor's final branch. It is
        /// kept until MyDispose disposes it and clears the field.
        /// </summary>
        private System.ComponentModel.License lob;

        /// <summary>
        /// Each shorter constructor funnels into the (container, rtk) constructor and passes null
        /// for whatever it omits.
        /// </summary>
        public Snmpagent() :this((System.ComponentModel.IContainer)null, (string)null) {}
        public Snmpagent(string rtk) :this((System.ComponentModel.IContainer)null, rtk) {}
        public Snmpagent(System.ComponentModel.IContainer container) :this(container, (string)null) {}

        /// <summary>
        /// Becomes true once the license step is done. The constructor sets it in its first two
        /// branches. Otherwise the first public operation runs LicenseHelper.j and sets it.
        /// </summary>
        private bool rtk_pass = false;
        /// <summary>
        /// Registers the component with the container, then builds and configures the engine, then
        /// takes one license path. The paths, in order, are: FipsSettings.U() returning true, an
        /// explicit rtk, a web-hosted runtime context, or a plain LicenseManager.Validate whose
        /// License is kept in lob.
        /// </summary>
        public Snmpagent(System.ComponentModel.IContainer container, string rtk)
        {
            // Adding the component to a container lets that container dispose it along with its
            // other components.
            if (container != null)
                container.Add(this);
            System.ComponentModel.LicenseContext old = null;
            // If any setup call below throws SnmpException, the remaining calls are skipped and
            // the exception is dropped. Construction still reaches the license checks, and obj
            // stays null if the engine itself failed to build.
            try
            {
                // syncObj must exist before the engine is created because the engine receives it
                // as its lock.
                this.syncObj = new object();
                // Passing this as the host is what connects the engine to this component's
                // host-interface methods.
                this.obj=new MibParsing.SnmpEngine(this, this.syncObj);
                // The engine id starts as an empty array until LocalEngineId, LocalEngineIdB or
                // SetLocalEngineId replaces it.
                this.obj.SetLocalEngineIdB(new byte[0]);
                ((MibParsing.UdpChannel)this.obj).SetLocalPort(161);
                // Sets the initial version that the SNMPVersion property later reports.
                this.obj.SetSNMPVersion(2);
            } catch (MibParsing.SnmpException) { }
            // When FipsSettings.U() returns true, no license call is made here and rtk_pass is set
            // immediately.
            if (MibParsing.FipsSettings.U()) {
                this.rtk_pass = true;
            }
            else if (rtk != null) {
                // An explicit key is stored for RuntimeLicense and passed to LicenseHelper.j right
                // away, so later operations skip the lazy license step.
                this.rtk = rtk;
                MibParsing.LicenseHelper.j(65, typeof(nsoftware.IPWorksSSNMP.Snmpagent), rtk);
                this.rtk_pass = true;
            }
            else if ((GetHttpContext() != null) && (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)) {
                // Locking on the LicenseManager type keeps another instance from interleaving its
                // own save, swap and restore of CurrentContext with this one.
                lock (typeof(System.ComponentModel.LicenseManager)) {
                    // Saves the current context so the finally block can restore it whatever
                    // Validate does.
                    old = System.ComponentModel.LicenseManager.CurrentContext;
                    try {
                        // Swaps in a RuntimeLicenseContext only for the duration of the Validate
                        // call below.
                        System.ComponentModel.LicenseManager.CurrentContext = new MibParsing.RuntimeLicenseContext();
                        // While locked, LicenseManager rejects changes to CurrentContext from code
                        // that does not hold licenseManagerLock.
                        System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                        // Any validation exception is caught by the empty handler below, so this
                        // path never makes construction fail.
                        System.ComponentModel.LicenseManager.Validate(typeof(nsoftware.IPWorksSSNMP.Snmpagent), this);
                    }
                    catch (System.Exception e) { } finally {
                        // Unlocking must come before the restore, because LicenseManager refuses
                        // to change CurrentContext while the context is locked.
                        System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                        System.ComponentModel.LicenseManager.CurrentContext = old;
                    }
                }
            }
            else {
                // On this path, a failed Validate throws LicenseException out of the constructor.
                // On success, the License is held in lob until MyDispose.
                this.lob = System.ComponentModel.LicenseManager.Validate(typeof(nsoftware.IPWorksSSNMP.Snmpagent), this);
            }
        }
        
        // Methods.
        private void MyDispose()
        {
            // Disposing the license and then nulling lob means a repeated call does not dispose
            // the same license twice.
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }
            // The null check covers a constructor in which engine creation threw and left obj
            // unset.
            if (obj != null) obj.Dispose();
        }
        
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [DefaultValue("")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Category("SNMPAgent")]
    public string RuntimeLicense {
        get {
            // A non-empty cached key wins. An empty string counts as unset and falls through to
            // the lookup below.
            if (rtk != null && rtk.Length > 0)
                return rtk;
            // Asks LicenseHelper.L for a key and caches the result in rtk. ret_code is passed by
            // reference but not read afterwards. If L throws, rtk keeps its previous value.
            try {
                int ret_code = 0;
                rtk = MibParsing.LicenseHelper.L(65, typeof(nsoftware.IPWorksSSNMP.Snmpagent), ref ret_code);
            }
            catch (System.Exception e) {}
            // The getter never returns null; with no key available it yields an empty string.
            if (rtk != null)
                return rtk;
            return "";
        }
        // A null or empty value is ignored, so assigning "" cannot clear a key. Only "-" clears
        // it. For example, setting "-" first stores "-" because it passes the length check, and
        // the next test then resets rtk to null.
        set {
            if (value != null && value.Length > 0)
                rtk = value;
            if (value == "-")
                rtk = null;
        }
    }

    /// <summary>
    /// MyDispose runs first, and the finally block makes sure Component.Dispose still runs if
    /// releasing the license or the engine throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
            try {
                MyDispose();
            }
            finally {
                base.Dispose(disposing);
            }
        }

        // Designtime description string.
        [Editor(typeof(AboutSnmpagentTypeEditor), typeof(UITypeEditor))]
        [DefaultValue("IP*Works! S/SNMP V9 - www.nsoftware.example")]
        [Description("Information about the component. Click to visit the product web page.")]
        [ParenthesizePropertyName(true)]
        public string About
        {
            // Returns a fixed build string. The empty setter ignores assignments, so the value is
            // the same whatever is assigned.
            get { return "IP*Works! S/SNMP V9 [Build 6160]"; }
            set {}
        }

        // Events.
        [Description("Fired for erroneous and/or malformed messages.")]
        public event OnBadPacketHandler OnBadPacket {
            // Synchronized accessors lock this instance, so concurrent subscribe and unsubscribe
            // calls cannot lose a handler while the delegate is being recombined.
            [MethodImplAttribute(MethodImplOptions.Synchronized)] add { this.badPacketHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)] remove { this.badPacketHandler -= value; }
        }
        private OnBadPacketHandler badPacketHandler;
        public delegate void OnBadPacketHandler(object sender, SnmpagentBadPacketEventArgs e);
        /// <summary>
        /// Hidden from editor browsing. report is a one-element in/out flag: its element seeds
        /// e.Report and then receives the handler's final value.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireBadPacket(byte[] packet, string sourceAddress, int sourcePort, int errorCode, string errorDescription, bool[] report)
        {
            // With no subscriber, the method returns before reading or writing report, so the
            // caller's value stands unchanged.
            if (badPacketHandler == null) return;
            SnmpagentBadPacketEventArgs bpe = new SnmpagentBadPacketEventArgs();
            // Every args object built by the Fire methods carries the engine's current charset
            // name.
            bpe.Charset = obj.GetCharsetName();
            bpe._PacketB = packet;
            bpe._SourceAddress = sourceAddress;
            bpe._SourcePort = sourcePort;
            bpe._ErrorCode = errorCode;
            bpe._ErrorDescription = errorDescription;
            bpe._Report = report[0];
            try
            {
                // Marshalling happens only when a control is set and the current thread does not
                // own it. Otherwise the handler runs on the calling thread.
                if (invoker != null && invoker.InvokeRequired) {
                    // syncObj is held while the control's thread runs the handler. The loop keeps
                    // calling MonitorWait on it until the async result reports completion, and
                    // EndInvoke then rethrows any exception the handler raised so the catch below
                    // sees it.
                    lock (syncObj) {
                        System.IAsyncResult ar = invoker.BeginInvoke(this.badPacketHandler, new object[] {this, bpe});
                        while (!ar.IsCompleted) {
                            MibParsing.DictionaryHelper.MonitorWait(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                }
                else badPacketHandler(this, bpe);
            }
            catch (System.Exception cbe)
            {
                // Any handler exception, whether thrown directly or rethrown by EndInvoke, becomes
                // an SnmpException with error code -1 that wraps the original and prefixes its
                // message with fixed text.
                MibParsing.SnmpException exC = new MibParsing.SnmpException(cbe, -1, "External application error: " + cbe.Message);
                // OnError is raised here on the current thread, not through InvokeThrough. An
                // exception from that handler propagates out of this method and skips both
                // KeepHandlerException and the write-back below.
                if (errorHandler != null)
                {
                    SnmpagentErrorEventArgs ee = new SnmpagentErrorEventArgs();
                    ee._ErrorCode = exC.GetErrorCode();
                    ee._Description = exC.GetDescription();
                    errorHandler(this, ee);
                }
                // The wrapped exception is handed to the engine through KeepHandlerException
                // instead of being thrown from this method.
                obj.KeepHandlerException(exC);
            }
            // The write-back runs after success and after a caught handler exception alike, so a
            // value the handler set before throwing is still returned.
            report[0] = bpe._Report;
        }
        [Description("Shows in the internal cache.")]
        public event OnCacheEntryHandler OnCacheEntry {
            [MethodImplAttribute(MethodImplOptions.Synchronized)] add { this.cacheEntryHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)] remove { this.cacheEntryHandler -= value; }
        }
        private OnCacheEntryHandler cacheEntryHandler;
        public delegate void OnCacheEntryHandler(object sender, SnmpagentCacheEntryEventArgs e);
        /// <summary>
        /// Notification only. It takes no array parameters, so nothing the handler changes flows
        /// back to the caller.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireCacheEntry(string user, string authenticationProtocol, string authenticationPassword, string encryptionAlgorithm, string encryptionPassword)
        {
            // No subscriber means no args object is built and no charset lookup is made.
            if (cacheEntryHandler == null) return;
            SnmpagentCacheEntryEventArgs cee = new SnmpagentCacheEntryEventArgs();
            cee.Charset = obj.GetCharsetName();
            cee._User = user;
            cee._AuthenticationProtocol = authenticationProtocol;
            cee._AuthenticationPassword = authenticationPassword;
            cee._EncryptionAlgorithm = encryptionAlgorithm;
            cee._EncryptionPassword = encryptionPassword;
            try
            {
                if (invoker != null && invoker.InvokeRequired) {
                    lock (syncObj) {
                        System.IAsyncResult ar = invoker.BeginInvoke(this.cacheEntryHandler, new object[] {this, cee});
                        while (!ar.IsCompleted) {
                            MibParsing.DictionaryHelper.MonitorWait(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                }
                else cacheEntryHandler(this, cee);
            }
            catch (System.Exception cbe)
            {
                MibParsing.SnmpException exC = new MibParsing.SnmpException(cbe, -1, "External application error: " + cbe.Message);
                if (errorHandler != null)
                {
                    SnmpagentErrorEventArgs ee = new SnmpagentErrorEventArgs();
                    ee._ErrorCode = exC.GetErrorCode();
                    ee._Description = exC.GetDescription();
                    errorHandler(this, ee);
                }
                obj.KeepHandlerException(exC);
            }
        }
        [Description("Fired when an SNMPv3 discovery packet is received.")]
        public event OnDiscoveryRequestHandler OnDiscoveryRequest {
            [MethodImplAttribute(MethodImplOptions.Synchronized)] add { this.discoveryRequestHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)] remove { this.discoveryRequestHandler -= value; }
        }
        private OnDiscoveryRequestHandler discoveryRequestHandler;
        public delegate void OnDiscoveryRequestHandler(object sender, SnmpagentDiscoveryRequestEventArgs e);
        /// <summary>
        /// respond carries the handler's decision back to the caller. For example, respond = {true}
        /// plus a handler that sets Respond to false leaves respond[0] false after the call.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDiscoveryRequest(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string sourceAddress, int sourcePort, bool[] respond)
        {
            // The engine id, boot count and time are copied in as received and are input only.
            if (discoveryRequestHandler == null) return;
            SnmpagentDiscoveryRequestEventArgs dre = new SnmpagentDiscoveryRequestEventArgs();
            dre.Charset = obj.GetCharsetName();
            dre._EngineIdB = engineId;
            dre._EngineBoots = engineBoots;
            dre._EngineTime = engineTime;
            dre._User = user;
            dre._SecurityLevel = securityLevel;
            dre._SourceAddress = sourceAddress;
            dre._SourcePort = sourcePort;
            dre._Respond = respond[0];
            try
            {
                if (invoker != null && invoker.InvokeRequired) {
                    lock (syncObj) {
                        System.IAsyncResult ar = invoker.BeginInvoke(this.discoveryRequestHandler, new object[] {this, dre});
                        while (!ar.IsCompleted) {
                            MibParsing.DictionaryHelper.MonitorWait(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                }
                else discoveryRequestHandler(this, dre);
            }
            catch (System.Exception cbe)
            {
                MibParsing.SnmpException exC = new MibParsing.SnmpException(cbe, -1, "External application error: " + cbe.Message);
                if (errorHandler != null)
                {
                    SnmpagentErrorEventArgs ee = new SnmpagentErrorEventArgs();
                    ee._ErrorCode = exC.GetErrorCode();
                    ee._Description = exC.GetDescription();
                    errorHandler(this, ee);
                }
                obj.KeepHandlerException(exC);
            }
            // Only respond is written back; the other fields the handler sees are input only.
            respond[0] = dre._Respond;
        }
        [Description("Information about errors during data delivery.")]
        public event OnErrorHandler OnError {
            [MethodImplAttribute(MethodImplOptions.Synchronized)] add { this.errorHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)] remove { this.errorHandler -= value; }
        }
        private OnErrorHandler errorHandler;
        public delegate void OnErrorHandler(object sender, SnmpagentErrorEventArgs e);
        /// <summary>
        /// Uses the same dispatch as the other Fire methods.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description)
        {
            // OnError handlers receive errors from the engine through this method, and also
            // directly from the catch blocks of the other Fire methods.
            if (errorHandler == null) return;
            SnmpagentErrorEventArgs ee = new SnmpagentErrorEventArgs();
            ee.Charset = obj.GetCharsetName();
            ee._ErrorCode = errorCode;
            ee._Description = description;
            try
            {
                if (invoker != null && invoker.InvokeRequired) {
                    lock (syncObj) {
                        System.IAsyncResult ar = invoker.BeginInvoke(this.errorHandler, new object[] {this, ee});
                        while (!ar.IsCompleted) {
                            MibParsing.DictionaryHelper.MonitorWait(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                }
                else errorHandler(this, ee);
            }
            catch (System.Exception cbe)
            {
                // A failing OnError handler is only passed to KeepHandlerException. It is not
                // reported through OnError again, which would re-enter the handler that just
                // failed.
                MibParsing.SnmpException exC = new MibParsing.SnmpException(cbe, -1, "External application error: " + cbe.Message);
                obj.KeepHandlerException(exC);
            }
        }
        [Description("Fired when a GetBulkRequest packet is received.")]
        public event OnGetBulkRequestHandler OnGetBulkRequest {
            [MethodImplAttribute(MethodImplOptions.Synchronized)] add { this.getBulkRequestHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)] remove { this.getBulkRequestHandler -= value; }
        }
        private OnGetBulkRequestHandler getBulkRequestHandler;
        public delegate void OnGetBulkRequestHandler(object sender, SnmpagentGetBulkRequestEventArgs e);
        /// <summary>
        /// errorIndex, errorStatus and respond are one-element in/out arrays, so the handler can
        /// set error fields and choose whether to respond. nonRepeaters, maxRepetitions and
        /// errorDescription are input only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireGetBulkRequest(int requestId, int messageId, int SNMPVersion, string community, string user, int securityLevel, string sourceAddress, int sourcePort, int nonRepeaters, int maxRepetitions, int[] errorIndex, int[] errorStatus, string errorDescription, bool[] respond)
        {
            if (getBulkRequestHandler == null) return;
            SnmpagentGetBulkRequestEventArgs gkre = new SnmpagentGetBulkRequestEventArgs();
            gkre.Charset = obj.GetCharsetName();
            gkre._RequestId = requestId;
            gkre._MessageId = messageId;
            gkre._SNMPVersion = SNMPVersion;
            gkre._Community = community;
            gkre._User = user;
            gkre._SecurityLevel = securityLevel;
            gkre._SourceAddress = sourceAddress;
            gkre._SourcePort = sourcePort;
            gkre._NonRepeaters = nonRepeaters;
            gkre._MaxRepetitions = maxRepetitions;
            // The arrays are read only after a subscriber is found. If there is a subscriber and
            // one of the arrays is empty, this line throws IndexOutOfRangeException.
            gkre._ErrorIndex = errorIndex[0];
            gkre._ErrorStatus = errorStatus[0];
            gkre._ErrorDescription = errorDescription;
            gkre._Respond = respond[0];
            try
            {
                if (invoker != null && invoker.InvokeRequired) {
                    lock (syncObj) {
                        System.IAsyncResult ar = invoker.BeginInvoke(this.getBulkRequestHandler, new object[] {this, gkre});
                        while (!ar.IsCompleted) {
                            MibParsing.DictionaryHelper.MonitorWait(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                }
                else getBulkRequestHandler(this, gkre);
            }
            catch (System.Exception cbe)
            {
                MibParsing.SnmpException exC = new MibParsing.SnmpException(cbe, -1, "External application error: " + cbe.Message);
                if (errorHandler != null)
                {
                    SnmpagentErrorEventArgs ee = new SnmpagentErrorEventArgs();
                    ee._ErrorCode = exC.GetErrorCode();
                    ee._Description = exC.GetDescription();
                    errorHandler(this, ee);
                }
                obj.KeepHandlerException(exC);
            }
            // All three outputs are written back after the handler runs or fails, whatever it left
            // in them.
            errorIndex[0] = gkre._ErrorIndex;
            errorStatus[0] = gkre._ErrorStatus;
            respond[0] = gkre._Respond;
        }
        [Description("Fired when a GetNextRequest packet is received.")]
        public event OnGetNextRequestHandler OnGetNextRequest {
            [MethodImplAttribute(MethodImplOptions.Synchronized)] add { this.getNextRequestHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)] remove { this.getNextRequestHandler -= value; }
        }
        private OnGetNextRequestHandler getNextRequestHandler;
        public delegate void OnGetNextRequestHandler(object sender, SnmpagentGetNextRequestEventArgs e);
        /// <summary>
        /// Same in/out contract as FireGetBulkRequest, without the bulk counts.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireGetNextRequest(int requestId, int messageId, int SNMPVersion, string community, string user, int securityLevel, string sourceAddress, int sourcePort, int[] errorIndex, int[] errorStatus, string errorDescription, bool[] respond)
        {
            if (getNextRequestHandler == null) return;
            SnmpagentGetNextRequestEventArgs gxre = new SnmpagentGetNextRequestEventArgs();
            gxre.Charset = obj.GetCharsetName();
            gxre._RequestId = requestId;
            gxre._MessageId = messageId;
            gxre._SNMPVersion = SNMPVersion;
            gxre._Community = community;
            gxre._User = user;
            gxre._SecurityLevel = securityLevel;
            gxre._SourceAddress = sourceAddress;
            gxre._SourcePort = sourcePort;
            // The handler sees the caller's current error values and may replace them.
            gxre._ErrorIndex = errorIndex[0];
            gxre._ErrorStatus = errorStatus[0];
            gxre._ErrorDescription = errorDescription;
            gxre._Respond = respond[0];
            try
            {
                if (invoker != null && invoker.InvokeRequired) {
                    lock (syncObj) {
                        System.IAsyncResult ar = invoker.BeginInvoke(this.getNextRequestHandler, new object[] {this, gxre});
                        while (!ar.IsCompleted) {
                            MibParsing.DictionaryHelper.MonitorWait(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                }
                else getNextRequestHandler(this, gxre);
            }
            catch (System.Exception cbe)
            {
                MibParsing.SnmpException exC = new MibParsing.SnmpException(cbe, -1, "External application error: " + cbe.Message);
                if (errorHandler != null)
                {
                    SnmpagentErrorEventArgs ee = new SnmpagentErrorEventArgs();
                    ee._ErrorCode = exC.GetErrorCode();
                    ee._Description = exC.GetDescription();
                    errorHandler(this, ee);
                }
                obj.KeepHandlerException(exC);
            }
            // Handler results flow back through element 0 of each array.
            errorIndex[0] = gxre._ErrorIndex;
            errorStatus[0] = gxre._ErrorStatus;
            respond[0] = gxre._Respond;
        }
        [Description("Fired when a GetRequest packet is received.")]
        public event OnGetRequestHandler OnGetRequest {
            [MethodImplAttribute(MethodImplOptions.Synchronized)] add { this.getRequestHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)] remove { this.getRequestHandler -= value; }
        }
        private OnGetRequestHandler getRequestHandler;
        public delegate void OnGetRequestHandler(object sender, SnmpagentGetRequestEventArgs e);
        /// <summary>
        /// Same in/out contract as FireGetNextRequest: errorIndex, errorStatus and respond come
        /// back through element 0.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireGetRequest(int requestId, int messageId, int SNMPVersion, string community, string user, int securityLevel, string sourceAddress, int sourcePort, int[] errorIndex, int[] errorStatus, string errorDescription, bool[] respond)
        {
            if (getRequestHandler == null) return;
            SnmpagentGetRequestEventArgs gkre = new SnmpagentGetRequestEventArgs();
            gkre.Charset = obj.GetCharsetName();
            gkre._RequestId = requestId;
            gkre._MessageId = messageId;
            gkre._SNMPVersion = SNMPVersion;
            gkre._Community = community;
            gkre._User = user;
            gkre._SecurityLevel = securityLevel;
            gkre._SourceAddress = sourceAddress;
            gkre._SourcePort = sourcePort;
            gkre._ErrorIndex = errorIndex[0];
            gkre._ErrorStatus = errorStatus[0];
            gkre._ErrorDescription = errorDescription;
            // Respond starts from the caller's value, so a handler that does nothing keeps the
            // caller's default.
            gkre._Respond = respond[0];
            try
            {
                if (invoker != null && invoker.InvokeRequired) {
                    lock (syncObj) {
                        System.IAsyncResult ar = invoker.BeginInvoke(this.getRequestHandler, new object[] {this, gkre});
                        while (!ar.IsCompleted) {
                            MibParsing.DictionaryHelper.MonitorWait(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                }
                else getRequestHandler(this, gkre);
            }
            catch (System.Exception cbe)
            {
                MibParsing.SnmpException exC = new MibParsing.SnmpException(cbe, -1, "External application error: " + cbe.Message);
                if (errorHandler != null)
                {
                    SnmpagentErrorEventArgs ee = new SnmpagentErrorEventArgs();
                    ee._ErrorCode = exC.GetErrorCode();
                    ee._Description = exC.GetDescription();
                    errorHandler(this, ee);
                }
                obj.KeepHandlerException(exC);
            }
            // Written back even after a caught handler exception.
            errorIndex[0] = gkre._ErrorIndex;
            errorStatus[0] = gkre._ErrorStatus;
            respond[0] = gkre._Respond;
        }
        [Description("Retrieves a password associated with a user.")]
        public event OnGetUserPasswordHandler OnGetUserPassword {
            [MethodImplAttribute(MethodImplOptions.Synchronized)] add { this.getUserPasswordHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)] remove { this.getUserPasswordHandler -= value; }
        }
        private OnGetUserPasswordHandler getUserPasswordHandler;
        public delegate void OnGetUserPasswordHandler(object sender, SnmpagentGetUserPasswordEventArgs e);
        /// <summary>
        /// password and algorithm are in/out. The handler sees the caller's current values and may
        /// replace either one, while passwordType and user are input only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireGetUserPassword(int passwordType, string user, string[] password, int[] algorithm)
        {
            if (getUserPasswordHandler == null) return;
            SnmpagentGetUserPasswordEventArgs gke = new SnmpagentGetUserPasswordEventArgs();
            gke.Charset = obj.GetCharsetName();
            gke._PasswordType = passwordType;
            gke._User = user;
            // Both password and algorithm need at least one element whenever a handler is
            // subscribed.
            gke._Password = password[0];
            gke._Algorithm = algorithm[0];
            try
            {
                if (invoker != null && invoker.InvokeRequired) {
                    lock (syncObj) {
                        System.IAsyncResult ar = invoker.BeginInvoke(this.getUserPasswordHandler, new object[] {this, gke});
                        while (!ar.IsCompleted) {
                            MibParsing.DictionaryHelper.MonitorWait(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                }
                else getUserPasswordHandler(this, gke);
            }
            catch (System.Exception cbe)
            {
                MibParsing.SnmpException exC = new MibParsing.SnmpException(cbe, -1, "External application error: " + cbe.Message);
                if (errorHandler != null)
                {
                    SnmpagentErrorEventArgs ee = new SnmpagentErrorEventArgs();
                    ee._ErrorCode = exC.GetErrorCode();
                    ee._Description = exC.GetDescription();
                    errorHandler(this, ee);
                }
                obj.KeepHandlerException(exC);
            }
            // A handler that leaves both fields alone returns the values the caller passed in.
            password[0] = gke._Password;
            algorithm[0] = gke._Algorithm;
        }
        [Description("Sets the security level for an incoming packet.")]
        public event OnGetUserSecurityLevelHandler OnGetUserSecurityLevel {
            [MethodImplAttribute(MethodImplOptions.Synchronized)] add { this.getUserSecurityLevelHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)] remove { this.getUserSecurityLevelHandler -= value; }
        }
        private OnGetUserSecurityLevelHandler getUserSecurityLevelHandler;
        public delegate void OnGetUserSecurityLevelHandler(object sender, SnmpagentGetUserSecurityLevelEventArgs e);
        /// <summary>
        /// securityLevel is in/out: its element seeds e.SecurityLevel and receives the handler's
        /// final value. user and engineId are input only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireGetUserSecurityLevel(string user, byte[] engineId, int[] securityLevel)
        {
            if (getUserSecurityLevelHandler == null) return;
            SnmpagentGetUserSecurityLevelEventArgs gkse = new SnmpagentGetUserSecurityLevelEventArgs();
            gkse.Charset = obj.GetCharsetName();
            gkse._User = user;
            gkse._EngineIdB = engineId;
            gkse._SecurityLevel = securityLevel[0];
            try
            {
                if (invoker != null && invoker.InvokeRequired) {
                    lock (syncObj) {
                        System.IAsyncResult ar = invoker.BeginInvoke(this.getUserSecurityLevelHandler, new object[] {this, gkse});
                        while (!ar.IsCompleted) {
                            MibParsing.DictionaryHelper.MonitorWait(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                }
                else getUserSecurityLevelHandler(this, gkse);
            }
            catch (System.Exception cbe)
            {
                MibParsing.SnmpException exC = new MibParsing.SnmpException(cbe, -1, "External application error: " + cbe.Message);
                if (errorHandler != null)
                {
                    SnmpagentErrorEventArgs ee = new SnmpagentErrorEventArgs();
                    ee._ErrorCode = exC.GetErrorCode();
                    ee._Description = exC.GetDescription();
                    errorHandler(this, ee);
                }
                obj.KeepHandlerException(exC);
            }
            // Written back after the handler runs or fails.
            securityLevel[0] = gkse._SecurityLevel;
        }
        [Description("Fired before and after a password is hashed.")]
        public event OnHashPasswordHandler OnHashPassword {
            [MethodImplAttribute(MethodImplOptions.Synchronized)] add { this.hashPasswordHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)] remove { this.hashPasswordHandler -= value; }
        }
        private OnHashPasswordHandler hashPasswordHandler;
        public delegate void OnHashPasswordHandler(object sender, SnmpagentHashPasswordEventArgs e);
        /// <summary>
        /// hash is in/out, while password and authAlgorithm are input only. Unless the handler
        /// assigns a new hash, the value that went in is written back.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireHashPassword(string password, int authAlgorithm, string[] hash)
        {
            if (hashPasswordHandler == null) return;
            SnmpagentHashPasswordEventArgs hpe = new SnmpagentHashPasswordEventArgs();
            hpe.Charset = obj.GetCharsetName();
            hpe._Password = password;
            hpe._AuthAlgorithm = authAlgorithm;
            hpe._Hash = hash[0];
            try
            {
                if (invoker != null && invoker.InvokeRequired) {
                    lock (syncObj) {
                        System.IAsyncResult ar = invoker.BeginInvoke(this.hashPasswordHandler, new object[] {this, hpe});
                        while (!ar.IsCompleted) {
                            MibParsing.DictionaryHelper.MonitorWait(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                }
                else hashPasswordHandler(this, hpe);
            }
            catch (System.Exception cbe)
            {
                MibParsing.SnmpException exC = new MibParsing.SnmpException(cbe, -1, "External application error: " + cbe.Message);
                if (errorHandler != null)
                {
                    SnmpagentErrorEventArgs ee = new SnmpagentErrorEventArgs();
                    ee._ErrorCode = exC.GetErrorCode();
                    ee._Description = exC.GetDescription();
                    errorHandler(this, ee);
                }
                obj.KeepHandlerException(exC);
            }
            // The hash the handler supplied, if any, reaches the caller through element 0.
            hash[0] = hpe._Hash;
        }
        [Description("Fired for every packet sent or received.")]
        public event OnPacketTraceHandler OnPacketTrace {
            [MethodImplAttribute(MethodImplOptions.Synchronized)] add { this.packetTraceHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)] remove { this.packetTraceHandler -= value; }
        }
        private OnPacketTraceHandler packetTraceHandler;
        public delegate void OnPacketTraceHandler(object sender, SnmpagentPacketTraceEventArgs e);
        /// <summary>
        /// Trace notification with no outputs. direction, the address and the port are passed
        /// through as given.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FirePacketTrace(byte[] packet, int direction, string packetAddress, int packetPort)
        {
            if (packetTraceHandler == null) return;
            SnmpagentPacketTraceEventArgs rpe = new SnmpagentPacketTraceEventArgs();
            rpe.Charset = obj.GetCharsetName();
            rpe._PacketB = packet;
            rpe._Direction = direction;
            rpe._PacketAddress = packetAddress;
            rpe._PacketPort = packetPort;
            try
            {
                if (invoker != null && invoker.InvokeRequired) {
                    lock (syncObj) {
                        System.IAsyncResult ar = invoker.BeginInvoke(this.packetTraceHandler, new object[] {this, rpe});
                        while (!ar.IsCompleted) {
                            MibParsing.DictionaryHelper.MonitorWait(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                }
                else packetTraceHandler(this, rpe);
            }
            catch (System.Exception cbe)
            {
                MibParsing.SnmpException exC = new MibParsing.SnmpException(cbe, -1, "External application error: " + cbe.Message);
                if (errorHandler != null)
                {
                    SnmpagentErrorEventArgs ee = new SnmpagentErrorEventArgs();
                    ee._ErrorCode = exC.GetErrorCode();
                    ee._Description = exC.GetDescription();
                    errorHandler(this, ee);
                }
                obj.KeepHandlerException(exC);
            }
        }
        [Description("Fired when the component is ready to send data.")]
        public event OnReadyToSendHandler OnReadyToSend {
            [MethodImplAttribute(MethodImplOptions.Synchronized)] add { this.readyToSendHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)] remove { this.readyToSendHandler -= value; }
        }
        private OnReadyToSendHandler readyToSendHandler;
        public delegate void OnReadyToSendHandler(object sender, SnmpagentReadyToSendEventArgs e);
        /// <summary>
        /// Carries only the charset and has nothing to write back.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireReadyToSend()
        {
            if (readyToSendHandler == null) return;
            SnmpagentReadyToSendEventArgs rke = new SnmpagentReadyToSendEventArgs();
            rke.Charset = obj.GetCharsetName();
            try
            {
                if (invoker != null && invoker.InvokeRequired) {
                    lock (syncObj) {
                        System.IAsyncResult ar = invoker.BeginInvoke(this.readyToSendHandler, new object[] {this, rke});
                        while (!ar.IsCompleted) {
                            MibParsing.DictionaryHelper.MonitorWait(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                }
                else readyToSendHandler(this, rke);
            }
            catch (System.Exception cbe)
            {
                MibParsing.SnmpException exC = new MibParsing.SnmpException(cbe, -1, "External application error: " + cbe.Message);
                if (errorHandler != null)
                {
                    SnmpagentErrorEventArgs ee = new SnmpagentErrorEventArgs();
                    ee._ErrorCode = exC.GetErrorCode();
                    ee._Description = exC.GetDescription();
                    errorHandler(this, ee);
                }
                obj.KeepHandlerException(exC);
            }
        }
        [Description("Fired when a Report packet is received.")]
        public event OnReportHandler OnReport {
            [MethodImplAttribute(MethodImplOptions.Synchronized)] add { this.reportHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)] remove { this.reportHandler -= value; }
        }
        private OnReportHandler reportHandler;
        public delegate void OnReportHandler(object sender, SnmpagentReportEventArgs e);
        /// <summary>
        /// Unlike the request Fire methods, this one takes errorIndex and errorStatus as plain
        /// ints, so a handler's changes to them are not returned to the caller.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireReport(int requestId, int SNMPVersion, string community, string user, int securityLevel, string sourceAddress, int sourcePort, int errorIndex, int errorStatus, string errorDescription)
        {
            if (reportHandler == null) return;
            SnmpagentReportEventArgs rpe = new SnmpagentReportEventArgs();
            rpe.Charset = obj.GetCharsetName();
            rpe._RequestId = requestId;
            rpe._SNMPVersion = SNMPVersion;
            rpe._Community = community;
            rpe._User = user;
            rpe._SecurityLevel = securityLevel;
            rpe._SourceAddress = sourceAddress;
            rpe._SourcePort = sourcePort;
            rpe._ErrorIndex = errorIndex;
            rpe._ErrorStatus = errorStatus;
            rpe._ErrorDescription = errorDescription;
            try
            {
                if (invoker != null && invoker.InvokeRequired) {
                    lock (syncObj) {
                        System.IAsyncResult ar = invoker.BeginInvoke(this.reportHandler, new object[] {this, rpe});
                        while (!ar.IsCompleted) {
                            MibParsing.DictionaryHelper.MonitorWait(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                }
                else reportHandler(this, rpe);
            }
            catch (System.Exception cbe)
            {
                MibParsing.SnmpException exC = new MibParsing.SnmpException(cbe, -1, "External application error: " + cbe.Message);
                if (errorHandler != null)
                {
                    SnmpagentErrorEventArgs ee = new SnmpagentErrorEventArgs();
                    ee._ErrorCode = exC.GetErrorCode();
                    ee._Description = exC.GetDescription();
                    errorHandler(this, ee);
                }
                obj.KeepHandlerException(exC);
            }
        }
        [Description("Fired when a SetRequest packet is received.")]
        public event OnSetRequestHandler OnSetRequest {
            [MethodImplAttribute(MethodImplOptions.Synchronized)] add { this.setRequestHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)] remove { this.setRequestHandler -= value; }
        }
        private OnSetRequestHandler setRequestHandler;
        public delegate void OnSetRequestHandler(object sender, SnmpagentSetRequestEventArgs e);
        /// <summary>
        /// Same in/out contract as FireGetRequest: errorIndex, errorStatus and respond come back
        /// through element 0.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSetRequest(int requestId, int messageId, int SNMPVersion, string community, string user, int securityLevel, string sourceAddress, int sourcePort, int[] errorIndex, int[] errorStatus, string errorDescription, bool[] respond)
        {
            if (setRequestHandler == null) return;
            SnmpagentSetRequestEventArgs ske = new SnmpagentSetRequestEventArgs();
            ske.Charset = obj.GetCharsetName();
            ske._RequestId = requestId;
            ske._MessageId = messageId;
            ske._SNMPVersion = SNMPVersion;
            ske._Community = community;
            ske._User = user;
            ske._SecurityLevel = securityLevel;
            ske._SourceAddress = sourceAddress;
            ske._SourcePort = sourcePort;
            ske._ErrorIndex = errorIndex[0];
            ske._ErrorStatus = errorStatus[0];
            ske._ErrorDescription = errorDescription;
            // Respond starts from the caller's value, which is what the caller gets back if no
            // handler changes it.
            ske._Respond = respond[0];
            try
            {
                if (invoker != null && invoker.InvokeRequired) {
                    lock (syncObj) {
                        System.IAsyncResult ar = invoker.BeginInvoke(this.setRequestHandler, new object[] {this, ske});
                        while (!ar.IsCompleted) {
                            MibParsing.DictionaryHelper.MonitorWait(syncObj, 10);
                        }
                        invoker.EndInvoke(ar);
                    }
                }
                else setRequestHandler(this, ske);
            }
            catch (System.Exception cbe)
            {
                MibParsing.SnmpException exC = new MibParsing.SnmpException(cbe, -1, "External application error: " + cbe.Message);
                if (errorHandler != null)
                {
                    SnmpagentErrorEventArgs ee = new SnmpagentErrorEventArgs();
                    ee._ErrorCode = exC.GetErrorCode();
                    ee._Description = exC.GetDescription();
                    errorHandler(this, ee);
                }
                obj.KeepHandlerException(exC);
            }
            // Written back after the handler runs or fails, so the caller always reads the
            // handler's final values.
            errorIndex[0] = ske._ErrorIndex;
            errorStatus[0] = ske._ErrorStatus;
            respond[0] = ske._Respond;
        }

        /// <summary>
        /// When this is null, handlers run on whatever thread calls a Fire method. When it is a
        /// Control, calls from other threads block until the handler has run on the control's
        /// thread.
        /// </summary>
        System.Windows.Forms.Control invoker = null;
        [DefaultValue(null)]
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        [Browsable(true)]
        public System.Windows.Forms.Control InvokeThrough
        {
            get { return invoker; }
            // No validation is done; the new control takes effect on the next Fire call.
            set { invoker = value; }
        }

        // SyncRoot
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [Browsable(false)]
        public object SyncRoot {
            // Reads and replaces the engine's sync object. The Fire methods keep locking the
            // syncObj field handed to the engine at construction, not whatever object this
            // property later returns.
            get { return obj.GetSyncObject(); }
            set { obj.SetSyncObject(value); }
        }

        // Properties.
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("SNMPAgent")]
        [Browsable(true)]
        [Description("The objects in the current request.")]
        public SNMPObjectList Objects {
            get {
                try 
                {
                    // A new SNMPObjectList wrapper is built on every read. Failures surface as
                    // IPWorksSSNMPException rather than the component-specific exception the other
                    // members use.
                    return new SNMPObjectList(obj.D(), false);
                } catch(MibParsing.SnmpException e) {
                    throw new IPWorksSSNMPException(e);
                }
            }
        }
        [DefaultValue(true)]
        [Category("SNMPAgent")]
        [Description("Enables or disables data reception.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AcceptData {
            get {
                try {
                    // Maps directly onto the engine's receive-enabled flag.
                    return this.obj.GetReceiveEnabled();
                } catch(MibParsing.SnmpException e) {
                    throw new IPWorksSSNMPSnmpagentException(e);
                }
            }
            set {
                try {
                    this.obj.SetReceiveEnabled(value);
                } catch(MibParsing.SnmpException e) {
                    throw new IPWorksSSNMPSnmpagentException(e);
                }
            }
        }
        [DefaultValue(false)]
        [Category("SNMPAgent")]
        [Description("Enables or disables sending and receiving of SNMP packets.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Active {
            get {
                try {
                    // The state is read through the UdpChannel view of the engine, while writes go
                    // through the engine's DoSetActive.
                    return ((MibParsing.UdpChannel)this.obj).IsActive();
                } catch(MibParsing.SnmpException e) {
                    throw new IPWorksSSNMPSnmpagentException(e);
                }
            }
            set {
                try {
                    // Any SnmpException from activation or deactivation surfaces as the component
                    // exception.
                    this.obj.DoSetActive(value);
                } catch(MibParsing.SnmpException e) {
                    throw new IPWorksSSNMPSnmpagentException(e);
                }
            }
        }
        [Description("The Engine Id of the SNMP Agent.")]
        [Category("SNMPAgent")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public byte[] LocalEngineIdB {
            get {
                try {
                    // Returns whatever array the engine gives back.
                    return this.obj.GetLocalEngineIdB();
                } catch(MibParsing.SnmpException e) {
                    throw new IPWorksSSNMPSnmpagentException(e);
                }
            }
            set {
                try {
                    // Clones the incoming array so later changes by the caller do not reach the
                    // engine. null is passed through as null.
                    this.obj.SetLocalEngineIdB(value != null ? (byte[])(value.Clone()) : null);
                } catch(MibParsing.SnmpException e) {
                    throw new IPWorksSSNMPSnmpagentException(e);
                }
            }
        }
        
        [DefaultValue("")]
        [Category("SNMPAgent")]
        [Browsable(true)]
        [Description("The Engine Id of the SNMP Agent.")]
  public string LocalEngineId {
            get {
                try {
                    // The string form is the engine id decoded with the engine's charset. Setting
                    // it encodes with the same charset, so LocalEngineId and LocalEngineIdB are
                    // two views of one value.
                    return MibParsing.TextCodec.GetString(this.obj.GetLocalEngineIdB(), this.obj.GetCharsetName());
                } catch(MibParsing.SnmpException e) {
                    throw new IPWorksSSNMPSnmpagentException(e);
                }
            }
            set {
                try {
                    this.obj.SetLocalEngineIdB(MibParsing.TextCodec.GetBytes(value, this.obj.GetCharsetName()));
                } catch(MibParsing.SnmpException e) {
                    throw new IPWorksSSNMPSnmpagentException(e);
                }
            }
        }
        /// <summary>
        /// Stores the bytes that EngineIdBuilder.CopyRange selects from value for the given offset
        /// and length, so the caller need not slice the array first.
        /// </summary>
        public void SetLocalEngineId(byte[] value, int offset, int length) {
            try {
                this.obj.SetLocalEngineIdB(MibParsing.EngineIdBuilder.CopyRange(value, offset, length));
            } catch(MibParsing.SnmpException e) {
                throw new IPWorksSSNMPSnmpagentException(e);
            }
        }
        [DefaultValue("")]
        [Category("SNMPAgent")]
        [Browsable(true)]
        [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string LocalHost {
            get {
                try {
                    // Reads the engine's local address string; the setter passes the given name to
                    // SetLocalHost.
                    return this.obj.GetLocalAddressString();
                } catch(MibParsing.SnmpException e) {
                    throw new IPWorksSSNMPSnmpagentException(e);
                }
            }
            set {
                try {
                    this.obj.SetLocalHost(value);
                } catch(MibParsing.SnmpException e) {
                    throw new IPWorksSSNMPSnmpagentException(e);
                }
            }
        }
        [DefaultValue(161)]
        [Category("SNMPAgent")]
        [Browsable(true)]
        [Description("The UDP port in the local host where the component listens.")]
        public int LocalPort {
            // The constructor sets 161, the standard SNMP agent port, matching the DefaultValue
            // attribute. Reads go to the engine directly.
            get {
                try {
                    return this.obj.GetLocalPort();
                } catch(MibParsing.SnmpException e) {
                    throw new IPWorksSSNMPSnmpagentException(e);
                }
            }
            // Writes go through the same UdpChannel cast the constructor uses.
            set {
                try {
                    ((MibParsing.UdpChannel)this.obj).SetLocalPort(value);
                } catch(MibParsing.SnmpException e) {
                    throw new IPWorksSSNMPSnmpagentException(e);
                }
            }
        }
        [DefaultValue(1)]
        [Description("The request-id to mark outgoing packets with.")]
        [Category("SNMPAgent")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int RequestId {
            get {
                try {
                    // The request id comes from and goes to the engine unchanged.
                    return this.obj.DoGetRequestId();
                } catch(MibParsing.SnmpException e) {
                    throw new IPWorksSSNMPSnmpagentException(e);
                }
            }
            set {
                try {
                    this.obj.DoSetRequestId(value);
                } catch(MibParsing.SnmpException e) {
                    throw new IPWorksSSNMPSnmpagentException(e);
                }
            }
        }
        [DefaultValue(SnmpagentSNMPVersions.snmpverV2c)]
        [Category("SNMPAgent")]
        [Browsable(true)]
        [Description("Version of SNMP used for outgoing requests (traps).")]
        public SnmpagentSNMPVersions SNMPVersion {
            get {
                try {
                    // Casts between the engine's int and SnmpagentSNMPVersions without a range
                    // check, so an int the enum does not name comes back as an unnamed enum value.
                    return (SnmpagentSNMPVersions)(this.obj.GetSNMPVersion());
                } catch(MibParsing.SnmpException e) {
                    throw new IPWorksSSNMPSnmpagentException(e);
                }
            }
            set {
                try {
                    // The enum's underlying int is what the engine stores.
                    this.obj.SetSNMPVersion((int)value);
                } catch(MibParsing.SnmpException e) {
                    throw new IPWorksSSNMPSnmpagentException(e);
                }
            }
        }
        [DefaultValue(0)]
        [Category("SNMPAgent")]
        [Browsable(false)]
        [Description("Time passed since the agent was initialized (in hundredths of a second).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int SysUpTime {
            get {
                try {
                    // Read from and written to the engine unchanged; no unit conversion happens
                    // here.
                    return this.obj.GetSysUpTime();
                } catch(MibParsing.SnmpException e) {
                    throw new IPWorksSSNMPSnmpagentException(e);
                }
            }
            set {
                try {
                    this.obj.SetSysUpTime(value);
                } catch(MibParsing.SnmpException e) {
                    throw new IPWorksSSNMPSnmpagentException(e);
                }
            }
        }
        // Methods.
        public void AddUser(string user, int authenticationProtocol, string authenticationPassword, int encryptionAlgorithm, string encryptionPassword)
        {
            // Lazy license step shared by every public operation below. The first call passes the
            // stored rtk, which may be null, to LicenseHelper.j and then sets rtk_pass so later
            // calls skip it. If j throws, rtk_pass stays false and the next call tries again.
            if (!rtk_pass) {
                MibParsing.LicenseHelper.j(65, typeof(nsoftware.IPWorksSSNMP.Snmpagent), rtk);
                rtk_pass = true;
            }
            try {
                // The user entry and its protocol, algorithm and passwords are passed to the
                // engine as given.
                obj.AddUser(user, authenticationProtocol, authenticationPassword, encryptionAlgorithm, encryptionPassword);
            } catch(MibParsing.SnmpException e) {
                throw new IPWorksSSNMPSnmpagentException(e);
            }
        }

        public void ClearCache()
        {
            if (!rtk_pass) {
                MibParsing.LicenseHelper.j(65, typeof(nsoftware.IPWorksSSNMP.Snmpagent), rtk);
                rtk_pass = true;
            }
            try {
                // Asks the engine to clear its cache; failures come back as the component
                // exception.
                obj.DoClearCache();
            } catch(MibParsing.SnmpException e) {
                throw new IPWorksSSNMPSnmpagentException(e);
            }
        }

        public string Config(string configurationString)
        {
            if (!rtk_pass) {
                MibParsing.LicenseHelper.j(65, typeof(nsoftware.IPWorksSSNMP.Snmpagent), rtk);
                rtk_pass = true;
            }
            // An exact, case-sensitive match on NodeID is answered by NodeIdProvider.N() without
            // consulting the engine. For example, "nodeid" falls through to DoConfig.
            if (configurationString == "NodeID") {
                return MibParsing.NodeIdProvider.N();
            }
            try {
                // Every other configuration string goes to the engine, and its reply is returned
                // unchanged.
                return obj.DoConfig(configurationString);
            } catch(MibParsing.SnmpException e) {
                throw new IPWorksSSNMPSnmpagentException(e);
            }
        }

        public void DoEvents()
        {
            if (!rtk_pass) {
                MibParsing.LicenseHelper.j(65, typeof(nsoftware.IPWorksSSNMP.Snmpagent), rtk);
                rtk_pass = true;
            }
            try {
                // Forwards to the engine's PumpEvents on the calling thread.
                obj.PumpEvents();
            } catch(MibParsing.SnmpException e) {
                throw new IPWorksSSNMPSnmpagentException(e);
            }
        }

        public void HashPasswords()
        {
            if (!rtk_pass) {
                MibParsing.LicenseHelper.j(65, typeof(nsoftware.IPWorksSSNMP.Snmpagent), rtk);
                rtk_pass = true;
            }
            try {
                // Forwards to the engine's DoHashPasswords.
                obj.DoHashPasswords();
            } catch(MibParsing.SnmpException e) {
                throw new IPWorksSSNMPSnmpagentException(e);
            }
        }

        public void RemoveUser(string user)
        {
            if (!rtk_pass) {
                MibParsing.LicenseHelper.j(65, typeof(nsoftware.IPWorksSSNMP.Snmpagent), rtk);
                rtk_pass = true;
            }
            try {
                // Removes the named user through the engine.
                obj.RemoveUser(user);
            } catch(MibParsing.SnmpException e) {
                throw new IPWorksSSNMPSnmpagentException(e);
            }
        }

        public void Reset()
        {
            if (!rtk_pass) {
                MibParsing.LicenseHelper.j(65, typeof(nsoftware.IPWorksSSNMP.Snmpagent), rtk);
                rtk_pass = true;
            }
            try {
                // Forwards to the engine's DoReset.
                obj.DoReset();
            } catch(MibParsing.SnmpException e) {
                throw new IPWorksSSNMPSnmpagentException(e);
            }
        }

        /// <summary>
        /// errorStatus comes before errorIndex in this parameter list, the reverse of the order
        /// used by the Fire methods' array parameters.
        /// </summary>
        public void SendResponse(string remoteHost, int remotePort, int requestId, string community, int errorStatus, int errorIndex)
        {
            if (!rtk_pass) {
                MibParsing.LicenseHelper.j(65, typeof(nsoftware.IPWorksSSNMP.Snmpagent), rtk);
                rtk_pass = true;
            }
            try {
                // The arguments reach the engine in the same order they were received.
                obj.SendResponse(remoteHost, remotePort, requestId, community, errorStatus, errorIndex);
            } catch(MibParsing.SnmpException e) {
                throw new IPWorksSSNMPSnmpagentException(e);
            }
        }

        public void SendSecureResponse(string remoteHost, int remotePort, int requestId, int messageId, int errorStatus, int errorIndex, string user, int authenticationProtocol, string authenticationPassword, int encryptionAlgorithm, string encryptionPassword)
        {
            if (!rtk_pass) {
                MibParsing.LicenseHelper.j(65, typeof(nsoftware.IPWorksSSNMP.Snmpagent), rtk);
                rtk_pass = true;
            }
            try {
                // The messageId and the user's security settings are passed to the engine
                // alongside the response fields.
                obj.SendSecureResponse(remoteHost, remotePort, requestId, messageId, errorStatus, errorIndex, user, authenticationProtocol, authenticationPassword, encryptionAlgorithm, encryptionPassword);
            } catch(MibParsing.SnmpException e) {
                throw new IPWorksSSNMPSnmpagentException(e);
            }
        }

        public void SendSecureTrap(string remoteHost, string trapOID, string user, int authenticationProtocol, string authenticationPassword, int encryptionAlgorithm, string encryptionPassword)
        {
            if (!rtk_pass) {
                MibParsing.LicenseHelper.j(65, typeof(nsoftware.IPWorksSSNMP.Snmpagent), rtk);
                rtk_pass = true;
            }
            try {
                // The trap OID and the user's authentication and encryption settings are passed
                // through as given.
                obj.SendSecureTrap(remoteHost, trapOID, user, authenticationProtocol, authenticationPassword, encryptionAlgorithm, encryptionPassword);
            } catch(MibParsing.SnmpException e) {
                throw new IPWorksSSNMPSnmpagentException(e);
            }
        }

        public void SendTrap(string remoteHost, string trapOID)
        {
            if (!rtk_pass) {
                MibParsing.LicenseHelper.j(65, typeof(nsoftware.IPWorksSSNMP.Snmpagent), rtk);
                rtk_pass = true;
            }
            try {
                // Forwards to the engine's DoSendTrap.
                obj.DoSendTrap(remoteHost, trapOID);
            } catch(MibParsing.SnmpException e) {
                throw new IPWorksSSNMPSnmpagentException(e);
            }
        }

        public void ShowCache()
        {
            if (!rtk_pass) {
                MibParsing.LicenseHelper.j(65, typeof(nsoftware.IPWorksSSNMP.Snmpagent), rtk);
                rtk_pass = true;
            }
            try {
                // Forwards to the engine's DoShowCache.
                obj.DoShowCache();
            } catch(MibParsing.SnmpException e) {
                throw new IPWorksSSNMPSnmpagentException(e);
            }
        }

        public string Value(string OID)
        {
            if (!rtk_pass) {
                MibParsing.LicenseHelper.j(65, typeof(nsoftware.IPWorksSSNMP.Snmpagent), rtk);
                rtk_pass = true;
            }
            try {
                // Returns the engine's string for the OID, with engine failures wrapped like those
                // of the other operations.
                return obj.Value(OID);
            } catch(MibParsing.SnmpException e) {
                throw new IPWorksSSNMPSnmpagentException(e);
            }
        }
    }
}
