/*
 * Sends port-knock sequences: each configured port on a target host is touched in turn, by a
 * one-byte UDP datagram or by a TCP connection that is closed straight away. Rule strings are
 * parsed by ParseRuleString into two lists of TElPortKnockEntry, one used before connecting and
 * one after disconnecting. Knock picks one of these lists, pushes the proxy, tunnel and binding
 * settings onto one shared TElSocket, and then walks the entries in order. DNS events from that
 * socket are re-raised with the component as sender. Rules must be set before Knock is called, and
 * Destroy frees the entries, lists, socket and helper objects.
 */
using System;
using SBLists;
using SBTypes;
using SBUtils;
using SBStrUtils;
using SBBaseClasses;
using SBSocket;
using SBDNSSECTypes;
using SBStringList;
namespace SBPortKnock
{
[PopulateAsyncMethods(true)]
public class TElPortKnock : TSBControlBase
{
 /// <summary>
 /// The one socket reused for every knock and every DNS lookup; it is created in the constructor
 /// and freed in Destroy.
 /// </summary>
 protected internal TElSocket FSocket;
 // internal
 protected internal string FAddress;
 /// <summary>
 /// Passed as the timeout to both SendTo and AsyncConnect for each entry; the constructor sets it
 /// to 15000.
 /// </summary>
 protected internal int FTimeout;
 /// <summary>
 /// Holds the TElPortKnockEntry items parsed from BeforeConnectRules (After = false); Knock uses it
 /// when KnockToClose is false.
 /// </summary>
 protected internal ArrayList FBeforeList;
 /// <summary>
 /// Holds the entries parsed from AfterDisconnectRules (After = true); Knock uses it when
 /// KnockToClose is true.
 /// </summary>
 protected internal ArrayList FAfterList;
 /// <summary>
 /// Holds the rule text as given; the setter stores it before parsing, so a rejected rule string
 /// still remains here.
 /// </summary>
 protected internal string FBeforeConnectRules;
 protected internal string FAfterDisconnectRules;
 protected internal TElClientSocketBinding FSocketBinding;
 // events
 protected internal TSBDNSKeyNeededEvent FOnDNSKeyNeeded;
 protected internal TSBDNSKeyValidateEvent FOnDNSKeyValidate;
 protected internal TSBDNSResolveEvent FOnDNSResolve;
 // fields
 protected internal int FSocksAuthentication;
 protected internal string FSocksPassword;
 protected internal int FSocksPort;
 protected internal string FSocksServer;
 protected internal string FSocksUserCode;
 protected internal int FSocksVersion;
 protected internal bool FUseSocks;
 protected internal bool FSocksUseIPv6;
 protected internal bool FUseWebTunneling;
 protected internal string FWebTunnelAddress;
 protected internal int FWebTunnelAuthentication;
 protected internal string FWebTunnelPassword;
 protected internal int FWebTunnelPort;
 protected internal string FWebTunnelUserId;
 protected internal SBStringList.TElStringList FWebTunnelRequestHeaders;
 protected internal SBStringList.TElStringList FWebTunnelResponseHeaders;
 protected internal string FWebTunnelResponseBody;
 /// <summary>
 /// Reset to 0 before each knock and then refreshed from the socket, so it reflects only the last
 /// entry attempted.
 /// </summary>
 protected internal int FProxyResult;
 #region Property access methods
 protected internal bool GetUseIPv6()
 {
  bool result = FSocket.UseIPv6;
  return result;
 } // GetUseIPv6
 
 protected internal bool GetUsingIPv6()
 {
  bool result = FSocket.UsingIPv6;
  return result;
 } // GetUsingIPv6
 
 /// <summary>
 /// Not kept in a field; the value lives on the shared socket, so UseIPv6 and the socket's own
 /// setting always agree.
 /// </summary>
 protected internal void SetUseIPv6(bool Value)
 {
  FSocket.UseIPv6 = Value;
 } // SetUseIPv6
 
 protected internal SBSocket.TElDNSSettings GetDNS()
 {
  SBSocket.TElDNSSettings result = FSocket.DNS;
  return result;
 } // GetDNS
 
