/*
 * Exposes the WebDAV server's public surface as thin wrappers, each forwarding to the inner obj
 * and rethrowing any zi from it as SecureBlackboxWebdavserverException, while every other
 * exception type passes through unchanged. Every public method first runs a one-time step guarded
 * by rtk_pass, which calls f.L with 699, the Webdavserver type and rtk, and sets the flag
 * afterwards. Properties skip that step and map directly onto obj getter and setter pairs, casting
 * enums to int on the way in and back on the way out. A few members reach obj through an explicit
 * cast to its zp or QOp interface. The events region declares only handler delegate signatures,
 * and two static fields at the end are shared by all instances.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Drawing.Design;

using nsoftware.SecureBlackbox;
using sbx220w;

namespace nsoftware.SecureBlackbox 
{ 
    public partial class Webdavserver : System.ComponentModel.Component, IDisposable, sbx220w.Qwp, sbx220w.QOH, sbx220w.za 
    { 
        #region Public Methods

        /// <summary>
        /// Config answers the exact key "NodeID" locally from r.A() and does not consult obj; every
        /// other key goes through the zp view of obj to S.
        /// </summary>
        public string Config(string configurationString)
        {
             // One-time step: on the first call into any of these methods, f.L runs, and rtk_pass
             // becomes true only after L returns normally, so an exception from L leaves the flag
             // false and the next call runs L again. For example, a first Config("NodeID") runs L
             // and then returns r.A(), and a later DropClient skips L.
             if (!rtk_pass) {f.L(699, typeof(Webdavserver), rtk); rtk_pass = true;}
            // C# string == compares ordinally and is case-sensitive, so "nodeid" falls through to
            // S. A null key also falls through, because null == "NodeID" is false.
            if (configurationString == "NodeID") return r.A();
            // Only zi is translated, into a SecureBlackboxWebdavserverException built from ex; any
            // other exception thrown by the cast or by S reaches the caller as it was thrown.
            try { return ((sbx220w.zp)obj).S(configurationString); }
            catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
        }
        
        /// <summary>
        /// Both strings are handed to kA unchanged and its string result is returned as is, with no
        /// check of the action identifier in this wrapper.
        /// </summary>
        public string DoAction(string actionID, string actionParams)
        {
            if (!rtk_pass) {f.L(699, typeof(Webdavserver), rtk); rtk_pass = true;}
            try { return obj.kA(actionID, actionParams); }
            catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
        }
        
        /// <summary>
        /// The cast selects the QOp member H(long, bool). If obj did not implement QOp, the cast
        /// would throw InvalidCastException, which the zi handler does not catch.
        /// </summary>
        public void DropClient(long connectionId, bool forced)
        {
            if (!rtk_pass) {f.L(699, typeof(Webdavserver), rtk); rtk_pass = true;}
            try { ((sbx220w.QOp)obj).H(connectionId, forced); }
            catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
        }
        
        /// <summary>
        /// Returns the array Z gives back without this wrapper copying it. SetClientBuffer is the
        /// matching write, through H(long, byte[]).
        /// </summary>
        public byte[] GetClientBuffer(long connectionID)
        {
             if (!rtk_pass) {f.L(699, typeof(Webdavserver), rtk); rtk_pass = true;}
            try { return obj.Z(connectionID); }
            catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
        }
        
        /// <summary>
        /// Uses the two-argument O, while the parameterless O is the Host getter, so the argument
        /// list decides which member runs.
        /// </summary>
        public byte[] GetRequestBytes(long connectionId, string requestFilter)
        {
             if (!rtk_pass) {f.L(699, typeof(Webdavserver), rtk); rtk_pass = true;}
            try { return obj.O(connectionId, requestFilter); }
            catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
        }
        
        /// <summary>
        /// U(long, string) serves this method, while the parameterless U is the Port getter.
        /// </summary>
        public string GetRequestHeader(long connectionId, string headerName)
        {
             if (!rtk_pass) {f.L(699, typeof(Webdavserver), rtk); rtk_pass = true;}
            try { return obj.U(connectionId, headerName); }
            catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
        }
        
        /// <summary>
        /// Data is written into the caller's outputStream through CK instead of being returned.
        /// This wrapper neither opens, rewinds nor disposes that stream.
        /// </summary>
        public void GetRequestStream(long connectionId, string requestFilter, Stream outputStream)
        {
             if (!rtk_pass) {f.L(699, typeof(Webdavserver), rtk); rtk_pass = true;}
            try { obj.CK(connectionId, requestFilter, outputStream); }
            catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
        }
        
        /// <summary>
        /// This is the string counterpart of GetRequestBytes, with the same connection and filter
        /// arguments. It goes to f(long, string), which differs from the f overloads used by the
        /// WebsiteName, DocumentRoot and Port properties.
        /// </summary>
        public string GetRequestString(long connectionId, string requestFilter)
        {
             if (!rtk_pass) {f.L(699, typeof(Webdavserver), rtk); rtk_pass = true;}
            try { return obj.f(connectionId, requestFilter); }
            catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
        }
        
        /// <summary>
        /// Only the connection id is sent, and GX's string result is returned unchanged.
        /// </summary>
        public string GetRequestUsername(long connectionId)
        {
             if (!rtk_pass) {f.L(699, typeof(Webdavserver), rtk); rtk_pass = true;}
            try { return obj.GX(connectionId); }
            catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
        }
        
        /// <summary>
        /// K(long, string) serves this method, while the four-argument K serves SetResponseFile and
        /// the parameterless K serves the AuthRealm getter.
        /// </summary>
        public string GetResponseHeader(long connectionId, string headerName)
        {
             if (!rtk_pass) {f.L(699, typeof(Webdavserver), rtk); rtk_pass = true;}
            try { return obj.K(connectionId, headerName); }
            catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
        }
        
        /// <summary>
        /// Takes no arguments and returns QU's string as received, so any layout or separators in
        /// it are decided by QU, not here.
        /// </summary>
        public string ListClients()
        {
              if (!rtk_pass) {f.L(699, typeof(Webdavserver), rtk); rtk_pass = true;}
            try { return obj.QU(); }
            catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
        }
        
        /// <summary>
        /// Returns nothing, so a failure in QQ reaches the caller only as an exception, translated
        /// when it is a zi.
        /// </summary>
        public void PinClient(long connectionId)
        {
              if (!rtk_pass) {f.L(699, typeof(Webdavserver), rtk); rtk_pass = true;}
            try { obj.QQ(connectionId); }
            catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
        }
        
        /// <summary>
        /// In this byte-array form, requestBytes go in whole and a's byte array is the result.
        /// ProcessGenericRequestStream is the stream form, which passes headers as a separate
        /// string.
        /// </summary>
        public byte[] ProcessGenericRequest(long connectionId, byte[] requestBytes)
        {
             if (!rtk_pass) {f.L(699, typeof(Webdavserver), rtk); rtk_pass = true;}
            try { return obj.a(connectionId, requestBytes); }
            catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
        }
        
        /// <summary>
        /// The request headers travel as one string, separate from requestData. Neither stream is
        /// created, positioned or disposed here; both go straight to z.
        /// </summary>
        public void ProcessGenericRequestStream(long connectionId, string requestHeaders, Stream requestData, Stream responseData)
        {
             if (!rtk_pass) {f.L(699, typeof(Webdavserver), rtk); rtk_pass = true;}
            try { obj.z(connectionId, requestHeaders, requestData, responseData); }
            catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
        }
        
        /// <summary>
        /// The array reference is passed to H as given, with no null or length check in this
        /// wrapper.
        /// </summary>
        public void SetClientBuffer(long connectionID, byte[] value)
        {
             if (!rtk_pass) {f.L(699, typeof(Webdavserver), rtk); rtk_pass = true;}
            try { obj.H(connectionID, value); }
            catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
        }
        
        /// <summary>
        /// Only the connection id reaches GG, and this wrapper passes no entry data of its own.
        /// </summary>
        public void SetClientFileEntry(long connectionID)
        {
              if (!rtk_pass) {f.L(699, typeof(Webdavserver), rtk); rtk_pass = true;}
            try { obj.GG(connectionID); }
            catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
        }
        
        /// <summary>
        /// SetResponseBytes, SetResponseFile, SetResponseStream and SetResponseString share the
        /// trailing contentType and responseFilter arguments, and each maps to a different obj
        /// member: d, K, A and J respectively.
        /// </summary>
        public void SetResponseBytes(long connectionId, byte[] bytes, string contentType, string responseFilter)
        {
             if (!rtk_pass) {f.L(699, typeof(Webdavserver), rtk); rtk_pass = true;}
            try { obj.d(connectionId, bytes, contentType, responseFilter); }
            catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
        }
        
        /// <summary>
        /// fileName is forwarded as a plain string, and this wrapper neither opens nor checks the
        /// file.
        /// </summary>
        public void SetResponseFile(long connectionId, string fileName, string contentType, string responseFilter)
        {
             if (!rtk_pass) {f.L(699, typeof(Webdavserver), rtk); rtk_pass = true;}
            try { obj.K(connectionId, fileName, contentType, responseFilter); }
            catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
        }
        
        /// <summary>
        /// This is the only Set method here that returns a value: CD's bool is handed back to the
        /// caller unchanged.
        /// </summary>
        public bool SetResponseHeader(long connectionId, string headerName, string value)
        {
             if (!rtk_pass) {f.L(699, typeof(Webdavserver), rtk); rtk_pass = true;}
            try { return obj.CD(connectionId, headerName, value); }
            catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
        }
        
        /// <summary>
        /// J(long, int) serves this method, J(long, string, string, string) serves
        /// SetResponseString, and J() is the DocumentRoot getter. The status code is passed on with
        /// no range check in this wrapper.
        /// </summary>
        public void SetResponseStatus(long connectionId, int statusCode)
        {
             if (!rtk_pass) {f.L(699, typeof(Webdavserver), rtk); rtk_pass = true;}
            try { obj.J(connectionId, statusCode); }
            catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
        }
        
        /// <summary>
        /// dataStream and closeStream both go to A untouched, and this wrapper itself never closes
        /// or disposes dataStream.
        /// </summary>
        public void SetResponseStream(long connectionId, Stream dataStream, bool closeStream, string contentType, string responseFilter)
        {
             if (!rtk_pass) {f.L(699, typeof(Webdavserver), rtk); rtk_pass = true;}
            try { obj.A(connectionId, dataStream, closeStream, contentType, responseFilter); }
            catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
        }
        
        /// <summary>
        /// dataStr is forwarded as a string alongside the same contentType and responseFilter used
        /// by the other SetResponse methods.
        /// </summary>
        public void SetResponseString(long connectionId, string dataStr, string contentType, string responseFilter)
        {
             if (!rtk_pass) {f.L(699, typeof(Webdavserver), rtk); rtk_pass = true;}
            try { obj.J(connectionId, dataStr, contentType, responseFilter); }
            catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
        }
        
        
        /// <summary>
        /// Start and Stop take no arguments and forward to Iw and Ie. Like every other method, they
        /// run the rtk_pass step first, so either one can be the call that triggers f.L.
        /// </summary>
        public void Start()
        {
              if (!rtk_pass) {f.L(699, typeof(Webdavserver), rtk); rtk_pass = true;}
            try { obj.Iw(); }
            catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
        }
        
        /// <summary>
        /// Zi exceptions thrown by Ie are translated the same way as in Start.
        /// </summary>
        public void Stop()
        {
              if (!rtk_pass) {f.L(699, typeof(Webdavserver), rtk); rtk_pass = true;}
            try { obj.Ie(); }
            catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
        }
        #endregion
        
        #region Public Properties

        /// <summary>
        /// DefaultValue only tells the designer which value counts as the default for reset and
        /// code serialization; it never assigns anything, and the value read always comes from
        /// obj.g.
        /// </summary>
        [Browsable(true)]
        [Category("WebDAVServer")]
        [Description("Enables or disables digest authentication.")]
        [DefaultValue(false)]
        public bool AuthDigest 
        { 
            // Property accessors skip the rtk_pass step that every public method runs, so reading
            // or writing properties before any method call does not invoke f.L.
            get 
            {
                try { return obj.g(); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
            set 
            {
                try { obj.Y(value); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
        }
        
        /// <summary>
        /// The int goes to n(int) with no range check here. The designer default of 20 is only
        /// metadata; the actual value comes from H().
        /// </summary>
        [Browsable(true)]
        [Category("WebDAVServer")]
        [Description("Specifies digest expiration time for digest authentication.")]
        [DefaultValue(20)]
        public int AuthDigestExpire 
        { 
            get 
            {
                try { return obj.H(); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
            set 
            {
                try { obj.n(value); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
        }
        
        
        /// <summary>
        /// Reads through K() and writes through i(string). The designer default "SecureBlackbox"
        /// does not set the realm; it only marks that value as the one to omit when serializing.
        /// </summary>
        [Browsable(true)]
        [Category("WebDAVServer")]
        [Description("Specifies authentication realm for digest and NTLM authentication.")]
        [DefaultValue("SecureBlackbox")]
        public string AuthRealm 
        { 
            get 
            {
                try { return obj.K(); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
            set 
            {
                try { obj.i(value); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
        }
        
        /// <summary>
        /// Browsable(false), ReadOnly(true) and the Hidden serialization setting keep this property
        /// out of the property grid and out of designer-generated code. It has only a getter, read
        /// through the QOp view of obj.
        /// </summary>
        [Browsable(false)]
        [Category("WebDAVServer")]
        [Description("Indicates the bound listening port.")]
        [DefaultValue(0)]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int BoundPort 
        { 
            get 
            {
                try { return ((sbx220w.QOp)obj).K(); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
        }

        /// <summary>
        /// The setter writes (int)value to x(int) and the getter casts Qr's int back to the enum.
        /// An int with no named WebdavserverClientAuths member comes back as that raw number rather
        /// than causing an error. The parameterless x is the ErrorOrigin getter.
        /// </summary>
        [Browsable(true)]
        [Category("WebDAVServer")]
        [Description("Enables or disables certificate-based client authentication.")]
        [DefaultValue(WebdavserverClientAuths.ccatNoAuth)]
        public WebdavserverClientAuths ClientAuth 
        { 
            get 
            {
                try { return (WebdavserverClientAuths)obj.Qr(); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
            set 
            {
                try { obj.x((int)value); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
        }

        /// <summary>
        /// The setter uses f(string), while Port's setter uses f(int), so the argument type decides
        /// which member runs.
        /// </summary>
        [Browsable(true)]
        [Category("WebDAVServer")]
        [Description("The document root of the server.")]
        [DefaultValue("")]
        public string DocumentRoot 
        { 
            get 
            {
                try { return obj.J(); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
            set 
            {
                try { obj.f(value); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
        }
      
        /// <summary>
        /// Hidden from the grid and never serialized, yet still writable. The enum goes to p as an
        /// int and comes back from x(), and any unnamed int value survives the cast unchanged.
        /// </summary>
        [Browsable(false)]
        [Category("WebDAVServer")]
        [Description("Indicates the endpoint where the error originates from.")]
        [DefaultValue(WebdavserverErrorOrigins.eoLocal)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public WebdavserverErrorOrigins ErrorOrigin 
        { 
            get 
            {
                try { return (WebdavserverErrorOrigins)obj.x(); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
            set 
            {
                try { obj.p((int)value); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
        }
  
        /// <summary>
        /// Follows the same pattern as ErrorOrigin: written through E(int), read from Qy() and cast
        /// to WebdavserverErrorSeverities without checking the value.
        /// </summary>
        [Browsable(false)]
        [Category("WebDAVServer")]
        [Description("The severity of the error that happened.")]
        [DefaultValue(WebdavserverErrorSeverities.esWarning)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public WebdavserverErrorSeverities ErrorSeverity 
        { 
            get 
            {
                try { return (WebdavserverErrorSeverities)obj.Qy(); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
            set 
            {
                try { obj.E((int)value); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
        }

        /// <summary>
        /// The getter and the setter are both named d and are told apart by argument list: d()
        /// reads and d(bool) writes.
        /// </summary>
        [Browsable(true)]
        [Category("WebDAVServer")]
        [Description("Reserved.")]
        [DefaultValue(false)]
        public bool FIPSMode 
        { 
            get 
            {
                try { return obj.d(); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
            set 
            {
                try { obj.d(value); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
        }
        
        /// <summary>
        /// Writes go to n(string), which shares its name with the AuthDigestExpire setter n(int),
        /// so the argument type picks the member.
        /// </summary>
        [Browsable(true)]
        [Category("WebDAVServer")]
        [Description("The host to bind the listening port to.")]
        [DefaultValue("")]
        public string Host 
        { 
            get 
            {
                try { return obj.O(); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
            set 
            {
                try { obj.n(value); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
        }
        
        /// <summary>
        /// The default of 600 is designer metadata only; the value read comes from l() and is
        /// written through S(int) with no range check here.
        /// </summary>
        [Browsable(true)]
        [Category("WebDAVServer")]
        [Description("Specifies metadata flush timeout.")]
        [DefaultValue(600)]
        public int MetadataFlushTimeout 
        { 
            get 
            {
                try { return obj.l(); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
            set 
            {
                try { obj.S(value); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
        }
        
        /// <summary>
        /// Reads through Y() and writes through M(string), and Y(bool) is the separate AuthDigest
        /// setter.
        /// </summary>
        [Browsable(true)]
        [Category("WebDAVServer")]
        [Description("The metadata directory root.")]
        [DefaultValue("")]
        public string MetadataRoot 
        { 
            get 
            {
                try { return obj.Y(); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
            set 
            {
                try { obj.M(value); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
        }
        
        /// <summary>
        /// The designer default is 80; the value itself is read from U() and written through
        /// f(int).
        /// </summary>
        [Browsable(true)]
        [Category("WebDAVServer")]
        [Description("Specifies the port number to listen for connections on.")]
        [DefaultValue(80)]
        public int Port 
        { 
            get 
            {
                try { return obj.U(); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
            set 
            {
                try { obj.f(value); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
        }

        /// <summary>
        /// Reached directly on obj through a() and K(int), unlike PortRangeTo, which goes through
        /// the QOp view. The two limits are set independently, and nothing here compares From with
        /// To.
        /// </summary>
        [Browsable(true)]
        [Category("WebDAVServer")]
        [Description("Specifies the lower limit of the listening port range for incoming connections.")]
        [DefaultValue(0)]
        public int PortRangeFrom 
        { 
            get 
            {
                try { return obj.a(); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
            set 
            {
                try { obj.K(value); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            }
        }
       
        /// <summary>
        /// Both accessors cast obj to QOp, so H() and J(int) here are that interface's members,
        /// distinct from the H and J overloads called on obj directly.
        /// </summary>
        [Browsable(true)]
        [Category("WebDAVServer")]
        [Description("Specifies the upper limit of the listening port range for incoming connections.")]
        [DefaultValue(0)]
        public int PortRangeTo 
        { 
            get 
            {
                try { return ((sbx220w.QOp)obj).H(); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
            set 
            {
                try { ((sbx220w.QOp)obj).J(value); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            }
        }
        
        /// <summary>
        /// Reads through f() and writes through O(string); both names are shared with request
        /// methods that take different argument lists.
        /// </summary>
        [Browsable(true)]
        [Category("WebDAVServer")]
        [Description("Specifies the web site name to use in the certificate.")]
        [DefaultValue("SecureBlackbox")]
        public string WebsiteName 
        { 
            get 
            {
                try { return obj.f(); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
            set 
            {
                try { obj.O(value); }
                catch (zi ex) { throw new SecureBlackboxWebdavserverException(ex); }
            } 
        }
        #endregion
        
        #region Public Events

        /// <summary>
        /// Each delegate pairs the sender with an event-args type named after its event. These
        /// lines declare only handler signatures and contain no dispatch logic.
        /// </summary>
        public delegate void OnAcceptHandler(object sender, WebdavserverAcceptEventArgs e);

        public delegate void OnAfterBrowseHandler(object sender, WebdavserverAfterBrowseEventArgs e);

        public delegate void OnAfterCopyObjectHandler(object sender, WebdavserverAfterCopyObjectEventArgs e);

        public delegate void OnAfterCreateCalendarHandler(object sender, WebdavserverAfterCreateCalendarEventArgs e);

        public delegate void OnAfterCreateCollectionHandler(object sender, WebdavserverAfterCreateCollectionEventArgs e);

        public delegate void OnAfterCustomRequestHandler(object sender, WebdavserverAfterCustomRequestEventArgs e);
           
        public delegate void OnAfterLockObjectHandler(object sender, WebdavserverAfterLockObjectEventArgs e);

        public delegate void OnAfterRefreshLockHandler(object sender, WebdavserverAfterRefreshLockEventArgs e);

        public delegate void OnAfterRemoveObjectHandler(object sender, WebdavserverAfterRemoveObjectEventArgs e);

        public delegate void OnAfterRenameObjectHandler(object sender, WebdavserverAfterRenameObjectEventArgs e);

        public delegate void OnAfterSetAttributesHandler(object sender, WebdavserverAfterSetAttributesEventArgs e);

        public delegate void OnAfterUnlockObjectHandler(object sender, WebdavserverAfterUnlockObjectEventArgs e);

        public delegate void OnAuthAttemptHandler(object sender, WebdavserverAuthAttemptEventArgs e);

        /// <summary>
        /// Several operations have Before, plain and After delegates, such as BeforeCopyObject,
        /// CopyObject and AfterCopyObject, and each of them has its own args type.
        /// </summary>
        public delegate void OnBeforeBrowseHandler(object sender, WebdavserverBeforeBrowseEventArgs e);

        public delegate void OnBeforeCopyObjectHandler(object sender, WebdavserverBeforeCopyObjectEventArgs e);

        public delegate void OnBeforeCreateCalendarHandler(object sender, WebdavserverBeforeCreateCalendarEventArgs e);

        public delegate void OnBeforeCreateCollectionHandler(object sender, WebdavserverBeforeCreateCollectionEventArgs e);

        public delegate void OnBeforeCustomRequestHandler(object sender, WebdavserverBeforeCustomRequestEventArgs e);

        public delegate void OnBeforeDownloadObjectHandler(object sender, WebdavserverBeforeDownloadObjectEventArgs e);

        public delegate void OnBeforeLockObjectHandler(object sender, WebdavserverBeforeLockObjectEventArgs e);

        public delegate void OnBeforeRefreshLockHandler(object sender, WebdavserverBeforeRefreshLockEventArgs e);

        public delegate void OnBeforeRemoveObjectHandler(object sender, WebdavserverBeforeRemoveObjectEventArgs e);

        public delegate void OnBeforeRenameObjectHandler(object sender, WebdavserverBeforeRenameObjectEventArgs e);

        public delegate void OnBeforeRequestHandler(object sender, WebdavserverBeforeRequestEventArgs e);

        public delegate void OnBeforeSetAttributesHandler(object sender, WebdavserverBeforeSetAttributesEventArgs e);

        public delegate void OnBeforeUnlockObjectHandler(object sender, WebdavserverBeforeUnlockObjectEventArgs e);

        public delegate void OnBeforeUploadObjectHandler(object sender, WebdavserverBeforeUploadObjectEventArgs e);

        public delegate void OnClearAttributeHandler(object sender, WebdavserverClearAttributeEventArgs e);

        public delegate void OnConnectHandler(object sender, WebdavserverConnectEventArgs e);

        public delegate void OnCopyObjectHandler(object sender, WebdavserverCopyObjectEventArgs e);

        public delegate void OnCreateCalendarHandler(object sender, WebdavserverCreateCalendarEventArgs e);

        public delegate void OnCreateCollectionHandler(object sender, WebdavserverCreateCollectionEventArgs e);

        public delegate void OnCustomRequestHandler(object sender, WebdavserverCustomRequestEventArgs e);

        public delegate void OnDataHandler(object sender, WebdavserverDataEventArgs e);

        public delegate void OnDisconnectHandler(object sender, WebdavserverDisconnectEventArgs e);

        /// <summary>
        /// Download and upload each have a plain delegate and a Completed one instead of an After
        /// one, each with its own args type.
        /// </summary>
        public delegate void OnDownloadObjectCompletedHandler(object sender, WebdavserverDownloadObjectCompletedEventArgs e);

        public delegate void OnDownloadObjectHandler(object sender, WebdavserverDownloadObjectEventArgs e);

        public delegate void OnErrorHandler(object sender, WebdavserverErrorEventArgs e);

        public delegate void OnExternalSignHandler(object sender, WebdavserverExternalSignEventArgs e);

        public delegate void OnFileErrorHandler(object sender, WebdavserverFileErrorEventArgs e);

        public delegate void OnHeadersPreparedHandler(object sender, WebdavserverHeadersPreparedEventArgs e);

        public delegate void OnListAttributesHandler(object sender, WebdavserverListAttributesEventArgs e);

        public delegate void OnListSubObjectsHandler(object sender, WebdavserverListSubObjectsEventArgs e);

        public delegate void OnLockObjectHandler(object sender, WebdavserverLockObjectEventArgs e);

        public delegate void OnNotificationHandler(object sender, WebdavserverNotificationEventArgs e);

        public delegate void OnQueryQuotaHandler(object sender, WebdavserverQueryQuotaEventArgs e);

        public delegate void OnReadAttributeHandler(object sender, WebdavserverReadAttributeEventArgs e);

        public delegate void OnReadObjectHandler(object sender, WebdavserverReadObjectEventArgs e);

        public delegate void OnRefreshLockHandler(object sender, WebdavserverRefreshLockEventArgs e);

        public delegate void OnRemoveObjectHandler(object sender, WebdavserverRemoveObjectEventArgs e);

        public delegate void OnRenameObjectHandler(object sender, WebdavserverRenameObjectEventArgs e);

        public delegate void OnResourceAccessHandler(object sender, WebdavserverResourceAccessEventArgs e);

        public delegate void OnSetAttributeHandler(object sender, WebdavserverSetAttributeEventArgs e);

        public delegate void OnSupercoreInterceptHandler(object sender, WebdavserverSupercoreInterceptEventArgs e);

        /// <summary>
        /// The TLS handlers each take a separate args type for certificate validation, handshake,
        /// establishment, PSK and shutdown.
        /// </summary>
        public delegate void OnTLSCertValidateHandler(object sender, WebdavserverTLSCertValidateEventArgs e);

        public delegate void OnTLSEstablishedHandler(object sender, WebdavserverTLSEstablishedEventArgs e);

        public delegate void OnTLSHandshakeHandler(object sender, WebdavserverTLSHandshakeEventArgs e);

        public delegate void OnTLSPSKHandler(object sender, WebdavserverTLSPSKEventArgs e);

        public delegate void OnTLSShutdownHandler(object sender, WebdavserverTLSShutdownEventArgs e);

        public delegate void OnUnlockObjectHandler(object sender, WebdavserverUnlockObjectEventArgs e);

        public delegate void OnUploadObjectCompletedHandler(object sender, WebdavserverUploadObjectCompletedEventArgs e);

        public delegate void OnUploadObjectHandler(object sender, WebdavserverUploadObjectEventArgs e);

        public delegate void OnWriteObjectHandler(object sender, WebdavserverWriteObjectEventArgs e);
        #endregion

		/// <summary>
		/// Because it is static readonly, one lock object is created when the type initializes,
		/// shared by every Webdavserver instance, and never reassigned.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		
		/// <summary>
		/// Static and null at first, so whatever value is later assigned is shared by all instances
		/// rather than held per server.
		/// </summary>
		private static object httpCtx = null;
		
	}
}
