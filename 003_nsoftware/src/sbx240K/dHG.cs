/*
 * Wraps a WebDAV client and its HTTPS transport from the SBWebDAVClient libraries and exposes them
 * as string-based operations: upload and download, delete, existence checks, directory listing,
 * make directory, rename, copy, move, lock handling and PROPFIND/PROPPATCH property exchange. The
 * two clients are built together in CreateClients by the constructor and again by ve, and released
 * in vo. Most operations validate arguments, call CheckActive and ResetState, call J with a label
 * and the client, then call the library method, and pass any caught exception to zs.u with a
 * message. The shared lockList is filled from newline-separated lock XML by dd, read back by Q(),
 * and passed to every operation that takes one. Transport errors, progress and TLS callbacks are
 * relayed to the owning dHs component only when the owner passed to the constructor is one.
 */
using System;
using System.IO;
using SBTypes;
using SBUtils;
using SBStringList;
using SBStrUtils;
using SBDateUtils;
using SBXMLCore;
using SBXMLUtils;
using SBWebDAVClient;
using SBWebDAVCommon;
using SBHTTPSWebDAVClient;

namespace sbx240K
{
    [an("WebDAVClient", 2049, "")]
    public class dHG : dfm
    {
        /// <summary>
        /// Codes passed to Qe.y: InvalidValueError for bad arguments, unknown enum values and badly
        /// formed property input, StateError for connection-state mismatches.
        /// </summary>
        private const int InvalidValueError = 1048577;
        private const int StateError = 1048579;

        /// <summary>
        /// Set only in the constructor, when the owner is a dHs; while it is null every relay and
        /// Fire call in this class is skipped.
        /// </summary>
        protected dHs component;
        /// <summary>
        /// client.HTTPSWebDAVClient is set to httpsClient, so properties read through either path
        /// refer to the same transport object.
        /// </summary>
        protected SBWebDAVClient.TElWebDAVClient client;
        protected SBHTTPSWebDAVClient.TElHTTPSWebDAVClient httpsClient;
        /// <summary>
        /// Built for each listed item inside ListDirectory and passed to Release right after
        /// FireListEntry returns, so Z() gives a matching entry only while that event handler runs.
        /// </summary>
        protected dfK currentEntry;
        /// <summary>
        /// 0 for a local error and 1 for a remote one; set by HandleError and readable through the
        /// "ErrorOrigin" config name.
        /// </summary>
        protected int errorOrigin;
        /// <summary>
        /// 1 for a non-fatal error and 2 for a fatal one; set by HandleError before FireError, so a
        /// handler reading "ErrorSeverity" sees the value for the current error.
        /// </summary>
        protected int errorSeverity;
        protected bool stateFlag;
        protected string reservedText;
        protected string reservedText2;
        protected string tempPath;
        /// <summary>
        /// 0 maps to an exclusive lock and 1 to a shared one through LockScopeFromInt; any other
        /// stored value is rejected when dw runs.
        /// </summary>
        protected int lockScope;
        /// <summary>
        /// 0, 1 and 2 map to depth zero, one and infinity through DepthFromInt.
        /// </summary>
        protected int lockDepth;
        protected int lockTimeout;
        /// <summary>
        /// Stays null until dd receives non-empty text; null is passed as-is to the client methods
        /// that take a lock list.
        /// </summary>
        protected SBWebDAVClient.TElWebDAVLockList lockList;
        /// <summary>
        /// The three flags are passed to MoveObject, CopyObject and Rename respectively, and can
        /// also be set through the config names in q.
        /// </summary>
        protected bool overwriteOnMove;
        protected bool overwriteOnCopy;
        protected bool moveToRename;

        /// <summary>
        /// The reference is boxed into an object so Qe.G can take it by ref, and whatever Qe.G
        /// leaves in it is cast back to T and stored in the caller's field or local.
        /// </summary>
        private static void Release<T>(ref T value) where T : class
        {
            object obj = value;
            Qe.G(ref obj);
            value = (T)obj;
        }

        /// <summary>
        /// Existing clients are passed to Release before being replaced, so a second call from ve
        /// does not keep the old pair. httpsClient is created first because the new client needs it
        /// assigned to HTTPSWebDAVClient. Lock settings, flags and text fields are returned to
        /// their defaults on every call.
        /// </summary>
        private void CreateClients()
        {
            if (httpsClient != null)
                Release(ref httpsClient);
            httpsClient = new SBHTTPSWebDAVClient.TElHTTPSWebDAVClient();
            if (client != null)
                Release(ref client);
            client = new SBWebDAVClient.TElWebDAVClient();
            client.HTTPSWebDAVClient = httpsClient;
            V(httpsClient);
            // Handlers are attached to the freshly created transport; the released one gets no
            // detaching here.
            httpsClient.OnError += new SBUtils.TSBErrorEvent(HandleError);
            httpsClient.OnProgress += new SBTypes.TSBProgressEvent(this.HandleProgress);
            stateFlag = false;
            lockList = null;
            lockScope = 0;
            lockDepth = 0;
            // Default value passed as the timeout to client.Lock unless changed through dY.
            lockTimeout = 1000000;
            moveToRename = true;
            overwriteOnCopy = false;
            overwriteOnMove = false;
            this.reservedText = "";
            reservedText2 = "";
            tempPath = "";
        }
        
        /// <summary>
        /// Rename, Copy and CustomRequest skip this check; every other operation that reaches the
        /// server calls it first.
        /// </summary>
        protected void CheckActive()
        {
            if (!httpsClient.Active)
                Qe.y(StateError, "The client is not connected");
        }
        
