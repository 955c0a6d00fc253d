/*
 * Reads Windows network settings and resolves host names and addresses for a session built on
 * ExpectSession. Network-wide parameters come from NativeMethods.GetNetworkParams on first use and
 * are then kept. Adapters are loaded into an ObjectList by ReloadAdapters, and each per-adapter
 * getter reads from the selected item. Lookups go through EnqueueRequestAsync, which adds an
 * ItemStatus to the requests list and runs ResolveAsync on a separate task; when the caller waits,
 * it loops on StartAsync until CompleteRequestAsync sets Hidden. ResolveAsync writes the result
 * fields under SyncRoot, the getters read them under the same lock, and outcomes reach the
 * optional IDnsEvents target.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
internal class NetworkConfigManager : ExpectSession
{
  /// <summary>
  /// Error code on the MailException built in ResolveAsync when Dns.GetHostEntry throws.
  /// </summary>
  public const int ErrorHostResolve = 102;
  /// <summary>
  /// Raised by EnqueueRequestAsync when the pending count equals maxRequests.
  /// </summary>
  private const int ErrorQueueFull = 131;
  /// <summary>
  /// Raised by SetMaxRequests while any request is still pending.
  /// </summary>
  private const int ErrorQueueNotEmpty = 132;
  /// <summary>
  /// Raised by SelectAdapter for an index outside 0 to count minus 1.
  /// </summary>
  private const int ErrorIndexOutOfRange = 310;

  /// <summary>
  /// Pre-incremented for each new request, so the first request id is 1; GetRequestSequence reads
  /// it under SyncRoot.
  /// </summary>
  private int requestSequence;
  /// <summary>
  /// Set directly by SetAddressSourceIndex or filled through the ref argument of GetServiceByName;
  /// ResetStateAsync puts it back to 0.
  /// </summary>
  private int addressSourceIndex;
  /// <summary>
  /// Filled on the first successful GetNetworkParamsInfo call. ResetStateAsync and ReloadAdapters
  /// leave it in place, so later reads return that first snapshot.
  /// </summary>
  private NetworkParamsInfo networkParams;
  /// <summary>
  /// Kept in step with selectedAdapter by SelectAdapter; ReloadAdapters sets it to 0 before
  /// selecting again.
  /// </summary>
  private int selectedIndex;
  private AdapterInfoItem selectedAdapter;
  /// <summary>
  /// Stays null when the constructor target does not implement IDnsEvents; the Fire methods then do
  /// nothing.
  /// </summary>
  private IDnsEvents events;
  /// <summary>
  /// EnqueueRequestAsync refuses a new request once the pending count reaches this value; it can
  /// only change while the queue is empty.
  /// </summary>
  private int maxRequests = 1000;
  /// <summary>
  /// Pending ItemStatus objects. CompleteRequestAsync and TrimRequests remove them, and
  /// ResolveAsync skips any request that is no longer in the list.
  /// </summary>
  private ArrayList requests = new ArrayList();
  /// <summary>
  /// These four hold the result of the most recent resolution and are written together in
  /// ResolveAsync under SyncRoot.
  /// </summary>
  protected string HostName = "";
  protected string PrimaryAddress = "";
  protected string Aliases = "";
  protected string AddressList = "";
  /// <summary>
  /// Passed as the second argument to NativeMethods.GetMacAddress; set through the ARPAddress
  /// option.
  /// </summary>
  private string arpAddress = "";
  /// <summary>
  /// These three are filled through ref arguments by the NativeMethods service lookups in
  /// SetAdapterKey and SetAddressSourceIndex.
  /// </summary>
  private string dnsServers = "";
  private string adapterKey = "";
  private string extraConfig = "";
  private Common.ObjectList adapters = new Common.ObjectList();
  /// <summary>
  /// True on Windows with major version 5 or lower, or on WinCE; passed to FillAdapterList to
  /// choose how adapters are read.
  /// </summary>
  private bool useOldApi = Environment.OSVersion.Version.Major <= 5 || Environment.OSVersion.Platform == PlatformID.WinCE;

  /// <summary>
  /// On Windows outside Mono, runs ResetStateAsync synchronously so the adapter list is loaded; a
  /// MailException is swallowed so construction still succeeds.
  /// </summary>
  internal  NetworkConfigManager(object target, object owner) : base(owner) {
     if (target is IDnsEvents)
         events = (IDnsEvents)target;
     try {
         if (!LicenseChecker.IsMono() == true && LicenseChecker.IsWindows() == true) {
             Common.SyncExtensions.WaitSync(ResetStateAsync());
         }
     } catch (MailException ) {}
   }

  /// <summary>
  /// For each recognised key, a flag entry returns the current value and any other entry stores a
  /// new one and returns an empty string. The three DAD-state keys are read-only: a non-flag entry
  /// for them falls through to the base class, as do unknown keys.
  /// </summary>
  protected internal override async Task<string> ProcessOptionAsync(ConfigEntry entry) {
      if ((entry).KeyEquals("MaxRequests") == true) {
         if (entry.IsFlag() == true ) {
             return  (GetMaxRequests()).ToString();
         } else {
             this.SetMaxRequests((entry).GetInt());
         }
      } else
      if ((entry).KeyEquals("UseOldAPI") == true) {
         if (entry.IsFlag() == true ) {
             return  (useOldApi).ToString();
         } else {
             this.useOldApi = (entry).GetBool();
             // Changing the API choice refills the adapter list immediately, which resets the
             // selection to index 0.
             ReloadAdapters();
         }
      } else
      if ((entry).KeyEquals("ARPAddress") == true) {
         if (entry.IsFlag() == true ) {
             return  arpAddress;
         } else {
             this.arpAddress = (entry).GetRawValue();
         }
      } else
      if ((entry).KeyEquals("AdapterDadState") == true && entry.IsFlag() == true ) {
             return  GetSelectedAdapter().DadState;
      } else
      if ((entry).KeyEquals("AdapterIPv6DadState") == true && entry.IsFlag() == true ) {
             return  GetSelectedAdapter().IpV6DadState;
      } else
      if ((entry).KeyEquals("AdapterOtherDadStates") == true && entry.IsFlag() == true ) {
             return  GetSelectedAdapter().OtherDadStates;
      } else {
          return (await base.ProcessOptionAsync(entry));
      }
     // Reached only by the setter branches.
     return  "";
   }

  /// <summary>
  /// Each network-wide getter goes through GetNetworkParamsInfo, so it throws on Mono or off
  /// Windows and otherwise reads the cached snapshot.
  /// </summary>
  public bool IsDhcpEnabled() {
   return GetNetworkParamsInfo().ProxyEnabled;
   }

  public bool IsDnsRegistrationEnabled() {
   return GetNetworkParamsInfo().RoutingEnabled ;
   }

  public string GetPrimaryDns() {
   return GetNetworkParamsInfo().ScopeId;
   }

  public string GetSecondaryDns() {
   return GetNetworkParamsInfo().HostName;
   }

  public string GetDnsSuffix() {
   return GetNetworkParamsInfo().DomainName;
   }
    
  public string GetNetBiosModeName() {
   // NodeType values 1, 2, 4 and 8 map to names; any other value, for example 3, gives "OTHER
   // (3)". The default branch can read the field directly because the switch call has already
   // filled it.
   switch (GetNetworkParamsInfo().NodeType) {
     case 1: return  "BROADCAST";
     case 2: return  "PEERTOPEER";
     case 4: return  "MIXED";
     case 8: return  "HYBRID";
     default: return  "OTHER (" + (networkParams.NodeType).ToString() + ")";
    }
   }
    
  public string GetDomainName() {
   return GetNetworkParamsInfo().DnsServer;
   }
    
  public string GetDhcpServer() {
   return GetNetworkParamsInfo().OtherDnsServers;
   }
    
  public bool IsAdapterEnabled() {
   return GetNetworkParamsInfo().ProxyEnabled;
   }
    
  public bool IsAutoconfigEnabled() {
   return GetNetworkParamsInfo().DnsEnabled;
   }
    
  /// <summary>
  /// Only the Windows check is made here; the count is whatever the last ReloadAdapters left.
  /// </summary>
  public int GetAdapterCount() {
   if (!LicenseChecker.IsWindows() == true ) {
    throw new MailException(ErrorNotSupported, "Functionality not available on " + EnvironmentInfo.GetPlatformName() + "." );
   }
   return adapters.GetCount();
   }
    
  /// <summary>
  /// Valid indexes run from 0 to count minus 1, so on an empty list every index throws, including
  /// the SelectAdapter(0) call in ReloadAdapters.
  /// </summary>
  public void SelectAdapter(int index) {
     if (index  < 0 || index  >= (adapters).GetCount()) {
         throw  new MailException(ErrorIndexOutOfRange, "Adapter index out of range.");
     }
     selectedIndex = index;
     selectedAdapter = (AdapterInfoItem)(adapters).GetItem(index);
   }
    
  public int GetSelectedIndex() {
     return selectedIndex;
   }
    
  /// <summary>
  /// Each per-adapter getter goes through GetSelectedAdapter, which loads the list on first use and
  /// so can throw the same platform errors as ReloadAdapters.
  /// </summary>
  public string GetIpAddress() {
   return (GetSelectedAdapter()).AdapterType;
   }
    
  public string GetAdapterName() {
   return (GetSelectedAdapter()).AdapterName;
   }
    
  public string GetDescription() {
   return (GetSelectedAdapter()).Description;
   }
    
  public string GetMacAddress() {
   return (GetSelectedAdapter()).PhysicalAddress;
   }
    
  public int GetInterfaceIndex() {
   return (GetSelectedAdapter()).Index;
   }
    
  public bool IsDhcpSupported() {
   return (GetSelectedAdapter()).DhcpEnabled ;
   }
    
  public string GetGateway() {
   return (GetSelectedAdapter()).DhcpServers;
   }
    
  public string GetIpAddressValue() {
   return (GetSelectedAdapter()).IpAddress;
   }
    
  public string GetSubnetValue() {
   return (GetSelectedAdapter()).IpV6Address;
   }
    
  public string GetDefaultGateway() {
   return (GetSelectedAdapter()).IpV6LinkLocalAddress;
   }
    
  public string GetSubnetMaskValue() {
   return (GetSelectedAdapter()).SubnetMask;
   }
    
  public string GetDhcpServerValue() {
   return (GetSelectedAdapter()).OtherIpAddresses;
   }
    
  public string GetWinsServer() {
   return (GetSelectedAdapter()).Gateways;
   }
    
  public bool IsWinsEnabled() {
   return (GetSelectedAdapter()).UsesWins ;
   }
    
  public string GetLeaseObtained() {
   return (GetSelectedAdapter()).PrimaryWins;
   }
    
  public string GetLeaseExpires() {
   return (GetSelectedAdapter()).SecondaryWins;
   }
    
  public string GetLeaseObtainedText() {
   return (GetSelectedAdapter()).LeaseObtained.ToString();
   }
    
  public string GetLeaseExpiresText() {
   return (GetSelectedAdapter()).LeaseExpires.ToString();
   }
    
  public string GetPrimaryWins() {
   return (GetSelectedAdapter()).OperStatus;
   }
    
  public int GetMtu() {
   return (GetSelectedAdapter()).ZoneId;
   }
    
  public string GetDnsHostName() {
   return (GetSelectedAdapter()).DnsServers;
   }
    
  /// <summary>
  /// Returns the live list, which ReloadAdapters clears and refills in place.
  /// </summary>
  internal Common.ObjectList GetAdapterList() {
   return (adapters) ;
   }
    
  public string GetBroadcastAddress() {
     try {
         string address = (GetIpAddressValue());
         string mask = (GetSubnetMaskValue());
         // An empty address or mask, a value that does not split into four parts (such as an IPv6
         // address), or any parse error yields an empty string instead of an exception.
         if ((StringUtil.IsNullOrEmpty(address) == true ) || (StringUtil.IsNullOrEmpty(mask) == true )) {
             return  "";
         }
         string[] addressParts = (StringUtil.Split(address, ".", true, false));
         string[] maskParts = (StringUtil.Split(mask, ".", true, false));
         if (addressParts.Length != 4 || maskParts.Length != 4) {
             return  "";
         }
         int[] octets = new int[] {0,0,0,0};
         int[] maskOctets = new int[] {0,0,0,0};
         for (int  i = 0 ; i  < 4; i ++) {
             octets[i] = (int)(int.Parse(addressParts[i]));
             maskOctets[i] = (int)(int.Parse(maskParts[i]));
             // For mask octets from 0 to 255, 255 minus the value equals its bitwise complement
             // within one byte.
             octets[i] = octets[i] | ( 255 - maskOctets[i]);
         }
         return  string.Format("{0}.{1}.{2}.{3}", octets[0], octets[1], octets[2], octets[3]) ;
     } catch (Exception ) {
         return  "";
     }
   }

  /// <summary>
  /// A null selection triggers a full reload, which selects index 0 or throws when no adapter
  /// exists or the platform is unsupported.
  /// </summary>
  private AdapterInfoItem GetSelectedAdapter() {
      if (selectedAdapter  == null) {
          ReloadAdapters();
      }
      return  (AdapterInfoItem)(selectedAdapter);
    
   }
    
  /// <summary>
  /// Mono is checked before the general Windows check, so Mono gets its own message; only a call
  /// that passes both checks fills the cache.
  /// </summary>
  private NetworkParamsInfo GetNetworkParamsInfo() {
      if (LicenseChecker.IsMono() == true ) {
          string message = "This functionality is not available on Mono.";
          throw new MailException(ErrorNotSupported, message);
      }
      if (!LicenseChecker.IsWindows() == true ) {
        throw new MailException(ErrorNotSupported, "Functionality not available on " + EnvironmentInfo.GetPlatformName() + "." );
      }
      if (networkParams == null) {
          networkParams = NativeMethods.GetNetworkParams();
      }
      return  (NetworkParamsInfo)(networkParams);
    
   }
    
  /// <summary>
  /// The list is emptied and the index reset before the platform checks, so a throwing call still
  /// leaves an empty list; selectedAdapter keeps its previous item until SelectAdapter runs.
  /// </summary>
  internal void ReloadAdapters() {
      adapters.Clear();
      selectedIndex = 0;
      if (LicenseChecker.IsMono() == true) {
        string message = "This functionality is not available on Mono.";
        throw new MailException(ErrorNotSupported, message);
      }
      if (!LicenseChecker.IsWindows() == true ) {
        throw new MailException(ErrorNotSupported, "Functionality not available on " + EnvironmentInfo.GetPlatformName() + "." );
      }
      NativeMethods.FillAdapterList(ref adapters, useOldApi);
      // Throws ErrorIndexOutOfRange when FillAdapterList found no adapters.
      SelectAdapter(0);
   }
    
  /// <summary>
  /// Remembers the selected adapter's name, reloads (which selects index 0), then reselects the
  /// first adapter with the same name. If that name is gone, the selection stays at 0. It requires
  /// a non-null selection on entry.
  /// </summary>
  internal void RefreshSelection() {
      String name = selectedAdapter.AdapterName;
      this.ReloadAdapters();
      for (int  i = 0 ; i  < adapters.Count; i ++) {
          if (((AdapterInfoItem)adapters[i]).AdapterName.Equals(name)) {
              SelectAdapter(i);
              return ;
          }
      }
   }
    
  /// <summary>
  /// Clears resolution results and service values; adapter reload errors are swallowed, so on an
  /// unsupported platform the list stays empty and no error escapes.
  /// </summary>
  internal async Task ResetStateAsync() {
      try {
          PrimaryAddress = HostName = AddressList = Aliases = "";
          arpAddress = dnsServers = adapterKey = extraConfig = "";
          addressSourceIndex = 0;
          try {
              ReloadAdapters();
          } catch (Exception ) {}
      } catch (Exception error) { throw  error ; }
   }
    
  /// <summary>
  /// The helper reports each cache row through the collector's AddEntry callback. After the helper
  /// returns, the rows are fired as events in the order received, and the helper's string is
  /// returned.
  /// </summary>
  public async Task<string> DisplayDnsCacheAsync() {
      DnsEntryCollector collector; 
      try {
          collector = new DnsEntryCollector();
          if (!LicenseChecker.IsWindows() == true ) {
              throw new MailException(702, "DisplayDNSCache is not supported on this operating system.");
          }
          collector.cacheEntries = new ArrayList();
          String result = CertificateTools.DnsHelper.GetDnsCacheTable(collector.AddEntry);
          for (int index = 0; index < collector.cacheEntries.Count; index++) {
              ItemRecord entry = (ItemRecord)collector.cacheEntries[index];
              await FireDnsCacheEntryAsync(entry.Title, entry.Quantity, entry.Capacity, entry.Priority, entry.Category, entry.Description, entry.Notes, entry.Tags);
          }
          return result;
      } catch (Exception error) { throw error; }
   }
    
  /// <summary>
  /// Returns the helper's boolean result; throws error 702 off Windows.
  /// </summary>
  public async Task<bool> FlushDnsCacheAsync() {
      try {
          if (!LicenseChecker.IsWindows() == true ) {
              throw new MailException(702, "FlushDNSCache is not supported on this operating system.");
          }
          return  CertificateTools.DnsHelper.FlushDnsCache();
      } catch (Exception error) { throw error; }
   }
    
  /// <summary>
  /// Resolves the hardware address with NativeMethods, passing the configured arpAddress along with
  /// the target.
  /// </summary>
  public async Task<string> LookupMacAddressAsync(string address) {
      try {
          if (LicenseChecker.IsMono() == true) {
        string message = "This functionality is not available on Mono.";
        throw new MailException(702, message);
      }
      if (!LicenseChecker.IsWindows() == true ) {
        throw new MailException(702, "Functionality not available on " + EnvironmentInfo.GetPlatformName() + "." );
      }
          return  NativeMethods.GetMacAddress(address, arpAddress) ;
      } catch (Exception error) { throw error; }
   }
    
  /// <summary>
  /// Runs under SyncRoot so the empty-queue check and the update happen together. A value of 0
  /// makes every later EnqueueRequestAsync call fail, because 0 pending equals the limit.
  /// </summary>
  public void SetMaxRequests(int max) {
     lock (SyncRoot) {
         if (requests.Count > 0) {
             throw  new MailException(ErrorQueueNotEmpty, "Request queue must be empty for this operation.");
         }
         this.maxRequests = max;
     }
   }
    
  public int GetMaxRequests() {
     return maxRequests;
   }
    
  /// <summary>
  /// Unlike the getters, this checks the selection without loading it, so a caller must select or
  /// read an adapter first. After the release, RefreshSelection reloads the list and keeps the same
  /// adapter by name.
  /// </summary>
  public async Task ReleaseDhcpAsync() {
      try {
          if (selectedAdapter == null) {
              throw new MailException(202, "You must select an adapter before calling DHCPRelease.");
          }
          if (!selectedAdapter.DhcpEnabled == true) {
              throw new MailException(202, "The selected adapter does not support DHCP.");
          }
          selectedAdapter.ReleaseDhcp();
          RefreshSelection();
      } catch (Exception error) { throw error; }
    
   }
    
  /// <summary>
  /// Same order as ReleaseDhcpAsync: check the selection and DHCP support, act, then reload while
  /// keeping the adapter selected.
  /// </summary>
  public async Task RenewDhcpAsync() {
      try {
          if (selectedAdapter == null) {
              throw new MailException(202, "You must select an adapter before calling DHCPRenew.");
          }
          if (!selectedAdapter.DhcpEnabled == true ) {
              throw new MailException(202, "This adapter does not support DHCP.");
          }
          selectedAdapter.RenewDhcp();
          RefreshSelection();
      } catch (Exception error) { throw error; }
    
   }
    
  /// <summary>
  /// Rank 1 makes ResolveAsync store the input as PrimaryAddress and put the resolved HostName in
  /// the request's Comment, which this call returns after waiting.
  /// </summary>
  internal async Task<string> QueryHostNameAsync(string address) {
      try {
          return  await EnqueueRequestAsync(address, 1, true);
      } catch (Exception error) { throw error; }
   }
    
  /// <summary>
  /// Rank 2 makes ResolveAsync store the input as HostName and put the chosen PrimaryAddress in
  /// Comment, which this call returns after waiting.
  /// </summary>
  internal async Task<string> QueryDomainNameAsync(string name) {
      try {
          return  await EnqueueRequestAsync(name, 2, true);
      } catch (Exception error) { throw error; }
   }
    
  /// <summary>
  /// Without waiting, EnqueueRequestAsync returns as soon as resolution starts; the results appear
  /// later in the fields and through the request-complete event.
  /// </summary>
  internal void SetHostName(string address) {
        Common.SyncExtensions.WaitSyncResult(EnqueueRequestAsync(address, 1, false) );
   }
    
  internal string GetPrimaryAddress() {
     lock (SyncRoot) {
         return  PrimaryAddress;
     }
   }
    
  internal string GetAliases() {
     lock (SyncRoot) {
         return  Aliases;
     }
   }
    
  internal void SetDomainName(string name) {
        Common.SyncExtensions.WaitSyncResult(EnqueueRequestAsync(name, 2, false) );
   }
    
  internal string GetHostName() {
      lock (SyncRoot) {
          return  HostName;
      }
   }
    
  internal string GetLocalHostName() {
     try {
         return  Dns.GetHostName();
     } catch (IOException ) {
         return  "";
     }
   }
    
  internal string GetAddressList() {
      lock (SyncRoot) {
          return  AddressList;
      }
   }

  /// <summary>
  /// Removes from the front, so the oldest requests go first; with 5 pending and count 2, the first
  /// 3 are dropped. A negative count is treated as 0 and clears everything.
  /// </summary>
  internal void TrimRequests(int count) {
     if (count < 0) {
         count = 0;
     }
     lock (SyncRoot) {
         while (requests.Count > count) {
             requests.RemoveAt(0);
         }
     }
   }

  internal int GetPendingCount() {
     lock (SyncRoot) {
         return  requests.Count;
     }
   }

  internal int GetRequestSequence() {
     lock (SyncRoot) {
         return  requestSequence;
     }
   }

  internal string GetDnsServers() {
     return dnsServers;
   }

  internal string GetAdapterKey() {
     return adapterKey;
   }

  /// <summary>
  /// Stores the key, then the native lookup overwrites extraConfig, dnsServers and
  /// addressSourceIndex through its ref arguments.
  /// </summary>
  internal void SetAdapterKey(string key) {
     if (!LicenseChecker.IsWindows() == true ) {
       throw new MailException(ErrorNotSupported, "Functionality not available on " + EnvironmentInfo.GetPlatformName() + "." );
     }
     adapterKey = key;
     NativeMethods.GetServiceByName(key, ref extraConfig, ref dnsServers, ref addressSourceIndex);
   }

  internal int GetAddressSourceIndex() {
     return addressSourceIndex;
   }

  /// <summary>
  /// Stores the index, then the native lookup overwrites extraConfig, dnsServers and adapterKey
  /// through its ref arguments.
  /// </summary>
  internal void SetAddressSourceIndex(int index) {
     if (!LicenseChecker.IsWindows() == true ) {
       throw new MailException(ErrorNotSupported, "Functionality not available on " + EnvironmentInfo.GetPlatformName() + "." );
     }
     addressSourceIndex = index;
     NativeMethods.GetServiceByPort(index, ref extraConfig, ref dnsServers, ref adapterKey);
   }

  internal string GetExtraConfig() {
     return extraConfig;
   }

  internal void SetExtraConfig(string value) {
     extraConfig = value;
   }
    
  /// <summary>
  /// Does nothing if the request has already left the queue. A resolution failure completes the
  /// request with ErrorHostResolve and stops there.
  /// </summary>
  private async Task ResolveAsync(object state) {
      try {
          ItemStatus request = (ItemStatus)(state);
          if (this.requests.Contains(request)) {
              IPHostEntry hostEntry = default(IPHostEntry); {
                  try {
                      hostEntry = Dns.GetHostEntry(request.Label);
                  } catch (Exception ex) {
                      object failure = ex;
                      MailException error = new MailException(ErrorHostResolve, "Could not resolve remote host: " + (MailException.GetMessage((Exception)(failure))));
                      await CompleteRequestAsync(request, error);
                      return  ;
                  }
              }
              IPAddress[] addresses = (IPAddress[])(hostEntry).AddressList;
              string resolvedName = (hostEntry).HostName;
              string primary = "";
              StringBuilder others = new StringBuilder();
              string ipv4Match = null;
              string ipv6Match = null;
              // Looks for a resolved address equal to some adapter's IpAddress on an adapter with
              // gateways. The outer loop stops once an IPv4 match is found, and an IPv4 match wins
              // over an IPv6 one.
              for (int i = 0 ; i  < addresses.Length &&  ipv4Match == null; i ++) {
                  String text = FormatAddress(addresses[i]);
                  for (int j = 0 ; j  < (adapters).Count; j ++) {
                      AdapterInfoItem adapter = (AdapterInfoItem)adapters[j];
                      if  (((Object)(text)).Equals((Object)(adapter.IpAddress)) == true && (StringUtil.IsNullOrEmpty(adapter.Gateways) == false )) {
                          if (ipv4Match == null && (addresses[i]).AddressFamily == AddressFamily.InterNetwork) {
                              ipv4Match = (String)(text);
                          }
                          if (ipv6Match == null && (addresses[i]).AddressFamily == AddressFamily.InterNetworkV6) {
                              ipv6Match = (String)(text);
                          }
                      }
                  }
              }
              if (ipv4Match != null ) {
                  primary = (String)(ipv4Match);
              } else
              if (ipv6Match != null ) {
                  primary = (String)(ipv6Match);
              }
              for (int k = 0 ; k  < addresses.Length; k ++) {
                  if  (addresses[k].AddressFamily == AddressFamily.InterNetwork) {
                      if (StringUtil.IsNullOrEmpty(primary) == true) {
                          primary = (String)(FormatAddress(addresses[k]));
                      } else {
                          if ((others).Length > 0) {
                              (others).Append(" ");
                          }
                          (others).Append(FormatAddress(addresses[k]));
                      }
                  }
              }
              for (int m = 0 ; m  < addresses.Length; m ++) {
                  if  (addresses[m].AddressFamily != AddressFamily.InterNetwork) {
                      if (StringUtil.IsNullOrEmpty(primary) == true) {
                          primary = (String)(FormatAddress(addresses[m]));
                      } else {
                          if ((others).Length > 0) {
                              (others).Append(" ");
                          }
                          (others).Append(FormatAddress(addresses[m]));
                      }
                  }
              }
              String addressText = "" + others;
              String aliasText = String.Join(" ",  hostEntry.Aliases);
              // All four fields and the Rank override are updated in one lock, so readers never
              // see a mix of two resolutions.
              lock (SyncRoot) {
                  HostName = (String)(resolvedName);
                  PrimaryAddress = (String)(primary);
                  Aliases = (String)(aliasText);
                  AddressList = (String)(addressText);
                  // The queried value replaces the resolved one on its own side, and the other
                  // side becomes the request's answer; other Rank values leave Comment unchanged.
                  switch (request.Rank) {
                  case 1:
                      PrimaryAddress = request.Label;
                      request.Comment = HostName;
                      break;
                  case 2:
                      HostName = request.Label;
                      request.Comment = PrimaryAddress;
                      break;
                  }
              }
              await CompleteRequestAsync(request, null);
          } else {
              return ;
          }
      } catch (Exception error) { throw  error ; }
    
   }
    
  /// <summary>
  /// Fires only when events is set and there is no ParentSession; success reports code 0 with "OK".
  /// </summary>
  internal async Task NotifyRequestCompleteAsync(int requestId, MailException error, CancellationToken token) {
      try {
          if (events != null && ParentSession == null) {
              if (error != null) {
                  await events.FireRequestComplete(requestId, error.GetErrorCode(), error.GetErrorMessage(), token);
              } else {
                  await events.FireRequestComplete(requestId, 0, "OK", token);
              }
          }
      } catch (Exception failure) { throw  failure ; }
   }
    
   /// <summary>
   /// Gathers cache rows from the callback; cacheEntries must be assigned before AddEntry runs,
   /// which DisplayDnsCacheAsync does.
   /// </summary>
   private sealed class DnsEntryCollector
  {
      public ArrayList cacheEntries;

      public DnsEntryCollector()
      {
      }

      internal void  AddEntry(string title, int quantity, int capacity, int priority, string category, string description, string notes, ArrayList tags) {
          (cacheEntries).Add((Object)(new ItemRecord(title, quantity, capacity, priority, category, description, notes, tags)));
       }
   }

  public async Task FireDnsCacheEntryAsync(string title, int quantity, int capacity, int priority, string category, string description, string notes, ArrayList tags) {
      try {
          if (events != null) {
              // The event receives every value except tags, along with the session's cancellation
              // token.
              await events.FireDNSCacheEntry(title, quantity, capacity, priority, category, description, notes, GetCancellationToken());
          }
      } catch (Exception error) { throw  error ; }
   }
    
  public override async Task FireErrorAsync(int code, string message, CancellationToken token) {
      try {
          if (events != null) {
              await events.FireError(code, message, token);
          }
      } catch (Exception error) { throw  error ; }
   }
    
  /// <summary>
  /// The capacity test uses equality against maxRequests. The request gets the next sequence
  /// number, joins the queue, and resolution starts without being awaited. With wait set,
  /// StartAsync is repeated until CompleteRequestAsync sets Hidden, and EndWait then closes the
  /// wait.
  /// </summary>
  private async Task<string> EnqueueRequestAsync(string text, int kind, bool wait) {
      try {
          if ((requests).Count == maxRequests) {
              throw new MailException(ErrorQueueFull, "Request queue is full.");
          }
          ItemStatus request = new ItemStatus(text, kind, ++this.requestSequence, wait);
          requests.Add((Object)(request));
          FlowSuppression.RunTask(async delegate () {
                      try {
                          await this.ResolveAsync(request);
                      } catch (Exception failure) { throw  failure ; }
          });
          if (wait == true) {
              while (request.Hidden == false) {
                  await StartAsync();
              }
              EndWait();
          }
          return request.Comment;
      } catch (Exception error) { throw error; }
   }
    
  /// <summary>
  /// Drops an IPv6 scope suffix so addresses compare with adapter values; for example, "fe80::1%12"
  /// becomes "fe80::1".
  /// </summary>
  private static string FormatAddress(IPAddress address) {
     String text = ((Object)(address)).ToString();
     int index = ((String)(text)).IndexOf("%", StringComparison.Ordinal);
     if (index > 0) {
         text = (String)(((String)(text)).Substring(0, index));
     }
     return  text;
   }
    
  /// <summary>
  /// Reports the error first, then removes the request under SyncRoot and fires the completion
  /// event using request.Level as the id. When Enabled is set, the error is raised. Hidden is set
  /// last, so a waiting EnqueueRequestAsync loop ends only after the event has fired.
  /// </summary>
  private async Task CompleteRequestAsync(ItemStatus request, MailException error) {
      try {
          if (error != null) {
              await ReportErrorAsync(error);
          }
          lock (SyncRoot) {
              requests.Remove((Object)(request));
          }
          await NotifyRequestCompleteAsync(request.Level, error, GetCancellationToken());
          if (error != null && request.Enabled == true ) {
              ThrowError((MailException)(error));
          }
          request.Hidden = true;
      } catch (Exception failure) {
          throw failure;
      }
   }
    
}
}
