/*
 * Gathers small Windows networking and data helpers: a network device record and progress event
 * data, DNS and registry lookups, WinHTTP proxy interop declarations, a wpcap packet capture front
 * end, an Adler-32 checksum, a zlib based codec, a growable byte stream and a fixed-length window
 * copier. The DNS, registry and proxy helpers are static and hold no shared state beyond two
 * static WinHttpProxy fields. DeflateCodec, ByteArrayStream and SlidingWindowCopier are stateful:
 * their first calls create buffers or streams that later calls append to or drain. DeflateCodec
 * feeds its decompressor from a ByteArrayStream, so input written to the codec is read back
 * through that stream.
 */
using System.Runtime.InteropServices;
using System;

using Common;
using TlsHandshake;

namespace TlsHandshake
{
	class NetworkDevice
	{
		public int Number;
		public string Vendor;
		public string Location;
		public Boolean IsOnline;
		public string Model;
		public string Label;
		public string SerialNumber;
		public long Identifier;

		public NetworkDevice(int number , string vendor , string location, Boolean isOnline, string model, string label,  string serialNumber, long identifier)
		{
			Number = number;
			Vendor = vendor;
			Location = location;
			IsOnline = isOnline;
			Model = model;
			Label = label;
			SerialNumber = serialNumber;
			Identifier = identifier;
		}

		/// <summary>
		/// Produces text such as "2: X(L, s/n: S1, Rack)" for Number 2, Model "X", Label "L",
		/// SerialNumber "S1" and Location "Rack"; Vendor, IsOnline and Identifier are not shown.
		/// </summary>
		public override string ToString() {return Number + ": " + Model + "(" + Label + ", s/n: " + SerialNumber + ", " + Location + ")";}
		/// <summary>
		/// Two devices are equal when every field except Identifier matches, so records differing
		/// only in Identifier compare equal; strings are compared by value with ==.
		/// </summary>
		public override Boolean Equals(object obj)
		{
			NetworkDevice other = obj as NetworkDevice;
			if (other == null) return false;
			return (Number == other.Number && Vendor == other.Vendor && Location == other.Location && IsOnline == other.IsOnline && Model == other.Model && Label == other.Label && SerialNumber == other.SerialNumber);
		}
		/// <summary>
		/// XORs the hash codes of the same fields Equals compares, using 0 for null strings, so
		/// devices that compare equal get the same value.
		/// </summary>
		public int GetHashCode4() {return Number.GetHashCode() ^ (Vendor != null? Vendor.GetHashCode() : 0) ^ (Location != null? Location.GetHashCode() : 0) ^ IsOnline.GetHashCode() ^ (Model != null? Model.GetHashCode() : 0) ^ (Label != null? Label.GetHashCode() : 0) ^ (SerialNumber != null? SerialNumber.GetHashCode() : 0);}
	}
}
namespace TlsHandshake
{
	/// <summary>
	/// Carries a progress value and a completion flag for event handlers.
	/// </summary>
	class StatusEventArgs : EventArgs
	{
		public int Progress;
		public bool IsCompleted;
	}
}
namespace TlsHandshake
{
	class DnsHelper
	{
		/// <summary>
		/// Opens subkey s under HKEY_LOCAL_MACHINE and reads NameServer; when that value is missing
		/// or empty it falls back to DhcpNameServer, and when both are missing the empty string
		/// default is returned.
		/// </summary>
		public static string GetDnsServerFromRegistry(string s)
		{
			Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(s);
			string dns = (string)k.GetValue("NameServer", "");
			if (dns.Length == 0)
			{
				dns = (string)k.GetValue("DhcpNameServer", "");
			}
			k.Close();
			return dns;
		}

		public static string GetDnsServer()
		{
			// The remaining methods forward directly to the nsoftware system helpers, passing
			// arguments and callbacks through unchanged.
			return nsoftware.Sys.Internal.Public.SystemIPHlpAPI.GetDnsServer();
		}

		public static void GetDnsRecords(string s, int iFlags, nsoftware.Sys.Internal.Public.CDNSAPIDLL.DNSEntryCallback cb)
		{
			nsoftware.Sys.Internal.Public.CDNSAPIDLL.GetDNSRecords(s, iFlags, cb);
		}

