/*
 * Captures network packets through the WinPcap library and reads adapter addresses through the
 * Windows IP Helper API. It also compresses and decompresses byte streams with no header, a fixed
 * two-byte header, or a gzip wrapper. eeL lists capture devices and opens the one at its index. It
 * then runs pcap_loop on its own thread, and each packet copy goes to the registered VVR handler.
 * On the compression side, eVB feeds input through eVH, which drives an eVF deflater whose bits
 * collect in an eVQ buffer, and eVo adds the gzip header and trailer. eVu picks these classes by
 * mode, strips headers with an eVM parser before decompressing, and passes results to its owner.
 */
using System;
using System.Runtime.InteropServices;
using System.Net;
using System.Threading;
using System.Security.Cryptography;
using System.IO;
using System.Text;


namespace ipw240P {
  /// <summary>
  /// Immutable-by-convention record describing one capture device, built from the constructor
  /// arguments in order.
  /// </summary>
  internal sealed class eeB
  {
    public int t;
    public string U;
    public string j;
    public bool h;
    public string M;
    public string N;
    public string y;

    /// <summary>
    /// Kept by the constructor but left out of Equals and GetHashCode, so two records that differ
    /// only in this value compare equal.
    /// </summary>
    public long xqx;


    public eeB(int index, string id, string description, bool enabled, string name, string vendor, string serial, long size)
    {
      t = index;
      U = id;
      j = description;
      h = enabled;
      M = name;
      this.N = vendor;
      this.y = serial;
      xqx = size;
    }


    /// <summary>
    /// Produces "index: name(vendor, s/n: serial, description)", e.g. "0: eth(acme, s/n: 42,
    /// wired)".
    /// </summary>
    public override string ToString()
    {
      return t.ToString() + ": " + M + "(" + this.N + ", s/n: " + this.y + ", " + j + ")";
    }

    /// <summary>
    /// Compares every field except xqx, and returns false for null or for any object that is not an
    /// eeB.
    /// </summary>
    public override bool Equals(object obj)
    {
      eeB other = obj as eeB;
      if(other == null) return false;
      
      return t == other.t && U == other.U && j == other.j && h == other.h && M == other.M && this.N == other.N && this.y == other.y;
    }

    /// <summary>
    /// XORs the hashes of the same fields Equals compares, so equal records hash alike; a null
    /// string field would throw here.
    /// </summary>
    public override int GetHashCode()
    {
      return t.GetHashCode() ^ U.GetHashCode() ^ j.GetHashCode() ^ h.GetHashCode() ^ M.GetHashCode() ^ this.N.GetHashCode() ^ this.y.GetHashCode();
    }
  }

  internal sealed class eeN : EventArgs
  {
    public int V;

    public bool O;

    public eeN()
    {
    }
  }

  /// <summary>
  /// Owns one capture session: the device list, the selected index, the native handle and the
  /// thread running the capture loop.
  /// </summary>
  internal sealed class eeL
  {
    /// <summary>
    /// Stored and returned through t() and q() only; it does not start or stop capture by itself.
    /// </summary>
    private bool active = false;

    /// <summary>
    /// Index into devices that e() opens; it is not range-checked before use, so it must be below
    /// m().
    /// </summary>
    private int deviceIndex = 0;

    /// <summary>
    /// A non-zero value means a pcap handle is open; Y() reports exactly this.
    /// </summary>
    private IntPtr captureHandle = IntPtr.Zero;

    private eaa devices = new eaa();

    /// <summary>
    /// Called from the capture thread for every packet; it is set only while capture is enabled.
    /// </summary>
    private VVR packetHandler = null;

    private Thread captureThread = null;

    public bool t() { return this.active; }
    public void q(bool value) { this.active = value; }

    #region "ArpState handling"

    /// <summary>
    /// Resets to the initial state, stopping any open capture first so the native handle is closed
    /// before it is forgotten.
    /// </summary>
    public void h()
    {
      if(captureHandle != IntPtr.Zero)
      {
        this.e(false, null);
      }
      
      this.active = false;
      captureHandle = IntPtr.Zero;
      deviceIndex = 0;
      devices.Clear();
    }
    #endregion

    #region "Properties"
    public bool Y() { return captureHandle != IntPtr.Zero; }

    /// <summary>
    /// Starts capture when enable is true and no handle is open, and stops it when enable is false
    /// and one is open; any other combination only updates the handler.
    /// </summary>
    public void e(bool enable, VVR handler) 
    {
      if(enable && captureHandle == IntPtr.Zero)
      {
        // The device list is filled lazily on first open; an empty list after refreshing is an
        // error because there is nothing to open.
        if(devices.F() == 0) 
        {
          ListDevices();
          
          if(devices.F() == 0)  throw new euS(118, "No network interface found.");
        }

        byte[] errorBuffer = new byte[256];
        // Opens the device at deviceIndex with a snapshot length of 65536 bytes and a 1000 ms read
        // timeout; errorBuffer receives pcap's message text.
        captureHandle = PcapOpen(((eeg)devices.aB(deviceIndex)).Q, 0x00010000, 1, 1000, IntPtr.Zero, errorBuffer);
        if(captureHandle == IntPtr.Zero) throw new euS(118, "Open device failed.");

        // pcap_loop blocks, so it runs on a separate thread and this call returns right away.
        captureThread = new Thread(new ThreadStart(CaptureLoop));
        captureThread.Start();
      }

      if(!enable && captureHandle != IntPtr.Zero)
      {
        // pcap_breakloop makes the blocked pcap_loop return. The join is skipped when e() runs on
        // the capture thread itself, such as from inside the handler, because a thread cannot wait
        // for itself to end.
        PcapBreakLoop(captureHandle);
        if(captureThread != null && captureThread != Thread.CurrentThread) captureThread.Join();
        PcapClose(captureHandle);
        captureHandle = IntPtr.Zero;
      }

      // The handler is assigned after the thread has started, so packets that arrive in that gap
      // see a null handler and are dropped by OnPacket.
      if(enable)
      {
        packetHandler = handler;
      }
      else
      {
        packetHandler = null;
      }
    }

