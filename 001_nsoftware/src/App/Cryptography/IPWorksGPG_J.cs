/*
 * Reports the host's network configuration and resolves DNS names, raising events for lookup
 * completions, errors and DNS cache entries. Global settings come from a native call and are
 * cached after the first read. Adapter data is loaded into a list, and the per-adapter getters
 * read the adapter chosen with SelectAdapter; LoadAdapters runs on demand when none is chosen.
 * Each DNS lookup becomes a DnsRequest in a pending list and is resolved on a background task. The
 * pending list, request counter and result strings are read and written under the inherited _d1B
 * lock, and SetMaxRequests needs that list to be empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Filtering;

namespace App.Cryptography {

/// <summary>
/// Adapter getters run LoadAdapters on demand and the DNS results are shared between threads, so a
/// fresh instance needs no setup call before use.
/// </summary>
internal class NetworkInfoClient : DialerBase {
  // consts
  public const int ResolveErrorCode = 102;
  private const int QueueFullError = 131;
  private const int QueueNotEmptyError = 132;
  private const int AdapterIndexError = 310;
  private const int LookupHostName = 1;
  private const int LookupAddress = 2;
  // variables
  private int requestCounter; // visible to ParaSet
  private int dnsMode; // visible to ParaGet and ParaSet
  private GlobalNetworkInfo globalInfo; // visible to ParaGet and ParaSet
  private int selectedIndex; // visible to ParaSet
  private NetworkAdapter selectedAdapter; // visible to ParaGet and ParaSet
  private System.Threading.WaitCallback resolveCallback;
  private IDnsLookupEvents events; //visible to createWithEvents
  /// <summary>
  /// The queue-full test in SubmitRequest compares for equality, so any negative value lifts the
  /// limit, and 0 rejects every request because the empty queue already equals it.
  /// </summary>
  private int maxRequests = 1000; // -1 means no maximum // visible to ParaSet 
  private ArrayList pendingRequests = new ArrayList();
  protected string HostName = "", PrimaryAddress = "", Aliases = "", AddressList = "";
  private string arpAddress = "", resultDomain = "", ipInput = "", ipResult = "";
  // visible to ParaGet and ParaSet
  private ObjectList adapters = new ObjectList();
  /// <summary>
  /// True when the OS major version is 5 or lower, or the platform is Windows CE; changing it
  /// through the UseOldAPI setting reloads the adapter list.
  /// </summary>
  private bool useOldApi = System.Environment.OSVersion.Version.Major <= 5 || System.Environment.OSVersion.Platform == PlatformID.WinCE; // visible to ParaGet and ParaSet //use old API by default on Windows Server 2003
  
  // initialization and finalization
  internal NetworkInfoClient(Object eventSink, Object parent) : base(parent) {
    // Any other sink type leaves events null, and every Fire call below then does nothing.
    if (eventSink is IDnsLookupEvents) events = (IDnsLookupEvents)eventSink;
    resolveCallback = new System.Threading.WaitCallback(ResolveRequest);
    try {
      // Uses the same checks that raise the Mono and unsupported-OS errors elsewhere, so adapters
      // are only loaded up front where loading can succeed.
      if(! Constants._HMG() && Constants._Jmh()) ResetState();
    }
    catch(AtomException) {  
	}   
  }

  // property handlers
  protected internal override string GetSetting(ConfigArgs args) {
    // query the parameter if the access method is get
    if (args._eoe("MaxRequests")) {
      // A get returns the value as text; a set falls through to the shared return of an empty
      // string.
      if (args._w8c()) return GetMaxRequests().ToString();
      SetMaxRequests(args._e7g());
    } else if (args._eoe("UseOldAPI")) {
      if (args._w8c()) return useOldApi.ToString();
      // Reloading selects adapter 0 again, so an earlier SelectAdapter choice is lost.
      useOldApi = args._MzB(); LoadAdapters(); 
    } else if (args._eoe("ARPAddress")) {
      // Setting ARPAddress only stores it, and GetArpEntry passes it to the native lookup with
      // each queried address.
      if (args._w8c()) return arpAddress; arpAddress = args._nLc();
    } else if (args._eoe("AdapterDadState") && args._w8c()) return GetSelectedAdapter()._gYB;
    else if (args._eoe("AdapterIPv6DadState") && args._w8c()) return GetSelectedAdapter()._psH;
    else if (args._eoe("AdapterOtherDadStates") && args._w8c()) return GetSelectedAdapter()._1l;
    else return base.GetSetting(args);
    return "";
  }

  
  // helper functions
  public Boolean IsWinsEnabled() {
    return GetGlobalInfo()._wXd;
  }

  public Boolean IsProxyEnabled() {
    return GetGlobalInfo()._tWh;
  }

  public string GetNodeHostName() {
    return GetGlobalInfo()._V4A;
  }

  public string GetDomainName() {
    return GetGlobalInfo()._QTb;
  }

  public string GetScopeId() {
    return GetGlobalInfo()._vaH;
  }

  public string GetNodeTypeName() {
    // Maps the node-type code, for example 4 gives "MIXED" and an unknown 16 gives "OTHER (16)".
    switch (GetGlobalInfo()._zCe) {
    case 1: return "BROADCAST";
    case 2: return "PEERTOPEER";
    case 4: return "MIXED";
    case 8: return "HYBRID";
    default: return "OTHER (" + globalInfo._zCe + ")";
    }
  }

  public string GetDnsServerList() {
    return GetGlobalInfo()._Tlg;
  }

  public string GetDnsSuffix() {
    return GetGlobalInfo()._dfd;
  }

  /// <summary>
  /// Reads the same field as IsIpRoutingEnabled.
  /// </summary>
  public Boolean IsRoutingEnabled() {
    return GetGlobalInfo()._58E;
  }

  public Boolean IsIpRoutingEnabled() {
    return GetGlobalInfo()._58E;
  }


  public int GetAdapterCount() {
    // Counts only what the last LoadAdapters found, so it is 0 when that load threw after clearing
    // the list.
    if (!Constants._Jmh()) throw new AtomException(_9ud, "Functionality not available on " + OperatingSystemInfo._CfA() + ".");
    return adapters._iaC();
  }

  public void SelectAdapter(int index) {
    // Also throws when the list is empty, which is how LoadAdapters fails on a host with no
    // adapters.
    if (index < 0 || index >= adapters._iaC()) throw new AtomException(AdapterIndexError, "Adapter index out of range.");
    selectedIndex = index; selectedAdapter = (NetworkAdapter)adapters._vPC(index);
  }

  public int GetSelectedAdapterIndex() {
    return selectedIndex;
  }

  // ParaGet Specifics
  public string GetAdapterName() {
    return GetSelectedAdapter()._xFe;
  }
  
  public string GetAdapterId() {
    return GetSelectedAdapter()._hrC;
  }

  public string GetAdapterDescription() {
    return GetSelectedAdapter()._Eog;
  }

  public string GetAdapterMacAddress() {
    return GetSelectedAdapter()._vRh;
  }

  public int GetAdapterMtu() {
    return GetSelectedAdapter()._gJB;
  }

  public Boolean IsDhcpEnabled() {
    return GetSelectedAdapter()._Iuf;
  }

  public string GetDhcpServer() {
    return GetSelectedAdapter()._3jB;
  }

  public string GetIpAddress() {
    return GetSelectedAdapter()._dPg;
  }

  public string GetPrimaryWins() {
    return GetSelectedAdapter()._3rA;
  }

  public string GetGateway() {
    return GetSelectedAdapter()._80B;
  }

  public string GetSubnetMask() {
    return GetSelectedAdapter()._wid;
  }

  public string GetAdapterDnsServers() {
    return GetSelectedAdapter()._9i;
  }

  public string GetWinsServers() {
    return GetSelectedAdapter()._PQG;
  }

  public Boolean IsWinsProxyEnabled() {
    return GetSelectedAdapter()._vQD;
  }

  public string GetAdapterDnsSuffix() {
    return GetSelectedAdapter()._6qc;
  }

  public string GetHostAddress() {
    return GetSelectedAdapter()._vzG;
  }

  public string GetDadState() {
    return GetSelectedAdapter()._2xb.ToString();
  }

  public string GetIPv6DadState() {
    return GetSelectedAdapter()._xcd.ToString();
  }

  public string GetAdapterOtherInfo() {
    return GetSelectedAdapter()._aSB;
  }

  public int GetInterfaceIndex() {
    return GetSelectedAdapter()._hqE;
  }
  
  public string GetAdapterType() {
    return GetSelectedAdapter()._nOA;
  }

  internal ObjectList GetAdapterList() { 
    return adapters;
  }

  public string GetNetworkAddress() {
    try
    {
      string sMask = GetSubnetMask();
        string sIP = GetIpAddress();
        // An empty address or mask from the selected adapter gives an empty string instead of a
        // partial result.
        if (DeviceInfoCodec._BtF(sIP) || DeviceInfoCodec._BtF(sMask)) {
          return "";
        }
        string[] arrMask = DeviceInfoCodec._5dF(sMask, ".", true, false);
        string[] arrIP = DeviceInfoCodec._5dF(sIP, ".", true, false);
        // Only four-part dotted values are handled, so IPv6 addresses return an empty string here.
        if (arrMask.Length != 4 || arrIP.Length != 4)
        {
          return "";
        }
        int[] arrMaskInts = new int[4] { 0, 0, 0, 0 };
        int[] arrIPInts = new int[4] { 0, 0, 0, 0 };
        for (int i = 0; i < 4; ++i)
        {
          arrIPInts[i] = int.Parse(arrIP[i]);
          arrMaskInts[i] = int.Parse(arrMask[i]);
          arrIPInts[i] = arrIPInts[i] | (255 - arrMaskInts[i]);
        }
      return string.Format("{0}.{1}.{2}.{3}",arrIPInts[0],arrIPInts[1],arrIPInts[2],arrIPInts[3]);
    }
   catch (Exception                     ) {}
        return "";
  }

  // implementation
  private NetworkAdapter GetSelectedAdapter() { // get current selected network adapter
    // Lazy load: the first adapter getter called with nothing selected loads the list and selects
    // index 0, and any load error reaches the caller.
    if (selectedAdapter == null) LoadAdapters();
    return selectedAdapter;
  }

  private GlobalNetworkInfo GetGlobalInfo() {
    if (Constants._HMG()) {
      string msg = "This functionality is not available on Mono.";
      throw new AtomException(_9ud, msg);
    }
    if (!Constants._Jmh()) throw new AtomException(_9ud, "Functionality not available on " + OperatingSystemInfo._CfA() + ".");
    // Cached for the instance's lifetime; LoadAdapters and ResetState never clear it, so later
    // changes to global settings are not seen.
    if (globalInfo == null) globalInfo = NativeMethods._Y3D();
    return globalInfo;
  }

  internal void LoadAdapters() { // system info
    // clear list
    adapters.Clear();
    // The list is cleared and the index reset before the platform checks, so a failed check leaves
    // an empty list.
    selectedIndex = 0;
    if (Constants._HMG()) {
      string msg = "This functionality is not available on Mono.";
      throw new AtomException(_9ud, msg);
    }
    if (!Constants._Jmh()) throw new AtomException(_9ud, "Functionality not available on " + OperatingSystemInfo._CfA() + ".");
    NativeMethods._bVG(ref adapters, useOldApi);
    // Throws AdapterIndexError when the native call added no adapters.
    SelectAdapter(0); //setup selectedAdapter
  }

  internal void ReselectAdapter() { // update selectedAdapter
    // The adapter is matched again by this id after the reload; if no adapter matches, the index-0
    // selection made by LoadAdapters stays.
    string id = selectedAdapter._hrC;
    LoadAdapters();
    for (int i = 0; i < adapters.Count; ++i) {
      if (((NetworkAdapter)adapters[i])._hrC.Equals(id)) {
        SelectAdapter(i);
        break;
      }
    }
  }

  internal void ResetState() {
    PrimaryAddress = HostName = AddressList = Aliases = "";
    arpAddress = resultDomain = ipInput = ipResult = "";
    dnsMode = 0;
    try {
    // Errors are swallowed so that the constructor and resets never throw on hosts where adapters
    // cannot be read.
    LoadAdapters(); // system info
    } catch (Exception exc) {}
  }

  public string DisplayDnsCache() {
    if (!Constants._Jmh()) throw new AtomException(_9ud, "DisplayDNSCache is not supported on this operating system.");
    return DnsCacheApi._aRd(OnDnsCacheEntry);
  }

  public Boolean FlushDnsCache() {
    if (!Constants._Jmh()) throw new AtomException(_9ud, "FlushDNSCache is not supported on this operating system.");
    return DnsCacheApi._MKg();
  }

  public void SetMaxRequests(int value) {
    lock(_d1B) {
      // Changing the limit while requests are queued would make the equality test in SubmitRequest
      // miss, so the change is refused.
      if (pendingRequests.Count > 0) throw new AtomException(QueueNotEmptyError, "Request queue must be empty for this operation.");
      maxRequests = value;
    }
  }

  public int GetMaxRequests() { 
    return maxRequests; 
  }

  public void ReleaseDhcpLease() {
    // Uses the field itself, not GetSelectedAdapter, so it never loads adapters on demand and
    // needs a prior selection or load.
    if (selectedAdapter == null) throw new AtomException(202, "You must select an adapter before calling DHCPRelease.");
    if (!selectedAdapter._Iuf) throw new AtomException(202, "The selected adapter does not support DHCP.");
    selectedAdapter._MUh();
    // Reloads so the selected adapter's lease data reflects the release, keeping the same adapter
    // selected by its id.
    ReselectAdapter(); // update adapter
  }

  public void RenewDhcpLease() {
    if (selectedAdapter == null) throw new AtomException(202, "You must select an adapter before calling DHCPRenew.");
    if (!selectedAdapter._Iuf) throw new AtomException(202, "This adapter does not support DHCP.");
     selectedAdapter._XXg();
    // Same refresh as after a release, so that the getters report the renewed address.
    ReselectAdapter(); // update adapter
  }

  public string GetArpEntry(string address) {
    if (Constants._HMG()) {
      string msg = "This functionality is not available on Mono.";
      throw new AtomException(_9ud, msg);
    }
    if (!Constants._Jmh()) throw new AtomException(_9ud, "Functionality not available on " + OperatingSystemInfo._CfA() + ".");
    return NativeMethods._seH(address, arpAddress);
  }

  internal string ResolveHostName(string address) {
    return SubmitRequest(address, LookupHostName, true);
  }

  internal string ResolveAddress(string hostName) {
    return SubmitRequest(hostName, LookupAddress, true);
  }

  // helperHostX methods
  private string SubmitRequest(string target,int lookupType,bool synchronous) {
    DnsRequest h = null;
    lock(_d1B) {
      // Counting, creating and queuing happen under one lock, so two threads cannot both take the
      // last free slot.
      if (pendingRequests.Count == maxRequests) throw new AtomException(QueueFullError, "Request queue is full.");
      // Ids start at 1 and rise by one per request; FireCompletion reports this id.
      h = new DnsRequest(target, lookupType, ++requestCounter, synchronous);
      pendingRequests.Add(h);
      Task.Run(() => ResolveRequest(h));
    }
    // A synchronous call spins on IsDone after releasing _d1B, since the results and
    // CompleteRequest also take _d1B.
    if (synchronous) { // synchronous
      while (! h.IsDone) _cP();
      _UVA();
    }
    // Asynchronous callers discard this value; their results are read later through the getters.
    return h.Result;
  }

  private static string StripScopeId(IPAddress address) {
    string addr = address.ToString();
    int pos = addr.IndexOf("%", StringComparison.Ordinal);
    // Cuts an IPv6 zone suffix, for example "fe80::1%3" becomes "fe80::1"; pos > 0 keeps a string
    // that starts with "%" as it is.
    if (pos > 0) addr = addr.Substring(0, pos);
    return addr;
  }

  private void ResolveRequest(Object state) {
    DnsRequest request = (DnsRequest)state;
    // A request removed by TrimPendingRequests before its task starts is dropped and gets no
    // completion event.
    if (! pendingRequests.Contains(request)) return; // abort if this request has been flushed already
    IPHostEntry hostEntry;
    try {
      hostEntry = Dns.GetHostEntry(request.Target);
    }
    catch (Exception exc) {
      string msg = "Could not resolve remote host: " + (AtomException._UUF(exc));
      AtomException err = new AtomException(ResolveErrorCode, msg); 
      CompleteRequest(request, err);
      return;
    }
    IPAddress[]         arrayip = hostEntry.AddressList;
    string hostname = hostEntry.HostName;
    string primary = "";         
    var ipBuilder = new StringBuilder();
    string hostIPv4 = null; // first ipv4 address that belongs to a local adapter
    string hostIPv6 = null; // first ipv6 address that belongs to a local adapter
    // The outer loop stops when an IPv4 match is found, so an IPv6 match only counts if it appears
    // before that address.
    for (int x = 0; x < arrayip.Length && hostIPv4 == null; x++) {
      string addr = StripScopeId(arrayip[x]);
      for (int y = 0; y < adapters.Count; ++y) {
        var    adapter = (NetworkAdapter)adapters[y];
        // An address counts as local only when it equals an adapter's IP and that adapter's _PQG
        // value is non-empty.
        if (addr.Equals(adapter._dPg) && ! DeviceInfoCodec._BtF(adapter._PQG)) {
          if (hostIPv4 == null && arrayip[x].AddressFamily == AddressFamily.InterNetwork) hostIPv4 = addr;
          if (hostIPv6 == null && arrayip[x].AddressFamily == AddressFamily.InterNetworkV6) hostIPv6 = addr;
        }
      }
    }
    // A local IPv4 address wins over a local IPv6 one; with no local match the loops below choose
    // the primary.
    if (hostIPv4 != null) primary = hostIPv4;
    else if (hostIPv6 != null) primary = hostIPv6;
          
    for (int x = 0; x < arrayip.Length; x++) {
      if (arrayip[x].AddressFamily == AddressFamily.InterNetwork) {
        if (DeviceInfoCodec._BtF(primary)) primary = StripScopeId(arrayip[x]);
        else {
          if (ipBuilder.Length > 0) ipBuilder.Append(" ");
          ipBuilder.Append(StripScopeId(arrayip[x]));
        }
      }
    }
    // Non-IPv4 addresses follow every IPv4 one in the list, and one becomes primary only when no
    // IPv4 address was found.
    for (int x = 0; x < arrayip.Length; x++) {
      if (arrayip[x].AddressFamily != AddressFamily.InterNetwork) {
        if (DeviceInfoCodec._BtF(primary)) primary = StripScopeId(arrayip[x]);
        else {
          if (ipBuilder.Length > 0) ipBuilder.Append(" ");
          ipBuilder.Append(StripScopeId(arrayip[x]));
        }
      }
    }
    // this is the IP list
    string ipList = ipBuilder.ToString();

    string aliasList = String.Join(" ", hostEntry.Aliases);
  
    // The shared result fields are written and the request completed in one locked block, so
    // readers never see a half-written result.
    lock(_d1B) {
      //assign the results
      HostName = hostname;
      PrimaryAddress = primary;
      Aliases = aliasList;
      AddressList = ipList;
     switch(request.LookupType) {
      case LookupHostName:
         // A reverse lookup keeps the queried address as primary and returns the resolved name.
         PrimaryAddress = request.Target;
        request.Result = HostName;
        break;
      case LookupAddress: 
        // A forward lookup keeps the queried name as HostName and returns the chosen primary
        // address.
        HostName = request.Target;
        request.Result = PrimaryAddress;
        break;
      }
      CompleteRequest(request, null);
    }
  }

  // consolidates synchronous and asynchronous returns
  private void CompleteRequest(DnsRequest request, AtomException error) {
    if (error != null) _tNE(error);
    // Removed before the event fires so that handlers see the reduced pending count and can queue
    // a new request.
    lock(_d1B) pendingRequests.Remove(request);  
    FireCompletion(request.RequestId, error);
    if (error != null && request.ReportErrors) _aaF(error);

    // Set last, so a synchronous caller waiting in SubmitRequest resumes only after the event and
    // error handling are done.
    request.IsDone = true;
  }

  internal /* async */ void ResolveHostNameAsync(string address) {
    SubmitRequest(address, LookupHostName, false);
  }

  internal string GetPrimaryAddress() {
    lock(_d1B) return PrimaryAddress;
  }

  internal string GetAliases() {
    lock(_d1B) return Aliases;
  }

  internal /* async */ void ResolveAddressAsync(string hostName) {
    SubmitRequest(hostName, LookupAddress, false);
  }

  internal string GetHostName() {
    lock(_d1B) return HostName;
  }


  internal string GetLocalHostName() {
    try {
      return Dns.GetHostName();
    }
    catch (System.IO.IOException) { return ""; }
  }


  internal string GetAddressList() { 
    lock(_d1B) return AddressList;
  }

  internal void TrimPendingRequests(int count) { 
    if (count < 0) count = 0; 
    lock(_d1B) {
      while(pendingRequests.Count > count) pendingRequests.RemoveAt(0);
    }
  }

  internal int GetPendingCount() {
    lock(_d1B) return pendingRequests.Count;
  }

  internal int GetRequestCounter() {
    lock(_d1B) return requestCounter;
  }

  internal string GetResultDomain() {
    return resultDomain;
  }

  internal string GetIpInput() {
    return ipInput;
  }

  internal void SetIpInput(string value) {
    if (!Constants._Jmh()) throw new AtomException(_9ud, "Functionality not available on " + OperatingSystemInfo._CfA() + ".");
     ipInput = value;
    // The native call derives ipResult, resultDomain and dnsMode from the new input and writes
    // them back through the ref arguments.
    NativeMethods._EXc(value, ref ipResult, ref resultDomain, ref dnsMode);
  }

  internal int GetDnsMode() {
    return dnsMode;
  }

  internal void SetDnsMode(int mode) {
    if (!Constants._Jmh()) throw new AtomException(_9ud, "Functionality not available on " + OperatingSystemInfo._CfA() + ".");
    dnsMode = mode;
    // Same pattern as SetIpInput, with the mode as input and ipInput updated through the ref
    // arguments.
    NativeMethods._zQG(mode, ref ipResult, ref resultDomain, ref ipInput);
  }

  internal string GetIpResult() {
    return ipResult;
  }

  internal void SetIpResult(string value) { 
    ipResult = value;
  }

  internal void FireCompletion(int requestId, AtomException error) {
    // fire the RequestComplete event if it is defined
    if (events != null && _o1E == null) {
      if (error != null) events.FireRequestComplete(requestId, error._qzc(), error._2FB());
      else events.FireRequestComplete(requestId, 0, "OK");
    }
  }

  public void OnDnsCacheEntry(string name, int type, int ttl, int dataLength, string address, string nameRecord, string flags, ArrayList records)
  {
    // The records list is not passed on; handlers receive only the scalar fields.
    if (events != null)
      events.FireDNSCacheEntry(name, type, ttl, dataLength, address, nameRecord, flags);
  }

  public override void ReportError(int code, string message) {
    if (events != null) events.FireError(code, message);
  }
}

// holds a single lookup request and its result
internal class DnsRequest {
  public int LookupType;
  public string Target;
  public int RequestId;
  /// <summary>
  /// True only for synchronous calls; CompleteRequest passes errors to _aaF just for these.
  /// </summary>
  public Boolean ReportErrors;  // "catch" synchronous exceptions...

  public string Result;
  /// <summary>
  /// Polled without a lock by the waiting thread in SubmitRequest, and set only by CompleteRequest
  /// after all result fields are written.
  /// </summary>
  public Boolean IsDone;
  public DnsRequest(string target,int lookupType,int requestId,Boolean reportErrors) {
    Target = target;
    LookupType = lookupType;
    RequestId = requestId;
    ReportErrors = reportErrors;
  }
}

/// <summary>
/// Holds one protocol's options as public fields; Version starts at 1 and Options starts as an
/// empty NetworkPacketBuffer, so neither is null on a fresh instance.
/// </summary>
internal class ProtocolSettings {
  public Boolean Enabled;
  public int RetryCount;
  public int RetryDelay;
  public int Port;
  public int Protocol;
  public int Flags;
  public int Version = 1;
  public PacketBuffer Options = new NetworkPacketBuffer ();
  public ProtocolSettings () {}
}

}