		public static string GetDnsCacheTable(nsoftware.Sys.Internal.Public.CDNSAPIDLL.DNSEntryCallback cb)
		{
			return nsoftware.Sys.Internal.Public.CDNSAPIDLL.DnsGetCacheDataTable(cb);
		}

		public static bool FlushDnsCache()
		{
			return nsoftware.Sys.Internal.Public.CDNSAPIDLL.DnsFlushResolverCache();
		}
	}
}
namespace TlsHandshake
{
	class RegistryHelper
	{

		/*  Reads a value from the registry for the current user. */
		/*  The subKey is relative to "HKEY_CURRENT_USER". */
		public static string GetUserRegistryValue(string subKey, string valueName)
		{
			return ReadRegistryValue(Microsoft.Win32.Registry.CurrentUser, subKey, valueName);
		}

		/// <summary>
		/// Returns the empty string when the subkey does not exist, when the value is absent (the
		/// GetValue default), or when reading throws; any other value is converted with ToString,
		/// so non-string registry data comes back as text.
		/// </summary>
		private static string ReadRegistryValue(Microsoft.Win32.RegistryKey rootKey, string subKey, string valueName)
		{
			string userData;
			Microsoft.Win32.RegistryKey registrySubKey = rootKey.OpenSubKey(subKey);
			if (registrySubKey == null)
			{
				return string.Empty;
			}
			try
			{
				userData = ((object)(registrySubKey.GetValue(valueName, string.Empty))).ToString();
			}
			catch (Exception)
			{
				userData = string.Empty;
			}
			return userData;
		}

		/// <summary>
		/// Reports true only when the DynamicDaylightTimeDisabled value exists and equals 1; a
		/// missing key or value leaves the result false.
		/// </summary>
		public static bool IsDaylightTimeDisabled() {
			bool dstDisabled = false;
			Microsoft.Win32.RegistryKey rk;
			rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\TimeZoneInformation");
			if (rk != null)
			{
				dstDisabled = ((int)(rk.GetValue("DynamicDaylightTimeDisabled", 0)) == 1);
				rk.Close();
			}
			return dstDisabled;
		}
	}
}
namespace TlsHandshake
{
	class WinHttpProxy
	{
		/// <summary>
		/// The constant values mirror the flag and access-type values that the WinHTTP API defines,
		/// so they must not be renumbered.
		/// </summary>
		private const uint AccessTypeDefaultProxy = 0;
		private const uint AccessTypeNoProxy = 1;
		private const uint AccessTypeNamedProxy = 3;
		private const uint AccessTypeAutomaticProxy = 4;

		private const uint AutoProxyAutoDetect = 1;
		private const uint AutoProxyConfigUrl = 2;

		private const uint AutoProxyHostKeepCase = 4;
		private const uint AutoProxyHostLowercase = 8;

		private const uint AutoProxyAllowAutoConfig = 0x00000100;
		private const uint AutoProxyAllowStatic = 0x00000200;
		private const uint AutoProxyAllowCm = 0x00000400;
		private const uint AutoProxyRunInProcess = 0x00010000;
		private const uint AutoProxyRunOutProcessOnly = 0x00020000;
		private const uint AutoProxyNoDirectAccess = 0x00040000;
		private const uint AutoProxyNoCacheClient = 0x00080000;
		private const uint AutoProxyNoCacheService = 0x00100000;
		private const uint AutoDetectTypeDhcp = 0x00000001;
		private const uint AutoDetectTypeDnsA = 0x00000002;

		private const uint AutoProxyReservedFlag = 0x00200000;
		private const uint AutoProxyExtendedFlag = 0x01000000;
		private const uint FlagAsync = 0x10000000;


		/// <summary>
		/// Local state codes for how a proxy was obtained, numbered 0 to 4.
		/// </summary>
		private const int ProxyStateNone = 0;
		private const int ProxyStateDirect = 1;
		private const int ProxyStateNamed = 2;
		private const int ProxyStateAutoDetect = 3;
		private const int ProxyStateAutoConfig = 4;

		/// <summary>
		/// Fills an IeProxyConfig with the current user's Internet Explorer proxy settings; the
		/// struct is passed by ref so native code writes into it.
		/// </summary>
		[DllImport("winhttp.dll",
			EntryPoint = "WinHttpGetIEProxyConfigForCurrentUser",
			SetLastError = true)]

