/*
 * Wraps a WebDAV client and its HTTPS transport in a component that connects to a base URL and
 * then lists, uploads, downloads, deletes, copies, moves, locks and reads or patches properties of
 * remote resources. InitializeClients builds the HTTPS client first and hands it to the WebDAV
 * client. The constructor and ClearState both run it, so lock scope, depth, timeout and the
 * overwrite and rename flags return to their defaults there. Most public operations check the
 * connection, reset certificate state, resolve a relative URL against the last listed URL, raise
 * an intercept, call the library and rethrow failures with a short message. Results, progress, TLS
 * callbacks and per-resource errors reach the owner only through EventSink. Locks kept in
 * FCurrentLocks are read and written as text with one lock XML per line, and are passed to
 * uploads, deletes, directory creation, rename, copy, move and property patches.
 */
using System;
using SBUtils;
using SBWebDAVCommon;
using SBWebDAVClient;
using SBHTTPSWebDAVClient;
using SBStrUtils;
using SBTypes;
using SBStringList;
using SBXMLCore;
using System.IO;
namespace Core {
[TypeInfoAttribute("WebDAVClient", 2049, "")]
public class WebDavClientComponent : TlsClientSettingsBase {
    /// <summary>
    /// Delegate targets for the three public events below; their add and remove accessors keep
    /// these fields up to date, while progress, certificate and list callbacks in this class are
    /// delivered through EventSink.
    /// </summary>
    protected internal ProgressEvent ProgressDelegate;
    protected internal AcceptEvent CertificateValidateDelegate;
    protected internal FilenameEvent ListEntryDelegate;
    /// <summary>
    /// Receiver of every Fire* notification. It is set in the constructor only when the owner
    /// implements IFileListEvents; when it is null, each forwarding method silently does nothing.
    /// </summary>
    protected internal IFileListEvents EventSink;
    /// <summary>
    /// FClient performs the WebDAV requests and is wired to FHTTPSClient as its transport, so
    /// Active, credentials and auth flags read through FClient.HTTPSWebDAVClient refer to the same
    /// object as FHTTPSClient.
    /// </summary>
    protected internal SBWebDAVClient.TElWebDAVClient FClient;
    protected internal SBHTTPSWebDAVClient.TElHTTPSWebDAVClient FHTTPSClient;
    /// <summary>
    /// Holds the entry being reported only while FireListEntry runs inside ListEntries; after that
    /// it is passed through DisposeAndNull, so CurrentEntry is meaningful only inside a ListEntry
    /// handler.
    /// </summary>
    protected internal WebDavEntryData CurrentListEntry;
    /// <summary>
    /// Both are written by OnHttpsError. Origin is 1 for a local error and 0 for a remote one, and
    /// severity is 2 for a fatal error and 1 otherwise. GetConfig and SetConfig expose both under
    /// their own names.
    /// </summary>
    protected internal int ErrorOrigin;
    protected internal int ErrorSeverity;
    protected internal bool IsBusy;
    protected internal string LastErrorText;
    protected internal string LastErrorDetail;
    protected internal string TempPath;
    /// <summary>
    /// LockScope and LockDepth hold integers that IntToLockScope and IntToDepth convert when Lock
    /// is called, so an out-of-range value is accepted here and only rejected at lock time.
    /// LockTimeout is passed to the library unchanged.
    /// </summary>
    protected internal int LockScope;
    protected internal int LockDepth;
    protected internal int LockTimeout;
    /// <summary>
    /// Locks sent with modifying requests. It is null until SetLockStrings receives non-empty text,
    /// and InitializeClients drops the reference again.
    /// </summary>
    protected internal SBWebDAVClient.TElWebDAVLockList FCurrentLocks;
    /// <summary>
    /// MoveToRename is passed to FClient.Rename, OverwriteOnCopy to CopyObject and OverwriteOnMove
    /// to MoveObject. All three can be changed through their accessors or through SetConfig.
    /// </summary>
    protected internal bool OverwriteOnMove;
    protected internal bool OverwriteOnCopy;
    protected internal bool MoveToRename;

    /// <summary>
    /// Rebuilds both library clients and resets the component's options to defaults. The HTTPS
    /// client must exist before the WebDAV client is created, because FClient.HTTPSWebDAVClient is
    /// assigned from it and the event handlers are attached to it. Any earlier instance is passed
    /// through DisposeAndNull before a new one is assigned, so repeated calls from ClearState do
    /// not keep the old clients alive through these fields.
    /// </summary>
    internal void InitializeClients() {
        WebDavClientComponent task = this;
        object obj;
        if (FHTTPSClient != null) {
            obj = FHTTPSClient;
            ValueUtilities.DisposeAndNull(ref obj);
            this.FHTTPSClient = (SBHTTPSWebDAVClient.TElHTTPSWebDAVClient)obj;
        }
        this.FHTTPSClient = new TElHTTPSWebDAVClient();
        if (FClient != null) {
            obj = FClient;
            ValueUtilities.DisposeAndNull(ref obj);
            this.FClient = (SBWebDAVClient.TElWebDAVClient)obj;
        }
        this.FClient = new TElWebDAVClient();
        // Linking the transport before SetupHTTPClientEvents and the error and progress handlers
        // means that every request FClient makes reports back through OnHttpsError and
        // OnHttpsProgress.
        FClient.HTTPSWebDAVClient = FHTTPSClient;
        task.SetupHTTPClientEvents(FHTTPSClient);
        FHTTPSClient.OnError += new TSBErrorEvent(this.OnHttpsError);
        FHTTPSClient.OnProgress += new TSBProgressEvent(this.OnHttpsProgress);
        // Option defaults: exclusive scope (0), depth zero (0), timeout 1000000, rename through
        // move, and no overwrite on copy or move. Error texts and TempPath start empty.
        IsBusy = false;
        FCurrentLocks = null;
        LockScope = 0;
        LockDepth = 0;
        LockTimeout = 1000000;
        MoveToRename = true;
        OverwriteOnCopy = false;
        OverwriteOnMove = false;
        LastErrorText = "";
        LastErrorDetail = "";
        TempPath = "";
    }

    /// <summary>
    /// Guard used before most remote operations; it checks the transport's Active flag, which
    /// Connect requires to be false and Disconnect tests before closing.
    /// </summary>
    protected internal void EnsureConnected() {
        if (!this.FHTTPSClient.Active) {
            ValueUtilities.ThrowWithCode(0x100003, "The client is not connected");
        }
    }

    /// <summary>
    /// Run before each operation so certificate iteration starts again from 0, certificates
    /// received during the previous request are cleared, and the current certificate stores are
    /// copied to the native client before the new request.
    /// </summary>
    protected internal void ResetOperationState() {
        WebDavClientComponent task = this;
        task.CertificateCursor = 0;
        task.ReceivedStore.Clear();
        task.CopyStoresToNative();
    }

    /// <summary>
    /// The TLS hooks below only forward base-class callbacks to EventSink. Array parameters such as
    /// signedData, accept and abort let the handler return values to the caller by writing into the
    /// array.
    /// </summary>
    protected internal override void RequestSignature(string operation, string hashAlgorithm, string pars, string data, string[] signedData) {
        if (EventSink != null) {
            EventSink.FireExternalSign(operation, hashAlgorithm, pars, data, signedData);
        }
    }

    protected internal override void ReportCertificateValidation(string serverHost, string serverIP, bool[] accept) {
        if (EventSink != null) {
            EventSink.FireTLSCertValidate(serverHost, serverIP, accept);
        }
    }

    protected internal override void RequestClientCertificate(string host, string issuers) {
        if (EventSink != null) {
            EventSink.FireTLSCertNeeded(host, issuers);
        }
    }

    protected internal override void ReportPskIdentity(string hint, string identity) {
        if (EventSink != null) {
            EventSink.FireTLSPSK(hint, identity);
        }
    }

    protected internal override void ReportSessionInit(string host, bool[] abort) {
        if (EventSink != null) {
            EventSink.FireTLSHandshake(host, abort);
        }
    }