 /// <summary>
 /// Copies into the socket's existing DNS settings object rather than replacing it, so the socket
 /// keeps its own instance.
 /// </summary>
 protected internal void SetDNS(SBSocket.TElDNSSettings AValue)
 {
  FSocket.DNS.Assign(AValue);
 } // SetDNS
 
 /// <summary>
 /// SOCKS and web tunneling exclude each other: turning one on turns the other off. Turning it off
 /// leaves the other as it is, so the two setters cannot loop.
 /// </summary>
 protected internal void SetUseSocks(bool Value)
 {
  FUseSocks = Value;
  if (Value)
   UseWebTunneling = false;
 } // SetUseSocks
 
 protected internal void SetUseWebTunneling(bool Value)
 {
  FUseWebTunneling = Value;
  if (Value)
   UseSocks = false;
 } // SetUseWebTunneling
 
 protected internal void SetSocketBinding(SBSocket.TElClientSocketBinding Value)
 {
  FSocketBinding.Assign(Value);
 } // SetSocketBinding
 #endregion
 
 /// <summary>
 /// Re-raises with the component as sender; Key and ReleaseKey are ref parameters, so a handler's
 /// choices flow back to the socket.
 /// </summary>
 protected internal void HandleDNSKeyNeeded(object Sender, string Owner, ushort KeyTag, byte Algorithm, ref SBDNSSECTypes.TElDNSPublicKeyRecord Key, ref bool ReleaseKey)
 {
  if (FOnDNSKeyNeeded != null)
   FOnDNSKeyNeeded(this, Owner, KeyTag, Algorithm, ref Key, ref ReleaseKey);
 } // HandleDNSKeyNeeded
 
 /// <summary>
 /// With no handler, this throws error 42832 instead of leaving Valid unchanged, so the key is not
 /// silently taken as valid or invalid.
 /// </summary>
 protected internal void HandleDNSKeyValidate(object Sender, SBDNSSECTypes.TElDNSPublicKeyRecord Key, ref bool Valid)
 {
  if (FOnDNSKeyValidate != null) 
   FOnDNSKeyValidate(this, Key, ref Valid);
  else
   throw new EElPortKnockError(42832, "DNS key validation handler is not assigned. Please handle the OnDNSKeyValidate event and implement proper key validation code there.");
 } // HandleDNSKeyValidate
 
 protected internal void HandleDNSResolve(object Sender, string HostName, SBDNSSECTypes.TElDNSResourceRecordSet Response, int aResult, byte SecurityStatus)
 {
  if (FOnDNSResolve != null)
   FOnDNSResolve(this, HostName, Response, aResult, SecurityStatus);
 } // HandleDNSResolve
 
 /// <summary>
 /// Parses comma-separated entries of the form "port" or "port:protocol". A bare port, or "tcp",
 /// gives protocol 0; "udp" gives protocol 1, and the protocol name may be in any case. Example:
 /// "7000, 8000:UDP, 9000:tcp" yields (7000,0), (8000,1) and (9000,0). When AddTo is null, the
 /// string is only checked.
 /// </summary>
 protected internal static bool ParseRuleString(string value, bool After, TElPortKnock AddTo)
 {
  bool result = false;
  int ErrCode = 0;
  int Port = 0;
  // Clears the target list first, so each assignment replaces the old rules; if parsing fails, any
  // entries added before the failure stay.
  if (AddTo != null)
   AddTo.ClearPorts(After);
  string[] pts = SBStrUtils.__Global.StringSplit(value, ',');
  if (pts != null)
  {
   for (int i = 0; i <= pts.Length - 1; i++)
   {
    string s = SBStrUtils.__Global.StringTrim(pts[i]);
    int x = SBStrUtils.__Global.StringIndexOf(s, ':');
    if (x < 0)
    {
     // A bare entry that is not a number, such as "abc", is skipped without failing the parse;
     // "abc:tcp" fails instead.
     SBUtils.__Global.Val(s, ref Port, ref ErrCode);
     if (ErrCode == 0)
     {
      if (AddTo != null)
       AddTo.AddPort(Port, 0, After);
      else
      {
       // With no target list there is nowhere to add the port, so the entry is only checked.
       continue;
      }
     }
    }
    else
    {
     // The port is the text before the colon and the protocol is the text after it, lower-cased
     // with the invariant culture: "8000:UDP" gives 8000 and "udp".
     SBUtils.__Global.Val(SBStrUtils.__Global.StringSubstring(s, 0, x - 0), ref Port, ref ErrCode);
     string Protocol = s.Substring(x + 1, s.Length - x - 1).ToLower(System.Globalization.CultureInfo.InvariantCulture);
     if (ErrCode == 0)
     {
      if (Protocol == "udp")
      {
       if (AddTo != null)
        AddTo.AddPort(Port, 1, After);
      }
      else
       if (Protocol == "tcp")
      {
       if (AddTo != null)
        AddTo.AddPort(Port, 0, After);
      }
      else
      {
       // An unknown protocol such as "8000:icmp" stops parsing and returns false.
       return result;
      }
     }
     else
     {
      return result;
     }
    }
   }
  }
  result = true;
  return result;
 } // ParseRuleString
 
