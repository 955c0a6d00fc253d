using System;
using System.ComponentModel;
using System.Threading;

using norviNor;

namespace nsoftware.IPWorks {
    /// <summary>
    /// The Icmp component can send and read any ICMP message.
    /// </summary>
    /// <remarks>
    /// The Icmp component can send and read any ICMP message and it can also be used to create custom messages.
    /// <para>
    /// <b> Using The Component </b>
    /// </para>
    /// <para>
    /// The Icmp component can be used to send and receive all ICMP messages. The RemoteHost property is used
    /// to specify the destination of the ICMP message. It can be set to a host name or an IP address in the form
    /// "123.123.123.123" in the IPv4 protocol or in the form "::123.123.123.123" for the IPv6 protocol. Some ICMP
    /// messages have a specific meaning for them which is why the MessageType and MessageSubType properties are
    /// used to specify the purpose of the ICMP message. Other properties are specific to certain message types
    /// while all other properties are generic for every message that is sent using the component.
    /// </para>
    /// <para>
    /// Incoming messages are passed to the DataIn event.
    /// </para>
    /// </remarks>
    [DefaultEventAttribute("OnReadyToSend")]
    [LicenseProviderAttribute(typeof(IcmpExtraValues))]
    public class Icmp : Component, IIcmpComponent, IComponentEvents {

        /// <summary> The address of the remote host.</summary>
        /// <remarks>
        /// This property includes the address of the RemoteHost. Domain names are resolved to IP
        /// addresses.
        /// </remarks>