    protected internal override void ReportHandshakeEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
        if (EventSink != null) {
            EventSink.FireTLSEstablished(host, version, ciphersuite, connectionId, abort);
        }
    }

    protected internal override void ReportSessionClosed(string host) {
        if (EventSink != null) {
            EventSink.FireTLSShutdown(host);
        }
    }

    protected internal override void ReportOcspStatus(string host, string status) {
        if (EventSink != null) {
            // The OCSP result is sent as a generic notification whose payload joins host and
            // status with a semicolon, for example host "h" and status "s" give "h;s".
            EventSink.FireNotification("TLSExtensions.CertificateStatus", host + ";" + status);
        }
    }

    /// <summary>
    /// Error handler attached to the HTTPS client. It records where the error came from and how
    /// serious it was before firing Error, so a handler can read ErrorOrigin and ErrorSeverity
    /// through GetConfig while it runs. The description passed on is always empty.
    /// </summary>
    protected internal void OnHttpsError(object sender, int errorCode, bool isFatal, bool isLocal) {
        if (isFatal) {
            ErrorSeverity = 2;
        }
        else {
            ErrorSeverity = 1;
        }
        if (isLocal) {
            ErrorOrigin = 1;
        }
        else {
            ErrorOrigin = 0;
        }
        if (EventSink != null) {
            EventSink.FireError(errorCode, "");
        }
    }

    /// <summary>
    /// Progress handler for the HTTPS client. The cancel flag is wrapped in a one-element array so
    /// the sink can change it, and the array's value is then written back into the ref parameter,
    /// which lets a Progress handler stop the transfer. Without a sink, cancel stays as the library
    /// passed it.
    /// </summary>
    protected internal void OnHttpsProgress(object sender, long total, long current, ref bool cancel) {
        if (EventSink != null) {
            bool[] packed = ValueUtilities.PackBool(cancel);
            EventSink.FireProgress(total, current, packed);
            cancel = ValueUtilities.UnpackBool(packed);
        }
    }

    /// <summary>
    /// Fires OperationError once per entry in a library error list, passing its URL, status, error
    /// and description. A null list, or a list with Count 0, fires nothing.
    /// </summary>
    protected internal void ReportOperationErrors(TElWebDAVErrorList Errors) {
        if (Errors != null) {
            int index;
            // Loop idiom used throughout the class: last starts at Count-1, the body runs only
            // when 0 <= last, and last is then raised to Count so the do-while stops after the
            // final index. With Count 3 the indexes are 0, 1 and 2; with Count 0 the body is
            // skipped.
            var last = Errors.Count - 1;
            index = 0;
            if (index <= last) {
                last++;
                do {
                    if (EventSink != null) {
                        EventSink.FireOperationError(
                                                Errors[index].URL,
                                                Errors[index].Status,
        Errors[index].Error, Errors[index].Description);
                    }

                    index++;
                } while (index != last);
            }
        }
    }

    /// <summary>
    /// Parses one lock from its XML text. The element is parsed into a temporary DOM document, the
    /// lock is built from that element, and the document is released in finally, including when
    /// parsing or loading fails.
    /// </summary>
    protected internal SBWebDAVCommon.TElWebDAVLock StrToLock(string S) {
        TElXMLDOMDocument doc = new TElXMLDOMDocument();
        try {
            TElXMLDOMElement element;
            element = SBXMLUtils.__Global.ParseElementFromXMLString(S, doc);
            return SBWebDAVCommon.TElWebDAVLock.LoadFromXML(element);
        }
        finally {
            object obj = doc;
            ValueUtilities.DisposeAndNull(ref obj);
            doc = (TElXMLDOMDocument)obj;
        }
    }

    /// <summary>
    /// Shared by ListDir (recursive false, depth one) and ListDirRecursive (depth infinity). It
    /// returns the full URLs of the kept entries joined by CRLF with no trailing separator; if both
    /// include flags are false, the result is empty. When a sink exists, each kept entry is also
    /// published as CurrentListEntry and reported through FireListEntry.
    /// </summary>
    protected internal string ListEntries(
                                  string url,
                                  bool recursive,
                                  bool includeFiles,
                                  bool includeDirs) {
        WebDavClientComponent self = this;
        SBWebDAVClient.TElWebDAVObjectList list;
        SBWebDAVClient.TElWebDAVStorageObject entry;
        TSBWebDAVDepth depth;
        string timeText;
        int index;
        string fullUrl;
        string result = "";

        self.EnsureConnected();
        self.ResetOperationState();
        // Resolution happens before the list request, so a relative url is taken from
        // FClient.LastListedURL as it stood before this listing.
        fullUrl = self.ResolveUrl(url);
        list = new SBWebDAVClient.TElWebDAVObjectList();
        try {
            int last;
            try {
                self.RaiseIntercept(
                          0,
                          "WebDAVClient.BeforeListDirectory.WebDAVClient", FClient);
                if (recursive) {
                    depth = TSBWebDAVDepth.wddInfinity;
                }
                else {
                    depth = TSBWebDAVDepth.wddOne;
                }

                FClient.List(fullUrl, list, depth);
                last = list.Count - 1;
                index = 0;
                if (index <= last) {
                    last++;
                    do {
                        entry = list[index];
                        // Collections are dropped unless includeDirs is set, and non-collections
                        // are dropped unless includeFiles is set. For example, includeFiles=true
                        // with includeDirs=false keeps only files.
                        bool skip = (entry.Collection && !includeDirs) || (!entry.Collection && !includeFiles);
                        if (!skip) {
                            // Adds the separator only after the first kept entry, giving "a\r\nb"
                            // rather than a leading or trailing CRLF.
                            if (result.Length > 0) {
                                result += "\r\n";
                            }
                            result += entry.FullURL;
                            if (EventSink != null) {
                                // The single UTC string made from LastModified is used for all
                                // three time arguments of the entry data.
                                timeText = SBDateUtils.__Global.DateTimeToUTCTime(entry.LastModified, false);
                                CurrentListEntry = new WebDavEntryData(entry.DisplayName, timeText, timeText, timeText, entry.ContentType, entry.Collection, entry.ETag, entry.FullURL, entry.ParentURL, entry.ContentLength, entry.SupportsExclusiveLock, entry.SupportsSharedLock, entry.URL);
                                // The entry is released in finally, so it is cleared even if the
                                // ListEntry handler throws; handlers must copy anything they need
                                // from CurrentEntry before returning.
                                try {
                                    EventSink.FireListEntry(CurrentListEntry.GetDisplayName());
                                }
                                finally {
                                    object obj = CurrentListEntry;
                                    ValueUtilities.DisposeAndNull(ref obj);
                                    CurrentListEntry = (WebDavEntryData)obj;
                                }
                            }
                        }

                        index++;
                    } while (index != last);
                }
            }

            catch (System.Exception ex) {
                StreamUtils.ThrowWithMessage(ex, "Failed to enumerate directory");
            }
        }
        finally {
            object obj = list;
            ValueUtilities.DisposeAndNull(ref obj);
            list = (TElWebDAVObjectList)obj;
        }

        return result;
    }

    /// <summary>
    /// Converts LockDepth: 0 is depth zero, 1 is depth one and 2 is infinity. Any other value leads
    /// to ThrowWithCode with code 0x100001; result is preset on that path because C# requires it to
    /// be assigned before the return.
    /// </summary>
    protected internal TSBWebDAVDepth IntToDepth(int Value) {
        TSBWebDAVDepth result;
        if (Value == 0) {
            result = TSBWebDAVDepth.wddZero;
        }
        else if (Value == 1) {
            result = TSBWebDAVDepth.wddOne;
        }
        else if (Value == 2) {
            result = TSBWebDAVDepth.wddInfinity;
        }
        else {
            result = TSBWebDAVDepth.wddZero;
            ValueUtilities.ThrowWithCode(0x100001, "Invalid value");
        }

        return result;
    }