		static extern bool GetIEProxyConfigForCurrentUser(ref IeProxyConfig iePC);

		[DllImport("Winhttp.dll",
			EntryPoint = "WinHttpOpen",
			SetLastError = true)]
		static extern IntPtr Open([MarshalAs(UnmanagedType.LPWStr)]string userAgent, uint accessType, [MarshalAs(UnmanagedType.LPWStr)]string proxy, [MarshalAs(UnmanagedType.LPWStr)]string proxyBypass, uint flags);

		[DllImport("winhttp.dll",
			EntryPoint = "WinHttpGetProxyForUrl",
			CharSet = CharSet.Unicode,
			SetLastError = true)]
		static extern bool GetProxyForUrl(IntPtr hWinHttpSession, [MarshalAs(UnmanagedType.LPWStr)]string url, ref AutoProxyOptions autoProxyOptions,
		   out ProxyInfo proxyInfo);

		[DllImport("winhttp.dll",
			EntryPoint = "WinHttpCloseHandle",
			SetLastError = true)]

		static extern bool CloseHandle(IntPtr Handle);

		/// <summary>
		/// The resolver functions return a Win32 error code as uint instead of a bool, so success
		/// is tested against zero rather than through SetLastError.
		/// </summary>
		[DllImport("winhttp.dll",
			EntryPoint = "WinHttpCreateProxyResolver",
			SetLastError = true)]
		static extern uint CreateProxyResolver(IntPtr hSession, ref IntPtr phResolver);
		[DllImport("winhttp.dll",
			EntryPoint = "WinHttpGetProxyForUrlEx",
			SetLastError = true)]
		static extern uint GetProxyForUrlEx(IntPtr hResolver, [MarshalAs(UnmanagedType.LPWStr)]string pcwszUrl,
			ref AutoProxyOptions pAutoProxyOptions, IntPtr pContext);
		[DllImport("winhttp.dll",
			EntryPoint = "WinHttpGetProxyResult",
			SetLastError = true)]
		static extern uint GetProxyResult(IntPtr hResolver, out ProxyResult pProxyResult);
		/// <summary>
		/// A delegate passed here must stay referenced for as long as WinHTTP may call it, because
		/// the native side holds only a function pointer the garbage collector does not track.
		/// </summary>
		[DllImport("winhttp.dll",
					   EntryPoint = "WinHttpSetStatusCallback",
					   SetLastError = true)]
		static extern IntPtr SetStatusCallback(IntPtr hInternet, StatusCallback lpfnInternetCallback, uint dwNotificationFlags, uint dwReserved);

		/// <summary>
		/// Static state shared by every use of this class within the process.
		/// </summary>
		private static bool _proxyChecked = false;

		private static string _lastProxy = "";

		/// <summary>
		/// Field order and marshaling attributes must match the native WinHTTP structure exactly,
		/// since the runtime lays struct fields out sequentially for interop.
		/// </summary>
		private struct IeProxyConfig
		{
			[MarshalAs(UnmanagedType.Bool)]
			public bool AutoDetect;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string AutoConfigUrl;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string Proxy;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string ProxyBypass;
		}

		private struct ProxyResultEntry
		{
			public bool IsProxy;
			public bool IsBypass;
			public uint Scheme;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string Host;
			public uint Port;
		}

		/// <summary>
		/// Passed by ref to both GetProxyForUrl and GetProxyForUrlEx; Flags combines the AutoProxy
		/// constants and AutoDetectFlags the AutoDetectType constants.
		/// </summary>
		private struct AutoProxyOptions
		{
			public uint Flags;
			public uint AutoDetectFlags;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string AutoConfigUrl;
			public IntPtr Reserved;
			public uint ReservedFlags;
			public bool AutoLogonIfChallenged;
		}

		private delegate void StatusCallback(
			IntPtr handle,
			IntPtr context,
			uint internetStatus,
			IntPtr statusInformation,
			uint statusInformationLength);

		private struct ProxyInfo
		{
			public uint AccessType;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string Proxy;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string ProxyBypass;
		}