        [BrowsableAttribute(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValueAttribute("")]
        [CategoryAttribute("ICMP")]
        [DescriptionAttribute("This property includes the address of the RemoteHost. Domain names are resolved to IP addresses.")]
        public string RemoteHost {
            get {
                try {
                    return objectRef.GetRemoteHost();
                }
                catch (Err e) {
                    throw new IPWorksIcmpException(e);
                }
            }
            set {
                try {
                    objectRef.SetRemoteHost(value);
                }
                catch (Err e) {
                    throw new IPWorksIcmpException(e);
                }
            }
        }

        /// <summary> The name of the local host or user-assigned IP interface through which connections are
        /// initiated or accepted.</summary>
        /// <remarks>
        /// The name of the local host or user-assigned IP interface through which connections are
        /// initiated or accepted.
        /// </remarks>

        [BrowsableAttribute(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValueAttribute("")]
        [CategoryAttribute("ICMP")]
        [DescriptionAttribute("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
        public string LocalHost {
            get {
                try {
                    return objectRef.GetLocalHost();
                }
                catch (Err e) {
                    throw new IPWorksIcmpException(e);
                }
            }
            set {
                try {
                    objectRef.SetLocalHost(value);
                }
                catch (Err e) {
                    throw new IPWorksIcmpException(e);
                }
            }
        }

        /// <summary> This property is the subtype of the ICMP message (part of the ICMP header).</summary>
        /// <remarks>
        /// By default MessageSubType is set to 0.
        /// <para/> The following message subtypes are used in combination with a MessageType of ICMP_DESTUNREACH:
        /// <para/> ICMP_NETUNREACH = 0
        ///  Network unreachable
        /// <para/> ICMP_HOSTUNREACH = 1
        ///  Host unreachable
        /// <para/> ICMP_PROTUNREACH = 2
        ///  Protocol unreachable
        /// <para/> ICMP_PORTUNREACH = 3
        ///  Port unreachable
        /// <para/> ICMP_NEEDFRAG = 4
        ///  Frag needed/DF set
        /// <para/> ICMP_SRCFAIL = 5
        ///  Source route failed
        /// <para/> ICMP_NETUNKNOWN = 6
        ///  Network unknown
        /// <para/> ICMP_HOSTUNKNOWN = 7
        ///  Host unknown
        /// <para/> ICMP_NETUNREACHTOS = 11
        ///  Network unreachable for TOS
        /// <para/> ICMP_HOSTUNREACHTOS = 12
        ///  Host unreachable for TOS
        /// <para/> ICMP_PACKET_FILTERED = 13
        ///  Packet filtered
        /// <para/> ICMP_PRECEDENCE_VIOLATION = 14
        ///  Precedence violation
        /// <para/> ICMP_PRECEDENCE_CUTOFF = 15
        ///  Precedence cut off
        /// </remarks>

        [BrowsableAttribute(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValueAttribute(0)]
        [CategoryAttribute("ICMP")]
        [DescriptionAttribute("This property is the subtype of the ICMP message (part of the ICMP header).")]
        public int MessageSubType {
            get {
                try {
                    return objectRef.GetMessageSubType();
                }
                catch (Err e) {
                    throw new IPWorksIcmpException(e);
                }
            }
            set {
                try {
                    objectRef.SetMessageSubType(value);
                }
                catch (Err e) {
                    throw new IPWorksIcmpException(e);
                }
            }
        }

        /// <summary> This property includes the type of the ICMP message (part of the ICMP header).</summary>
        /// <remarks>
        /// The following message types are currently supported (more message types may be supported
        /// in time):
        /// <code>
        /// ICMP_ECHOREPLY = 0, <-- Echo Reply
        /// ICMP_DESTUNREACH = 3, <-- Destination Unreachable
        /// ICMP_SOURCEQUENCH = 4, <-- Source Quench
        /// ICMP_REDIRECT = 5, <-- Redirect ICMP_ECHO = 8, <-- Echo ICMP_TIMXCEED= 11,  <-- Time Exceeded
        /// ICMP_PARAMPROB = 12, <-- Parameter Problem
        ///  ICMP_INFOREQUEST = 15, <-- Information Request
        /// ICMP_INFOREPLY = 16, <-- Information Reply
        /// ICMP_ADDRESS_MASK_QUERY = 17, <-- Address Mask Request
        /// ICMP_ADDRESS_MASK_REPLY = 18, <-- Address Mask Reply
        /// ICMP_ROUTER_SOLICITATION = 10, <-- Router Solicitation
        /// ICMP_ROUTER_ADVERTISEMENT = 9, <-- Router Advertisement
        /// ICMP_TRACEROUTE = 30 <-- Traceroute </code>
        /// </remarks>

        [BrowsableAttribute(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValueAttribute(0)]
        [CategoryAttribute("ICMP")]
        [DescriptionAttribute("This property includes the type of the ICMP message (part of the ICMP header).")]
        public int MessageType {
            get {
                try {
                    return objectRef.GetMessageType();
                }
                catch (Err e) {
                    throw new IPWorksIcmpException(e);
                }
            }
            set {
                try {
                    objectRef.SetMessageType(value);
                }
                catch (Err e) {
                    throw new IPWorksIcmpException(e);
                }
            }
        }

        /// <summary> This property includes the OTHER data (the data, sans header, combined with the length) to be sent
        /// to the remote host for a message type of ICMP_ADDRESS_MASK_REPLY.</summary>

        [BrowsableAttribute(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ObsoleteAttribute("Please use the SendBytes method or the SendText method instead.")]
        [CategoryAttribute("ICMP")]
        [DescriptionAttribute("This write-only property includes a string of data to be sent to the remote host.")]
        public byte[] DataToSendB {
            get {
                try {
                    return new byte[0];
                }
                catch (Err e) {
                    throw new IPWorksIcmpException(e);
                }
            }
            set {
                try {
                    objectRef.SetDataToSend(value == null ? null : (byte[])value.Clone());
                }
                catch (Err e) {
                    throw new IPWorksIcmpException(e);
                }
            }
        }

        /// <summary> This write-only property includes a string of data to be sent to the remote host.</summary>
        /// <remarks>
        /// This property includes the OTHER data (the data, sans header, combined with the length) to
        /// be sent to the remote host for a message type of ICMP_ADDRESS_MASK_REPLY.
        /// </remarks>

        [BrowsableAttribute(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValueAttribute("")]
        [CategoryAttribute("ICMP")]
        [DescriptionAttribute("This write-only property includes a string of data to be sent to the remote host.")]
        public string DataToSend {
            get {
                try {
                    return "";
                }
                catch (Err e) {
                    throw new IPWorksIcmpException(e);
                }
            }
            set {
                try {
                    objectRef.SetDataToSend(StringUtilities.ToBytes(value, objectRef.GetCharset()));
                }
                catch (Err e) {
                    throw new IPWorksIcmpException(e);
                }
            }
        }

        /// <summary> This write-only property includes a byte array of data to be sent to the remote host.</summary>
        /// <remarks>
        /// This property includes the OTHER data (the data, sans header, combined with the length) to
        /// be sent to the remote host for a message type of ICMP_ADDRESS_MASK_REPLY.
        /// </remarks>

        public void SetDataToSend(byte[] value, int offset, int length) {
            try {
                objectRef.SetDataToSend(ByteUtilities.CopyData(value, offset, length));
            }
            catch (Err e) {
                throw new IPWorksIcmpException(e);
            }
        }

        /// <summary> This property includes the time-to-live (TTL) value for the ICMP packets sent by the component.</summary>

        [BrowsableAttribute(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValueAttribute(0)]
        [CategoryAttribute("ICMP")]
        [DescriptionAttribute("This property includes the time-to-live (TTL) value for the ICMP packets sent by the component.")]
        public int TimeToLive {
            get {
                try {
                    return objectRef.GetTimeToLive();
                }
                catch (Err e) {
                    throw new IPWorksIcmpException(e);
                }
            }
            set {
                try {
                    objectRef.SetTimeToLive(value);
                }
                catch (Err e) {
                    throw new IPWorksIcmpException(e);
                }
            }
        }

        /// <summary> If this property is set to True, it forces the socket to send data directly to the interface (no routing).</summary>
        /// <remarks>
        /// If this property is set to True, it forces the socket to send data directly to the interface (no
        /// routing).
        /// </remarks>

        [BrowsableAttribute(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValueAttribute(false)]
        [CategoryAttribute("ICMP")]
        [DescriptionAttribute("If this property is set to True, it forces the socket to send data directly to the interface (no routing).")]
        public bool DontRoute {
            get {
                try {
                    return ((IStreamOps)objectRef).GetDontRoute();
                }
                catch (Err e) {
                    throw new IPWorksIcmpException(e);
                }
            }
            set {
                try {
                    objectRef.SetDontRoute(value);
                }
                catch (Err e) {
                    throw new IPWorksIcmpException(e);
                }
            }
        }

        /// <summary> Enables or disables data reception (the DataIn event).</summary>
        /// <remarks>
        /// This property enables or disables data reception (the DataIn event).
        /// <para/> If a single-threaded application needs to stop processing (or receiving) incoming ICMP
        /// messages, this property can be set to False. Setting this property to False causes the
        /// component to discard all incoming messages without firing the DataIn event.
        /// <para/> In multi-threaded applications, however, it is preferable not to use this property to
        /// stop message reception, but instead to simply call ProcessData repeatedly until no more
        /// data or state changes are reported through events.
        /// </remarks>

        [BrowsableAttribute(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValueAttribute(true)]
        [CategoryAttribute("ICMP")]
        [DescriptionAttribute("This property enables or disables data reception (the DataIn event).")]
        public bool AcceptData {
            get {
                try {
                    return objectRef.GetAcceptData();
                }
                catch (Err e) {
                    throw new IPWorksIcmpException(e);
                }
            }
            set {
                try {
                    objectRef.SetAcceptData(value);
                }
                catch (Err e) {
                    throw new IPWorksIcmpException(e);
                }
            }
        }

        /// <summary> This property indicates whether the component is active.</summary>

        [BrowsableAttribute(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValueAttribute(false)]
        [CategoryAttribute("ICMP")]
        [DescriptionAttribute("This property indicates whether the component is active.")]
        public bool Active {
            get {
                try {
                    return objectRef.GetActive();
                }
                catch (Err e) {
                    throw new IPWorksIcmpException(e);
                }
            }
            set {
                RTKCheck();
                try {
                    objectRef.SetActive(value);
                }
                catch (Err e) {
                    throw new IPWorksIcmpException(e);
                }
            }
        }

        /// <summary> A timeout for the component.</summary>
        /// <remarks>
        /// A timeout for the component.
        /// </remarks>

        [BrowsableAttribute(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValueAttribute(0)]
        [CategoryAttribute("ICMP")]
        [DescriptionAttribute("A timeout for the component.")]
        public int Timeout {
            get {
                try {
                    return objectRef.GetTimeout();
                }
                catch (Err e) {
                    throw new IPWorksIcmpException(e);
                }
            }
            set {
                try {
                    objectRef.SetTimeout(value);
                }
                catch (Err e) {
                    throw new IPWorksIcmpException(e);
                }
            }
        }

        /// <summary>
        /// Information about the component.
        /// </summary>
        [ParenthesizePropertyName(true)]
        [DescriptionAttribute("Information about the component. Click to visit the product web page.")]
        [Editor("nsoftware.IPWorks.AboutIcmpTypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [DefaultValueAttribute("IPWorks 2022 - www.vendor.example")]
        public string About {
            get { return "IPWorks 2022 [Build 8668]"; }
            set { }
        }

        /// <summary>
        /// Runtime license key (derived automatically from the development license).
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]   
        [CategoryAttribute("ICMP")]
        [DescriptionAttribute("Runtime license key (derived automatically from the development license).")]
        [DefaultValueAttribute("")]
        [BrowsableAttribute(false)]
        public string RuntimeLicense {
            get {
                // A key already set or derived is returned as is, without asking the validator
                // again.
                if (rtk != null && rtk.Length > 0)
                    return rtk;
                try {
                    int c = 0;
                    rtk = LicenseValidator.GetRuntimeKey(16, typeof(Icmp), ref c);
                }
                catch (Exception) {             
                }
                return rtk ?? "";
            }
            set {
                if (value != null && value.Length > 0) {
                    rtk = value;
                }
                // The single dash clears the key, so the next read of RuntimeLicense derives it
                // again.
                if (value == "-") rtk = null;
            }
        }

        private static object httpCtx = null;

        static Object GetHttpContext() {
            try {
                // Falls back to GetHttpContextBase, which returns null, so the web licence path
                // below is taken only when httpCtx is set.
                return httpCtx != null ? httpCtx : GetHttpContextBase();
            } catch {
                return null;
            }
        }

        static Object GetHttpContextBase() {
            return null;
        }

        public Icmp() : this((IContainer)null, (String)null) {
        }

        public Icmp(String rtk) : this((IContainer)null, rtk) {
        }

        public Icmp(IContainer container) : this(container, null) {
        }
        /// <summary>
        /// Set after the first successful check so RTKCheck validates the key at most once per
        /// instance.
        /// </summary>
        bool rtk_pass = false; 
        public Icmp(IContainer container, String rtk) {
            // Registering with the container first lets the container dispose the component even
            // if the setup below fails.
            if (container != null) container.Add(this);
            // Err from the initial defaults is swallowed, so construction goes on to licence
            // validation even if a default is rejected.
            try {
                syncObj = new object();
                objectRef = new Icmp_Impl(this, syncObj);
                objectRef.SetProductName("IPWorks");
                ((ComponentCore)objectRef).SetBuild("8668");
                objectRef.SetMessageSubType(0);
                objectRef.SetMessageType(0);
                objectRef.SetRemoteHost("");
                objectRef.SetTimeout(0);
            }
            catch (Err) {
            }

            // An explicit key passed to the constructor is checked at once, and the LicenseManager
            // path is skipped.
            if (rtk != null) {
                this.rtk = rtk;
                RTKCheck();
            }
            else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
                // Swapping LicenseManager.CurrentContext is process-wide, so the type lock
                // serializes it and the finally block restores the previous context.
                lock (typeof(System.ComponentModel.LicenseManager)) {
                    LicenseContext prevCtx = LicenseManager.CurrentContext; 
                    try {
                        LicenseManager.CurrentContext = new WebLicenseContext();
                        LicenseManager.LockContext(licenseManagerLock);
                        LicenseManager.Validate(typeof(Icmp), this);
                    } catch (Exception) {}
                    finally {
                        LicenseManager.UnlockContext(licenseManagerLock);
                        LicenseManager.CurrentContext = prevCtx;
                    }
                }
            }
            else
                lob = System.ComponentModel.LicenseManager.Validate(typeof(Icmp), this);
        }

        private Icmp_Impl objectRef;
        private object syncObj;
        private static readonly object licenseManagerLock = new object();
        private string rtk;
        private System.ComponentModel.License lob;

        /// <summary>
        /// Runs before every operation except the plain property setters; a failed check throws and
        /// leaves rtk_pass false, so the next call checks again.
        /// </summary>
        private void RTKCheck() {
            if (!rtk_pass) {
                LicenseValidator.Check(16, typeof(Icmp), rtk);
                rtk_pass = true;
            }
        }

        private void MyDispose() {
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }
            // objectRef may be null if construction failed before it was assigned.
            if (objectRef != null) objectRef.Dispose();
        }

        protected override void Dispose(bool disposing) {
            try {
                MyDispose();
            }
            finally {
                base.Dispose(disposing);
            }
        }

        /// <summary>Configures environment or component settings.</summary>
        /// <remarks>
        /// component properties to be passed in to the control both at design- or run-time.
        /// Component ID
        /// Returns the nodeID.
        /// Build Info
        /// Returns the component's build version.
        /// Major Version
        /// Returns this release's major version.
        /// </remarks>
        /// <param name="configurationString" type="String">A component property to be retrieved or set.</param>
        /// <returns>String Property values.</returns>
        public string Config(string configurationString) {
            // These keys are answered locally, without a licence check and without reaching the
            // implementation.
            if (configurationString == "NodeID")
                return NodeId.Get();
            else if (configurationString == "BuildInfo")
                return "22.0.8668";
            else if (configurationString == "MajorVersion")
                return "22";

            else if (configurationString == "LicenseInfo")
                return LicenseValidator.GetLicenseInfo(16, typeof(Icmp), rtk, "");
            // Only an assignment, such as UseFIPSCompliantAPI=true, needs the FIPS licence; a read
            // of the setting does not.
            if (configurationString != null && configurationString.TrimStart(new Char[] { }).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
                LicenseValidator.CheckFipsLicense(rtk);
            }
            // Other keys need a valid runtime key before they are passed to the implementation.
            RTKCheck();
            try {
                return objectRef.Config(configurationString);
            }
            catch (Err e) {
                throw new IPWorksIcmpException(e);
            }
        }

        /// <summary> Initializes the component.</summary>
        /// <remarks>
        /// This method is used to initialize the component, binding it to a local port and IP address.
        /// After this method is invoked the component will be able to send messages, and if AcceptData
        /// is True then the component can also receive data messages.
        /// </remarks>

        public void Activate() {
            RTKCheck();
            try {
                objectRef.Activate();
            }
            catch (Err e) {
                throw new IPWorksIcmpException(e);
            }
        }

        /// <summary> Deactivates the component.</summary>
        /// <remarks>
        /// This method is used to deactivate the component, terminating any active connections and
        /// putting the component into an idle state.
        /// </remarks>

        public void Deactivate() {
            RTKCheck();
            try {
                objectRef.Deactivate();
            }
            catch (Err e) {
                throw new IPWorksIcmpException(e);
            }
        }

        /// <summary> Processes events from the internal message queue.</summary>
        /// <remarks>
        /// Events accumulate in the message queue because they can only fire via a call to DoEvents()
        /// or ProcessData(). This method should in turn be called repeatedly.
        /// </remarks>

        public void DoEvents() {
            RTKCheck();
            try {
                objectRef.DoEvents();
            }
            catch (Err e) {
                throw new IPWorksIcmpException(e);
            }
        }

        /// <summary> Suspends message reception.</summary>
        /// <remarks>
        /// Since the component maintains an internal queue, messages may continue to be queued for
        /// delivery (and firing of subsequent events) even after PauseData has been called.
        /// </remarks>

        public void PauseData() {
            RTKCheck();
            try {
                objectRef.PauseData();
            }
            catch (Err e) {
                throw new IPWorksIcmpException(e);
            }
        }

        /// <summary> Processes any remaining messages in the internal queue.</summary>
        /// <remarks>
        /// This method will process any remaining messages in the internal queue.
        /// </remarks>

        public void ProcessData() {
            RTKCheck();
            try {
                objectRef.ProcessData();
            }
            catch (Err e) {
                throw new IPWorksIcmpException(e);
            }
        }

        /// <summary> Resets any set options and custom strings to their defaults.</summary>
        /// <remarks>
        /// This method will attempt to reset all custom strings and options to their properties default
        /// values.
        /// </remarks>

        public void Reset() {
            RTKCheck();
            try {
                objectRef.Reset();
            }
            catch (Err e) {
                throw new IPWorksIcmpException(e);
            }
        }

        /// <summary> Starts the resolution process of the host specified in RemoteHost.</summary>
        /// <remarks>
        /// This method is used to start the resolution process of the RemoteHost property, the destination
        /// of the ICMP message.
        /// </remarks>

        public void ResolveRemoteHost() {
            RTKCheck();
            try {
                objectRef.ResolveRemoteHost();
            }
            catch (Err e) {
                throw new IPWorksIcmpException(e);
            }
        }

        /// <summary> Sends the given data to the RemoteHost.</summary>

        public void Send(byte[] text) {
            RTKCheck();
            try {
                objectRef.Send(text);
            }
            catch (Err e) {
                throw new IPWorksIcmpException(e);
            }
        }

        /// <include file="doc.xml" path="doc/SendBytes/*" />

        public void SendBytes(byte[] data) {
            RTKCheck();
            try {
                objectRef.SendBytes(data);
            }
            catch (Err e) {
                throw new IPWorksIcmpException(e);
            }
        }

        /// <include file="doc.xml" path="doc/SendBytes/*" />

        public void SendBytes(byte[] data, int offset, int lenData) {
            RTKCheck();
            try {
                objectRef.SendBytes(ByteUtilities.CopyData(data, offset, lenData));
            }
            catch (Err e) {
                throw new IPWorksIcmpException(e);
            }
        }

        /// <summary> Sends the given string to the RemoteHost.</summary>

        public void SendText(string text) {
            RTKCheck();
            try {
                objectRef.SendText(text);
            }
            catch (Err e) {
                throw new IPWorksIcmpException(e);
            }
        }

        #region DataInEventHandling

        /// <summary> This event is fired when a new ICMP messages come in.</summary>
        /// <remarks>
        /// This event fires when new ICMP messages come in. Basic information about the message is passed in.
        /// </remarks>
        
        public delegate void OnDataInHandler(object sender, IcmpDataInEventArgs e);

        /// <exclude/>
        [DescriptionAttribute("This event is fired when a new ICMP messages come in.")]
        public event OnDataInHandler OnDataIn;

        /// <exclude/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDataIn(int messageType, int messageSubType, byte[] messageData, int checksum, string sourceAddress) {
            // No handler means no event arguments are built at all.
            if (OnDataIn != null) {
                IcmpDataInEventArgs e = new IcmpDataInEventArgs();
                e.Charset = objectRef.GetCharset();
                e._MessageType = messageType;
                e._MessageSubType = messageSubType;
                e._MessageDataB = messageData;
                e._Checksum = checksum;
                e._SourceAddress = sourceAddress;
            
                try {
                    // Marshals the call only when a context is set and the current thread is not
                    // already on it; otherwise the handler runs inline.
                    if (invoker != null && invoker != SynchronizationContext.Current)
                        InvokeEvent(OnDataIn, e);
                    else
                        OnDataIn(this, e);
                }
                catch (Exception ex) {
                    Err err = new Err(ex, -1, "An unhandled error occurred in the DataIn event handler: " + ex.Message);
                    ReportEventError(err);
                    objectRef.HandleEventError(err);
                }
            }
        }
        #endregion

        #region ErrorEventHandling

        /// <summary> Information about errors during data delivery.</summary>
        /// <remarks>
        /// The Error event is fired in case of exceptional conditions during message delivery.
        /// </remarks>

        public delegate void OnErrorHandler(object sender, IcmpErrorEventArgs e);

        /// <exclude/>
        [DescriptionAttribute("Information about errors during data delivery.")]
        public event OnErrorHandler OnError;

        /// <exclude/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            if (OnError != null) {
                IcmpErrorEventArgs e = new IcmpErrorEventArgs();
                e.Charset = objectRef.GetCharset();
                e._ErrorCode = errorCode;
                e._Description = description;
            
                try {
                    if (invoker != null && invoker != SynchronizationContext.Current)
                        InvokeEvent(OnError, e);
                    else
                        OnError(this, e);
                }
                catch (Exception ex) {
                    // ReportEventError is not called here, because it would raise OnError again
                    // from inside a failing Error handler.
                    Err err = new Err(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                    objectRef.HandleEventError(err);
                }
            }
        }
        #endregion

        #region ReadyToSendEventHandling

        /// <summary> Fired when the component is ready to send data.</summary>
        /// <remarks>
        /// The ReadyToSend event is fired when the component is ready to send data.
        /// </remarks>
        
        public delegate void OnReadyToSendHandler(object sender, IcmpReadyToSendEventArgs e);

        /// <exclude/>
        [DescriptionAttribute("Fired when the component is ready to send data.")]
        public event OnReadyToSendHandler OnReadyToSend;

        /// <exclude/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireReadyToSend() {
            if (OnReadyToSend != null) {
                IcmpReadyToSendEventArgs e = new IcmpReadyToSendEventArgs();
                e.Charset = objectRef.GetCharset();
            
                try {
                    if (invoker != null && invoker != SynchronizationContext.Current)
                        InvokeEvent(OnReadyToSend, e);
                    else
                        OnReadyToSend(this, e);
                }
                catch (Exception ex) {
                    Err err = new Err(ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex.Message);
                    ReportEventError(err);
                    objectRef.HandleEventError(err);
                }
            }
        }
        #endregion

        /// <summary>
        /// Calls OnError directly without InvokeThrough, so it runs on the thread that caught the
        /// handler exception.
        /// </summary>
        private void ReportEventError(Err ce) {
            if (OnError != null) {
                IcmpErrorEventArgs e = new IcmpErrorEventArgs();
                e._ErrorCode = ce.GetCode();
                e._Description = ce.GetDescription();
                OnError(this, e);
            }
        }
        #region InvokeThroughHandling

        /// <summary>
        /// When null, events fire on whichever thread raises them.
        /// </summary>
        SynchronizationContext invoker = null;

        /// <summary>
        /// If set to a valid Control, all event calls are synchronized through it.
        /// </summary>
        [BrowsableAttribute(true)]
        [DefaultValueAttribute(null)]
        [DescriptionAttribute("If set to a valid Control, all event calls are synchronized through it.")]
        public SynchronizationContext InvokeThrough {
            get { return invoker; }
            set { invoker = value; }
        }

        #pragma warning disable
        void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
            // Holding syncObj keeps one marshalled event in flight at a time, so handlers that
            // wait cannot overlap.
            lock (syncObj) {  // invokes are serialized for events that wait.
                bool finished = false;
                System.Exception handlerError = null;
                // Post is asynchronous; the loop below blocks until the handler finishes so
                // changes made to the event arguments are seen afterwards.
                invoker.Post((Object obj) => {
                    try {
                        onEventDelegate.DynamicInvoke(new Object[] { this, onEventArgs });
                    } catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
                        finished = true;
                    }

                }, null);
                // busy wait is required to preserve return-value semantics of the event.
                while (!finished) {
                    // If the target context can only run on this waiting thread, the handler never
                    // runs and the wait never ends.
                    Tools.Sleep(syncObj, 10);
                }
                if (handlerError != null) throw handlerError;
            }
        }
        #pragma warning restore
        #endregion

        #region SyncRoot Property
        /// <summary>
        /// Gets or sets an object that can be used to synchronize access to this component.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [BrowsableAttribute(false)]
        [DescriptionAttribute("Gets or sets an object that can be used to synchronize access to this component.")]
        public object SyncRoot {
            get { return ((ComponentCore)objectRef).GetSyncRoot(); }
            set { objectRef.SetSyncRoot(value); }
        }
        #endregion
        
    }

    /// <summary>
    /// Licence provider named by Icmp's LicenseProviderAttribute; LicenseManager.Validate calls it
    /// during construction.
    /// </summary>
    internal sealed class IcmpExtraValues : LicenseProvider {
        public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {           
            WebRuntimeLicense lic = null;
            if (context == null) return null;
            if (context.UsageMode == LicenseUsageMode.Runtime) {
                string key = null;
                // A SecurityException while reading the saved key is treated as no saved key.
                try { key = context.GetSavedLicenseKey(type, null); }
                catch (System.Security.SecurityException) {}
                if (key != null) {
                    // The key bytes are followed by a terminating zero before being passed to
                    // WebRuntimeLicense.
                    lic = new WebRuntimeLicense(System.Text.Encoding.Default.GetBytes(key + '\0'));
                    // The cast assumes the provider is only used for Icmp instances; copying the
                    // key means later RTKCheck calls use it.
                    Icmp c = (Icmp) instance;
                    c.RuntimeLicense = key;
                }
                if (lic != null) return lic;
            }
            // At design time, or when no key is saved, a key is derived and saved for later
            // runtime use.
            if (lic == null) {
                string k = null;
                int p = 0;
                try {
                    k = LicenseValidator.GetRuntimeKey(16, type, ref p);
                } catch (Exception) {}
                if (k != null) context.SetSavedLicenseKey(type, k);
            }
            // A licence object is always returned, so Validate does not throw here even when no
            // key is found.
            return new WebRuntimeLicense(null);
        }
    }
}