    public int g() { return deviceIndex; }
    public void P(int index) { deviceIndex = index; }

    /// <summary>
    /// Rebuilds the device list, numbers each entry with its position, and joins their text with
    /// CRLF; an empty list gives "".
    /// </summary>
    public string i() 
    { 
      devices.Clear();
      ListDevices();

      string result = "";
      for(int index = 0; index < devices.F(); index++)
      {
        ((eeg)devices.aB(index)).F = index;
        result += ((eeg)devices.aB(index)).ToString();
        if(index < devices.F() - 1) result += "\r\n";
      }
      return result;
    }

    public int m() { return devices.F(); }

    #endregion

    #region "IP address & mac address"

    /// <summary>
    /// Finds the IP Helper adapter whose name appears inside the pcap device name, and returns its
    /// IP, gateway and MAC with j set to true; otherwise j stays false.
    /// </summary>
    private eec GetDeviceInfo(eek device) 
    {
      // Only runs when euP.X() allows it; otherwise it throws, and that exception leaves
      // ListDevices as well.
      if(!euP.X()) throw new euS(118, "GetDevInfo is not supported in current platform.");

      eec info = new eec();

      // Room for 48 adapter records; GetAdaptersInfo returns non-zero when the call fails, for
      // example when this buffer is too small, and then default info is returned.
      long size = Marshal.SizeOf(typeof(eeI)) * 48;
      IntPtr buffer = Marshal.AllocHGlobal((int)size);

      try
      {
        // no adapters were found, return with j == false.
        if(GetAdaptersInfo(buffer, ref size) > 0) return info;
        
        IntPtr current = buffer;

        // Adapter records form a native linked list; C points to the next record and is zero at
        // the end.
        while(current != IntPtr.Zero)
        {
          eeI adapter = (eeI)Marshal.PtrToStructure(current, typeof(eeI));
          current = adapter.C;

          if(device.R.Contains(adapter.xra))
          {
            // GetAddressBytes yields network byte order, and ToInt32 keeps those bytes unchanged
            // in memory, which is the form SendARP takes.
            info.y = BitConverter.ToInt32(IPAddress.Parse(adapter.xre.F.P).GetAddressBytes(), 0);         // dev.IPAddress
            info.c = BitConverter.ToInt32(IPAddress.Parse(adapter.xrd.F.P).GetAddressBytes(), 0);         // gateway ip
            // The MAC lookup uses the adapter's own address in info.y, not the gateway address in
            // info.c.
            this.GetMacAddress(info.y, ref info.B);
            info.j = true;

            return info;
          }
        }
      }
      catch(euS)
      {
        // something wrong when get adapter infomation, do nothing.
        info.j = false;
      }
      finally 
      {
        Marshal.FreeHGlobal(buffer);
      }
      
      return info;
    }

    /// <summary>
    /// Asks SendARP for the hardware address of ipAddress, with no source address, and replaces mac
    /// with a new array of the returned length.
    /// </summary>
    private void GetMacAddress(int ipAddress, ref byte[] mac)
    {
      int length = 6;
      long macValue = 0;
      // SendARP may return 24, 32, 40 or 48 bits.
      if(SendArp(ipAddress, 0, ref macValue, ref length) > 0) 
      {
        throw new euS(118, "Get gateway mac address failed.");
      }

      // On a little-endian machine the low bytes of macValue come first, so the first length bytes
      // are the address; for length 6, mac gets bytes 0 to 5.
      byte[] bytes = BitConverter.GetBytes(macValue);    // memory copy to destination.
      mac = new byte[length];
      Array.Copy(bytes, mac, length);
    }
    #endregion
    #region "Private methods"

    /// <summary>
    /// Appends one eeg per pcap device, putting devices whose adapter info was found at the front
    /// so that index 0 favours a usable adapter.
    /// </summary>
    private void ListDevices()
    {
      IntPtr deviceList = IntPtr.Zero;
      byte[] errorBuffer = new byte[256];
      if(PcapFindAllDevs("rpcap://", IntPtr.Zero, ref deviceList, errorBuffer) != 0)
      {
        throw new euS(118, "list devs failed.");
      }

      try
      {
        IntPtr current = deviceList;
        while(current != IntPtr.Zero)
        {
          eek device  = (eek)Marshal.PtrToStructure((IntPtr)current, typeof(eek));
          current = device.u;

          eec info = GetDeviceInfo(device);
          
          eeg entry = new eeg();
          entry.P = info.j;  // dev.good
          entry.Q = device.R;
          entry.s = device.L; // friendly name.

          // Insert(0) reverses the order among good devices, so the last good device found ends up
          // at index 0.
          if(info.j) devices.Insert(0, entry);
          else devices.Add(entry);
        }
      }
      finally 
      {
        // The native list is freed even when GetDeviceInfo throws partway through the walk.
        PcapFreeAllDevs(deviceList);
      }
    }

    private void CaptureLoop()
    {
      // A count of 0 makes pcap_loop run until pcap_breakloop is called from e(false, …) or an
      // error occurs.
      PcapLoop(captureHandle, 0, new PacketCallback(this.OnPacket), IntPtr.Zero);
    }

    /// <summary>
    /// Runs on the capture thread for each packet. It copies the native packet bytes into a managed
    /// array before returning, because pcap reuses the memory.
    /// </summary>
    private void OnPacket(IntPtr user, IntPtr header, IntPtr data)
    {
      eeT packetHeader = (eeT)Marshal.PtrToStructure(header, typeof(eeT));
      // Seconds times one million plus microseconds; 2 s and 500 µs gives 2000500.
      long timestamp = packetHeader.b.i * 1000000 + packetHeader.b.S;

      // Copies x bytes from the header, and passes j as the handler's third argument.
      byte[] packet = new byte[packetHeader.x];
      Marshal.Copy(data, packet, 0, packetHeader.x);

      if(packetHandler != null)
      {
        packetHandler(packet, 0, packetHeader.j, timestamp);
      }
    }