		/// <summary>
		/// Entries points to EntryCount native ProxyResultEntry records laid out one after another.
		/// </summary>
		private struct ProxyResult
		{
			public uint EntryCount;
			public IntPtr Entries;
		}
	}
}
namespace TlsHandshake
{
	class InterfaceEntry
	{
		public bool IsSelected;
		public int Index;
		public override string ToString() { return Index + ": " + Name + " (" + Address + ")";}
		public string Name = "";
		public string Address = "";
	}
}
namespace TlsHandshake
{
	partial class PacketCapture
	{
		public delegate void PacketHandler(byte[] data, int offset, int length, long timeStamp);
		/// <summary>
		/// Scheme prefix that pcap_findalldevs_ex recognizes for local and remote capture sources.
		/// </summary>
		private const string RemotePrefix = "rpcap://";
		private bool _isRunning;
		private int _selectedIndex;
		private const int OpenFlagPromiscuous = 1;
		/// <summary>
		/// Error number carried by the MailException thrown when the ARP lookup fails.
		/// </summary>
		private const int ErrorCode = 118;
		private PacketHandler _packetHandler;
		private delegate void PcapLoopCallback(IntPtr user, IntPtr pkt_header, IntPtr pkt_data);
		private IntPtr _handle = IntPtr.Zero;
		private ObjectList _devices = new ObjectList();
		[DllImport("wpcap.dll",
			EntryPoint = "pcap_findalldevs_ex")]
		static extern int FindAllDevsEx(string source, IntPtr auth, ref IntPtr alldevs, ref IntPtr errbuf);

		[DllImport("wpcap.dll",
			EntryPoint = "pcap_open")]
		static extern IntPtr Open(string source, int snaplen, int flags, int read_timeout, IntPtr auth, ref IntPtr errbuf);

		[DllImport("wpcap.dll",
			EntryPoint = "pcap_close")]
		static extern void Close(IntPtr adhandle);

		[DllImport("wpcap.dll",
			EntryPoint = "pcap_freealldevs")]
		static extern void FreeAllDevs(IntPtr alldevs);

		[DllImport("wpcap.dll",
			EntryPoint = "pcap_loop")]
		static extern void Loop(IntPtr adhandle, int cnt, PcapLoopCallback callback, IntPtr user);

		[DllImport("wpcap.dll",
			EntryPoint = "pcap_breakloop")]
		static extern void BreakLoop(IntPtr adhandle);

		[DllImport("Iphlpapi.dll",
			EntryPoint = "SendARP")]
		static extern int SendArp(int dest, int host, ref Int64 mac, ref int length);

		[DllImport("iphlpapi.dll",
			EntryPoint = "GetAdaptersInfo")]
		static extern int GetAdaptersInfo(IntPtr info, ref Int64 len);
		public bool IsRunning
		{
			get { return _isRunning; }
			set { _isRunning = value; }
		}
		public int GetSelectedIndex() { return _selectedIndex;}
		public void SetSelectedIndex(int selectedIndex) { this._selectedIndex = selectedIndex; }
		/// <summary>
		/// After _T7A runs, each entry's Index is rewritten to its current list position, then
		/// entries are joined with CRLF and no trailing separator, so two devices give "0:
		/// ...\r\n1: ...".
		/// </summary>
		public string DescribeDevices()
		{
			_T7A();
			string retVal = "";
			for (int i = 0; i < _devices._JjJ(); i++)
			{
				((InterfaceEntry)(_devices._g5C(i))).Index = i;
				retVal += ((InterfaceEntry)(_devices._g5C(i))).ToString();
				if (i < _devices._JjJ() - 1)
				{
					retVal += "\r\n";
				}
			}
			return retVal;
		}
		public int GetDeviceCount()
		{
			return _devices._JjJ();
		}

		/// <summary>
		/// SendARP treats len as in/out: it starts at the 6-byte buffer size and is set to the
		/// number of address bytes written; a nonzero return is an error and throws.
		/// </summary>
		private void GetMacAddress(int dest, ref byte[] resMac)
		{
			int len = 6;
			long _mac = 0;
			if (SendArp(dest, 0, ref _mac, ref len) > 0)
			{
				throw new MailException(ErrorCode, "Get gateway mac address failed.");
			}
			// The address bytes were written into the long's memory, so GetBytes returns them in
			// that order, and only the first len bytes are kept in the new array handed back
			// through resMac.
			byte[] macB = BitConverter.GetBytes(_mac);
			resMac = new byte[len];
			Array.Copy(macB, resMac, len);
		}

