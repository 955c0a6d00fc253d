/*
 * Turns one payload into a sequence of raw IPv4 or IPv6 packets, one per call to D, choosing IPv6
 * when the source address has 16 bytes. The constructor fills a header struct for that family and
 * an identification shared by every packet. Each call to D takes a slice of min(buffer.B(), 1024)
 * bytes from buffer and advances the fragment offset. It then passes the slice to a builder that
 * writes the header bytes most significant byte first. D returns null once buffer.B() is zero.
 */
using System;

namespace ipw240x
{
    sealed class skF	// IPFragments class
    {
        struct Ipv4Header
        {
            public byte TypeOfService;
            public int TotalLength; //total length
            public int Identification; //Identification
            public byte Flags; // flags
            public int FragmentOffset; //fragment offset
            public byte TimeToLive; //TTL
            public byte Protocol; //Protocol
            public byte[] Source;
            public byte[] Destination;
        };

        struct Ipv6Header
        {
            public byte TrafficClass;
            public int PayloadLength; //payloadlength
            public byte NextHeader; //NextHeader
            public byte HopLimit; //HopLimit
            public byte[] Source;
            public byte[] Destination;
        };

        struct FragmentHeader
        {
            public byte NextHeader;
            public int Offset; // frag offset
            public bool MoreFragments; // has more fragments
            public int Identification; // identification
        };

        saw buffer = new saw();

        /// <summary>
        /// Counted in 8-byte units, as the IP fragment offset field is: each slice advances it by
        /// size / 8, so a 1024-byte slice adds 128.
        /// </summary>
        int fragmentOffset = 0;

        bool dontFragment;

        int identification;
        bool isIpv6 = false;
        Ipv4Header ipv4Header;
        Ipv6Header ipv6Header;
        int proto;

        internal skF(byte[] payload, int trafficClass, bool dontFragment, int ttl, int protocol, byte[] source, byte[] destination)
        {
            this.dontFragment = dontFragment;
            buffer.c(payload);
            proto = protocol;
            // IPv4 headers use only the low 16 bits of this value, while the IPv6 fragment header
            // writes all 32.
            identification = ((int)(saE.L() & 0xFFFFFFFF));
            isIpv6 = (source.Length == 16);
            if (isIpv6)
            {
                ipv6Header.TrafficClass = (byte)(trafficClass & 0xFF);
                ipv6Header.PayloadLength = payload.Length;
                ipv6Header.NextHeader = (byte)(protocol & 0xFF);
                ipv6Header.HopLimit = (byte)(ttl & 0xFF);
                ipv6Header.Source = saE.a(source);
                ipv6Header.Destination = saE.a(destination);
            }
            else
            {
                ipv4Header.TypeOfService = (byte)(trafficClass & 0xFF);
                // 20 is the IPv4 header length with no options, matching the 0x45 written by
                // BuildIpv4Packet.
                ipv4Header.TotalLength = (20 + payload.Length);
                ipv4Header.Identification = identification;
                ipv4Header.Flags = 0;
                ipv4Header.FragmentOffset = 0;
                ipv4Header.TimeToLive = (byte)(ttl & 0xFF);
                ipv4Header.Protocol = (byte)(protocol & 0xFF);
                ipv4Header.Source = saE.a(source);
                ipv4Header.Destination = saE.a(destination);
            }
        }

        internal byte[] D()
        {
            if (buffer.B() == 0)
                return null;
            int i;
            if (isIpv6)
            {
                // A buffer.B() of exactly 1024 on the first call takes the fragment path and
                // yields one fragment with MoreFragments false.
                if (dontFragment ||  (fragmentOffset == 0  && buffer.B() < 1024))
                {
                    ipv6Header.PayloadLength = buffer.B();
                    byte[] j = buffer.j();
                    buffer.D();
                    return BuildIpv6Packet(ipv6Header, j);
                }
                else
                {
                    // Full slices are 1024 bytes, a multiple of 8, so later offsets stay exact;
                    // MoreFragments is true while buffer.B() exceeds 1024.
                    int size = (buffer.B() > 1024) ? 1024 : buffer.B();
                    FragmentHeader fragment;
                    fragment.NextHeader = (byte)proto;
                    fragment.Offset = fragmentOffset;
                    fragment.Identification = identification;
                    fragment.MoreFragments = buffer.B() > 1024;
                    
                    fragmentOffset += size / 8;
                    byte[] c = buffer.D(0, size);
                    buffer.g(0, size);
                    return this.BuildFragmentedIpv6Packet(ipv6Header, fragment, c);
                }
            }
            // With dontFragment the whole remainder goes into one packet with flag value 2, and
            // TotalLength keeps the constructor's 20 + payload length.
            if (dontFragment)
            {
                i = buffer.B();
                ipv4Header.Flags = 2;
                ipv4Header.FragmentOffset = 0;
            }
            else
            {
                i = (buffer.B() > 1024) ? 1024 : buffer.B();
                ipv4Header.Flags = (byte)((buffer.B() > 1024) ? 1 : 0);
                ipv4Header.FragmentOffset = fragmentOffset;
                ipv4Header.TotalLength = (20 + i);
                fragmentOffset += i / 8;
            }
            byte[] c1 = buffer.D(0, i);
            buffer.g(0, c1.Length);
            return this.BuildIpv4Packet(ipv4Header, c1);
        }

