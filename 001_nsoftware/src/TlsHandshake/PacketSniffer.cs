/*
 * Captures IP packets and reports them as events from three sources: a raw socket set to receive
 * all traffic, a packet-capture driver that delivers Ethernet frames, or a classic pcap or PcapNG
 * file read in chunks. Frames from the driver and from files pass through ProcessFrameAsync, which
 * rejects non-IP EtherTypes and strips the 14-byte Ethernet header; raw-socket datagrams skip that
 * step. Both paths put the IP bytes in the shared packetData field and call ParseIpPacketAsync,
 * which decodes the IPv4 or IPv6 header and raises FireIPPacket on the event sink. File parsing is
 * a resumable state machine whose progress lives in pcapState, pendingData and a ConfigState, so
 * chunks must be fed in file order. Reset returns all of this state to its start and runs on
 * construction and in PrepareAsync.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

using Common;

namespace TlsHandshake
{
    /// <summary>
    /// Derives from DatagramSocket so the live path reuses its socket handling, overriding the
    /// socket type, the options applied to a new socket and how each datagram is delivered.
    /// </summary>
    class PacketSniffer : DatagramSocket
    {
        /// <summary>
        /// Error codes passed to MailException and to the error event; 118 marks options that only
        /// work on Windows, and the others mark failures while reading or parsing packet data.
        /// </summary>
        const int ErrorUnsupported = 118;
        const int ErrorReadPacket = 650;
        const int ErrorPcapMagic = 651;
        const int ErrorInvalidPacket = 652;
        const int ErrorPcapNg = 653;

        /// <summary>
        /// Control-code parts: SioRcvAll equals IocIn | IocVendor | 1 (0x80000000 | 0x18000000 | 1
        /// = 0x98000001), and SioAddressListQuery equals IocOut | IocWs2 | 0x16 (0x40000000 |
        /// 0x08000000 | 0x16 = 0x48000016).
        /// </summary>
        const uint IocIn = 0x80000000;
        const uint IocVendor = 0x18000000;
        const uint SioRcvAll = 0x98000001;
        const uint IocOut = 0x40000000;
        const uint IocWs2 = 0x08000000;
        const uint SioAddressListQuery = 0x48000016;

        /// <summary>
        /// States of the classic pcap parser in ReadPcapDataAsync: the 24-byte global header is
        /// read once, then record headers and packet data alternate.
        /// </summary>
        const int StateGlobalHeader = 0;
        const int StateRecordHeader = 1;
        const int StatePacketData = 2;
        const int StateDone = 3;

        /// <summary>
        /// Every captured record is handed to ProcessFrameAsync as an Ethernet frame, whatever link
        /// type the file declares.
        /// </summary>
        public const int LinkTypeNull = 0;
        public const int LinkTypeEthernet = 1;
        public const int LinkTypeRaw = 2;
        public const int PcapHeaderLength = 24;
        /// <summary>
        /// Also used as the 16-byte length of a pcap record header and of the fixed SHB body
        /// fields.
        /// </summary>
        public const int IpV6AddressLength = 16;
        /// <summary>
        /// The SHB block type bytes 0A 0D 0D 0A read the same in either byte order, which is why
        /// ReadPcapFileAsync can test for them before the section's byte order is known.
        /// </summary>
        public const int ShbBlockType = 0xa0d0d0a;

        /// <summary>
        /// PcapNG block types matched against the type word in ParsePcapNgAsync; LineFeedByte also
        /// serves there as block type 0x0A.
        /// </summary>
        public const int IdbBlockType = 0x1;
        public const int PacketBlockType = 0x2;
        public const int SimplePacketBlockType = 0x3;
        public const int NameResolutionBlockType = 0x4;
        public const int InterfaceStatisticsBlockType = 0x5;
        public const int EnhancedPacketBlockType = 0x6;
        public const int CustomBlockTypeSeven = 0x7;
        public const int CustomBlockTypeEight = 0x8;
        public const int DecryptionSecretsBlockType = 0x9;
        public const int LineFeedByte = 0xa;
        public const int CustomOptionBlockType = 0x204;
        public const int CustomPacketBlockType = 0x208;

        /// <summary>
        /// Steps of the PcapNG parser, kept in ConfigState.Version: one reads the first block
        /// header and the byte-order magic, two reads later block headers, three reads the fixed
        /// body of a block, four skips options, and five checks the trailing total length.
        /// </summary>
        public const int ProcessStepOne = 1;
        public const int ProcessStepTwo = 2;
        public const int ProcessStepThree = 3;
        public const int ProcessStepFour = 4;
        public const int ProcessStepFive = 5;

        /// <summary>
        /// Receiver of IP, address and error events; it stays null when the owner given to the
        /// constructor is not a CaptureEventSink, and then no events are raised.
        /// </summary>
        private CaptureEventSink eventSink;

        /// <summary>
        /// Captured length of the current pcap record, carried from the record-header state to the
        /// packet-data state, possibly across chunks.
        /// </summary>
        private int packetLength;
        private int pcapState = StateGlobalHeader;
        /// <summary>
        /// Reader for 16-byte record headers; its type is chosen from the byte order of the global
        /// header's magic.
        /// </summary>
        private ByteBuffer2 recordReader;
        /// <summary>
        /// Bytes not yet parsed by ReadPcapDataAsync, kept between file chunks; that method
        /// overwrites it with the unconsumed tail.
        /// </summary>
        private ByteBuffer pendingData;
        /// <summary>
        /// Timestamp of the current pcap record in microseconds, read in the record-header state
        /// and used once the packet data arrives.
        /// </summary>
        private long timestamp;

        /// <summary>
        /// IP packet being decoded; it is set just before ParseIpPacketAsync and set back to Empty
        /// afterwards, so the read helpers check bounds against this one packet.
        /// </summary>
        private byte[] packetData = LicenseChecker.Empty;
        /// <summary>
        /// Stored receive-all value, kept so ApplyOptions can send it to a socket created later.
        /// </summary>
        private int receiveAllMode = 1;
        private CertificateTools.PcapCapture capture = new CertificateTools.PcapCapture();

        /// <summary>
        /// The owner becomes the event sink only when it is a CaptureEventSink; any other object is
        /// ignored.
        /// </summary>
        public PacketSniffer(object owner, object config)
            : base(config)
        {
            if (owner is CaptureEventSink)
            {
                eventSink = (CaptureEventSink)owner;
            }
            Reset();
        }

        /// <summary>
        /// Puts every parse and capture field back to its start, so a new file or capture never
        /// resumes with leftover bytes or a half-read record.
        /// </summary>
        private void Reset()
        {
            packetData = LicenseChecker.Empty;
            receiveAllMode = 1;
            SetTimeout8(1000);
            packetLength = 0;
            pcapState = StateGlobalHeader;
            recordReader = null;
            pendingData = null;
            timestamp = 0;
            capture._udI();
        }

        /// <summary>
        /// Each new operation starts from the global-header state with no leftover bytes.
        /// </summary>
        public override async Task PrepareAsync()
        {
            Reset();
        }

        /// <summary>
        /// Handles the capture options and passes any other key to the base class. For each key,
        /// IsFlag selects a query that returns the current value as text; otherwise the value is
        /// applied and an empty string is returned. The three driver options throw code 118 on
        /// non-Windows platforms before anything else is checked.
        /// </summary>
        protected internal override async Task<string> ProcessOptionAsync(ConfigEntry entry)
        {
            if (entry.KeyEquals("UseWinPcap"))
            {
                if (!LicenseChecker.IsWindowsPlatform())
                {
                    throw new MailException(ErrorUnsupported, "The 'UseWinPcap' is not supported in current platform.");
                }
                if (entry.IsFlag())
                {
                    return capture.IsCapturing.ToString();
                }
                capture.IsCapturing = entry.GetBool();
                return "";
            }
            // ListInterface is query-only; a set request for it falls through to the base class.
            if (entry.KeyEquals("ListInterface") && entry.IsFlag())
            {
                if (!LicenseChecker.IsWindowsPlatform())
                {
                    throw new MailException(ErrorUnsupported, "The 'ListInterface' is not supported in current platform.");
                }
                return capture.GetDeviceListText();
            }
            if (entry.KeyEquals("SelectedInterface"))
            {
                if (!LicenseChecker.IsWindowsPlatform())
                {
                    throw new MailException(ErrorUnsupported, "The 'SelectedInterface' is not supported in current platform.");
                }
                if (entry.IsFlag())
                {
                    return capture.GetTimeout().ToString();
                }
                // The index must be below GetDeviceCount(); with 3 devices, 0 to 2 are accepted
                // and 3 throws.
                if (entry.GetInt() >= capture.GetDeviceCount())
                {
                    throw new MailException(ErrorUnsupported, "Interface number out of range.");
                }
                capture.SetTimeout(entry.GetInt());
                return "";
            }
            // Unlike the driver options, ReceiveAllMode is accepted on every platform here.
            if (entry.KeyEquals("ReceiveAllMode"))
            {
                if (entry.IsFlag())
                {
                    return GetReceiveAllMode().ToString();
                }
                SetReceiveAllMode(entry.GetInt());
                return "";
            }
            return await base.ProcessOptionAsync(entry);
        }

        /// <summary>
        /// During a FireIPPacket callback this returns the bytes of the packet being reported.
        /// </summary>
        internal byte[] GetPacketData()
        {
            return packetData;
        }

        /// <summary>
        /// Read under syncRoot so it pairs with SetReceiveAllMode.
        /// </summary>
        internal int GetReceiveAllMode()
        {
            lock (syncRoot)
            {
                return receiveAllMode;
            }
        }

        /// <summary>
        /// Sends SIO_RCVALL with the mode as a four-byte value when a socket exists; otherwise the
        /// value is only stored, and ApplyOptions sends it once the socket is created. The stored
        /// value changes only after IOControl succeeds, and any failure is rethrown as error 202
        /// carrying the cause's message.
        /// </summary>
        internal void SetReceiveAllMode(int mode)
        {
            lock (syncRoot)
            {
                try
                {
                    if (socket != null)
                    {
                        byte[] by = BitConverter.GetBytes(mode);
                        socket.IOControl(unchecked((int)SioRcvAll), by, LicenseChecker.Empty);
                    }
                    receiveAllMode = mode;
                }
                catch (Exception ce)
                {
                    string dn = "Could not set ReceiveAllMode: " + MailException.GetMessage(ce);
                    throw new MailException(202, dn);
                }
            }
        }

        /// <summary>
        /// In driver mode the driver is started or stopped and each frame it delivers goes to
        /// HandleCapturedFrame; otherwise the base class opens or closes the raw socket.
        /// </summary>
        public override async Task SetActiveAsync(bool active)
        {
            if (capture.IsCapturing)
            {
                capture._TZI(active, new CertificateTools.PcapCapture.PacketHandler(HandleCapturedFrame));
            }
            else
            {
                await base.SetActiveAsync(active);
            }
        }

        /// <summary>
        /// Follows the same switch as SetActiveAsync, so the answer comes from the source actually
        /// in use.
        /// </summary>
        public override bool IsActive()
        {
            if (capture.IsCapturing)
            {
                return capture._N1d();
            }
            return base.IsActive();
        }

        /// <summary>
        /// Raises one IP-address event per address returned by AddressListHelper, in list order,
        /// then calls FinishOperation; with no event sink the events are dropped but the operation
        /// still finishes.
        /// </summary>
        public async Task ResolveAddressesAsync()
        {
            ArrayList addresses = AddressListHelper.GetLocalAddresses(useIPv6);
            for (int i = 0; i < addresses.Count; i++)
            {
                await NotifyIPAddressAsync(addresses[i].ToString(), GetCancellationToken());
            }
            FinishOperation();
        }

        /// <summary>
        /// Reads a capture file in 10000-byte chunks and feeds each chunk, in order, to a resumable
        /// parser that keeps any incomplete block for the next chunk. The first chunk picks the
        /// format: a leading SHB block type means PcapNG, and anything else is treated as classic
        /// pcap and checked by its magic.
        /// </summary>
        public async Task ReadPcapFileAsync(string fileName)
        {
            ReadAheadStream stream = null;
            try
            {
                stream = new ReadAheadStream(StreamAdapter.GetStream(new FileReadAdapter(fileName)));
                // Fresh leftover buffer and state, so a new file never resumes a previous file's
                // half-read record.
                pendingData = new ByteBuffer();
                pcapState = StateGlobalHeader;
                byte[] buffer = new byte[10000];
                int count = 0;
                // If this first read returns 0 bytes, the classic branch sees fewer than 24 bytes
                // and returns without events or errors.
                count = stream.Read(buffer, 0, buffer.Length);
                if (count >= 4 && ByteBuffer.ArrayEquals(StringUtil.SubArray(buffer, 0, 4), new byte[] { LineFeedByte, 13, 13, LineFeedByte }))
                {
                    // A new ConfigState per file holds the PcapNG parser's step and block lengths
                    // between chunks.
                    ConfigState state = new ConfigState();
                    do
                    {
                        // New bytes are appended after whatever the parser left unconsumed in
                        // Source.
                        state.Source.Append(buffer, 0, count);
                        await ParsePcapNgAsync(state);
                    }
                    while ((count = stream.Read(buffer, 0, buffer.Length)) > 0);
                    state = null;
                }
                else
                {
                    do
                    {
                        pendingData.AppendRange(buffer, 0, count);
                        await ReadPcapDataAsync(pendingData);
                    }
                    while ((count = stream.Read(buffer, 0, buffer.Length)) > 0);
                }
                buffer = null;
            }
            catch (IOException ex)
            {
                // Only IOException is wrapped, as error 303 naming the file; a MailException from
                // parsing passes through unchanged.
                throw new MailException(ex, 303, "Failed to read pcap file \"" + fileName + "\": " + MailException.GetMessage(ex));
            }
            finally
            {
                // Close failures are swallowed so they cannot replace the result or an exception
                // already in flight.
                if (stream != null)
                {
                    try
                    {
                        stream.Close();
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Consumes as many complete pieces as the buffer holds, moving through the states, and
        /// returns when the next piece is incomplete. Example: after the 24-byte global header, a
        /// chunk holding a 16-byte record header and 30 of 60 packet bytes leaves pcapState at
        /// StatePacketData, with packetLength 60 and those 30 bytes saved for the next call.
        /// </summary>
        private async Task ReadPcapDataAsync(ByteBuffer data)
        {
            int offset = 0;
            int remaining = data.GetLength();
            while (true)
            {
                switch (pcapState)
                {
                    case StateGlobalHeader:
                        {
                            // The global header is never split: its bytes stay in pendingData,
                            // which the caller keeps appending to, until all 24 are present.
                            if (remaining < PcapHeaderLength)
                            {
                                return;
                            }
                            // The byte order of the magic decides which reader type decodes the
                            // record headers.
                            byte[] magic = data.GetRange(offset, offset + 4);
                            if (ByteBuffer.ArrayEquals(magic, new byte[] { 0xd4, 0xc3, 0xb2, 0xa1 }))
                            {
                                recordReader = new DefaultConfigSource();
                            }
                            else if (ByteBuffer.ArrayEquals(magic, new byte[] { 0xa1, 0xb2, 0xc3, 0xd4 }))
                            {
                                recordReader = new ByteBuffer2();
                            }
                            else
                            {
                                throw new MailException(ErrorPcapMagic, "Invalid magic number : 0x" + BitConverter.ToString(magic).Replace("-", string.Empty) + " find in Pcap data.");
                            }
                            offset += PcapHeaderLength;
                            remaining -= PcapHeaderLength;
                            pcapState = StateRecordHeader;
                            break;
                        }
                    case StateRecordHeader:
                        {
                            // Saves the unconsumed tail as the new pendingData so the next chunk
                            // is appended to it.
                            if (remaining < IpV6AddressLength)
                            {
                                pendingData.SetAllContent(data.GetRange(offset, offset + remaining));
                                return;
                            }
                            recordReader.SetData(data.GetRange(offset, offset + IpV6AddressLength));
                            recordReader.Rewind();
                            // A record header holds seconds, microseconds, captured length and
                            // original length, four 4-byte fields. The time becomes microseconds,
                            // e.g. 2 s and 500 µs give 2000500.
                            long seconds = recordReader.ReadNumber(4);
                            long microseconds = recordReader.ReadNumber(4);
                            timestamp = seconds * 1000000 + microseconds;
                            // Moves to byte 8, the captured length; the original length at byte 12
                            // is not read.
                            recordReader.Seek(8);
                            packetLength = recordReader.ReadInt32();
                            offset += IpV6AddressLength;
                            remaining -= IpV6AddressLength;
                            pcapState = StatePacketData;
                            break;
                        }
                    case StatePacketData:
                        {
                            // packetLength is the captured length, so the whole record must be
                            // present before the frame is processed.
                            if (remaining < packetLength)
                            {
                                pendingData.SetAllContent(data.GetRange(offset, offset + remaining));
                                return;
                            }
                            // The frame is read straight from the buffer at its offset, without a
                            // copy, before the parser moves to the next record header.
                            await ProcessFrameAsync(data.GetBuffer(), offset, packetLength, timestamp);
                            offset += packetLength;
                            remaining -= packetLength;
                            pcapState = StateRecordHeader;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Accepts only Ethernet frames carrying IPv4 or IPv6, strips the 14-byte header (two
        /// 6-byte MAC addresses, then the 2-byte EtherType at offset 12) and parses the rest. Any
        /// other frame raises an error event with code 652 and is dropped, and later frames are
        /// still processed.
        /// </summary>
        private async Task ProcessFrameAsync(byte[] frame, int offset, int length, long time)
        {
            byte[] etherType = StringUtil.SubArray(frame, offset + 12, 2);
            string description = DescribeEtherType(etherType);
            if (description != null)
            {
                // A value of 1500 or less is an IEEE 802.3 length rather than an EtherType, so the
                // first two payload bytes tell the frame kind: FF FF, AA AA or anything else.
                // DescribeEtherType reports such values as Unknown, which is why they reach this
                // branch.
                if (StringUtil.ToLong(etherType, 0, 2) <= 1500)
                {
                    byte[] header = StringUtil.SubArray(frame, offset + 14, 2);
                    if (ByteBuffer.ArrayEquals(header, new byte[] { 0xFF, 0xFF }))
                    {
                        await RaiseErrorAsync(ErrorInvalidPacket, "Invalid IP packet: Novell raw IEEE 802.3.", GetCancellationToken());
                        return;
                    }
                    else if (ByteBuffer.ArrayEquals(header, new byte[] { 0xAA, 0xAA }))
                    {
                        await RaiseErrorAsync(ErrorInvalidPacket, "Invalid IP packet: IEEE 802.2 SNAP.", GetCancellationToken());
                        return;
                    }
                    else
                    {
                        await RaiseErrorAsync(ErrorInvalidPacket, "Invalid IP packet: IEEE 802.2 LLC.", GetCancellationToken());
                        return;
                    }
                }
                await RaiseErrorAsync(ErrorInvalidPacket, "Invalid IP packet: " + description + ".", GetCancellationToken());
                return;
            }
            // The copy leaves out the Ethernet header; length is the captured length, so a 74-byte
            // frame gives a 60-byte IP packet.
            packetData = StringUtil.SubArray(frame, offset + 14, length - 14);
            await ParseIpPacketAsync(time, GetCancellationToken());
            // Cleared after parsing so no later read sees a stale packet.
            packetData = LicenseChecker.Empty;
        }

        /// <summary>
        /// Returns null for the two EtherTypes that carry IP, 0x0800 for IPv4 and 0x86DD for IPv6,
        /// and a readable name for every other value, so a non-null result means the frame is
        /// rejected. Values not listed get their hex digits followed by Unknown, e.g. bytes 12 34
        /// give (0x1234)Unknown.
        /// </summary>
        private string DescribeEtherType(byte[] e)
        {
            if (e[0] == 0x08 && e[1] == 0x00)
            {
                return null;
            }
            if (e[0] == 0x08 && e[1] == 0x06)
            {
                return "(0x0806)Address Resolution Protocol (ARP)";
            }
            else if (e[0] == 0x08 && e[1] == 0x42)
            {
                return "(0x0842)Wake-on-LAN";
            }
            else if (e[0] == 0x22 && e[1] == 0xF3)
            {
                return "(0x22F3)IETF TRILL Protocol";
            }
            else if (e[0] == 0x60 && e[1] == 0x03)
            {
                return "(0x6003)DECnet Phase IV";
            }
            else if (e[0] == 0x80 && e[1] == 0x35)
            {
                return "(0x8035)Reverse Address Resolution Protocol";
            }
            else if (e[0] == 0x80 && e[1] == 0x9B)
            {
                return "(0x809B)AppleTalk (Ethertalk)";
            }
            else if (e[0] == 0x80 && e[1] == 0xF3)
            {
                return "(0x80F3)AppleTalk Address Resolution Protocol (AARP)";
            }
            else if (e[0] == 0x81 && e[1] == 0x00)
            {
                return "(0x8100)VLAN-tagged frame (IEEE 802.1Q) and Shortest Path Bridging IEEE 802.1aq";
            }
            else if (e[0] == 0x81 && e[1] == 0x37)
            {
                return "(0x8137)IPX";
            }
            else if (e[0] == 0x82 && e[1] == 0x04)
            {
                return "(0x8204)QNX Qnet";
            }
            else if (e[0] == 0x86 && e[1] == 0xDD)
            {
                return null;
            }
            else if (e[0] == 0x88 && e[1] == 0x08)
            {
                return "(0x8808)Ethernet flow control";
            }
            else if (e[0] == 0x88 && e[1] == 0x19)
            {
                return "(0x8819)CobraNet";
            }
            else if (e[0] == 0x88 && e[1] == 0x47)
            {
                return "(0x8847)MPLS unicast";
            }
            else if (e[0] == 0x88 && e[1] == 0x48)
            {
                return "(0x8848)MPLS multicast";
            }
            else if (e[0] == 0x88 && e[1] == 0x63)
            {
                return "(0x8863)PPPoE Discovery Stage";
            }
            else if (e[0] == 0x88 && e[1] == 0x64)
            {
                return "(0x8864)PPPoE Session Stage";
            }
            else if (e[0] == 0x88 && e[1] == 0x70)
            {
                return "(0x8870)Jumbo Frames (proposed)";
            }
            else if (e[0] == 0x88 && e[1] == 0x7B)
            {
                return "(0x887B)HomePlug 1.0 MME";
            }
            else if (e[0] == 0x88 && e[1] == 0x8E)
            {
                return "(0x888E)EAP over LAN (IEEE 802.1X)";
            }
            else if (e[0] == 0x88 && e[1] == 0x92)
            {
                return "(0x8892)PROFINET Protocol";
            }
            else if (e[0] == 0x88 && e[1] == 0x9A)
            {
                return "(0x889A)HyperSCSI (SCSI over Ethernet)";
            }
            else if (e[0] == 0x88 && e[1] == 0xA2)
            {
                return "(0x88A2)ATA over Ethernet";
            }
            else if (e[0] == 0x88 && e[1] == 0xA4)
            {
                return "(0x88A4)EtherCAT Protocol";
            }
            else if (e[0] == 0x88 && e[1] == 0xA8)
            {
                return "(0x88A8)Provider Bridging (IEEE 802.1ad) & Shortest Path Bridging IEEE 802.1aq";
            }
            else if (e[0] == 0x88 && e[1] == 0xAB)
            {
                return "(0x88AB)Ethernet Powerlink";
            }
            else if (e[0] == 0x88 && e[1] == 0xCC)
            {
                return "(0x88CC)Link Layer Discovery Protocol (LLDP)";
            }
            else if (e[0] == 0x88 && e[1] == 0xCD)
            {
                return "(0x88CD)SERCOS III";
            }
            else if (e[0] == 0x88 && e[1] == 0xE1)
            {
                return "(0x88E1)HomePlug AV MME";
            }
            else if (e[0] == 0x88 && e[1] == 0xE3)
            {
                return "(0x88E3)Media Redundancy Protocol (IEC62439-2)";
            }
            else if (e[0] == 0x88 && e[1] == 0xE5)
            {
                return "(0x88E5)MAC security (IEEE 802.1AE)";
            }
            else if (e[0] == 0x88 && e[1] == 0xE7)
            {
                return "(0x88E7)Provider Backbone Bridges (PBB) (IEEE 802.1ah)";
            }
            else if (e[0] == 0x88 && e[1] == 0xF7)
            {
                return "(0x88F7)Precision Time Protocol (PTP) over Ethernet (IEEE 1588)";
            }
            else if (e[0] == 0x88 && e[1] == 0xFB)
            {
                return "(0x88FB)Parallel Redundancy Protocol (PRP)";
            }
            else if (e[0] == 0x89 && e[1] == 0x02)
            {
                return "(0x8902)IEEE 802.1ag Connectivity Fault Management (CFM) Protocol / ITU-T Recommendation Y.1731 (OAM)";
            }
            else if (e[0] == 0x89 && e[1] == 0x06)
            {
                return "(0x8906)Fibre Channel over Ethernet (FCoE)";
            }
            else if (e[0] == 0x89 && e[1] == 0x14)
            {
                return "(0x8914)FCoE Initialization Protocol";
            }
            else if (e[0] == 0x89 && e[1] == 0x15)
            {
                return "(0x8915)RDMA over Converged Ethernet (RoCE)";
            }
            else if (e[0] == 0x89 && e[1] == 0x1D)
            {
                return "(0x891D)TTEthernet Protocol Control Frame (TTE)";
            }
            else if (e[0] == 0x89 && e[1] == 0x2F)
            {
                return "(0x892F)High-availability Seamless Redundancy (HSR)";
            }
            else if (e[0] == 0x90 && e[1] == 0x00)
            {
                return "(0x9000)Ethernet Configuration Testing Protocol";
            }
            return "(0x" + BitConverter.ToString(e).Replace("-", string.Empty) + ")Unknown";
        }

        /// <summary>
        /// Resumable PcapNG parser: each step consumes one fixed-size piece from Source, and when a
        /// piece is not fully present it removes the consumed bytes and returns so the next chunk
        /// can be appended. ConfigState carries progress between calls: Width holds the block type,
        /// Height the total block length rounded up to a multiple of 4, Depth the option bytes
        /// still to skip, Offset the body bytes of a block already passed, and Limit the snapshot
        /// length.
        /// </summary>
        private async Task ParsePcapNgAsync(ConfigState e)
        {
            int offset = 0;
            int remaining = e.Source.GetCount();
            int length;
            while (remaining > 0)
            {
                switch (e.Version)
                {
                    // First block only: it needs the 8-byte header plus the 4-byte byte-order
                    // magic after it. Bytes 1A 2B 3C 4D switch Source to a ByteBuffer2 copy of the
                    // data, 4D 3C 2B 1A keep the current reader, and anything else is an error.
                    // Only this step sets IsReady, which step three requires.
                    case ProcessStepOne:
                        {
                            if (remaining < 12)
                            {
                                return;
                            }
                            byte[] magic = e.Source.GetBytes(offset + 8, 4);
                            if (ByteBuffer.ArrayEquals(magic, new byte[] { 0x1a, 0x2b, 0x3c, 0x4d }))
                            {
                                e.Source = new ByteBuffer2(e.Source.ToArray());
                            }
                            else if (!ByteBuffer.ArrayEquals(magic, new byte[] { 0x4d, 0x3c, 0x2b, 0x1a }))
                            {
                                throw new MailException(ErrorPcapNg, "Invalid magic number : 0x" + BitConverter.ToString(magic).Replace("-", string.Empty) + " find in PcapNG data.");
                            }
                            e.Source.Seek(offset);
                            e.Width = e.Source.ReadInt32();
                            e.Height = e.Source.ReadInt32();
                            // Rounded up to a multiple of 4, e.g. 30 becomes 32, so later
                            // arithmetic works in padded lengths and the trailer check compares
                            // against the same value.
                            e.Height = (e.Height + 3) / 4 * 4;
                            // Only the type and length are consumed; the magic is read again as
                            // part of the SHB body.
                            offset += 8;
                            remaining -= 8;
                            e.Version = ProcessStepThree;
                            e.IsReady = true;
                            break;
                        }
                    // Header of any later block: a 4-byte type and a 4-byte total length.
                    case ProcessStepTwo:
                        {
                            if (remaining < 8)
                            {
                                e.Source.RemoveRange(0, offset);
                                return;
                            }
                            e.Source.Seek(offset);
                            e.Width = e.Source.ReadInt32();
                            e.Height = e.Source.ReadInt32();
                            e.Height = (e.Height + 3) / 4 * 4;
                            offset += 8;
                            remaining -= 8;
                            e.Version = ProcessStepThree;
                            break;
                        }
                    // Fixed part of a block body, chosen by the type in Width. The 12 subtracted
                    // in the Depth formulas below is the header's 8 bytes plus the 4-byte trailing
                    // length.
                    case ProcessStepThree:
                        {
                            if (!e.IsReady)
                            {
                                throw new MailException(ErrorPcapNg, "First block must be SHB.");
                            }
                            switch (e.Width)
                            {
                                case IdbBlockType:
                                    {
                                        // An IDB needs 12 bytes of framing plus its 8 fixed bytes.
                                        if (e.Height < 20)
                                        {
                                            throw new MailException(ErrorPcapNg, "Invalid IDB.");
                                        }
                                        if (remaining < 8)
                                        {
                                            e.Source.RemoveRange(0, offset);
                                            return;
                                        }
                                        e.Source.Seek(offset + 4);
                                        // Limit is read only while it is still 0, so the first IDB
                                        // with a non-zero snapshot length fixes it for all later
                                        // simple packet blocks.
                                        if (e.Limit == 0)
                                        {
                                            e.Limit = e.Source.ReadInt32();
                                        }
                                        offset += 8;
                                        remaining -= 8;
                                        // Depth is the options area, e.g. a 32-byte block gives 32
                                        // − 12 − 8 = 12 option bytes.
                                        e.Depth = e.Height - 12 - 8;
                                        e.Version = ProcessStepFour;
                                        break;
                                    }
                                // A simple packet block holds a 4-byte original length and then
                                // the packet, with no timestamp, so the frame time is 0. The
                                // packet is capped at Limit and padded to 4: length 70 with Limit
                                // 65535 gives 70 captured bytes, 72 padded, and 76 bytes consumed.
                                case SimplePacketBlockType:
                                    {
                                        if (remaining < 4)
                                        {
                                            e.Source.RemoveRange(0, offset);
                                            return;
                                        }
                                        e.Source.Seek(offset);
                                        length = e.Source.ReadInt32();
                                        int captured = length < e.Limit ? length : e.Limit;
                                        length = (captured + 3) / 4 * 4;
                                        if (remaining < 4 + length)
                                        {
                                            e.Source.RemoveRange(0, offset);
                                            return;
                                        }
                                        await ProcessFrameAsync(e.Source.GetBuffer(), offset + 4, captured, 0);
                                        offset += 4 + length;
                                        remaining -= 4 + length;
                                        // Simple packet blocks have no options, so parsing goes
                                        // straight to the trailer.
                                        e.Depth = 0;
                                        e.Version = ProcessStepFive;
                                        break;
                                    }
                                // Both layouts have 20 fixed bytes, with the timestamp at offsets
                                // 4 and 8 and the captured length at 12, so one branch reads both.
                                // The whole padded packet must be present before the frame is
                                // processed.
                                case PacketBlockType:
                                case EnhancedPacketBlockType:
                                    {
                                        if (remaining < 20)
                                        {
                                            e.Source.RemoveRange(0, offset);
                                            return;
                                        }
                                        e.Source.Seek(offset + 12);
                                        int captured = e.Source.ReadInt32();
                                        length = (captured + 3) / 4 * 4;
                                        if (remaining < 20 + length)
                                        {
                                            e.Source.RemoveRange(0, offset);
                                            return;
                                        }
                                        e.Source.Seek(offset + 4);
                                        // The two 32-bit halves form one 64-bit timestamp, e.g.
                                        // high 1 and low 5 give 4294967301; it is passed on
                                        // without conversion to any unit.
                                        long high = e.Source.ReadNumber(4) & 0xFFFFFFFFL;
                                        long low = e.Source.ReadNumber(4) & 0xFFFFFFFFL;
                                        long time = high << 32 | low;
                                        await ProcessFrameAsync(e.Source.GetBuffer(), offset + 20, captured, time);
                                        offset += length + 20;
                                        remaining -= length + 20;
                                        // What is left after the framing, the fixed fields and the
                                        // padded packet is the options area.
                                        e.Depth = e.Height - 12 - (length + 20);
                                        e.Version = ProcessStepFour;
                                        break;
                                    }
                                // Name resolution records are read one per pass: a 2-byte type, a
                                // 2-byte length and a value padded to 4. Offset sums the record
                                // bytes seen so far, and the record with type 0 and length 0 ends
                                // the list; Depth then becomes the bytes left for options, e.g.
                                // total 40 with 12 bytes of records before the end record gives 40
                                // − 16 − 12 = 12.
                                case NameResolutionBlockType:
                                    {
                                        if (remaining < 4)
                                        {
                                            e.Source.RemoveRange(0, offset);
                                            return;
                                        }
                                        e.Source.Seek(offset);
                                        int recordType = e.Source.ReadInt16();
                                        int recordLength = e.Source.ReadInt16();
                                        recordLength = (recordLength + 3) / 4 * 4;
                                        if (remaining < 4 + recordLength)
                                        {
                                            e.Source.RemoveRange(0, offset);
                                            return;
                                        }
                                        offset += 4 + recordLength;
                                        remaining -= 4 + recordLength;
                                        if (recordType == 0 && recordLength == 0)
                                        {
                                            e.Depth = e.Height - (e.Offset + 4) - 12;
                                            e.Offset = 0;
                                            e.Version = ProcessStepFour;
                                            break;
                                        }
                                        e.Offset += 4 + recordLength;
                                        // Stays in step three so the next record of the same block
                                        // is read.
                                        e.Version = ProcessStepThree;
                                        break;
                                    }
                                // Interface statistics have 12 fixed bytes: the interface id and
                                // the two timestamp halves.
                                case InterfaceStatisticsBlockType:
                                    {
                                        if (remaining < 12)
                                        {
                                            e.Source.RemoveRange(0, offset);
                                            return;
                                        }
                                        offset += 12;
                                        remaining -= 12;
                                        e.Depth = e.Height - 12 - 12;
                                        e.Version = ProcessStepFour;
                                        break;
                                    }
                                // Types 7, 8 and unlisted types take the same skip-whole-body path
                                // as the decryption secrets block.
                                case CustomBlockTypeSeven:
                                case CustomBlockTypeEight:
                                default:
                                    {
                                        goto case DecryptionSecretsBlockType;
                                    }
                                // Block type 0x0A: its 8 fixed bytes are read first, and their
                                // second word is a length whose padded size, together with those 8
                                // bytes, is left out of Depth; the data after the fixed part is
                                // then skipped up to the options. Example: total 48 and length 10
                                // give Depth 48 − 12 − (8 + 12) = 16, and 12 bytes are skipped.
                                // Offset lets the skip resume in a later chunk.
                                case LineFeedByte:
                                    {
                                        if (e.Offset == 0)
                                        {
                                            if (remaining < 8)
                                            {
                                                e.Source.RemoveRange(0, offset);
                                                return;
                                            }
                                            e.Offset += 8;
                                            e.Source.Seek(offset + 4);
                                            e.Depth = e.Height - 12 - (8 + (e.Source.ReadInt32() + 3) / 4 * 4);
                                            offset += 8;
                                            remaining -= 8;
                                        }
                                        int rest = e.Height - 12 - e.Depth - e.Offset;
                                        // Strictly greater: when the chunk ends exactly at the
                                        // boundary, the bytes are counted in Offset and the step
                                        // changes on the next call, with rest 0.
                                        if (remaining > rest)
                                        {
                                            offset += rest;
                                            remaining -= rest;
                                            e.Version = ProcessStepFour;
                                            e.Offset = 0;
                                            break;
                                        }
                                        e.Offset += remaining;
                                        // Every byte in Source has now been consumed or counted in
                                        // Offset, so the buffer is emptied rather than trimmed.
                                        e.Source.Clear();
                                        return;
                                    }
                                case DecryptionSecretsBlockType:
                                case CustomOptionBlockType:
                                    {
                                        // These blocks are skipped whole, options included,
                                        // straight to the trailer; rest is the body size minus
                                        // what earlier chunks already passed, e.g. total 64 with
                                        // 20 bytes passed leaves 64 − 12 − 20 = 32.
                                        int rest = e.Height - 12 - e.Offset;
                                        if (remaining > rest)
                                        {
                                            offset += rest;
                                            remaining -= rest;
                                            e.Version = ProcessStepFive;
                                            e.Offset = 0;
                                            break;
                                        }
                                        e.Offset += remaining;
                                        e.Source.Clear();
                                        return;
                                    }
                                // SHB body: byte-order magic, major and minor version, then an
                                // 8-byte section length, 16 bytes in all; only version 1.0 is
                                // accepted, so 1.1 or 2.0 throw.
                                case ShbBlockType:
                                    {
                                        if (remaining < IpV6AddressLength)
                                        {
                                            e.Source.RemoveRange(0, offset);
                                            return;
                                        }
                                        e.Source.Seek(offset + 4);
                                        int major = e.Source.ReadInt16();
                                        int minor = e.Source.ReadInt16();
                                        if (major != 1 || minor > 0)
                                        {
                                            throw new MailException(ErrorPcapNg, string.Format("Unsupported SHB version {0}.{1}.", major, minor));
                                        }
                                        offset += IpV6AddressLength;
                                        remaining -= IpV6AddressLength;
                                        e.Depth = e.Height - 12 - IpV6AddressLength;
                                        e.Version = ProcessStepFour;
                                        break;
                                    }
                            }
                            break;
                        }
                    // Skips options one at a time: a 2-byte code (ignored), a 2-byte length and a
                    // value padded to 4, so an option of length 5 takes 4 + 8 = 12 bytes. An
                    // option split across chunks waits for the next chunk, and a Depth of 0 or
                    // less goes straight to the trailer.
                    case ProcessStepFour:
                        {
                            while (e.Depth > 0)
                            {
                                if (remaining < 4)
                                {
                                    e.Source.RemoveRange(0, offset);
                                    return;
                                }
                                e.Source.Seek(offset);
                                e.Source.ReadInt16();
                                int optionLength = e.Source.ReadInt16();
                                optionLength = (optionLength + 3) / 4 * 4;
                                if (remaining < 4 + optionLength)
                                {
                                    e.Source.RemoveRange(0, offset);
                                    return;
                                }
                                offset += optionLength + 4;
                                remaining -= optionLength + 4;
                                e.Depth -= optionLength + 4;
                            }
                            e.Version = ProcessStepFive;
                            break;
                        }
                    // The trailing length must equal the rounded header length; then the next
                    // block header is read.
                    case ProcessStepFive:
                        {
                            if (remaining < 4)
                            {
                                e.Source.RemoveRange(0, offset);
                                return;
                            }
                            e.Source.Seek(offset);
                            if (e.Source.ReadInt32() != e.Height)
                            {
                                throw new MailException(ErrorPcapNg, "Total block lengths not match.");
                            }
                            offset += 4;
                            remaining -= 4;
                            e.Version = ProcessStepTwo;
                            break;
                        }
                }
            }
            // Drops the consumed bytes when the loop ends, so Source holds only unparsed data for
            // the next chunk.
            if (offset > 0)
            {
                e.Source.RemoveRange(0, offset);
            }
        }

        protected override SocketType GetSocketType()
        {
            return SocketType.Raw;
        }

        protected override ProtocolType GetProtocolType()
        {
            return ProtocolType.Unspecified;
        }

        protected override bool ShouldUseLinkLocal()
        {
            return true;
        }

        /// <summary>
        /// Runs once the socket exists: sends the stored receive-all mode, turns on broadcast, and
        /// reapplies the input buffer size, ignoring any failure of that last step.
        /// </summary>
        protected override void ApplyOptions()
        {
            SetReceiveAllMode(receiveAllMode);
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
            try
            {
                SetInBufferSize(GetInBufferSize());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Raw-socket datagrams are parsed from their first byte as an IP header, with no Ethernet
        /// header to strip and a time of 0.
        /// </summary>
        public override async Task OnDatagramReceivedAsync(byte[] data, string address, int port, CancellationToken token)
        {
            packetData = data;
            await ParseIpPacketAsync(0, token);
            packetData = LicenseChecker.Empty;
        }

        /// <summary>
        /// Reads a big-endian 16-bit value by placing the two bytes at the low end of a 4-byte
        /// array; bytes 01 BB give 0x000001BB, which NetworkToHostOrder turns into 443 on either
        /// host byte order.
        /// </summary>
        private int ReadShort(int position)
        {
            if (position + 2 > packetData.Length)
            {
                throw new MailException(ErrorReadPacket, "Can't read packet.");
            }
            byte[] value = new byte[4];
            Array.Copy((System.Array)packetData, position, (System.Array)value, 2, 2);
            return IPAddress.NetworkToHostOrder(BitConverter.ToInt32(value, 0));
        }

        /// <summary>
        /// Throws error 650 when the range leaves packetData; a negative count, such as an IPv4
        /// total length below its header length, fails the same way.
        /// </summary>
        private void EnsureAvailable(int position, int count)
        {
            if (position < 0 || count < 0 || position + count > packetData.Length)
            {
                throw new MailException(ErrorReadPacket, "Can't read packet.");
            }
        }

        /// <summary>
        /// Formats the four bytes at position as a dotted IPv4 address after a bounds check.
        /// </summary>
        private string ReadIPv4Address(int position)
        {
            if (position + 4 > packetData.Length)
            {
                throw new MailException(ErrorReadPacket, "Can't read packet.");
            }
            return new IPAddress(StringUtil.SubArray(packetData, position, 4)).ToString();
        }

        /// <summary>
        /// Events are raised only when a sink exists and eventTarget is null.
        /// </summary>
        private async Task NotifyIPAddressAsync(string address, CancellationToken token)
        {
            if (eventSink != null && eventTarget == null)
            {
                await eventSink.FireIPAddress(address, token);
            }
        }

        /// <summary>
        /// Decodes the IP header in packetData and raises one packet event; with no sink, or with
        /// eventTarget set, the packet is ignored without parsing. The version nibble of the first
        /// byte picks IPv4 or IPv6, and other versions are dropped with no event.
        /// </summary>
        private async Task ParseIpPacketAsync(long time, CancellationToken token)
        {
            if (eventSink != null && eventTarget == null)
            {
                int pos = 0;
                EnsureAvailable(pos, 1);
                int ipVersion = packetData[pos] >> 4 & 0x0F;
                if (ipVersion == 4)
                {
                    EnsureAvailable(pos, 20);
                    // Header length is the low nibble counted in 4-byte words, e.g. 0x45 gives 5 ×
                    // 4 = 20.
                    int headerLength = (packetData[pos++] & 0x0F) * 4;
                    int typeOfService = packetData[pos++];
                    int totalLength = packetData[pos++] << 8 | packetData[pos++];
                    int identification = packetData[pos++] << 8 | packetData[pos++];
                    // Flags are the top 3 bits of byte 6, and the fragment offset is the low 13
                    // bits of bytes 6 and 7.
                    int flags = packetData[pos] >> 5;
                    int fragmentOffset = (packetData[pos++] << 8 | packetData[pos++]) & 0x1FFF;
                    int timeToLive = packetData[pos++];
                    int protocol = packetData[pos++];
                    int checksum = packetData[pos++] << 8 | packetData[pos++];
                    string sourceAddress = ReadIPv4Address(pos);
                    string destAddress = ReadIPv4Address(pos + 4);
                    // IPv4 options are skipped by jumping to the header length.
                    pos = headerLength;
                    int sourcePort = 0;
                    int destPort = 0;
                    // Ports are read only for TCP (6) and UDP (17); other protocols report 0 for
                    // both.
                    if (protocol == 6 || protocol == 17)
                    {
                        EnsureAvailable(pos, 4);
                        sourcePort = packetData[pos++] << 8 | packetData[pos++];
                        destPort = packetData[pos++] << 8 | packetData[pos++];
                    }
                    // The payload starts after the IP header, so it still includes the TCP or UDP
                    // header whose ports were read; bytes past totalLength, such as Ethernet
                    // padding, are left out.
                    EnsureAvailable(headerLength, totalLength - headerLength);
                    byte[] payload = new byte[totalLength - headerLength];
                    Array.Copy((System.Array)packetData, headerLength, (System.Array)payload, 0, payload.Length);
                    await eventSink.FireIPPacket(sourceAddress, sourcePort, destAddress, destPort, ipVersion, typeOfService, identification, flags, fragmentOffset, timeToLive, checksum, protocol, payload, time, token);
                }
                else if (ipVersion == 6)
                {
                    // The fixed IPv6 header is 8 bytes plus two 16-byte addresses, 40 in all.
                    EnsureAvailable(pos, 8 + 2 * IpV6AddressLength);
                    // Traffic class spans the low nibble of byte 0 and the high nibble of byte 1,
                    // e.g. 0x6A 0xB0 gives 0xAB; pos then skips the rest of byte 1 and the flow
                    // label.
                    int trafficClass = (packetData[pos++] & 0x0F) << 4 | packetData[pos] >> 4 & 0x0F;
                    pos += 3;
                    int payloadLength = packetData[pos++] << 8 | packetData[pos++];
                    int nextHeader = packetData[pos++];
                    // Skips the hop limit byte.
                    pos++;
                    byte[] sourceBytes = new byte[IpV6AddressLength];
                    Array.Copy((System.Array)packetData, pos, (System.Array)sourceBytes, 0, sourceBytes.Length);
                    pos += IpV6AddressLength;
                    IPAddress sourceAddress = new IPAddress(sourceBytes);
                    byte[] destBytes = new byte[IpV6AddressLength];
                    Array.Copy((System.Array)packetData, pos, (System.Array)destBytes, 0, sourceBytes.Length);
                    pos += IpV6AddressLength;
                    IPAddress destAddress = new IPAddress(destBytes);
                    int payloadStart = pos;
                    int sourcePort = 0;
                    int destPort = 0;
                    // Ports come only from a TCP or UDP header directly after the fixed header;
                    // extension headers are not followed, so the ports stay 0 when one is present.
                    if (nextHeader == 6 || nextHeader == 17)
                    {
                        EnsureAvailable(pos, 4);
                        sourcePort = packetData[pos++] << 8 | packetData[pos++];
                        destPort = packetData[pos++] << 8 | packetData[pos++];
                    }
                    // The payload length counts everything after the 40-byte header.
                    EnsureAvailable(payloadStart, payloadLength);
                    byte[] payload = new byte[payloadLength];
                    Array.Copy((System.Array)packetData, payloadStart, (System.Array)payload, 0, payload.Length);
                    // Fields with no IPv6 counterpart are reported as 0, and the traffic class
                    // goes in the type-of-service slot.
                    await eventSink.FireIPPacket(sourceAddress.ToString(), sourcePort, destAddress.ToString(), destPort, ipVersion, trafficClass, 0, 0, 0, 0, 0, nextHeader, payload, time, token);
                }
            }
        }

        /// <summary>
        /// Errors go to the sink as events instead of being thrown; with no sink they are dropped.
        /// </summary>
        public override async Task RaiseErrorAsync(int code, string message, CancellationToken token)
        {
            if (eventSink != null)
            {
                await eventSink.FireError(code, message, token);
            }
        }

        /// <summary>
        /// Bridges the driver's synchronous callback to ProcessFrameAsync by waiting for it to
        /// finish before returning.
        /// </summary>
        private void HandleCapturedFrame(byte[] frame, int offset, int length, long time)
        {
            SyncExtensions.WaitSync(ProcessFrameAsync(frame, offset, length, time));
        }
    }
}
