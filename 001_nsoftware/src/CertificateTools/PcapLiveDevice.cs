/*
 * Reads IP traffic from three sources and reports each packet to an IRawPacketListener as decoded
 * IPv4 or IPv6 header fields plus payload. The sources are a raw IP socket from the base class, a
 * pcap-style capture object selected through the 'UseWinPcap' option, and a capture file read by
 * ReadPcapFile. Files go through one of two resumable parsers, ParsePcap or ParsePcapNg, and both
 * hand Ethernet frames to ProcessFrame. ProcessFrame strips the 14-byte Ethernet header, stores
 * the IP packet in packetBuffer and calls FireIPPacket, which parses it. packetBuffer holds a
 * packet only while the event runs and is reset right after.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.Text;
using System.Net;

using nsoftware.IPWorks;
using Asn1Support;
using CertificateTools;

namespace CertificateTools {
  internal class PcapLiveDevice : DataChannelBase {
    public const int LinkKindZero = 0;
    public const int LinkKindOne = 1;
    public const int LinkKindTwo = 2;
    public const int PcapFileHeaderLength = 24;
    public const int PcapRecordHeaderLength = 16;
    public const int PcapNgByteOrderMagic = 168627466;
    public const int CodeOne = 1;
    public const int CodeTwo = 2;
    public const int CodeThree = 3;
    public const int CodeFour = 4;
    public const int CodeFive = 5;
    public const int CodeSix = 6;
    public const int CodeSeven = 7;
    public const int CodeEight = 8;
    public const int CodeNine = 9;
    public const int CodeTen = 10;
    public const int ExtendedBlockType516 = 0x204;
    public const int ExtendedBlockType520 = 0x208;
    public const int ModeOne = 1;
    public const int ModeTwo = 2;
    public const int ModeThree = 3;
    public const int ModeFour = 4;
    public const int ModeFive = 5;

    // Winsock I/O control codes; SioRcvAll sets ReceiveAllMode
    private const uint IocIn = 0x80000000;
    private const uint IocVendor = 0x18000000;
    private const uint SioRcvAll = 0x98000001;
    private const uint IocOut = 0x40000000;
    private const uint IocWs2 = 0x08000000;
    private const uint SioWs2Code22 = 0x48000016;

    /// <summary>
    /// Named parser states; ParsePcap switches on the literal values 0, 1 and 2, which match the
    /// first three of these.
    /// </summary>
    private const int StateGlobalHeader = 0;
    private const int StatePacketHeader = 1;
    private const int StatePacketData = 2;
    private const int StateReserved = 3;

    private IRawPacketListener listener; // used ONLY if this particular class has any events that need to be fired
    /// <summary>
    /// Captured length of the record now being read, taken from its record header and kept while
    /// ParsePcap waits for that many data bytes.
    /// </summary>
    private int packetLength;
    /// <summary>
    /// Current ParsePcap state: 0 before the file header, 1 before a record header, 2 before record
    /// data. ReadPcapFile and ResetDefaults set it to 0.
    /// </summary>
    private int pcapState;
    /// <summary>
    /// Reader for 16-byte record headers. ParsePcap picks its class from the byte order of the
    /// file's magic number, so it stays null until a valid file header is seen.
    /// </summary>
    private FrameBuffer recordHeader;
    /// <summary>
    /// Holds pcap bytes between calls, so a header or packet split across two 10000-byte reads is
    /// parsed whole on the next call.
    /// </summary>
    private ByteBuffer2 pcapData;
    /// <summary>
    /// Timestamp of the pending pcap record in microseconds, passed to ProcessFrame with its data.
    /// </summary>
    private long packetTimestamp;
    /// <summary>
    /// The IP packet being reported. The read helpers bound-check against its length, and it is
    /// reset to _yQc after every event.
    /// </summary>
    private byte[] packetBuffer = ByteConstants._yQc;
    private int receiveAllMode = 1; // IO_RCVALL_ON
    /// <summary>
    /// Capture object used in place of the raw socket while its IsCapturing flag is set.
    /// </summary>
    private PcapCapture pcapCapture = new PcapCapture();
    private const int ErrNotSupported = 118;
    private const int ErrCannotReadPacket = 650;
    private const int ErrInvalidPcapMagic = 651;
    private const int ErrInvalidIpPacket = 652;
    private const int ErrInvalidPcapNg = 653;

    /// <summary>
    /// Wires up the listener only when e implements IRawPacketListener. Otherwise events are
    /// dropped and errors from RaiseError go nowhere.
    /// </summary>
    public PcapLiveDevice(object e, object o) : base(o) {
      if (e is IRawPacketListener) {
        listener = (IRawPacketListener) e;
      }

      // set default property values
      ResetDefaults();
    }

    /// <summary>
    /// Restores every parser and option field to its start value and calls pcapCapture._udI, so a
    /// later file read or capture starts from a clean state.
    /// </summary>
    private void ResetDefaults() {
      packetBuffer = ByteConstants._yQc;
      receiveAllMode = 1;
      _A1D(1000);
      packetLength = 0;
      pcapState = 0;
      recordHeader = null;
      pcapData = null;
      packetTimestamp = 0;
      pcapCapture._udI();
    }

    public override void Reset() {
      ResetDefaults();
    }

    /// <summary>
    /// Handles the options this class adds; any other name falls through to the base class. In each
    /// branch, a true request._5We() returns the current value as text; otherwise the request's
    /// value is applied and an empty string is returned. The three capture options throw error 118
    /// when ByteConstants._bzf() is false.
    /// </summary>
    protected internal override string GetOption(PropertyRequest request) {
      if (request._iZd("UseWinPcap")) {
        if (!ByteConstants._bzf()) {
          throw new NativeException(ErrNotSupported, "The 'UseWinPcap' is not supported in current platform.");
        }
        
        if (request._5We()) {
          return pcapCapture.IsCapturing.ToString() ?? "";
        }
        
        pcapCapture.IsCapturing = request._lqH();
      } else if (request._iZd("ListInterface") && request._5We()) {
        if (!ByteConstants._bzf()) {
          throw new NativeException(ErrNotSupported, "The 'ListInterface' is not supported in current platform.");
        }
        return pcapCapture.GetDeviceListText();
      } else if (request._iZd("SelectedInterface")) {
        if (!ByteConstants._bzf()) {
          throw new NativeException(ErrNotSupported, "The 'SelectedInterface' is not supported in current platform.");
        }

        if (request._5We()) {
          // Reading 'SelectedInterface' returns pcapCapture.GetTimeout(). Writing it first checks
          // the index against GetDeviceCount() and then passes it to SetTimeout.
          return pcapCapture.GetTimeout().ToString() ?? "";
        }

        if (request._oSg() >= pcapCapture.GetDeviceCount()) {
          throw new NativeException(ErrNotSupported, "Interface number out of range.");
        }
        pcapCapture.SetTimeout(request._oSg());
      }
      else if (request._iZd("ReceiveAllMode")) {
        if (request._5We()) {
          return GetReceiveAllMode().ToString() ?? "";
        }
        SetReceiveAllMode(request._oSg());
      } else {
        return base.GetOption(request);
      }
      return "";
    }

    internal byte[] GetPacketBuffer() {
      return packetBuffer;
    }

    internal int GetReceiveAllMode() {
      // Reads under the same _lxD lock that SetReceiveAllMode holds, so a reader never sees a
      // value that is halfway through being applied to the socket.
      lock (_lxD) {
        return receiveAllMode;
      }
    }

    /// <summary>
    /// Sends the mode to the open socket through the SioRcvAll IOControl as a 4-byte value, and
    /// stores it only after that call returns. A failing call keeps the old value and is rethrown
    /// as error 202. With no socket (_iKh null) the value is just stored, and ApplyOptions applies
    /// it later.
    /// </summary>
    internal void SetReceiveAllMode(int e) {
      try {
        lock (_lxD) {
          if (_iKh != null) {
            var bytes = BitConverter.GetBytes(e);
            _iKh.IOControl(unchecked((int)SioRcvAll), bytes, ByteConstants._yQc);
          }

          receiveAllMode = e;
        }
      } catch (Exception ex) {
        string msg = "Could not set ReceiveAllMode: " + NativeException._9NG(ex);
        throw new NativeException(202, msg);
      }
    }

    /// <summary>
    /// When pcap capture is on, start and stop go to pcapCapture, with ProcessFrame as the callback
    /// that receives each Ethernet frame. Otherwise the base class toggles its socket.
    /// </summary>
    public override void SetCaptureEnabled(bool e) {
      if (pcapCapture.IsCapturing) {
        pcapCapture._TZI(e, ProcessFrame);
      } else {
        base.SetCaptureEnabled(e);
      }
    }

    /// <summary>
    /// Reports the state of whichever source SetCaptureEnabled would drive, so both methods must
    /// check IsCapturing the same way.
    /// </summary>
    public override bool IsRunning() {
      if (pcapCapture.IsCapturing) {
        return pcapCapture._N1d();
      }

      return base.IsRunning();
    }

    /// <summary>
    /// Raises one IPAddress event for each local address that the helper returns for _T9F, then
    /// calls _LMC after the last one.
    /// </summary>
    public void EnumerateAddresses() {
      ArrayList addresses = TlsHandshake.AddressListHelper.GetLocalAddresses(_T9F);
      for (int i = 0; i < addresses.Count; i++) {
        FireIPAddress(addresses[i].ToString());
      }
      _LMC();
    }

    /// <summary>
    /// Streams the file in 10000-byte chunks. The first four bytes of the first chunk choose the
    /// format: if they match the tested sequence, every chunk goes to ParsePcapNg with one
    /// PcapNgParseState that lives for the whole file; otherwise chunks are appended to pcapData
    /// for ParsePcap. Read failures become a NativeException, and errors while closing are ignored.
    /// </summary>
    public void ReadPcapFile(string fileName) {
      RewindableStream input = null;
      try {
        input = new RewindableStream(ByteStream.ToStream(new FileReadStream(fileName)));
        pcapData = new ByteBuffer2();
        pcapState = 0;
        byte[] buffer = new byte[10000];
        int count = 0;
        int read = input.Read(buffer, 0, buffer.Length);
        count = read;
        // A file shorter than four bytes cannot match, so it takes the pcap path and fails there
        // or yields nothing.
        if (count >= 4 && ByteBuffer2._j1F(StringUtil._cQj(buffer, 0, 4), new byte[] {0x0A, 0x0D, 0x0D, 0x0A})) {
          PcapNgParseState state = new PcapNgParseState();
          do {
            state._ayF._i1D(buffer, 0, count);
            ParsePcapNg(state);
            read = input.Read(buffer, 0, buffer.Length);
            count = read;
          }
          while (read > 0);
        }
        else {
          do {
            pcapData._fBg(buffer, 0, count);
            ParsePcap(pcapData);
            read = input.Read(buffer, 0, buffer.Length);
            count = read;
          }
          while (read > 0);
        }
      } catch (System.IO.IOException ex) {
        throw new NativeException(ex, _aUi, "Failed to read pcap file \"" + fileName + "\": " + NativeException._9NG(ex));
      }
      finally {
        if (input != null) {
          try {
            input.Close();
          } catch (System.IO.IOException){
          }
        }
      }
    }

    /// <summary>
    /// Parses as far as the buffered bytes allow. When a header or packet is incomplete, it saves
    /// the unread tail through _tQC and returns, and pcapState keeps its place for the next chunk.
    /// Each record makes one pass through state 1 and then state 2, so a file holding one 60-byte
    /// packet uses 24 + 16 + 60 bytes.
    /// </summary>
    private void ParsePcap(ByteBuffer2 data) {
      int offset = 0, remaining = data._a7F();
      while (true) {
        switch (pcapState) {
          case 0: // need global header;
            if (remaining < PcapFileHeaderLength)
              return;
            // Only two byte orders of the magic number are accepted, and each picks a different
            // header reader class, so later fields are decoded in the file's own byte order.
            byte[] magic = data._fRH(offset, offset + 4);
            if (ByteBuffer2._j1F(magic, new byte[] {0xD4, 0xC3, 0xB2, 0xA1}))
              recordHeader = new ByteWriter();
            else if (ByteBuffer2._j1F(magic, new byte[] {0xA1, 0xB2, 0xC3, 0xD4}))
              recordHeader = new FrameBuffer();
            else
              throw new NativeException(ErrInvalidPcapMagic, "Invalid magic number : 0x" +
                  System.BitConverter.ToString(magic).Replace("-", String.Empty) + " find in Pcap data.");
            offset += PcapFileHeaderLength;
            remaining -= PcapFileHeaderLength;
            pcapState = 1;
            break;

          case 1: // need packet header;
            if (remaining < PcapRecordHeaderLength) {
              pcapData._tQC(data._fRH(offset, offset + remaining));
              return;
            }
            recordHeader._i0E(data._fRH(offset, offset + PcapRecordHeaderLength));
            recordHeader._1ZI();
            long seconds = recordHeader._HDJ(4);
            long microseconds = recordHeader._HDJ(4);
            // Seconds and microseconds are folded into one microsecond count; for example, 2
            // seconds and 500 microseconds give 2000500.
            packetTimestamp = seconds * 1000000L + microseconds; // microsecond unit
            // Skips to offset 8 of the record header, and the next value read is used as the
            // number of packet bytes that follow.
            recordHeader._Wnj(8);
            packetLength = (int) recordHeader._HnH();
            offset += PcapRecordHeaderLength;
            remaining -= PcapRecordHeaderLength;
            pcapState = 2;
            break;

          case 2: // need packet data.
            if (remaining < packetLength) {
              pcapData._tQC(data._fRH(offset, offset + remaining));
              return;
            }
            // The whole record from offset is treated as an Ethernet frame of packetLength bytes.
            ProcessFrame(data._R4I(), offset, packetLength, packetTimestamp);
            offset += packetLength;
            remaining -= packetLength;
            pcapState = 1;
            break;
        }
      }
    }

    /// <summary>
    /// Takes an Ethernet frame whose type field is at bytes 12-13. For IPv4 or IPv6 types, the rest
    /// of the frame after byte 14 becomes packetBuffer and is reported. Every other frame is
    /// reported through RaiseError with error 652 and no packet event. For example, a 60-byte IPv4
    /// frame yields a 46-byte packetBuffer.
    /// </summary>
    private void ProcessFrame(byte[] frame, int offset, int length, long timestamp) {
      byte[] etherType = StringUtil._cQj(frame, offset + 12, 2);
      string error;
      if ((error = DescribeNonIpEtherType(etherType)) != null) {
        // A type value of 1500 or less is an IEEE 802.3 length field, not a type, so the two bytes
        // after it tell the three 802.3 variants apart for the error text.
        if (StringUtil._MbH(etherType, 0, 2) <= 1500L) {
          etherType = StringUtil._cQj(frame, offset + 14, 2);
          if (ByteBuffer2._j1F(etherType, new byte[] {0xFF, 0xFF})) {
            RaiseError(ErrInvalidIpPacket, "Invalid IP packet: Novell raw IEEE 802.3.");
            return;
          }
          if (ByteBuffer2._j1F(etherType, new byte[] {0xAA, 0xAA})) {
            RaiseError(ErrInvalidIpPacket, "Invalid IP packet: IEEE 802.2 SNAP.");
            return;
          } else {
            RaiseError(ErrInvalidIpPacket, "Invalid IP packet: IEEE 802.2 LLC.");
            return;
          }
        }
        RaiseError(ErrInvalidIpPacket, "Invalid IP packet: " + error + ".");
        return;
      }
      packetBuffer = StringUtil._cQj(frame, offset + 14, length - 14);
      FireIPPacket(timestamp);
      // Resetting here keeps GetPacketBuffer from returning a packet after its event has finished.
      packetBuffer =  ByteConstants._yQc;
    }

    /// <summary>
    /// Returns null for the two type values that FireIPPacket can parse and a readable label for
    /// every other value. Unlisted values get their hex digits and "Unknown", so the result is
    /// never null for a non-IP frame.
    /// </summary>
    private string DescribeNonIpEtherType(byte[] e) {
      if (e[0] == 0x08 && e[1] == 0x00) {
        return null;
      }
      else if (e[0] == 0x08 && e[1] == 0x06) {
        return "(0x0806)Address Resolution Protocol (ARP)";
      }
      else if (e[0] == 0x08 && e[1] == 0x42) {
        return "(0x0842)Wake-on-LAN";
      }
      else if (e[0] == 0x22 && e[1] == 0xF3) {
        return "(0x22F3)IETF TRILL Protocol";
      }
      else if (e[0] == 0x60 && e[1] == 0x03) {
        return "(0x6003)DECnet Phase IV";
      }
      else if (e[0] == 0x80 && e[1] == 0x35) {
        return "(0x8035)Reverse Address Resolution Protocol";
      }
      else if (e[0] == 0x80 && e[1] == 0x9B) {
        return "(0x809B)AppleTalk (Ethertalk)";
      }
      else if (e[0] == 0x80 && e[1] == 0xF3) {
        return "(0x80F3)AppleTalk Address Resolution Protocol (AARP)";
      }
      else if (e[0] == 0x81 && e[1] == 0x00) {
        return "(0x8100)VLAN-tagged frame (IEEE 802.1Q) and Shortest Path Bridging IEEE 802.1aq";
      }
      else if (e[0] == 0x81 && e[1] == 0x37) {
        return "(0x8137)IPX";
      }
      else if (e[0] == 0x82 && e[1] == 0x04) {
        return "(0x8204)QNX Qnet";
      }
      else if (e[0] == 0x86 && e[1] == 0xDD) {
        return null;
      }
      else if (e[0] == 0x88 && e[1] == 0x08) {
        return "(0x8808)Ethernet flow control";
      }
      else if (e[0] == 0x88 && e[1] == 0x19) {
        return "(0x8819)CobraNet";
      }
      else if (e[0] == 0x88 && e[1] == 0x47) {
        return "(0x8847)MPLS unicast";
      }
      else if (e[0] == 0x88 && e[1] == 0x48) {
        return "(0x8848)MPLS multicast";
      }
      else if (e[0] == 0x88 && e[1] == 0x63) {
        return "(0x8863)PPPoE Discovery Stage";
      }
      else if (e[0] == 0x88 && e[1] == 0x64) {
        return "(0x8864)PPPoE Session Stage";
      }
      else if (e[0] == 0x88 && e[1] == 0x70) {
        return "(0x8870)Jumbo Frames (proposed)";
      }
      else if (e[0] == 0x88 && e[1] == 0x7B) {
        return "(0x887B)HomePlug 1.0 MME";
      }
      else if (e[0] == 0x88 && e[1] == 0x8E) {
        return "(0x888E)EAP over LAN (IEEE 802.1X)";
      }
      else if (e[0] == 0x88 && e[1] == 0x92) {
        return "(0x8892)PROFINET Protocol";
      }
      else if (e[0] == 0x88 && e[1] == 0x9A) {
        return "(0x889A)HyperSCSI (SCSI over Ethernet)";
      }
      else if (e[0] == 0x88 && e[1] == 0xA2) {
        return "(0x88A2)ATA over Ethernet";
      }
      else if (e[0] == 0x88 && e[1] == 0xA4) {
        return "(0x88A4)EtherCAT Protocol";
      }
      else if (e[0] == 0x88 && e[1] == 0xA8) {
        return "(0x88A8)Provider Bridging (IEEE 802.1ad) & Shortest Path Bridging IEEE 802.1aq";
      }
      else if (e[0] == 0x88 && e[1] == 0xAB) {
        return "(0x88AB)Ethernet Powerlink";
      }
      else if (e[0] == 0x88 && e[1] == 0xCC) {
        return "(0x88CC)Link Layer Discovery Protocol (LLDP)";
      }
      else if (e[0] == 0x88 && e[1] == 0xCD) {
        return "(0x88CD)SERCOS III";
      }
      else if (e[0] == 0x88 && e[1] == 0xE1) {
        return "(0x88E1)HomePlug AV MME";
      }
      else if (e[0] == 0x88 && e[1] == 0xE3) {
        return "(0x88E3)Media Redundancy Protocol (IEC62439-2)";
      }
      else if (e[0] == 0x88 && e[1] == 0xE5) {
        return "(0x88E5)MAC security (IEEE 802.1AE)";
      }
      else if (e[0] == 0x88 && e[1] == 0xE7) {
        return "(0x88E7)Provider Backbone Bridges (PBB) (IEEE 802.1ah)";
      }
      else if (e[0] == 0x88 && e[1] == 0xF7) {
        return "(0x88F7)Precision Time Protocol (PTP) over Ethernet (IEEE 1588)";
      }
      else if (e[0] == 0x88 && e[1] == 0xFB) {
        return "(0x88FB)Parallel Redundancy Protocol (PRP)";
      }
      else if (e[0] == 0x89 && e[1] == 0x02) {
        return "(0x8902)IEEE 802.1ag Connectivity Fault Management (CFM) Protocol / ITU-T Recommendation Y.1731 (OAM)";
      }
      else if (e[0] == 0x89 && e[1] == 0x06) {
        return "(0x8906)Fibre Channel over Ethernet (FCoE)";
      }
      else if (e[0] == 0x89 && e[1] == 0x14) {
        return "(0x8914)FCoE Initialization Protocol";
      }
      else if (e[0] == 0x89 && e[1] == 0x15) {
        return "(0x8915)RDMA over Converged Ethernet (RoCE)";
      }
      else if (e[0] == 0x89 && e[1] == 0x1D) {
        return "(0x891D)TTEthernet Protocol Control Frame (TTE)";
      }
      else if (e[0] == 0x89 && e[1] == 0x2F) {
        return "(0x892F)High-availability Seamless Redundancy (HSR)";
      }
      else if (e[0] == 0x90 && e[1] == 0x00) {
        return "(0x9000)Ethernet Configuration Testing Protocol";
      }
      else {
        return "(0x" + System.BitConverter.ToString(e).Replace("-", "") + ")Unknown";
      }
    }

    /// <summary>
    /// Resumable pcapng block parser. state._Lec is the step, _sZc the block type, _M7f the block's
    /// total length rounded up to a multiple of 4, _60b the option bytes left, _RDd the bytes
    /// already used inside a block that spans chunks, and _UuH whether a section header has been
    /// seen. When data runs short, it calls _6ee(0, offset) over the consumed bytes and returns, so
    /// the next chunk appended by ReadPcapFile continues from there.
    /// </summary>
    private void ParsePcapNg(PcapNgParseState state) {
      int offset = 0, remaining = state._ayF._cEf();
      while(remaining > 0) {
        int step = state._Lec;
        switch (step) {
          case 1: // need SHB.
            if (remaining < 12) {
              return;
            }
            
            // The byte-order magic sits at offset 8 of the first block. One order swaps the buffer
            // for a FrameBuffer over the same bytes, so every later multi-byte read uses the
            // file's byte order.
            byte[] magic = state._ayF._WNG(offset + 8, 4);
            
            if (ByteBuffer2._j1F(magic, new byte[] {0x1A, 0x2B, 0x3C, 0x4D})) {
              state._ayF = new FrameBuffer(state._ayF._u7I());
            }
            else if (!ByteBuffer2._j1F(magic, new byte[] {0x4D, 0x3C, 0x2B, 0x1A})) {
              throw new NativeException(ErrInvalidPcapNg, "Invalid magic number : 0x" +
                    System.BitConverter.ToString(magic).Replace("-", String.Empty) + " find in PcapNG data.");
            }
            
            state._ayF._Wnj(offset);
            state._sZc = state._ayF._HnH();
            state._M7f = state._ayF._HnH();
            // Rounds up to 4-byte alignment; for example, a length of 29 becomes 32. Step 5
            // compares the trailing length with this rounded value.
            state._M7f = ((state._M7f + 3) / 4) * 4;
            offset += 8;
            remaining -= 8;
            state._Lec = 3;
            state._UuH = true;
            break;

          case 2: // need total length.
            if (remaining < 8) {
              // An incomplete 8-byte block start is kept for the next chunk.
              state._ayF._6ee(0, offset);
              return;
            }
            state._ayF._Wnj(offset);
            state._sZc = state._ayF._HnH();
            state._M7f = state._ayF._HnH();
            state._M7f = ((state._M7f + 3) / 4) * 4;
            offset += 8;
            remaining -= 8;
            state._Lec = 3;
            break;

          case 3: // need next block.
            // Any block reached before a section header fails here, which also covers a first
            // chunk that started with a different block type.
            if (!state._UuH) {
              throw new NativeException(ErrInvalidPcapNg, "First block must be SHB.");
            }
            int blockType = state._sZc;
            if (blockType != PcapNgByteOrderMagic){
              switch (blockType) {
                case 1: // IDB.
                  // 20 is the smallest length that holds the 12 framing bytes plus the 8-byte
                  // fixed part of this block.
                  if (state._M7f < 20) {
                    throw new NativeException(ErrInvalidPcapNg, "Invalid IDB.");
                  }
                  
                  if (remaining < 8) {
                    state._ayF._6ee(0, offset);
                    return;
                  }
                  
                  state._ayF._Wnj(offset + 4);
                  // Only the first interface's value is kept in _SDg, and simple packet blocks
                  // later use it as the cap on captured length.
                  if (state._SDg == 0) {
                    state._SDg = (int) state._ayF._HnH();
                  }
                  offset += 8;
                  remaining -= 8;
                  // What is left after the 12 framing bytes and the 8-byte fixed part is options,
                  // which step 4 walks.
                  state._60b = state._M7f - 12 - 8;
                  state._Lec = 4;
                  break;

                case 3: // Simple Packet Block (SPB)
                  if (remaining < 4) {
                    state._ayF._6ee(0, offset);
                    return;
                  }
                  state._ayF._Wnj(offset);
                  int spbLength = (int) state._ayF._HnH();
                  // The captured size is the smaller of the packet length and _SDg, padded to 4
                  // bytes. For example, a 61-byte packet with a larger cap is reported as 61 bytes
                  // and uses 4 + 64 bytes.
                  int spbCaptured = spbLength < state._SDg ? spbLength : state._SDg;
                  spbLength = ((spbCaptured + 3) / 4) * 4;
                  if (remaining < 4 + spbLength) {
                    state._ayF._6ee(0, offset);
                    return;
                  }
                  // This block carries no timestamp, so 0 is passed.
                  ProcessFrame(state._ayF._08i(), offset + 4, spbCaptured, 0L);
                  offset += 4 + spbLength;
                  remaining -= 4 + spbLength;
                  state._60b = 0;
                  state._Lec = 5;
                  break;

                // Fixed part of 20 bytes: the captured length is read at offset 12 and the data
                // follows at offset 20. The whole padded packet must be buffered before anything
                // is reported.
                case 2: // EPB
                case 6:
                  if (remaining < 20) {
                    state._ayF._6ee(0, offset);
                    return;
                  }
                  state._ayF._Wnj(offset + 12);
                  int epbCaptured = (int) state._ayF._HnH();
                  int epbPadded = ((epbCaptured + 3) / 4) * 4;
                  if (remaining < 20 + epbPadded) {
                    state._ayF._6ee(0, offset);
                    return;
                  }
                  state._ayF._Wnj(offset + 4);
                  long timestampHigh = state._ayF._HDJ(4) & 4294967295L; // evil sign
                  long timestampLow = state._ayF._HDJ(4) & 4294967295L; // evil sign
                  // The two 32-bit halves are masked to unsigned and joined; high 1 and low 5 give
                  // 4294967301.
                  long timestamp = timestampHigh << 32 | timestampLow;
                  ProcessFrame(state._ayF._08i(), offset + 20, epbCaptured, timestamp);
                  offset += epbPadded + 20;
                  remaining -= epbPadded + 20;
                  // Options fill whatever the total length leaves after the framing and the fixed
                  // part plus padded data; for a total of 104 with 64 padded bytes, that is 20.
                  state._60b = state._M7f - 12 - (epbPadded + 20);
                  state._Lec = 4;
                  break;

                // Walks records of 2-byte type and 2-byte length, one per pass, and stays in step
                // 3 between them. _RDd adds up record bytes so that, at the closing 0/0 record,
                // the option space can be worked out from the block's total length.
                case 4: // name resolution records.
                  if (remaining < 4) {
                    state._ayF._6ee(0, offset);
                    return;
                  }
                  state._ayF._Wnj(offset);
                  int recordType = state._ayF._gBE();
                  int recordLength = state._ayF._gBE();
                  recordLength = ((recordLength + 3) / 4) * 4;
                  if (remaining < 4 + recordLength) {
                    state._ayF._6ee(0, offset);
                    return;
                  }
                  offset += 4 + recordLength;
                  remaining -= 4 + recordLength;
                  if (recordType == 0 && recordLength == 0) {
                    state._60b = state._M7f - (state._RDd + 4) - 12;
                    state._RDd = 0;
                    state._Lec = 4;
                    break;
                  }
                  state._RDd += 4 + recordLength;
                  state._Lec = 3;
                  break;

                // Skips a 12-byte fixed part and treats the rest of the block body as options.
                case 5:
                  if (remaining < 12) {
                    state._ayF._6ee(0, offset);
                    return;
                  }
                  offset += 12;
                  remaining -= 12;
                  state._60b = state._M7f - 12 - 12;
                  state._Lec = 4;
                  break;

                // On the first pass, reads the 8-byte head and takes the options size from the
                // padded data length at offset 4. Later passes skip the data across chunks using
                // _RDd. For a total of 48 and a data length of 10, options are 48-12-20 = 16 and
                // the skipped data is 12 bytes.
                case 10: // DSB
                  if (state._RDd == 0) {
                    if (remaining < 8) {
                      state._ayF._6ee(0, offset);
                      return;
                    }
                    state._RDd += 8;
                    state._ayF._Wnj(offset + 4);
                    state._60b = state._M7f - 12 - (8 + ((state._ayF._HnH() + 3) / 4) * 4);
                    offset += 8;
                    remaining -= 8;
                  }
                  int dsbRemaining = state._M7f - 12 - state._60b - state._RDd;
                  if (remaining > dsbRemaining) {
                    offset += dsbRemaining;
                    remaining -= dsbRemaining;
                    state._Lec = 4;
                    state._RDd = 0;
                    break;
                  }
                  state._RDd += remaining;
                  // The whole chunk belongs to this block, so the buffer is handed to _ESj and
                  // parsing resumes in this same step on the next chunk.
                  state._ayF._ESj();
                  return;

                case 9:
                case 0x204:
                default:
                  // Other block types are skipped without being read. _RDd counts the body bytes
                  // already passed over across chunks, and the trailing length check in step 5
                  // follows.
                  int customRemaining = state._M7f - 12 - state._RDd;
                  if (remaining > customRemaining) {
                    offset += customRemaining;
                    remaining -= customRemaining;
                    state._Lec = 5;
                    state._RDd = 0;
                    break;
                  }
                  state._RDd += remaining;
                  state._ayF._ESj();
                  return;
              }
            }
            else{
              if (remaining < PcapRecordHeaderLength){
                state._ayF._6ee(0, offset);
                return;
              }
              
              // Offset has already moved past type and length, so offset+4 skips the byte-order
              // magic to reach the version fields. Only version 1.0 is accepted.
              state._ayF._Wnj(offset + 4);
              int majorVersion = state._ayF._gBE();
              int minorVersion = state._ayF._gBE();
              if (majorVersion != 1 || minorVersion > 0) {
                throw new NativeException(ErrInvalidPcapNg, string.Format("Unsupported SHB version {0}.{1}.", majorVersion, minorVersion));
              }
              
              // Skips the 4-byte magic, the two version fields and the 8-byte section length; the
              // rest of the block is options.
              offset += 16;
              remaining -= 16;
              state._60b = state._M7f - 12 - 16;
              state._Lec = 4;
              break;
            }
            break;

          case 4: // parsing option
            // Each option has a 2-byte code, which is read and ignored, and a 2-byte length padded
            // to 4. The loop can stop midway and resume, because _60b keeps the count between
            // calls.
            while (state._60b > 0) {
              if (remaining < 4) {
                state._ayF._6ee(0, offset);
                return;
              }
              state._ayF._Wnj(offset);
              state._ayF._gBE();
              int optionLength = state._ayF._gBE();
              optionLength = ((optionLength + 3) / 4) * 4;
              if (remaining < 4 + optionLength) {
                state._ayF._6ee(0, offset);
                return;
              }
              offset += optionLength + 4;
              remaining -= optionLength + 4;
              state._60b -= optionLength + 4;
            }
            
            state._Lec = 5;
            break;

          case 5: // total length;
            if (remaining < 4) {
              state._ayF._6ee(0, offset);
              return;
            }
            state._ayF._Wnj(offset);
            // The trailing copy of the total length must equal the rounded leading one, which
            // checks that all the offset arithmetic for the block added up.
            if (state._ayF._HnH() != state._M7f) {
              throw new NativeException(ErrInvalidPcapNg, "Total block lengths not match.");
            }
            
            offset += 4;
            remaining -= 4;
            state._Lec = 2;
            break;
        }
      }
      // Drops the bytes already parsed so the buffer holds only the unparsed tail.
      if (offset > 0) {
        state._ayF._6ee(0, offset);
      }
    }

    protected override System.Net.Sockets.SocketType GetSocketType() {
      return System.Net.Sockets.SocketType.Raw;
    }

    protected override ProtocolType GetProtocolType() {
      return ProtocolType.IP;
    }

    protected override bool SupportsPromiscuous() {
      return true;
    }

    /// <summary>
    /// Called with a socket present: it reapplies the stored receive-all mode, turns on broadcast,
    /// and tries _Q8b(_1Ui()), ignoring any failure from that last call.
    /// </summary>
    protected override void ApplyOptions() {
      SetReceiveAllMode(receiveAllMode);
      _iKh.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
      try {
        _Q8b(_1Ui());
      } catch {
      }
    }

    /// <summary>
    /// Socket path: the packet arrives without an Ethernet header and with no timestamp, so it is
    /// reported as-is with 0.
    /// </summary>
    public override void HandlePacket(byte[] packet, string address, int count) {
      packetBuffer = packet;
      FireIPPacket(0);
      packetBuffer = ByteConstants._yQc;
    }

    /// <summary>
    /// Builds a 4-byte big-endian integer with the two bytes in its low half. On a little-endian
    /// host, bytes 0x01 0xBB give 443.
    /// </summary>
    private int ReadUInt16(int e) {
      if (e + 2 > packetBuffer.Length) {
        throw new NativeException(ErrCannotReadPacket, "Can't read packet.");
      }
      byte[] array = new byte[4];
      Array.Copy(packetBuffer, e, array, 2, 2);
      return IPAddress.NetworkToHostOrder(BitConverter.ToInt32(array, 0));
    }

    /// <summary>
    /// Checks bounds before reading four bytes as a dotted IPv4 address; this is the only check
    /// guarding the address reads in FireIPPacket.
    /// </summary>
    private string ReadIPv4Address(int e) {
      if (e + 4 > packetBuffer.Length) {
        throw new NativeException(ErrCannotReadPacket, "Can't read packet.");
      }
      return new IPAddress(StringUtil._cQj(packetBuffer, e, 4)).ToString();
    }

    /// <summary>
    /// Events go out only when a listener exists and _BvD is null; FireIPPacket and FireIPAddress
    /// both use this rule.
    /// </summary>
    private void FireIPAddress(string address) {
      if (listener != null && _BvD == null) {
        listener.FireIPAddress(address);
      }
    }

    /// <summary>
    /// Parses packetBuffer from its first byte and raises one event, using e as the timestamp.
    /// Versions other than 4 and 6 are dropped silently. Every length check throws error 650 rather
    /// than reading past the buffer.
    /// </summary>
    private void FireIPPacket(long e) {
      if (listener != null && _BvD == null) {
        int pos = 0;
        if (packetBuffer.Length < 1) {
          throw new NativeException(ErrCannotReadPacket, "Can't read packet.");
        }
        int version = packetBuffer[pos] >> 4 & 15;
        if (version == 4) {
          // IPv4
          if (packetBuffer.Length < 20) {
            throw new NativeException(ErrCannotReadPacket, "Can't read packet.");
          }
          // The header length is the low nibble times 4; a first byte of 0x45 gives version 4 and
          // a 20-byte header.
          int headerLength = (packetBuffer[pos++] & 15) * 4;
          int typeOfService = (int) packetBuffer[pos++];
          int totalLength = (int) packetBuffer[pos++] << 8 | (int) packetBuffer[pos++];
          int identification = (int) packetBuffer[pos++] << 8 | (int) packetBuffer[pos++];
          int flags = (int) packetBuffer[pos] >> 5;
          // Flags are the top 3 bits of byte 6, and the fragment offset is the remaining 13 bits.
          int fragmentOffset = ((int) packetBuffer[pos++] << 8 | (int) packetBuffer[pos++]) & 8191;
          int timeToLive = (int) packetBuffer[pos++];
          int protocol = (int) packetBuffer[pos++];
          int checksum = (int) packetBuffer[pos++] << 8 | (int) packetBuffer[pos++];
          string sourceAddress = ReadIPv4Address(pos);
          string destinationAddress = ReadIPv4Address(pos + 4);
          // Checks the header and total lengths against each other and against the buffer. For TCP
          // (6) and UDP (17), it also needs four port bytes after the header.
          if (headerLength < 20 || headerLength > packetBuffer.Length ||
              totalLength < headerLength || totalLength > packetBuffer.Length ||
              ((protocol == 6 || protocol == 17) && headerLength + 4 > packetBuffer.Length)) {
            throw new NativeException(ErrCannotReadPacket, "Can't read packet.");
          }
          pos = headerLength;
          int sourcePort = 0;
          int destinationPort = 0;
          if (protocol == 6 || protocol == 17) {
            sourcePort = (int) packetBuffer[pos++] << 8 | (int) packetBuffer[pos++];
            destinationPort = (int) packetBuffer[pos++] << 8 | (int) packetBuffer[pos++];
          }
          // The payload runs from the end of the IP header to the total length, so trailing
          // padding in the frame is left out. A total of 60 with a 20-byte header gives 40 bytes,
          // including the TCP or UDP header.
          byte[] payload = new byte[totalLength - headerLength];
          Array.Copy(packetBuffer, headerLength, payload, 0, payload.Length);
          listener.FireIPPacket(sourceAddress, sourcePort, destinationAddress, destinationPort, version, typeOfService, identification, flags, fragmentOffset, timeToLive, checksum, protocol, payload, e);
        }
        else {
          if (version == 6) {
            // IPv6
            if (packetBuffer.Length < 40) {
              throw new NativeException(ErrCannotReadPacket, "Can't read packet.");
            }
            // The traffic class spans the low nibble of byte 0 and the high nibble of byte 1.
            int trafficClass = (packetBuffer[pos++] & 15) << 4 | packetBuffer[pos] >> 4 & 15;
            int flowLabel1 = (int) packetBuffer[pos++];
            int flowLabel2 = (int) packetBuffer[pos++];
            int flowLabel3 = (int) packetBuffer[pos++];
            int payloadLength = (int) packetBuffer[pos++] << 8 | (int) packetBuffer[pos++];
            int nextHeader = (int) packetBuffer[pos++];
            int hopLimit = (int) packetBuffer[pos++];
            // Each address field is 16 bytes; the constant is reused only for that size. The
            // payload begins after the fixed 40-byte header.
            byte[] sourceBytes = new byte[PcapRecordHeaderLength];
            Array.Copy(packetBuffer, pos, sourceBytes, 0, sourceBytes.Length);
            pos += PcapRecordHeaderLength;
            IPAddress sourceIp = new IPAddress(sourceBytes);
            byte[] destinationBytes = new byte[PcapRecordHeaderLength];
            Array.Copy(packetBuffer, pos, destinationBytes, 0, sourceBytes.Length);
            pos += PcapRecordHeaderLength;
            IPAddress destinationIp = new IPAddress(destinationBytes);
            int payloadStart = pos;
            if (payloadStart + payloadLength > packetBuffer.Length ||
                ((nextHeader == 6 || nextHeader == 17) && payloadStart + 4 > packetBuffer.Length)) {
              throw new NativeException(ErrCannotReadPacket, "Can't read packet.");
            }
            int v6SourcePort = 0;
            int v6DestinationPort = 0;
            if (nextHeader == 6 || nextHeader == 17) {
              v6SourcePort = (int) packetBuffer[pos++] << 8 | (int) packetBuffer[pos++];
              v6DestinationPort = (int) packetBuffer[pos++] << 8 | (int) packetBuffer[pos++];
            }
            byte[] v6Payload = new byte[payloadLength];
            Array.Copy(packetBuffer, payloadStart, v6Payload, 0, v6Payload.Length);
            // IPv6 has no identification, flags, fragment offset or checksum fields here, so zeros
            // are passed. The hop limit is not passed; 0 goes in the time-to-live position.
            listener.FireIPPacket(sourceIp.ToString(), v6SourcePort, destinationIp.ToString(), v6DestinationPort, version, trafficClass, 0, 0, 0, 0, 0, nextHeader,
              v6Payload, e);
          }
        }
      }
    }

    /// <summary>
    /// Reports errors only through the listener and never throws, so a non-IP frame ends processing
    /// of that frame without stopping the parse.
    /// </summary>
    public override void RaiseError(int e, string description) {
      if (listener != null) {
        listener.FireError(e, description);
      }
    }
  }
}