        byte[] BuildIpv4Packet(Ipv4Header l, byte[] pl)
        {
            byte[] b = new byte[20];
            b[0] = 0X45;
            b[1] = l.TypeOfService;
            b[2] = (byte)((l.TotalLength & 0xFF00) >> 8);
            b[3] = (byte)(l.TotalLength & 0xFF);
            b[4] = (byte)((l.Identification & 0xFF00) >> 8);
            b[5] = (byte)(l.Identification & 0xFF);
            // Flags take the top 3 bits of the 16-bit flags/offset field, so shifting by 5 within
            // byte 6 makes 2 the 0x40 bit and 1 the 0x20 bit; the offset's high bits fill the low
            // 5.
            b[6] = (byte)((l.Flags << 0x5) | (l.FragmentOffset & 0xFF00) >> 8 );
            b[7] = (byte)(l.FragmentOffset & 0xFF);
            b[8] = l.TimeToLive;
            b[9] = l.Protocol;
            // The header checksum bytes are written as zero.
            b[10] = 0X00;
            b[11] = 0X00;
            b[12] = l.Source[0];
            b[13] = l.Source[1];
            b[14] = l.Source[2];
            b[15] = l.Source[3];
            b[16] = l.Destination[0];
            b[17] = l.Destination[1];
            b[18] = l.Destination[2];
            b[19] = l.Destination[3];
            byte[] packet = new byte[b.Length + pl.Length];
            System.Array.Copy(b, 0, packet, 0, b.Length);
            System.Array.Copy(pl, 0, packet, b.Length, pl.Length);
            return packet;
        }

        byte[] BuildIpv6Packet(Ipv6Header l, byte[] pl)
        {
            byte[] b = this.BuildIpv6Header(l);
            byte[] packet = new byte[b.Length + pl.Length];
            System.Array.Copy(b, 0, packet, 0, b.Length);
            System.Array.Copy(pl, 0, packet, b.Length, pl.Length);
            return packet;
        }

        byte[] BuildFragmentedIpv6Packet(Ipv6Header q, FragmentHeader xb, byte[] pl)
        {
            // q is a copy of the struct, so setting NextHeader to 44, the IPv6 fragment header
            // value, and the new length leaves ipv6Header unchanged for later calls.
            q.NextHeader = 44;
            byte[] z = this.BuildFragmentHeader(xb);
            // The count includes the 8-byte fragment header, so a full fragment gives 1032.
            q.PayloadLength = (z.Length + pl.Length);
            byte[] b = this.BuildIpv6Header(q);
            byte[] packet = new byte[b.Length + z.Length + pl.Length];
            System.Array.Copy(b, 0, packet, 0, b.Length);
            System.Array.Copy(z, 0, packet, b.Length, z.Length);
            System.Array.Copy(pl, 0, packet, b.Length + z.Length, pl.Length);
            return packet;
        }

        byte[] BuildIpv6Header(Ipv6Header l)
        {
            byte[] b = new byte[40];
            // 0x60 sets version 6. The traffic class is split across the low nibble of byte 0 and
            // the high nibble of byte 1, and the flow label bytes stay zero.
            b[0] = 0X60;
            b[0] |= (byte)((l.TrafficClass & 0xf0)>>4);
            b[1] = (byte)((l.TrafficClass & 0x0F) << 4);
            b[4] = (byte)((l.PayloadLength & 0xFF00) >> 8);
            b[5] = (byte)(l.PayloadLength & 0xFF);
            b[6] = l.NextHeader;
            b[7] = l.HopLimit;
            for (int i = 0; i < 16; i++)
                b[8 + i] = l.Source[i];
            for (int i = 0; i < 16; i++)
                b[24 + i] = l.Destination[i];
            return b;
        }
        
        byte[] BuildFragmentHeader(FragmentHeader h)
        {

            byte[] b = new byte[8];
            b[0] = h.NextHeader;
            b[1] = 0X00;
            // The offset moves up 3 bits into a 13-bit field, leaving bit 0 for the more-fragments
            // flag; offset 128 gives 1024, written as 0x04 0x00.
            int temp = (h.Offset)<<3;
            b[2] = (byte)((temp & 0xFF00) >> 8);
            b[3] = (byte)(temp & 0xFF);
            if (h.MoreFragments )
            {
                b[3] |= 0x1;
            }
            b[4] = (byte)((h.Identification & 0xFF000000L) >> 24);
            b[5] = (byte)((h.Identification & 0xFF0000) >> 16);
            b[6] = (byte)((h.Identification & 0xFF00) >> 8);
            b[7] = (byte)(h.Identification & 0xFF);
            return b;
        }
    }
}