 protected internal void SetBeforeConnectRules(string value)
 {
  FBeforeConnectRules = value;
  // Throws when the rule is rejected; by then the field already holds the new text and the list
  // may be partly filled.
  if (!ParseRuleString(value, false, this))
   throw new EElPortKnockError("Error occured when trying to parse the knock rule");
 } // SetBeforeConnectRules
 
 protected internal void SetAfterDisconnectRules(string value)
 {
  FAfterDisconnectRules = value;
  if (!ParseRuleString(value, true, this))
   throw new EElPortKnockError("Error occured when trying to parse the knock rule");
 } // SetAfterDisconnectRules
 
 /// <summary>
 /// A port of 0 is dropped, so "0" or "0:udp" adds nothing. Protocol 1 is sent as UDP by Knock, and
 /// any other value is sent as a TCP connect.
 /// </summary>
 protected internal void AddPort(int Port, int Protocol, bool AddToCloseList)
 {
  if (Port == 0)
   return;
  ArrayList tLst;
  if (AddToCloseList)
   tLst = FAfterList;
  else
   tLst = FBeforeList;
  TElPortKnockEntry Knock = new TElPortKnockEntry();
  Knock.Port = Port;
  Knock.Protocol = Protocol;
  tLst.Add(Knock);
 } // AddPort
 
 protected internal void ClearPorts(bool KnockToClose)
 {
  ArrayList tLst;
  if (KnockToClose)
   tLst = FAfterList;
  else
   tLst = FBeforeList;
  for (int i = 0; i <= tLst.Count - 1; i++)
  {
   // The slot is set to null before the entry is freed, and then the list is cleared, so no freed
   // entry stays reachable through the list.
   object aKnock = tLst[i] as TElPortKnockEntry;
   tLst[i] = null;
   SBUtils.__Global.FreeAndNil(ref aKnock);
  }
  tLst.Clear();
 } // ClearPorts
 
 //
 // Public Methods
 //
 public TElPortKnock(TSBComponentBase AOwner) : base()
 {
  FBeforeList = new ArrayList();
  FAfterList = new ArrayList();
  FSocket = new TElSocket();
  FTimeout = 15000;
  // The socket's DNS events are routed through the handlers above, so users subscribe on this
  // component and not on InternalSocket.
  FSocket.OnDNSKeyNeeded += new TSBDNSKeyNeededEvent(HandleDNSKeyNeeded);
  FSocket.OnDNSKeyValidate += new TSBDNSKeyValidateEvent(HandleDNSKeyValidate);
  FSocket.OnDNSResolve += new TSBDNSResolveEvent(HandleDNSResolve);
  FUseSocks = false;
  // Default proxy ports: 1080 for SOCKS and 3128 for the web tunnel.
  FSocksPort = 1080;
  FSocksUserCode = "";
  FSocksPassword = "";
  FSocksVersion = 1;
  FWebTunnelPort = 3128;
  FProxyResult = 0;
  FWebTunnelResponseBody = "";
  FSocketBinding = new TElClientSocketBinding();
  FWebTunnelRequestHeaders = new SBStringList.TElStringList();
  FWebTunnelResponseHeaders = new SBStringList.TElStringList();
 } // !Create
 
