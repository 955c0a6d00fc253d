/*
 * Wraps an SNMP engine held in obj as a .NET Component. Properties, indexers and methods forward
 * each get, set or call to obj, and setter and method failures of type ipw50ax are rethrown as
 * IPWorksException. Going the other way, the class implements ipw50bi, and each call arriving
 * through that interface becomes one of the public On* events, with ipw50v arguments turned into
 * strings first. A caller fills properties such as Community, RemoteHost and the Obj* indexers,
 * then calls a Send method; incoming packets reach handlers through the ipw50bi callbacks. Dispose
 * releases the license, then obj.
 */
namespace nsoftware.IPWorks {
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using nsoftware.core;
using nsoftware.core.j2cs;

[DefaultEvent("OnTrap")]
[LicenseProvider(typeof(TCPProvider))]
public sealed partial class Snmp : Component, ipw50bi {

  /// <summary>
  /// The parameterless form passes a null string to the one-argument constructor.
  /// </summary>
  public Snmp() : this((string)null) {
  }

  /// <summary>
  /// Released and set to null in Dispose.
  /// </summary>
  private License license;

  /// <summary>
  /// Setting license to null after disposing it means a repeated Dispose skips it. obj is disposed
  /// before base.Dispose so the engine is gone before the Component teardown runs.
  /// </summary>
  protected override void Dispose(bool disposing) {
    if (license != null) {
      license.Dispose();
      license = null;
    }
    obj.Dispose();
    base.Dispose(disposing);
  }

  /// <summary>
  /// The two attributes make the designer show the name in parentheses and edit it through
  /// AboutTypeEditor. The getter always returns an empty string and the setter ignores its value.
  /// </summary>
  [ParenthesizePropertyName(true)]
  [EditorAttribute(typeof(AboutTypeEditor), typeof(UITypeEditor))]
    public string About {
        get{ 
          string ret = ""
;

          return ret;
        }
        set {
        }
    }
  /// <summary>
  /// Engine object that every property, indexer and method forwards to. Dispose disposes it.
  /// </summary>
  internal ipw50bf obj;

  /// <summary>
  /// Each event below has its own delegate type and is raised only from the matching ipw50bi method
  /// further down.
  /// </summary>
  [Description("Information about errors during data delivery.")]
  public event OnErrorHandler OnError;
  public delegate void OnErrorHandler(object sender, SnmpErrorEventArgs e);

  [Description("Fired when a GetBulkRequest packet is received.")]
  public event OnGetBulkRequestHandler OnGetBulkRequest;
  public delegate void OnGetBulkRequestHandler(object sender, SnmpGetBulkRequestEventArgs e);

  [Description("Fired when a GetNextRequest packet is received.")]
  public event OnGetNextRequestHandler OnGetNextRequest;
  public delegate void OnGetNextRequestHandler(object sender, SnmpGetNextRequestEventArgs e);

  [Description("Fired when a GetRequest packet is received.")]
  public event OnGetRequestHandler OnGetRequest;
  public delegate void OnGetRequestHandler(object sender, SnmpGetRequestEventArgs e);

  [Description("Fired when a GetResponse packet is received.")]
  public event OnGetResponseHandler OnGetResponse;
  public delegate void OnGetResponseHandler(object sender, SnmpGetResponseEventArgs e);

  [Description("Fired when a SetRequest packet is received.")]
  public event OnInformRequestHandler OnInformRequest;
  public delegate void OnInformRequestHandler(object sender, SnmpInformRequestEventArgs e);

  [Description("Fired for every packet sent or received.")]
  public event OnPDUTraceHandler OnPDUTrace;
  public delegate void OnPDUTraceHandler(object sender, SnmpPDUTraceEventArgs e);

  [Description("Fired when the component is ready to send data.")]
  public event OnReadyToSendHandler OnReadyToSend;
  public delegate void OnReadyToSendHandler(object sender, SnmpReadyToSendEventArgs e);

  [Description("Fired when a SetRequest packet is received.")]
  public event OnSetRequestHandler OnSetRequest;
  public delegate void OnSetRequestHandler(object sender, SnmpSetRequestEventArgs e);

  [Description("Fired when a SNMP trap packet is received.")]
  public event OnTrapHandler OnTrap;
  public delegate void OnTrapHandler(object sender, SnmpTrapEventArgs e);

