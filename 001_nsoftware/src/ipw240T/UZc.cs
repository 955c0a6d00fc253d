/*
 * Captures IP packets in one of three ways: live through a raw IP socket, live through the winPcap
 * capture object, or from saved pcap and PcapNG files. Each packet is reported to the owning XaR
 * through FireIPPacket. File and WinPcap frames pass through HandleFrame, which strips the 14-byte
 * Ethernet header from IPv4 and IPv6 frames and reports every other EtherType as an error. Socket
 * data reaches kG already without a link header. Both paths put the packet in packetData only
 * while ProcessPacket decodes it. File parsing is incremental: V feeds chunks of up to 10000 bytes
 * to a state machine that keeps its position across chunks, in pcapState for pcap and in a UZw for
 * PcapNG.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace ipw240T {
  internal sealed class UZc: UZK {

    /// <summary>
    /// Captured length of the next pcap record, read from its 16-byte record header and used by
    /// state 2 of ParsePcap.
    /// </summary>
    private int packetLength;
    /// <summary>
    /// Stage of ParsePcap: 0 expects the 24-byte file header, 1 a 16-byte record header and 2 the
    /// record's frame bytes.
    /// </summary>
    private int pcapState;
    /// <summary>
    /// Reads the pcap record headers. It is chosen in state 0 from the byte order of the file
    /// magic, so it must be set before state 1 runs.
    /// </summary>
    private UvN recordReader;
    /// <summary>
    /// Collects file bytes between chunks so a record header or frame split across two reads can be
    /// completed on the next call.
    /// </summary>
    private XXX pcapBuffer;
    /// <summary>
    /// Timestamp of the current pcap record in microseconds, passed on unchanged to FireIPPacket.
    /// </summary>
    private long packetTime;

    /// <summary>
    /// The IP packet that ProcessPacket and ReadIPv4Address read. It is set just before a
    /// ProcessPacket call and reset to XUD.o right after.
    /// </summary>
    private byte[] packetData = XUD.o;
    /// <summary>
    /// Requested ReceiveAllMode. It is kept even while no socket exists, and HP applies it when the
    /// socket is set up.
    /// </summary>
    private int receiveAllMode = 1;

    /// <summary>
    /// Receives all events. When the constructor is not given an XaR it stays null, and no packets,
    /// addresses or errors are reported.
    /// </summary>
    private XaR owner = null;
    private XIX winPcap = new XIX();



    /// <summary>
    /// Takes the owner only if the component is an XaR; any other object is ignored without an
    /// error.
    /// </summary>
    public UZc(object component, object parent) : base(parent) {
      if (component is XaR) {
        owner = (XaR)component;
      }

      Reset();
    }

    /// <summary>
    /// Puts every parser field back to its start value. V and DH therefore begin with no leftover
    /// pcap state, but V also resets pcapState itself.
    /// </summary>
    private void Reset() {
      packetData = XUD.o;
      receiveAllMode = 1;

      Yk(1000);

      packetLength = 0;
      pcapState = 0;
      recordReader = null;
      pcapBuffer = null;
      packetTime = 0;

      winPcap.o();
    }

    public override void DH() {
      Reset();
    }

    /// <summary>
    /// Handles the named settings of this class and hands every other name to the base class. When
    /// value.J() is true the current value is returned as a string. Otherwise the value is applied
    /// and the empty string is returned.
    /// </summary>
    protected internal override string Ys(XUL value) {
      if (value.N("UseWinPcap")) {
        // The WinPcap settings throw error 118 whenever XUD.h() is false, both when reading and
        // when writing.
        if(!XUD.h())
          throw new XUZ(118, "The 'UseWinPcap' is not supported in current platform.");

        if (value.J()) {
          return winPcap.V().ToString();
        }
        winPcap.J(value.b());
      }
      else if (value.N("ListInterface") && value.J()) {
        if(!XUD.h())
          throw new XUZ(118, "The 'ListInterface' is not supported in current platform.");
        return winPcap.x();
      }
      else if (value.N("SelectedInterface")) {
        if(!XUD.h())
          throw new XUZ(118, "The 'SelectedInterface' is not supported in current platform.");

        if (value.J()) {
          return winPcap.N().ToString();
        }
        // Only the upper bound is checked against winPcap.A(); the index must be below that count.
        if (value.l() >= winPcap.A()) {
          throw new XUZ(118, "Interface number out of range.");
        }
        winPcap.V(value.l());
      }
      else if (value.N("ReceiveAllMode")) {
        if (value.J()) {
          return K().ToString();
        }
        // Goes through o, so a live socket gets the new mode at once and a failed change leaves
        // the stored mode as it was.
        o(value.l());
      }
      else
        return base.Ys(value);

      return "";
    }

    internal byte[] p() {
      return packetData;
    }

    /// <summary>
    /// Reads under the wgj lock so the value matches the last completed o call.
    /// </summary>
    internal int K() {
      lock(wgj) {
        return receiveAllMode;
      }
    }

    /// <summary>
    /// Applies the mode to the socket with IOControl, passing the mode's bytes as the option input.
    /// The mode is stored only after the call succeeds.
    /// </summary>
    internal void o(int mode) {
      lock(wgj) {
        try {
          // With no socket yet, only the field changes; HP later applies it through this same
          // method.
          if (vzy != null) {
            byte[] optionIn = System.BitConverter.GetBytes(mode);
            int result = vzy.IOControl(unchecked((int)0x98000001), optionIn, XUD.o);
          }

          receiveAllMode = mode;
        }
        catch (Exception e) {
          // Any failure, including from IOControl, becomes error 202 with the cause's text.
          string message = "Could not set ReceiveAllMode: " + XUZ.w(e);
          throw new XUZ(202, message);
        }
      }
    }

    /// <summary>
    /// When winPcap.V() is true, activation goes to the capture object, which then delivers frames
    /// to HandleFrame with the Ethernet header still on. Otherwise the raw socket of the base class
    /// is used.
    /// </summary>
    public override void uM(bool activate) {
      if (winPcap.V()) {
        winPcap.V(activate, new XIX.dCQ(HandleFrame));
      } else {
        base.uM(activate);
      }
    }

    /// <summary>
    /// Reports the state from the same source that uM used, the capture object or the base class.
    /// </summary>
    public override bool Gu() {
      if (winPcap.V())
        return winPcap.C();
      else
        return base.Gu();
    }

    /// <summary>
    /// Fires one IPAddress event for each address that XXE.F returns for vzh, then calls J on this
    /// object as an XUD.
    /// </summary>
    public void l() {
      ArrayList addresses = XXE.F(vzh);
      foreach (object address in addresses) {
        this.OnIPAddress(address.ToString());
      }
      ((XUD)this).J();
    }

    /// <summary>
    /// Reads a capture file to its end and parses it as it goes. Every frame found goes through
    /// HandleFrame, so events fire during this call.
    /// </summary>
    public void V(string filename) {
      XXo reader = null;
      try {
        reader = new XXo((Stream)new XRU(filename));
        pcapBuffer = new XXX();
        pcapState = 0;

        // Parsing never needs the whole file in memory; a partial header or frame at the end of a
        // chunk waits for the next chunk.
        byte[] buffer = new byte[10000];
        int count = 0;

        count = reader.Read(buffer, 0, buffer.Length);
        // The first chunk decides the format. If it starts with the four bytes of a PcapNG Section
        // Header Block type, the PcapNG path is taken; any other start is parsed as classic pcap.
        if (count >= 4 && XXX.E(XUq.C(buffer, 0, 4), new byte[]{0x0a, 0x0d, 0x0d, 0x0a})) {
          UZw ngState = new UZw();

          while(true) {
            ngState.vwx.V(buffer, 0, count);
            ParsePcapNG(ngState);

            count = reader.Read(buffer, 0, buffer.Length);
            if (count <= 0) {
              break;
            }
          }
        } else {
          while (true) {
            // The new chunk is added to pcapBuffer after any bytes that ParsePcap left there from
            // the last chunk.
            pcapBuffer.E(buffer, 0, count);
            ParsePcap(pcapBuffer);

            count = reader.Read(buffer, 0, buffer.Length);
            if (count <= 0) {
              break;
            }
          }
        }
      }
      catch (IOException e) {
        // Read errors are reported as error 303 with the file name. Parse errors thrown as XUZ are
        // not caught here.
        throw new XUZ(e, 303, ("Failed to read pcap file \"" + filename + "\": " + XUZ.w(e)));
      }
      finally {
        // The file is closed on every exit path, and an error while closing is ignored so it
        // cannot hide the first exception.
        if (reader != null) {
          try {
            reader.Close();
          } catch (IOException) {
          }
        }
      }
    }

    /// <summary>
    /// Walks pcapBuffer from its start. It fires every complete frame and keeps the unread tail for
    /// the next chunk. Each state returns when too few bytes remain.
    /// </summary>
    private void ParsePcap(XXX data) {
      int offset = 0;
      int remaining = data.N();

      while (true) {
        switch (pcapState) {
          case 0:  //get file magic
            // The 24-byte global header must be complete before the magic in its first four bytes
            // can be checked.
            if (remaining < 24) {
              return;
            }

            // The two accepted magics are the same four bytes in opposite order, and they choose
            // between UvH and UvN for reading the record headers.
            byte[] magic = data.F(offset, offset + 4);
            if (XXX.E(magic, new byte[]{0xd4, 0xc3, 0xb2, 0xa1})) {
              recordReader = new UvH();
            }
            else if (XXX.E(magic, new byte[]{0xa1, 0xb2, 0xc3, 0xd4})) {
              recordReader = new UvN();
            }
            else {
              throw new XUZ(651, "Invalid magic number : 0x" + System.BitConverter.ToString(magic).Replace("-", string.Empty) + " find in Pcap data.");
            }

            offset += 24;
            remaining -= 24;
            pcapState = 1;
            break;

          case 1:  //get pkt header
            if (remaining < 16) {
              // An incomplete record header is kept so it can be completed by the next chunk, and
              // state 1 stays in place.
              pcapBuffer.Ok(data.F(offset, offset + remaining));
              return;
            }

            recordReader.F(data.F(offset, offset + 16));
            recordReader.E();
            // Example: 2 seconds and 500 microseconds give packetTime 2000500.
            long seconds = recordReader.kJ(4);
            long microseconds = recordReader.kJ(4);
            packetTime = seconds * 1000000 + microseconds;
            // Moves to byte 8 of the record header, the captured length. This is the number of
            // frame bytes that follow, and it can be less than the original size.
            recordReader.T(8);
            packetLength = recordReader.z();
            offset += 16;
            remaining -= 16;

            pcapState = 2;
            break;

          case 2:  //get pkt
            // A frame split across chunks is kept whole, so HandleFrame always gets all
            // packetLength bytes.
            if (remaining < packetLength) {
              pcapBuffer.Ok(data.F(offset, offset + remaining));
              return;
            }

            // The frame is passed as an offset into the buffer's own array, with no copy.
            HandleFrame(data.x(), offset, packetLength, packetTime);

            offset += packetLength;
            remaining -= packetLength;
            pcapState = 1;
            break;
        }
      }
    }

    /// <summary>
    /// Handles one Ethernet frame that starts at offset. Bytes 12-13 hold the EtherType. Only IPv4
    /// and IPv6 frames reach ProcessPacket; all other frames fire error 652 and are dropped.
    /// </summary>
    private void HandleFrame(byte[] frame, int offset, int length, long time) {
      byte[] etherType = XUq.C(frame, offset + 12, 2);
      string etherTypeName = GetEtherTypeName(etherType);
      if (etherTypeName != null) {
        // A value of 1500 or less is an IEEE 802.3 length field rather than a type. The two bytes
        // after the header then tell Novell raw, SNAP and plain LLC framing apart.
        if (XUq.Cj(etherType, 0, 2) <= 1500) {
          byte[] llcHeader = XUq.C(frame, offset + 14, 2);

          if (XXX.E(llcHeader, new byte[]{0xff, 0xff})) {
            et(652, "Invalid IP packet: Novell raw IEEE 802.3.");
          }
          else if (XXX.E(llcHeader, new byte[]{0xaa, 0xaa})) {
            et(652, "Invalid IP packet: IEEE 802.2 SNAP.");
          }
          else {
            et(652, "Invalid IP packet: IEEE 802.2 LLC.");
          }
        }
        else
          et(652, "Invalid IP packet: " + etherTypeName + ".");
        return;
      }

      // Drops the 14-byte Ethernet header. length - 14 bytes remain, so packetData holds only the
      // IP packet.
      packetData = XUq.C(frame, offset + 14, length - 14);
      ProcessPacket(time);
      // Reset after every frame, so a later call cannot read the bytes of an old frame.
      packetData = XUD.o;

    }

    /// <summary>
    /// Returns null only for IPv4 (0x0800) and IPv6 (0x86DD), which tells HandleFrame to decode the
    /// frame. Every other value returns a name used in the error text.
    /// </summary>
    private string GetEtherTypeName(byte[] type) {
      if (type[0] == 0x08 && type[1] == 0x00) {
        return null;
      }

      if (type[0] == 0x08 && type[1] == 0x06) {
        return "(0x0806)Address Resolution Protocol (ARP)";
      }

      if (type[0] == 0x08 && type[1] == 0x42) {
        return "(0x0842)Wake-on-LAN";
      }

      if (type[0] == 0x22 && type[1] == 0xF3) {
        return "(0x22F3)IETF TRILL Protocol";
      }

      if (type[0] == 0x60 && type[1] == 0x03) {
        return "(0x6003)DECnet Phase IV";
      }

      if (type[0] == 0x80 && type[1] == 0x35) {
        return "(0x8035)Reverse Address Resolution Protocol";
      }

      if (type[0] == 0x80 && type[1] == 0x9B) {
        return "(0x809B)AppleTalk (Ethertalk)";
      }

      if (type[0] == 0x80 && type[1] == 0xF3) {
        return "(0x80F3)AppleTalk Address Resolution Protocol (AARP)";
      }

      if (type[0] == 0x81 && type[1] == 0x00) {
        return "(0x8100)VLAN-tagged frame (IEEE 802.1Q) and Shortest Path Bridging IEEE 802.1aq";
      }

      if (type[0] == 0x81 && type[1] == 0x37) {
        return "(0x8137)IPX";
      }

      if (type[0] == 0x82 && type[1] == 0x04) {
        return "(0x8204)QNX Qnet";
      }

      if (type[0] == 0x86 && type[1] == 0xDD) {
        return null;
      }

      if (type[0] == 0x88 && type[1] == 0x08) {
        return "(0x8808)Ethernet flow control";
      }

      if (type[0] == 0x88 && type[1] == 0x19) {
        return "(0x8819)CobraNet";
      }

      if (type[0] == 0x88 && type[1] == 0x47) {
        return "(0x8847)MPLS unicast";
      }

      if (type[0] == 0x88 && type[1] == 0x48) {
        return "(0x8848)MPLS multicast";
      }

      if (type[0] == 0x88 && type[1] == 0x63) {
        return "(0x8863)PPPoE Discovery Stage";
      }

      if (type[0] == 0x88 && type[1] == 0x64) {
        return "(0x8864)PPPoE Session Stage";
      }

      if (type[0] == 0x88 && type[1] == 0x70) {
        return "(0x8870)Jumbo Frames (proposed)";
      }

      if (type[0] == 0x88 && type[1] == 0x7B) {
        return "(0x887B)HomePlug 1.0 MME";
      }

      if (type[0] == 0x88 && type[1] == 0x8E) {
        return "(0x888E)EAP over LAN (IEEE 802.1X)";
      }

      if (type[0] == 0x88 && type[1] == 0x92) {
        return "(0x8892)PROFINET Protocol";
      }

      if (type[0] == 0x88 && type[1] == 0x9A) {
        return "(0x889A)HyperSCSI (SCSI over Ethernet)";
      }

      if (type[0] == 0x88 && type[1] == 0xA2) {
        return "(0x88A2)ATA over Ethernet";
      }

      if (type[0] == 0x88 && type[1] == 0xA4) {
        return "(0x88A4)EtherCAT Protocol";
      }

      if (type[0] == 0x88 && type[1] == 0xA8) {
        return "(0x88A8)Provider Bridging (IEEE 802.1ad) & Shortest Path Bridging IEEE 802.1aq";
      }

      if (type[0] == 0x88 && type[1] == 0xAB) {
        return "(0x88AB)Ethernet Powerlink";
      }

      if (type[0] == 0x88 && type[1] == 0xCC) {
        return "(0x88CC)Link Layer Discovery Protocol (LLDP)";
      }

      if (type[0] == 0x88 && type[1] == 0xCD) {
        return "(0x88CD)SERCOS III";
      }

      if (type[0] == 0x88 && type[1] == 0xE1) {
        return "(0x88E1)HomePlug AV MME";
      }

      if (type[0] == 0x88 && type[1] == 0xE3) {
        return "(0x88E3)Media Redundancy Protocol (IEC62439-2)";
      }

      if (type[0] == 0x88 && type[1] == 0xE5) {
        return "(0x88E5)MAC security (IEEE 802.1AE)";
      }

      if (type[0] == 0x88 && type[1] == 0xE7) {
        return "(0x88E7)Provider Backbone Bridges (PBB) (IEEE 802.1ah)";
      }

      if (type[0] == 0x88 && type[1] == 0xF7) {
        return "(0x88F7)Precision Time Protocol (PTP) over Ethernet (IEEE 1588)";
      }

      if (type[0] == 0x88 && type[1] == 0xFB) {
        return "(0x88FB)Parallel Redundancy Protocol (PRP)";
      }

      if (type[0] == 0x89 && type[1] == 0x02) {
        return "(0x8902)IEEE 802.1ag Connectivity Fault Management (CFM) Protocol / ITU-T Recommendation Y.1731 (OAM)";
      }

      if (type[0] == 0x89 && type[1] == 0x06) {
        return "(0x8906)Fibre Channel over Ethernet (FCoE)";
      }

      if (type[0] == 0x89 && type[1] == 0x14) {
        return "(0x8914)FCoE Initialization Protocol";
      }

      if (type[0] == 0x89 && type[1] == 0x15) {
        return "(0x8915)RDMA over Converged Ethernet (RoCE)";
      }

      if (type[0] == 0x89 && type[1] == 0x1D) {
        return "(0x891D)TTEthernet Protocol Control Frame (TTE)";
      }

      if (type[0] == 0x89 && type[1] == 0x2F) {
        return "(0x892F)High-availability Seamless Redundancy (HSR)";
      }

      if (type[0] == 0x90 && type[1] == 0x00) {
        return "(0x9000)Ethernet Configuration Testing Protocol";
      }

      // Any unlisted type, including 802.3 length values, gets its hex value plus "Unknown". It is
      // never null, so HandleFrame rejects it.
      return "(0x" + BitConverter.ToString(type).Replace("-", string.Empty) + ")Unknown";
    }

    /// <summary>
    /// Parses PcapNG blocks as they arrive. state.u is the stage: 1 file start, 2 block header, 3
    /// block body by type in state.o, 4 options, 5 trailer. state.V is the block's total length
    /// rounded up to 4, and state.C counts the option bytes still to read. On a short buffer it
    /// returns at once, and the next call resumes at the same stage.
    /// </summary>
    private void ParsePcapNG(UZw state) {
      int offset = 0;
      int remaining = state.vwx.DY();

      while (remaining > 0) {
        switch (state.u) {
          case 1:  //get file magic
            if (remaining < 12) {
              return;
            }

            // The byte-order magic sits 8 bytes into the Section Header Block. If it reads 1A 2B
            // 3C 4D, vwx is rebuilt as a UvN over its data; the reversed order keeps the current
            // reader, and any other value is an error.
            byte[] magic = state.vwx.T(offset + 8, 4);
            if (XXX.E(magic, new byte[]{0x1A, 0x2B, 0x3C, 0x4D})) {
              state.vwx = new UvN(state.vwx.b());
            }
            else if (!XXX.E(magic, new byte[]{0x4D, 0x3C, 0x2B, 0x1A})) {
              throw new XUZ(653, "Invalid magic number : 0x" + System.BitConverter.ToString(magic).Replace("-", string.Empty) + " find in PcapNG data.");
            }
            state.vwx.T(offset);

            // Block type and total length come through the reader chosen above. Rounding gives a
            // multiple of 4, for example 29 becomes 32 and 28 stays 28.
            state.o = state.vwx.z();
            state.V = state.vwx.z();
            state.V = ((state.V + 3) / 4) * 4;

            offset += 8;
            remaining -= 8;

            // Setting state.n here is what lets state 3 accept blocks; state 3 throws if it was
            // never set.
            state.u = 3;
            state.n = true;
            break;

          case 2:
            if (remaining < 8) {
              // The partial header is left in place and the method returns. offset starts again at
              // 0 on the next call, and state.u still points at this stage.
              state.vwx.F(0, offset);
              return;
            }

            state.vwx.T(offset);
            state.o = state.vwx.z();
            state.V = state.vwx.z();
            state.V = ((state.V + 3) / 4) * 4;

            offset += 8;
            remaining -= 8;
            state.u = 3;
            break;

          case 3:
            if (!state.n)
              throw new XUZ(653, "First block must be SHB.");

            switch (state.o) {
              //Each section contains one Section Header Block.
              case 0x0A0D0D0A: {
                if (remaining < 16) {
                  state.vwx.F(0, offset);
                  return;
                }

                // Skips the 4-byte byte-order magic to read the major and minor version. Only
                // version 1.0 is accepted.
                state.vwx.T(offset + 4);
                int major = state.vwx.w();
                int minor = state.vwx.w();

                if (major != 1 || minor > 0) {
                  throw new XUZ(653, "Unsupported SHB version " + major + "." + minor + ".");
                }

                offset += 16;
                remaining -= 16;

                // The 12 bytes are the 8-byte block header plus the 4-byte trailer. With the 16
                // fixed body bytes this leaves the option length; a 28-byte SHB has no options.
                state.C = state.V - 12 - 16;
                state.u = 4;
                break;
              }

              //Interface Description Block
              case 0x00000001: {
                if (state.V < 20) {
                  throw new XUZ(653, "Invalid IDB.");
                }

                if (remaining < 8) {
                  state.vwx.F(0, offset);
                  return;
                }

                // The snapshot length sits after 2 bytes of link type and 2 reserved bytes. Only
                // the first IDB sets state.x, and later interfaces do not change it.
                state.vwx.T(offset + 4);
                if (state.x == 0)
                  state.x = state.vwx.z();

                offset += 8;
                remaining -= 8;

                // 20 covers the block header, the trailer and the 8 fixed IDB bytes.
                state.C = state.V - 12 - 8;
                state.u = 4;
                break;
              }

              //Simple Packet Block
              case 0x00000003: {
                if (remaining < 4) {
                  state.vwx.F(0, offset);
                  return;
                }

                state.vwx.T(offset);
                int originalLength = state.vwx.z();

                // A Simple Packet Block stores only the original length, so the frame is cut to
                // the snapshot length. Example: an original length of 1514 with a snapshot of
                // 65535 gives 1514, padded to 1516.
                int frameLength = originalLength < state.x ? originalLength : state.x;
                int paddedLength = ((frameLength + 3) / 4) * 4;

                if (remaining < 4 + paddedLength) {
                  state.vwx.F(0, offset);
                  return;
                }

                // An SPB carries no timestamp, so time 0 is passed.
                HandleFrame(state.vwx.m(), offset + 4, frameLength, 0);

                offset += 4 + paddedLength;
                remaining -= 4 + paddedLength;

                state.C = 0;
                state.u = 5;
                break;
              }

              //Enhanced Packet Block
              //Packet Block
              case 0x00000006:
              case 0x00000002: {
                if (remaining < 20) {
                  state.vwx.F(0, offset);
                  return;
                }

                // Byte 12 of the fixed 20-byte body is the captured length for both Enhanced and
                // Packet Blocks. The whole padded frame must be present before anything is fired.
                state.vwx.T(offset + 12);
                int capturedLength = state.vwx.z();

                int paddedLength = ((capturedLength + 3) /4) * 4;

                if (remaining < 20 + paddedLength) {
                  state.vwx.F(0, offset);
                  return;
                }

                state.vwx.T(offset + 4);
                // Each half is masked to an unsigned 32 bits before they are joined. Example: high
                // 1 and low 5 give 4294967301.
                long timeHigh = state.vwx.kJ(4) & 0xFFFFFFFF;
                long timeLow = state.vwx.kJ(4) & 0xFFFFFFFF;
                long timestamp = (timeHigh << 32) | timeLow;

                HandleFrame(state.vwx.m(), offset + 20, capturedLength, timestamp);

                offset += paddedLength + 20;
                remaining -= paddedLength + 20;

                // The rest of the block after the fixed part and the padded frame is options, read
                // in state 4.
                state.C = state.V - 12 - (paddedLength + 20);
                state.u = 4;
                break;
              }

              // Name Resolution Block
              case 0x00000004: {
                if (remaining < 4) {
                  state.vwx.F(0, offset);
                  return;
                }

                state.vwx.T(offset);
                // Name records are read one at a time, and the stage stays at 3 between them.
                // state.N adds up their sizes until the end record appears.
                int recordType = state.vwx.w();             //code
                int recordLength = state.vwx.w();
                recordLength = ((recordLength + 3) / 4) * 4;    //length;

                if (remaining < 4 + recordLength) {
                  state.vwx.F(0, offset);
                  return;
                }

                offset += recordLength + 4;
                remaining -= recordLength + 4;

                // The end record has code 0 and length 0. Its 4 bytes plus state.N and the 12
                // header and trailer bytes are taken from V, and what is left is the option
                // length.
                if (recordType == 0x0000 && recordLength == 0) {
                  state.C = state.V - (state.N + 4) - 12;
                  state.N = 0;
                  state.u = 4;
                }
                else {
                  state.N += 4 + recordLength;
                  state.u = 3;
                }
                break;
              }

              // Interface Statistics Block
              case 0x00000005: {
                if (remaining < 12) {
                  state.vwx.F(0, offset);
                  return;
                }

                offset += 12;
                remaining -= 12;

                // The 12 fixed bytes are taken from V along with the 12 header and trailer bytes,
                // and any rest is options.
                state.C = state.V - 12 - 12;
                state.u = 4;
                break;
              }

              //Systemd Journal Export Block
              case 0x00000009:
              case 0x00000204:
              default: {
                // Unknown block types and those listed above are skipped whole. state.N records
                // how much has been skipped when the body spans several chunks.
                int skip = state.V - 12 - state.N;
                if (remaining > skip) {
                  offset += skip;
                  remaining -= skip;
                  state.u = 5;
                  state.N = 0;
                } else {
                  state.N += remaining;
                  // All buffered bytes belong to the skipped body, so they are dropped with Dj,
                  // and the skip goes on in the next call.
                  state.vwx.Dj();
                  return;
                }
                break;
              }

              //Decryption Secrets Block
              case 0x0000000A: {
                // The 8 fixed bytes are read only once per block, with state.N at 0. They give the
                // secrets length, and from it the option length.
                if (state.N == 0) {
                  if (remaining < 8) {
                    state.vwx.F(0, offset);
                    return;
                  }

                  state.N += 8;

                  state.vwx.T(offset+4);
                  // Example: V 44 with a secrets length of 21, padded to 24, leaves C = 44 - 12 -
                  // 32 = 0.
                  state.C = state.V - 12 - (8 + ((state.vwx.z()+3) /4) * 4);
                  offset += 8;
                  remaining -= 8;
                }

                // What remains is the padded secrets data: in the example, 44 - 12 - 0 - 8 = 24
                // bytes, skipped without being read.
                int skip = state.V - 12 - state.C - state.N;
                if (remaining > skip) {
                  offset += skip;
                  remaining -= skip;
                  state.u = 4;
                  state.N = 0;
                }
                else {
                  state.N += remaining;
                  state.vwx.Dj();
                  return;
                }
                break;
              }
            }

            break;

            // Option
          case 4:
            // Each option is a 2-byte code and a 2-byte length, and its value is padded to 4. All
            // options are skipped until state.C reaches zero.
            while (state.C > 0) {
              if (remaining < 4) {
                state.vwx.F(0, offset);
                return;
              }

              state.vwx.T(offset);

              int optionCode = state.vwx.w();
              int optionLength = state.vwx.w();
              optionLength = ((optionLength + 3) / 4) * 4;

              if (remaining < 4 + optionLength) {
                state.vwx.F(0, offset);
                return;
              }

              offset += 4 + optionLength;
              remaining -= 4 + optionLength;
              state.C -= 4 + optionLength;
            }

            state.u = 5;
            break;

            // trailer
          case 5:
            if (remaining < 4) {
              state.vwx.F(0, offset);
              return;
            }

            state.vwx.T(offset);
            int trailerLength = state.vwx.z();
            // The trailing length must equal the header's length after rounding. A mismatch means
            // the parse has lost alignment with the block boundaries.
            if (trailerLength != state.V) {
              throw new XUZ(653, "Total block lengths not match.");
            }
            offset += 4;
            remaining -= 4;

            // After a trailer only block headers follow; the file-magic stage is not entered
            // again.
            state.u = 2;
            break;
        }
      }

      // Whole blocks that were consumed are passed to vwx.F with offset before the method ends.
      if (offset > 0)
        state.vwx.F(0, offset);
    }



    //overrided functions
    protected override SocketType HI() {
      // Together with Hs and Hc these make the base class open a raw IP socket, so kG receives IP
      // packets with no Ethernet header.
      return SocketType.Raw;
    }

    protected override ProtocolType Hs() {
      return ProtocolType.IP;
    }

    protected override bool Hc() {
      return true;
    }

    /// <summary>
    /// Applies the stored ReceiveAllMode and enables broadcast before the base call. Any exception
    /// from base.o is ignored.
    /// </summary>
    protected override void HP() {
      o(receiveAllMode);
      vzy.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
      try {
        base.o(V());
      }
      catch {
      }
    }

    /// <summary>
    /// Socket data is already an IP packet. There is no capture timestamp, so time 0 is passed;
    /// host and port are not used.
    /// </summary>
    public override void kG(byte[] data, string host, int port) {
      packetData = data;
      ProcessPacket(0);
      packetData = XUD.o;
    }

    /// <summary>
    /// Reads four bytes at index as an IPv4 address, or throws error 650 if they pass the end of
    /// packetData.
    /// </summary>
    private string ReadIPv4Address(int index) {
      if (index + 4 > packetData.Length) {
        throw new XUZ(650, "Can't read packet.");
      }

      IPAddress address = new IPAddress(XUq.C(packetData, index, 4));
      return address.ToString();
    }

    /// <summary>
    /// end is an exclusive index. Values past packetData, or negative ones, throw error 650.
    /// </summary>
    private void CheckPacketLength(int end) {
      if (end < 0 || end > packetData.Length) {
        throw new XUZ(650, "Can't read packet.");
      }
    }

    /// <summary>
    /// Events fire only while an owner exists and wge is null, the same condition ProcessPacket
    /// uses.
    /// </summary>
    private void OnIPAddress(string address) {
      if (owner != null && wge == null) {
        owner.FireIPAddress(address);
      }
    }

    /// <summary>
    /// Decodes the IP header in packetData and fires one IPPacket event. Versions other than 4 and
    /// 6 are dropped with no event and no error.
    /// </summary>
    private void ProcessPacket(long time) {
      if (owner != null && wge == null) {
        int pos = 0;
        CheckPacketLength(1);
        // The version is the high nibble of the first byte.
        int version = packetData[pos] >> 4 & 0x0F;
        if (version == 4) {
          /* IP version must be 4 */
          CheckPacketLength(20);
          // The low nibble counts 32-bit words, so 0x45 gives a 20-byte header.
          int headerLength = (packetData[pos++] & 0x0f) * 4;
          int tos = packetData[pos++];
          int totalLength = packetData[pos++] << 8 | packetData[pos++];
          int id = packetData[pos++] << 8 | packetData[pos++];
          // The top 3 bits of byte 6 are the flags, and the low 13 bits of bytes 6-7 are the
          // fragment offset.
          int flags = ((packetData[pos] >> 5) & 0x07);
          int fragmentOffset = ((packetData[pos++] << 8) | packetData[pos++]) & 0x1fff;
          int ttl = packetData[pos++];
          int protocol = packetData[pos++];
          int checksum = packetData[pos++] << 8 | packetData[pos++];
          string sAddr = ReadIPv4Address(pos);
          string dAddr = ReadIPv4Address(pos + 4);
          // The addresses are read before this check because the 20-byte minimum has already been
          // confirmed.
          if (headerLength < 20 || totalLength < headerLength) {
            throw new XUZ(650, "Can't read packet.");
          }
          CheckPacketLength(totalLength);
          pos = headerLength;
          int sourcePort = 0;
          int destPort = 0;
          // Ports are read only for TCP (6) and UDP (17), from the first 4 bytes after the header;
          // for other protocols they stay 0.
          if (protocol == 6 || protocol == 17) {
            CheckPacketLength(pos + 4);
            sourcePort = packetData[pos++] << 8 | packetData[pos++];
            destPort = packetData[pos++] << 8 | packetData[pos++];
          }
          // The data keeps the transport header and ends at totalLength, so bytes past the IP
          // total length are not included.
          byte[] data = new byte[totalLength - headerLength];
          System.Array.Copy(packetData, headerLength, data, 0, data.Length);

          owner.FireIPPacket(sAddr, sourcePort, dAddr, destPort, version, tos, id, flags, fragmentOffset, ttl, checksum, protocol, data, time);
        } else if (version == 6) {
          /* IP version must be 6 */
          CheckPacketLength(40);
          // Traffic class spans two bytes: the low nibble of byte 0 and the high nibble of byte 1.
          int trafficClass = (packetData[pos++] & 0x0f) << 4 | (packetData[pos] >> 4 & 0x0f);
          long flowLabel = (packetData[pos++] & 0x0f) << 16 | packetData[pos++] << 8 | packetData[pos++];
          int payloadLength = packetData[pos++] << 8 | packetData[pos++];
          int nextHeader = packetData[pos++];
          int hopLimit = packetData[pos++];
          byte[] sAddrB = new byte[16];
          System.Array.Copy(packetData, pos, sAddrB, 0, sAddrB.Length);
          pos += 16;
          IPAddress sAddr = new IPAddress(sAddrB);

          byte[] dAddrB = new byte[16];
          System.Array.Copy(packetData, pos, dAddrB, 0, sAddrB.Length);
          pos += 16;
          IPAddress dAddr = new IPAddress(dAddrB);
          int data_start = pos;
          // The payload starts after the fixed 40-byte header and must fit inside packetData.
          CheckPacketLength(data_start + payloadLength);
          int sourcePort = 0;
          int destPort = 0;
          // Only a TCP or UDP header directly after the fixed header gives ports. With an
          // extension header in between, the ports stay 0.
          if (nextHeader == 6 || nextHeader == 17) {
            CheckPacketLength(pos + 4);
            sourcePort = packetData[pos++] << 8 | packetData[pos++];
            destPort = packetData[pos++] << 8 | packetData[pos++];
          }
          byte[] data = new byte[payloadLength];
          System.Array.Copy(packetData, data_start, data, 0, data.Length);

          // Traffic class goes in the slot used for the IPv4 TOS, and the fields IPv6 lacks are
          // passed as 0.
          owner.FireIPPacket(sAddr.ToString(), sourcePort, dAddr.ToString(), destPort, version, trafficClass, 0, 0, 0, 0, 0, nextHeader, data, time);
        }
      }
    }

    /// <summary>
    /// Unlike OnIPAddress, errors reach the owner whenever one exists, whatever the value of wge.
    /// </summary>
    public override void et(int code, string description) {
      if (owner != null)
        owner.FireError(code, description);
    }

  } // End UZc
}