    #endregion
    #region "Native methods"
    /// <summary>
    /// Receives the packet bytes, a start offset that is always 0 here, the header's j value and
    /// the microsecond timestamp.
    /// </summary>
    public delegate void VVR(byte[] p0, int p1, int p2, long p3);
    /// <summary>
    /// The delegate is created fresh in CaptureLoop and handed to native code for the length of
    /// pcap_loop.
    /// </summary>
    private delegate void PacketCallback(IntPtr user, IntPtr header, IntPtr data);
    #endregion
    #region "dllimport - arp receive stuff"
    [DllImport("wpcap.dll", EntryPoint="pcap_findalldevs_ex")]
    private static extern int PcapFindAllDevs(string source, IntPtr auth, ref IntPtr deviceList, byte[] errorBuffer);
    [DllImport("wpcap.dll", EntryPoint="pcap_open")]
    private static extern IntPtr PcapOpen(string source, int snapLength, int flags, int readTimeout, IntPtr auth, byte[] errorBuffer);
    [DllImport("wpcap.dll", EntryPoint="pcap_close")]
    private static extern void PcapClose(IntPtr handle);
    [DllImport("wpcap.dll", EntryPoint="pcap_freealldevs")]
    private static extern void PcapFreeAllDevs(IntPtr deviceList);
    [DllImport("wpcap.dll", EntryPoint="pcap_loop")]
    private static extern void PcapLoop(IntPtr handle, int count, PacketCallback callback, IntPtr user);
    [DllImport("wpcap.dll", EntryPoint="pcap_breakloop")]
    private static extern void PcapBreakLoop(IntPtr handle);
    #endregion
    #region "dllimport - arp send stuff"
    [DllImport("Iphlpapi.dll", EntryPoint="SendARP")]
    private static extern int SendArp(int destination, int source, ref long macAddress, ref int length);
    #endregion
    #region "dllimport - get list of network interfaces"
    [DllImport("iphlpapi.dll", EntryPoint="GetAdaptersInfo")]
    private static extern int GetAdaptersInfo(IntPtr adapterInfo, ref long size);
    #endregion

  }

  /// <summary>
  /// Keeps one compressor and one decompressor alive across calls, so each b() call continues the
  /// same compressed stream and each h() call appends to the same input.
  /// </summary>
  internal sealed class eVJ {
    private System.IO.MemoryStream outputBuffer = null;
    private eVd inputStream = null;
    private euF compressor = null;
    private eua decompressor = null;
    /// <summary>
    /// Read only when the compressor is first created, so X(int) has no effect after the first call
    /// to b().
    /// </summary>
    private int compressionLevel = 4;
    public eVJ() {}

    public byte[] b(byte[] data){
      return b(data, 0, data.Length);
    }

    /// <summary>
    /// After a flush through SO(), it returns only the bytes produced by this call; setting the
    /// length to zero empties the MemoryStream for the next call.
    /// </summary>
    public byte[] b(byte[] data, int offset, int count){
      try 	{
        if ( outputBuffer == null ) { 
          outputBuffer = new MemoryStream();
          compressor = new euF(outputBuffer);
          compressor.g(true);
          compressor.h(compressionLevel);
        }

        compressor.pM(data, offset, count);
        compressor.SO();

        byte[] result = outputBuffer.ToArray();
        outputBuffer.SetLength(0);

        return result;
      }
      catch (System.IO.IOException ex){
        throw new euS(ex);
      }
    }

    /// <summary>
    /// Appends the input, then drains the decompressor in 2000-byte reads until a read returns zero
    /// or less, and returns everything that was read.
    /// </summary>
    public byte[] X(byte[] data, int offset, int count){
      h(data, offset, count);

      byte[] buffer = new byte[2000];
      euL output  = new euL();
      int read;
      while ((read = m(buffer, 0, buffer.Length)) > 0){
        output.V(buffer, 0, read);
      }

      return output.Y();
    }

    /// <summary>
    /// The first call builds the input stream from a copy of the bytes made by euT.V; later calls
    /// append to the same stream, so undecoded bytes carry over between calls.
    /// </summary>
    public void h(byte[] data, int offset, int count){
      try 	{
        if ( inputStream == null ) { 
          inputStream = new eVd(euT.V(data, offset, count));
          this.decompressor = new eua(inputStream);
          this.decompressor.l(true);
          this.decompressor.s(true);
        } else {
          inputStream.pM(data, offset, count);
        }
      }
      catch (System.IO.IOException ex) 	{
        throw new euS(ex);
      }
    }

    /// <summary>
    /// Reads from the decompressor created in h(), so h() must be called first; IOException is
    /// rethrown as euS.
    /// </summary>
    public int m(byte[] buffer, int offset, int count){
      try 	{
        return this.decompressor.Br(buffer, offset, count);
      }
      catch (System.IO.IOException ex) 	{
        throw new euS(ex);
      }
    }

    /// <summary>
    /// Closes whichever of the two streams exist; they are not set to null here.
    /// </summary>
    public void R(){
      try 	{
        if (compressor != null) {
          compressor.WL();
        }
        if (this.decompressor != null) {
          this.decompressor.WL();
        }
      }
      catch (System.IO.IOException ex) 	{
        throw new euS(ex);
      }
    }

    public void X(int level)	{
      compressionLevel = level;
    }
  }

  /// <summary>
  /// In-memory input stream: R holds the bytes and Q is the index of the next byte to read.
  /// </summary>
  internal sealed class eVd : eax {
    /// <summary>
    /// Read cursor into R; WI resets it to 0 when it compacts the array.
    /// </summary>
    internal int Q = 0;
    internal byte[] R = null;
    public eVd(byte[] data) {
      R = data;
    }

