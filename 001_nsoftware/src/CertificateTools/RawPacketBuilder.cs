namespace CertificateTools {
    using System;

    // A buffer stores the data of packets being processed and a structure stores the header information
    // being processed.

    internal class RawPacketBuilder {
        //iPv6
        private struct Ipv6Header
        {
            public byte TrafficClass;
            public int PayloadLength;
            public byte NextHeader;
            public byte HopLimit;
            public byte[] SourceAddress;
            public byte[] DestinationAddress;
        }

        private struct FragmentHeader
        {
            public byte NextHeader;
            public int FragmentOffset;
            public bool MoreFragments;
            public int identification;
        }

        /*END IPV6 structures.*/
        private struct Ipv4Header {
            public byte TypeOfService;                    //  TOS value
            public int TotalLength;						//  Total length
            public int identification;				//  Identification
            public byte flags;                //  Flags                               BIT SIZE <3>
            public int fragmentOffset;					//  Fragment Offset                     BIT SIZE <13>
            public byte timeToLive;                //  Time to Live
            public byte protocol;                //  Protocol
            public byte[] SourceAddress;     //  Source IP address
            public byte[] DestinationAddress;    //  Destination IP address
        }

        /// <summary>
        /// 1024 is a multiple of 8, so the 8-byte-unit offset of every non-final fragment is exact.
        /// For 3000 bytes the offsets are 0, 128 and 256, and the last fragment holds 952 bytes.
        /// </summary>
        private const int MaxFragmentSize = 1024;				//max size of a fragment
        private int currentOffset;
        private ByteBuffer2 buffer = new ByteBuffer2();

        private bool rawMode;

        private int packetId;

        private bool isIpv6 = false;

        private Ipv4Header ipv4Header;
        private Ipv6Header ipv6Header;
        private int nextHeader; //store next header became a problem for frag in v6.

        public RawPacketBuilder(byte[] data, int typeOfService, bool raw, int timeToLive, int protocol, byte[] source, byte[] destination) {
            this.rawMode = raw;
            buffer._j6j(data);
            this.nextHeader = protocol;


            // Only the low 16 bits reach the IPv4 identification field. The IPv6 fragment header
            // writes all 32 bits.
            packetId = (int)(StringUtil._OEF() & 0xFFFFFFFF);
            // A 16-byte source address selects IPv6. Any other length is treated as IPv4, and only
            // the first four bytes of each address are written.
            if (source.Length == 16) {
                isIpv6 = true;
                this.ipv6Header.TrafficClass = (byte)(typeOfService & 0xFF);
                this.ipv6Header.PayloadLength = data.Length; 
                this.ipv6Header.NextHeader = (byte)(protocol & 0xFF);
                this.ipv6Header.HopLimit = (byte)(timeToLive & 0xFF);
                this.ipv6Header.SourceAddress = StringUtil._npi(source);
                this.ipv6Header.DestinationAddress = StringUtil._npi(destination);

            }
            else {
                this.ipv4Header.TypeOfService = (byte)(typeOfService & 0xFF);
                // 20 is the fixed IPv4 header length, because no options are ever written.
                this.ipv4Header.TotalLength = 20 + data.Length;
                this.ipv4Header.identification = packetId;
                this.ipv4Header.flags = 0;
                this.ipv4Header.fragmentOffset = 0;
                this.ipv4Header.timeToLive = (byte)(timeToLive & 0xFF);
                this.ipv4Header.protocol = (byte)(protocol & 0xFF);
                this.ipv4Header.SourceAddress = StringUtil._npi(source);
                this.ipv4Header.DestinationAddress = StringUtil._npi(destination);

            }



        }
        public byte[] NextPacket() {
            // Returns null once the buffer is drained, so callers keep calling until they get
            // null.
            if (buffer._a7F() == 0) return null;
            byte[] payload;
            int size;
            if (isIpv6) {
                FragmentHeader fragment;
                // Raw mode, or a first chunk shorter than 1024 bytes, goes out whole with no
                // fragment header. A payload of exactly 1024 bytes takes the fragment path as a
                // lone fragment with MoreFragments false.
                if (rawMode == true || (currentOffset == 0 && buffer._a7F() < MaxFragmentSize)) {
                    this.ipv6Header.PayloadLength = buffer._a7F();
                    payload = buffer._abG();
                    buffer._3vf();
                    return BuildIpv6Packet(this.ipv6Header, payload);
                }


                size = buffer._a7F() > MaxFragmentSize ? MaxFragmentSize : buffer._a7F();
                fragment = new FragmentHeader();
                fragment.NextHeader = (byte)this.nextHeader; 
                fragment.FragmentOffset = currentOffset;
                fragment.identification = packetId;
                // This is evaluated before the data is removed, so it is true only when bytes
                // remain after this fragment.
                fragment.MoreFragments = buffer._a7F() > MaxFragmentSize;         // If all data could not fit in this packet then we are fragmented.

                // The offset counts 8-byte units. 1024 bytes advance it by 128.
                currentOffset += size / 8;


                byte[] part = buffer._fRH(0, size);				// Store the data we are using in this packet.
                buffer._Vnh(0, size);						// Remove the used data from the buffer.

                return BuildIpv6Fragment(this.ipv6Header, fragment, part);		// Create the payload to be returned.
            }

            int length = 0;
            // In raw mode the whole buffer becomes one packet, with flags 2, the don't-fragment
            // bit of the 3-bit flags field.
            if (rawMode) { //if the socket is raw or the fragment is not raw
                length = buffer._a7F();
                this.ipv4Header.flags = 2;
                this.ipv4Header.fragmentOffset = 0;
            } else {
                length = buffer._a7F() > MaxFragmentSize ? MaxFragmentSize : buffer._a7F();

                // Flag value 1 is the more-fragments bit.
                this.ipv4Header.flags = buffer._a7F() > MaxFragmentSize ? (byte)1 : (byte)0; //if there is more data add M flag
                this.ipv4Header.fragmentOffset = currentOffset;
                this.ipv4Header.TotalLength = 20 + length;
                currentOffset += length / 8;
            }
            byte[] data = buffer._fRH(0, length);			// Take the data we are using for this packet from the beginning of the buffer
            buffer._Vnh(0, data.Length);				// Remove the data used from the buffer

            return BuildIpv4Packet(ipv4Header, data);		// Create the payload.
        }

        private byte[] BuildIpv4Packet(Ipv4Header header, byte[] data) {
            byte[] headerBytes = new byte[20]; //4 bit version + 4 bit header length

            // 0x45 means version 4 with a header length of 5 32-bit words, which matches the
            // 20-byte array.
            headerBytes[0] = 0x45; //4 bits for long and 4 bits for version
            headerBytes[1] = header.TypeOfService;		      //type of service
            headerBytes[2] = (byte)((header.TotalLength & 65280) >> 8); //total length
            headerBytes[3] = (byte)(header.TotalLength & 0xFF);    //total length			
            headerBytes[4] = (byte)((header.identification & 65280) >> 8); //identification
            headerBytes[5] = (byte)(header.identification & 0xFF);     //identification 
            // The flags fill the top three bits of byte 6, above the high bits of the offset.
            // Flags 1 with offset 128 gives byte 6 = 0x20 and byte 7 = 0x80.
            headerBytes[6] = (byte)((header.flags << 5) | ((header.fragmentOffset & 65280) >> 8)); //flags and fragment offset
            headerBytes[7] = (byte)(header.fragmentOffset & 0xFF);    //fragment offset

            headerBytes[8] = header.timeToLive;		      //time to live
            headerBytes[9] = header.protocol;           //protocol

            headerBytes[10] = 0;               //header check sum *calculated by socket stack
            headerBytes[11] = 0;			   //header check sum *calculated by socket stack

            headerBytes[12] = header.SourceAddress[0];
            headerBytes[13] = header.SourceAddress[1];
            headerBytes[14] = header.SourceAddress[2];
            headerBytes[15] = header.SourceAddress[3];


            headerBytes[16] = header.DestinationAddress[0];
            headerBytes[17] = header.DestinationAddress[1];
            headerBytes[18] = header.DestinationAddress[2];
            headerBytes[19] = header.DestinationAddress[3];


            byte[] packet = new byte[headerBytes.Length + data.Length];

            Array.Copy(headerBytes,   0, packet, 0          , headerBytes.Length);
            Array.Copy(data, 0, packet, headerBytes.Length, data.Length);

            return packet;
        }

        //iPv6
        private byte[] BuildIpv6Packet(Ipv6Header header, byte[] data)
        {
            
            byte[] headerBytes = BuildIpv6Header(header);

            byte[] packet = new byte[headerBytes.Length + data.Length];

            Array.Copy(headerBytes, 0, packet, 0          , headerBytes.Length);
            Array.Copy(data, 0, packet, headerBytes.Length, data.Length);
            return packet;
        }

        // Create a fragment with v6 header fragment header normal
        // data to go in that fragment
        private byte[] BuildIpv6Fragment(Ipv6Header header, FragmentHeader fragment, byte[] data)
        {
            // 44 marks a Fragment extension header. The real upper protocol moves into the
            // fragment header instead. The header is a struct copy, so the stored ipv6Header keeps
            // its own NextHeader and PayloadLength.
            header.NextHeader = 44; //hard code the new header of the ip
            byte[] fragmentBytes = BuildFragmentHeader(fragment);
            // The payload length includes the 8-byte fragment header. 1024 data bytes give 1032.
            header.PayloadLength = fragmentBytes.Length + data.Length;
            byte[] headerBytes = BuildIpv6Header(header);


            byte[] packet = new byte[headerBytes.Length + fragmentBytes.Length + data.Length];

            Array.Copy(headerBytes, 0, packet, 0              , headerBytes.Length);
            Array.Copy(fragmentBytes, 0, packet, headerBytes.Length      , fragmentBytes.Length);
            Array.Copy(data, 0, packet, headerBytes.Length + fragmentBytes.Length, data.Length);
            return packet;
        }

        //create the v6 header (this is not an extension header)
        private byte[] BuildIpv6Header(Ipv6Header header)
        {
            byte[] o = new byte[40]; // this is hard coded because all IPv6 headers are 40 bytes.
           
            // The version goes in the top nibble of byte 0. The 8-bit traffic class is split
            // across bytes 0 and 1, and the flow label bytes stay zero.
            o[0] =(byte) 0x06 << 4;            //version
            o[0] |= (byte)((header.TrafficClass & 0XF0)>>4) ;
            o[1] =(byte) ((header.TrafficClass & 0x0F) << 4);

            o[4] = (byte)((header.PayloadLength & 0xFF00) >> 8);       //payload length
            o[5] = (byte)(header.PayloadLength & 0xFF);       //payload length

            o[6] =(byte) ( header.NextHeader  & 0xFF);     //what the next header is
            o[7] =(byte) ( header.HopLimit  & 0xFF);   //hop limit  

            for (int i = 0; i < 16;i ++)
            {
                o[8 + i] = header.SourceAddress[i];                //writes source
            }

            for (int j = 0; j < 16; j ++)
            {
                o[24 + j] = header.DestinationAddress[j];                //writes destination
            }
            
            return o;

        }


        // creates the extension header which is the fragment header.
        private byte[] BuildFragmentHeader(FragmentHeader header)
        {
            byte[] o = new byte[8];
            o[0] = (byte)(header.NextHeader & 0xFF); //next header field
            o[1] = 0; //reserved
            // Shifting by 3 puts the 13-bit offset in the upper bits of the 16-bit field. The low
            // 3 bits hold the reserved bits and the M flag. Offset 128 becomes 0x0400, and with M
            // set, byte 3 becomes 0x01.
            int offset = header.FragmentOffset <<3;
            o[2] = (byte)((offset & 0xFF00) >> 8); //Fragment offset 13 bit field with 3 bit res/MFlag
            o[3] = (byte)(offset & 0xFF );
            if (header.MoreFragments == true) o[3] |= 1; //more fragments flag

            // The identification is written big-endian, using all 32 bits.
            o[4] = (byte)((header.identification & 0xFF000000) >> 24);//Identification
            o[5] = (byte)((header.identification & 0xFF0000) >> 16);
            o[6] = (byte)((header.identification & 0xFF00) >> 8);
            o[7] = (byte)(header.identification & 0xFF);

            return o;
        }



    }
}