  /// <summary>
  /// Each callback checks for subscribers first, so nothing is allocated or converted when no one
  /// listens. Every ipw50v argument goes through ipw50v.a before a handler sees it.
  /// </summary>
  void ipw50bi.a(int errorCode, ipw50v description) {
    if (OnError != null) {
      SnmpErrorEventArgs ev = new SnmpErrorEventArgs();
      ev._ErrorCode = (int)errorCode;
      ev._Description = ipw50v.a((ipw50v)description);
      OnError(this, ev);
    }
  }

  /// <summary>
  /// This has the same parameter list as ipw50bi.b and ipw50bi.c for GetResponse and InformRequest
  /// below. Only the method name decides which event fires, so renaming one of them swaps events.
  /// </summary>
  void ipw50bi.a(int requestId, ipw50v community, int nonRepeaters, int maxRepetitions, ipw50v sourceAddress, int sourcePort) {
    if (OnGetBulkRequest != null) {
      SnmpGetBulkRequestEventArgs ev = new SnmpGetBulkRequestEventArgs();
      ev._RequestId = (int)requestId;
      ev._Community = ipw50v.a((ipw50v)community);
      ev._NonRepeaters = (int)nonRepeaters;
      ev._MaxRepetitions = (int)maxRepetitions;
      ev._SourceAddress = ipw50v.a((ipw50v)sourceAddress);
      ev._SourcePort = (int)sourcePort;
      OnGetBulkRequest(this, ev);
    }
  }

  /// <summary>
  /// ipw50bi.b (GetRequest) and ipw50bi.c (SetRequest) share this signature, and the three are told
  /// apart only by name.
  /// </summary>
  void ipw50bi.a(int requestId, ipw50v community, ipw50v sourceAddress, int sourcePort) {
    if (OnGetNextRequest != null) {
      SnmpGetNextRequestEventArgs ev = new SnmpGetNextRequestEventArgs();
      ev._RequestId = (int)requestId;
      ev._Community = ipw50v.a((ipw50v)community);
      ev._SourceAddress = ipw50v.a((ipw50v)sourceAddress);
      ev._SourcePort = (int)sourcePort;
      OnGetNextRequest(this, ev);
    }
  }

  void ipw50bi.b(int requestId, ipw50v community, ipw50v sourceAddress, int sourcePort) {
    if (OnGetRequest != null) {
      SnmpGetRequestEventArgs ev = new SnmpGetRequestEventArgs();
      ev._RequestId = (int)requestId;
      ev._Community = ipw50v.a((ipw50v)community);
      ev._SourceAddress = ipw50v.a((ipw50v)sourceAddress);
      ev._SourcePort = (int)sourcePort;
      OnGetRequest(this, ev);
    }
  }

  /// <summary>
  /// Error status and index are copied straight into the event args. InformRequest below takes the
  /// same six parameters under the name c.
  /// </summary>
  void ipw50bi.b(int requestId, ipw50v community, int errorStatus, int errorIndex, ipw50v sourceAddress, int sourcePort) {
    if (OnGetResponse != null) {
      SnmpGetResponseEventArgs ev = new SnmpGetResponseEventArgs();
      ev._RequestId = (int)requestId;
      ev._Community = ipw50v.a((ipw50v)community);
      ev._ErrorStatus = (int)errorStatus;
      ev._ErrorIndex = (int)errorIndex;
      ev._SourceAddress = ipw50v.a((ipw50v)sourceAddress);
      ev._SourcePort = (int)sourcePort;
      OnGetResponse(this, ev);
    }
  }

  void ipw50bi.c(int requestId, ipw50v community, int errorStatus, int errorIndex, ipw50v sourceAddress, int sourcePort) {
    if (OnInformRequest != null) {
      SnmpInformRequestEventArgs ev = new SnmpInformRequestEventArgs();
      ev._RequestId = (int)requestId;
      ev._Community = ipw50v.a((ipw50v)community);
      ev._ErrorStatus = (int)errorStatus;
      ev._ErrorIndex = (int)errorIndex;
      ev._SourceAddress = ipw50v.a((ipw50v)sourceAddress);
      ev._SourcePort = (int)sourcePort;
      OnInformRequest(this, ev);
    }
  }

