using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;

namespace CertificateTools {
// The other half of PcapCapture (absent; written from PcapLiveDevice's calls, as the older generation's capture
// class): reset, open/close of the selected WinPcap device with its capture thread, the open state, and the device
// list. WinPcap and the IP helper are Windows-only; PcapLiveDevice reaches this only with UseWinPcap on Windows.
internal partial class PcapCapture {
	private const int PcapIfLoopback = 1;
	private Thread captureThread;

	// pcap_if_t.
	[StructLayout(LayoutKind.Sequential)]
	private struct PcapInterface {
		public IntPtr Next;
		public string Name;
		public string Description;
		public IntPtr Addresses;
		public uint Flags;
	}

	// IP_ADDR_STRING and IP_ADAPTER_INFO (iphlpapi).
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	private struct IpAddrString {
		public IntPtr Next;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)] public string IpAddress;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)] public string IpMask;
		public int Context;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	private struct IpAdapterInfo {
		public IntPtr Next;
		public int ComboIndex;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string AdapterName;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 132)] public string Description;
		public uint AddressLength;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public byte[] Address;
		public int Index;
		public uint Type;
		public uint DhcpEnabled;
		public IntPtr CurrentIpAddress;
		public IpAddrString IpAddressList;
		public IpAddrString GatewayList;
		public IpAddrString DhcpServer;
		public bool HaveWins;
		public IpAddrString PrimaryWinsServer;
		public IpAddrString SecondaryWinsServer;
		public long LeaseObtained;
		public long LeaseExpires;
	}

	// Closes an open device and forgets the selection and the device list.
	public void _udI() {
		if (captureHandle != IntPtr.Zero) _TZI(false, null);
		isCapturing = false;
		captureHandle = IntPtr.Zero;
		timeout = 0;
		devices.Clear();
	}

	public bool _N1d() { return captureHandle != IntPtr.Zero; }

	// Opening lists the devices on first use (none: 118), opens the selected one (64 KiB snap length, promiscuous,
	// 1000 ms read timeout) and runs pcap_loop on its own thread; closing breaks the loop and closes the handle.
	public void _TZI(bool enable, PacketHandler handler) {
		if (enable && captureHandle == IntPtr.Zero) {
			if (devices._ZFH() == 0) {
				_Hvg();
				if (devices._ZFH() == 0) throw new NativeException(GatewayMacError, "No network interface found.");
			}
			byte[] errorBuffer = new byte[256];
			captureHandle = PcapOpen(((InterfaceEntry)devices._yyC(timeout)).Name, 0x10000, OpenFlagPromiscuous, 1000, IntPtr.Zero, errorBuffer);
			if (captureHandle == IntPtr.Zero) throw new NativeException(GatewayMacError, "Open device failed.");
			Thread loop = captureThread = new Thread(RunCaptureLoop);
			loop.IsBackground = true;
			loop.Start();
		}
		if (!enable && captureHandle != IntPtr.Zero) {
			PcapBreakLoop(captureHandle);
			if (captureThread != null && captureThread != Thread.CurrentThread) captureThread.Join();
			PcapClose(captureHandle);
			captureHandle = IntPtr.Zero;
		}
		packetHandler = enable ? handler : null;
	}

	// Lists the WinPcap devices; those an IP adapter (with its MAC) is known for come first.
	private void _Hvg() {
		IntPtr list = IntPtr.Zero;
		byte[] errorBuffer = new byte[256];
		if (PcapFindAllDevsEx(RemotePrefix, IntPtr.Zero, ref list, errorBuffer) != 0)
			throw new NativeException(GatewayMacError, "list devs failed.");
		devices.Clear();
		try {
			for (IntPtr current = list; current != IntPtr.Zero; ) {
				PcapInterface device = (PcapInterface)Marshal.PtrToStructure(current, typeof(PcapInterface));
				current = device.Next;
				InterfaceEntry entry = new InterfaceEntry();
				entry.Name = device.Name;
				entry.Description = device.Description ?? "";
				entry.IsLoopback = (device.Flags & PcapIfLoopback) != 0;
				if (HasAdapter(device.Name)) devices.Insert(0, entry);
				else devices.Add(entry);
			}
		} finally {
			PcapFreeAllDevs(list);
		}
	}

	// Finds the IP adapter whose name the device name holds and checks its MAC can be had (SendARP). A list longer
	// than 48 adapters, or any failure, counts as no adapter.
	private bool HasAdapter(string deviceName) {
		long size = Marshal.SizeOf(typeof(IpAdapterInfo)) * 48;
		IntPtr buffer = Marshal.AllocHGlobal((int)size);
		try {
			if (GetAdaptersInfo(buffer, ref size) > 0) return false;
			for (IntPtr current = buffer; current != IntPtr.Zero; ) {
				IpAdapterInfo adapter = (IpAdapterInfo)Marshal.PtrToStructure(current, typeof(IpAdapterInfo));
				current = adapter.Next;
				if (deviceName.Contains(adapter.AdapterName)) {
					byte[] mac = null;
					GetGatewayMacAddress(BitConverter.ToInt32(IPAddress.Parse(adapter.IpAddressList.IpAddress).GetAddressBytes(), 0), ref mac);
					return true;
				}
			}
		} catch (NativeException) {
		} finally {
			Marshal.FreeHGlobal(buffer);
		}
		return false;
	}
} // PcapCapture
} // end of namespace CertificateTools