        /// <summary>
        /// Called by each operation after CheckActive and before its J call, so ezm, ezi and
        /// whatever M resets start from the same values on every call.
        /// </summary>
        protected void ResetState()
        {
            ezm = 0;
            ezi.Clear();
            M();
        }
        
        /// <summary>
        /// Each TLS relay below forwards its arguments unchanged; array parameters such as result,
        /// accept and abort are shared with the caller, so values the handler writes into them are
        /// seen after the call.
        /// </summary>
        protected override void D(string certID, string hashAlgorithm, string signature, string returnType, string[] result)
        {
            if (this.component != null)
                this.component.FireExternalSign(certID, hashAlgorithm, signature, returnType, result);
        }
        
        protected override void m(string connectionId, string certificate, bool[] accept)
        {
            if (this.component != null)
                this.component.FireTLSCertValidate(connectionId, certificate, accept);
        }
        
        protected override void a(string connectionId, string data)
        {
            if (this.component != null)
                this.component.FireTLSCertNeeded(connectionId, data);
        }
        
        protected override void j(string connectionId, string data)
        {
            if (this.component != null)
                this.component.FireTLSPSK(connectionId, data);
        }
        
        protected override void i(string connectionId, bool[] abort)
        {
            if (this.component != null)
                this.component.FireTLSHandshake(connectionId, abort);
        }
        
        protected override void K(string connectionId, string version, string cipherSuite, byte[] data, bool[] abort)
        {
            if (this.component != null)
                this.component.FireTLSEstablished(connectionId, version, cipherSuite, data, abort);
        }
        
        protected override void Yx(string connectionID)
        {
            if (this.component != null)
                this.component.FireTLSShutdown(connectionID);
        }
        
        /// <summary>
        /// The status is reported as a notification rather than its own event, with the payload
        /// joined by a semicolon, for example connection "c1" and status "good" give "c1;good".
        /// </summary>
        protected override void x(string connectionId, string status)
        {
            if (this.component != null)
                this.component.FireNotification("TLSExtensions.CertificateStatus", connectionId + ";" + status);
        }
        
        /// <summary>
        /// Records severity and origin before firing, so the fields already describe this error
        /// when FireError runs; the message passed along is always empty.
        /// </summary>
        protected void HandleError(object sender, int errorCode, bool fatal, bool remote)
        {
            if (fatal)
                this.errorSeverity = 2;
            else
                this.errorSeverity = 1;
            if (remote)
                this.errorOrigin = 1;
            else
                this.errorOrigin = 0;
            if (this.component != null)
                this.component.FireError(errorCode, "");
        }
        
        /// <summary>
        /// The ref parameter cancel is reassigned from cancelArray after FireProgress returns, so
        /// the handler's choice can reach the transport; with no component, cancel is left
        /// untouched.
        /// </summary>
        protected void HandleProgress(object sender, long total, long current, ref bool cancel)
        {
            if (this.component != null)
            {
                bool[] cancelArray = Qe.vq(cancel);
                this.component.FireProgress(total, current, cancelArray);
                cancel = Qe.vj(cancelArray);
            }
        }
        
        /// <summary>
        /// A null list fires nothing, and an empty one gives num = -1 so the loop body never runs;
        /// otherwise each entry raises one FireOperationError with its URL, status, error and
        /// description.
        /// </summary>
        protected void ReportOperationErrors(TElWebDAVErrorList errors)
        {
            if (errors != null)
            {
                int num = errors.Count - 1;
                
                for (int i = 0; (i <= num); i++)
                {
                    if (this.component != null)
                        this.component.FireOperationError(errors[i].URL, errors[i].Status, errors[i].Error, errors[i].Description);
                }
            }
        }
        
        /// <summary>
        /// Parses one lock XML string into an element and builds the lock from it; the DOM document
        /// is released in finally even when parsing fails. The returned lock belongs to the caller:
        /// jv and jj release it, while dd keeps it in lockList.
        /// </summary>
        protected SBWebDAVCommon.TElWebDAVLock ParseLock(string lockData)
        {
            TElXMLDOMDocument document = new TElXMLDOMDocument();
            try
            {
                TElXMLDOMElement element = SBXMLUtils.__Global.ParseElementFromXMLString(lockData, document);
                return SBWebDAVCommon.TElWebDAVLock.LoadFromXML(element);
            }
            finally
            {
                Release(ref document);
            }
        }
        