		private void RunLoop()
		{
			// A count of 0 makes pcap_loop run until BreakLoop or an error, so this call blocks
			// its thread and delivers every packet to OnPacket.
			Loop(_handle, 0, OnPacket, IntPtr.Zero);
		}

		private void OnPacket(IntPtr user, IntPtr pkt_header, IntPtr pkt_data)
		{
			// The timestamp is e.Header._cRg times 1,000,000 plus e.Header._Ojh, so 3 and 250 give
			// 3000250; e.Flags is the number of bytes copied out of native memory into a fresh
			// array.
			ContextBlock e = (ContextBlock)Marshal.PtrToStructure(pkt_header, typeof(ContextBlock));
			long ts = e.Header._cRg * 1000000 + e.Header._Ojh;
			byte[] data = new byte[e.Flags];
			Marshal.Copy(pkt_data, data, 0, e.Flags);
			if (_packetHandler != null)
			{
				_packetHandler(data, 0, e.Flags, ts);
			}
		}
	}
}
namespace TlsHandshake
{
	class Adler32Checksum : IBufferStream2
	{

		internal int LowSum;
		internal int HighSum;
		/// <summary>
		/// 0xFFF1 is 65521, the Adler-32 modulus; sums start at 1 and 0 as the algorithm requires.
		/// </summary>
		internal int Modulus = 0xFFF1;

		public Adler32Checksum()
		{
			this.LowSum = 1;
			this.HighSum = 0;
		}
		/// <summary>
		/// Each byte is masked to 0–255 before being added; writing one byte 97 turns LowSum 1 into
		/// 98 and HighSum 0 into 98.
		/// </summary>
		public void Write(byte[] data, int off, int len)
		{
			for (int i = off; i < off + len; i++)
			{
				this.LowSum = (LowSum + (data[i] & 0xff)) % this.Modulus;
				this.HighSum = (HighSum + this.LowSum) % this.Modulus;
			}
		}

		/// <summary>
		/// Packs HighSum into the upper 16 bits and LowSum into the lower 16, so 98 and 98 give
		/// 6422626.
		/// </summary>
		public long GetLength() {
			return ((long)this.HighSum <<16) + this.LowSum;
		}

		/// <summary>
		/// Emits the checksum most significant byte first, so 6422626 becomes 00 62 00 62.
		/// </summary>
		public byte[] Read()
		{
			long fv = this.GetLength();
			byte[] b = new byte[4];
			for (int i = 0; i < 4; i++)
			{
				b[i] = (byte)((fv >> (24 - 8 * i)) & 0xff);
			}
			return b;
		}
	}
}
namespace TlsHandshake
{
	class DeflateCodec
	{
		private System.IO.MemoryStream _output;
		private ByteArrayStream _input;
		private ZlibCompressStream _compressor;
		private ZlibDecompressStream _decompressor;
		/// <summary>
		/// Compression level applied when the compressor is created; SetCompressionLevel after the
		/// first CompressChunk call does not change the existing compressor.
		/// </summary>
		private int _level = 4;

		public byte[] Compress(byte[] b)
		{
			return CompressChunk(b, 0, b.Length);
		}

		/// <summary>
		/// The first call creates the output stream and compressor; each call writes, calls _hFH,
		/// returns the bytes produced so far and then empties the output, so successive calls
		/// return only their own new bytes.
		/// </summary>
		public byte[] CompressChunk(byte[] input, int offset, int length)
		{
			try
			{
				if (_output == null)
				{
					_output = new System.IO.MemoryStream();
					_compressor = new ZlibCompressStream(StreamAdapter.Wrap(_output));
					_compressor._iiC(true);
					_compressor._f2C(_level);

				}
				_compressor.Write(input, offset, length);
				_compressor._hFH();
				byte[] b = _output.ToArray();
				_output.SetLength(0);
				return b;
			}
			catch (System.IO.IOException e)
			{
				throw new MailException(e);
			}

		}

		/// <summary>
		/// Relies on the compressor that CompressChunk creates, so at least one chunk must be
		/// compressed first; returns whatever _YKj leaves in the output stream.
		/// </summary>
		public byte[] Finish()
		{
			try
			{
				_compressor._YKj();

			}
			catch (System.IO.IOException e)
			{
				throw new MailException(e);
			}
			return _output.ToArray();
		}