 public TElPortKnock() : this(null)
 {
 } // !Create
 
 public override void Destroy()
 {
  // The entries are freed first, because ClearPorts indexes into the lists that are freed next.
  // Each FreeAndNil works on a local object and writes the null result back into the field.
  ClearPorts(true);
  ClearPorts(false);
  object obj = FBeforeList;
  SBUtils.__Global.FreeAndNil(ref obj);
  FBeforeList = (ArrayList)obj;
  obj = FAfterList;
  SBUtils.__Global.FreeAndNil(ref obj);
  FAfterList = (ArrayList)obj;
  obj = FSocket;
  SBUtils.__Global.FreeAndNil(ref obj);
  FSocket = (TElSocket)obj;
  obj = FWebTunnelRequestHeaders;
  SBUtils.__Global.FreeAndNil(ref obj);
  FWebTunnelRequestHeaders = (SBStringList.TElStringList)obj;
  obj = FWebTunnelResponseHeaders;
  SBUtils.__Global.FreeAndNil(ref obj);
  FWebTunnelResponseHeaders = (SBStringList.TElStringList)obj;
  obj = FSocketBinding;
  SBUtils.__Global.FreeAndNil(ref obj);
  FSocketBinding = (TElClientSocketBinding)obj;
  base.Destroy();
 } // !Destroy
 
 /// <summary>
 /// Checks rule syntax without changing either list; it returns false only for a bad
 /// "port:protocol" entry.
 /// </summary>
 public static bool TestRuleString(string RuleString)
 {
  bool result = false;
  result = ParseRuleString(RuleString, false, null);
  return result;
 } // TestRuleString
 
 /// <summary>
 /// ConnectionAddress is used only when Address is empty. The entries run in list order, and the
 /// first socket error stops the sequence. With an empty list, the socket is configured but nothing
 /// is sent.
 /// </summary>
 public void Knock(string ConnectionAddress, bool KnockToClose)
 {
  ArrayList selKnocks;
  TElPortKnockEntry aKnock;
  int i;
  int dummy = 0;
  string addr;
  byte[] B = null;
  if (KnockToClose)
   selKnocks = FAfterList;
  else
   selKnocks = FBeforeList;
  if (!SBStrUtils.__Global.StringIsEmpty(FAddress))
   addr = FAddress;
  else
   addr = ConnectionAddress;
  // Settings are copied on every call, so changes made between knocks take effect, and values set
  // directly on InternalSocket are overwritten.
  FSocket.UseSocks = UseSocks;
  FSocket.SocksAuthentication = SocksAuthentication;
  FSocket.SocksPassword = SocksPassword;
  FSocket.SocksUserCode = SocksUserCode;
  FSocket.SocksPort = SocksPort;
  FSocket.SocksServer = SocksServer;
  FSocket.SocksPort = SocksPort;
  FSocket.SocksVersion = SocksVersion;
  FSocket.SocksUseIPv6 = FSocksUseIPv6;
  FSocket.UseWebTunneling = UseWebTunneling;
  FSocket.WebTunnelAddress = WebTunnelAddress;
  FSocket.WebTunnelPort = WebTunnelPort;
  FSocket.WebTunnelAuthentication = WebTunnelAuthentication;
  FSocket.WebTunnelUserId = WebTunnelUserId;
  FSocket.WebTunnelPassword = WebTunnelPassword;
  FSocket.WebTunnelRequestHeaders.Assign(WebTunnelRequestHeaders);
  // Hands over the component's own binding object rather than a copy of it.
  FSocket.OutgoingLocalBinding = SocketBinding;
  for (i = 0; i <= selKnocks.Count - 1; i++)
  {
   aKnock = selKnocks[i] as TElPortKnockEntry;
   FProxyResult = 0;
   FSocket.Port = aKnock.Port;
   FSocket.SocketType = aKnock.Protocol;
   try
   {
    try
    {
     // UDP: binds, sends a single byte to addr on the entry's port, and closes.
     if (aKnock.Protocol == 1)
     {
      FSocket.Bind(true);
      SBUtils.__Global.SetLength(ref B, 1);
      FSocket.SendTo(B, 0, 1, ref dummy, addr, (ushort)(aKnock.Port), FTimeout);
      FSocket.Close(true);
     }
     else
     {
      // TCP: the connection attempt itself is the knock; it is shut down in both directions and
      // closed at once, without exchanging data.
      FSocket.AsyncConnect(FTimeout);
      FSocket.ShutdownSocket(TElShutdownDirection.sdSendAndReceive);
      FSocket.Close(true);
     }
    }
    finally
    {
     // Runs even when the send or connect throws, so ProxyResult and the tunnel response can be
     // inspected after a failed knock.
     FProxyResult = FSocket.ProxyResult;
     FWebTunnelResponseHeaders.Assign(FSocket.WebTunnelResponseHeaders);
     FWebTunnelResponseBody = FSocket.WebTunnelResponseBody;
    } // finally
   }
   catch (EElSocketError E)
   {
    // Only EElSocketError is wrapped, keeping its error code; any other exception passes through
    // unchanged.
    throw new EElPortKnockError(E.ErrorCode, E.Message);
   }
  }
 } // Knock
 