        /// <summary>
        /// Joins the FullURL of each selected item with CRLF and no trailing separator, for example
        /// items "a" and "b" give "a\r\nb". Collections are kept only when includeDirs is set and
        /// other items only when includeFiles is set. The object list is released in finally, and
        /// result keeps whatever was appended before an exception passed to zs.u.
        /// </summary>
        protected string ListDirectory(string url, bool recursive, bool includeFiles, bool includeDirs)
        {
            string result = "";
            this.CheckActive();
            this.ResetState();
            TElWebDAVObjectList objects = new TElWebDAVObjectList();
            
            try
            {
                try
                {
                    this.J(0, "WebDAVClient.BeforeListDirectory.WebDAVClient", (object)this.client);
                    TSBWebDAVDepth depth;
                    // recursive asks for depth infinity; otherwise one level, depth one.
                    if (recursive)
                        depth = TSBWebDAVDepth.wddInfinity;
                    else
                        depth = TSBWebDAVDepth.wddOne;
                    this.client.List(url, objects, depth);
                    int num = objects.Count - 1;
                    
                    for (int i = 0; (i <= num); i++)
                    {
                        TElWebDAVStorageObject item = objects[i];
                        // Skips collections when directories are excluded; the next test then
                        // admits collections, or non-collections only when files are included.
                        if (!(item.Collection && !includeDirs))
                        {
                            if (item.Collection || includeFiles)
                            {
                                if (result.Length > 0)
                                    result += "\r\n";
                                result = result + item.FullURL;
                                if (this.component != null)
                                {
                                    // The single UTC string from LastModified is used for all
                                    // three date arguments of the entry.
                                    string modified = SBDateUtils.__Global.DateTimeToUTCTime(item.LastModified, false);
                                    this.currentEntry = new dfK(item.DisplayName, modified, modified, modified, item.ContentType, item.Collection, item.ETag, item.FullURL, item.ParentURL, item.ContentLength, item.SupportsExclusiveLock, item.SupportsSharedLock, item.URL);
                                    
                                    try
                                    {
                                        this.component.FireListEntry(this.currentEntry.A());
                                    }
                                    finally
                                    {
                                        Release(ref this.currentEntry);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    zs.u(ex, "Failed to enumerate directory");
                }
            }
            finally
            {
                Release(ref objects);
            }
            return result;
        }
        
        /// <summary>
        /// Only 0, 1 and 2 are accepted. For any other value result is assigned depth zero before
        /// Qe.y so the variable is definitely assigned when the method returns.
        /// </summary>
        protected TSBWebDAVDepth DepthFromInt(int value)
        {
            TSBWebDAVDepth result;
            if (value == 0)
                result = TSBWebDAVDepth.wddZero;
            else if (value == 1)
                result = TSBWebDAVDepth.wddOne;
            else if (value == 2)
                result = TSBWebDAVDepth.wddInfinity;
            else
            {
                result = TSBWebDAVDepth.wddZero;
                Qe.y(InvalidValueError, "Invalid value");
            }
            return result;
        }
        
        /// <summary>
        /// Same pattern as DepthFromInt: 0 exclusive, 1 shared, anything else gets exclusive and a
        /// Qe.y call with InvalidValueError.
        /// </summary>
        protected TSBWebDAVLockScope LockScopeFromInt(int value)
        {
            TSBWebDAVLockScope result;
            if (value == 0)
                result = TSBWebDAVLockScope.wlsExclusive;
            else if (value == 1)
                result = TSBWebDAVLockScope.wlsShared;
            else
            {
                result = TSBWebDAVLockScope.wlsExclusive;
                Qe.y(InvalidValueError, "Invalid value");
            }
            return result;
        }
        
        /// <summary>
        /// Each property gives one line from the template with NS, Name, Value and Status as its
        /// four arguments, followed by CRLF, so unlike the listing output the text ends with a line
        /// break; an empty list gives "".
        /// </summary>
        protected string FormatProperties(TElWebDAVPropertyInfoList properties)
        {
            string text = "";
            int num = properties.Count - 1;
            for (int i = 0; (i <= num); i++)
            {
                text = text + Qe.M("<ns>{0}</ns><name>{1}</name><value>{2}</value><status>{3}</status>", new object[] { properties[i].NS, properties[i].Name, properties[i].Value, properties[i].Status }) + "\r\n";
            }
            return text;
        }
        
        /// <summary>
        /// Passes no removal list, so lines marked with "-" still end up in the returned list; the
        /// caller owns and must release that list.
        /// </summary>
        protected TElWebDAVPropertyInfoList ParsePropertyList(string input)
        {
            TElWebDAVPropertyInfoList result = new TElWebDAVPropertyInfoList();
            this.ParseProperties(input, result, null);
            return result;
        }
        
        /// <summary>
        /// Each input line is wrapped in a prop element so a fragment such as
        /// "&lt;ns&gt;DAV:&lt;/ns&gt;&lt;name&gt;displayname&lt;/name&gt;&lt;value&gt;x&lt;/value&gt;"
        /// parses as one element. Missing ns or name leads to Qe.y with InvalidValueError; a
        /// missing value becomes "". Any status element is ignored. One DOM document is reused for
        /// all lines and released with the line list in finally.
        /// </summary>
        protected void ParseProperties(string input, TElWebDAVPropertyInfoList setList, TElWebDAVPropertyInfoList removeList)
        {
            TElStringList lines = new TElStringList();
            TElXMLDOMDocument document = new TElXMLDOMDocument();
            
            try
            {
                lines.Text = input;
                int num = lines.Count - 1;
                for (int i = 0; (i <= num); i++)
                {
                    string line = lines[i];
                    bool remove = Qe.u(line, "-") == Qe.d();
                    if (remove)
                        line = Qe.JC(line, Qe.d() + 1);
                    TElXMLDOMElement root = SBXMLUtils.__Global.ParseElementFromXMLString("<prop>" + line + "</prop>", document);
                    TElXMLDOMElement child = SBXMLUtils.__Global.FindChildElementByLocalName(root, "ns");
                    string ns;
                    if (child != null)
                        ns = child.TextContent;
                    else
                        ns = "";
                    child = SBXMLUtils.__Global.FindChildElementByLocalName(root, "name");
                    string name;
                    if (child != null)
                        name = child.TextContent;
                    else
                        name = "";
                    child = SBXMLUtils.__Global.FindChildElementByLocalName(root, "value");
                    string value;
                    if (child != null)
                        value = child.TextContent;
                    else
                        value = "";
                    if (SBStrUtils.__Global.StringIsEmpty(name) || SBStrUtils.__Global.StringIsEmpty(ns))
                        Qe.y(InvalidValueError, "Wrong input data format");
                    TElWebDAVPropertyInfo property = new TElWebDAVPropertyInfo(ns, name, value);
                    // A line is routed to removeList only when it was marked and a removal list
                    // was supplied; otherwise it is added to setList.
                    if (remove && removeList != null)
                        removeList.Add(property);
                    else
                        setList.Add(property);
                }
            }
            finally
            {
                Release(ref document);
                Release(ref lines);
            }
        }
        
        /// <summary>
        /// Empty input asks for every property; otherwise the parsed ns/name pairs select which
        /// properties to read. The return expression is evaluated before finally, so formatting
        /// completes before the list is released.
        /// </summary>
        protected string ReadProperties(string url, string input)
        {
            TElWebDAVPropertyInfoList properties = null;
            
            try
            {
                if (SBStrUtils.__Global.StringIsEmpty(input))
                {
                    properties = new TElWebDAVPropertyInfoList();
                    this.client.ReadAllProperties(url, properties);
                }
                else
                {
                    properties = this.ParsePropertyList(input);
                    this.client.ReadProperties(url, properties);
                }
                return this.FormatProperties(properties);
            }
            finally
            {
                Release(ref properties);
            }
        }
        
        /// <summary>
        /// Lines marked with "-" become removals and the others become sets, sent together with the
        /// current lockList; result is never changed, so the method always returns "".
        /// </summary>
        protected string WriteProperties(string url, string input)
        {
            string result = "";
            TElWebDAVPropertyInfoList setList = new TElWebDAVPropertyInfoList();
            TElWebDAVPropertyInfoList removeList = new TElWebDAVPropertyInfoList();
            
            try
            {
                this.ParseProperties(input, setList, removeList);
                this.client.ChangeProperties(url, setList, removeList, this.lockList);
            }
            finally
            {
                Release(ref setList);
                Release(ref removeList);
            }
            return result;
        }
        
        /// <summary>
        /// Hands the transport's web tunnel response headers and body to ezc only when ezc.o_ is 3,
        /// and passes ConnectionInfo to ezk in every case.
        /// </summary>
        protected void UpdateConnectionInfo()
        {
            if (ezc.o_ == 3)
            {
                ezc.G(httpsClient.WebTunnelResponseHeaders.Text);
                ezc.Z(httpsClient.WebTunnelResponseBody);
            }
            ezk.JN(httpsClient.ConnectionInfo);
        }
        
        /// <summary>
        /// Username and password are read and written on the transport's RequestParameters.
        /// </summary>
        public string s()
        {
            return client.HTTPSWebDAVClient.RequestParameters.Username;
        }
        
        public void O(string value)
        {
            client.HTTPSWebDAVClient.RequestParameters.Username = value;
        }
        
        public string d()
        {
            return client.HTTPSWebDAVClient.RequestParameters.Password;
        }
        
        public void J(string value)
        {
            client.HTTPSWebDAVClient.RequestParameters.Password = value;
        }
        
        /// <summary>
        /// This owner string is also the owner sent with each lock request in dw.
        /// </summary>
        public string I()
        {
            return client.Owner;
        }
        
        public void Q(string value)
        {
            client.Owner = value;
        }
        
        /// <summary>
        /// Set by ds; there is no setter for it in this class.
        /// </summary>
        public string h()
        {
            return client.BaseURL;
        }
        
        public int y()
        {
            return lockScope;
        }
        
        public int W()
        {
            return lockDepth;
        }
        
        public int X()
        {
            return lockTimeout;
        }
        
        /// <summary>
        /// No range check is made here; the value goes straight to client.Lock.
        /// </summary>
        public void dY(int value)
        {
            lockTimeout = value;
        }
        
        /// <summary>
        /// Serialises each lock in lockList with ToXML and separates them with CRLF, with no
        /// separator after the last; a null list gives "". dd reads the same layout back, one lock
        /// per line.
        /// </summary>
        public string Q()
        {
            string text = "";
            if (lockList == null)
                return text;
            int num = lockList.Count - 1;
            
            for (int i = 0; (i <= num); i++)
            {
                string text2 = lockList[i].ToXML(true, "", true, client.AllowHashSignInURL);
                text += text2;
                if (i < (lockList.Count - 1))
                    text += "\r\n";
            }
            return text;
        }
        
        /// <summary>
        /// The existing list is released before anything else, so even an empty value drops all
        /// previous locks. If a line fails to parse, the exception leaves this method after the
        /// line list is released, and lockList keeps the locks added before that line.
        /// </summary>
        public void dd(string value)
        {
            Release(ref lockList);
            if (Qe.W(value))
                return;
            TElStringList lines = new TElStringList(value);
            
            try
            {
                // No lines means lockList stays released rather than becoming an empty list.
                if (lines.Count == 0)
                    return;
                lockList = new TElWebDAVLockList();
                int num = lines.Count - 1;
                
                for (int i = 0; (i <= num); i++)
                {
                    SBWebDAVCommon.TElWebDAVLock davLock = this.ParseLock(lines[i]);
                    lockList.Add(davLock);
                }
            }
            finally
            {
                Release(ref lines);
            }
        }
        
        public dfK Z()
        {
            return currentEntry;
        }
        
        public bool jU()
        {
            return client.HTTPSWebDAVClient.Active;
        }
        
        public bool jj()
        {
            return client.EncodeURL;
        }
        
        public void df(bool value)
        {
            client.EncodeURL = value;
        }
        
        public bool jB()
        {
            return moveToRename;
        }
        
        public void dH(bool value)
        {
            moveToRename = value;
        }
        
        public bool jE()
        {
            return overwriteOnCopy;
        }
        
        public void dm(bool value)
        {
            overwriteOnCopy = value;
        }
        
        public bool jG()
        {
            return overwriteOnMove;
        }
        
        public void dC(bool value)
        {
            overwriteOnMove = value;
        }
        
        /// <summary>
        /// Bit 1 is always set; digest adds 2, NTLM 4, Kerberos 8 and OAuth2 16, for example digest
        /// plus Kerberos gives 1|2|8 = 11.
        /// </summary>
        public int jm()
        {
            int authTypes = 1;
            if (client.HTTPSWebDAVClient.UseDigestAuth)
                authTypes = (authTypes | 2);
            if (client.HTTPSWebDAVClient.UseNTLMAuth)
                authTypes = (authTypes | 4);
            if (client.HTTPSWebDAVClient.UseKerberosAuth)
                authTypes = (authTypes | 8);
            if (client.HTTPSWebDAVClient.UseOAuth2)
                authTypes = (authTypes | 16);
            return authTypes;
        }
        
        /// <summary>
        /// Bit 1 is ignored; 11 turns digest and Kerberos on and NTLM and OAuth2 off, and 0 turns
        /// all four off.
        /// </summary>
        public void de(int value)
        {
            client.HTTPSWebDAVClient.UseDigestAuth = (value & 2) == 2;
            client.HTTPSWebDAVClient.UseNTLMAuth = (value & 4) == 4;
            client.HTTPSWebDAVClient.UseKerberosAuth = (value & 8) == 8;
            client.HTTPSWebDAVClient.UseOAuth2 = (value & 16) == 16;
        }
        
        /// <summary>
        /// Config names handled here are matched through Qe.d; any other name falls through to the
        /// base class.
        /// </summary>
        protected override string Yi(string c)
        {
            if (Qe.d(c, "ErrorOrigin"))
                return vl().vo((long)this.errorOrigin);
            else if (Qe.d(c, "ErrorSeverity"))
                return vl().vo((long)this.errorSeverity);
            else if (Qe.d(c, "TempPath"))
                return vl().vo(this.tempPath);
            else if (Qe.d(c, "MoveToRename"))
                return vl().vo(this.moveToRename);
            else if (Qe.d(c, "OverwriteOnCopy"))
                return vl().vo(this.overwriteOnCopy);
            else if (Qe.d(c, "OverwriteOnMove"))
                return vl().vo(this.overwriteOnMove);
            else if (Qe.d(c, "UseOptionsForExistenceCheck"))
                return vl().vo(this.client.UseOptionsForExistenceCheck);
            else
                return base.Yi(c);
        }
        
        /// <summary>
        /// Mirrors Yi for writing; the three overwrite-style flags and UseOptionsForExistenceCheck
        /// are parsed with a default of false, and unmatched names go to the base class.
        /// </summary>
        protected override void q(string c, string v)
        {
            if (Qe.d(c, "ErrorOrigin"))
                this.errorOrigin = vl().W(v);
            else if (Qe.d(c, "ErrorSeverity"))
                this.errorSeverity = vl().W(v);
            else if (Qe.d(c, "TempPath"))
                this.tempPath = vl().E(v);
            else if (Qe.d(c, "MoveToRename"))
                this.moveToRename = vl().V(v);
            else if (Qe.d(c, "OverwriteOnCopy"))
                this.overwriteOnCopy = vl().J(v, false);
            else if (Qe.d(c, "OverwriteOnMove"))
                this.overwriteOnMove = vl().J(v, false);
            else if (Qe.d(c, "UseOptionsForExistenceCheck"))
                this.client.UseOptionsForExistenceCheck = vl().J(v, false);
            else
                base.q(c, v);
        }
        
        /// <summary>
        /// The base runs first, then the clients are rebuilt, which also returns lock settings,
        /// flags and tempPath to their defaults and sets lockList to null.
        /// </summary>
        protected override void ve()
        {
            base.ve();
            this.CreateClients();
        }
        
        /// <summary>
        /// Both client fields are set to null before CreateClients so its Release calls are skipped
        /// on first construction.
        /// </summary>
        public dHG(object owner, object value) : base(owner, value)
        {
            if (owner is dHs)
                this.component = (dHs)owner;
            this.httpsClient = null;
            this.client = null;
            this.CreateClients();
        }
        
        /// <summary>
        /// Releases the WebDAV client before its transport, then the lock list, and only then lets
        /// the base class clean up.
        /// </summary>
        public override void vo()
        {
            Release(ref this.client);
            Release(ref this.httpsClient);
            Release(ref this.lockList);
            base.vo();
        }
        
        /// <summary>
        /// Only an empty URL or an already active transport is rejected here; CheckActive is not
        /// used because the transport is expected to be inactive. BaseURL is assigned after the J
        /// hook has seen the client.
        /// </summary>
        [aJ("Connect")]
        public void ds(string URL)
        {
            if (Qe.W(URL))
                Qe.y(InvalidValueError, "The URL is empty");
            if (this.httpsClient.Active)
                Qe.y(StateError, "The component is already connected");
            this.W(this.httpsClient);
            this.M();
            
            try
            {
                this.J(0, "WebDAVClient.BeforeOpenConnection.WebDAVClient", (object)this.client);
                this.client.BaseURL = URL;
                this.UpdateConnectionInfo();
                this.ezi.Clear();
            }
            catch (Exception ex)
            {
                zs.u(ex, "Connection failed");
            }
            finally
            {
                // Runs on success and failure alike, so tunnel response data is captured even when
                // the connection attempt throws.
                if (ezc.o_ == 3)
                {
                    ezc.G(httpsClient.WebTunnelResponseHeaders.Text);
                    ezc.Z(httpsClient.WebTunnelResponseBody);
                }
            }
        }
        
        /// <summary>
        /// An inactive transport returns early, but the outer finally still calls P on both paths.
        /// The pending request is cancelled before the transport is closed.
        /// </summary>
        [aJ("Disconnect")]
        public void jF()
        {
            
            try
            {
                if (!this.httpsClient.Active)
                    return;
                
                try
                {
                    this.client.CancelRequest();
                    this.httpsClient.Close(true);
                }
                catch (Exception ex)
                {
                    zs.u(ex, "Disconnect failed");
                }
            }
            finally
            {
                this.P();
            }
        }
        
        /// <summary>
        /// Per-resource failures collected in errors are reported only after UploadFile returns; an
        /// exception skips that report and goes to zs.u.
        /// </summary>
        [aJ("UploadFile")]
        public void b(string LocalFile, string RemoteURL)
        {
            if (Qe.W(LocalFile))
                Qe.y(InvalidValueError, "Local filename is empty");
            if (Qe.W(RemoteURL))
                Qe.y(InvalidValueError, "The URL is empty");
            this.CheckActive();
            this.ResetState();
            
            try
            {
                this.J(0, "WebDAVClient.BeforeUploadFile.WebDAVClient", (object)this.client);
                TElWebDAVErrorList errors = new TElWebDAVErrorList();
                
                try
                {
                    this.client.UploadFile(LocalFile, RemoteURL, this.lockList, errors);
                    this.ReportOperationErrors(errors);
                }
                finally
                {
                    Release(ref errors);
                }
            }
            catch (Exception ex)
            {
                zs.u(ex, "Failed to upload the file");
            }
        }
        
        /// <summary>
        /// The stream is neither opened nor disposed here; the caller keeps ownership and its
        /// position.
        /// </summary>
        [aJ("UploadStream")]
        public void c(Stream Local, string RemoteURL)
        {
            if (Local == null)
                Qe.y(InvalidValueError, "No local stream has been provided");
            if (Qe.W(RemoteURL))
                Qe.y(InvalidValueError, "The URL is empty");
            this.CheckActive();
            this.ResetState();
            
            try
            {
                this.J(0, "WebDAVClient.BeforeUploadStream.WebDAVClient", (object)this.client);
                TElWebDAVErrorList errors = new TElWebDAVErrorList();
                
                try
                {
                    this.client.UploadStream(Local, RemoteURL, TSBFileTransferMode.ftmOverwrite, -1L, this.lockList, errors);
                    this.ReportOperationErrors(errors);
                }
                finally
                {
                    Release(ref errors);
                }
            }
            catch (Exception ex)
            {
                zs.u(ex, "Failed to upload the file");
            }
        }
        
        /// <summary>
        /// No error list or lock list is used for downloads.
        /// </summary>
        [aJ("DownloadFile")]
        public void T(string RemoteURL, string LocalFile)
        {
            if (Qe.W(LocalFile))
                Qe.y(InvalidValueError, "Local filename is empty");
            if (Qe.W(RemoteURL))
                Qe.y(InvalidValueError, "The URL is empty");
            this.CheckActive();
            this.ResetState();
            
            try
            {
                this.J(0, "WebDAVClient.BeforeDownloadFile.WebDAVClient", (object)this.client);
                this.client.DownloadFile(RemoteURL, LocalFile);
            }
            catch (Exception ex)
            {
                zs.u(ex, "Failed to download the file");
            }
        }
        
        /// <summary>
        /// Uses the same J label as the file download, so code keyed on that label cannot tell the
        /// two apart.
        /// </summary>
        [aJ("DownloadStream")]
        public void G(string RemoteURL, Stream Local)
        {
            if (Local == null)
                Qe.y(InvalidValueError, "No local stream has been provided");
            if (Qe.W(RemoteURL))
                Qe.y(InvalidValueError, "The URL is empty");
            this.CheckActive();
            this.ResetState();
            
            try
            {
                this.J(0, "WebDAVClient.BeforeDownloadFile.WebDAVClient", (object)this.client);
                this.client.DownloadStream(RemoteURL, Local, TSBFileTransferMode.ftmOverwrite, -1L);
            }
            catch (Exception ex)
            {
                zs.u(ex, "Failed to download the file");
            }
        }
        
        /// <summary>
        /// File and directory deletion both call DeleteObject with the lock list; only the J label
        /// differs.
        /// </summary>
        [aJ("DeleteFile")]
        public void dG(string URL)
        {
            if (Qe.W(URL))
                Qe.y(InvalidValueError, "The URL is empty");
            this.CheckActive();
            this.ResetState();
            
            try
            {
                this.J(0, "WebDAVClient.BeforeDeleteFile.WebDAVClient", (object)this.client);
                TElWebDAVErrorList errors = new TElWebDAVErrorList();
                
                try
                {
                    this.client.DeleteObject(URL, this.lockList, errors);
                    this.ReportOperationErrors(errors);
                }
                finally
                {
                    Release(ref errors);
                }
            }
            catch (Exception ex)
            {
                zs.u(ex, "Operation failed");
            }
        }
        
        [aJ("DeleteDir")]
        public void dr(string URL)
        {
            if (Qe.W(URL))
                Qe.y(InvalidValueError, "The URL is empty");
            this.CheckActive();
            this.ResetState();
            
            try
            {
                this.J(0, "WebDAVClient.BeforeDeleteDir.WebDAVClient", (object)this.client);
                TElWebDAVErrorList errors = new TElWebDAVErrorList();
                
                try
                {
                    this.client.DeleteObject(URL, this.lockList, errors);
                    this.ReportOperationErrors(errors);
                }
                finally
                {
                    Release(ref errors);
                }
            }
            catch (Exception ex)
            {
                zs.u(ex, "Operation failed");
            }
        }
        
        /// <summary>
        /// The catch assigns false before zs.u so result is definitely assigned, which means false
        /// is also what a failed check yields.
        /// </summary>
        [aJ("DirExists")]
        public bool du(string URL)
        {
            if (Qe.W(URL))
                Qe.y(InvalidValueError, "The URL is empty");
            this.CheckActive();
            this.ResetState();
            bool result;
            
            try
            {
                this.J(0, "WebDAVClient.BeforeDirExists.WebDAVClient", (object)this.client);
                result = this.client.DirectoryExists(URL);
            }
            catch (Exception ex)
            {
                result = false;
                zs.u(ex, "Operation failed");
            }
            return result;
        }
        
        [aJ("FileExists")]
        public bool dX(string URL)
        {
            if (Qe.W(URL))
                Qe.y(InvalidValueError, "The URL is empty");
            this.CheckActive();
            this.ResetState();
            bool result;
            
            try
            {
                this.J(0, "WebDAVClient.BeforeFileExists.WebDAVClient", (object)this.client);
                result = this.client.FileExists(URL);
            }
            catch (Exception ex)
            {
                result = false;
                zs.u(ex, "Operation failed");
            }
            return result;
        }
        
        /// <summary>
        /// The catch assigns -1 before zs.u, so -1 stands for a failed size request.
        /// </summary>
        [aJ("GetFileSize")]
        public long dt(string URL)
        {
            if (Qe.W(URL))
                Qe.y(InvalidValueError, "The URL is empty");
            this.CheckActive();
            this.ResetState();
            long result;
            
            try
            {
                this.J(0, "WebDAVClient.BeforeGetFileSize.WebDAVClient", (object)this.client);
                result = this.client.GetFileSize(URL);
            }
            catch (Exception ex)
            {
                result = -1L;
                zs.u(ex, "Operation failed");
            }
            return result;
        }
        
        /// <summary>
        /// Lists one level; the two flags select files and directories as described in
        /// ListDirectory.
        /// </summary>
        [aJ("ListDir")]
        public string E(string URL, bool IncludeFiles, bool IncludeDirs)
        {
            return this.ListDirectory(URL, false, IncludeFiles, IncludeDirs);
        }
        
        /// <summary>
        /// Same as ListDir but with depth infinity.
        /// </summary>
        [aJ("ListDirRecursive")]
        public string Q(string URL, bool IncludeFiles, bool IncludeDirs)
        {
            return this.ListDirectory(URL, true, IncludeFiles, IncludeDirs);
        }
        
        /// <summary>
        /// Passes the lock list but collects no per-resource errors.
        /// </summary>
        [aJ("MakeDir")]
        public void di(string URL)
        {
            if (Qe.W(URL))
                Qe.y(InvalidValueError, "The URL is empty");
            this.CheckActive();
            this.ResetState();
            
            try
            {
                this.J(0, "WebDAVClient.BeforeMakeDir.WebDAVClient", (object)this.client);
                this.client.CreateCollection(URL, this.lockList);
            }
            catch (Exception ex)
            {
                zs.u(ex, "Operation failed");
            }
        }
        
        /// <summary>
        /// Skips CheckActive, so it runs even when the transport is not active; moveToRename is
        /// passed to the client's Rename.
        /// </summary>
        [aJ("Rename")]
        public void O(string CurrentURL, string NewURL)
        {
            if (Qe.W(CurrentURL))
                Qe.y(InvalidValueError, "The source URL is empty");
            if (Qe.W(NewURL))
                Qe.y(InvalidValueError, "The destination URL is not set");
            this.ResetState();
            
            try
            {
                this.J(0, "WebDAVClient.BeforeRenameFile.WebDAVClient", (object)this.client);
                this.client.Rename(CurrentURL, NewURL, this.moveToRename, this.lockList);
            }
            catch (Exception ex)
            {
                zs.u(ex, "Operation failed");
            }
        }
        
        /// <summary>
        /// Also skips CheckActive and shares the rename J label with Move; overwriteOnCopy decides
        /// whether an existing destination may be replaced.
        /// </summary>
        [aJ("Copy")]
        public void A(string SourceURL, string DestinationURL)
        {
            if (Qe.W(SourceURL))
                Qe.y(InvalidValueError, "The source URL is empty");
            if (Qe.W(DestinationURL))
                Qe.y(InvalidValueError, "The destination URL is not set");
            this.ResetState();
            
            try
            {
                this.J(0, "WebDAVClient.BeforeRenameFile.WebDAVClient", (object)this.client);
                TElWebDAVErrorList errors = new TElWebDAVErrorList();
                
                try
                {
                    this.client.CopyObject(SourceURL, DestinationURL, this.overwriteOnCopy, this.lockList, errors);
                    this.ReportOperationErrors(errors);
                }
                finally
                {
                    Release(ref errors);
                }
            }
            catch (Exception ex)
            {
                zs.u(ex, "Operation failed");
            }
        }
        
        /// <summary>
        /// Unlike Copy, this checks that the transport is active first; overwriteOnMove is passed
        /// to MoveObject.
        /// </summary>
        [aJ("Move")]
        public void Z(string SourceURL, string DestinationURL)
        {
            if (Qe.W(SourceURL))
                Qe.y(InvalidValueError, "The source URL is empty");
            if (Qe.W(DestinationURL))
                Qe.y(InvalidValueError, "The destination URL is not set");
            this.CheckActive();
            this.ResetState();
            
            try
            {
                this.J(0, "WebDAVClient.BeforeRenameFile.WebDAVClient", (object)this.client);
                TElWebDAVErrorList errors = new TElWebDAVErrorList();
                
                try
                {
                    this.client.MoveObject(SourceURL, DestinationURL, this.overwriteOnMove, this.lockList, errors);
                    this.ReportOperationErrors(errors);
                }
                finally
                {
                    Release(ref errors);
                }
            }
            catch (Exception ex)
            {
                zs.u(ex, "Operation failed");
            }
        }
        
        /// <summary>
        /// Scope and depth are converted from the stored ints inside the try, so an invalid stored
        /// value reaches zs.u like any other failure. The returned XML is not added to lockList; it
        /// has to be passed to dd before later operations send it.
        /// </summary>
        [aJ("Lock")]
        public string dw(string URL)
        {
            string result = "";
            if (Qe.W(URL))
                Qe.y(InvalidValueError, "The URL is empty");
            this.CheckActive();
            this.ResetState();
            
            try
            {
                this.J(0, "WebDAVClient.BeforeDownloadFile.Lock", (object)this.client);
                SBWebDAVCommon.TElWebDAVLock davLock = this.client.Lock(URL, this.client.Owner, this.LockScopeFromInt(lockScope), this.DepthFromInt(lockDepth), lockTimeout);
                
                try
                {
                    result = davLock.ToXML(true, "", true, this.client.AllowHashSignInURL);
                }
                finally
                {
                    Release(ref davLock);
                }
            }
            catch (Exception ex)
            {
                zs.u(ex, "Operation failed");
            }
            return result;
        }
        
        /// <summary>
        /// The lock is parsed from the caller's XML, not looked up in lockList, and lockList is
        /// left unchanged after unlocking. The error list and the lock are released in nested
        /// finally blocks, inner one first.
        /// </summary>
        [aJ("Unlock")]
        public void jv(string URL, string LockData)
        {
            if (Qe.W(URL))
                Qe.y(InvalidValueError, "The URL is empty");
            if (Qe.W(LockData))
                Qe.y(InvalidValueError, "No lock string specified");
            this.CheckActive();
            this.ResetState();
            
            try
            {
                this.J(0, "WebDAVClient.BeforeDownloadFile.Unlock", (object)this.client);
                SBWebDAVCommon.TElWebDAVLock davLock = this.ParseLock(LockData);
                
                try
                {
                    TElWebDAVErrorList errors = new TElWebDAVErrorList();
                    
                    try
                    {
                        this.client.Unlock(URL, davLock, errors);
                        this.ReportOperationErrors(errors);
                    }
                    finally
                    {
                        Release(ref errors);
                    }
                }
                finally
                {
                    Release(ref davLock);
                }
            }
            catch (Exception ex)
            {
                zs.u(ex, "Operation failed");
            }
        }
        
        /// <summary>
        /// Parses the caller's lock XML and refreshes it; no error list is collected and lockList
        /// is not updated.
        /// </summary>
        [aJ("RefreshLock")]
        public void jj(string URL, string LockData)
        {
            if (Qe.W(URL))
                Qe.y(InvalidValueError, "The URL is empty");
            if (Qe.W(LockData))
                Qe.y(InvalidValueError, "No lock string specified");
            this.CheckActive();
            this.ResetState();
            
            try
            {
                this.J(0, "WebDAVClient.BeforeDownloadFile.RefreshLock", (object)this.client);
                SBWebDAVCommon.TElWebDAVLock davLock = this.ParseLock(LockData);
                
                try
                {
                    this.client.RefreshLock(URL, davLock);
                }
                finally
                {
                    Release(ref davLock);
                }
            }
            catch (Exception ex)
            {
                zs.u(ex, "Operation failed");
            }
        }
        
        /// <summary>
        /// Only PROPFIND and PROPPATCH, compared case-insensitively, are handled; any other method
        /// leads to Qe.y with InvalidValueError. Neither branch calls CheckActive or ResetState,
        /// and PROPPATCH always returns "".
        /// </summary>
        [aJ("CustomRequest")]
        public string J(string URL, string Method, string Input)
        {
            string result = null;
            if (SBStrUtils.__Global.StringEquals("PROPFIND", Method, true))
                result = this.ReadProperties(URL, Input);
            else if (SBStrUtils.__Global.StringEquals("PROPPATCH", Method, true))
                result = this.WriteProperties(URL, Input);
            else
                Qe.y(InvalidValueError, "No input data");
            return result;
        }

        /// <summary>
        /// Every instance returns the same shared iC object.
        /// </summary>
        public override QH.Xe vl()
        {
            return dHG.iC.Instance;
        }
        
        /// <summary>
        /// Singleton descriptor for this class: vf reports dHG as its type and w builds a new dHG
        /// from owner and value; vr and vq only call the base.
        /// </summary>
        public class iC : dfm.XK
        {
            internal static readonly dHG.iC Instance;

            public iC()
            {
            }

            /// <summary>
            /// The static constructor creates Instance once, before the first use of iC.
            /// </summary>
            static iC()
            {
                dHG.iC.Instance = new dHG.iC();
            }

            public override System.Type vf()
            {
                return typeof(dHG);
            }

            public override object w(object owner, object value)
            {
                return new dHG(owner, value);
            }

            public override void vr()
            {
                base.vr();
            }

            public override void vq()
            {
                base.vq();
            }
        }
    }
}
