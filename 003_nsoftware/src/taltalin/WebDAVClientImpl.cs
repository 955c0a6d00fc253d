/*
 * Wraps a WebDAV client object over an HTTPS client object and exposes file, directory, lock and
 * property operations to an owning DIQ component, whose events receive errors, progress, TLS
 * callbacks, per-resource operation errors and listing entries. Both library objects are created
 * and linked in Initialize, which the constructor and yk run, and they are released in ys.
 * Operations follow one sequence: argument checks, usually CheckConnected and ResetOperationState,
 * a k call naming the step, the library request, ReportOperationErrors where an error list exists,
 * and lm.b for any exception. Locks travel as XML text between Lock, GetLocks and SetLocks.
 */
namespace taltalin
{
    using System;

    /// <summary>
    /// The class implements a WebDAV client.<br />
    /// Use <em>WebDAVClient</em> to communicate with a WebDAV server.
    /// </summary>
    [pJ("WebDAVClient", 2049, "")]
    public class WebDAVClientImpl : DDS
    {
        /// <summary>
        /// The owner, kept only when it is a DIQ; every event forward checks it for null, so an
        /// owner of another type receives no events.
        /// </summary>
        protected DIQ component;
        /// <summary>
        /// Issues the WebDAV requests; Initialize sets its HTTPSWebDAVClient to httpsClient, so
        /// credential and auth accessors that go through that property reach the same object.
        /// </summary>
        protected SBWebDAVClient.TElWebDAVClient webDavClient;
        /// <summary>
        /// Its Active flag is what CheckConnected, Connect, Disconnect and GetConnected test, and
        /// its OnError and OnProgress events feed HandleClientError and HandleClientProgress.
        /// </summary>
        protected SBHTTPSWebDAVClient.TElHTTPSWebDAVClient httpsClient;
        /// <summary>
        /// Set only while ListDirectory raises a ListEntry event, so GetListEntry is meaningful
        /// inside that handler.
        /// </summary>
        protected DaT currentListEntry;
        /// <summary>
        /// 0 for a local error and 1 for a remote one, written by HandleClientError and readable or
        /// writable as the ErrorOrigin setting.
        /// </summary>
        protected int errorOrigin;
        /// <summary>
        /// 1 for a non-fatal error and 2 for a fatal one, written by HandleClientError and exposed
        /// as the ErrorSeverity setting.
        /// </summary>
        protected int errorSeverity;
        protected bool stateFlag;
        protected string stateText;
        protected string extraText;
        protected string tempPath;
        /// <summary>
        /// Mapped by ToLockScope when Lock runs: 0 is exclusive, 1 is shared, any other value goes
        /// to pW.R.
        /// </summary>
        protected int lockScope;
        /// <summary>
        /// Mapped by ToDepth when Lock runs: 0 is depth zero, 1 is depth one, 2 is infinity.
        /// </summary>
        protected int lockDepth;
        /// <summary>
        /// Passed unchanged to webDavClient.Lock; Initialize sets it to 1000000.
        /// </summary>
        protected int lockTimeout;
        /// <summary>
        /// Locks sent with every modifying request (upload, delete, make, rename, copy, move,
        /// property change); filled only by SetLocks, never by Lock.
        /// </summary>
        protected SBWebDAVClient.TElWebDAVLockList lockList;
        /// <summary>
        /// These three flags are passed to MoveObject, CopyObject and Rename respectively and can
        /// also be set by name through M.
        /// </summary>
        protected bool overwriteOnMove;
        protected bool overwriteOnCopy;
        protected bool moveToRename;

        /// <summary>
        /// Runs the reference through pW.e by ref and writes the outcome back into the caller's
        /// variable, so each typed field or local can use that one shared call.
        /// </summary>
        private static void FreeAndNil<T>(ref T target) where T : class
        {
            object instance = target;
            pW.e(ref instance);
            target = (T)instance;
        }

        /// <summary>
        /// Builds a fresh client pair and restores every default; on first construction both fields
        /// are null so nothing is freed, while a later call from yk frees the old clients before
        /// replacing them.
        /// </summary>
        private void Initialize()
        {
            if (httpsClient != null)
                FreeAndNil(ref httpsClient);
            httpsClient = new SBHTTPSWebDAVClient.TElHTTPSWebDAVClient();
            if (webDavClient != null)
                FreeAndNil(ref webDavClient);
            webDavClient = new SBWebDAVClient.TElWebDAVClient();
            // After this, webDavClient.HTTPSWebDAVClient and httpsClient are the same object,
            // which the Get/Set credential and auth methods rely on.
            webDavClient.HTTPSWebDAVClient = httpsClient;
            i((SBHTTPSClient.TElHTTPSClient)httpsClient);
            // Handlers are attached here because every Initialize call creates a new httpsClient.
            httpsClient.OnError += HandleClientError;
            httpsClient.OnProgress += HandleClientProgress;
            stateFlag = false;
            // Defaults: no lock list, lockScope 0 (exclusive) and lockDepth 0 (depth zero), Rename
            // through moves, and no overwrite on copy or move.
            lockList = null;
            lockScope = 0;
            lockDepth = 0;
            lockTimeout = 1000000;
            moveToRename = true;
            overwriteOnCopy = false;
            overwriteOnMove = false;
            stateText = "";
            extraText = "";
            tempPath = "";
        }

        /// <summary>
        /// Called before ResetOperationState by most operations; code 1048579 is the same one
        /// Connect uses for an already active client.
        /// </summary>
        protected void CheckConnected()
        {
            if (!httpsClient.Active)
                pW.R(1048579, "The client is not connected");
        }