  /// <summary>
  /// The cast makes no copy, so a handler gets the same array reference that was passed in, and
  /// changes it makes are visible to the caller.
  /// </summary>
  void ipw50bi.a(byte[] PDU, ipw50v sourceAddress) {
    if (OnPDUTrace != null) {
      SnmpPDUTraceEventArgs ev = new SnmpPDUTraceEventArgs();
      ev._PDUB = (byte[])PDU;
      ev._SourceAddress = ipw50v.a((ipw50v)sourceAddress);
      OnPDUTrace(this, ev);
    }
  }

  /// <summary>
  /// Carries no data. The empty args object only signals readiness.
  /// </summary>
  void ipw50bi.a() {
    if (OnReadyToSend != null) {
      SnmpReadyToSendEventArgs ev = new SnmpReadyToSendEventArgs();
      OnReadyToSend(this, ev);
    }
  }

  void ipw50bi.c(int requestId, ipw50v community, ipw50v sourceAddress, int sourcePort) {
    if (OnSetRequest != null) {
      SnmpSetRequestEventArgs ev = new SnmpSetRequestEventArgs();
      ev._RequestId = (int)requestId;
      ev._Community = ipw50v.a((ipw50v)community);
      ev._SourceAddress = ipw50v.a((ipw50v)sourceAddress);
      ev._SourcePort = (int)sourcePort;
      OnSetRequest(this, ev);
    }
  }

  /// <summary>
  /// Unlike the request callbacks, this one has no request id. Generic and specific types and the
  /// time stamp pass through as plain ints.
  /// </summary>
  void ipw50bi.a(ipw50v community, ipw50v enterprise, ipw50v agentAddress, int genericType, int specificType, int timeStamp, ipw50v sourceAddress, int sourcePort) {
    if (OnTrap != null) {
      SnmpTrapEventArgs ev = new SnmpTrapEventArgs();
      ev._Community = ipw50v.a((ipw50v)community);
      ev._Enterprise = ipw50v.a((ipw50v)enterprise);
      ev._AgentAddress = ipw50v.a((ipw50v)agentAddress);
      ev._GenericType = (int)genericType;
      ev._SpecificType = (int)specificType;
      ev._TimeStamp = (int)timeStamp;
      ev._SourceAddress = ipw50v.a((ipw50v)sourceAddress);
      ev._SourcePort = (int)sourcePort;
      OnTrap(this, ev);
    }
  }

  /// <summary>
  /// The setter has no try block, so a failure in obj.ac reaches the caller untranslated, unlike
  /// most setters here.
  /// </summary>
  [Browsable(false)] [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public int CharsetMode {
    get {
      int ret = obj.ci();
      return ret;
    }
    set {
      obj.ac((int)value);
    }
  }

  /// <summary>
  /// DefaultValue only tells the designer what counts as the default. It does not set the value,
  /// which always comes from obj.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] [Category("SNMP")]
  [DefaultValue(true)]
  [Description("Enables or disables data reception.")] 
  [Browsable(false)] public bool AcceptData {
    get {
      bool ret = obj.ae();
      return ret;
    }
    set {
      // The setter calls through a cast to ipw50bd. If obj were not one, the InvalidCastException
      // would pass through untouched, since the catch only handles ipw50ax.
      try {
        ((ipw50bd)obj).g((bool)value);
      }
      catch(ipw50ax exception) {
        throw new IPWorksException(exception);
      }

    }
  }

  /// <summary>
  /// The property is visible in the grid but Hidden from designer serialization, so it is never
  /// written into generated code. The getter casts an int to SnmpActions without checking that the
  /// value names a member.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] [Category("SNMP")]
  [DefaultValue(SnmpActions.None)]
  [Description("An action code for the component.")] 
  [Browsable(true)] public SnmpActions Action {
    get {
      SnmpActions ret = (SnmpActions)obj.n();
      return ret;
    }
    set {
      try {
        obj.k((int)value);
      }
      catch(ipw50ax exception) {
        throw new IPWorksException(exception);
      }

    }
  }

  /// <summary>
  /// Like AcceptData, this setter goes through the ipw50bd cast.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] [Category("SNMP")]
  [DefaultValue(false)]
  [Description("Enables or disables sending and receiving of SNMP packets.")] 
  [Browsable(false)] public bool Active {
    get {
      bool ret = obj.ak();
      return ret;
    }
    set {
      try {
        ((ipw50bd)obj).e((bool)value);
      }
      catch(ipw50ax exception) {
        throw new IPWorksException(exception);
      }

    }
  }

  /// <summary>
  /// The value is converted with ipw50v.a in both directions. The "public" default is a designer
  /// hint and is not assigned by this code.
  /// </summary>
  [Category("SNMP")]
  [Description("The community string used to authenticate SNMP packets.")] 
  [DefaultValue("public"), Browsable(true)] public string Community {
    get {
      string ret = ipw50v.a((ipw50v)obj.g());
      return ret;
    }
    set {
      try {
        obj.b(ipw50v.a((string)value));
      }
      catch(ipw50ax exception) {
        throw new IPWorksException(exception);
      }

    }
  }

  /// <summary>
  /// Getters here are outside any try, so only setter failures are wrapped in IPWorksException.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] [Category("SNMP")]
  [DefaultValue(0)]
  [Description("Index of the first variable (object) that caused an error.")] 
  [Browsable(false)] public int ErrorIndex {
    get {
      int ret = obj.m();
      return ret;
    }
    set {
      try {
        obj.d((int)value);
      }
      catch(ipw50ax exception) {
        throw new IPWorksException(exception);
      }

    }
  }

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] [Category("SNMP")]
  [DefaultValue(0)]
  [Description("Status code for outgoing 'GET RESPONSE' packets.")] 
  [Browsable(false)] public int ErrorStatus {
    get {
      int ret = obj.h();
      return ret;
    }
    set {
      try {
        obj.i((int)value);
      }
      catch(ipw50ax exception) {
        throw new IPWorksException(exception);
      }

    }
  }