    public override void xj(byte[] data){
      pM(data, 0, data.Length);
    }

    /// <summary>
    /// Grows R to hold the new bytes after its end, copying the old contents over.
    /// </summary>
    public override void pM(byte[] data, int offset, int count){
      // end is R.Length, so any count above zero makes the array grow to exactly end + count.
      int end = R.Length;
      if (count + end > R.Length){
        byte[] old = new byte[R.Length];
        eaJ.F(R, 0, old, 0, R.Length);
        R = new byte[count + end];
        eaJ.F(old, 0, R, 0, old.Length);
      }
      eaJ.F(data, offset, R, end, count);
    }

    /// <summary>
    /// Returns the next byte as 0–255, or -1 at the end. Once more than 65536 bytes have been read,
    /// the unread tail replaces R; with Q at 70000 and a length of 100000, R keeps 30000 bytes and
    /// Q becomes 0.
    /// </summary>
    public override int WI(){
      if (this.Q > 65536){
        byte[] rest = new byte[R.Length - this.Q];
        eaJ.F(R, this.Q, rest, 0, R.Length - this.Q);
        R = rest;
        this.Q = 0;
      }
      return (this.Q < R.Length) ? R[this.Q++] & 255 : -1;
    }

    public override int OB(byte[] buffer){
      return this.Br(buffer, 0, buffer.Length);
    }

    /// <summary>
    /// Reads up to count bytes and stops early at -1. A null buffer skips the bytes without storing
    /// them, and the return value is the number of bytes consumed.
    /// </summary>
    public override int Br(byte[] buffer, int offset, int count){
      int read = 0;
      int value = -1;
      for (; read < count; ++read)
      {
        value = this.WI();
        if (value == -1)
        {
          break;
        }
        if (buffer != null)
        {
          buffer[offset + read] = (byte)value;
        }
      }
      return read;
    }
  }

  /// <summary>
  /// Header skipper: it collects input until the byte counts requested through q() have all been
  /// supplied, and passes each complete run to DO. k() is true once the requested count is zero.
  /// </summary>
  internal class eVM {
    /// <summary>
    /// Size of the next run DO will receive; subclasses change it from inside DO, and 0 ends the
    /// header.
    /// </summary>
    private int bytesNeeded;
    private int consumed;
    private euH buffer = new euH();

    public eVM()	{
      V();
    }

    public bool k(){
      return bytesNeeded == 0;
    }

    public void V(){
      buffer.vS();
      bytesNeeded = 0;
      consumed = 0;
    }

    public void q(int count){
      bytesNeeded = count;
    }

    /// <summary>
    /// Returns how many of this call's bytes went into the header. With vO() at 10 after ten new
    /// bytes, 0 consumed and 3 needed, used is 10+3+0−10 = 3 and count falls to 7.
    /// </summary>
    public int g(byte[] data, int offset, int count){
      int position = offset;
      buffer.X(data, count);
      while (bytesNeeded > 0 && count > 0){
        // Bytes held but not yet given to DO; if that is fewer than needed, the whole call is
        // counted as header and parsing waits for more data.
        int available = buffer.vO() - consumed;
        if (bytesNeeded <= available){
          int used = count + bytesNeeded + consumed - buffer.vO();
          position += used;
          count -= used;
          int length = bytesNeeded;
          this.DO(buffer.vW(), consumed, length);
          consumed += length;
        }
        else{
          position += count;
          count = 0;
          break;
        }
      }
      return position - offset;
    }

    /// <summary>
    /// Base version does nothing. Because bytesNeeded starts at 0, a plain eVM counts as already
    /// done and takes no bytes.
    /// </summary>
    public virtual void DO(byte[] data, int offset, int count){}
  }

  /// <summary>
  /// Walks a gzip member header, with C as the state and b as the flag byte. Bit 4 means a two-byte
  /// length and that many extra bytes, bits 8 and 16 mean zero-terminated strings, and bit 2 means
  /// two more bytes.
  /// </summary>
  internal sealed class eVe : eVM {
    internal int b = 0;
    internal int C = 100;
    internal euH V = new euH();

    public eVe() {
      // The first run is three bytes: the two magic bytes and the method byte, which are skipped
      // without being checked.
      this.q(3);
      C = 100;
    }

    public override void DO(byte[] data, int offset, int count) {
      switch (C){
        case 100:
          C = 110;
          this.q(1);
          break;
        // Stores the flag byte, then skips the next six fixed bytes.
        case 110:
          b = data[offset];
          C = 120;
          this.q(6);
          break;
        // Chooses the first optional part that is present, in the order 4, 8, 16, 2; if none is
        // present, the header ends.
        case 120:
          if ((b & 4) != 0){
            C = 130;
            this.q(2);
            break;
          }
          if ((b & 8) != 0) {
            C = 140;
            this.q(1);
            break;
          }
          if ((b & 16) != 0){
            C = 150;
            this.q(1);
            break;
          }
          if ((b & 2) != 0){
            C = 160;
            this.q(2);
            break;
          }
          this.q(0);
          break;
        case 130:
          int low = data[offset] & 255;
          int high = data[offset + 1] & 255;
          // Little-endian length, so bytes 0x10 and 0x01 give 272 extra bytes to skip.
          int length = low + (high << 8);
          if (length > 0){
            C = 131;
            this.q(length);
            break;
          }
          if ((b & 8) != 0){
            C = 140;
            this.q(1);
            break;
          }
          if ((b & 16) != 0){
            C = 150;
            this.q(1);
            break;
          }
          if ((b & 2) != 0){
            C = 160;
            this.q(2);
            break;
          }
          this.q(0);
          break;
        // The extra bytes are skipped whole; the q(0) call is overwritten when a later part
        // follows.
        case 131:
          this.q(0);
          if ((b & 8) != 0){
            C = 140;
            this.q(1);
            break;
          }
          if ((b & 16) != 0){
            C = 150;
            this.q(1);
            break;
          }
          if ((b & 2) != 0){
            C = 160;
            this.q(2);
            break;
          }
          this.q(0);
          break;
        // Reads the name one byte at a time; the requested count stays at 1 until a zero byte ends
        // the string.
        case 140:
          byte nameByte = (byte)(data[offset] & 255);
          if (nameByte == 0){
            if ((b & 16) != 0){
              C = 150;
              this.q(1);
              break;
            }
            if ((b & 2) != 0){
              C = 160;
              this.q(2);
            }else{
              this.q(0);
            }
          }
          break;
        // Same byte-at-a-time scan for the comment; only the two-byte part can follow it.
        case 150:
          byte commentByte = (byte)(data[offset] & 255);
          if (commentByte == 0){
            if ((b & 2) != 0){
              C = 160;
              this.q(2);
              break;
            }
            this.q(0);
          }
          break;
        // The two trailing header bytes are skipped, which completes the header.
        case 160:
          this.q(0);
          break;
      }
    }
  }