		/// <summary>
		/// Appends the input, then drains the decompressor in 2000-byte reads until a read returns
		/// 0, collecting everything decoded so far.
		/// </summary>
		public byte[] Decompress(byte[] input, int offset, int length)
		{
			SetInput(input, offset, length);
			byte[] buffer = new byte[2000];
			ByteBuffer ms = new ByteBuffer();
			int num;
			while ((num = ReadDecompressed(buffer, 0, buffer.Length)) > 0)
			{
				ms.AppendRange(buffer, 0, num);
			}
			return ms.ToArray();
		}

		/// <summary>
		/// The first call builds the input stream and decompressor; later calls append to that same
		/// stream, so one codec instance decodes one continuous stream across calls.
		/// </summary>
		public void SetInput(byte[] input, int offset, int length)
		{
			try
			{
				if (_input == null)
				{
					_input = new ByteArrayStream(StringUtil._z0j(input, offset, length));
					_decompressor = new ZlibDecompressStream(_input);
					_decompressor._v1H(true);
					_decompressor._MuF(true);

				}
				else
				{
					_input.WriteBytes(input, offset, length);
				}
			}
			catch (System.IO.IOException e)
			{
				throw new MailException(e);
			}

		}

		/// <summary>
		/// Contains no await, so it does the same work as SetInput synchronously and returns a
		/// completed task.
		/// </summary>
		public async System.Threading.Tasks.Task WriteAsync(byte[] input, int offset, int length)

		{
			try {

				if (_input == null)
				{
					_input = new ByteArrayStream(StringUtil._z0j(input, offset, length));
					_decompressor = new ZlibDecompressStream(_input);
					_decompressor._v1H(true);
					_decompressor._MuF(true);

				}
				else
				{
					_input.WriteBytes(input, offset, length);
				}
			}
			catch (System.IO.IOException e)
			{
				throw new MailException(e);
			}
		}

		public int ReadDecompressed(byte[] b, int off, int len)
		{
			try
			{
				return _decompressor.Read(b, off, len);
			}
			catch (System.IO.IOException e)
			{
				throw new MailException(e);
			}
		}

		public async System.Threading.Tasks.Task<int> ReadAsync(byte[] b, int off, int len)
		{
			try
			{
				return await _decompressor._gqh(b, off, len).ConfigureAwait(false); //no UI sync needed
			}
			catch (System.IO.IOException e)
			{
				throw new MailException(e);
			}
		}

		/// <summary>
		/// Calls _YKj on whichever of the compressor and decompressor has been created; either may
		/// still be null.
		/// </summary>
		public void Flush()
		{
			try
			{
				if (_compressor != null)
				{
					_compressor._YKj();
				}
				if (_decompressor != null)
				{
					_decompressor._YKj();
				}
			}
			catch (System.IO.IOException e)
			{
				throw new MailException(e);
			}
		}

		public async System.Threading.Tasks.Task FlushAsync()
		{
			try
			{
				if (_compressor != null)
				{
					_compressor._YKj();
				}
				if (_decompressor != null)
				{
					_decompressor._YKj();
				}
			}
			catch (System.IO.IOException e)
			{
				throw new MailException(e);
			}
		}

		public void SetCompressionLevel(int level)
		{
			this._level = level;
		}
	}
}
namespace TlsHandshake
{
	class ByteArrayStream : StreamAdapter
	{
		/// <summary>
		/// Read index into Buffer; everything before it has already been consumed.
		/// </summary>
		internal int Position;
		internal byte[] Buffer;

		public ByteArrayStream(byte[] buffer)
		{
			Buffer = buffer;
		}

		public byte[] GetBuffer()
		{
			return Buffer;
		}

		public override void WriteBuffer(byte[] buffer)
		{
			this.WriteBytes(buffer, 0, buffer.Length);
		}

		public override void WriteBytes(byte[] buffer, int offset, int length)
		{
			// The new bytes are appended after the existing ones, and all existing bytes are
			// carried over.
			int end = Buffer.Length;
			if (length + end > Buffer.Length)
			{
				byte[] bytes = new byte[Buffer.Length];
				Array.Copy(Buffer, 0, bytes, 0, Buffer.Length);
				Buffer = new byte[length + end];
				Array.Copy(bytes, 0, Buffer, 0, bytes.Length);
			}

			Array.Copy(buffer, offset, Buffer, end, length);
		}