    /// <summary>
    /// Converts LockScope: 0 is exclusive and 1 is shared. Other values lead to ThrowWithCode, with
    /// result preset to exclusive so it is definitely assigned.
    /// </summary>
    protected internal TSBWebDAVLockScope IntToLockScope(int Value) {
        TSBWebDAVLockScope result;
        if (Value == 0) {
            result = TSBWebDAVLockScope.wlsExclusive;
        }
        else if (Value == 1) {
            result = TSBWebDAVLockScope.wlsShared;
        }
        else {
            result = TSBWebDAVLockScope.wlsExclusive;
            ValueUtilities.ThrowWithCode(0x100001, "Invalid value");
        }

        return result;
    }

    /// <summary>
    /// Serializes properties one per line as &lt;ns&gt;, &lt;name&gt;, &lt;value&gt; and
    /// &lt;status&gt; elements, each line ending in CRLF, including the last. StrToPropertyLists
    /// reads the ns, name and value parts of this same format back and ignores status.
    /// </summary>
    protected internal string PropertiesToStr(TElWebDAVPropertyInfoList List) {
        int index;
        string result = ValueUtilities.Empty();
        var last = List.Count - 1;
        index = 0;
        if (index <= last) {
            last++;
            do {
                result += ValueUtilities.FormatString(
                                  "<ns>{0}</ns><name>{1}</name><value>{2}</value><status>{3}</status>", new object[] {List[index].NS, List[
                                          index].Name, List[index].Value, List[index].Status}) + "\r\n";
                index++;
            } while (index != last);

        }

        return result;
    }

    /// <summary>
    /// Parses property text into a single new list; passing null for Remove sends lines marked for
    /// removal into this list as well. The caller owns the returned list.
    /// </summary>
    protected internal TElWebDAVPropertyInfoList StrToProperties(string Props) {
        WebDavClientComponent self = this;
        TElWebDAVPropertyInfoList list = new TElWebDAVPropertyInfoList();
        self.StrToPropertyLists(Props, list, null);
        return list;
    }

    /// <summary>
    /// Parses one property per line. A line that begins with "-" is a removal, and that marker is
    /// cut off before parsing. The rest is wrapped in &lt;prop&gt;...&lt;/prop&gt; and its ns, name
    /// and value child elements are read, each falling back to empty when missing. For example,
    /// "-&lt;ns&gt;DAV:&lt;/ns&gt;&lt;name&gt;x&lt;/name&gt;" goes to Remove as property x in
    /// namespace "DAV:" with an empty value.
    /// </summary>
    protected internal void StrToPropertyLists(
                                               string Props,
                                               TElWebDAVPropertyInfoList Change,
                                               TElWebDAVPropertyInfoList Remove) {
        TElWebDAVPropertyInfo info;
        TElXMLDOMDocument doc;
        TElXMLDOMElement root, child;
        TElStringList lines = new TElStringList();
        doc = new TElXMLDOMDocument();
        try {
            lines.Text = Props;
            string line, ns, name, value;
            bool isRemove;
            int index;
            var last = lines.Count - 1;
            index = 0;
            if (index <= last) {
                last++;
                do {
                    line = lines[index];
                    // A removal is recognised only when "-" is found at the position Zero()
                    // returns, so a dash anywhere else in the line does not count.
                    isRemove = ValueUtilities.IndexOfOrdinal(line, new string('-', 1)) == ValueUtilities.Zero();
                    if (isRemove) {
                        line = ValueUtilities.SubstringFrom(line, ValueUtilities.Zero() + 1);
                    }

                    root = SBXMLUtils.__Global.ParseElementFromXMLString("<prop>" + line + "</prop>", doc);
                    child = SBXMLUtils.__Global.FindChildElementByLocalName(root, "ns");
                    if (child != null) {
                        ns = child.TextContent;
                    }
                    else {
                        ns = ValueUtilities.Empty();
                    }
                    child = SBXMLUtils.__Global.FindChildElementByLocalName(root, "name");
                    if (child != null) {
                        name = child.TextContent;
                    }
                    else {
                        name = ValueUtilities.Empty();
                    }
                    child = SBXMLUtils.__Global.FindChildElementByLocalName(root, "value");
                    if (child != null) {
                        value = child.TextContent;
                    }
                    else {
                        value = ValueUtilities.Empty();
                    }

                    // A named property must have a namespace, so a line with a name but an empty
                    // ns is rejected with code 0x100001. A line with neither passes this check and
                    // is still added.
                    if (!SBStrUtils.__Global.StringIsEmpty(name) && SBStrUtils.__Global.StringIsEmpty(ns)) {
                        ValueUtilities.ThrowWithCode(0x100001, "Wrong input data format");
                    }
                    info = new TElWebDAVPropertyInfo(ns, name, value);
                    // When no Remove list was supplied, removal lines fall through to Change.
                    if (isRemove && Remove != null) {
                        Remove.Add(info);
                    }
                    else {
                        Change.Add(info);
                    }
                    index++;
                } while (index != last);
            }

        }
        finally {
            object obj = doc;
            ValueUtilities.DisposeAndNull(ref obj);
            doc = (TElXMLDOMDocument)obj;
            obj = lines;
            ValueUtilities.DisposeAndNull(ref obj);
            lines = (TElStringList)obj;
        }

    }

    /// <summary>
    /// Handles PROPFIND. Empty props text asks the server for all properties; otherwise the listed
    /// names are parsed and only those are read. The return value is the PropertiesToStr text,
    /// which is built before finally releases the list.
    /// </summary>
    protected internal string FindProperties(string url, string props) {
        WebDavClientComponent self = this;
        TElWebDAVPropertyInfoList list = default;
        string fullUrl;

        fullUrl = self.ResolveUrl(url);
        try {
            if (SBStrUtils.__Global.StringIsEmpty(props)) {
                list = new TElWebDAVPropertyInfoList();
                FClient.ReadAllProperties(fullUrl, list);
            }
            else {
                list = self.StrToProperties(props);
                FClient.ReadProperties(fullUrl, list);
            }

            return self.PropertiesToStr(list);
        }
        finally {
            object obj = list;
            ValueUtilities.DisposeAndNull(ref obj);
            list = (TElWebDAVPropertyInfoList)obj;
        }
    }

    /// <summary>
    /// Handles PROPPATCH. The text is split into changes and removals, which are sent in one
    /// ChangeProperties call together with the current locks. The string returned is the empty
    /// initial value, and both lists are released in finally.
    /// </summary>
    protected internal string PatchProperties(string url, string props) {
        WebDavClientComponent self = this;
        TElWebDAVPropertyInfoList change, remove;
        string fullUrl;
        string result = ValueUtilities.Empty();
        fullUrl = self.ResolveUrl(url);
        change = new TElWebDAVPropertyInfoList();
        remove = new TElWebDAVPropertyInfoList();
        try {
            self.StrToPropertyLists(props, change, remove);
            FClient.ChangeProperties(fullUrl, change, remove, FCurrentLocks);
        }
        finally {
            object obj = change;
            ValueUtilities.DisposeAndNull(ref obj);
            change = (TElWebDAVPropertyInfoList)obj;
            obj = remove;
            ValueUtilities.DisposeAndNull(ref obj);
            remove = (TElWebDAVPropertyInfoList)obj;
        }

        return result;
    }

    protected internal string ResolveUrl(string url) {
        string result;
        if (ValueUtilities.IndexOfOrdinal(url, "://") > ValueUtilities.Zero()) {
            result = url;
        }
        else if (SBStrUtils.__Global.StringEndsWith(FClient.LastListedURL, "/") && SBStrUtils.__Global.StringStartsWith(url, new string('/', 1))) {
            result = FClient.LastListedURL + ValueUtilities.SubstringFrom(url, ValueUtilities.Zero() + 1);
        }
        else if (FClient.LastListedURL != null && FClient.LastListedURL.Length > 0 && url != null && url.Length > 0 && !SBStrUtils.__Global.StringEndsWith(FClient.LastListedURL, new string('/', 1)) && !SBStrUtils.__Global.StringStartsWith(url, new string('/', 1))) {
            result = FClient.LastListedURL + "/" + url;
        }
        else {
            result = FClient.LastListedURL + url;
        }

        return result;
    }