  /// <summary>
  /// Skips a fixed two-byte header without looking at it.
  /// </summary>
  internal sealed class eVV : eVM {
    public eVV() {
      this.q(2);
    }

    public override void DO(byte[] data, int offset, int count){
      this.q(0);
    }
  }

  /// <summary>
  /// Compresses or decompresses a stream in mode b (no header), C (two-byte header) or J (gzip),
  /// chosen with V(int). Callers store data with P() and then call q() to compress or V() to
  /// decompress.
  /// </summary>
  internal sealed class eVu : MQM {
    public static int b = 0;
    public static int C = 1;
    public static int J = 2;
    private eVM headerParser;
    public int w = 0;
    /// <summary>
    /// Input for the next q() or V() call; both clear it once it has been consumed.
    /// </summary>
    private byte[] pendingData = null;
    private eVI owner = null;
    private eaS outputBuffer = null;
    private eax compressor = null;
    private eVa inputBuffer = null;
    private eVx decompressor = null;
    private bool keepCopy = false;
    private euL copy = new euL();
    private int compressionLevel = 4;
    private bool streamFlag = false;

    public eVu(object ownerObject, object context) : base(context) {
      if (ownerObject is eVI){
        owner = (eVI)ownerObject;
      }
    }

    public void V(int mode){
      w = mode;
    }

    /// <summary>
    /// Returns null when w matches none of the three modes.
    /// </summary>
    private eVx CreateDecompressor(Stream input) {
      try
      {
        eVx stream = null;
        if (w == eVu.J) {
          stream = new eVN(input);
        } else if (w == eVu.C) {
          stream = new eua(input, false);
          ((eua)stream).b(true);
        } else if (w == eVu.b) stream = new eVx(input);
        
        if (stream != null) stream.s(streamFlag);
        return stream;
      } catch (System.IO.IOException ex) {
        throw new euS(ex);
      }
    }

    /// <summary>
    /// In mode J the gzip writer adds its own header and trailer; in every mode the result is
    /// wrapped in eFM.
    /// </summary>
    private eax CreateCompressor(Stream output) {
      eVB stream = null;
      if (w == eVu.J) stream = new eVo(output);
      else if (w == eVu.C) stream = new euF(output);
      else if (w == eVu.b) stream = new eVB(output);

      if (stream != null) {
        stream.g(streamFlag);
        stream.h(compressionLevel);
      }
      return new eFM(stream);
    }

    /// <summary>
    /// Compresses pendingData and sends whatever output is ready to the owner. With finish true the
    /// compressor is closed and dropped, so the next call starts a new stream.
    /// </summary>
    public void q(bool finish){
      try
      {
        if (compressor == null)
        {
          if (this.outputBuffer == null)
          {
            this.outputBuffer = new eaS();
          }
          compressor = CreateCompressor(this.outputBuffer);
        }
        if (pendingData != null && pendingData.Length != 0)
        {
          compressor.pM(pendingData, 0, pendingData.Length);
          pendingData = null;
        }
        // SO flushes before WL closes, so all buffered output reaches outputBuffer before it is
        // read.
        if (finish)
        {
          compressor.SO();
          compressor.WL();
          compressor = null;
        }
        byte[] compressed = this.outputBuffer.R();
        this.OnCompressed(compressed);
        if (finish)
        {
          this.outputBuffer = null;
        }
        else
        {
          // Without finish the buffer is emptied through l() and kept, so the next call sends only
          // new output.
          this.outputBuffer.l();
        }
      }
      catch (System.IO.IOException ex)
      {
        throw new euS(ex);
      }
    }

    /// <summary>
    /// Decompresses pendingData. Header bytes go to the mode's parser first, and only the bytes
    /// after the header reach the decompressor; both survive between calls.
    /// </summary>
    public void V(){
      try
      {
        if (inputBuffer == null)
        {
          inputBuffer = new eVa();
        }
        if (headerParser == null)
        {
          if (eVu.J == this.w)
          {
            headerParser = new eVe();
          }else{
            if (eVu.C == this.w)
            {
              headerParser = new eVV();
            }else{
              headerParser = new eVM();
            }
          }
        }
        byte[] buffer;
        // While the header is unfinished pendingData must be non-null. If this data does not
        // finish the header, the call returns with nothing decompressed.
        if (!headerParser.k())
        {
          int used = headerParser.g(pendingData, 0, pendingData.Length);
          if (headerParser.k())
          {
            // Only the bytes after the header, from offset used, go into the input buffer.
            inputBuffer.k(pendingData, used, pendingData.Length - used);
            pendingData = null;
          } else{
            pendingData = null;
            return;
          }
        }
        if (pendingData!=null && pendingData.Length != 0)
        {
          inputBuffer.R(pendingData);
          pendingData = null;
        }
        if (decompressor == null)
        {
          decompressor = CreateDecompressor(inputBuffer);
          decompressor.l(true);
          decompressor.R(true);
        }
        // Output is drained in 1 MiB chunks for as long as WK() reports more than zero, stopping
        // at the first empty read.
        buffer = new byte[1048576];
        while (decompressor.WK() > 0)
        {
          int read = decompressor.Br(buffer, 0, buffer.Length);
          if (read <= 0)
          {
            break;
          }
          OnDecompressed(buffer, 0, read);
        }
        // Drops the input bytes the decompressor has already taken, so the buffer does not keep
        // growing between calls.
        inputBuffer.s();
      }
      catch (System.IO.IOException ex)
      {
        throw new euS(ex);
      }
    }