  /// <summary>
  /// The 2048 default is advisory for the designer. The real size is whatever obj.am reports.
  /// </summary>
  [Category("SNMP")]
  [DefaultValue(2048)]
  [Description("The size in bytes of the incoming queue of the socket.")] 
  [Browsable(true)] public int InBufferSize {
    get {
      int ret = obj.am();
      return ret;
    }
    set {
      try {
        obj.t((int)value);
      }
      catch(ipw50ax exception) {
        throw new IPWorksException(exception);
      }

    }
  }

  /// <summary>
  /// Unlike Community, the string goes to obj unconverted, and it goes through the ipw50bd cast.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] [Category("SNMP")]
  [DefaultValue("")]
  [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")] 
  [Browsable(true)] public string LocalHost {
    get {
      string ret = obj.y();
      return ret;
    }
    set {
      try {
        ((ipw50bd)obj).a((string)value);
      }
      catch(ipw50ax exception) {
        throw new IPWorksException(exception);
      }

    }
  }

  /// <summary>
  /// 0 is the designer default. The meaning of 0 to the engine is not decided here.
  /// </summary>
  [Category("SNMP")]
  [DefaultValue(0)]
  [Description("The UDP port in the local host where the SNMP component listens to.")] 
  [Browsable(true)] public int LocalPort {
    get {
      int ret = obj.aj();
      return ret;
    }
    set {
      try {
        obj.x((int)value);
      }
      catch(ipw50ax exception) {
        throw new IPWorksException(exception);
      }

    }
  }

  /// <summary>
  /// Paired with NonRepeaters below. Both are plain ints stored in obj.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] [Category("SNMP")]
  [DefaultValue(0)]
  [Description("Used by 'BULK REQUEST' packets.")] 
  [Browsable(false)] public int MaxRepetitions {
    get {
      int ret = obj.p();
      return ret;
    }
    set {
      try {
        obj.h((int)value);
      }
      catch(ipw50ax exception) {
        throw new IPWorksException(exception);
      }

    }
  }

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] [Category("SNMP")]
  [DefaultValue(0)]
  [Description("Used by 'BULK REQUEST' packets.")] 
  [Browsable(false)] public int NonRepeaters {
    get {
      int ret = obj.w();
      return ret;
    }
    set {
      try {
        obj.e((int)value);
      }
      catch(ipw50ax exception) {
        throw new IPWorksException(exception);
      }

    }
  }

  /// <summary>
  /// Read and written as an int through obj. The indexers below take an index argument that is
  /// passed on to obj unchanged.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] [Category("SNMP")]
  [DefaultValue(0)]
  [Description("Number of objects in the current request.")] 
  [Browsable(false)] public int ObjCount {
    get {
      int ret = obj.u();
      return ret;
    }
    set {
      try {
        obj.q((int)value);
      }
      catch(ipw50ax exception) {
        throw new IPWorksException(exception);
      }

    }
  }