    /// <summary>
    /// Copies the tunnel response headers and body into ProtocolState only when proxyType is 3,
    /// then loads the connection details of the HTTPS client into HandshakeData.
    /// </summary>
    protected internal void SyncWebTunnelInfo() {
        if (ProtocolState.proxyType == 3) {
            ProtocolState.responseHeaders = FHTTPSClient.WebTunnelResponseHeaders.Text;
            ProtocolState.responseBody = FHTTPSClient.WebTunnelResponseBody;
        }

        HandshakeData.Load(FHTTPSClient.ConnectionInfo);
    }

    /// <summary>
    /// Credentials are stored on the transport's request parameters, so they apply to every request
    /// FClient makes after they are set.
    /// </summary>
    public string GetUsername() {
        string result = this.FClient.HTTPSWebDAVClient.RequestParameters.Username;
        return result;
    }

    public void SetUsername(string value) {
        this.FClient.HTTPSWebDAVClient.RequestParameters.Username = value;
    }

    public string GetPassword() {
        string result = this.FClient.HTTPSWebDAVClient.RequestParameters.Password;
        return result;
    }

    public void SetPassword(string value) {
        this.FClient.HTTPSWebDAVClient.RequestParameters.Password = value;
    }

    /// <summary>
    /// The owner value is stored on FClient, and Lock sends FClient.Owner with each lock request.
    /// </summary>
    public string GetOwner() {
        string result = this.FClient.Owner;
        return result;
    }

    public void SetOwner(string value) {
        this.FClient.Owner = value;
    }

    /// <summary>
    /// BaseURL has no setter here; Connect assigns it.
    /// </summary>
    public string GetBaseUrl() {
        string result = this.FClient.BaseURL;
        return result;
    }

    public int GetLockScope() {
        int result = this.LockScope;
        return result;
    }

    public void SetLockScope(int value) {
        this.LockScope = value;
    }

    public int GetLockDepth() {
        int result = this.LockDepth;
        return result;
    }

    public void SetLockDepth(int value) {
        this.LockDepth = value;
    }

    public int GetLockTimeout() {
        int result = this.LockTimeout;
        return result;
    }

    public void SetLockTimeout(int value) {
        this.LockTimeout = value;
    }

    /// <summary>
    /// Returns one lock XML per line, joined by CRLF with no trailing separator. With no lock list
    /// it returns an empty string, and the output can be passed back to SetLockStrings.
    /// </summary>
    public string GetLockStrings() {
        var builder = new System.Text.StringBuilder();
        string lockXml;
        int index;
        if (FCurrentLocks == null) {
            return builder.ToString();
        }

        var last = FCurrentLocks.Count - 1;
        index = 0;
        if (index <= last) {
            last++;
            do {
                lockXml = FCurrentLocks[index].ToXML(true, "", true, FClient.AllowHashSignInURL);
                builder.Append(lockXml);
                // The separator is skipped after the last lock, so two locks give "x1\r\nx2".
                if (index < FCurrentLocks.Count - 1) {
                    builder.Append("\r\n");
                }

                index++;
            } while (index != last);
        }
        return builder.ToString();
    }

    /// <summary>
    /// Replaces the lock list. The old list is released first, so empty or null text leaves no
    /// locks. Otherwise a new list is created and each line is parsed with StrToLock; a parse
    /// failure stops the loop and keeps the locks parsed before it.
    /// </summary>
    public void SetLockStrings(string value) {
        WebDavClientComponent self = this;
        SBStringList.TElStringList lines;
        SBWebDAVCommon.TElWebDAVLock lockItem;
        int index;
        object obj = FCurrentLocks;
        ValueUtilities.DisposeAndNull(ref obj);
        this.FCurrentLocks = (TElWebDAVLockList)obj;
        if (ValueUtilities.IsNullOrEmptyString(value)) {
            return;
        }

        lines = new TElStringList(value);
        try {
            // If the text produces no lines, the method returns before a new list is created, so
            // FCurrentLocks keeps whatever DisposeAndNull left.
            if (lines.Count == 0) {
                return;
            }
            this.FCurrentLocks = new TElWebDAVLockList();
            var last = lines.Count - 1;
            index = 0;
            if (index <= last) {
                last++;
                do {
                    lockItem = self.StrToLock(lines[index]);
                    FCurrentLocks.Add(lockItem);
                    index++;
                } while (index != last);
            }
        }
        finally {
            obj = lines;
            ValueUtilities.DisposeAndNull(ref obj);
            lines = (TElStringList)obj;
        }
    }

    public WebDavEntryData GetCurrentListEntry() {
        WebDavEntryData result = this.CurrentListEntry;
        return result;
    }

    public bool IsHttpsActive() {
        bool result = FClient.HTTPSWebDAVClient.Active;
        return result;
    }

    public bool GetEncodeUrl() {
        bool result = this.FClient.EncodeURL;
        return result;
    }

    public void SetEncodeUrl(bool value) {
        this.FClient.EncodeURL = value;
    }

    public bool GetMoveToRename() {
        bool result = this.MoveToRename;
        return result;
    }

    public void SetMoveToRename(bool value) {
        this.MoveToRename = value;
    }

    public bool GetOverwriteOnCopy() {
        bool result = this.OverwriteOnCopy;
        return result;
    }

    public void SetOverwriteOnCopy(bool value) {
        this.OverwriteOnCopy = value;
    }

    public bool GetOverwriteOnMove() {
        bool result = this.OverwriteOnMove;
        return result;
    }

    public void SetOverwriteOnMove(bool value) {
        this.OverwriteOnMove = value;
    }

    /// <summary>
    /// Packs the auth options into bits: 1 is always set, 2 is digest, 4 is NTLM, 8 is Kerberos and
    /// 16 is OAuth2. With digest and Kerberos enabled the value is 1|2|8 = 11.
    /// </summary>
    public int GetAuthFlags() {
        int result = 1;
        if (FClient.HTTPSWebDAVClient.UseDigestAuth) {
            result = result | 2;
        }
        if (FClient.HTTPSWebDAVClient.UseNTLMAuth) {
            result = result | 4;
        }
        if (FClient.HTTPSWebDAVClient.UseKerberosAuth) {
            result = result | 8;
        }
        if (FClient.HTTPSWebDAVClient.UseOAuth2) {
            result = result | 16;
        }

        return result;
    }

    /// <summary>
    /// Each option is set from its own bit, so SetAuthFlags(6) turns digest and NTLM on and
    /// Kerberos and OAuth2 off. Bit 1 has no setting to change and is ignored.
    /// </summary>
    public void SetAuthFlags(int value) {
        FClient.HTTPSWebDAVClient.UseDigestAuth = (value & 2) == 2;
        FClient.HTTPSWebDAVClient.UseNTLMAuth = (value & 4) == 4;
        FClient.HTTPSWebDAVClient.UseKerberosAuth = (value & 8) == 8;
        FClient.HTTPSWebDAVClient.UseOAuth2 = (value & 16) == 16;
    }