    public void P(byte[] data)
    {
      pendingData = data;
    }

    /// <summary>
    /// Empty output is not forwarded; non-empty output goes to owner.xW when an owner was given.
    /// </summary>
    private void OnCompressed(byte[] data)
    {
      if (data != null && data.Length != 0)
      {
        if (this.keepCopy)
        {
          copy.u(data);
        }
        if (owner != null)
        {
          owner.xW(data);
        }
      }
    }

    /// <summary>
    /// Copies exactly count bytes, because the 1 MiB buffer is reused for the next read.
    /// </summary>
    private void OnDecompressed(byte[] data, int offset, int count)
    {
      if (data != null && data.Length != 0 && count > 0)
      {
        byte[] chunk = new byte[count];
        eaJ.F(data, offset, chunk, 0, count);
        if (keepCopy)
        {
          this.copy.u(chunk);
        }
        if(owner != null)
        {
          owner.xS(chunk);
        }
      }
    }

    /// <summary>
    /// Errors are reported to the owner only; without an owner they are dropped.
    /// </summary>
    public override void FireError(int code, string message)
    {
      if (owner != null)
      {
        owner.DC(code, message);
      }
    }
  }

  /// <summary>
  /// Growing input buffer: position is the index of the last byte returned, and -1 means none has
  /// been returned since the last reset.
  /// </summary>
  internal sealed class eVa : eaz {
    private euL buffer = new euL();
    private int position = -1;
    public eVa(){}

    public void R(byte[] data){
      this.buffer.u(data);
    }
    public void k(byte[] data, int offset, int count){
      this.buffer.V(data, offset, count);
    }

    /// <summary>
    /// Passes the range 0 through position to buffer.g so that bytes already read are removed, then
    /// starts reading from the front again.
    /// </summary>
    public void s(){
      if (position >= 0 && this.buffer.m() > 0){
        this.buffer.g(0, position + 1);
        position = -1;
      }
    }

    /// <summary>
    /// Returns the next byte as 0–255; past the end it resets position, calls buffer.g() and
    /// returns -1.
    /// </summary>
    public override int vU(){
      ++position;
      if (position >= 0 && position < this.buffer.m()){
        return this.buffer.Ao(position) & 255;
      }else{
        position = -1;
        this.buffer.g();
        return -1;
      }
    }

    /// <summary>
    /// Bytes left to read: everything after position, or the whole buffer when position is -1.
    /// </summary>
    public override int vj(){
      return (position >= 0) ? (this.buffer.m() - position - 1) : this.buffer.m();
    }

    public override void Close(){
      this.buffer.g();
      position = -1;
    }
  }
  /// <summary>
  /// Base deflater state: xrw[M..N) is the pending input, A collects output bits, b counts bytes
  /// taken out, and y is a stage set to 1 by q() and to 3 by w().
  /// </summary>
  internal abstract class eVF {
    internal static short h = -1;
    internal byte[] U;
    internal int xrv;
    internal int j;
    internal byte[] xrw;
    internal int M;
    internal int N;
    internal long b;
    internal eVQ A;
    internal int y;

    public abstract int Dx(byte[] p0, int p1, int p2);
    /// <summary>
    /// Returns to stage 0 with an empty bit buffer and a zero output count.
    /// </summary>
    public virtual void vM(){
      this.y = 0;
      b = 0L;
      A.i();
      xrv = 1;
      j = 1;
    }

    /// <summary>
    /// True when all pending input has been taken and no output bytes remain in A.
    /// </summary>
    public bool k(){
      return this.M == this.N && A.c();
    }

    public bool e(){
      return (this.y == 2) && A.c();
    }

    public bool V(){
      return (this.y == 0) && A.c();
    }

    public int V(byte[] buffer, int offset, int count){
      int written = A.Dv(buffer, offset, count);
      this.b += written;
      return written;
    }

    /// <summary>
    /// When bits are pending, it writes 3 zero bits, pads to a byte, then writes 0 and its
    /// complement 65535 as 16-bit values before copying the buffered bytes out.
    /// </summary>
    public int X(byte[] buffer, int offset, int count){
      if (this.A.y > 0){
        this.A.g(0, 3);
        this.A.J();
        this.A.g(0, 16);
        this.A.g(65535, 16);
      }
      return this.A.Dv(buffer, offset, count);
    }

    /// <summary>
    /// Keeps a reference to the caller's array rather than a copy, so the caller must not change it
    /// until k() reports that it has been consumed.
    /// </summary>
    public void k(byte[] input, int offset, int count){
      this.xrw = input;
      this.M = offset;
      this.N = offset + count;
    }

    public void q(){
      this.y = 1;
    }

    public void w(){
      this.y = 3;
    }

    protected eVF(){}
  }

  /// <summary>
  /// Little-endian bit writer: X holds up to 16 pending bits counted by y, O holds finished bytes,
  /// S is the write index, V the read index, and L the fill limit.
  /// </summary>
  internal sealed class eVQ {
    protected internal byte[] O;
    internal int S;
    internal int V;
    internal int X;
    internal int y;
    internal int L;

    public eVQ(){
      // A 20-byte gap above L leaves room for the two-byte writes in g and J before the array has
      // to grow.
      O = new byte[33068];
      L = 33048;
    }

    public void i(){
      S = 0;
      V = 0;
      this.y = 0;
    }

