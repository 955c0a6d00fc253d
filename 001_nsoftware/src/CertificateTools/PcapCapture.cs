/*
 * Lists capture devices and reads packets through the pcap library, and looks up a gateway's MAC
 * address with SendARP. Devices are kept in devices. RunCaptureLoop blocks in pcap_loop on
 * captureHandle, which calls OnPacket for each packet. OnPacket copies the packet bytes into a
 * managed array and passes them to packetHandler.
 */
using System;
using System.Runtime.InteropServices;
using Asn1Support;

namespace CertificateTools {
internal partial class PcapCapture {
	private const string RemotePrefix = "rpcap://";
	private const int OpenFlagPromiscuous = 1;
	private const int GatewayMacError = 118;
	private bool isCapturing;
	private int timeout;
	private PacketHandler packetHandler;
	[DllImport("wpcap.dll", EntryPoint = "pcap_findalldevs_ex")]
	private static extern int PcapFindAllDevsEx(string source, IntPtr auth, ref IntPtr devices, byte[] errorBuffer);

	[DllImport("wpcap.dll", EntryPoint = "pcap_open")]
	private static extern IntPtr PcapOpen(string source, int snapLength, int flags, int readTimeout, IntPtr auth, byte[] errorBuffer);

	[DllImport("wpcap.dll", EntryPoint = "pcap_close")]
	private static extern void PcapClose(IntPtr handle);

	[DllImport("wpcap.dll", EntryPoint = "pcap_freealldevs")]
	private static extern void PcapFreeAllDevs(IntPtr devices);

	[DllImport("wpcap.dll", EntryPoint = "pcap_loop")]
	private static extern void PcapLoop(IntPtr handle, int count, PcapLoopHandler callback, IntPtr user);

	[DllImport("wpcap.dll", EntryPoint = "pcap_breakloop")]
	private static extern void PcapBreakLoop(IntPtr handle);

	[DllImport("Iphlpapi.dll", EntryPoint = "SendARP")]
	private static extern int SendArp(int destinationIp, int sourceIp, ref long macAddress, ref int macLength);

	[DllImport("iphlpapi.dll", EntryPoint = "GetAdaptersInfo")]
	private static extern int GetAdaptersInfo(IntPtr adapterInfo, ref long bufferLength);
	private IntPtr captureHandle = IntPtr.Zero;
	private ObjectList devices = new ObjectList();

	public bool IsCapturing {
		get { return isCapturing; }
		set { isCapturing = value; }
	}

	public int GetTimeout() {
		return timeout;
	}

	public void SetTimeout(int value) {
		timeout = value;
	}

	public string GetDeviceListText() {
		_Hvg();
		string result = "";
		// Each entry's Index is rewritten to its list position before formatting. Entries are
		// joined with CRLF, with none after the last.
		for (int i = 0; i < devices._ZFH(); i++) {
			((InterfaceEntry)devices._yyC(i)).Index = i;
			result += ((InterfaceEntry)devices._yyC(i)).ToString();
			if (i < devices._ZFH() - 1) {
				result += "\r\n";
			}
		}
		return result;
	}

	public int GetDeviceCount() {
		return devices._ZFH();
	}

	private void GetGatewayMacAddress(int gatewayIp, ref byte[] macAddress) {
		int macLength = 6;
		long mac = 0L;
		// Any positive return from SendARP raises error 118.
		if (SendArp(gatewayIp, 0, ref mac, ref macLength) > 0) {
			throw new NativeException(GatewayMacError, "Get gateway mac address failed.");
		}
		// BitConverter gives back the eight bytes SendARP wrote into mac, in memory order. Only
		// the first macLength of them, as reported back by the call, are kept.
		byte[] macBytes = BitConverter.GetBytes(mac);
		macAddress = new byte[macLength];
		Array.Copy(macBytes, macAddress, macLength);
	}

	private void RunCaptureLoop() {
		// A count of 0 makes pcap_loop run until an error or a pcap_breakloop call, so the calling
		// thread is blocked meanwhile.
		PcapLoop(captureHandle, 0, new PcapLoopHandler(OnPacket), IntPtr.Zero);
	}

	private void OnPacket(IntPtr user, IntPtr headerPtr, IntPtr dataPtr) {
		ReadBuffer header = (ReadBuffer) Marshal.PtrToStructure(headerPtr, typeof(ReadBuffer));
		// Start (seconds) is scaled by 1,000,000 and End (microseconds) is added, so 2 and 500 give 2000500.
		long timeStamp = header.Range.Start * 1000000 + header.Range.End;
		// header.Offset bytes are copied from native memory, and header.Length is the length that
		// packetHandler receives.
		byte[] data = new byte[header.Offset];
		Marshal.Copy(dataPtr, data, 0, header.Offset);
		// Without a handler the packet is copied and then dropped.
		if (packetHandler != null) {
			packetHandler(data, 0, header.Length, timeStamp);
		}
	}
	private delegate void PcapLoopHandler(IntPtr user, IntPtr pkt_header, IntPtr pkt_data);

	public delegate void PacketHandler(byte[] data, int offset, int length, long timeStamp);
} // PcapCapture
} // end of namespace CertificateTools