  /// <summary>
  /// Backing field for ObjId, returned as-is by the property.
  /// </summary>
  ObjIdIndexer _ObjId;
  /// <summary>
  /// Indexer that reads and writes object identifiers through obj by position. Index failures of
  /// type ipw50ax surface as IPWorksException. It holds its own obj field, separate from the outer
  /// one.
  /// </summary>
  public class ObjIdIndexer {
    private ipw50bf obj;
    public string this[int index] {
      get {
        try {
          return ipw50v.a((ipw50v)obj.n(index));
        }
        catch(ipw50ax exception) {
          throw new IPWorksException(exception);
        }
      }
      set {
        try {
          obj.a((int)index, ipw50v.a((string)value));
        }
        catch(ipw50ax exception) {
          throw new IPWorksException(exception);
        }
      }
    }
  }
  /// <summary>
  /// Returns the stored indexer instance and lets a caller replace it. It does not create one.
  /// </summary>
  public ObjIdIndexer ObjId {
    get {
      ObjIdIndexer ret = this._ObjId;
      return ret;
    }
    set {
      this._ObjId = value;
    }
  }

  /// <summary>
  /// Backing field for ObjType.
  /// </summary>
  ObjTypeIndexer _ObjType;
  /// <summary>
  /// Same pattern as ObjIdIndexer, but the value is an int cast to SnmpObjTypes, unchecked in
  /// either direction.
  /// </summary>
  public class ObjTypeIndexer {
    private ipw50bf obj;
    public SnmpObjTypes this[int index] {
      get {
        try {
          return (SnmpObjTypes)obj.o(index);
        }
        catch(ipw50ax exception) {
          throw new IPWorksException(exception);
        }
      }
      set {
        try {
          obj.a((int)index, (int)value);
        }
        catch(ipw50ax exception) {
          throw new IPWorksException(exception);
        }
      }
    }
  }
  public ObjTypeIndexer ObjType {
    get {
      ObjTypeIndexer ret = this._ObjType;
      return ret;
    }
    set {
      this._ObjType = value;
    }
  }

  /// <summary>
  /// Backing field for ObjValueB.
  /// </summary>
  ObjValueBIndexer _ObjValueB;
  /// <summary>
  /// Raw-bytes view of each object's value, read with obj.l and written with obj.a(int, byte[]).
  /// </summary>
  public class ObjValueBIndexer {
    private ipw50bf obj;
    public byte[] this[int index] {
      get {
        try {
          return (byte[])obj.l(index);
        }
        catch(ipw50ax exception) {
          throw new IPWorksException(exception);
        }
      }
      set {
        try {
          obj.a((int)index, (byte[])value);
        }
        catch(ipw50ax exception) {
          throw new IPWorksException(exception);
        }
      }
    }
  }
  public ObjValueBIndexer ObjValueB {
    get {
      ObjValueBIndexer ret = this._ObjValueB;
      return ret;
    }
    set {
      this._ObjValueB = value;
    }
  }

  /// <summary>
  /// Backing field for ObjValue.
  /// </summary>
  ObjValueIndexer _ObjValue;
  /// <summary>
  /// String view of the same slot ObjValueB exposes. Both read obj.l(index), so a write through one
  /// changes what the other returns.
  /// </summary>
  public class ObjValueIndexer {
    private ipw50bf obj;
    public string this[int index] {
      get {
        try {
          // The bytes from obj.l pass through ipw50m.a to become a string.
          return ipw50m.a(obj.l(index));
        }
        catch(ipw50ax exception) {
          throw new IPWorksException(exception);
        }
      }
      set {
        try {
          // The string is turned back through ipw50m.a before being stored at the same index.
          obj.a((int)index, ipw50m.a((string)value));
        }
        catch(ipw50ax exception) {
          throw new IPWorksException(exception);
        }
      }
    }
  }
  public ObjValueIndexer ObjValue {
    get {
      ObjValueIndexer ret = this._ObjValue;
      return ret;
    }
    set {
      this._ObjValue = value;
    }
  }