    /// <summary>
    /// Doubles the array and moves L to keep the same 20-byte gap, e.g. 66136 bytes with L at
    /// 66116.
    /// </summary>
    public void o(){
      byte[] larger = new byte[O.Length * 2];
      eaJ.F(O, 0, larger, 0, O.Length);
      O = larger;
      L = O.Length - 20;
    }

    /// <summary>
    /// Flushes one or two partial bytes so the next bits start on a byte boundary.
    /// </summary>
    public void J(){
      if (S == O.Length){
        this.o();
      }
      if (this.y > 0){
        O[S++] = (byte)X;
      }
      if (this.y > 8){
        O[S++] = (byte)(X >> 8);
      }
      X = 0;
      this.y = 0;
    }

    /// <summary>
    /// Bits go above those already pending. Writing 3 bits of 5 onto 14 pending bits makes 17, so
    /// 16 are stored as two bytes and 1 bit remains.
    /// </summary>
    public void g(int value, int bits){
      X |= value << this.y;
      this.y += bits;
      if (this.y >= 16){
        if (S > L){
          this.o();
        }
        O[S++] = (byte)X;
        O[S++] = (byte)(X >> 8);
        X >>= 16;
        this.y -= 16;
      }
    }

    public bool c(){
      return S == 0;
    }

    /// <summary>
    /// Moves one whole pending byte into O first, so byte-aligned data is not held back, then
    /// copies out as many stored bytes as fit.
    /// </summary>
    public int Dv(byte[] buffer, int offset, int count){
      if (this.y >= 8)
      {
        O[S++] = (byte)X;
        X >>= 8;
        this.y -= 8;
      }
      count = Math.Min(count, S - V);
      eaJ.F(O, V, buffer, offset, count);
      V += count;
      // Once everything has been read, both indexes return to 0 so the array is reused from the
      // start.
      if (V == S)
      {
        S = 0;
        V = 0;
      }
      return count;
    }
  }

  /// <summary>
  /// Drives the deflater xry: it feeds input, collects deflated output in a 4096-byte buffer and
  /// writes it to xrz.
  /// </summary>
  internal sealed class eVH {
    protected internal eue b = null;
    private byte[] buffer = null;

    protected internal eVF xry = null;
    protected internal euu xrz = null;

    public eVH(euu output, eVF deflater) {
      xrz = output;
      buffer = new byte[4096];
      xry = deflater;
    }

    /// <summary>
    /// Uses eVg as the deflater; only an eVg accepts a level through g().
    /// </summary>
    public eVH(euu output): this(output, new eVg()){}

    public void g(int level){
      if (xry is eVg){
        ((eVg)xry).w(level);
      }
    }

    private int DeflateChunk() {
      int count = xry.Dx(buffer, 0, buffer.Length);
      k(buffer, count);
      return count;
    }

    /// <summary>
    /// When b is set, each byte is replaced by its XOR with b.k(), and b.g receives the original
    /// byte before the replacement.
    /// </summary>
    public void k(byte[] data, int count){
      if (b != null){
        for (int index = 0; index < count; index++){
          byte value = (byte)(data[index] ^ b.k());
          b.g(data[index]);
          data[index] = value;
        }
      }
      if (count > 0){
        xrz.Dv(data, 0, count);
      }
    }

    /// <summary>
    /// Feeds input in slices of at most 1000 bytes, so 2500 bytes go in as 1000, 1000 and 500. It
    /// throws when a round gives no output while input is still left.
    /// </summary>
    public void k(byte[] data, int offset, int count){
      while (count > 0){
        int chunk = (count < 1000) ? count : 1000;
        xry.k(data, offset, chunk);
        while (!(xry.k())){
          if (DeflateChunk() <= 0 && !(xry.k())){
            throw new IOException("Failed to deflate input.");
          }
        }
        offset += chunk;
        count -= chunk;
      }
    }

    /// <summary>
    /// Moves the deflater to stage 1 and deflates until e() reports stage 2 with nothing buffered,
    /// then flushes xrz.
    /// </summary>
    public void m(){
      xry.q();
      while (!(xry.e())){
        DeflateChunk();
      }
      xrz.vE();
    }

    /// <summary>
    /// Moves the deflater to stage 3 and deflates until it is back at stage 0 and empty. It then
    /// lets X() pad the bit buffer and writes those bytes before flushing.
    /// </summary>
    public void V(){
      xry.w();
      while (!(xry.V()))
      {
        if (DeflateChunk() <= 0 && !(xry.V()))
        {
          throw new euS(199, "Unable to deflate all input.");
        }
      }
      int count = xry.X(buffer, 0, buffer.Length);
      if (count > 0){
        xrz.Dv(buffer, 0, count);
      }
      xrz.vE();
    }

    public void s(){
      xrz.vQ();
    }

    /// <summary>
    /// Writes the low 16 bits little-endian.
    /// </summary>
    protected internal void h(int value){
      xrz.rL((byte)value);
      xrz.rL((byte)(value >> 8));
    }

    /// <summary>
    /// Writes 32 bits little-endian, so 0x12345678 becomes 78 56 34 12.
    /// </summary>
    protected internal void i(int value) {
      this.h(value);
      this.h(value >> 16);
    }
  }

  /// <summary>
  /// Output stream that deflates everything written to it into O. The hooks vN and vy let
  /// subclasses write a header before the first data and a trailer at close.
  /// </summary>
  internal class eVB : eax {
    protected internal eVH R = null;
    protected internal euu O = null;
    /// <summary>
    /// Set once the header hook has run, so the hook runs only once.
    /// </summary>
    protected internal bool Q = false;
    /// <summary>
    /// True once WL() has closed the stream; later writes and flushes throw.
    /// </summary>
    internal bool s = true;

    public eVB(){
      O = null;
      R = null;
      this.s = false;
    }

    public eVB(eax output){
      O = new euV(output, null);
      R = new eVH(O);
      this.Q = false;
      this.s = false;
    }