 //
 // Runtime properties
 //
 public bool UsingIPv6
 {
  get
  {
   return GetUsingIPv6();
  } // get
 } // UsingIPv6
 
 /// <summary>
 /// Exposes the shared socket; Knock overwrites its proxy, tunnel, port and binding settings on
 /// each call.
 /// </summary>
 public TElSocket InternalSocket
 {
  get
  {
   return FSocket;
  } // get
 } // InternalSocket
 
 //
 // Design-time properties
 //
 public string Address
 {
  get
  {
   return FAddress;
  } // get
  // When non-empty, this overrides the address passed to Knock.
  set
  {
   FAddress = value;
  } // set
 } // Address
 
 public string BeforeConnectRules
 {
  get
  {
   return FBeforeConnectRules;
  } // get
  // Parses right away and throws on a rejected rule, so errors surface at assignment and not at
  // Knock.
  set
  {
   SetBeforeConnectRules(value);
  } // set
 } // BeforeConnectRules
 
 public string AfterDisconnectRules
 {
  get
  {
   return FAfterDisconnectRules;
  } // get
  set
  {
   SetAfterDisconnectRules(value);
  } // set
 } // AfterDisconnectRules
 
 public int Timeout
 {
  get
  {
   return FTimeout;
  } // get
  set
  {
   FTimeout = value;
  } // set
 } // Timeout
 
 public int ProxyResult
 {
  get
  {
   return FProxyResult;
  } // get
 } // ProxyResult
 
 public int SocksAuthentication
 {
  get
  {
   return FSocksAuthentication;
  } // get
  set
  {
   FSocksAuthentication = value;
  } // set
 } // SocksAuthentication
 
 public string SocksPassword
 {
  get
  {
   return FSocksPassword;
  } // get
  set
  {
   FSocksPassword = value;
  } // set
 } // SocksPassword
 
 public int SocksPort
 {
  get
  {
   return FSocksPort;
  } // get
  set
  {
   FSocksPort = value;
  } // set
 } // SocksPort
 
 public string SocksServer
 {
  get
  {
   return FSocksServer;
  } // get
  set
  {
   FSocksServer = value;
  } // set
 } // SocksServer
 
 public string SocksUserCode
 {
  get
  {
   return FSocksUserCode;
  } // get
  set
  {
   FSocksUserCode = value;
  } // set
 } // SocksUserCode
 
 public int SocksVersion
 {
  get
  {
   return FSocksVersion;
  } // get
  set
  {
   FSocksVersion = value;
  } // set
 } // SocksVersion
 
 public bool SocksUseIPv6
 {
  get
  {
   return FSocksUseIPv6;
  } // get
  set
  {
   FSocksUseIPv6 = value;
  } // set
 } // SocksUseIPv6
 
 public bool UseIPv6
 {
  get
  {
   return GetUseIPv6();
  } // get
  set
  {
   SetUseIPv6(value);
  } // set
 } // UseIPv6
 
 public bool UseSocks
 {
  get
  {
   return FUseSocks;
  } // get
  // Setting true also clears UseWebTunneling.
  set
  {
   SetUseSocks(value);
  } // set
 } // UseSocks
 