        /// <summary>
        /// Zeroes ezs, clears ezo and calls e(); operations run this right before their request so
        /// each starts with ezs at 0 and ezo empty.
        /// </summary>
        protected void ResetOperationState()
        {
            ezs = 0;
            ezo.Clear();
            e();
        }

        /// <summary>
        /// This callback and the six below forward their arguments unchanged to the matching owner
        /// event; without a DIQ owner they do nothing.
        /// </summary>
        protected override void F(string g, string j, string v, string ad, string[] ah)
        {
            if (component != null)
                component.FireExternalSign(g, j, v, ad, ah);
        }

        protected override void l(string g, string j, bool[] v)
        {
            if (component != null)
                component.FireTLSCertValidate(g, j, v);
        }

        protected override void k(string g, string j)
        {
            if (component != null)
                component.FireTLSCertNeeded(g, j);
        }

        protected override void n(string g, string j)
        {
            if (component != null)
                component.FireTLSPSK(g, j);
        }

        protected override void Z(string g, bool[] j)
        {
            if (component != null)
                component.FireTLSHandshake(g, j);
        }

        protected override void U(string g, string j, string v, byte[] ad, bool[] ah)
        {
            if (component != null)
                component.FireTLSEstablished(g, j, v, ad, ah);
        }

        protected override void rk(string g)
        {
            if (component != null)
                component.FireTLSShutdown(g);
        }

        /// <summary>
        /// Unlike the other callbacks, this joins both strings as one Notification value under
        /// TLSExtensions.CertificateStatus; e.g. "a" and "b" give "a;b".
        /// </summary>
        protected override void rT(string g, string j)
        {
            if (component != null)
                component.FireNotification("TLSExtensions.CertificateStatus", g + ";" + j);
        }

        /// <summary>
        /// Records the error class for the ErrorSeverity and ErrorOrigin settings, then raises
        /// Error with the code and an empty description; e.g. fatal true, remote false gives
        /// severity 2 and origin 0.
        /// </summary>
        protected void HandleClientError(object sender, int errorCode, bool fatal, bool remote)
        {
            if (fatal)
                errorSeverity = 2;
            else
                errorSeverity = 1;
            if (remote)
                errorOrigin = 1;
            else
                errorOrigin = 0;
            if (component != null)
                component.FireError(errorCode, "");
        }

        /// <summary>
        /// The ref flag is copied into an array by pW.Wq so the Progress handler can set it, and
        /// cancel is reassigned from that array afterwards; with no owner, cancel stays as the
        /// client passed it.
        /// </summary>
        protected void HandleClientProgress(object sender, long total, long current, ref bool cancel)
        {
            if (component != null)
            {
                bool[] cancelFlag = pW.Wq(cancel);
                component.FireProgress(total, current, cancelFlag);
                cancel = pW.Wx(cancelFlag);
            }
        }

        /// <summary>
        /// Raises one OperationError per list entry with its URL, status, error and description; a
        /// null list or a missing owner raises nothing, and the list is only read.
        /// </summary>
        protected void ReportOperationErrors(SBWebDAVClient.TElWebDAVErrorList errors)
        {
            if (errors != null)
            {
                for (int index = 0; index < errors.Count; index++)
                {
                    if (component != null)
                        component.FireOperationError(errors[index].URL, errors[index].Status, errors[index].Error, errors[index].Description);
                }
            }
        }

        /// <summary>
        /// Parses one lock XML string into a new lock object; the DOM document only serves the
        /// parse and goes to FreeAndNil whether or not parsing succeeds. Callers own the returned
        /// lock: Unlock and RefreshLock free it, SetLocks keeps it in lockList.
        /// </summary>
        protected SBWebDAVCommon.TElWebDAVLock ParseLock(string lockText)
        {
            SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();
            try
            {
                SBXMLCore.TElXMLDOMElement element = SBXMLUtils.__Global.ParseElementFromXMLString(lockText, document);
                return SBWebDAVCommon.TElWebDAVLock.LoadFromXML(element);
            }
            finally
            {
                FreeAndNil(ref document);
            }
        }