  [Category("SNMP")]
  [DefaultValue(2048)]
  [Description("The size in bytes of the outgoing queue of the socket.")] 
  [Browsable(true)] public int OutBufferSize {
    get {
      int ret = obj.ah();
      return ret;
    }
    set {
      try {
        obj.v((int)value);
      }
      catch(ipw50ax exception) {
        throw new IPWorksException(exception);
      }

    }
  }

  /// <summary>
  /// The string goes straight to obj.b without ipw50v conversion, unlike Community.
  /// </summary>
  [Category("SNMP")]
  [DefaultValue("")]
  [Description("The address of the remote host.  Domain names are resolved to IP addresses.")] 
  [Browsable(true)] public string RemoteHost {
    get {
      string ret = obj.af();
      return ret;
    }
    set {
      try {
        obj.b((string)value);
      }
      catch(ipw50ax exception) {
        throw new IPWorksException(exception);
      }

    }
  }

  /// <summary>
  /// The designer default is 0. The runtime value comes from obj.aa.
  /// </summary>
  [Category("SNMP")]
  [DefaultValue(0)]
  [Description("The UDP port where the remote SNMP agent is listening.")] 
  [Browsable(true)] public int RemotePort {
    get {
      int ret = obj.aa();
      return ret;
    }
    set {
      try {
        obj.y((int)value);
      }
      catch(ipw50ax exception) {
        throw new IPWorksException(exception);
      }

    }
  }

  /// <summary>
  /// The designer default is 1. Whether the engine changes it after a send is not visible here.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] [Category("SNMP")]
  [DefaultValue(1)]
  [Description("The request-id to mark outgoing packets with.")] 
  [Browsable(false)] public int RequestId {
    get {
      int ret = obj.o();
      return ret;
    }
    set {
      try {
        obj.f((int)value);
      }
      catch(ipw50ax exception) {
        throw new IPWorksException(exception);
      }

    }
  }

  /// <summary>
  /// Uses the ipw50bd cast in its setter, as AcceptData, Active and LocalHost do.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] [Category("SNMP")]
  [DefaultValue(false)]
  [Description("If set to True, allows more than one instance of the component to be Active on the same LocalPort .")] 
  [Browsable(false)] public bool ShareLocalPort {
    get {
      bool ret = obj.al();
      return ret;
    }
    set {
      try {
        ((ipw50bd)obj).c((bool)value);
      }
      catch(ipw50ax exception) {
        throw new IPWorksException(exception);
      }

    }
  }

  /// <summary>
  /// The int from obj.b is cast to SnmpSNMPVersions without validation.
  /// </summary>
  [Browsable(true)]
  [Category("SNMP")]
  [DefaultValue(SnmpSNMPVersions.snmpVersion1)]
  [Description("Version of SNMP used for outgoing packets.")] 
  public SnmpSNMPVersions SNMPVersion {
    get {
      SnmpSNMPVersions ret = (SnmpSNMPVersions)obj.b();
      return ret;
    }
    set {
      try {
        obj.p((int)value);
      }
      catch(ipw50ax exception) {
        throw new IPWorksException(exception);
      }

    }
  }

  /// <summary>
  /// Read-only, with no try block. The returned object is whatever obj.ac gives.
  /// </summary>
  [Browsable(false)] [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] [Category("SNMP")]
  [DefaultValue(null)]
  [Description("The handle of the main socket used by the component.")] 
  public object SocketHandle {
    get {
      object ret = obj.ac();
      return ret;
    }
  }

  /// <summary>
  /// Both directions use the ipw50v conversion, as Community does.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] [Browsable(false)] [Category("SNMP")]
  [DefaultValue("")]
  [Description("The address of the object generating the trap.")] 
  public string TrapAgentAddress {
    get {
      string ret = ipw50v.a((ipw50v)obj.f());
      return ret;
    }
    set {
      try {
        obj.c(ipw50v.a((string)value));
      }
      catch(ipw50ax exception) {
        throw new IPWorksException(exception);
      }

    }
  }

  /// <summary>
  /// Same conversion pattern as TrapAgentAddress.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] [Browsable(false)] [Category("SNMP")]
  [DefaultValue("")]
  [Description("The type of the object generating the trap.")] 
  public string TrapEnterprise {
    get {
      string ret = ipw50v.a((ipw50v)obj.r());
      return ret;
    }
    set {
      try {
        obj.a(ipw50v.a((string)value));
      }
      catch(ipw50ax exception) {
        throw new IPWorksException(exception);
      }

    }
  }