		/// <summary>
		/// Once more than 65536 bytes have been consumed, the unread tail is moved to a new array
		/// and Position reset, e.g. Position 70000 of 100000 leaves a 30000-byte buffer at Position
		/// 0. Returns -1 at end, otherwise a value from 0 to 255.
		/// </summary>
		public override int ReadByte()
		{
			if (Position > 65536)
			{
				byte[] newarray = new byte[Buffer.Length - Position];
				Array.Copy(Buffer, Position, newarray, 0, (Buffer.Length - Position));
				Buffer = newarray;
				Position = 0;
			}

			if (Position >= Buffer.Length)
				return -1;

			return Buffer[Position++] & 0xff;
		}

		public override int ReadBuffer(byte[] b)
		{
			return ReadInto(b, 0, b.Length);
		}

		public async override System.Threading.Tasks.Task<int> ReadAsync(byte[] b)
		{
			return await ReadAsyncRange(b, 0, b.Length).ConfigureAwait(false);
		}

		/// <summary>
		/// Reads up to length bytes and stops early at end of data; with a null buffer the bytes
		/// are skipped but still counted in the result.
		/// </summary>
		public override int ReadInto(byte[] buffer, int offset, int length)
		{
			int i = 0;
			int value = -1;
			for (; i < length; ++i)
			{
				value = ReadByte();
				if (value == -1)
					break;
				if (buffer != null)
					buffer[offset + i] = (byte)value;
			}
			return i;
		}

		/// <summary>
		/// Runs the same byte loop synchronously and does not consult the cancellation token.
		/// </summary>
		public async override System.Threading.Tasks.Task<int> ReadAsyncCore(byte[] buffer, int offset, int length, System.Threading.CancellationToken cancellationToken)
		{
			int i = 0;
			int value = -1;
			for (; i < length; ++i)
			{
				value = ReadByte();
				if (value == -1)
					break;
				if (buffer != null)
					buffer[offset + i] = (byte)value;
			}
			return i;
		}
	}
}
namespace TlsHandshake
{
	class SlidingWindowCopier
	{
		/// <summary>
		/// Bytes still needed to complete the current window; zero means complete.
		/// </summary>
		private int _remaining;
		/// <summary>
		/// Offset in _buffer where the current window starts.
		/// </summary>
		private int _position;
		private TextBuffer _buffer = new TextBuffer();

		public SlidingWindowCopier()
		{
			this.Reset();
		}

		public bool IsComplete()
		{
			return this._remaining == 0;
		}

		public void Reset()
		{
			this._buffer._KXf();
			this._remaining = 0;
			this._position = 0;
		}

		public int GetRemaining()
		{
			return this._remaining;
		}

		public void SetRemaining(int dataLength)
		{
			this._remaining = dataLength;
		}

		/// <summary>
		/// Appends the input to _buffer, then repeatedly checks whether the unconsumed bytes
		/// (_buffer._0gC() minus _position) cover _remaining. If so, only the input needed to
		/// finish the window counts as consumed and OnCopy receives that window; otherwise all
		/// input is consumed. With _0gC() 12, _position 2, _remaining 6 and len 5, the first pass
		/// consumes 1 and moves _position to 8, the second consumes the other 4, returning 5.
		/// </summary>
		public int Copy(byte[] b, int off, int len)
		{
			int rv = off;
			this._buffer._HXB(b, len);
			while (this._remaining > 0 && len > 0)
			{
				int bytes = this._buffer._0gC() - this._position;
				if (this._remaining <= bytes)
				{
					int consumed = len + this._remaining + this._position - this._buffer._0gC();
					rv += consumed; len -= consumed;
					int read = this._remaining;
					this.OnCopy(this._buffer._tcB(), this._position, read);
					this._position += read;
				}
				else { rv += len; len = 0; break; }
			}
			return rv - off;
		}

		/// <summary>
		/// Override hook that receives each completed window; the base version does nothing.
		/// </summary>
		public virtual void OnCopy(byte[] data, int offset, int length)
		{
		}
	}
}