        /// <summary>
        /// Shared by ListDir (depth one) and ListDirRecursive (infinite depth); returns the kept
        /// items' full URLs joined by \r\n and raises one ListEntry per kept item.
        /// </summary>
        protected string ListDirectory(string url, bool recursive, bool includeFiles, bool includeDirs)
        {
            string result = "";
            CheckConnected();
            ResetOperationState();
            SBWebDAVClient.TElWebDAVObjectList objects = new SBWebDAVClient.TElWebDAVObjectList();
            try
            {
                try
                {
                    k(0, "WebDAVClient.BeforeListDirectory.WebDAVClient", webDavClient);
                    SBWebDAVCommon.TSBWebDAVDepth depth;
                    if (recursive)
                        depth = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity;
                    else
                        depth = SBWebDAVCommon.TSBWebDAVDepth.wddOne;
                    webDavClient.List(url, objects, depth);
                    int count = objects.Count;
                    for (int index = 0; index < count; index++)
                    {
                        SBWebDAVClient.TElWebDAVStorageObject item = objects[index];
                        // Collections pass only with includeDirs, other items only with
                        // includeFiles; e.g. includeFiles true and includeDirs false over a folder
                        // /a/ and a file /a/x.txt keeps only the file's URL.
                        bool skip = item.Collection ? !includeDirs : !includeFiles;
                        if (skip)
                            continue;
                        // The separator goes before every kept item except the first, so there is
                        // no trailing \r\n, and with nothing kept the result is empty.
                        if (result.Length > 0)
                            result = result + "\r\n";
                        result = result + item.FullURL;
                        if (component != null)
                        {
                            // The single LastModified value, converted to UTC text, fills three
                            // date positions of the DaT constructor.
                            string modified = SBDateUtils.__Global.DateTimeToUTCTime(item.LastModified, false);
                            currentListEntry = new DaT(item.DisplayName, modified, modified, modified, item.ContentType, item.Collection, item.ETag, item.FullURL, item.ParentURL, item.ContentLength, item.SupportsExclusiveLock, item.SupportsSharedLock, item.URL);
                            try
                            {
                                component.FireListEntry(currentListEntry.G());
                            }
                            finally
                            {
                                // Runs even if the ListEntry handler throws, so each entry goes to
                                // FreeAndNil before the next item is read.
                                FreeAndNil(ref currentListEntry);
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    lm.b(ex, "Failed to enumerate directory");
                }
            }
            finally
            {
                // The object list is released on every path, including after an exception handled
                // by lm.b.
                FreeAndNil(ref objects);
            }
            return result;
        }

        /// <summary>
        /// Maps the integer depth setting: 0 gives zero, 1 gives one, 2 gives infinity; any other
        /// value sets zero and then calls pW.R with 1048577.
        /// </summary>
        protected SBWebDAVCommon.TSBWebDAVDepth ToDepth(int value)
        {
            SBWebDAVCommon.TSBWebDAVDepth depth;
            if (value == 0)
                depth = SBWebDAVCommon.TSBWebDAVDepth.wddZero;
            else if (value == 1)
                depth = SBWebDAVCommon.TSBWebDAVDepth.wddOne;
            else if (value == 2)
                depth = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity;
            else
            {
                depth = SBWebDAVCommon.TSBWebDAVDepth.wddZero;
                pW.R(1048577, "Invalid value");
            }
            return depth;
        }

        /// <summary>
        /// Maps the integer scope setting: 0 gives exclusive and 1 shared; any other value sets
        /// exclusive and then calls pW.R with 1048577.
        /// </summary>
        protected SBWebDAVCommon.TSBWebDAVLockScope ToLockScope(int value)
        {
            SBWebDAVCommon.TSBWebDAVLockScope scope;
            if (value == 0)
                scope = SBWebDAVCommon.TSBWebDAVLockScope.wlsExclusive;
            else if (value == 1)
                scope = SBWebDAVCommon.TSBWebDAVLockScope.wlsShared;
            else
            {
                scope = SBWebDAVCommon.TSBWebDAVLockScope.wlsExclusive;
                pW.R(1048577, "Invalid value");
            }
            return scope;
        }

        /// <summary>
        /// Writes one line per property as
        /// &lt;ns&gt;…&lt;/ns&gt;&lt;name&gt;…&lt;/name&gt;&lt;value&gt;…&lt;/value&gt;&lt;status&gt;…&lt;/status&gt;
        /// plus \r\n, a layout ParseProperties can read back since it looks only at ns, name and
        /// value.
        /// </summary>
        protected string FormatProperties(SBWebDAVCommon.TElWebDAVPropertyInfoList properties)
        {
            string result = pW.aT();
            int count = properties.Count;
            for (int index = 0; index < count; index++)
            {
                result = result + pW.u("<ns>{0}</ns><name>{1}</name><value>{2}</value><status>{3}</status>", new object[] { properties[index].NS, properties[index].Name, properties[index].Value, properties[index].Status }) + "\r\n";
            }
            return result;
        }

        /// <summary>
        /// Builds the list for a PROPFIND; with removeList null, lines that pass the "-" test still
        /// go into this one list.
        /// </summary>
        protected SBWebDAVCommon.TElWebDAVPropertyInfoList ParsePropertyList(string text)
        {
            SBWebDAVCommon.TElWebDAVPropertyInfoList properties = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
            ParseProperties(text, properties, null);
            return properties;
        }

        /// <summary>
        /// Turns each line of text into one property; lines that pass the "-" test are trimmed with
        /// pW.D and go to removeList, or to setList when removeList is null.
        /// </summary>
        protected void ParseProperties(string text, SBWebDAVCommon.TElWebDAVPropertyInfoList setList, SBWebDAVCommon.TElWebDAVPropertyInfoList removeList)
        {
            SBStringList.TElStringList lines = new SBStringList.TElStringList();
            SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();
            try
            {
                lines.Text = text;
                int count = lines.Count;
                for (int index = 0; index < count; index++)
                {
                    string line = lines[index];
                    bool remove = pW.P(line, "-") == pW.dn();
                    if (remove)
                        line = pW.D(line, pW.dn() + 1);
                    // Wrapping in <prop> lets sibling elements on one line parse as children of
                    // one element; e.g.
                    // "<ns>DAV:</ns><name>displayname</name><value>Report</value>" yields ns DAV:,
                    // name displayname and value Report.
                    SBXMLCore.TElXMLDOMElement propElement = SBXMLUtils.__Global.ParseElementFromXMLString("<prop>" + line + "</prop>", document);
                    SBXMLCore.TElXMLDOMElement child = SBXMLUtils.__Global.FindChildElementByLocalName(propElement, "ns");
                    string ns;
                    if (child != null)
                        ns = child.TextContent;
                    else
                        ns = pW.aT();
                    child = SBXMLUtils.__Global.FindChildElementByLocalName(propElement, "name");
                    string name;
                    if (child != null)
                        name = child.TextContent;
                    else
                        name = pW.aT();
                    child = SBXMLUtils.__Global.FindChildElementByLocalName(propElement, "value");
                    string value;
                    if (child != null)
                        value = child.TextContent;
                    else
                        value = pW.aT();
                    // ns and name are required while value may be absent; a missing element has
                    // already fallen back to pW.aT() before this check.
                    if (SBStrUtils.__Global.StringIsEmpty(name) || SBStrUtils.__Global.StringIsEmpty(ns))
                        pW.R(1048577, "Wrong input data format");
                    SBWebDAVCommon.TElWebDAVPropertyInfo property = new SBWebDAVCommon.TElWebDAVPropertyInfo(ns, name, value);
                    if (remove && removeList != null)
                        removeList.Add(property);
                    else
                        setList.Add(property);
                }
            }
            finally
            {
                // Both helpers are released even when a line fails the format check.
                FreeAndNil(ref document);
                FreeAndNil(ref lines);
            }
        }

        /// <summary>
        /// With empty data every property of url is read; otherwise data names the wanted
        /// properties in the ParseProperties line format, and both paths return FormatProperties
        /// output.
        /// </summary>
        protected string ReadProperties(string url, string data)
        {
            // Starts null so the finally block has a defined value if ParsePropertyList throws
            // before assignment.
            SBWebDAVCommon.TElWebDAVPropertyInfoList properties = null;
            try
            {
                if (SBStrUtils.__Global.StringIsEmpty(data))
                {
                    properties = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
                    webDavClient.ReadAllProperties(url, properties);
                }
                else
                {
                    properties = ParsePropertyList(data);
                    webDavClient.ReadProperties(url, properties);
                }
                return FormatProperties(properties);
            }
            finally
            {
                FreeAndNil(ref properties);
            }
        }

        /// <summary>
        /// Parses data into set and remove lists and sends both with the current lockList; the
        /// return value is the pW.aT() result assigned at the start, unchanged by the request.
        /// </summary>
        protected string ChangeProperties(string url, string data)
        {
            string result = pW.aT();
            SBWebDAVCommon.TElWebDAVPropertyInfoList setList = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
            SBWebDAVCommon.TElWebDAVPropertyInfoList removeList = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
            try
            {
                ParseProperties(data, setList, removeList);
                webDavClient.ChangeProperties(url, setList, removeList, lockList);
            }
            finally
            {
                FreeAndNil(ref setList);
                FreeAndNil(ref removeList);
            }
            return result;
        }

        /// <summary>
        /// Called by Connect after BaseURL is set; when ezi.t_ is 3 it copies the web tunnel
        /// response headers and body into ezi, and in every case it passes the connection info to
        /// ezq.Gn.
        /// </summary>
        protected void UpdateConnectionInfo()
        {
            if (ezi.t_ == 3)
            {
                ezi.V(httpsClient.WebTunnelResponseHeaders.Text);
                ezi.w(httpsClient.WebTunnelResponseBody);
            }
            ezq.Gn(httpsClient.ConnectionInfo);
        }

        /// <summary>
        /// Username and password are read and written on the HTTPS client's RequestParameters
        /// through webDavClient.
        /// </summary>
        public string GetUsername()
        {
            return webDavClient.HTTPSWebDAVClient.RequestParameters.Username;
        }

        public void SetUsername(string value)
        {
            webDavClient.HTTPSWebDAVClient.RequestParameters.Username = value;
        }

        public string GetPassword()
        {
            return webDavClient.HTTPSWebDAVClient.RequestParameters.Password;
        }

        public void SetPassword(string value)
        {
            webDavClient.HTTPSWebDAVClient.RequestParameters.Password = value;
        }

        /// <summary>
        /// The lock owner is stored on webDavClient and is the owner value Lock sends.
        /// </summary>
        public string GetLockOwner()
        {
            return webDavClient.Owner;
        }

        public void SetLockOwner(string value)
        {
            webDavClient.Owner = value;
        }

        public string GetBaseURL()
        {
            return webDavClient.BaseURL;
        }

        public int GetLockScope()
        {
            return lockScope;
        }

        public int GetLockDepth()
        {
            return lockDepth;
        }

        public int GetLockTimeout()
        {
            return lockTimeout;
        }

        public void SetLockTimeout(int value)
        {
            lockTimeout = value;
        }

        /// <summary>
        /// Serializes lockList with ToXML and joins entries with \r\n without a trailing separator;
        /// e.g. two locks A and B give "A\r\nB", and a null list gives an empty string.
        /// </summary>
        public string GetLocks()
        {
            string result = "";
            if (lockList == null)
                return result;
            int count = lockList.Count;
            for (int index = 0; index < count; index++)
            {
                string lockText = lockList[index].ToXML(true, "", true, webDavClient.AllowHashSignInURL);
                result += lockText;
                if (index < lockList.Count - 1)
                    result += "\r\n";
            }
            return result;
        }

        /// <summary>
        /// Replaces lockList entirely: the old list goes to FreeAndNil first, then each entry of
        /// the string list built from value becomes one lock through ParseLock, matching the
        /// one-lock-per-line layout GetLocks produces.
        /// </summary>
        public void SetLocks(string value)
        {
            FreeAndNil(ref lockList);
            // A value rejected by pW.J stops here, with lockList as FreeAndNil left it and no new
            // list created.
            if (pW.J(value))
                return;
            SBStringList.TElStringList lines = new SBStringList.TElStringList(value);
            try
            {
                if (lines.Count == 0)
                    return;
                // A new list is created only once at least one line exists.
                lockList = new SBWebDAVClient.TElWebDAVLockList();
                int count = lines.Count;
                for (int index = 0; index < count; index++)
                {
                    SBWebDAVCommon.TElWebDAVLock parsedLock = ParseLock(lines[index]);
                    lockList.Add(parsedLock);
                }
            }
            finally
            {
                FreeAndNil(ref lines);
            }
        }

        public DaT GetListEntry()
        {
            return currentListEntry;
        }

        public bool GetConnected()
        {
            return webDavClient.HTTPSWebDAVClient.Active;
        }

        public bool GetEncodeURL()
        {
            return webDavClient.EncodeURL;
        }

        public void SetEncodeURL(bool value)
        {
            webDavClient.EncodeURL = value;
        }

        public bool GetMoveToRename()
        {
            return moveToRename;
        }

        public void SetMoveToRename(bool value)
        {
            moveToRename = value;
        }

        public bool GetOverwriteOnCopy()
        {
            return overwriteOnCopy;
        }

        public void SetOverwriteOnCopy(bool value)
        {
            overwriteOnCopy = value;
        }

        public bool GetOverwriteOnMove()
        {
            return overwriteOnMove;
        }

        public void SetOverwriteOnMove(bool value)
        {
            overwriteOnMove = value;
        }

        /// <summary>
        /// Bit 1 is always set and the rest follow the four flags: Digest 2, NTLM 4, Kerberos 8,
        /// OAuth2 16; e.g. Digest and NTLM on give 1|2|4 = 7.
        /// </summary>
        public int GetAuthTypes()
        {
            int result = 1;
            if (webDavClient.HTTPSWebDAVClient.UseDigestAuth)
                result |= 2;
            if (webDavClient.HTTPSWebDAVClient.UseNTLMAuth)
                result |= 4;
            if (webDavClient.HTTPSWebDAVClient.UseKerberosAuth)
                result |= 8;
            if (webDavClient.HTTPSWebDAVClient.UseOAuth2)
                result |= 16;
            return result;
        }

        /// <summary>
        /// Each flag is set or cleared from its own bit and bit 1 is ignored; e.g. 20 = 16+4 turns
        /// OAuth2 and NTLM on and Digest and Kerberos off.
        /// </summary>
        public void SetAuthTypes(int value)
        {
            webDavClient.HTTPSWebDAVClient.UseDigestAuth = (value & 2) == 2;
            webDavClient.HTTPSWebDAVClient.UseNTLMAuth = (value & 4) == 4;
            webDavClient.HTTPSWebDAVClient.UseKerberosAuth = (value & 8) == 8;
            webDavClient.HTTPSWebDAVClient.UseOAuth2 = (value & 16) == 16;
        }

        /// <summary>
        /// Named settings handled here are matched through pW.x and converted through the factory
        /// from yn(); any other name falls back to base.rp.
        /// </summary>
        protected override string rp(string name)
        {
            if (pW.x(name, "ErrorOrigin"))
                return yn().yB((long)errorOrigin);
            if (pW.x(name, "ErrorSeverity"))
                return yn().yB((long)errorSeverity);
            if (pW.x(name, "TempPath"))
                return yn().yB(tempPath);
            if (pW.x(name, "MoveToRename"))
                return yn().yB(moveToRename);
            if (pW.x(name, "OverwriteOnCopy"))
                return yn().yB(overwriteOnCopy);
            if (pW.x(name, "OverwriteOnMove"))
                return yn().yB(overwriteOnMove);
            if (pW.x(name, "UseOptionsForExistenceCheck"))
                return yn().yB(webDavClient.UseOptionsForExistenceCheck);
            else
                return base.rp(name);
        }

        /// <summary>
        /// Write side of rp: ErrorOrigin and ErrorSeverity can be overwritten by name, and
        /// UseOptionsForExistenceCheck is stored on webDavClient rather than in a field.
        /// </summary>
        protected override void M(string name, string value)
        {
            if (pW.x(name, "ErrorOrigin"))
                errorOrigin = yn().t(value);
            else if (pW.x(name, "ErrorSeverity"))
                errorSeverity = yn().t(value);
            else if (pW.x(name, "TempPath"))
                tempPath = yn().G(value);
            else if (pW.x(name, "MoveToRename"))
                moveToRename = yn().u(value);
            else if (pW.x(name, "OverwriteOnCopy"))
                overwriteOnCopy = yn().G(value, false);
            else if (pW.x(name, "OverwriteOnMove"))
                overwriteOnMove = yn().G(value, false);
            else if (pW.x(name, "UseOptionsForExistenceCheck"))
                webDavClient.UseOptionsForExistenceCheck = yn().G(value, false);
            else
                base.M(name, value);
        }

        /// <summary>
        /// Reruns Initialize after base.yk, which replaces both clients and restores every default
        /// set there.
        /// </summary>
        protected override void yk()
        {
            base.yk();
            Initialize();
        }

        /// <summary>
        /// Both client fields are nulled before Initialize so its free-if-present checks skip on
        /// first construction.
        /// </summary>
        public WebDAVClientImpl(object owner, object context) : base(owner, context)
        {
            if (owner is DIQ ownerComponent)
                component = ownerComponent;
            httpsClient = null;
            webDavClient = null;
            Initialize();
        }

        /// <summary>
        /// Releases the WebDAV client, then the HTTPS client linked to it, then lockList, and only
        /// then base state.
        /// </summary>
        public override void ys()
        {
            FreeAndNil(ref webDavClient);
            FreeAndNil(ref httpsClient);
            FreeAndNil(ref lockList);
            base.ys();
        }

        /// <summary>
        /// Empty URL uses code 1048577 and an already active client 1048579, both checked before
        /// any state changes; the URL is stored as webDavClient.BaseURL, which GetBaseURL returns.
        /// </summary>
        [pf("Connect")]
        public void Connect(string url)
        {
            if (pW.J(url))
                pW.R(1048577, "The URL is empty");
            if (httpsClient.Active)
                pW.R(1048579, "The component is already connected");
            u((SBHTTPSClient.TElHTTPSClient)httpsClient);
            e();
            try
            {
                try
                {
                    k(0, "WebDAVClient.BeforeOpenConnection.WebDAVClient", webDavClient);
                    webDavClient.BaseURL = url;
                    UpdateConnectionInfo();
                    ezo.Clear();
                }
                catch (System.Exception ex)
                {
                    lm.b(ex, "Connection failed");
                }
            }
            finally
            {
                // The tunnel copy is repeated in finally so headers and body are captured even
                // when the block above exits through an exception.
                if (ezi.t_ == 3)
                {
                    ezi.V(httpsClient.WebTunnelResponseHeaders.Text);
                    ezi.w(httpsClient.WebTunnelResponseBody);
                }
            }
        }

        /// <summary>
        /// The early return sits inside the try, so A() in finally runs even when the client was
        /// not active.
        /// </summary>
        [pf("Disconnect")]
        public void Disconnect()
        {
            try
            {
                if (!httpsClient.Active)
                    return;
                try
                {
                    webDavClient.CancelRequest();
                    httpsClient.Close(true);
                }
                catch (System.Exception ex)
                {
                    lm.b(ex, "Disconnect failed");
                }
            }
            finally
            {
                A();
            }
        }

        /// <summary>
        /// Local path comes first and remote URL second; per-resource failures collected in the
        /// error list are reported before the list is freed.
        /// </summary>
        [pf("UploadFile")]
        public void UploadFile(string localFile, string url)
        {
            if (pW.J(localFile))
                pW.R(1048577, "Local filename is empty");
            if (pW.J(url))
                pW.R(1048577, "The URL is empty");
            CheckConnected();
            ResetOperationState();
            try
            {
                k(0, "WebDAVClient.BeforeUploadFile.WebDAVClient", webDavClient);
                SBWebDAVClient.TElWebDAVErrorList errors = new SBWebDAVClient.TElWebDAVErrorList();
                try
                {
                    webDavClient.UploadFile(localFile, url, lockList, errors);
                    ReportOperationErrors(errors);
                }
                finally
                {
                    FreeAndNil(ref errors);
                }
            }
            catch (System.Exception ex)
            {
                lm.b(ex, "Failed to upload the file");
            }
        }

        /// <summary>
        /// Sends the caller's stream with ftmOverwrite, -1L and the current lockList; the stream
        /// itself is never passed to FreeAndNil.
        /// </summary>
        [pf("UploadStream")]
        public void UploadStream(System.IO.Stream localStream, string url)
        {
            if (localStream == null)
                pW.R(1048577, "No local stream has been provided");
            if (pW.J(url))
                pW.R(1048577, "The URL is empty");
            CheckConnected();
            ResetOperationState();
            try
            {
                k(0, "WebDAVClient.BeforeUploadStream.WebDAVClient", webDavClient);
                SBWebDAVClient.TElWebDAVErrorList errors = new SBWebDAVClient.TElWebDAVErrorList();
                try
                {
                    webDavClient.UploadStream(localStream, url, SBTypes.TSBFileTransferMode.ftmOverwrite, -1L, lockList, errors);
                    ReportOperationErrors(errors);
                }
                finally
                {
                    FreeAndNil(ref errors);
                }
            }
            catch (System.Exception ex)
            {
                lm.b(ex, "Failed to upload the file");
            }
        }

        /// <summary>
        /// Argument order is remote URL then local file, the reverse of UploadFile; no error list
        /// is used, so failures reach lm.b rather than OperationError events.
        /// </summary>
        [pf("DownloadFile")]
        public void DownloadFile(string url, string localFile)
        {
            if (pW.J(localFile))
                pW.R(1048577, "Local filename is empty");
            if (pW.J(url))
                pW.R(1048577, "The URL is empty");
            CheckConnected();
            ResetOperationState();
            try
            {
                k(0, "WebDAVClient.BeforeDownloadFile.WebDAVClient", webDavClient);
                webDavClient.DownloadFile(url, localFile);
            }
            catch (System.Exception ex)
            {
                lm.b(ex, "Failed to download the file");
            }
        }

        /// <summary>
        /// Writes into the caller's stream with ftmOverwrite and -1L; the step name passed to k is
        /// the same one DownloadFile uses.
        /// </summary>
        [pf("DownloadStream")]
        public void DownloadStream(string url, System.IO.Stream localStream)
        {
            if (localStream == null)
                pW.R(1048577, "No local stream has been provided");
            if (pW.J(url))
                pW.R(1048577, "The URL is empty");
            CheckConnected();
            ResetOperationState();
            try
            {
                k(0, "WebDAVClient.BeforeDownloadFile.WebDAVClient", webDavClient);
                webDavClient.DownloadStream(url, localStream, SBTypes.TSBFileTransferMode.ftmOverwrite, -1L);
            }
            catch (System.Exception ex)
            {
                lm.b(ex, "Failed to download the file");
            }
        }

        /// <summary>
        /// DeleteFile and DeleteDir make the same DeleteObject call with lockList; only the step
        /// name passed to k differs.
        /// </summary>
        [pf("DeleteFile")]
        public void DeleteFile(string url)
        {
            if (pW.J(url))
                pW.R(1048577, "The URL is empty");
            CheckConnected();
            ResetOperationState();
            try
            {
                k(0, "WebDAVClient.BeforeDeleteFile.WebDAVClient", webDavClient);
                SBWebDAVClient.TElWebDAVErrorList errors = new SBWebDAVClient.TElWebDAVErrorList();
                try
                {
                    webDavClient.DeleteObject(url, lockList, errors);
                    ReportOperationErrors(errors);
                }
                finally
                {
                    FreeAndNil(ref errors);
                }
            }
            catch (System.Exception ex)
            {
                lm.b(ex, "Operation failed");
            }
        }

        [pf("DeleteDir")]
        public void DeleteDir(string url)
        {
            if (pW.J(url))
                pW.R(1048577, "The URL is empty");
            CheckConnected();
            ResetOperationState();
            try
            {
                k(0, "WebDAVClient.BeforeDeleteDir.WebDAVClient", webDavClient);
                SBWebDAVClient.TElWebDAVErrorList errors = new SBWebDAVClient.TElWebDAVErrorList();
                try
                {
                    webDavClient.DeleteObject(url, lockList, errors);
                    ReportOperationErrors(errors);
                }
                finally
                {
                    FreeAndNil(ref errors);
                }
            }
            catch (System.Exception ex)
            {
                lm.b(ex, "Operation failed");
            }
        }

        /// <summary>
        /// false is assigned in catch to keep result definitely assigned and is what the caller
        /// gets when lm.b returns.
        /// </summary>
        [pf("DirExists")]
        public bool DirExists(string url)
        {
            if (pW.J(url))
                pW.R(1048577, "The URL is empty");
            CheckConnected();
            ResetOperationState();
            bool result;
            try
            {
                k(0, "WebDAVClient.BeforeDirExists.WebDAVClient", webDavClient);
                result = webDavClient.DirectoryExists(url);
            }
            catch (System.Exception ex)
            {
                result = false;
                lm.b(ex, "Operation failed");
            }
            return result;
        }

        [pf("FileExists")]
        public bool FileExists(string url)
        {
            if (pW.J(url))
                pW.R(1048577, "The URL is empty");
            CheckConnected();
            ResetOperationState();
            bool result;
            try
            {
                k(0, "WebDAVClient.BeforeFileExists.WebDAVClient", webDavClient);
                result = webDavClient.FileExists(url);
            }
            catch (System.Exception ex)
            {
                result = false;
                lm.b(ex, "Operation failed");
            }
            return result;
        }

        /// <summary>
        /// The catch path returns -1 when lm.b returns, a value no real size takes.
        /// </summary>
        [pf("GetFileSize")]
        public long GetFileSize(string url)
        {
            if (pW.J(url))
                pW.R(1048577, "The URL is empty");
            CheckConnected();
            ResetOperationState();
            long result;
            try
            {
                k(0, "WebDAVClient.BeforeGetFileSize.WebDAVClient", webDavClient);
                result = webDavClient.GetFileSize(url);
            }
            catch (System.Exception ex)
            {
                result = -1;
                lm.b(ex, "Operation failed");
            }
            return result;
        }

        /// <summary>
        /// Depth one: url and its direct members only.
        /// </summary>
        [pf("ListDir")]
        public string ListDir(string url, bool includeFiles, bool includeDirs)
        {
            return ListDirectory(url, false, includeFiles, includeDirs);
        }

        /// <summary>
        /// Infinite depth: the whole subtree below url.
        /// </summary>
        [pf("ListDirRecursive")]
        public string ListDirRecursive(string url, bool includeFiles, bool includeDirs)
        {
            return ListDirectory(url, true, includeFiles, includeDirs);
        }

        /// <summary>
        /// Creates a collection at url, sending the current lockList.
        /// </summary>
        [pf("MakeDir")]
        public void MakeDir(string url)
        {
            if (pW.J(url))
                pW.R(1048577, "The URL is empty");
            CheckConnected();
            ResetOperationState();
            try
            {
                k(0, "WebDAVClient.BeforeMakeDir.WebDAVClient", webDavClient);
                webDavClient.CreateCollection(url, lockList);
            }
            catch (System.Exception ex)
            {
                lm.b(ex, "Operation failed");
            }
        }

        /// <summary>
        /// moveToRename is passed to the library's Rename; no error list is collected, so
        /// per-resource failures raise no OperationError events.
        /// </summary>
        [pf("Rename")]
        public void Rename(string sourceUrl, string destUrl)
        {
            if (pW.J(sourceUrl))
                pW.R(1048577, "The source URL is empty");
            if (pW.J(destUrl))
                pW.R(1048577, "The destination URL is not set");
            ResetOperationState();
            try
            {
                k(0, "WebDAVClient.BeforeRenameFile.WebDAVClient", webDavClient);
                webDavClient.Rename(sourceUrl, destUrl, moveToRename, lockList);
            }
            catch (System.Exception ex)
            {
                lm.b(ex, "Operation failed");
            }
        }

        /// <summary>
        /// overwriteOnCopy (false by default) and lockList go to CopyObject, and per-resource
        /// failures arrive as OperationError events.
        /// </summary>
        [pf("Copy")]
        public void Copy(string sourceUrl, string destUrl)
        {
            if (pW.J(sourceUrl))
                pW.R(1048577, "The source URL is empty");
            if (pW.J(destUrl))
                pW.R(1048577, "The destination URL is not set");
            ResetOperationState();
            try
            {
                k(0, "WebDAVClient.BeforeRenameFile.WebDAVClient", webDavClient);
                SBWebDAVClient.TElWebDAVErrorList errors = new SBWebDAVClient.TElWebDAVErrorList();
                try
                {
                    webDavClient.CopyObject(sourceUrl, destUrl, overwriteOnCopy, lockList, errors);
                    ReportOperationErrors(errors);
                }
                finally
                {
                    FreeAndNil(ref errors);
                }
            }
            catch (System.Exception ex)
            {
                lm.b(ex, "Operation failed");
            }
        }

        /// <summary>
        /// Same pattern as Copy but with overwriteOnMove and MoveObject.
        /// </summary>
        [pf("Move")]
        public void Move(string sourceUrl, string destUrl)
        {
            if (pW.J(sourceUrl))
                pW.R(1048577, "The source URL is empty");
            if (pW.J(destUrl))
                pW.R(1048577, "The destination URL is not set");
            CheckConnected();
            ResetOperationState();
            try
            {
                k(0, "WebDAVClient.BeforeRenameFile.WebDAVClient", webDavClient);
                SBWebDAVClient.TElWebDAVErrorList errors = new SBWebDAVClient.TElWebDAVErrorList();
                try
                {
                    webDavClient.MoveObject(sourceUrl, destUrl, overwriteOnMove, lockList, errors);
                    ReportOperationErrors(errors);
                }
                finally
                {
                    FreeAndNil(ref errors);
                }
            }
            catch (System.Exception ex)
            {
                lm.b(ex, "Operation failed");
            }
        }

        /// <summary>
        /// Requests a lock using the owner, lockScope, lockDepth and lockTimeout settings and
        /// returns it as XML, or an empty string if the request fails and lm.b returns. The lock
        /// object is freed after serialization and is not added to lockList, so later requests
        /// carry it only after the caller passes the XML to SetLocks.
        /// </summary>
        [pf("Lock")]
        public string Lock(string url)
        {
            string result = "";
            if (pW.J(url))
                pW.R(1048577, "The URL is empty");
            CheckConnected();
            ResetOperationState();
            try
            {
                k(0, "WebDAVClient.BeforeDownloadFile.Lock", webDavClient);
                SBWebDAVCommon.TElWebDAVLock newLock = webDavClient.Lock(url, webDavClient.Owner, ToLockScope(lockScope), ToDepth(lockDepth), lockTimeout);
                try
                {
                    result = newLock.ToXML(true, "", true, webDavClient.AllowHashSignInURL);
                }
                finally
                {
                    FreeAndNil(ref newLock);
                }
            }
            catch (System.Exception ex)
            {
                lm.b(ex, "Operation failed");
            }
            return result;
        }

        /// <summary>
        /// The lock is rebuilt from its XML through ParseLock; the error list and then the lock are
        /// released in nested finally blocks.
        /// </summary>
        [pf("Unlock")]
        public void Unlock(string url, string lockText)
        {
            if (pW.J(url))
                pW.R(1048577, "The URL is empty");
            if (pW.J(lockText))
                pW.R(1048577, "No lock string specified");
            CheckConnected();
            ResetOperationState();
            try
            {
                k(0, "WebDAVClient.BeforeDownloadFile.Unlock", webDavClient);
                SBWebDAVCommon.TElWebDAVLock parsedLock = ParseLock(lockText);
                try
                {
                    SBWebDAVClient.TElWebDAVErrorList errors = new SBWebDAVClient.TElWebDAVErrorList();
                    try
                    {
                        webDavClient.Unlock(url, parsedLock, errors);
                        ReportOperationErrors(errors);
                    }
                    finally
                    {
                        FreeAndNil(ref errors);
                    }
                }
                finally
                {
                    FreeAndNil(ref parsedLock);
                }
            }
            catch (System.Exception ex)
            {
                lm.b(ex, "Operation failed");
            }
        }

        /// <summary>
        /// Rebuilds the lock from XML and refreshes it with webDavClient.RefreshLock; lockTimeout
        /// is not passed here.
        /// </summary>
        [pf("RefreshLock")]
        public void RefreshLock(string url, string lockText)
        {
            if (pW.J(url))
                pW.R(1048577, "The URL is empty");
            if (pW.J(lockText))
                pW.R(1048577, "No lock string specified");
            CheckConnected();
            ResetOperationState();
            try
            {
                k(0, "WebDAVClient.BeforeDownloadFile.RefreshLock", webDavClient);
                SBWebDAVCommon.TElWebDAVLock parsedLock = ParseLock(lockText);
                try
                {
                    webDavClient.RefreshLock(url, parsedLock);
                }
                finally
                {
                    FreeAndNil(ref parsedLock);
                }
            }
            catch (System.Exception ex)
            {
                lm.b(ex, "Operation failed");
            }
        }

        /// <summary>
        /// PROPFIND reads properties and PROPPATCH changes them, both taking data in the
        /// ParseProperties line format; any other method goes to pW.R with 1048577, leaving result
        /// null.
        /// </summary>
        [pf("CustomRequest")]
        public string CustomRequest(string url, string method, string data)
        {
            string result = null;
            if (SBStrUtils.__Global.StringEquals("PROPFIND", method, true))
                result = ReadProperties(url, data);
            else if (SBStrUtils.__Global.StringEquals("PROPPATCH", method, true))
                result = ChangeProperties(url, data);
            else
                pW.R(1048577, "No input data");
            return result;
        }

        /// <summary>
        /// Every instance returns the static Factory.Instance, which rp and M use for value
        /// conversion.
        /// </summary>
        public override pu.wy yn()
        {
            return Factory.Instance;
        }

        /// <summary>
        /// Creates WebDAVClientImpl instances and reports their type; W forwards both arguments to
        /// the constructor.
        /// </summary>
        public class Factory : DDS.wD
        {
            internal static readonly WebDAVClientImpl.Factory Instance = new WebDAVClientImpl.Factory();

            public Factory()
            {
            }

            public override System.Type yZ()
            {
                return typeof(WebDAVClientImpl);
            }

            public override object W(object g, object j)
            {
                return new WebDAVClientImpl(g, j);
            }

            public override void dT()
            {
                base.dT();
            }

            public override void dr()
            {
                base.dr();
            }
        }
    }
}
