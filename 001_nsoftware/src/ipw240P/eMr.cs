namespace ipw240P {
using System;


/// <summary>
/// Builds raw IPv4 or IPv6 packets from one payload; each call to g returns the next packet or
/// fragment until the payload is used up.
/// </summary>
internal sealed class eMr {
	private euL buffer = new euL();
	private int fragmentOffset = 0;
	private bool dontFragment = false;
	// Read/Write properties.
	private int identification = 0;
	private bool isIPv6 = false;

	private IPv4Header ipv4Header = new IPv4Header();
	private IPv6Header ipv6Header = new IPv6Header();
	private int protocol = 0;

	public eMr(byte[] payload, int trafficClass, bool dontFragment, int ttl, int protocol, byte[] source, byte[] destination) {
		this.dontFragment = dontFragment;
		buffer.u(payload);
		this.protocol = protocol;
		identification = (int)(euT.vS() & 0xFFFFFFFF);
		// The address family is taken only from the source length: 16 bytes means IPv6, any other
		// length is built as IPv4.
		isIPv6 = (source.Length == 16);
		if (isIPv6) {
			ipv6Header.TrafficClass = (byte)(trafficClass & 0xFF);
			ipv6Header.PayloadLength = payload.Length;
			ipv6Header.NextHeader = (byte)(protocol & 0xFF);
			ipv6Header.HopLimit = (byte)(ttl & 0xFF);
			ipv6Header.Source = euT.V(source);
			ipv6Header.Destination = euT.V(destination);
		} else {
			ipv4Header.TypeOfService = (byte)(trafficClass & 0xFF);
			// Total length assumes a 20 byte header with no options, matching the fixed 0x45
			// written in BuildIPv4Packet.
			ipv4Header.TotalLength = 20 + payload.Length; // size of IP header and payload
			ipv4Header.Identification = identification;
			ipv4Header.Flags = 0;
			ipv4Header.FragmentOffset = 0;
			ipv4Header.Ttl = (byte)(ttl & 0xFF);
			ipv4Header.Protocol = (byte)(protocol & 0xFF);
			ipv4Header.Source = euT.V(source);
			ipv4Header.Destination = euT.V(destination);
		}
	}
	/// <summary>
	/// Returns null once the buffer is empty, so callers can loop until null. Each call removes the
	/// bytes it returns from the buffer.
	/// </summary>
	public byte[] g() {
		if (buffer.m() == 0) return null;
		if (isIPv6) {
			// A payload under 1024 bytes on the first call is sent whole. With dontFragment set,
			// the whole payload goes out in one packet whatever its size.
			if (this.dontFragment || (fragmentOffset == 0 && buffer.m() < 1024)) { // non-fragmented packet
				ipv6Header.PayloadLength = buffer.m(); // length of payload
				byte[] payload = buffer.Y();
				buffer.g();
				return BuildIPv6Packet(ipv6Header, payload);
			} else {
				// first fragment
				int segmentSize = (buffer.m() > 1024) ? 1024 : buffer.m(); // get segment size.
				FragmentHeader fragment;
				fragment = new FragmentHeader();
				fragment.NextHeader = (byte)this.protocol;
				fragment.FragmentOffset = fragmentOffset;
				fragment.Identification = identification;
				// More-fragments is set only while more than 1024 bytes remain; a final segment of
				// exactly 1024 bytes clears it.
				fragment.MoreFragments = (buffer.m() > 1024);
				// The offset counts 8 byte units, so every segment except the last must be a
				// multiple of 8; 1024 / 8 = 128 per segment.
				fragmentOffset += (segmentSize / 8);
				byte[] data = buffer.P(0, segmentSize);
				buffer.g(0, segmentSize);
				return BuildIPv6Fragment(ipv6Header, fragment, data);
			}
		} else {
			int length = 0;
			if (this.dontFragment) { // non-fragmented packet
				// if a packet does not need to be fragmented the MF flag is never set.
				length = buffer.m();
				// Flags value 2 is the DF bit once shifted into byte 6 (2 << 5 = 0x40).
				ipv4Header.Flags = 2;
				ipv4Header.FragmentOffset = 0;
			} else {
				length = (buffer.m() > 1024) ? 1024 : buffer.m(); // get segment size
				// Flags value 1 becomes the MF bit (0x20) in byte 6.
				ipv4Header.Flags = (buffer.m() > 1024) ? (byte)1 : (byte)0;
				ipv4Header.FragmentOffset = fragmentOffset;
				// After a 1024 byte fragment the next offset is 128, which is byte 1024 of the
				// payload.
				fragmentOffset += (length / 8);
			}
			byte[] data = buffer.P(0, length);
			buffer.g(0, data.Length);
			ipv4Header.TotalLength = 20 + data.Length; // size of IP header and this packet's payload
			return BuildIPv4Packet(ipv4Header, data);
		}
	}

	// IPv4
	private byte[] BuildIPv4Packet(IPv4Header header, byte[] payload) {
		byte[] headerBytes = new byte[20];

		// first row
		headerBytes[0] = 0x45; // static for IP v4.
		headerBytes[1] = header.TypeOfService;
		headerBytes[2] = (byte)((header.TotalLength & 0xFF00) >> 8);
		headerBytes[3] = (byte)((header.TotalLength & 0xFF));

		// second row
		headerBytes[4] = (byte)((header.Identification & 0xFF00) >> 8);
		headerBytes[5] = (byte)((header.Identification & 0xFF));
		// Flags take the top 3 bits of byte 6. Only the low 5 bits of the offset's high byte
		// should remain below them, so the offset must stay under 8192 units.
		headerBytes[6] = (byte)((header.Flags << 5) | ((header.FragmentOffset & 0xFF00) >> 8));
		headerBytes[7] = (byte)((header.FragmentOffset & 0xFF));

		// third row
		headerBytes[8] = header.Ttl;
		headerBytes[9] = header.Protocol;
		// The checksum is left zero here.
		headerBytes[10] = 0;
		headerBytes[11] = 0;

		// fourth row
		headerBytes[12] = header.Source[0]; // src
		headerBytes[13] = header.Source[1];
		headerBytes[14] = header.Source[2];
		headerBytes[15] = header.Source[3];

		// fifth row
		headerBytes[16] = header.Destination[0]; // dst
		headerBytes[17] = header.Destination[1];
		headerBytes[18] = header.Destination[2];
		headerBytes[19] = header.Destination[3];

		// The TotalLength is set for each packet in g, so each IPv4 fragment carries its own size.
		byte[] packet = new byte[headerBytes.Length + payload.Length];
		System.Array.Copy(headerBytes, 0, packet, 0, headerBytes.Length);
		System.Array.Copy(payload, 0, packet, headerBytes.Length, payload.Length);
		return packet;
	}

	// we assume you correctly pass the struct for ipv6.
	private byte[] BuildIPv6Packet(IPv6Header header, byte[] payload) {
		byte[] headerBytes = this.BuildIPv6Header(header);
		byte[] packet = new byte[headerBytes.Length + payload.Length];
		System.Array.Copy(headerBytes, 0, packet, 0, headerBytes.Length);
		System.Array.Copy(payload, 0, packet, headerBytes.Length, payload.Length);
		return packet;
	}

	private byte[] BuildIPv6Fragment(IPv6Header header, FragmentHeader fragment, byte[] payload) {
		// Next header 44 marks a fragment header. The upper protocol moves into that header's
		// NextHeader.
		header.NextHeader = 44; // fragment
		byte[] fragmentBytes = BuildFragmentHeader(fragment);
		// Header is a struct copy, so these changes do not reach the stored ipv6Header.
		header.PayloadLength = fragmentBytes.Length + payload.Length; // size of fragment + payload
		// copy the IPv header
		byte[] headerBytes = this.BuildIPv6Header(header);
		byte[] packet = new byte[headerBytes.Length + fragmentBytes.Length + payload.Length];
		System.Array.Copy(headerBytes, 0, packet, 0, headerBytes.Length);
		System.Array.Copy(fragmentBytes, 0, packet, headerBytes.Length, fragmentBytes.Length);
		System.Array.Copy(payload, 0, packet, headerBytes.Length + fragmentBytes.Length, payload.Length);
		return packet;
	}

	private byte[] BuildIPv6Header(IPv6Header header) {
		byte[] headerBytes = new byte[40];
		headerBytes[0] = (byte)(0x60); // version
		// The traffic class spans bytes 0 and 1: the high nibble follows version 6, and the low
		// nibble is the top of byte 1. For example, 0xB8 gives 0x6B and 0x80.
		headerBytes[0] |= (byte)((header.TrafficClass & 0xF0) >> 4);
		headerBytes[1] = (byte)((header.TrafficClass & 0x0F) << 4);

		// Bytes 2 and 3 (flow label) stay zero. Only the low 16 bits of the length are written.
		headerBytes[4] = (byte)((header.PayloadLength & 0xFF00) >> 8);
		headerBytes[5] = (byte)((header.PayloadLength & 0x00FF)); // length

		headerBytes[6] = header.NextHeader; // next header
		headerBytes[7] = header.HopLimit; // hop lim

		for(int i = 0; i < 16; i++)
			headerBytes[8 + i] = header.Source[i]; // src
		for(int i = 0; i < 16; i++)
			headerBytes[24 + i] = header.Destination[i]; // dst

		return headerBytes;
	}

	// buffer for ipv6 is always 8 bytes.
	private byte[] BuildFragmentHeader(FragmentHeader fragment) {
		byte[] headerBytes = new byte[8];
		// header
		headerBytes[0] = fragment.NextHeader; // protocol
		headerBytes[1] = 0; // no extra headers
		// The offset in 8 byte units is shifted left 3, putting it above the two reserved bits and
		// the M flag. Offset 128 gives 0x0400.
		int offset = fragment.FragmentOffset << 3;
		headerBytes[2] = (byte)((offset & 0xFF00) >> 8);
		headerBytes[3] = (byte)((offset & 0x00FF));
		
		if (fragment.MoreFragments) {
			// The M flag is the lowest bit of byte 3.
			headerBytes[3] |= 0x01;
		}
		// identification
		headerBytes[4] = (byte)((fragment.Identification & 0xFF000000) >> 24);
		headerBytes[5] = (byte)((fragment.Identification & 0x00FF0000) >> 16);
		headerBytes[6] = (byte)((fragment.Identification & 0x0000FF00) >> 8);
		headerBytes[7] = (byte)((fragment.Identification & 0x000000FF));
		return headerBytes;
	}

	private struct FragmentHeader {
		public byte NextHeader; // protocol in IPv6
		public int FragmentOffset; // fragment offset
		public bool MoreFragments; // more
		public int Identification; // ident
	}
	private struct IPv6Header {
		public byte TrafficClass; // traffic class :second 4 bits are most significant nibble
		public int PayloadLength; // payload length
		public byte NextHeader; // next header
		public byte HopLimit; // hop limit
		public byte[] Source; // source address
		public byte[] Destination; // destination address
	}
	private struct IPv4Header {
		public byte TypeOfService; // IPv4 Type of service
		public int TotalLength; // Total Packet length
		public int Identification; // identification
		public byte Flags; // bit field of MF and DF
		public int FragmentOffset; // fragment offset
		public byte Ttl; // TTL
		public byte Protocol; // L4 Protocol
		public byte[] Source; // IPv4 Source address
		public byte[] Destination; // IPv4 Destination address
	}
}
}