 public TElDNSSettings DNS
 {
  get
  {
   return GetDNS();
  } // get
  // Copies the values into the socket's DNS settings and keeps the socket's own object.
  set
  {
   SetDNS(value);
  } // set
 } // DNS
 
 public bool UseWebTunneling
 {
  get
  {
   return FUseWebTunneling;
  } // get
  set
  {
   SetUseWebTunneling(value);
  } // set
 } // UseWebTunneling
 
 public string WebTunnelAddress
 {
  get
  {
   return FWebTunnelAddress;
  } // get
  set
  {
   FWebTunnelAddress = value;
  } // set
 } // WebTunnelAddress
 
 public int WebTunnelAuthentication
 {
  get
  {
   return FWebTunnelAuthentication;
  } // get
  set
  {
   FWebTunnelAuthentication = value;
  } // set
 } // WebTunnelAuthentication
 
 public string WebTunnelPassword
 {
  get
  {
   return FWebTunnelPassword;
  } // get
  set
  {
   FWebTunnelPassword = value;
  } // set
 } // WebTunnelPassword
 
 public int WebTunnelPort
 {
  get
  {
   return FWebTunnelPort;
  } // get
  set
  {
   FWebTunnelPort = value;
  } // set
 } // WebTunnelPort
 
 public string WebTunnelUserId
 {
  get
  {
   return FWebTunnelUserId;
  } // get
  set
  {
   FWebTunnelUserId = value;
  } // set
 } // WebTunnelUserId
 
 /// <summary>
 /// Edited in place and copied into the socket with Assign at each Knock.
 /// </summary>
 public SBStringList.TElStringList WebTunnelRequestHeaders
 {
  get
  {
   return FWebTunnelRequestHeaders;
  } // get
 } // WebTunnelRequestHeaders
 
 /// <summary>
 /// Refilled from the socket after each knock attempt, including one that failed.
 /// </summary>
 public SBStringList.TElStringList WebTunnelResponseHeaders
 {
  get
  {
   return FWebTunnelResponseHeaders;
  } // get
 } // WebTunnelResponseHeaders
 
 public string WebTunnelResponseBody
 {
  get
  {
   return FWebTunnelResponseBody;
  } // get
 } // WebTunnelResponseBody
 
 //
 // Properties with binding requirements
 //
 public TElClientSocketBinding SocketBinding
 {
  get
  {
   return FSocketBinding;
  } // get
  // Copies the values into the owned binding object, which stays the same instance.
  set
  {
   SetSocketBinding(value);
  } // set
 } // SocketBinding
 
 #region Events
 /// <summary>
 /// Handlers are combined, so several can be attached; each is called with the component as sender.
 /// </summary>
 public event TSBDNSKeyNeededEvent OnDNSKeyNeeded
 {
  add
  {
   FOnDNSKeyNeeded = (TSBDNSKeyNeededEvent)Delegate.Combine(FOnDNSKeyNeeded, value);
  } // add
  remove
  {
   FOnDNSKeyNeeded = (TSBDNSKeyNeededEvent)Delegate.Remove(FOnDNSKeyNeeded, value);
  } // remove
 } // OnDNSKeyNeeded
 
 /// <summary>
 /// If no handler is attached, key validation requests from the socket end in an EElPortKnockError.
 /// </summary>
 public event TSBDNSKeyValidateEvent OnDNSKeyValidate
 {
  add
  {
   FOnDNSKeyValidate = (TSBDNSKeyValidateEvent)Delegate.Combine(FOnDNSKeyValidate, value);
  } // add
  remove
  {
   FOnDNSKeyValidate = (TSBDNSKeyValidateEvent)Delegate.Remove(FOnDNSKeyValidate, value);
  } // remove
 } // OnDNSKeyValidate
 
 public event TSBDNSResolveEvent OnDNSResolve
 {
  add
  {
   FOnDNSResolve = (TSBDNSResolveEvent)Delegate.Combine(FOnDNSResolve, value);
  } // add
  remove
  {
   FOnDNSResolve = (TSBDNSResolveEvent)Delegate.Remove(FOnDNSResolve, value);
  } // remove
 } // OnDNSResolve
 #endregion
} // TElPortKnock
} // namespace SBPortKnock
