/*
 * Wraps a WebDAV client object and its HTTPS transport behind URL-based operations (connect,
 * upload, download, delete, list, copy, move, lock and property requests), and also defines a mail
 * address entry with two list classes built on jk. The constructor creates the HTTPS WebDAV
 * transport, attaches it to the WebDAV client and subscribes to its error and progress events, so
 * those reach the owner component the same way the TLS callbacks do. Most public operations call
 * CheckConnected and then ResetState, pass the shared locks list to the client call, and hand any
 * per-resource errors back through ReportErrors. Locks travel as text with one lock per line
 * between GetLocks, SetLocks, Lock, Unlock and RefreshLock, while properties travel as lines of
 * ns, name and value elements read by ParseProperties and written by FormatProperties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using SBUtils;

using SBX509;
using SBPublicKeyCrypto;
using SBWebDAVClient;
using SBWebDAVCommon;
using SBHTTPSWebDAVClient;
using SBSSHKeyStorage;
using SBSMIMECommon;
using SBSMIMEMessage;
using SBServerCommon;
using SBSSHFtpSubsystem;
using SBStringList;
using SBXMLCore;
using SBXMLUtils;
using SBDateUtils;
using SBTypes;
using SBSSHKeyUtils;
using SBSSHCommon;
using SBCustomCertStorage;
using SBUtilsCore;
using SBUtilsStatic;
using SBHTTPSClient;
using SBPrivateKeyInfo;
using SBLogger;
using SBReportSettings;
using SBLogManager;



namespace sbx220k {
/// <summary>
/// Adapter between the owner component and the WebDAV client; the lock, overwrite and rename
/// settings kept here are read afresh on every operation call, so changing them affects only later
/// calls.
/// </summary>
[II("WebDAVClient", 2049, "")]
public class WebDAVClientImpl : bqY {

#region Protected Instance Fields
 /// <summary>
 /// Set only when the component given to the constructor implements IWebDAVClientEvents; every
 /// forwarding method checks it for null, so without an owner no event is raised and operations
 /// still run.
 /// </summary>
 protected sbx220k.IWebDAVClientEvents owner;
 /// <summary>
 /// Issues the WebDAV requests; its HTTPSWebDAVClient is the same object as httpsClient, so
 /// Username, Password and Connected reach the transport through it.
 /// </summary>
 protected SBWebDAVClient.TElWebDAVClient client;
 /// <summary>
 /// The transport whose Active flag decides the connected state for CheckConnected, Connect and
 /// Disconnect.
 /// </summary>
 protected SBHTTPSWebDAVClient.TElHTTPSWebDAVClient httpsClient;
 /// <summary>
 /// Reassigned for each object that ListDirectory reports and passed to jV.p once the owner's
 /// ListEntry callback returns.
 /// </summary>
 protected sbx220k.bbq listEntry;
 /// <summary>
 /// 0 for a local error and 1 for a remote one, as recorded by HandleError; also readable and
 /// writable through the ErrorOrigin setting.
 /// </summary>
 protected int errorOrigin;
 /// <summary>
 /// 1 for a non-fatal error and 2 for a fatal one, as recorded by HandleError; also exposed through
 /// the ErrorSeverity setting.
 /// </summary>
 protected int errorSeverity;
 protected bool reservedFlag;
 protected string reservedString1;
 protected string reservedString2;
 /// <summary>
 /// Only stored and returned through the TempPath setting in this class.
 /// </summary>
 protected string tempPath;
 /// <summary>
 /// Mapped by LockScopeFromInt: 0 gives an exclusive lock and 1 a shared one.
 /// </summary>
 protected int lockScope;
 /// <summary>
 /// Mapped by DepthFromInt: 0, 1 and 2 give depth zero, one and infinity.
 /// </summary>
 protected int lockDepth;
 /// <summary>
 /// Passed unchanged as the timeout argument of client.Lock; the constructor sets it to 1000000.
 /// </summary>
 protected int lockTimeout;
 /// <summary>
 /// Null until SetLocks receives non-empty text; passed as it stands, null included, to uploads,
 /// deletes, MakeDir, Rename, Copy, Move and ChangeProperties.
 /// </summary>
 protected SBWebDAVClient.TElWebDAVLockList locks;
 protected bool overwriteOnMove;
 protected bool overwriteOnCopy;
 /// <summary>
 /// Passed to client.Rename by Rename; the constructor sets it to true.
 /// </summary>
 protected bool moveToRename;
#endregion

#region Protected Instance Methods
 /// <summary>
 /// Checks the transport's Active flag rather than anything on the WebDAV client; called before
 /// CheckConnected-guarded operations run their ResetState.
 /// </summary>
 protected void CheckConnected() {
    if (!httpsClient.Active)
    jV.n(1048579 ,"The client is not connected");
 }

 /// <summary>
 /// Runs at the start of each operation, after CheckConnected, so efm and U hold nothing left over
 /// from an earlier call when the base class's n() runs.
 /// </summary>
 protected void ResetState() {
    WebDAVClientImpl self = this;
    efm = 0;
    U.Clear();
    ((bqY)self).n();
 }

 /// <summary>
 /// This and the following overrides forward a base-class callback to the matching owner event
 /// without change; array parameters such as signedData, accept and abort are the same array
 /// objects, so values the owner writes into them are visible to the caller.
 /// </summary>
 protected override void x(System.String operationId, System.String hashAlgorithm, System.String pars, System.String data, System.String[] signedData) {
    if (owner!= null) owner.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
 }

 protected override void v(System.String serverHost, System.String serverIP, System.Boolean[] accept) {
    if (owner!= null) owner.FireTLSCertValidate(serverHost, serverIP, accept);
 }

 protected override void z(System.String host, System.String caNames) {
    if (owner!= null) owner.FireTLSCertNeeded(host, caNames);
 }

 protected override void aN(System.String host, System.String hint) {
    if (owner!= null) owner.FireTLSPSK(host, hint);
 }

 protected override void aa(System.String host, System.Boolean[] abort) {
    if (owner!= null) owner.FireTLSHandshake(host, abort);
 }

 protected override void j(string host, string version, string cipherSuite, byte[] connectionId, bool[] abort) {
    if (owner!= null) owner.FireTLSEstablished(host, version, cipherSuite, connectionId, abort);
 }

 protected override void ay(System.String host) {
    if (owner!= null) owner.FireTLSShutdown(host);
 }

 /// <summary>
 /// Subscribed to httpsClient.OnError in the constructor; records the last error's severity and
 /// origin before raising the owner's Error event with an empty description. A fatal remote error,
 /// for example, leaves errorSeverity at 2 and errorOrigin at 1.
 /// </summary>
 protected void HandleError(System.Object sender, System.Int32 errorCode, System.Boolean fatal, System.Boolean remote) {
    if (fatal) errorSeverity = 2;else errorSeverity = 1;
    if (remote) errorOrigin = 1;else errorOrigin = 0;
    if (owner!= null) owner.FireError(errorCode, "");
 }

 /// <summary>
 /// Subscribed to httpsClient.OnProgress; the owner receives the array produced by jV.js from
 /// cancel, and cancel is then reassigned from jV.jo on that same array, so a value the owner
 /// stores there comes back through the ref parameter. Without an owner, cancel is left untouched.
 /// </summary>
 protected void HandleProgress(System.Object sender, System.Int64 total, System.Int64 current, ref System.Boolean cancel) {
       if (owner!= null) {
       System.Boolean[] cancelFlags = jV.js(cancel);
       owner.FireProgress(total, current, cancelFlags);
       cancel = jV.jo(cancelFlags);
       }

 }

 /// <summary>
 /// Raises one OperationError event per entry, carrying its URL, status, error and description. The
 /// loop shape used throughout this class: last starts at Count - 1, so an empty list fails the
 /// first test and does nothing; otherwise last becomes Count and index runs until it equals Count.
 /// With 3 errors, last goes 2 then 3, and indexes 0, 1 and 2 are reported.
 /// </summary>
 protected void ReportErrors(SBWebDAVClient.TElWebDAVErrorList errors) {
    if (errors!= null) {
    int last = errors.Count - 1;
    int index = 0;
    if (index <= last)
    {
        last++;
        do {
          if (owner!= null) owner.FireOperationError(errors[index].URL, errors[index].Status, errors[index].Error, errors[index].Description);
          index ++;
        } while(index != last);
    }

    }

 }

 /// <summary>
 /// Turns the XML text of one lock into a lock object by parsing it as an element into a temporary
 /// document; the document goes to jV.p in the finally block whether or not parsing succeeds.
 /// </summary>
 protected SBWebDAVCommon.TElWebDAVLock ParseLock(System.String lockXml) {
    SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();
    try {
      SBXMLCore.TElXMLDOMElement element = SBXMLUtils.__Global.ParseElementFromXMLString(lockXml, document);
      return SBWebDAVCommon.TElWebDAVLock.LoadFromXML(element);
    }
   finally {
      System.Object temp = document;
      jV.p(ref temp);
      document = (SBXMLCore.TElXMLDOMDocument) temp;
   }

 }

 /// <summary>
 /// Shared by ListDir and ListDirRecursive; returns the FullURL of each kept object, with CRLF
 /// placed only between entries, and also raises ListEntry for each kept object when an owner
 /// exists. For example, with a folder and a file listed and includeFiles true and includeDirs
 /// false, the result is the file's URL alone.
 /// </summary>
 protected string ListDirectory(string url, bool recursive, bool includeFiles, bool includeDirs) {
    WebDAVClientImpl self = this;
    string result = "";
    self.CheckConnected();
    self.ResetState();
    SBWebDAVClient.TElWebDAVObjectList objects = new SBWebDAVClient.TElWebDAVObjectList();
    try {
    try {
    self.d(0 ,"WebDAVClient.BeforeListDirectory.WebDAVClient", this.client);
    SBWebDAVCommon.TSBWebDAVDepth depth;
    // Recursive listing asks the server for infinite depth; otherwise only the immediate children
    // are requested.
    if (recursive)
       depth = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity;
    else depth = SBWebDAVCommon.TSBWebDAVDepth.wddOne;
    this.client.List(url, objects, depth);
    int last = objects.Count - 1;
    int index = 0;
    if (index <= last)
    {
        last++;
        do {
          SBWebDAVClient.TElWebDAVStorageObject entry = objects[index];
          // Collections are dropped when includeDirs is false and non-collections when
          // includeFiles is false; with both false, nothing is kept and the result is empty.
          bool skip = ((entry.Collection)&&(!includeDirs)) || ((!entry.Collection)&&(!includeFiles));
          if (!skip) {
          // Adding the separator only when result already has text keeps it out of both ends of
          // the list.
          if (result.Length > 0)
             result = result + "\r\n";
          result = result + entry.FullURL;
          if (owner != null) {
             // The last-modified time is converted once, and that same string fills three date
             // arguments of the entry.
             System.String modified = SBDateUtils.__Global.DateTimeToUTCTime(entry.LastModified, false);
                listEntry = new sbx220k.bbq(entry.DisplayName, modified, modified, modified, entry.ContentType, entry.Collection, entry.ETag, entry.FullURL, entry.ParentURL, entry.ContentLength, entry.SupportsExclusiveLock, entry.SupportsSharedLock, entry.URL);
             try {
             owner.FireListEntry(listEntry.d());
             }
             finally {
             Object temp = listEntry;
             jV.p(ref temp);
             listEntry = (sbx220k.bbq) temp;
             }
          }
          }

          index++;
        } while(index != last);
    }

    } catch (System.Exception ex) {
    Hf.b(ex, "Failed to enumerate directory");
    }
    }
    finally {
    // The object list goes to jV.p whether the listing succeeded or not.
    System.Object temp = objects;
    jV.p(ref temp);
    objects = (SBWebDAVClient.TElWebDAVObjectList) temp;
    }
    return result;
 }

 /// <summary>
 /// Maps 0, 1 and 2 to depth zero, one and infinity; any other value sets depth zero and calls jV.n
 /// with code 1048577.
 /// </summary>
 protected SBWebDAVCommon.TSBWebDAVDepth DepthFromInt(int value) {
    SBWebDAVCommon.TSBWebDAVDepth depth;
    if (value == 0)
       depth = SBWebDAVCommon.TSBWebDAVDepth.wddZero;
    else if (value == 1)
       depth = SBWebDAVCommon.TSBWebDAVDepth.wddOne;
    else if (value == 2)
       depth = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity;
    else {
       depth = SBWebDAVCommon.TSBWebDAVDepth.wddZero;
       jV.n(1048577 ,"Invalid SAML binding type: ");
    }

    return depth;
 }

 /// <summary>
 /// Maps 0 to exclusive and 1 to shared; any other value sets exclusive and calls jV.n with code
 /// 1048577.
 /// </summary>
 protected SBWebDAVCommon.TSBWebDAVLockScope LockScopeFromInt(int value) {
    SBWebDAVCommon.TSBWebDAVLockScope scope;
    if (value == 0)
       scope = SBWebDAVCommon.TSBWebDAVLockScope.wlsExclusive;
    else if (value == 1)
       scope = SBWebDAVCommon.TSBWebDAVLockScope.wlsShared;
    else {
       scope = SBWebDAVCommon.TSBWebDAVLockScope.wlsExclusive;
       jV.n(1048577 ,"Invalid SAML binding type: ");
    }

    return scope;
 }

 /// <summary>
 /// Produces one line per property in list order, built from a template with ns, name, value and
 /// status elements, and puts CRLF after every line including the last, unlike GetLocks. The ns,
 /// name and value elements are the ones ParseProperties reads back.
 /// </summary>
 protected string FormatProperties(SBWebDAVCommon.TElWebDAVPropertyInfoList properties) {
    string result = jV.g();
    int last = properties.Count - 1;
    int index = 0;
    if (index <= last)
    {
        last++;
        do {
          result = result + jV.J("<ns>{0}</ns><name>{1}</name><value>{2}</value><status>{3}</status>", new object[] { properties[index].NS, properties[index].Name, properties[index].Value, properties[index].Status }) + "\r\n";
          index++;
        } while(index != last);
    }

    return result;
 }

 /// <summary>
 /// Passes no remove list, so a line carrying the removal mark is still added to the list that is
 /// read.
 /// </summary>
 protected SBWebDAVCommon.TElWebDAVPropertyInfoList ParsePropertyList(string text) {
    WebDAVClientImpl self = this;
    SBWebDAVCommon.TElWebDAVPropertyInfoList properties = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
    self.ParseProperties(text, properties, null);
    return properties;
 }

 /// <summary>
 /// Each line is wrapped in a prop element and parsed as XML, then its ns, name and value children
 /// are found by local name, so a line such as
 /// &lt;ns&gt;DAV:&lt;/ns&gt;&lt;name&gt;displayname&lt;/name&gt;&lt;value&gt;Report&lt;/value&gt;
 /// gives one property. Lines that pass the "-" test go to removeList when one is given, otherwise
 /// to setList.
 /// </summary>
 protected void ParseProperties(string text, SBWebDAVCommon.TElWebDAVPropertyInfoList setList, SBWebDAVCommon.TElWebDAVPropertyInfoList removeList) {
    SBStringList.TElStringList lines = new SBStringList.TElStringList();
    SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();
    try {
      lines.Text = text;
      int last = lines.Count - 1;
      int index = 0;
      if (index <= last)
      {
          last++;
          do {
            System.String line = lines[index];
            System.Boolean remove = jV.p(line, "-") == jV.t();
            if (remove)
               line = jV.t(line, jV.t() + 1);
            // Wrapping in a prop element gives the line's sibling elements one root, so they parse
            // as a single element.
            SBXMLCore.TElXMLDOMElement propElement = SBXMLUtils.__Global.ParseElementFromXMLString("<prop>" + line + "</prop>", document);
            SBXMLCore.TElXMLDOMElement child = SBXMLUtils.__Global.FindChildElementByLocalName(propElement, "ns");
            System.String ns;
            if (child != null)
               ns = child.TextContent;
            else ns = jV.g();
            child = SBXMLUtils.__Global.FindChildElementByLocalName(propElement, "name");
            System.String name;
            if (child != null)
               name = child.TextContent;
            else name = jV.g();
            child = SBXMLUtils.__Global.FindChildElementByLocalName(propElement, "value");
            System.String value;
            if (child != null)
               value = child.TextContent;
            else value = jV.g();
            // Namespace and name are required; a missing value element is allowed and leaves the
            // jV.g() value in place.
            if (SBStrUtils.__Global.StringIsEmpty(name)||SBStrUtils.__Global.StringIsEmpty(ns))
               jV.n(1048577, "Wrong input data format");
            SBWebDAVCommon.TElWebDAVPropertyInfo property = new SBWebDAVCommon.TElWebDAVPropertyInfo(ns, name, value);
            if (remove&&(removeList != null))
               removeList.Add(property);
            else setList.Add(property);
            index ++;
          } while(index != last);
      }

    }
   finally {
      // The document and the line list both go to jV.p, even when a line fails to parse.
      System.Object temp = document;
      jV.p(ref temp);
      document = (SBXMLCore.TElXMLDOMDocument) temp;
      temp = lines;
      jV.p(ref temp);
      lines = (SBStringList.TElStringList) temp;
   }

 }

 /// <summary>
 /// Handles PROPFIND: empty request text asks for all properties, otherwise only the listed ones
 /// are requested. The client works on the same list object that is then formatted, so whatever it
 /// stores there is returned as text.
 /// </summary>
 protected string ReadProperties(string url, string propertiesText) {
    WebDAVClientImpl self = this;
    SBWebDAVCommon.TElWebDAVPropertyInfoList properties = default(SBWebDAVCommon.TElWebDAVPropertyInfoList);
    try {
      if (SBStrUtils.__Global.StringIsEmpty(propertiesText)) {
         properties = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
         this.client.ReadAllProperties(url, properties);
      }
      else {
         properties = self.ParsePropertyList(propertiesText);
         this.client.ReadProperties(url, properties);
      }

      return self.FormatProperties(properties);
    }
   finally {
      System.Object temp = properties;
      jV.p(ref temp);
      properties = (SBWebDAVCommon.TElWebDAVPropertyInfoList) temp;
   }

 }

 /// <summary>
 /// Handles PROPPATCH: the text is split into properties to set and to remove, and both lists go to
 /// the server in one call together with the current locks.
 /// </summary>
 protected string ChangeProperties(string url, string propertiesText) {
    WebDAVClientImpl self = this;
    string result = jV.g();
    SBWebDAVCommon.TElWebDAVPropertyInfoList setList = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
    SBWebDAVCommon.TElWebDAVPropertyInfoList removeList = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
    try {
      self.ParseProperties(propertiesText, setList, removeList);
      this.client.ChangeProperties(url, setList, removeList, locks);
    }
   finally {
      System.Object temp = setList;
      jV.p(ref temp);
      setList = (SBWebDAVCommon.TElWebDAVPropertyInfoList) temp;
      temp = removeList;
      jV.p(ref temp);
      removeList = (SBWebDAVCommon.TElWebDAVPropertyInfoList) temp;
   }

    return result;
 }

 /// <summary>
 /// When efe.a equals 3, copies the transport's web tunnel response headers and body into efe, then
 /// passes the transport's ConnectionInfo to efk.rg.
 /// </summary>
 protected void UpdateConnectionInfo() {
    if (efe.a == 3) {
       efe.dH(httpsClient.WebTunnelResponseHeaders.Text);
       efe.dR(httpsClient.WebTunnelResponseBody);
    }

    efk.rg(httpsClient.ConnectionInfo);
 }
#endregion

#region Public Instance Accessors
 /// <summary>
 /// Credentials are kept on the transport's request parameters, reached through
 /// client.HTTPSWebDAVClient.
 /// </summary>
 public System.String GetUsername() { return this.client.HTTPSWebDAVClient.RequestParameters.Username; }
 public void SetUsername(System.String value) { this.client.HTTPSWebDAVClient.RequestParameters.Username = value; }
 public System.String GetPassword() { return this.client.HTTPSWebDAVClient.RequestParameters.Password; }
 public void SetPassword(System.String value) { this.client.HTTPSWebDAVClient.RequestParameters.Password = value; }
 public System.String GetOwner() { return this.client.Owner; }
 public void SetOwner(System.String value) { this.client.Owner = value; }
 /// <summary>
 /// Read-only here; Connect is the only place in this class that assigns BaseURL.
 /// </summary>
 public System.String GetBaseURL() { return this.client.BaseURL; }
 public System.Int32 GetLockScope() { return lockScope; }
 public System.Int32 GetLockDepth() { return lockDepth; }
 public System.Int32 GetLockTimeout() { return lockTimeout; }
 public void SetLockTimeout(System.Int32 value) { lockTimeout = value; }
 /// <summary>
 /// Serializes each lock with ToXML and joins them with CRLF between entries only; a null list
 /// gives an empty string. SetLocks reads each line back as one lock.
 /// </summary>
 public System.String GetLocks() {
    System.String result = "";
    if (locks == null)
       return result;
    int last = locks.Count - 1;
    int index = 0;
    if (index <= last)
    {
        last++;
        do {
          System.String lockXml = locks[index].ToXML(true, "", true, this.client.AllowHashSignInURL);
          result = result + lockXml;
          if (index < (locks.Count - 1))
             result = result + "\r\n";
          index ++;
        } while(index != last);
    }

    return result;
 }
 /// <summary>
 /// Replaces the whole lock list: the current list goes to jV.p first, and on empty text or zero
 /// lines the method returns without building a new one. If ParseLock raises an exception for a
 /// line, locks keeps the entries added before that line.
 /// </summary>
 public void SetLocks(System.String value) {
    WebDAVClientImpl self = this;
    Object temp = locks;
    jV.p(ref temp);
    locks = (SBWebDAVClient.TElWebDAVLockList) temp;
    if (jV.V(value))
       return ;
    SBStringList.TElStringList lines = new SBStringList.TElStringList(value);
    try {
      if (lines.Count == 0)
         return ;
      locks = new SBWebDAVClient.TElWebDAVLockList();
      int last = lines.Count - 1;
      int index = 0;
      if (index <= last)
      {
          last++;
          do {
            SBWebDAVCommon.TElWebDAVLock davLock = self.ParseLock(lines[index]);
            locks.Add(davLock);
            index ++;
          } while(index != last);
      }

    }
   finally {
      temp = lines;
      jV.p(ref temp);
      lines = (SBStringList.TElStringList) temp;
   }

 }
 public sbx220k.bbq GetListEntry() { return this.listEntry; }
 /// <summary>
 /// Reads the transport's Active flag, the same one CheckConnected tests.
 /// </summary>
 public System.Boolean GetConnected() { return this.client.HTTPSWebDAVClient.Active; }
 public System.Boolean GetEncodeURL() { return this.client.EncodeURL; }
 public void SetEncodeURL(System.Boolean value) { this.client.EncodeURL = value; }
 public System.Boolean GetMoveToRename() { return this.moveToRename; }
 public void SetMoveToRename(System.Boolean value) { this.moveToRename = value; }
 public System.Boolean GetOverwriteOnCopy() { return this.overwriteOnCopy; }
 public void SetOverwriteOnCopy(System.Boolean value) { this.overwriteOnCopy = value; }
 public System.Boolean GetOverwriteOnMove() { return this.overwriteOnMove; }
 public void SetOverwriteOnMove(System.Boolean value) { this.overwriteOnMove = value; }
#endregion

#region Protected Instance Methods
 /// <summary>
 /// Answers named settings by matching the name with jV.Y and converting the field through the
 /// ClassInfo instance that DS returns; any name not listed here falls through to the base class.
 /// </summary>
 protected override System.String aF(System.String name) {
    if (jV.Y(name, "ErrorOrigin"))
       return DS().Dx((System.Int64) this.errorOrigin);
    else if (jV.Y(name, "ErrorSeverity"))
       return DS().Dx((System.Int64) this.errorSeverity);
    else if (jV.Y(name, "TempPath"))
       return DS().Dx(this.tempPath);
    else if (jV.Y(name, "MoveToRename"))
       return DS().Dx(this.moveToRename);
    else if (jV.Y(name, "OverwriteOnCopy"))
       return DS().Dx(this.overwriteOnCopy);
    else if (jV.Y(name, "OverwriteOnMove"))
       return DS().Dx(this.overwriteOnMove);
    else if (jV.Y(name, "UseOptionsForExistenceCheck"))
       return DS().Dx(this.client.UseOptionsForExistenceCheck);

    return base.aF(name);
 }

 /// <summary>
 /// Counterpart of aF for writing: the same names are parsed from text into the fields, ErrorOrigin
 /// and ErrorSeverity included, and UseOptionsForExistenceCheck is written straight to the WebDAV
 /// client. Any other name goes to the base class.
 /// </summary>
 protected override void m(System.String name, System.String value) {
    if (jV.Y(name, "ErrorOrigin"))
       errorOrigin = DS().Dv(value);
    else if (jV.Y(name, "ErrorSeverity"))
       errorSeverity = DS().Dv(value);
    else if (jV.Y(name, "TempPath"))
       tempPath = DS().Dj(value);
    else if (jV.Y(name, "MoveToRename"))
       moveToRename = DS().DQ(value);
    else if (jV.Y(name, "OverwriteOnCopy"))
       overwriteOnCopy = DS().d(value, false);
    else if (jV.Y(name, "OverwriteOnMove"))
       overwriteOnMove = DS().d(value, false);
    else if (jV.Y(name, "UseOptionsForExistenceCheck"))
       this.client.UseOptionsForExistenceCheck = DS().d(value, false);
    else base.m(name, value);

 }
#endregion

#region Public Instance Constructors
 /// <summary>
 /// The transport is created first because the WebDAV client, the base class's Y and both event
 /// subscriptions all need it. Defaults: no locks, exclusive scope, depth zero, timeout 1000000,
 /// rename by move, and no overwrite on copy or move.
 /// </summary>
 public WebDAVClientImpl(object component, object context) : base(component, context) {
    WebDAVClientImpl self = this;
    if (component is sbx220k.IWebDAVClientEvents)
       owner = (sbx220k.IWebDAVClientEvents) component;
    httpsClient = new SBHTTPSWebDAVClient.TElHTTPSWebDAVClient();
    this.client = new SBWebDAVClient.TElWebDAVClient();
    this.client.HTTPSWebDAVClient = httpsClient;
    self.Y((SBHTTPSClient.TElHTTPSClient) httpsClient);
    httpsClient.OnError += new SBUtils.TSBErrorEvent(HandleError);
    httpsClient.OnProgress += new SBTypes.TSBProgressEvent(HandleProgress);
    this.reservedFlag = false;
    locks = null;
    lockScope = 0;
    lockDepth = 0;
    lockTimeout = 1000000;
    moveToRename = true;
    overwriteOnCopy = false;
    overwriteOnMove = false;
    reservedString1 = "";
    reservedString2 = "";
    tempPath = "";
 }

 /// <summary>
 /// Passes the WebDAV client, then its transport, then the lock list to jV.p before the base
 /// class's DG runs.
 /// </summary>
 public override void DG() {
    Object temp = this.client;
    jV.p(ref temp);
    this.client = (SBWebDAVClient.TElWebDAVClient) temp;
    temp = httpsClient;
    jV.p(ref temp);
    httpsClient = (SBHTTPSWebDAVClient.TElHTTPSWebDAVClient) temp;
    temp = locks;
    jV.p(ref temp);
    locks = (SBWebDAVClient.TElWebDAVLockList) temp;
    base.DG();
 }
#endregion

#region Public Instance Methods
 /// <summary>
 /// Rejects an empty URL and a transport that is already active, then runs the base class's n calls
 /// before the connection hook. Assigning BaseURL, updating connection info and clearing U happen
 /// only on the success path.
 /// </summary>
 [IZ("Connect")]
 public void Connect(System.String url) {
    WebDAVClientImpl self = this;
    if (jV.V(url))
       jV.n(1048577, "The URL is empty");
    if (httpsClient.Active)
       jV.n(1048579, "The component is already connected");
    self.n((SBHTTPSClient.TElHTTPSClient) httpsClient);
    ((bqY)self).n();
    try {
    try {
    self.d(0 ,"WebDAVClient.BeforeOpenConnection.WebDAVClient", this.client);
    this.client.BaseURL = url;
    self.UpdateConnectionInfo();
    U.Clear();
    } catch (System.Exception ex) {
    Hf.b(ex, "Connection failed");
    }
    }
    finally {
    // Repeated in finally so the tunnel headers and body reach efe even when connecting fails; on
    // success UpdateConnectionInfo has already copied them once.
    if (efe.a == 3) {
       efe.dH(httpsClient.WebTunnelResponseHeaders.Text);
       efe.dR(httpsClient.WebTunnelResponseBody);
    }

    }
 }

 /// <summary>
 /// Returns early when the transport is not active, but the finally block still runs the base
 /// class's d() in that case. Any request in progress is cancelled before the transport is closed.
 /// </summary>
 [IZ("Disconnect")]
 public void Disconnect() {
    WebDAVClientImpl self = this;
    try {
    if (!httpsClient.Active)
       return ;
    try {
    this.client.CancelRequest();
    httpsClient.Close(true);
    } catch (System.Exception ex) {
    Hf.b(ex, "Disconnect failed");
    }
    }
    finally {
    ((bqY)self).d();
    }

 }

 /// <summary>
 /// Sends a local file with the current locks; failures the client reports per resource come back
 /// in errors and are raised as OperationError events before the list goes to jV.p.
 /// </summary>
 [IZ("UploadFile")]
 public void UploadFile(System.String localFile, System.String url) {
    WebDAVClientImpl self = this;
    if (jV.V(localFile))
       jV.n(1048577, "Local filename is empty");
    if (jV.V(url))
       jV.n(1048577, "The URL is empty");
    self.CheckConnected();
    self.ResetState();
    try {
    self.d(0 ,"WebDAVClient.BeforeUploadFile.WebDAVClient", this.client);
    SBWebDAVClient.TElWebDAVErrorList errors = new SBWebDAVClient.TElWebDAVErrorList();
    try {
    this.client.UploadFile(localFile, url, locks, errors);
    self.ReportErrors(errors);
    }
   finally {
      System.Object temp = errors;
      jV.p(ref temp);
      errors = (SBWebDAVClient.TElWebDAVErrorList) temp;
   }

    } catch (System.Exception ex) {
    Hf.b(ex, "Failed to upload the file");
    }
 }

 /// <summary>
 /// Uploads from a caller-owned stream in overwrite mode, passing -1 as the size argument, and
 /// reports per-resource errors the same way UploadFile does.
 /// </summary>
 [IZ("UploadStream")]
 public void UploadStream(System.IO.Stream stream, System.String url) {
    WebDAVClientImpl self = this;
    if (stream == null)
       jV.n(1048577, "No local stream has been provided");
    if (jV.V(url))
       jV.n(1048577, "The URL is empty");
    self.CheckConnected();
    self.ResetState();
    try {
      try {
      self.d(0 ,"WebDAVClient.BeforeUploadStream.WebDAVClient", this.client);
      SBWebDAVClient.TElWebDAVErrorList errors = new SBWebDAVClient.TElWebDAVErrorList();
      try {
      this.client.UploadStream(stream, url, SBTypes.TSBFileTransferMode.ftmOverwrite, -1, locks, errors);
      self.ReportErrors(errors);
      }
     finally {
        System.Object temp = errors;
        jV.p(ref temp);
        errors = (SBWebDAVClient.TElWebDAVErrorList) temp;
     }

      } catch (System.Exception ex) {
      Hf.b(ex, "Failed to upload the file");
      }
    }
   finally {
   }

 }

 /// <summary>
 /// Unlike uploads, a download passes neither locks nor an error list.
 /// </summary>
 [IZ("DownloadFile")]
 public void DownloadFile(System.String url, System.String localFile) {
    WebDAVClientImpl self = this;
    if (jV.V(localFile))
       jV.n(1048577, "Local filename is empty");
    if (jV.V(url))
       jV.n(1048577, "The URL is empty");
    self.CheckConnected();
    self.ResetState();
    try {
    self.d(0 ,"WebDAVClient.BeforeDownloadFile.WebDAVClient", this.client);
    this.client.DownloadFile(url, localFile);
    } catch (System.Exception ex) {
    Hf.b(ex, "Failed to download the file");
    }
 }

 /// <summary>
 /// Writes the remote content into the caller's stream in overwrite mode, passing -1 as the size
 /// argument.
 /// </summary>
 [IZ("DownloadStream")]
 public void DownloadStream(string url, System.IO.Stream stream) {
    WebDAVClientImpl self = this;
    if (stream == null)
       jV.n(1048577, "No local stream has been provided");
    if (jV.V(url))
       jV.n(1048577, "The URL is empty");
    self.CheckConnected();
    self.ResetState();
    try {
      try {
      self.d(0 ,"WebDAVClient.BeforeDownloadFile.WebDAVClient", this.client);
      this.client.DownloadStream(url, stream, SBTypes.TSBFileTransferMode.ftmOverwrite, -1);
      } catch (System.Exception ex) {
      Hf.b(ex, "Failed to download the file");
      }
    }
   finally {
   }

 }

 /// <summary>
 /// Sends the same DeleteObject request with the same locks and error handling as DeleteDir; the
 /// two methods differ only in the hook name passed to d.
 /// </summary>
 [IZ("DeleteFile")]
 public void DeleteFile(System.String url) {
    WebDAVClientImpl self = this;
    if (jV.V(url))
       jV.n(1048577, "The URL is empty");
    self.CheckConnected();
    self.ResetState();
    try {
    self.d(0 ,"WebDAVClient.BeforeDeleteFile.WebDAVClient", this.client);
    SBWebDAVClient.TElWebDAVErrorList errors = new SBWebDAVClient.TElWebDAVErrorList();
    try {
    this.client.DeleteObject(url, locks, errors);
    self.ReportErrors(errors);
    }
   finally {
      System.Object temp = errors;
      jV.p(ref temp);
      errors = (SBWebDAVClient.TElWebDAVErrorList) temp;
   }

    } catch (System.Exception ex) {
    Hf.b(ex, "Operation failed");
    }
 }

 /// <summary>
 /// See DeleteFile; the request and its error reporting are the same.
 /// </summary>
 [IZ("DeleteDir")]
 public void DeleteDir(System.String url) {
    WebDAVClientImpl self = this;
    if (jV.V(url))
       jV.n(1048577, "The URL is empty");
    self.CheckConnected();
    self.ResetState();
    try {
    self.d(0 ,"WebDAVClient.BeforeDeleteDir.WebDAVClient", this.client);
    SBWebDAVClient.TElWebDAVErrorList errors = new SBWebDAVClient.TElWebDAVErrorList();
    try {
    this.client.DeleteObject(url, locks, errors);
    self.ReportErrors(errors);
    }
   finally {
      System.Object temp = errors;
      jV.p(ref temp);
      errors = (SBWebDAVClient.TElWebDAVErrorList) temp;
   }

    } catch (System.Exception ex) {
    Hf.b(ex, "Operation failed");
    }
 }

 /// <summary>
 /// exists is set to false before the catch calls Hf.b, so if that call returns, the caller gets
 /// false.
 /// </summary>
 [IZ("DirExists")]
 public System.Boolean DirExists(System.String url) {
    WebDAVClientImpl self = this;
    if (jV.V(url))
       jV.n(1048577, "The URL is empty");
    self.CheckConnected();
    self.ResetState();
    bool exists;
    try {
    self.d(0 ,"WebDAVClient.BeforeDirExists.WebDAVClient", this.client);
    exists = this.client.DirectoryExists(url);
    } catch (System.Exception ex) {
    exists = false;
    Hf.b(ex, "Operation failed");
    }
    return exists;
 }

 [IZ("FileExists")]
 public System.Boolean FileExists(System.String url) {
    WebDAVClientImpl self = this;
    if (jV.V(url))
       jV.n(1048577, "The URL is empty");
    self.CheckConnected();
    self.ResetState();
    bool exists;
    try {
    self.d(0 ,"WebDAVClient.BeforeFileExists.WebDAVClient", this.client);
    exists = this.client.FileExists(url);
    } catch (System.Exception ex) {
    exists = false;
    Hf.b(ex, "Operation failed");
    }
    return exists;
 }

 /// <summary>
 /// -1 is stored as the result when the client call raises an exception, so a caller that gets a
 /// value back can tell it apart from any real size of zero or more.
 /// </summary>
 [IZ("GetFileSize")]
 public System.Int64 GetFileSize(System.String url) {
    WebDAVClientImpl self = this;
    if (jV.V(url))
       jV.n(1048577, "The URL is empty");
    self.CheckConnected();
    self.ResetState();
    long size;
    try {
    self.d(0 ,"WebDAVClient.BeforeGetFileSize.WebDAVClient", this.client);
    size = this.client.GetFileSize(url);
    } catch (System.Exception ex) {
    size = -1L;
    Hf.b(ex, "Operation failed");
    }
    return size;
 }

 /// <summary>
 /// One level only (depth one); see ListDirectory for how files and folders are filtered.
 /// </summary>
 [IZ("ListDir")]
 public string ListDir(System.String url, System.Boolean includeFiles, System.Boolean includeDirs) {
    WebDAVClientImpl self = this;
    return self.ListDirectory(url, false, includeFiles, includeDirs);
 }

 /// <summary>
 /// Lists the whole subtree (infinite depth) and filters it the same way as ListDir.
 /// </summary>
 [IZ("ListDirRecursive")]
 public string ListDirRecursive(System.String url, System.Boolean includeFiles, System.Boolean includeDirs) {
    WebDAVClientImpl self = this;
    return self.ListDirectory(url, true, includeFiles, includeDirs);
 }

 /// <summary>
 /// Creates a collection at the URL and passes the current locks.
 /// </summary>
 [IZ("MakeDir")]
 public void MakeDir(System.String url) {
    WebDAVClientImpl self = this;
    if (jV.V(url))
       jV.n(1048577, "The URL is empty");
    self.CheckConnected();
    self.ResetState();
    try {
    self.d(0 ,"WebDAVClient.BeforeMakeDir.WebDAVClient", this.client);
    this.client.CreateCollection(url, locks);
    } catch (System.Exception ex) {
    Hf.b(ex, "Operation failed");
    }
 }

 /// <summary>
 /// The moveToRename flag, true by default, is passed with the current locks to client.Rename.
 /// </summary>
 [IZ("Rename")]
 public void Rename(System.String sourceUrl, System.String destUrl) {
    WebDAVClientImpl self = this;
    if (jV.V(sourceUrl))
       jV.n(1048577, "The source URL is empty");
    if (jV.V(destUrl))
       jV.n(1048577, "The destination URL is not set");
    self.ResetState();
    try {
    self.d(0 ,"WebDAVClient.BeforeRenameFile.WebDAVClient", this.client);
    this.client.Rename(sourceUrl, destUrl, moveToRename, locks);
    } catch (System.Exception ex) {
    Hf.b(ex, "Operation failed");
    }
 }

 /// <summary>
 /// overwriteOnCopy, false by default, decides the overwrite argument; per-resource failures are
 /// raised through ReportErrors.
 /// </summary>
 [IZ("Copy")]
 public void Copy(System.String sourceUrl, System.String destUrl) {
    WebDAVClientImpl self = this;
    if (jV.V(sourceUrl))
       jV.n(1048577, "The source URL is empty");
    if (jV.V(destUrl))
       jV.n(1048577, "The destination URL is not set");
    self.ResetState();
    try {
    self.d(0 ,"WebDAVClient.BeforeRenameFile.WebDAVClient", this.client);
    SBWebDAVClient.TElWebDAVErrorList errors = new SBWebDAVClient.TElWebDAVErrorList();
    try {
    this.client.CopyObject(sourceUrl, destUrl, overwriteOnCopy, locks, errors);
    self.ReportErrors(errors);
    }
   finally {
      System.Object temp = errors;
      jV.p(ref temp);
      errors = (SBWebDAVClient.TElWebDAVErrorList) temp;
   }

    } catch (System.Exception ex) {
    Hf.b(ex, "Operation failed");
    }
 }

 /// <summary>
 /// overwriteOnMove, false by default, decides the overwrite argument; per-resource failures are
 /// raised through ReportErrors.
 /// </summary>
 [IZ("Move")]
 public void Move(System.String sourceUrl, System.String destUrl) {
    WebDAVClientImpl self = this;
    if (jV.V(sourceUrl))
       jV.n(1048577, "The source URL is empty");
    if (jV.V(destUrl))
       jV.n(1048577, "The destination URL is not set");
    self.CheckConnected();
    self.ResetState();
    try {
    self.d(0 ,"WebDAVClient.BeforeRenameFile.WebDAVClient", this.client);
    SBWebDAVClient.TElWebDAVErrorList errors = new SBWebDAVClient.TElWebDAVErrorList();
    try {
    this.client.MoveObject(sourceUrl, destUrl, overwriteOnMove, locks, errors);
    self.ReportErrors(errors);
    }
   finally {
      System.Object temp = errors;
      jV.p(ref temp);
      errors = (SBWebDAVClient.TElWebDAVErrorList) temp;
   }

    } catch (System.Exception ex) {
    Hf.b(ex, "Operation failed");
    }
 }

 /// <summary>
 /// Scope and depth are converted from the stored integers inside the try, so anything raised for
 /// an out-of-range value goes to the same catch as request failures. The new lock is returned as
 /// XML text and is not added to locks; a caller who wants later calls to send it passes it to
 /// SetLocks.
 /// </summary>
 [IZ("Lock")]
 public string Lock(System.String url) {
    WebDAVClientImpl self = this;
    System.String result = "";
    if (jV.V(url))
       jV.n(1048577, "The URL is empty");
    self.CheckConnected();
    self.ResetState();
    try {
    self.d(0 ,"WebDAVClient.BeforeDownloadFile.Lock", this.client);
    SBWebDAVCommon.TElWebDAVLock davLock = this.client.Lock(url, this.client.Owner, self.LockScopeFromInt(lockScope), self.DepthFromInt(lockDepth), lockTimeout);
    try {
    result = davLock.ToXML(true, "", true, this.client.AllowHashSignInURL);
    }
   finally {
      System.Object temp = davLock;
      jV.p(ref temp);
      davLock = (SBWebDAVCommon.TElWebDAVLock) temp;
   }

    } catch (System.Exception ex) {
    Hf.b(ex, "Operation failed");
    }
    return result;
 }

 /// <summary>
 /// Takes a lock in the text form Lock returns; the error list goes to jV.p first, then the parsed
 /// lock, each in its own finally block.
 /// </summary>
 [IZ("Unlock")]
 public void Unlock(System.String url, System.String lockText) {
    WebDAVClientImpl self = this;
    if (jV.V(url))
       jV.n(1048577, "The URL is empty");
    if (jV.V(lockText))
       jV.n(1048577, "No lock string specified");
    self.CheckConnected();
    self.ResetState();
    try {
    self.d(0 ,"WebDAVClient.BeforeDownloadFile.Unlock", this.client);
    SBWebDAVCommon.TElWebDAVLock davLock = self.ParseLock(lockText);
    try {
    SBWebDAVClient.TElWebDAVErrorList errors = new SBWebDAVClient.TElWebDAVErrorList();
    try {
    this.client.Unlock(url, davLock, errors);
    self.ReportErrors(errors);
    }
   finally {
      System.Object temp = errors;
      jV.p(ref temp);
      errors = (SBWebDAVClient.TElWebDAVErrorList) temp;
   }

    }
   finally {
      System.Object temp = davLock;
      jV.p(ref temp);
      davLock = (SBWebDAVCommon.TElWebDAVLock) temp;
   }

    } catch (System.Exception ex) {
    Hf.b(ex, "Operation failed");
    }
 }

 /// <summary>
 /// Parses the lock text the same way Unlock does, but the refresh call takes no error list, so no
 /// OperationError events are raised.
 /// </summary>
 [IZ("RefreshLock")]
 public void RefreshLock(System.String url, System.String lockText) {
    WebDAVClientImpl self = this;
    if (jV.V(url))
       jV.n(1048577, "The URL is empty");
    if (jV.V(lockText))
       jV.n(1048577, "No lock string specified");
    self.CheckConnected();
    self.ResetState();
    try {
    self.d(0 ,"WebDAVClient.BeforeDownloadFile.RefreshLock", this.client);
    SBWebDAVCommon.TElWebDAVLock davLock = self.ParseLock(lockText);
    try {
    this.client.RefreshLock(url, davLock);
    }
   finally {
      System.Object temp = davLock;
      jV.p(ref temp);
      davLock = (SBWebDAVCommon.TElWebDAVLock) temp;
   }

    } catch (System.Exception ex) {
    Hf.b(ex, "Operation failed");
    }
 }

 /// <summary>
 /// Only PROPFIND and PROPPATCH are handled, through ReadProperties and ChangeProperties; any other
 /// method calls jV.n with code 1048577.
 /// </summary>
 [IZ("CustomRequest")]
 public string CustomRequest(string url, string method, string requestData) {
    WebDAVClientImpl self = this;
    System.String result = default(System.String);
    if (SBStrUtils.__Global.StringEquals("PROPFIND", method, true))
       result = self.ReadProperties(url, requestData);
    else if (SBStrUtils.__Global.StringEquals("PROPPATCH", method, true))
       result = self.ChangeProperties(url, requestData);
    else jV.n(1048577 ,"No input data");
    return result;
 }
#endregion

#region Public Class Constructor Support

 /// <summary>
 /// Returns the one static ClassInfo instance, which aF and m use to convert setting values.
 /// </summary>
 public override jW.CJ DS() {
    return sbx220k.WebDAVClientImpl.ClassInfo.Instance;
 }

 /// <summary>
 /// Describes the implementation class: Dv gives its type and i builds a new instance from a
 /// component and a context.
 /// </summary>
 public class ClassInfo : bqY.CB {
    public ClassInfo() { }

    internal static readonly sbx220k.WebDAVClientImpl.ClassInfo Instance;
    public override System.Type Dv() {
       return typeof(WebDAVClientImpl);
    }

    /// <summary>
    /// Runs once for the type, so every DS call returns the same instance.
    /// </summary>
    static ClassInfo() {
          Instance = new sbx220k.WebDAVClientImpl.ClassInfo();
    }

    public override object i(object component, object context) {
       return new WebDAVClientImpl(component, context);
    }

    public override void DC() {
       base.DC();
    }

    public override void Dy() {
       base.Dy();
    }

 }
#endregion

}

/// <summary>
/// Holds one mail address with its display name and comment; the setters and constructors trim the
/// input, pass it through bPf.oA or bPf.oh, and trim the result again.
/// </summary>
public class MailAddressEntry : jf {

#region Protected Internal Instance Fields
 protected internal string address;
 protected internal string displayName;
 protected internal string comment;
#endregion

#region Protected Internal Instance Methods
 /// <summary>
 /// Used by the constructors, by aK when the source is null, and by DG, so every field is set to
 /// the jV.g() value.
 /// </summary>
 protected internal void ResetFields() {
    this.address = jV.g();
    displayName = jV.g();
    comment = jV.g();
 }
#endregion
#region Public Instance Methods

 /// <summary>
 /// Copies the three fields from another entry as stored, without normalizing them again; a null
 /// source resets this entry instead, and a source of another type calls jV.M() first.
 /// </summary>
 public override void aK(jf source) {
    MailAddressEntry self = this;
    if (source == null) {
       self.ResetFields();
       return ;
    }

    if (!(source is sbx220k.MailAddressEntry))
       jV.M();
    this.address = ((sbx220k.MailAddressEntry) source).address;
    displayName = ((sbx220k.MailAddressEntry) source).displayName;
    comment = ((sbx220k.MailAddressEntry) source).comment;
 }

 /// <summary>
 /// Returns a new empty entry of this type.
 /// </summary>
 public override jf DP() {
    return new sbx220k.MailAddressEntry();
 }

 public MailAddressEntry() {
    MailAddressEntry self = this;
    self.ResetFields();
 }

 public MailAddressEntry(string address) {
    MailAddressEntry self = this;
    self.ResetFields();
    // Normalizes the address the same way SetAddress does, but this constructor accepts an empty
    // result.
    this.address = SBStrUtils.__Global.StringTrim(bPf.oA(SBStrUtils.__Global.StringTrim(address)));
 }

 public MailAddressEntry(string displayName, string address) {
    MailAddressEntry self = this;
    self.ResetFields();
    this.displayName = SBStrUtils.__Global.StringTrim(bPf.oh(SBStrUtils.__Global.StringTrim(displayName)));
    this.address = SBStrUtils.__Global.StringTrim(bPf.oA(SBStrUtils.__Global.StringTrim(address)));
 }

 public override void DG() {
    MailAddressEntry self = this;
    self.ResetFields();
    base.DG();
 }

 /// <summary>
 /// The comment is not considered, so an entry with only a comment set counts as empty.
 /// </summary>
 public System.Boolean IsEmpty() {
    return jV.V(this.address)&&jV.V(displayName);
 }

 public System.String GetAddress() {
    return this.address;
 }

 public System.String GetDisplayName() {
    return displayName;
 }

 public System.String GetComment() {
    return comment;
 }

 /// <summary>
 /// Normalizes first and then checks, so text that ends up empty after trimming calls jV.n with
 /// code 1048577 instead of being accepted.
 /// </summary>
 public void SetAddress(System.String value) {
    string trimmed = SBStrUtils.__Global.StringTrim(bPf.oA(SBStrUtils.__Global.StringTrim(value)));
    if (jV.V(trimmed))
       jV.n(1048577, "A mail address is required");
    this.address = trimmed;
 }

 public void SetDisplayName(System.String value) {
    displayName = SBStrUtils.__Global.StringTrim(bPf.oh(SBStrUtils.__Global.StringTrim(value)));
 }

 public void SetComment(System.String value) {
    comment = SBStrUtils.__Global.StringTrim(bPf.oh(SBStrUtils.__Global.StringTrim(value)));
 }
#endregion

#region Public Instance Properties

 /// <summary>
 /// The Address, DisplayName and Comment properties go through the Get and Set methods, so
 /// assignment through a property is normalized and checked the same way.
 /// </summary>
 [System.Runtime.CompilerServices.SpecialName]
 public System.String Address { 
    get {
    MailAddressEntry self = this;
    return self.GetAddress();
 } 
    set {
    MailAddressEntry self = this;
    self.SetAddress(value);
 } }

 [System.Runtime.CompilerServices.SpecialName]
 public System.String DisplayName { 
    get {
    MailAddressEntry self = this;
    return self.GetDisplayName();
 } 
    set {
    MailAddressEntry self = this;
    self.SetDisplayName(value);
 } }

 [System.Runtime.CompilerServices.SpecialName]
 public System.String Comment { 
    get {
    MailAddressEntry self = this;
    return self.GetComment();
 } 
    set {
    MailAddressEntry self = this;
    self.SetComment(value);
 } }
#endregion
}

/// <summary>
/// List of mail address entries; DK supplies new MailAddressEntry items and DF a new empty list of
/// this type.
/// </summary>
public class MailAddressList : jk, System.Collections.IList {

#region Public Instance Methods

 public override jk DF() {
    return new sbx220k.MailAddressList();
 }

 public override jf DK() {
    return new MailAddressEntry();
 }

 public MailAddressList() {
 }

 public override void DG() {
    base.DG();
 }

 [System.Runtime.CompilerServices.SpecialName]
 public sbx220k.MailAddressEntry GetItem(int index) {
    MailAddressList self = this;
    return self.GetEntry(index);
 }
#endregion

#region Protected Internal Instance Methods

 /// <summary>
 /// Casts the item that E returns, so an item of any other non-null type raises
 /// InvalidCastException.
 /// </summary>
 protected internal sbx220k.MailAddressEntry GetEntry(System.Int32 index) {
    MailAddressList self = this;
    return (sbx220k.MailAddressEntry) self.E(index);
 }
#endregion
}

/// <summary>
/// List whose DK supplies new bbd items and whose DF returns a new empty EntryList.
/// </summary>
public class EntryList : jk, System.Collections.IList {

#region Public Instance Methods

 public override jk DF() {
    return new sbx220k.EntryList();
 }

 public override jf DK() {
    return new sbx220k.bbd();
 }

 public EntryList() {
 }

 public override void DG() {
    base.DG();
 }
#endregion
}
}
