/*
 * Captures IP packets and hands them to a monitor object as events. Packets come from one of three
 * sources: a raw IP socket run by the base class, a live WinPcap capture on a chosen interface, or
 * a pcap or pcapng file. Live frames and file records both pass through HandleFrame, which strips
 * the Ethernet header and keeps only the two EtherTypes that GetEtherTypeName leaves unnamed.
 * FirePacket then parses the IP header and raises FireIPPacket; rP feeds socket data straight into
 * FirePacket. packetData holds a packet only while it is being fired. Per-packet errors go to the
 * monitor through nd instead of being thrown, so parsing carries on.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;

namespace priveRo {
  internal sealed class YcV : YcE {
    /// <summary>
    /// Returns packetData, which is non-empty only while FirePacket is running, so a caller sees
    /// the current packet only from inside a monitor event.
    /// </summary>
    internal byte[] i() {
      return packetData;
    }
    /// <summary>
    /// Byte count of the current classic-pcap record's data, read from its record header; state 2
    /// waits until this many bytes are buffered.
    /// </summary>
    private int recordLength;
    // pcap
    private int pcapState; // 0 - expecting file header; 1 - expecting record header; 2 - expecting record data.
    /// <summary>
    /// Chosen from the byte order of the file's magic number, then reused to read every record
    /// header in that file.
    /// </summary>
    private YSc pcapReader;
    /// <summary>
    /// Holds classic-pcap bytes that arrive in one file chunk but belong to a header or record
    /// finished by a later chunk.
    /// </summary>
    private jRc pcapBuffer;
    /// <summary>
    /// Microsecond timestamp of the pending pcap record, carried from its header to the HandleFrame
    /// call for its data.
    /// </summary>
    private long packetTimestamp;
    /// <summary>
    /// Stays null unless the owner is a YUb; every Fire method and nd then does nothing, so packets
    /// are parsed but never reported.
    /// </summary>
    private YUb monitor = null;

    public YcV(object owner, object context) : base(context) {
      if (owner is YUb) {
        monitor = (YUb) owner;
      }
      // Starts from the same defaults that KS restores.
      Reset();
    }

    /// <summary>
    /// Restores every field to its default but does not close a native capture handle; KS stops
    /// capture before calling it for that reason.
    /// </summary>
    private void Reset() {
      packetData = jpZ.T;
      receiveAllMode = 1;
      mm(1000);
      recordLength = 0;
      pcapState = 0;
      pcapReader = null;
      pcapBuffer = null;
      packetTimestamp = 0;
      useWinPcap = false;
      pcapHandle = IntPtr.Zero;
      selectedInterface = 0;
    }

    /// <summary>
    /// Reads under uov, the same lock R holds while applying a mode, so the value returned is one
    /// that was actually stored.
    /// </summary>
    internal int b() {
      lock (uov) {
        return receiveAllMode;
      }
    }

    public override void KS() {
      // Stops capture first, because Reset zeroes pcapHandle and would otherwise lose an open
      // handle while its capture thread keeps running.
      if (pcapHandle != IntPtr.Zero) SetCapture(false);
      Reset();
    }

    private byte[] packetData = jpZ.T;
    private int receiveAllMode = 1;
    internal void R(int mode) {
      lock (uov) {
        try {
          // Before a socket exists, only the stored value changes; Ka applies it once the socket
          // is set up.
          if (rxc != null) {
            // The mode goes to the socket as a 4-byte integer in machine byte order, as the input
            // buffer of the I/O control call.
            var optionIn = BitConverter.GetBytes(mode);
            var result = rxc.IOControl(unchecked((int) 0x98000001), optionIn, jpZ.T);
          }
          // Stored only after the control call succeeds, so a rejected mode leaves the previous
          // value in place.
          receiveAllMode = mode;
        }
        catch (Exception ex) {
          // Any failure from the socket call is wrapped as error 202, with the inner exception's
          // text.
          var message = "Could not set ReceiveAllMode: " + jRH.H(ex);
          throw new jRH(202, message);
        }
      }
    }

    /// <summary>
    /// Handles four settings itself and passes every other name to the base class. When setting.H()
    /// is true it returns the current value as text; otherwise it stores the new value and returns
    /// an empty string.
    /// </summary>
    protected internal override string gP(jRT setting) {
      if (setting.M("UseWinPcap")) {
        // The WinPcap settings are refused with error 118 when jpZ.J() is false.
        if (!jpZ.J()) {
          throw new jRH(118, "The 'UseWinPcap' is not supported in current platform.");
        }
        if (setting.H()) {
          return useWinPcap.ToString() ?? "";
        }
        var value = setting.k();
        useWinPcap = value;
      }
      else if (setting.M("ListInterface") && setting.H()) {
        if (!jpZ.J()) {
          throw new jRH(118, "The 'ListInterface' is not supported in current platform.");
        }
        // ListDevices appends found devices to interfaces. Each entry's l is set to its list
        // position here, so the printed numbers are the values SelectedInterface accepts.
        ListDevices();
        string list = "";
        for (int index = 0; index < interfaces.C(); index++) {
          ((YcQ) interfaces.Y(index)).l = index;
          list += ((YcQ) interfaces.Y(index)).ToString();
          // Entries are joined with CRLF, with none after the last entry.
          if (index < interfaces.C() - 1) list += "\r\n";
        }
        return list;
      }
      else if (setting.M("SelectedInterface")) {
        if (!jpZ.J()) {
          throw new jRH(118,
                        "The 'SelectedInterface' is not supported in current platform.");
        }
        if (setting.H()) {
          return selectedInterface.ToString() ?? "";
        }
        // The number must be below the current interface count. Before any listing the count is 0,
        // so every value is rejected.
        if (!(setting.X() < interfaces.C())) {
          throw new jRH(118, "Interface number out of range.");
        }
        selectedInterface = setting.X();
      }
      else if (setting.M("ReceiveAllMode")) {
        if (setting.H()) {
          return b().ToString() ?? "";
        }
        // R stores the mode and, if the socket is already open, applies it at once.
        R(setting.X());
      }
      else {
        return base.gP(setting);
      }
      return "";
    }

    public override void gh(bool active) {
      // With useWinPcap set, activation opens or closes the native capture instead of the base
      // socket.
      if (useWinPcap) {
        SetCapture(active);
      }
      else {
        base.gh(active);
      }
    }

    public override Boolean KP() {
      // In WinPcap mode, "active" means a native capture handle is open.
      if (useWinPcap) return pcapHandle != IntPtr.Zero;
      else return base.KP();
    }

    public void C() {
      // Reports every address returned by jbj.E for rwl to the monitor, then calls q().
      ArrayList addresses = jbj.E(rwl);
      for (int index = 0; index < addresses.Count; index++) {
        FireAddress(addresses[index].ToString());
      }
      q();
    }

    /// <summary>
    /// Reads a capture file in 10000-byte chunks and feeds each chunk to the parser picked from the
    /// first chunk. Chunk edges can fall anywhere, so both parsers keep unfinished data between
    /// calls.
    /// </summary>
    public void H(String path) {
      jbo stream = null;
      try {
        stream = new jbo(new jbE(path));

        pcapBuffer = new jRc();
        pcapState = 0;
        var buffer = new byte[10000];
        int count = 0;

        count = stream.Read(buffer, 0, buffer.Length);
        // The file is treated as pcapng only when its first four bytes equal the section-header
        // block type. Anything else goes to the classic parser, which rejects an unknown magic
        // number.
        if (count >= 4 && jRc.R(jRj.IZ(buffer, 0, 4), new byte[] {10, 13, 13, 10})) {
          // One YcX instance carries the pcapng parser state across all chunks of the file.
          var state = new YcX();
          while (true) {
            state.X.X(buffer, 0, count);
            ParsePcapNg(state);
            var read = stream.Read(buffer, 0, buffer.Length);
            count = read;
            if (read <= 0) break;
          }
        }
        else {
          while (true) {
            pcapBuffer.s(buffer, 0, count);
            ParsePcap(pcapBuffer);
            var read = stream.Read(buffer, 0, buffer.Length);
            count = read;
            if (read <= 0) break;
          }
        }
      }
      catch (IOException ex) {
        // Read failures become error 303, naming the file.
        throw new jRH(ex, 303, "Failed to read pcap file \"" + path + "\": " + jRH.H(ex));
      }
      finally {
        if (stream != null) {
          try {
            // A failure while closing is ignored so it cannot replace an exception already thrown
            // from the try block.
            stream.Close();
          }
          catch (IOException) {
          }
        }
      }
    }

    /// <summary>
    /// Classic pcap state machine driven by pcapState: 0 reads the 24-byte file header, 1 reads a
    /// 16-byte record header, 2 waits for the record data and hands it to HandleFrame. It loops
    /// until a state lacks enough bytes and returns.
    /// </summary>
    private void ParsePcap(jRc buffer) {
      int offset = 0;
      int remaining = buffer.X();
      while (true) {
        switch (pcapState) {
          case 0:
            // With fewer than 24 bytes, nothing is consumed and the parser waits for more data.
            if (remaining < 24) return;
            byte[] magic = buffer.Y(offset, offset + 4);
            // The order of the magic bytes decides which reader type decodes the later record
            // headers; any other magic throws 651 with the bytes shown in hex.
            if (jRc.R(magic, new byte[] {0xD4, 0xC3, 0xB2, 0xA1})) {
              pcapReader = new YSw();
            }
            else if (jRc.R(magic, new byte[] {0xA1, 0xB2, 0xC3, 0xD4})) {
              pcapReader = new YSc();
            }
            else {
              throw new
                  jRH(651,
                      "Invalid magic number : 0x" +
                      System.BitConverter.ToString(magic).Replace("-", string.Empty) + " find in Pcap data.");
            }
            offset += 24;
            remaining -= 24;
            pcapState = 1;
            break;
          case 1:
            // A partial header is passed to pcapBuffer.t so the next chunk can finish it.
            if (remaining < 16) {
              pcapBuffer.t(buffer.Y(offset, offset + remaining));
              return;
            }
            pcapReader.v(buffer.Y(offset, offset + 16));
            pcapReader.s();
            long seconds = pcapReader.Fv(4);
            long microseconds = pcapReader.Fv(4);
            // Example: seconds 2 and microseconds 500 give 2 * 1000000 + 500 = 2000500
            // microseconds.
            packetTimestamp = seconds * 1000000 + microseconds;
            pcapReader.G(8);
            // The record length is read from byte 8 of the record header, after the two timestamp
            // fields.
            recordLength = pcapReader.xo();
            offset += 16;
            remaining -= 16;
            pcapState = 2;
            break;
          case 2:
            // Only whole records are passed on; a partial record waits for the next chunk.
            if (remaining < recordLength) {
              pcapBuffer.t(buffer.Y(offset, offset + remaining));
              return;
            }
            HandleFrame(buffer.q(), offset, recordLength, packetTimestamp);
            offset += recordLength;
            remaining -= recordLength;
            pcapState = 1;
            break;
        }
      }
    }

    /// <summary>
    /// Takes a raw Ethernet frame at frame[offset]. Only the two EtherTypes that GetEtherTypeName
    /// maps to null pass on to FirePacket; any other frame is reported through nd with code 652 and
    /// dropped.
    /// </summary>
    private void HandleFrame(byte[] frame, int offset, int length, long timestamp) {
      // The EtherType sits at bytes 12 and 13, after the two 6-byte MAC addresses.
      var etherType = jRj.IZ(frame, offset + 12, 2);
      var protocolName = GetEtherTypeName(etherType);
      if (protocolName != null) {
        // A value of 1500 or less is an IEEE 802.3 length field, not a type. Bytes 14 and 15 then
        // choose which of three error texts is reported. Example: 0x05DC is 1500, so the frame is
        // sorted as raw, SNAP or LLC.
        if (!(jRj.FU(etherType, 0, 2) > 1500)) {
          var header = jRj.IZ(frame, offset + 14, 2);
          if (jRc.R(header, new byte[] {0xFF, 0xFF})) {
            nd(652, "Invalid IP packet: Novell raw IEEE 802.3.");
          }
          else if (jRc.R(header, new byte[] {0xAA, 0xAA})) {
            nd(652, "Invalid IP packet: IEEE 802.2 SNAP.");
          }
          else {
            nd(652, "Invalid IP packet: IEEE 802.2 LLC.");
          }
        }
        else {
          // Named non-IP types are reported with the description from GetEtherTypeName.
          nd(652, "Invalid IP packet: " + protocolName + ".");
        }
        return;
      }

      // Drops the 14-byte Ethernet header. Example: a 74-byte frame leaves a 60-byte packet.
      packetData = jRj.IZ(frame, offset + 14, length - 14);
      FirePacket(timestamp);
      // Cleared straight after firing, so i() never returns a packet from an earlier frame.
      packetData = jpZ.T;
    }

    /// <summary>
    /// Maps a two-byte EtherType to a text label. Null is returned for the two types that
    /// HandleFrame passes on. Unlisted values come back in hex, for example {0x12, 0x34} gives
    /// "(0x1234)Unknown".
    /// </summary>
    private string GetEtherTypeName(byte[] type) {
      if (type[0] == 0x08 && type[1] == 0x00) return null;
      if (type[0] == 0x08 && type[1] == 0x06) return "(0x0806)Address Resolution Protocol (ARP)";
      if (type[0] == 0x08 && type[1] == 0x42) return "(0x0842)Wake-on-LAN";
      if (type[0] == 0x22 && type[1] == 0xF3) return "(0x22F3)IETF TRILL Protocol";
      if (type[0] == 0x60 && type[1] == 0x03) return "(0x6003)DECnet Phase IV";
      if (type[0] == 0x80 && type[1] == 0x35) return "(0x8035)Reverse Address Resolution Protocol";
      if (type[0] == 0x80 && type[1] == 0x9B) return "(0x809B)AppleTalk (Ethertalk)";
      if (type[0] == 0x80 && type[1] == 0xF3) return "(0x80F3)AppleTalk Address Resolution Protocol (AARP)";
      if (type[0] == 0x81 && type[1] == 0x00) return "(0x8100)VLAN-tagged frame (IEEE 802.1Q) and Shortest Path Bridging IEEE 802.1aq";
      if (type[0] == 0x81 && type[1] == 0x37) return "(0x8137)IPX";
      if (type[0] == 0x82 && type[1] == 0x04) return "(0x8204)QNX Qnet";
      if (type[0] == 0x86 && type[1] == 0xDD) return null;
      if (type[0] == 0x88 && type[1] == 0x08) return "(0x8808)Ethernet flow control";
      if (type[0] == 0x88 && type[1] == 0x19) return "(0x8819)CobraNet";
      if (type[0] == 0x88 && type[1] == 0x47) return "(0x8847)MPLS unicast";
      if (type[0] == 0x88 && type[1] == 0x48) return "(0x8848)MPLS multicast";
      if (type[0] == 0x88 && type[1] == 0x63) return "(0x8863)PPPoE Discovery Stage";
      if (type[0] == 0x88 && type[1] == 0x64) return "(0x8864)PPPoE Session Stage";
      if (type[0] == 0x88 && type[1] == 0x70) return "(0x8870)Jumbo Frames (proposed)";
      if (type[0] == 0x88 && type[1] == 0x7B) return "(0x887B)HomePlug 1.0 MME";
      if (type[0] == 0x88 && type[1] == 0x8E) return "(0x888E)EAP over LAN (IEEE 802.1X)";
      if (type[0] == 0x88 && type[1] == 0x92) return "(0x8892)PROFINET Protocol";
      if (type[0] == 0x88 && type[1] == 0x9A) return "(0x889A)HyperSCSI (SCSI over Ethernet)";
      if (type[0] == 0x88 && type[1] == 0xA2) return "(0x88A2)ATA over Ethernet";
      if (type[0] == 0x88 && type[1] == 0xA4) return "(0x88A4)EtherCAT Protocol";
      if (type[0] == 0x88 && type[1] == 0xA8) return "(0x88A8)Provider Bridging (IEEE 802.1ad) & Shortest Path Bridging IEEE 802.1aq";
      if (type[0] == 0x88 && type[1] == 0xAB) return "(0x88AB)Ethernet Powerlink";
      if (type[0] == 0x88 && type[1] == 0xCC) return "(0x88CC)Link Layer Discovery Protocol (LLDP)";
      if (type[0] == 0x88 && type[1] == 0xCD) return "(0x88CD)SERCOS III";
      if (type[0] == 0x88 && type[1] == 0xE1) return "(0x88E1)HomePlug AV MME";
      if (type[0] == 0x88 && type[1] == 0xE3) return "(0x88E3)Media Redundancy Protocol (IEC62439-2)";
      if (type[0] == 0x88 && type[1] == 0xE5) return "(0x88E5)MAC security (IEEE 802.1AE)";
      if (type[0] == 0x88 && type[1] == 0xE7) return "(0x88E7)Provider Backbone Bridges (PBB) (IEEE 802.1ah)";
      if (type[0] == 0x88 && type[1] == 0xF7) return "(0x88F7)Precision Time Protocol (PTP) over Ethernet (IEEE 1588)";
      if (type[0] == 0x88 && type[1] == 0xFB) return "(0x88FB)Parallel Redundancy Protocol (PRP)";
      if (type[0] == 0x89 && type[1] == 0x02) return "(0x8902)IEEE 802.1ag Connectivity Fault Management (CFM) Protocol / ITU-T Recommendation Y.1731 (OAM)";
      if (type[0] == 0x89 && type[1] == 0x06) return "(0x8906)Fibre Channel over Ethernet (FCoE)";
      if (type[0] == 0x89 && type[1] == 0x14) return "(0x8914)FCoE Initialization Protocol";
      if (type[0] == 0x89 && type[1] == 0x15) return "(0x8915)RDMA over Converged Ethernet (RoCE)";
      if (type[0] == 0x89 && type[1] == 0x1D) return "(0x891D)TTEthernet Protocol Control Frame (TTE)";
      if (type[0] == 0x89 && type[1] == 0x2F) return "(0x892F)High-availability Seamless Redundancy (HSR)";
      if (type[0] == 0x90 && type[1] == 0x00) return "(0x9000)Ethernet Configuration Testing Protocol";
      return "(0x" + System.BitConverter.ToString(type).Replace("-", string.Empty) + ")Unknown";
    }

    /// <summary>
    /// PcapNG parser driven by state.f. State 1 reads the first block header and its byte-order
    /// magic, 2 reads every later 8-byte block header, 3 parses the body by block type, 4 skips
    /// options while state.rus is positive, and 5 checks the trailing length. When a state lacks
    /// bytes, state.X.u(0, offset) is called before returning, so the unread tail waits for the
    /// next chunk.
    /// </summary>
    private void ParsePcapNg(YcX state) {
      int offset = 0;
      // Bytes available in state.X after the new chunk was appended.
      int remaining = state.X.Bj();

      while (remaining > 0) {
        switch (state.f) {
          case 1:
            // Twelve bytes are needed because the byte-order magic sits at offset 8, after the
            // block type and length.
            if (remaining < 12) return;
            byte[] magic = state.X.f(offset + 8, 4);
            // The sequence 1A 2B 3C 4D replaces state.X with a YSc over the same data; 4D 3C 2B 1A
            // keeps the current reader. Any other value throws 653.
            if (jRc.R(magic, new byte[] {0x1A, 0x2B, 0x3C, 0x4D})) {
              state.X = new YSc(state.X.u());
            }
            else if (!jRc.R(magic, new byte[] {0x4D, 0x3C, 0x2B, 0x1A})) {
              throw new jRH(653, "Invalid magic number : 0x" + System.BitConverter.ToString(magic).Replace("-", string.Empty) + " find in PcapNG data.");
            }
            state.X.G(offset);
            // The block type goes to state.O. The block length is rounded up to a multiple of four
            // and stored in state.W, which state 5 compares with the block's trailing length.
            state.O = state.X.xo();
            state.W = state.X.xo();
            // Example: 13 becomes (13 + 3) / 4 * 4 = 16, while 28 stays 28.
            state.W = (state.W + 3) / 4 * 4;
            offset += 8;
            remaining -= 8;
            state.f = 3;
            // State 3 throws unless this step has run, so a file must open with a section header
            // block.
            state.T = true;

            break;
          case 2:
            // Later block headers need only 8 bytes, because there is no magic to check.
            if (remaining < 8) {
              state.X.u(0, offset);
              return;
            }
            state.X.G(offset);
            state.O = state.X.xo();
            state.W = state.X.xo();
            state.W = (state.W + 3) / 4 * 4;
            offset += 8;
            remaining -= 8;
            state.f = 3;
            break;
          case 3:
            if (!state.T) throw new jRH(653, "First block must be SHB.");
            switch (state.O) {
              // The section header body takes 16 bytes: the magic, the two 16-bit version numbers
              // and an 8-byte section length. Only version 1.0 is accepted.
              case 0x0A0D0D0A:
                if (remaining < 16) {
                  state.X.u(0, offset);
                  return;
                }
                state.X.G(offset + 4);
                var major = state.X.xv();
                var minor = state.X.xv();
                if (major != 1 || minor > 0) {
                  throw new jRH(653,
                                String.Format("Unsupported SHB version {0}.{1}.", major, minor));
                }
                offset += 16;
                remaining -= 16;
                // 12 counts the 8-byte block header and the 4-byte trailing length. Example:
                // state.W = 28 leaves 28 - 12 - 16 = 0 option bytes.
                state.rus = state.W - 12 - 16;
                state.f = 4;
                break;
              case 0x00000001:
                // 20 is the 12 framing bytes plus the 8 fixed body bytes read here.
                if (state.W < 20) throw new jRH(653, "Invalid IDB.");
                if (remaining < 8) {
                  state.X.u(0, offset);
                  return;
                }
                state.X.G(offset + 4);
                // Only the first interface block's value at body offset 4 is kept in state.p;
                // later blocks cannot change it. Simple packet blocks below are capped by it.
                if (state.p == 0) state.p = state.X.xo();
                offset += 8;
                remaining -= 8;
                state.rus = state.W - 12 - 8;
                state.f = 4;
                break;
              case 0x00000003:
                if (remaining < 4) {
                  state.X.u(0, offset);
                  return;
                }
                state.X.G(offset);
                var length = state.X.xo();
                // Example: a length of 70 with state.p = 65535 gives captured 70 and a padded size
                // of 72, so 4 + 72 bytes are consumed.
                var captured = (length < state.p) ? length : state.p;
                length = (captured + 3) / 4 * 4;
                if (remaining < 4 + length) {
                  state.X.u(0, offset);
                  return;
                }
                // This block type carries no timestamp, so 0 is passed.
                HandleFrame(state.X.M(), offset + 4, captured, 0);
                offset += 4 + length;
                remaining -= 4 + length;
                // There are no options, so parsing goes straight to the trailing length.
                state.rus = 0;
                state.f = 5;
                break;
              case 0x00000002:
              case 0x00000006:
                // The 20 fixed bytes come first; the captured length is read at offset 12 of the
                // body, and the packet data starts at offset 20.
                if (remaining < 20) {
                  state.X.u(0, offset);
                  return;
                }
                state.X.G(offset + 12);
                var packetLength = state.X.xo();
                var paddedLength = (packetLength + 3) / 4 * 4;
                if (remaining < 20 + paddedLength) {
                  state.X.u(0, offset);
                  return;
                }
                state.X.G(offset + 4);
                var high = state.X.Fv(4) & 0xFFFFFFFF;
                var low = state.X.Fv(4) & 0xFFFFFFFF;
                // Each 32-bit half is masked to drop sign extension before the two are combined
                // into one 64-bit value. It is passed on in the file's units, without conversion.
                var timestamp = (high << 32 | low);
                HandleFrame(state.X.M(), offset + 20, packetLength, timestamp);
                offset += paddedLength + 20;
                remaining -= paddedLength + 20;
                // Option bytes remaining = block length - framing - fixed fields - padded data.
                state.rus = state.W - 12 - (paddedLength + 20);
                state.f = 4;
                break;
              // Name-resolution records are consumed one per pass. state.O is left unchanged so
              // state 3 returns here, and state.b adds up the record bytes until the end record
              // (type 0, length 0) arrives.
              case 0x00000004:
                if (remaining < 4) {
                  state.X.u(0, offset);
                  return;
                }
                state.X.G(offset);
                var nameRecordType = state.X.xv();
                var nameRecordLength = state.X.xv();
                nameRecordLength = (nameRecordLength + 3) / 4 * 4;
                if (remaining < 4 + nameRecordLength) {
                  state.X.u(0, offset);
                  return;
                }
                offset += 4 + nameRecordLength;
                remaining -= 4 + nameRecordLength;
                if (nameRecordType == 0 && nameRecordLength == 0) {
                  // Example: state.W = 40 and state.b = 16 give 40 - 20 - 12 = 8 option bytes.
                  state.rus = state.W - (state.b + 4) - 12;
                  state.b = 0;
                  state.f = 4;
                }
                else {
                  state.b += (4 + nameRecordLength);
                  state.f = 3;
                }
                break;
              // Twelve fixed body bytes are skipped, then the options.
              case 0x00000005:
                if (remaining < 12) {
                  state.X.u(0, offset);
                  return;
                }
                offset += 12;
                remaining -= 12;
                state.rus = state.W - 12 - 12;
                state.f = 4;
                break;
              // On the first pass this reads 8 fixed bytes and uses the padded length at body
              // offset 4 to work out the option size. It then skips the data, possibly over
              // several chunks, and state.b counts the bytes already passed.
              case 0x0000000A:
                if (state.b == 0) {
                  if (remaining < 8) {
                    state.X.u(0, offset);
                    return;
                  }
                  state.b += 8;
                  state.X.G(offset + 4);
                  state.rus = state.W - 12 - (8 + (state.X.xo() + 3) / 4 * 4);
                  offset += 8;
                  remaining -= 8;
                }
                // Example: state.W = 40, state.rus = 4 and state.b = 8 leave 40 - 12 - 4 - 8 = 16
                // bytes to skip.
                int skip = state.W - 12 - state.rus - state.b;
                if (remaining > skip) {
                  offset += skip;
                  remaining -= skip;
                  state.f = 4;
                  state.b = 0;
                }
                else {
                  // The whole chunk belongs to the skipped data, so its length is added to state.b
                  // before returning.
                  state.b += remaining;
                  state.X.Bx();
                  return;
                }break;
              case 0x00000009:
              case 0x00000204:
                // These types are not parsed. Their whole body is skipped, across chunks if
                // needed, and control goes straight to state 5.
                skip = state.W - 12 - state.b;
                if (remaining > skip) {
                  offset += skip;
                  remaining -= skip;
                  state.f = 5;
                  state.b = 0;
                }
                else {
                  state.b += remaining;
                  state.X.Bx();
                  return;
                }break;
              case 0x00000007:
              case 0x00000008:
              // Types 7 and 8, and any type not listed, take the same skipping path.
              default:
                goto case 0x00000009;
            }
            break;
          case 4:
            // Each option is a 16-bit code and a 16-bit length followed by data padded to four
            // bytes. Example: a length of 5 pads to 8, so 12 bytes are consumed.
            while (state.rus > 0) {
              if (remaining < 4) {
                state.X.u(0, offset);
                return;
              }
              state.X.G(offset);
              var optionCode = state.X.xv();
              var optionLength = state.X.xv();
              optionLength = (optionLength + 3) / 4 * 4;
              if (remaining < 4 + optionLength) {
                state.X.u(0, offset);
                return;
              }
              offset += (optionLength + 4);
              remaining -= (optionLength + 4);
              state.rus -= (optionLength + 4);
            }
            state.f = 5;
            break;
          case 5:
            if (remaining < 4) {
              state.X.u(0, offset);
              return;
            }
            state.X.G(offset);
            var totalLength = state.X.xo();
            // The trailing copy of the block length must match the rounded value from the header,
            // or framing is lost and 653 is thrown.
            if (!(totalLength == state.W)) {
              throw new jRH(653, "Total block lengths not match.");
            }
            offset += 4;
            remaining -= 4;
            state.f = 2;
            break;
        }
      }

      // After the loop, everything up to offset has been handled.
      if (offset > 0) state.X.u(0, offset);
    }

    /// <summary>
    /// WinPcap entry points, used only in useWinPcap mode.
    /// </summary>
    [DllImport("wpcap.dll")]
    private static extern int pcap_findalldevs_ex(string p0, IntPtr p1, ref IntPtr p2, byte[] p3);

    [DllImport("wpcap.dll", CharSet = CharSet.Ansi)]
    private static extern IntPtr pcap_open(string p0, int p1, int p2, int p3, IntPtr p4, byte[] p5);

    [DllImport("wpcap.dll")]
    private static extern void pcap_close(IntPtr p0);

    /// <summary>
    /// Callback signature for pcap_loop's packet handler: user data, packet header and packet
    /// bytes.
    /// </summary>
    private delegate void pcap_t(IntPtr p0, IntPtr p1, IntPtr p2);

    [DllImport("wpcap.dll")]
    private static extern void pcap_freealldevs(IntPtr p0);

    [DllImport("wpcap.dll")]
    private static extern void pcap_loop(IntPtr p0, int p1, pcap_t p2, IntPtr p3);

    [DllImport("wpcap.dll")]
    private static extern void pcap_breakloop(IntPtr p0);

    /// <summary>
    /// IP Helper calls used to find a matching adapter and resolve a MAC address for ListInterface.
    /// </summary>
    [DllImport("Iphlpapi.dll")]
    private static extern int SendARP(int p0, int p1, ref long p2, ref int p3);

    [DllImport("iphlpapi.dll")]
    private static extern int GetAdaptersInfo(IntPtr p0, ref long p1);

    /// <summary>
    /// Resolves the MAC for an IPv4 address held as a 32-bit integer. A failure is thrown as jRH,
    /// which GetAdapterInfo catches.
    /// </summary>
    private void GetMacAddress(int address, ref byte[] mac) {
      int length = 6;
      long buffer = 0;

      if (SendARP(address, 0, ref buffer, ref length) > 0) {
        throw new jRH(118, "Get gateway mac address failed.");
      }
      // SendARP writes the address bytes into the long, and the first length bytes of its
      // machine-order bytes are copied out.
      var bytes = BitConverter.GetBytes(buffer);
      mac = new byte[length];
      Array.Copy(bytes, mac, length);
    }

    /// <summary>
    /// Looks for the system adapter whose O is contained in device.ruo, filling info and setting
    /// info.v only when a match is found and its ARP lookup succeeds.
    /// </summary>
    private YcH GetAdapterInfo(YUm device) {
      var info = new YcH();
      // The buffer has room for 48 Yco records. If GetAdaptersInfo returns non-zero, info is
      // returned untouched.
      long size = Marshal.SizeOf(typeof(Yco)) * 48;
      var buffer = Marshal.AllocHGlobal((int) size);
      try {
        if (GetAdaptersInfo(buffer, ref size) > 0) return info;
        var current = buffer;
        while (current != IntPtr.Zero) {
          var adapter = (Yco) Marshal.PtrToStructure(current, typeof(Yco));
          // The next pointer is taken before matching, so the walk ends when a record's u is zero.
          current = adapter.u;
          if (device.ruo.Contains(adapter.O)) {
            // Two address strings from the adapter record are parsed and stored as 32-bit integers
            // in network byte order.
            info.f = BitConverter.ToInt32(IPAddress.Parse(adapter.B.u.u).GetAddressBytes(), 0);
            info.s = BitConverter.ToInt32(IPAddress.Parse(adapter.E.u.u).GetAddressBytes(), 0);
            GetMacAddress(info.f, ref info.u);
            info.v = true;
            return info;
          }
        }
      }
      catch (jRH) {
        info.v = false;
      }
      finally {
        // The native buffer is freed on every path, including the early returns.
        Marshal.FreeHGlobal(buffer);
      }
      return info;
    }

    /// <summary>
    /// Appends every pcap device to interfaces, paired with its adapter information.
    /// </summary>
    private void ListDevices() {
      IntPtr devices = IntPtr.Zero;
      byte[] error = new byte[256];

      int result = pcap_findalldevs_ex("rpcap://", IntPtr.Zero, ref devices, error);

      if (result != 0) {
        throw new jRH(118, "list devs failed.");
      }

      try {
        IntPtr current = devices;
        while (current != IntPtr.Zero) {
          var device = (YUm) Marshal.PtrToStructure(current, typeof(YUm));
          // The next pointer is read before the device is processed.
          current = device.X;
          var adapter = GetAdapterInfo(device);
          var item = new YcQ();
          item.T = adapter.v;
          item.t = device.ruo;
          item.d = device.u;
          // Devices with matched adapter information go to the front, so the default
          // selectedInterface of 0 picks one of them when any exist.
          if (adapter.v) interfaces.Insert(0, item);
          else interfaces.Add(item);
        }
      }
      finally {
        // The native device list is freed even if processing throws.
        pcap_freealldevs(devices);
      }
    }

    private IntPtr pcapHandle = System.IntPtr.Zero;
    private Thread captureThread = null;
    private jRA interfaces = new jRA();
    private int selectedInterface = 0;
    private Boolean useWinPcap = false;

    /// <summary>
    /// Opening happens only when no handle is open, and closing only when one is, so repeated calls
    /// with the same value do nothing.
    /// </summary>
    private void SetCapture(Boolean enable) {
      if (enable && pcapHandle == System.IntPtr.Zero) {
        // The device list is filled on first use if ListInterface was never read.
        if (interfaces.C() == 0) {
          ListDevices();
          if (interfaces.C() == 0) throw new jRH(118, "No network interface found.");
        }

        byte[] error = new byte[256];
        // Opens the selected device with a 65536-byte snapshot, flags 1 and a 1000 ms read
        // timeout; a zero handle throws 118.
        pcapHandle = pcap_open(((YcQ) interfaces.Y(selectedInterface)).t, 65536, 1, 1000, System.IntPtr.Zero, error);
        if (pcapHandle == System.IntPtr.Zero) throw new jRH(118, "Open device failed.");
        // pcap_loop blocks, so it runs on its own thread.
        captureThread = new Thread((ThreadStart) this.CaptureLoop);
        captureThread.Start();
      }
      if (!enable && pcapHandle != System.IntPtr.Zero) {
        // Breaking the loop and joining the thread before pcap_close means the handle is never
        // closed under a running loop. The join is skipped on the capture thread itself, which
        // would otherwise wait forever on itself.
        pcap_breakloop(pcapHandle);
        if (captureThread != null && captureThread != Thread.CurrentThread) captureThread.Join();
        captureThread = null;
        pcap_close(pcapHandle);
        pcapHandle = IntPtr.Zero;
      }
    }

    private void CaptureLoop() {
      // A count of 0 keeps pcap_loop running until pcap_breakloop stops it.
      pcap_loop(pcapHandle, 0, OnPacket, System.IntPtr.Zero);
    }

    private void OnPacket(IntPtr user, IntPtr header, IntPtr data) {
      // Runs on the capture thread, so monitor events raised from here arrive on that thread.
      var packetHeader = ((YcT) Marshal.PtrToStructure(header, typeof(YcT)));
      long timestamp = packetHeader.v.X * 1000000 + packetHeader.v.u; // Convert to microseconds.
      // Copies packetHeader.n bytes into a managed array, since the native packet buffer is valid
      // only during the callback. packetHeader.r is passed to HandleFrame as the frame length.
      var frame = new byte[packetHeader.n];
      Marshal.Copy(data, frame, 0, packetHeader.n);
      HandleFrame(frame, 0, packetHeader.r, timestamp);
    }

    /// <summary>
    /// The socket path uses a raw IP socket.
    /// </summary>
    protected override SocketType Km() {
      return SocketType.Raw;
    }

    protected override ProtocolType KO() {
      return ProtocolType.IP;
    }

    protected override bool KV() {
      return true;
    }

    /// <summary>
    /// Runs during socket setup: it applies the stored receive mode and enables broadcast. Any
    /// failure of the call to w is ignored.
    /// </summary>
    protected override void Ka() {
      R(receiveAllMode);
      rxc.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
      try {
        w(xM());
      }
      catch {
      }
    }

    /// <summary>
    /// Socket data is already an IP packet with no Ethernet header, so it skips HandleFrame. host
    /// and port are unused, and the timestamp is 0.
    /// </summary>
    public override void rP(byte[] data, string host, int port) {
      packetData = data;
      FirePacket(0);
      packetData = jpZ.T;
    }

    /// <summary>
    /// Reads four bytes at offset as a dotted IPv4 address, throwing 650 if they run past the
    /// packet.
    /// </summary>
    private String ReadIPv4Address(int offset) {
      if (offset + 4 > packetData.Length) {
        throw new jRH(650, "Can't read packet.");
      }
      System.Net.IPAddress address = new System.Net.IPAddress(jRj.IZ(packetData, offset, 4));
      return address.ToString();
    }

    private void FireAddress(string address) {
      // Events are sent only when a monitor exists and base.e is null.
      if (monitor != null && base.e == null) {
        monitor.FireIPAddress(address);
      }
    }

    /// <summary>
    /// Parses the IPv4 or IPv6 header in packetData and raises FireIPPacket. Empty, short or
    /// inconsistent packets are reported through nd with code 650 and skipped, and other versions
    /// are ignored.
    /// </summary>
    private void FirePacket(long timestamp) {
      if (monitor != null && base.e == null) {
        var pos = 0;
        if (packetData.Length == 0) {
          nd(650, "Can't read packet.");
          return;
        }
        // The version is the high nibble of the first byte; for example, 0x45 gives 4.
        var version = (packetData[pos] >> 4) & 0xF;
        if (version == 4) {
          if (packetData.Length < 20) {
            nd(650, "Can't read packet.");
            return;
          }
          // The header length is the low nibble times four; for example, 0x45 gives 5 * 4 = 20
          // bytes.
          var headerLength = ((packetData[pos++] & 0xF) * 4);
          var typeOfService = packetData[pos++];
          var totalLength = (packetData[pos++] << 8) |
                            packetData[pos++];
          var identification = (packetData[pos++] << 8) |
                               packetData[pos++];
          // Flags are the top three bits of byte 6, and the fragment offset is the low 13 bits of
          // bytes 6 and 7.
          var flags = packetData[pos] >> 5;
          var fragmentOffset = (((packetData[pos++] << 8) |
                                 packetData[pos++])) &
                               0x1FFF;
          var timeToLive = packetData[pos++];
          var protocol = packetData[pos++];
          var checksum = (packetData[pos++] << 8) |
                         packetData[pos++];
          // Safe to read before the checks below, because the 20-byte minimum covers the addresses
          // at bytes 12 to 19.
          var sourceAddress = ReadIPv4Address(pos);
          var destinationAddress = ReadIPv4Address(pos + 4);
          // Rejects a header under 20 bytes, a total length shorter than the header, or a total
          // length longer than the bytes received.
          if (headerLength < 20 || totalLength < headerLength || totalLength > packetData.Length) {
            nd(650, "Can't read packet.");
            return;
          }
          pos = headerLength;
          var sourcePort = 0;
          var destinationPort = 0;
          // For protocols 6 and 17, ports are the first four bytes after the IP header; otherwise
          // both stay 0.
          if ((protocol == 6 || protocol == 17) && headerLength + 4 <= packetData.Length) {
              sourcePort = (packetData[pos++] << 8) |
                           packetData[pos++];
              destinationPort = (packetData[pos++] << 8) |
                                packetData[pos++];
          }

          // The payload runs from the end of the IP header to totalLength, so it still includes
          // any transport header, and bytes past totalLength are dropped. Example: totalLength 60
          // with a 20-byte header gives 40 bytes.
          var payload = new byte[totalLength - headerLength];
          Array.Copy(packetData, headerLength, payload, 0, payload.Length);
          monitor.FireIPPacket(sourceAddress, sourcePort, destinationAddress, destinationPort, version, typeOfService, identification, flags, fragmentOffset, timeToLive, checksum, protocol, payload, timestamp);
        }
        else if (version == 6) {
          if (packetData.Length < 40) {
            nd(650, "Can't read packet.");
            return;
          }
          // Traffic class spans the low nibble of byte 0 and the high nibble of byte 1; the flow
          // label is the remaining 20 bits.
          var trafficClass = ((packetData[pos++] & 0xF) << 4) |
                             ((packetData[pos] >> 4) & 0xF);
          var flowLabel = ((packetData[pos++] & 0xF) << 16) |
                          (packetData[pos++] << 8) |
                          packetData[pos++];
          var payloadLength = (packetData[pos++] << 8) | packetData[pos++];
          var nextHeader = packetData[pos++];
          var hopLimit = packetData[pos++];
          var sourceBytes = new byte[16];
          Array.Copy(packetData, pos, sourceBytes, 0, sourceBytes.Length);
          pos += 16;
          System.Net.IPAddress source = new System.Net.IPAddress(sourceBytes);
          var destinationBytes = new byte[16];
          Array.Copy(packetData, pos, destinationBytes, 0, sourceBytes.Length);
          pos += 16;
          System.Net.IPAddress destination = new System.Net.IPAddress(destinationBytes);
          // The payload starts right after the fixed 40-byte header. Extension headers are not
          // walked, so nextHeader may name one of them.
          var payloadOffset = pos;
          if (payloadOffset + payloadLength > packetData.Length) {
            nd(650, "Can't read packet.");
            return;
          }
          var sourcePort = 0;
          var destinationPort = 0;
          // Ports are read only when the next header is 6 or 17 and four bytes are available.
          if ((nextHeader == 6 || nextHeader == 17) && pos + 4 <= packetData.Length) {
              sourcePort = (packetData[pos++] << 8) |
                           packetData[pos++];
              destinationPort = (packetData[pos++] << 8) |
                                packetData[pos++];
          }

          var payload = new byte[payloadLength];
          Array.Copy(packetData, payloadOffset, payload, 0, payload.Length);
          // Fields that exist only in IPv4 are passed as 0.
          monitor.FireIPPacket(source.ToString(), sourcePort, destination.ToString(), destinationPort, version, trafficClass, 0, 0, 0, 0, 0, nextHeader, payload, timestamp);
        }
      }
    }

    /// <summary>
    /// Sends errors to the monitor as events instead of throwing, so one bad packet does not stop a
    /// capture or a file read.
    /// </summary>
    public override void nd(int code, String description) {
      if (monitor != null) monitor.FireError(code, description);
    }
  }
}
#pragma warning restore 1591