    /// <summary>
    /// Component-specific configuration keys are matched ignoring case and formatted by the
    /// factory's converter; any other key is passed to the base class.
    /// </summary>
    protected internal override string GetConfig(string name) {
        string result;

        if (ValueUtilities.EqualsIgnoreCase(name, "ErrorOrigin")) {
            result = GetConverter().FormatLong(this.ErrorOrigin);
        }
        else if (ValueUtilities.EqualsIgnoreCase(name, "ErrorSeverity")) {
            result = GetConverter().FormatLong(this.ErrorSeverity);
        }
        else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath")) {
            result = GetConverter().FormatString(this.TempPath);
        }
        else if (ValueUtilities.EqualsIgnoreCase(name, "MoveToRename")) {
            result = GetConverter().FormatBool(this.MoveToRename);
        }
        else if (ValueUtilities.EqualsIgnoreCase(name, "OverwriteOnCopy")) {
            result = GetConverter().FormatBool(this.OverwriteOnCopy);
        }
        else if (ValueUtilities.EqualsIgnoreCase(name, "OverwriteOnMove")) {
            result = GetConverter().FormatBool(this.OverwriteOnMove);
        }
        else if (ValueUtilities.EqualsIgnoreCase(name, "UseOptionsForExistenceCheck")) {
            result = GetConverter().FormatBool(this.FClient.UseOptionsForExistenceCheck);
        }
        else {
            result = base.GetConfig(name);
        }
        return result;
    }

    /// <summary>
    /// Mirror of GetConfig. The overwrite flags and UseOptionsForExistenceCheck are parsed with
    /// false as the fallback, while MoveToRename and the error fields use the plain parsers.
    /// Unknown keys go to the base class.
    /// </summary>
    protected internal override void SetConfig(string name, string value) {
        if (ValueUtilities.EqualsIgnoreCase(name, "ErrorOrigin")) {
            this.ErrorOrigin = GetConverter().ParseIntValue(value);
        }
        else if (ValueUtilities.EqualsIgnoreCase(name, "ErrorSeverity")) {
            this.ErrorSeverity = GetConverter().ParseIntValue(value);
        }
        else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath")) {
            this.TempPath = GetConverter().FormatRaw(value);
        }
        else if (ValueUtilities.EqualsIgnoreCase(name, "MoveToRename")) {
            this.MoveToRename = GetConverter().ParseBoolValue(value);
        }
        else if (ValueUtilities.EqualsIgnoreCase(name, "OverwriteOnCopy")) {
            this.OverwriteOnCopy = GetConverter().ParseBoolValueOr(value, false);
        }
        else if (ValueUtilities.EqualsIgnoreCase(name, "OverwriteOnMove")) {
            this.OverwriteOnMove = GetConverter().ParseBoolValueOr(value, false);
        }
        else if (ValueUtilities.EqualsIgnoreCase(name, "UseOptionsForExistenceCheck")) {
            this.FClient.UseOptionsForExistenceCheck = GetConverter().ParseBoolValueOr(value, false);
        }
        else {
            base.SetConfig(name, value);
        }
    }

    /// <summary>
    /// The base state is cleared first and the clients are then rebuilt, which also restores the
    /// option defaults set in InitializeClients.
    /// </summary>
    protected internal override void ClearState() {
        WebDavClientComponent task = this;
        base.ClearState();
        task.InitializeClients();
    }

    /// <summary>
    /// The owner becomes the event sink only when it implements IFileListEvents; otherwise every
    /// notification is skipped. Both client fields are nulled before InitializeClients runs, so it
    /// creates fresh clients without disposing anything.
    /// </summary>
    public WebDavClientComponent(object owner, object parameter) : base(owner, parameter) {
        WebDavClientComponent self = this;
        if (owner is IFileListEvents) {
            this.EventSink = (IFileListEvents)owner;
        }

        FHTTPSClient = null;
        FClient = null;

        self.InitializeClients();
    }

    /// <summary>
    /// Releases the WebDAV client before its transport, then the lock list, and finally the
    /// base-class resources.
    /// </summary>
    public override void DisposeManaged() {
        object obj = FClient;
        ValueUtilities.DisposeAndNull(ref obj);
        this.FClient = (SBWebDAVClient.TElWebDAVClient)obj;
        obj = FHTTPSClient;
        ValueUtilities.DisposeAndNull(ref obj);
        this.FHTTPSClient = (SBHTTPSWebDAVClient.TElHTTPSWebDAVClient)obj;
        obj = FCurrentLocks;
        ValueUtilities.DisposeAndNull(ref obj);
        this.FCurrentLocks = (TElWebDAVLockList)obj;
        base.DisposeManaged();
    }

    /// <summary>
    /// Registration goes through RegisterInstance with this class's factory singleton.
    /// </summary>
    public static void RegisterClass() {
        RegisterInstance(ComponentFactory.Instance80);
    }

    public static void UnregisterClass() {
        UnregisterInstance(ComponentFactory.Instance80);
    }

    /// <summary>
    /// Requires a non-empty URL and an inactive transport. TLS and store settings are applied to
    /// the HTTPS client before BaseURL is assigned, because that assignment starts the connection
    /// attempt, inside the intercepted try block.
    /// </summary>
    [MethodInfoAttribute("Connect")]
    public void Connect(string url) {
        WebDavClientComponent self = this;
        if (ValueUtilities.IsNullOrEmptyString(url)) {
            ValueUtilities.ThrowWithCode(0x100001, "The URL is empty");
        }
        if (FHTTPSClient.Active) {
            ValueUtilities.ThrowWithCode(0x100003, "The component is already connected");
        }
        self.ApplyHTTPClientSettings(FHTTPSClient);
        self.CopyStoresToNative();
        try {
            self.RaiseIntercept(0, "WebDAVClient.BeforeOpenConnection.WebDAVClient", FClient);
            FClient.BaseURL = url;
            // After BaseURL is set, tunnel and handshake details are copied and certificates
            // received during the connection are cleared.
            self.SyncWebTunnelInfo();
            self.ReceivedStore.Clear();
        }
        catch (System.Exception ex) {
            StreamUtils.ThrowWithMessage(ex, "Connection failed");
        }
        finally {
            // Runs even when the connection fails, so with proxyType 3 the tunnel response headers
            // and body are still copied to ProtocolState.
            if (ProtocolState.proxyType == 3) {
                ProtocolState.responseHeaders = FHTTPSClient.WebTunnelResponseHeaders.Text;
                ProtocolState.responseBody = FHTTPSClient.WebTunnelResponseBody;
            }
        }
    }

    /// <summary>
    /// Returns at once when the transport is not active, but the finally block still clears the
    /// native stores in that case. The pending request is cancelled before the connection is
    /// closed.
    /// </summary>
    [MethodInfoAttribute("Disconnect")]
    public void Disconnect() {
        WebDavClientComponent self = this;
        try {
            if (!FHTTPSClient.Active) {
                return;
            }
            try {
                FClient.CancelRequest();
                FHTTPSClient.Close(true);
            }
            catch (System.Exception ex) {
                StreamUtils.ThrowWithMessage(ex, "Disconnect failed");
            }
        }

        finally {
            self.ClearNativeStores();
        }
    }

    /// <summary>
    /// Uploads a local file to the resolved URL, sending the current locks. Per-resource errors are
    /// reported as OperationError events, while an exception from the library is rethrown as
    /// "Failed to upload the file".
    /// </summary>
    [MethodInfoAttribute("UploadFile")]
    public void UploadFile(string localFile, string url) {
        WebDavClientComponent self = this;
        SBWebDAVClient.TElWebDAVErrorList errors;
        string fullUrl;
        if (ValueUtilities.IsNullOrEmptyString(localFile)) {
            ValueUtilities.ThrowWithCode(0x100001, "Local filename is empty");
        }
        if (ValueUtilities.IsNullOrEmptyString(url)) {
            ValueUtilities.ThrowWithCode(0x100001, "The URL is empty");
        }
        fullUrl = self.ResolveUrl(url);
        self.EnsureConnected();
        self.ResetOperationState();
        try {
            self.RaiseIntercept(
                      0,
                      "WebDAVClient.BeforeUploadFile.WebDAVClient", FClient);
            errors = new SBWebDAVClient.TElWebDAVErrorList();
            try {
                FClient.UploadFile(localFile, fullUrl, FCurrentLocks, errors);
                self.ReportOperationErrors(errors);
            }
            finally {
                object obj = errors;
                ValueUtilities.DisposeAndNull(ref obj);
                errors = (TElWebDAVErrorList)obj;
            }
        }

        catch (System.Exception ex) {
            StreamUtils.ThrowWithMessage(ex, "Failed to upload the file");
        }
    }

    /// <summary>
    /// Like UploadFile but reads from a stream, passing overwrite mode and -1L to the library. A
    /// null stream is rejected before the connection check.
    /// </summary>
    [MethodInfoAttribute("UploadStream")]
    public void UploadStream(System.IO.Stream stream, string url) {
        WebDavClientComponent self = this;
        SBWebDAVClient.TElWebDAVErrorList errors;
        string fullUrl;
        if (stream == null) {
            ValueUtilities.ThrowWithCode(0x100001, "No local stream has been provided");
        }
        if (ValueUtilities.IsNullOrEmptyString(url)) {
            ValueUtilities.ThrowWithCode(0x100001, "The URL is empty");
        }
        self.EnsureConnected();
        self.ResetOperationState();
        fullUrl = self.ResolveUrl(url);
        try {
            self.RaiseIntercept(
                      0,
                      "WebDAVClient.BeforeUploadStream.WebDAVClient", FClient);
            errors = new SBWebDAVClient.TElWebDAVErrorList();
            try {
                FClient.UploadStream(
                                     stream,
                                     fullUrl,
                                     TSBFileTransferMode.ftmOverwrite,
                                     -1L,
                                     FCurrentLocks,
                                     errors);
                self.ReportOperationErrors(errors);
            }
            finally {
                object obj = errors;
                ValueUtilities.DisposeAndNull(ref obj);
                errors = (TElWebDAVErrorList)obj;
            }
        }

        catch (System.Exception ex) {
            StreamUtils.ThrowWithMessage(ex, "Failed to upload the file");
        }
    }

    /// <summary>
    /// Downloads the resolved URL into a local file. This call takes no error list and no locks, so
    /// failures arrive only as exceptions, rethrown with "Failed to download the file".
    /// </summary>
    [MethodInfoAttribute("DownloadFile")]
    public void DownloadFile(string url, string localFile) {
        WebDavClientComponent self = this;
        string fullUrl;
        if (ValueUtilities.IsNullOrEmptyString(localFile)) {
            ValueUtilities.ThrowWithCode(0x100001, "Local filename is empty");
        }
        if (ValueUtilities.IsNullOrEmptyString(url)) {
            ValueUtilities.ThrowWithCode(0x100001, "The URL is empty");
        }
        self.EnsureConnected();
        self.ResetOperationState();
        fullUrl = self.ResolveUrl(url);
        try {
            self.RaiseIntercept(
                      0,
                      "WebDAVClient.BeforeDownloadFile.WebDAVClient", FClient);
            FClient.DownloadFile(fullUrl, localFile);
        }

        catch (System.Exception ex) {
            StreamUtils.ThrowWithMessage(ex, "Failed to download the file");
        }
    }

    /// <summary>
    /// Stream version of DownloadFile. It raises the same BeforeDownloadFile intercept name and
    /// passes overwrite mode and -1L to the library.
    /// </summary>
    [MethodInfoAttribute("DownloadStream")]
    public void DownloadStream(string url, System.IO.Stream stream) {
        WebDavClientComponent self = this;
        string fullUrl;
        if (stream == null) {
            ValueUtilities.ThrowWithCode(0x100001, "No local stream has been provided");
        }
        if (ValueUtilities.IsNullOrEmptyString(url)) {
            ValueUtilities.ThrowWithCode(0x100001, "The URL is empty");
        }
        self.EnsureConnected();
        self.ResetOperationState();
        fullUrl = self.ResolveUrl(url);
        try {
            self.RaiseIntercept(
                      0,
                      "WebDAVClient.BeforeDownloadFile.WebDAVClient", FClient);
            FClient.DownloadStream(fullUrl, stream, TSBFileTransferMode.ftmOverwrite, -1L);
        }

        catch (System.Exception ex) {
            StreamUtils.ThrowWithMessage(ex, "Failed to download the file");
        }
    }

    /// <summary>
    /// DeleteFile and DeleteDir both call DeleteObject with the current locks. They differ only in
    /// the intercept name, and each reports per-resource errors through OperationError.
    /// </summary>
    [MethodInfoAttribute("DeleteFile")]
    public void DeleteFile(string url) {
        WebDavClientComponent self = this;
        SBWebDAVClient.TElWebDAVErrorList errors;
        string fullUrl;
        if (ValueUtilities.IsNullOrEmptyString(url)) {
            ValueUtilities.ThrowWithCode(0x100001, "The URL is empty");
        }
        self.EnsureConnected();
        self.ResetOperationState();
        fullUrl = self.ResolveUrl(url);
        try {
            self.RaiseIntercept(
                      0,
                      "WebDAVClient.BeforeDeleteFile.WebDAVClient", FClient);
            errors = new SBWebDAVClient.TElWebDAVErrorList();
            try {
                FClient.DeleteObject(fullUrl, FCurrentLocks, errors);
                self.ReportOperationErrors(errors);
            }

            finally {
                object obj = errors;
                ValueUtilities.DisposeAndNull(ref obj);
                errors = (TElWebDAVErrorList)obj;
            }
        }
        catch (System.Exception ex) {
            StreamUtils.ThrowWithMessage(ex, "Operation failed");
        }
    }

    [MethodInfoAttribute("DeleteDir")]
    public void DeleteDir(string url) {
        WebDavClientComponent self = this;
        SBWebDAVClient.TElWebDAVErrorList errors;
        string fullUrl;

        if (ValueUtilities.IsNullOrEmptyString(url)) {
            ValueUtilities.ThrowWithCode(0x100001, "The URL is empty");
        }
        self.EnsureConnected();
        self.ResetOperationState();
        fullUrl = self.ResolveUrl(url);
        try {
            self.RaiseIntercept(
                      0,
                      "WebDAVClient.BeforeDeleteDir.WebDAVClient", FClient);
            errors = new SBWebDAVClient.TElWebDAVErrorList();
            try {
                FClient.DeleteObject(fullUrl, FCurrentLocks, errors);
                self.ReportOperationErrors(errors);
            }

            finally {
                object obj = errors;
                ValueUtilities.DisposeAndNull(ref obj);
                errors = (TElWebDAVErrorList)obj;
            }
        }

        catch (System.Exception ex) {
            StreamUtils.ThrowWithMessage(ex, "Operation failed");
        }
    }

    /// <summary>
    /// Returns what DirectoryExists reports for the resolved URL. The false in the catch block only
    /// satisfies definite assignment before the exception is rethrown.
    /// </summary>
    [MethodInfoAttribute("DirExists")]
    public bool DirExists(string url) {
        WebDavClientComponent self = this;
        string fullUrl;

        if (ValueUtilities.IsNullOrEmptyString(url)) {
            ValueUtilities.ThrowWithCode(0x100001, "The URL is empty");
        }
        self.EnsureConnected();
        self.ResetOperationState();
        fullUrl = self.ResolveUrl(url);
        bool result;
        try {
            self.RaiseIntercept(
                      0,
                      "WebDAVClient.BeforeDirExists.WebDAVClient", FClient);
            result = FClient.DirectoryExists(fullUrl);
        }
        catch (System.Exception ex) {
            result = false;
            StreamUtils.ThrowWithMessage(ex, "Operation failed");
        }
        return result;
    }

    [MethodInfoAttribute("FileExists")]
    public bool FileExists(string url) {
        WebDavClientComponent self = this;
        string fullUrl;

        if (ValueUtilities.IsNullOrEmptyString(url)) {
            ValueUtilities.ThrowWithCode(0x100001, "The URL is empty");
        }
        self.EnsureConnected();
        self.ResetOperationState();
        fullUrl = self.ResolveUrl(url);
        bool result;
        try {
            self.RaiseIntercept(
                      0,
                      "WebDAVClient.BeforeFileExists.WebDAVClient", FClient);
            result = FClient.FileExists(fullUrl);
        }
        catch (System.Exception ex) {
            result = false;
            StreamUtils.ThrowWithMessage(ex, "Operation failed");
        }
        return result;
    }

    /// <summary>
    /// Returns the library's size for the resolved URL. The -1 in catch exists only for definite
    /// assignment before rethrowing.
    /// </summary>
    [MethodInfoAttribute("GetFileSize")]
    public long GetFileSize(string url) {
        WebDavClientComponent self = this;
        string fullUrl;
        if (ValueUtilities.IsNullOrEmptyString(url)) {
            ValueUtilities.ThrowWithCode(0x100001, "The URL is empty");
        }
        self.EnsureConnected();
        self.ResetOperationState();
        fullUrl = self.ResolveUrl(url);

        long result;
        try {
            self.RaiseIntercept(
                      0,
                      "WebDAVClient.BeforeGetFileSize.WebDAVClient", FClient);
            result = FClient.GetFileSize(fullUrl);
        }
        catch (System.Exception ex) {
            result = -1;
            StreamUtils.ThrowWithMessage(ex, "Operation failed");
        }
        return result;
    }

    /// <summary>
    /// Lists only the immediate children of url; see ListEntries for the filtering and the
    /// CRLF-joined result.
    /// </summary>
    [MethodInfoAttribute("ListDir")]
    public string ListDir(
                       string url,
                       bool includeFiles,
                       bool includeDirs) {
        WebDavClientComponent self = this;
        string result = self.ListEntries(url, false, includeFiles, includeDirs);
        return result;
    }

    /// <summary>
    /// Same as ListDir but lists the whole tree below url at infinite depth.
    /// </summary>
    [MethodInfoAttribute("ListDirRecursive")]
    public string ListDirRecursive(
                      string url,
                      bool includeFiles,
                      bool includeDirs) {
        WebDavClientComponent self = this;
        string result = self.ListEntries(url, true, includeFiles, includeDirs);
        return result;
    }

    /// <summary>
    /// Creates a collection at the resolved URL, sending the current locks.
    /// </summary>
    [MethodInfoAttribute("MakeDir")]
    public void MakeDir(string url) {
        WebDavClientComponent self = this;
        string fullUrl;
        if (ValueUtilities.IsNullOrEmptyString(url)) {
            ValueUtilities.ThrowWithCode(0x100001, "The URL is empty");
        }
        self.EnsureConnected();
        self.ResetOperationState();
        fullUrl = self.ResolveUrl(url);
        try {
            self.RaiseIntercept(
                      0,
                      "WebDAVClient.BeforeMakeDir.WebDAVClient", FClient);
            FClient.CreateCollection(fullUrl, FCurrentLocks);
        }
        catch (System.Exception ex) {
            StreamUtils.ThrowWithMessage(ex, "Operation failed");
        }
    }

    /// <summary>
    /// Renames through FClient.Rename, passing the MoveToRename flag and the current locks. Only
    /// the source goes through ResolveUrl, and destUrl is passed as given.
    /// </summary>
    [MethodInfoAttribute("Rename")]
    public void Rename(string sourceUrl, string destUrl) {
        WebDavClientComponent self = this;
        string fullSourceUrl;
        if (ValueUtilities.IsNullOrEmptyString(sourceUrl)) {
            ValueUtilities.ThrowWithCode(0x100001, "The source URL is empty");
        }
        if (ValueUtilities.IsNullOrEmptyString(destUrl)) {
            ValueUtilities.ThrowWithCode(0x100001, "The destination URL is not set");
        }
        self.ResetOperationState();
        fullSourceUrl = self.ResolveUrl(sourceUrl);
        try {
            self.RaiseIntercept(
                      0,
                      "WebDAVClient.BeforeRenameFile.WebDAVClient", FClient);
            FClient.Rename(fullSourceUrl, destUrl, MoveToRename, FCurrentLocks);
        }
        catch (System.Exception ex) {
            StreamUtils.ThrowWithMessage(ex, "Operation failed");
        }
    }

    /// <summary>
    /// Copies between two resolved URLs and lets OverwriteOnCopy decide whether an existing target
    /// may be replaced. Per-resource failures are reported through OperationError.
    /// </summary>
    [MethodInfoAttribute("Copy")]
    public void Copy(string sourceUrl, string destUrl) {
        WebDavClientComponent self = this;
        SBWebDAVClient.TElWebDAVErrorList errors;
        string fullSourceUrl, fullDestUrl;

        if (ValueUtilities.IsNullOrEmptyString(sourceUrl)) {
            ValueUtilities.ThrowWithCode(0x100001, "The source URL is empty");
        }
        if (ValueUtilities.IsNullOrEmptyString(destUrl)) {
            ValueUtilities.ThrowWithCode(0x100001, "The destination URL is not set");
        }
        self.ResetOperationState();
        fullSourceUrl = self.ResolveUrl(sourceUrl);
        fullDestUrl = self.ResolveUrl(destUrl);
        try {
            self.RaiseIntercept(
                      0,
                      "WebDAVClient.BeforeRenameFile.WebDAVClient", FClient);
            errors = new SBWebDAVClient.TElWebDAVErrorList();
            try {
                FClient.CopyObject(fullSourceUrl, fullDestUrl, OverwriteOnCopy, FCurrentLocks, errors);
                self.ReportOperationErrors(errors);
            }

            finally {
                object obj = errors;
                ValueUtilities.DisposeAndNull(ref obj);
                errors = (TElWebDAVErrorList)obj;
            }
        }

        catch (System.Exception ex) {
            StreamUtils.ThrowWithMessage(ex, "Operation failed");
        }
    }

    /// <summary>
    /// Moves between two resolved URLs, with OverwriteOnMove deciding about an existing target.
    /// Unlike Copy, it checks the connection first.
    /// </summary>
    [MethodInfoAttribute("Move")]
    public void Move(string sourceUrl, string destUrl) {
        WebDavClientComponent self = this;
        SBWebDAVClient.TElWebDAVErrorList errors;
        string fullSourceUrl, fullDestUrl;

        if (ValueUtilities.IsNullOrEmptyString(sourceUrl)) {
            ValueUtilities.ThrowWithCode(0x100001, "The source URL is empty");
        }
        if (ValueUtilities.IsNullOrEmptyString(destUrl)) {
            ValueUtilities.ThrowWithCode(0x100001, "The destination URL is not set");
        }
        self.EnsureConnected();
        self.ResetOperationState();
        fullSourceUrl = self.ResolveUrl(sourceUrl);
        fullDestUrl = self.ResolveUrl(destUrl);
        try {
            self.RaiseIntercept(
                      0,
                      "WebDAVClient.BeforeRenameFile.WebDAVClient", FClient);
            errors = new SBWebDAVClient.TElWebDAVErrorList();
            try {
                FClient.MoveObject(fullSourceUrl, fullDestUrl, OverwriteOnMove, FCurrentLocks, errors);
                self.ReportOperationErrors(errors);
            }

            finally {
                object obj = errors;
                ValueUtilities.DisposeAndNull(ref obj);
                errors = (TElWebDAVErrorList)obj;
            }

        }
        catch (System.Exception ex) {
            StreamUtils.ThrowWithMessage(ex, "Operation failed");
        }
    }

    /// <summary>
    /// Requests a lock with the configured owner, scope, depth and timeout and returns it as XML
    /// text. The lock object is released after serialization and is not added to FCurrentLocks, so
    /// callers that want it sent with later requests must pass the text to SetLockStrings.
    /// </summary>
    [MethodInfoAttribute("Lock")]
    public string Lock(string url) {
        WebDavClientComponent self = this;
        SBWebDAVCommon.TElWebDAVLock lockItem;
        string fullUrl;
        string result = "";
        if (ValueUtilities.IsNullOrEmptyString(url)) {
            ValueUtilities.ThrowWithCode(0x100001, "The URL is empty");
        }
        self.EnsureConnected();
        self.ResetOperationState();
        fullUrl = self.ResolveUrl(url);
        try {
            self.RaiseIntercept(
                      0,
                      "WebDAVClient.BeforeDownloadFile.Lock", FClient);
            // Scope and depth are converted here, so an invalid LockScope or LockDepth only fails
            // at this point, and the failure is rethrown as "Operation failed".
            lockItem = FClient.Lock(fullUrl, FClient.Owner, self.IntToLockScope(LockScope), self.IntToDepth(LockDepth), LockTimeout);
            try {
                result = lockItem.ToXML(true, "", true, FClient.AllowHashSignInURL);
            }
            finally {
                object obj = lockItem;
                ValueUtilities.DisposeAndNull(ref obj);
                lockItem = (SBWebDAVCommon.TElWebDAVLock)obj;
            }
        }
        catch (System.Exception ex) {
            StreamUtils.ThrowWithMessage(ex, "Operation failed");
        }
        return result;
    }

    /// <summary>
    /// Releases a lock given as the XML text that Lock returns. The parsed lock and the error list
    /// are each released in their own finally, and per-resource failures are fired as
    /// OperationError.
    /// </summary>
    [MethodInfoAttribute("Unlock")]
    public void Unlock(
                     string url,
                     string lockString) {
        WebDavClientComponent self = this;
        SBWebDAVCommon.TElWebDAVLock lockItem;
        SBWebDAVClient.TElWebDAVErrorList errors;
        string fullUrl;
        if (ValueUtilities.IsNullOrEmptyString(url)) {
            ValueUtilities.ThrowWithCode(0x100001, "The URL is empty");
        }
        if (ValueUtilities.IsNullOrEmptyString(lockString)) {
            ValueUtilities.ThrowWithCode(0x100001, "No lock string specified");
        }
        self.EnsureConnected();
        self.ResetOperationState();
        fullUrl = self.ResolveUrl(url);
        try {
            self.RaiseIntercept(
                      0,
                      "WebDAVClient.BeforeDownloadFile.Unlock", FClient);
            lockItem = self.StrToLock(lockString);
            try {
                errors = new SBWebDAVClient.TElWebDAVErrorList();
                try {
                    FClient.Unlock(fullUrl, lockItem, errors);
                    self.ReportOperationErrors(errors);
                }
                finally {
                    object obj = errors;
                    ValueUtilities.DisposeAndNull(ref obj);
                    errors = (TElWebDAVErrorList)obj;
                }

            }

            finally {
                object obj = lockItem;
                ValueUtilities.DisposeAndNull(ref obj);
                lockItem = (SBWebDAVCommon.TElWebDAVLock)obj;
            }

        }
        catch (System.Exception ex) {
            StreamUtils.ThrowWithMessage(ex, "Operation failed");
        }
    }

    /// <summary>
    /// Renews a lock given as the XML text that Lock returns; the parsed lock is released after the
    /// call whether or not it succeeds.
    /// </summary>
    [MethodInfoAttribute("RefreshLock")]
    public void RefreshLock(
                     string url,
                     string lockString) {
        WebDavClientComponent self = this;
        SBWebDAVCommon.TElWebDAVLock lockItem;
        string fullUrl;
        if (ValueUtilities.IsNullOrEmptyString(url)) {
            ValueUtilities.ThrowWithCode(0x100001, "The URL is empty");
        }
        if (ValueUtilities.IsNullOrEmptyString(lockString)) {
            ValueUtilities.ThrowWithCode(0x100001, "No lock string specified");
        }
        self.EnsureConnected();
        self.ResetOperationState();
        fullUrl = self.ResolveUrl(url);
        try {
            self.RaiseIntercept(
                      0,
                      "WebDAVClient.BeforeDownloadFile.RefreshLock", FClient);
            lockItem = self.StrToLock(lockString);
            try {
                FClient.RefreshLock(fullUrl, lockItem);
            }
            finally {
                object obj = lockItem;
                ValueUtilities.DisposeAndNull(ref obj);
                lockItem = (SBWebDAVCommon.TElWebDAVLock)obj;
            }

        }

        catch (System.Exception ex) {
            StreamUtils.ThrowWithMessage(ex, "Operation failed");
        }
    }

    /// <summary>
    /// Dispatches PROPFIND to FindProperties and PROPPATCH to PatchProperties, giving value as
    /// their property text; any other method leads to code 0x100001. The url is resolved here and
    /// again inside the callee.
    /// </summary>
    [MethodInfoAttribute("CustomRequest")]
    public string CustomRequest(
                       string url,
                       string method,
                       string value) {
        WebDavClientComponent self = this;
        string fullUrl = self.ResolveUrl(url);
        string result = default;
        if (SBStrUtils.__Global.StringEquals("PROPFIND", method, true)) {
            result = self.FindProperties(fullUrl, value);
        }
        else if (SBStrUtils.__Global.StringEquals("PROPPATCH", method, true)) {
            result = self.PatchProperties(fullUrl, value);
        }
        else {
            ValueUtilities.ThrowWithCode(0x100001, "No input data");
        }
        return result;
    }

    public string Username {
        get {
            WebDavClientComponent self = this;
            return self.GetUsername();
        }
        set {
            WebDavClientComponent self = this;
            self.SetUsername(value);
        }
    }
    public string Password {
        get {
            WebDavClientComponent self = this;
            return self.GetPassword();
        }
        set {
            WebDavClientComponent self = this;
            self.SetPassword(value);
        }
    }

    public WebDavEntryData CurrentEntry {
        get {
            WebDavClientComponent self = this;
            return self.GetCurrentListEntry();
        }
    }
    public bool IsActive {
        get {
            WebDavClientComponent self = this;
            return self.IsHttpsActive();
        }
    }

    /// <summary>
    /// The three event accessors combine and remove handlers on their backing delegate fields; when
    /// the last handler is removed, the field becomes null.
    /// </summary>
    [EventInfoAttribute("Progress")]
    public event ProgressEvent Progress {
        add {
            ProgressDelegate = System.Delegate.Combine(ProgressDelegate, value) as ProgressEvent;
        }

        remove {
            ProgressDelegate = System.Delegate.Remove(ProgressDelegate, value) as ProgressEvent;
        }
    }
    [EventInfoAttribute("CertificateValidate")]
    public event AcceptEvent CertificateValidate {
        add {
            CertificateValidateDelegate = System.Delegate.Combine(CertificateValidateDelegate, value) as AcceptEvent;
        }

        remove {
            CertificateValidateDelegate = System.Delegate.Remove(CertificateValidateDelegate, value) as AcceptEvent;
        }
    }
    [EventInfoAttribute("ListEntry")]
    public event FilenameEvent ListEntry {
        add {
            ListEntryDelegate = System.Delegate.Combine(ListEntryDelegate, value) as FilenameEvent;
        }

        remove {
            ListEntryDelegate = System.Delegate.Remove(ListEntryDelegate, value) as FilenameEvent;
        }
    }
    /// <summary>
    /// Configuration values are formatted and parsed through the factory singleton, which acts as
    /// this component's converter.
    /// </summary>
    public override ComponentBase.ValueConverter GetConverter() {
        return ComponentFactory.Instance80;
    }
    /// <summary>
    /// The converter argument is not used; registration calls Open2 on the shared helper instance,
    /// and UnregisterInstance calls Close2 on it.
    /// </summary>
    public static void RegisterInstance(ComponentBase.ValueConverter converter) {
        TlsClientSettingsBase.ClientHelper.Instance2.Open2();
    }

    public static void UnregisterInstance(ComponentBase.ValueConverter converter) {
        TlsClientSettingsBase.ClientHelper.Instance2.Close2();
    }

    /// <summary>
    /// Factory and converter for this component. Its single instance is created in the static
    /// constructor, and CreateComponent builds a new WebDavClientComponent for the given owner and
    /// parameter.
    /// </summary>
    public class ComponentFactory : TlsClientSettingsBase.ClientHelper {
        public static readonly WebDavClientComponent.ComponentFactory Instance80;
        protected internal ComponentFactory() {
        }
        static ComponentFactory() {
            Instance80 = new WebDavClientComponent.ComponentFactory();
        }
        public override System.Type GetComponentType() {
            return typeof(WebDavClientComponent);
        }
        public override object CreateComponent(object owner, object parameter) {
            return new WebDavClientComponent(owner, parameter);
        }
        public override void Open2() {
            WebDavClientComponent.RegisterInstance(this);
        }
        public override void Close2() {
            WebDavClientComponent.UnregisterInstance(this);
        }

    }

}

}