  /// <summary>
  /// The int is cast to SnmpTrapGenericTypes unchecked. The designer default is snmpTrapColdStart.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] [Category("SNMP")]
  [DefaultValue(SnmpTrapGenericTypes.snmpTrapColdStart)]
  [Description("The generic type of the trap being sent.")] 
  [Browsable(false)] public SnmpTrapGenericTypes TrapGenericType {
    get {
      SnmpTrapGenericTypes ret = (SnmpTrapGenericTypes)obj.s();
      return ret;
    }
    set {
      try {
        obj.j((int)value);
      }
      catch(ipw50ax exception) {
        throw new IPWorksException(exception);
      }

    }
  }

  /// <summary>
  /// A plain int passed through to obj.m.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] [Category("SNMP")]
  [DefaultValue(0)]
  [Description("The specific type of the trap being sent.")] 
  [Browsable(false)] public int TrapSpecificType {
    get {
      int ret = obj.k();
      return ret;
    }
    set {
      try {
        obj.m((int)value);
      }
      catch(ipw50ax exception) {
        throw new IPWorksException(exception);
      }

    }
  }

  /// <summary>
  /// As an int in hundredths, the largest value 2,147,483,647 covers about 248.5 days. One minute
  /// is 6000.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] [Category("SNMP")]
  [DefaultValue(0)]
  [Description("Time passed since the agent was initialized (in hundredths of a second).")] 
  [Browsable(false)] public int TrapTimeStamp {
    get {
      int ret = obj.l();
      return ret;
    }
    set {
      try {
        obj.g((int)value);
      }
      catch(ipw50ax exception) {
        throw new IPWorksException(exception);
      }

    }
  }

  /// <summary>
  /// Forwards to obj.ch, and any ipw50ax becomes IPWorksException.
  /// </summary>
  public void DoEvents() {
    try {
    obj.ch();
    }
    catch(ipw50ax exception) {
      throw new IPWorksException(exception);
    }
  }

  /// <summary>
  /// Forwards to obj.x with no arguments. Which fields it clears is decided inside obj.
  /// </summary>
  public void Reset() {
    try {
    obj.x();
    }
    catch(ipw50ax exception) {
      throw new IPWorksException(exception);
    }
  }

  /// <summary>
  /// No argument is passed, so the request is built from whatever state obj already holds, such as
  /// values stored by the setters above.
  /// </summary>
  public void SendGetBulkRequest() {
    try {
    obj.q();
    }
    catch(ipw50ax exception) {
      throw new IPWorksException(exception);
    }
  }

  /// <summary>
  /// Same shape as SendGetBulkRequest, forwarding to obj.d.
  /// </summary>
  public void SendGetNextRequest() {
    try {
    obj.d();
    }
    catch(ipw50ax exception) {
      throw new IPWorksException(exception);
    }
  }

  /// <summary>
  /// Forwards to obj.j.
  /// </summary>
  public void SendGetRequest() {
    try {
    obj.j();
    }
    catch(ipw50ax exception) {
      throw new IPWorksException(exception);
    }
  }

  /// <summary>
  /// Forwards to obj.t, which draws on whatever ErrorStatus, ErrorIndex and RequestId obj holds at
  /// the time of the call.
  /// </summary>
  public void SendGetResponse() {
    try {
    obj.t();
    }
    catch(ipw50ax exception) {
      throw new IPWorksException(exception);
    }
  }

  /// <summary>
  /// Forwards to obj.i.
  /// </summary>
  public void SendInformRequest() {
    try {
    obj.i();
    }
    catch(ipw50ax exception) {
      throw new IPWorksException(exception);
    }
  }

  /// <summary>
  /// Forwards to obj.v.
  /// </summary>
  public void SendSetRequest() {
    try {
    obj.v();
    }
    catch(ipw50ax exception) {
      throw new IPWorksException(exception);
    }
  }

  /// <summary>
  /// Forwards to obj.c. Trap fields such as TrapEnterprise and TrapGenericType are stored in obj by
  /// their setters, not passed here.
  /// </summary>
  public void SendTrap() {
    try {
    obj.c();
    }
    catch(ipw50ax exception) {
      throw new IPWorksException(exception);
    }
  }


 private static readonly object licenseManagerLock = new object();
}
}