    internal void g(bool value){
      if (O != null){
        O.rK(value);
      }
    }

    internal void h(int level){
      R.g(level);
    }

    protected internal virtual void vN(){}
    protected internal virtual void vy(){}

    public override void xj(int value){
      byte[] single = new byte[1];
      single[0] = (byte)value;
      this.pM(single, 0, 1);
    }

    public override void xj(byte[] data){
      this.pM(data, 0, data.Length);
    }

    /// <summary>
    /// Checks the offset and the end of the range; a negative count is not rejected here.
    /// </summary>
    public override void pM(byte[] data, int offset, int count) {
      if (this.s){
        throw new IOException("Output stream was already closed.");
      }
      if (offset < 0 || offset + count > data.Length){
        throw new System.Exception("Array index out of bounds.");
      }
      if (!this.Q){
        this.vN();
        this.Q = true;
      }
      R.k(data, offset, count);
    }

    /// <summary>
    /// Repeated calls do nothing. It runs the header hook even when nothing was written, so an
    /// empty stream still gets its header and trailer.
    /// </summary>
    public override void WL(){
      if(this.s) return;

      if (!this.Q){
        this.vN();
      }

      R.m();
      this.vy();
      O.vE();
      O.vQ();
      this.s = true;
    }

    /// <summary>
    /// Flushes the bytes deflated so far without closing, so the stream can continue.
    /// </summary>
    public override void SO(){
      if (this.s){
        throw new IOException("Output stream was already closed.");
      }
      R.V();
      O.vE();
    }

    protected internal void i(int value){
      R.i(value);
    }
  }

  /// <summary>
  /// Gzip reader built on eVx, with input buffered in 4096-byte blocks unless the stream is already
  /// an eac.
  /// </summary>
  internal sealed class eVN : eVx {
    private static int TrailerLength = 8;
    private eax innerStream = null;

    private static eac WrapBuffered(eax stream, int bufferSize)
    {
      return (stream is eac) ? (eac)stream : new eac(stream, bufferSize);
    }
    public eVN(eax stream): base(WrapBuffered(stream, 4096), new eVP(), 4096){
      this.innerStream = stream;
      s(true);
    }

    /// <summary>
    /// Reads the 8-byte trailer; its first four bytes must match the running checksum from
    /// xsr.SK(), or euS 127 is thrown.
    /// </summary>
    protected internal override void vB()
    {
      byte[] trailer = c(TrailerLength);
      long crc = g(trailer, 0, 4) & 4294967295L;
      long size = g(trailer, 4, 4) & 4294967295L;
      if (crc != xsr.SK ())
        throw new euS(127, "The CRC-32 checksum is incorrect.");
    }

    public override void WL()
    {
      if (this.U) return;
      if (M != 0)
      {
        if (xsr != null) if ((long)(uint)M != xsr.SK ()) throw new euS(127, "The CRC checksum is incorrect.");
      }
      if (j) xst.WL ();
      this.U = true;
    }
  }

  /// <summary>
  /// Gzip writer: it adds a gzip header before the deflated data, and a trailer with the CRC-32 and
  /// the input length.
  /// </summary>
  internal sealed class eVo : eVB {
    internal long xsd;

    /// <summary>
    /// Stores the modification time in whole seconds; 1500 ms becomes 1.
    /// </summary>
    internal void s(long milliseconds) {
      C = ((long)(milliseconds / 1000));
    }

    internal long C = 0L;
    private string comment = "";
    private string fileName = "";
    private string charset = "";
    private MWx crc = new MWx();

    /// <summary>
    /// An empty charset makes the name and comment go through euT.JL instead of euT.Ja.
    /// </summary>
    internal eVo(eax output, string encoding, eVy settings){
      O = new euV(output, settings);
      R = new eVH(O);
      Q = false;
      xsd = 0L;
      this.charset = encoding;
    }

    public eVo(eax output): this(output, "", null){}

    protected internal override void vN(){
      O.Dv(GzipMagic, 0, 2);
      O.rL(8);
      // Flag bit 16 marks a comment and bit 8 a file name, as the gzip format defines; they are
      // set only when the strings are non-empty.
      int flags = 0;
      if (comment.Length > 0){
        flags |= 16;
      }
      if (fileName.Length > 0){
        flags |= 8;
      }
      O.rL(flags);
      // If no time was set through s(), one is taken from the current clock when the header is
      // written.
      if (C == 0L){
        s(ead.s(System.DateTime.Now.Ticks));
      }
      i((int)(C & 4294967295L));
      // The next two header bytes are written as 0 and 255.
      O.rL(0);
      O.rL(255);
      byte[] nameBytes;
      if (fileName.Length > 0){
        if (euT.JD(charset)){
          nameBytes = euT.JL(fileName);
        }else{
          nameBytes = euT.Ja(fileName, charset);
        }
        O.Dv(nameBytes, 0, nameBytes.Length);
        O.rL(0);
      }
      if (comment.Length > 0){
        byte[] commentBytes;
        if (euT.JD(charset)){
          commentBytes = euT.JL(comment);
        }else{
          commentBytes = euT.Ja(comment, charset);
        }
        O.Dv(commentBytes, 0, commentBytes.Length);
        O.rL(0);
      }
    }

    /// <summary>
    /// The checksum and length cover the uncompressed input, updated after each write.
    /// </summary>
    public override void pM(byte[] data, int offset, int count){
      base.pM(data, offset, count);
      this.crc.py(data, offset, count);
      xsd += (long)count;
    }

    /// <summary>
    /// Both trailer values are written little-endian and cut to 32 bits, so an input of 2^32 + 5
    /// bytes records 5.
    /// </summary>
    protected internal override void vy(){
      i((int)(this.crc.SK() & 4294967295L));
      i((int)(xsd & 4294967295L));
    }

    /// <summary>
    /// The two fixed bytes that begin every gzip stream written here.
    /// </summary>
    private static byte[] GzipMagic = new byte[]{31, 139};
  }
}
