/*
 * Gathers local network-adapter data, resolves host names and addresses, reads or flushes the DNS
 * cache, queries an ARP table and runs a MIME encode step, passing results and errors to an owning
 * sbz object. Adapter reads use a list that init fills through sMM.j, plus one selected entry that
 * is rebuilt on demand. Each lookup is queued in a list guarded by the aff lock and resolved on
 * its own background thread by ThreadProc. ThreadProc writes the shared host fields under that
 * lock, then RequestFinished fires completion. Blocking lookups spin in AddRequest until the
 * request's cuz flag is set.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Collections;
using System.Text;
using System.Threading;
using nsoftware.Sys.Internal.Public;

namespace ipw240x {

  #pragma warning disable

  /// <summary>
  /// Lookup state (requests, lastRequestId and the host fields) is read and written under aff,
  /// because worker threads update it while the caller reads it; the adapter and MIME fields are
  /// not locked.
  /// </summary>
  internal
  sealed class skM : Ny
  {
    private const int COMMAND_NSLOOKUP = 1;
    private const int COMMAND_REVERSELOOKUP = 2;

    // User-settable members
    private int lastRequestId = 0;
    /// <summary>
    /// Caps the number of queued lookups; AddRequest refuses new work once requests.Count reaches
    /// this value.
    /// </summary>
    private int maxRequests = 1000;

    // Class members
    private ArrayList requests = new ArrayList();
    protected string hostName = "";
    protected string hostAddress = "";
    protected string hostAliases = "";
    protected string ipAddresses = "";

    private string arpAddress = "";

    private string mimeEncodedData = "";
    private string mimeDecodedData = "";
    private string mimeOutputFile = "";
    private int mimeCharsPerLine = 0;
    /// <summary>
    /// Cached result of sMM.w(), fetched on the first adapter-list read and reused afterwards, so
    /// later changes are not picked up.
    /// </summary>
    private sMi networkParams = null;
    private int selectedIndex = 0;
    private sMa currentAdapter = null;
    private d adapters = new d();
    private sbz owner = null;
    /// <summary>
    /// Defaults to true when the OS major version is 5 or lower, or on Windows CE; the UseOldAPI
    /// setting can override it.
    /// </summary>
    private bool useOldApi = Environment.OSVersion.Version.Major <= 5 || Environment.OSVersion.Platform == PlatformID.WinCE;

    /// <summary>
    /// Init only runs when NN.H() is false and NN.N() is true, so on other platforms the adapter
    /// list stays empty until something calls init directly.
    /// </summary>
    internal skM(object owner, object m): base(m)
    {
      if (owner is sbz) {
        this.owner = (sbz)owner;
      }
    try
    {
        if (!NN.H() && NN.N())
        {
            Init();
        }
    }
    catch (sMu)
    {
      // Do nothing
    }
  }

  /// <summary>
  /// Handles this class's named settings; for each one the value is returned when settingName.m()
  /// is true, and otherwise the setting is assigned. Any other name goes to base.bk.
  /// </summary>
  protected internal override string bk(saF settingName)
  {
    if (settingName.w("MaxRequests")) {
      if (settingName.m()) {
        return MaxRequests().ToString();
      }
      else {
        MaxRequests(settingName.u());
      }
    } else if (settingName.w("UseOldAPI")) {
      if (settingName.m()) {
        return useOldApi.ToString();
      }
      else {
        useOldApi = settingName.j();
        // The adapter list is rebuilt right away, so the new API choice takes effect on the next
        // adapter read.
        init();
      }
    } else if (settingName.w("ARPAddress")) {
      if (settingName.m()) {
        return this.arpAddress;
      }
      else {
        arpAddress = settingName.H();
      }
    } else if (settingName.w("AdapterDadState") && settingName.m()) {
       return Adapter().h;
    } else if (settingName.w("AdapterIPv6DadState") && settingName.m()) {
       return Adapter().E;
    } else if (settingName.w("AdapterOtherDadStates") && settingName.m()) {
       return Adapter().k;
    } else {
      return base.bk(settingName);
    }

    // Reached only after a setting has been assigned, so setters return an empty string.
    return "";
  }

    public bool AdapterActive()
    {
        return _AdapterList().s;
    }

    public bool AdapterAvailable()
    {
        return _AdapterList().l;
    }

    public string AdapterDescription()
    {
        return _AdapterList().E;
    }

    public string AdapterFriendlyName()
    {
        return _AdapterList().R;
    }

    /// <summary>
    /// Maps the adapter-list code to a label, for example 4 gives "MIXED". Any unlisted code is
    /// shown as "OTHER (" plus networkParams.y plus ")".
    /// </summary>
    public string AdapterType()
    {
        switch (_AdapterList().y)
        {
            case 1:
                return "BROADCAST";
            case 2:
                return "PEERTOPEER";
            case 4:
                return "MIXED";
            case 8:
                return "HYBRID";
            default:
                return "OTHER (" + networkParams.y + ")";
        }
    }

    public string AdapterConnectionName()
    {
        return _AdapterList().D;
    }

    public string AdapterIdentifier()
    {
        return _AdapterList().Y;
    }

    public bool AdapterConnected()
    {
        return _AdapterList().b;
    }


    public int AdapterCount()
    {
        if (!NN.N())
        {
            throw new sMu(702, "Functionality not available on " + Nj.B() + ".");
        }
        return adapters.s();
    }

    /// <summary>
    /// The range check uses the current list size, so the valid indices are 0 to Count-1; on
    /// failure the previous selection is kept.
    /// </summary>
    public void SelectAdapter(int adapterIndex)
    {
        if (adapterIndex < 0 || adapterIndex >= adapters.s())
            throw new sMu(310, "Adapter index out of range.");

        this.selectedIndex = adapterIndex;
        this.currentAdapter = (sMa) adapters.D(adapterIndex);
    }

    public int SelectedAdapter()
    {
        return selectedIndex;
    }

    /// <summary>
    /// Lazily builds the adapter list on first use. If init finds no adapters, SelectAdapter(0)
    /// throws and currentAdapter stays null.
    /// </summary>
    private sMa Adapter()
    {
        if (currentAdapter == null)
        {
            init();
        }
        return currentAdapter;
    }
  #region adapters
    public string Address()
    {
        return Adapter().d;
    }

    public string Adapter_Name()
    {
        return Adapter().y;
    }

    public int AdapterIndex()
    {
        return Adapter().s;
    }

    public string IPAddress()
    {
      return Adapter().G;
    }

    public string SubnetMask()
    {
      return Adapter().S;
    }

    public string GatewayAddress() 
    {
      return Adapter().czc;
    }

    public string PrimaryWINSAddress() 
    {
      return Adapter().a;
    }

    public string SecondaryWINSAddress() 
    {
      return Adapter().b;
    }

    public string DHCPServerAddress()
    {
        return Adapter().O;
    }

    public bool DHCPEnabled()
    {
      return Adapter().cza;
    }

    public string PrimaryDNS()
    {
        return Adapter().P;
    }

    public string SecondaryDNS()
    {
        return Adapter().czb;
    }

    public string DNSZone() {
        return Adapter().T;
    }

    public bool NetBIOSEnabled()
    {
        return Adapter().czd;
    }

    public string MACAddress()
    {
        return Adapter().x;
    }

    public string Vendor()
    {
        return Adapter().M;
    }

    public string LeaseObtained()
    {
        return Adapter().V.ToString();
    }

    public string LeaseExpires()
    {
        return Adapter().I.ToString();
    }

    public string Status() 
    {
        return Adapter().czf;
    }

    public int MTU() 
    {
        return Adapter().cze;
    }

    public string Description() {
        return Adapter().q;
    }

    public string BroadcastAddress()
    {
        try
        {
            string ipAddress = IPAddress();
            string subnetMask = SubnetMask();
            if (saE.bT(ipAddress) || saE.bT(subnetMask)) return "";

            string[] ipParts = saE.T(ipAddress, ".", true, false);
            string[] maskParts = saE.T(subnetMask, ".", true, false);
            if (ipParts.Length != 4 || maskParts.Length != 4) return "";

            int[] ip = new int[4];
            int[] mask = new int[4];
            for (int i = 0; i < 4; i++)
            {
                ip[i] = int.Parse(ipParts[i]);
                mask[i] = int.Parse(maskParts[i]);
                ip[i] = ip[i] | (255 - mask[i]);
            }

            return string.Format("{0}.{1}.{2}.{3}", ip[0], ip[1], ip[2], ip[3]);
        }
        catch (Exception)
        {
            return "";
        }
    }
  #endregion

  /// <summary>
  /// Performs the same platform checks as init, then returns the cached adapter-list object,
  /// creating it on the first call.
  /// </summary>
  private sMi _AdapterList()
  {
    if (NN.H())
    {
      string err = "This functionality is not available on Mono.";
      throw new sMu(702, err);
    }
    if (!NN.N()) { throw new sMu(702, "Functionality not available on " + Nj.B() + "."); }
    if (networkParams == null) {
      networkParams = sMM.w();
    }
    return networkParams;
  }

    /// <summary>
    /// Clears the list and resets the index before the platform checks, so a failed call still
    /// leaves no adapters. It then refills the list through sMM.j and selects entry 0.
    /// </summary>
    internal void init()
    {
        adapters.Clear();
        selectedIndex = 0;
        if (NN.H())
        {
            string err = "This functionality is not available on Mono.";
            throw new sMu(702, err);
        }
        if (!NN.N()) { throw new sMu(702, "Functionality not available on " + Nj.B() + "."); }

        sMM.j(ref adapters, useOldApi);

        SelectAdapter(0);
    }

    /// <summary>
    /// Keeps the user's selection across a refresh by matching field y, which is captured before
    /// init. When no rebuilt entry matches, init's choice of index 0 stays in place.
    /// </summary>
    internal void reinit()
    {
        string adaptername = currentAdapter.y;

        init();

        for (int i = 0; i < adapters.Count; i++)
        {
            if (((sMa)adapters[i]).y.Equals(adaptername))
            {
                SelectAdapter(i);
                break;
            }
        }
    }

    /// <summary>
    /// Resets every cached host and MIME value, then builds the adapter list. Any exception from
    /// init is swallowed, so construction never fails on an unsupported platform.
    /// </summary>
    internal void Init() 
    {
        hostAliases = ipAddresses = hostName = hostAddress = "";
        mimeOutputFile = mimeDecodedData = mimeEncodedData = arpAddress = "";
        mimeCharsPerLine = 0;
        
        try 
        {
            init();
        } catch (Exception)
        {
          // Do nothing.
        }
    }

    public string DisplayDNSCache()
    {
        if (!NN.N()) throw new sMu(702, "DisplayDNSCache is not supported on this operating system.");
       // FireDNSCacheEntry is passed as the callback, so sMT.w reports each cache entry through
       // the owner's event.
       return sMT.w(new CDNSAPIDLL.DNSEntryCallback(FireDNSCacheEntry));
    }

    public bool FlushDNSCache()
    {
        if (!NN.N()) throw new sMu(702, "FlushDNSCache is not supported on this operating system.");
        return sMT.j();
    }
    
    /// <summary>
    /// Changing the limit is refused while any lookup is queued, so the count can never already
    /// exceed a newly lowered limit.
    /// </summary>
    public void MaxRequests(int maxRequests) {
        lock (aff) {
            if (requests.Count > 0) {
              throw new sMu(132, "Request queue must be empty for this operation.");
            }
            this.maxRequests = maxRequests;
        }
    }

    public int MaxRequests() {
        return maxRequests;
    }

    /// <summary>
    /// An adapter must already be selected and must report cza. After currentAdapter.w() runs,
    /// reinit reloads the list so the properties reflect the new state.
    /// </summary>
    public void DHCPRelease() {

        if (currentAdapter == null) {
          throw new sMu(202, "You must select an adapter before calling DHCPRelease.");
        }

        if (!currentAdapter.cza) {
          throw new sMu(202, "The selected adapter does not support DHCP.");
        }

        currentAdapter.w();
        reinit();   
    }

    /// <summary>
    /// Follows the same preconditions and refresh as DHCPRelease, but calls currentAdapter.j().
    /// </summary>
    public void DHCPRenew() {
        if (currentAdapter == null) {
          throw new sMu(202, "You must select an adapter before calling DHCPRenew.");
        }

        if (!currentAdapter.cza) {
          throw new sMu(202, "This adapter does not support DHCP.");
        }

        currentAdapter.j();
        reinit();        
    }

  public string ARPTable(string stack)
  {
    if (NN.H())
    {
      string err = "This functionality is not available on Mono.";
      throw new sMu(702, err);
    }
    if (!NN.N()) { throw new sMu(702, "Functionality not available on " + Nj.B() + "."); }

    return sMM.H(stack, arpAddress);
  }

  internal string NSLookupAndWait(string cmd)
    {
        return AddRequest(cmd, COMMAND_NSLOOKUP, true);
    }

  internal string ReverseLookupAndWait(string cmd)
    {
        return AddRequest(cmd, COMMAND_REVERSELOOKUP, true);
    }

    /// <summary>
    /// Runs one lookup on a new thread. Ids are pre-incremented, so the first request gets 1. When
    /// doDoEvents is false the method returns at once with whatever request.s holds at that moment;
    /// the result then arrives through the RequestComplete event.
    /// </summary>
    private string AddRequest(string cmd, int type, bool doDoEvents)
    {
        LookupWorker worker = new LookupWorker();
        lock (aff)
        {
            worker.owner = this;

            // The check uses equality, which is enough because MaxRequests can only change while
            // the queue is empty and each add is limited to one under this lock.
            if (requests.Count == maxRequests) throw new sMu(131, "Request queue is full.");
            worker.request = new ski(cmd, type, ++lastRequestId, doDoEvents);
            requests.Add(worker.request);
            new Thread(new ThreadStart(worker.Run)).Start();
        }

        // In the blocking form, the lock on aff is released before this loop pumps with CF(), so
        // ThreadProc can lock aff to call RequestFinished.
        if (doDoEvents)
        {
            while (!worker.request.cuz)
            {
                CF();
            }
            r();
        }
        return worker.request.s;
    }

    /// <summary>
    /// Removes an IPv6 zone suffix so the text can be compared with adapter addresses, for example
    /// "fe80::1%12" becomes "fe80::1". A '%' at index 0 is left in place.
    /// </summary>
    private static string IPV6RemoveScopeID(IPAddress ip)
    {
      string str = ip.ToString();

      int index = str.IndexOf("%", StringComparison.Ordinal);
      if (index > 0)
      {
        str = str.Substring(0, index);
      }

      return str;
    }

    /// <summary>
    /// Worker body for one request. When cleanRequests has already dropped the request, the worker
    /// returns without resolving anything or firing completion.
    /// </summary>
    private void ThreadProc(object arg)
    {
      ski request = (ski)arg;

      if (!requests.Contains(request)) { return; }

      IPHostEntry entry;
      try
      {
        // A resolution failure is reported through RequestFinished with error 102 and ends the
        // worker; the shared host fields are left unchanged.
        entry = Dns.GetHostEntry(request.l);
      }
      catch (Exception ex)
      {
        string err = "Could not resolve remote host: " + sMu.e(ex);
        sMu error = new sMu(102, err);
        RequestFinished(request, error);
        return;
      }

      IPAddress[] addressList = entry.AddressList;
      String entryHostName = entry.HostName;
      String hostIP = "";

      StringBuilder ipAddressesStr = new StringBuilder();

      // The preferred host IP is the first resolved address that equals a local adapter's IP on an
      // adapter with a non-empty gateway. IPv4 is preferred, and the search stops at the first
      // IPv4 match.
      string localIPv4 = null;
      string localIPv6 = null;

      // Find the default IP which should be the IP which the remote host can connect to.
      for (int i = 0; i < addressList.Length && localIPv4 == null; i++)
      {
        string addrStr = IPV6RemoveScopeID(addressList[i]);

        for (int j = 0; j < adapters.Count; j++)
        {
          sMa tmp = (sMa)adapters[j];
          if (addrStr.Equals(tmp.G) && !saE.bT(tmp.czc))
          {
            if (localIPv4 == null && (addressList[i].AddressFamily == AddressFamily.InterNetwork)) localIPv4 = addrStr;
            if (localIPv6 == null && (addressList[i].AddressFamily == AddressFamily.InterNetworkV6)) localIPv6 = addrStr;
          }
        }
      }
      if (localIPv4 != null) hostIP = localIPv4;
      else if (localIPv6 != null) hostIP = localIPv6;

      // Find all addresses, IPv4 first, then IPv6
      for (int i = 0; i < addressList.Length; i++)
      {
        if (addressList[i].AddressFamily == AddressFamily.InterNetwork)
        {
          if (saE.bT(hostIP))
          {
            hostIP = IPV6RemoveScopeID(addressList[i]);
          }
          else
          {
            if (ipAddressesStr.Length > 0)
            {
              ipAddressesStr.Append(" ");
            }
            ipAddressesStr.Append(IPV6RemoveScopeID(addressList[i]));
          }
        }
      }
      // Every non-IPv4 address is handled second, so the space-separated list always puts IPv4
      // entries first.
      for (int i = 0; i < addressList.Length; i++)
      {
        if (addressList[i].AddressFamily != AddressFamily.InterNetwork)
        {
          if (saE.bT(hostIP))
          {
            hostIP = IPV6RemoveScopeID(addressList[i]);
          }
          else
          {
            if (ipAddressesStr.Length > 0)
            {
              ipAddressesStr.Append(" ");
            }
            ipAddressesStr.Append(IPV6RemoveScopeID(addressList[i]));
          }
        }
      }

      String ipAddressList = ipAddressesStr.ToString();
      String aliasString = String.Join(" ", entry.Aliases);

      lock (aff)
      {
        this.hostName = entryHostName;
        this.hostAddress = hostIP;
        this.hostAliases = aliasString;
        this.ipAddresses = ipAddressList;

        // For a forward lookup the result is the resolved host name, and hostAddress is replaced
        // with request.l. For a reverse lookup the result is the address, and hostName is replaced
        // with request.l.
        switch (request.y)
        {
          case COMMAND_NSLOOKUP:
            this.hostAddress = request.l;
            request.s = this.hostName;
            break;
          case COMMAND_REVERSELOOKUP:
            this.hostName = request.l;
            request.s = this.hostAddress;
            break;
        }
        RequestFinished(request, null);
      }
    }

    /// <summary>
    /// On the success path this runs while ThreadProc still holds aff; the nested lock is allowed
    /// because Monitor locks are re-entrant. Setting cuz last means a blocking caller returns only
    /// after the completion event has fired.
    /// </summary>
    private void RequestFinished(ski request, sMu error)
    {
        if (error != null)
            bM(error);

        lock (aff)
        {
            requests.Remove(request);
        }
        FireRequestComplete(request.a, error);

        if (error != null && request.cuy)
            bo(error);

        request.cuz = true;        
    }   

    internal void NSLookup(string host) {
        AddRequest(host, COMMAND_NSLOOKUP, false);
    }

    internal string LocalHost() {
        lock (aff)
        {
            return this.hostAddress;
        }
    }

    internal string HostAliases() {
        lock (aff)
        {
            return hostAliases;
        }
    }

    internal void ReverseLookup(string entry) {
        AddRequest(entry, COMMAND_REVERSELOOKUP, false);
    }

    internal string RevLookupHost() {
        lock (aff)
        {
            return hostName;
        }
    }

    internal string HostName() {
        try
        {
            return Dns.GetHostName();
        }
        catch (System.IO.IOException)
        {
            return "";
        }
    }

    internal string IPAddresses()
    {
        lock (aff)
        {
            return ipAddresses;
        }
    }

    /// <summary>
    /// Drops the oldest requests first, since AddRequest appends. Negative counts are treated as
    /// zero, which empties the queue.
    /// </summary>
    internal void cleanRequests(int retainCount)
    {
        if (retainCount < 0)
            retainCount = 0;

        lock (aff)
        {
            while (requests.Count > retainCount)
            {
                requests.RemoveAt(0);
            }
        }        
    }

    internal int RequestCount()
    {
        lock (aff)
        {
            return requests.Count;
        }
    }

    /// <summary>
    /// Returns the last id issued, not the next one to be used; it is 0 before any request.
    /// </summary>
    internal int iNextRequest()
    {
        lock(aff) {
          return lastRequestId;
        }
    }

    internal string MIMEEncodedData() {
        return mimeEncodedData;
    }
    
    internal string MIMEDecodedData() {
        return this.mimeDecodedData;
    }

    /// <summary>
    /// The input is stored as the decoded data, and sMM.S may update the output file, encoded text
    /// and line width through its ref arguments.
    /// </summary>
    internal void MIMEEncodeData(string v)
    {
        if (!NN.N()) { throw new sMu(702, "Functionality not available on " + Nj.B() + "."); }
        this.mimeDecodedData = v;
        sMM.S(v, ref mimeOutputFile, ref mimeEncodedData, ref mimeCharsPerLine);
    }


    internal int MIMECharsPerLine()
    {
        return mimeCharsPerLine;
    }

    /// <summary>
    /// Storing a width re-runs the encoding through sMM.m, which may update the output file,
    /// encoded text and decoded text through its ref arguments.
    /// </summary>
    internal void MIMECharsPerLine(int v) 
    {
        if (!NN.N()) { throw new sMu(702, "Functionality not available on " + Nj.B() + "."); }
        mimeCharsPerLine = v;
        sMM.m(v, ref mimeOutputFile, ref mimeEncodedData, ref this.mimeDecodedData);
    }

    internal string MIMEOutputFile() {
        return mimeOutputFile;
    }

    internal void MIMEOutputFile(string v) 
    {
        mimeOutputFile = v;
    }

  /// <summary>
  /// Success is reported to the owner as code 0 with "OK"; errors pass their code and message from
  /// ex.O() and ex.g().
  /// </summary>
  internal void FireRequestComplete(int cmd, sMu ex)
  {
    if (owner != null && v == null)
    {
      if (ex != null)
      {
        owner.FireRequestComplete(cmd, ex.O(), ex.g());
      }
      else
      {
        owner.FireRequestComplete(cmd, 0, "OK");
      }
    }
  }

  /// <summary>
  /// The additional list is not forwarded to the owner.
  /// </summary>
  public void FireDNSCacheEntry(string recordName, int recordType, int recordClass, int TTL, string Status, string answerBuffer, string MxNameBuffer, ArrayList additional)
  {
    if (owner != null) 
    {
      owner.FireDNSCacheEntry(recordName, recordType, recordClass, TTL, Status, answerBuffer, MxNameBuffer);
    }
  }

  public override void Q(int errorCode, string description)
    {
    if (owner != null)
    {
      owner.FireError(errorCode, description);
    }
  }

  /// <summary>
  /// Carries a request and its component to the new thread; both fields are set under aff before
  /// the thread starts.
  /// </summary>
  private sealed class LookupWorker
  {
    public ski request;
    public skM owner;

    public void Run()
    {
      // Marked as a background thread so pending lookups do not keep the process alive at
      // shutdown.
      Thread.CurrentThread.IsBackground = true;
      owner.ThreadProc(request);
    }
  }

  }

}
