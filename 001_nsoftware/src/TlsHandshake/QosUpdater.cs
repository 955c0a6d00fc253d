/*
 * Turns a payload into a series of raw IPv4 or IPv6 packets, split into fragments of at most 1024
 * bytes when fragmenting is allowed, and separately forwards QoS settings to NSSystem.UpdateQOS. A
 * PacketFragmenter fills a header template once in its constructor and then hands out one packet
 * per NextPacket call, taking bytes from the front of its buffer until it returns null. The
 * running fragment offset and the identification value are shared across those calls, so one
 * instance serves exactly one payload. The Build methods only lay out header bytes in network
 * order and join them to the data.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace TlsHandshake {
  internal class QosUpdater
  {
    /// <summary>
    /// The handle and flow id are passed by ref, so the values UpdateQOS leaves in them reach the
    /// caller for later calls.
    /// </summary>
    public static void ApplyQos(Socket socket, Socket otherSocket, ref IntPtr qosHandle, Int16 trafficClass, ref int flowId, Int32 rate) {
      // When both traffic class and rate are zero there is nothing to apply, so UpdateQOS is not
      // called and the ref arguments keep their values.
      if (trafficClass != 0 || rate != 0) {
        NSSystem.UpdateQOS(socket, otherSocket, null, ref qosHandle, trafficClass, ref flowId, rate);
      }
    }
  }
}
namespace TlsHandshake
{
#region Packet Struct Definitions

internal class PacketFragmenter 
{
  private const int MaxFragmentSize  = 1024; //max datagram size

  //state
  private int _fragmentOffset;
  /// <summary>
  /// When set, NextPacket returns the whole remaining buffer as a single packet instead of
  /// splitting it.
  /// </summary>
  private bool _dontFragment;
  /// <summary>
  /// The same value goes into every fragment of this payload: the low 16 bits in IPv4, all 32 bits
  /// in the IPv6 fragment header.
  /// </summary>
  private int _identification;

  //ipv6
  private bool _isIpv6;
  private Ipv6Header _ipv6Header;

  //ipv4
  private Ipv4Header _ipv4Header;

  //general
  private int _nextProtocol;

  /// <summary>
  /// Holds the bytes not yet sent; each NextPacket call removes what it packs, and an empty buffer
  /// means the sequence is finished.
  /// </summary>
  private ByteBuffer _buffer = new ByteBuffer();

  public PacketFragmenter(byte[] payload, int trafficClass, bool dontFragment, int hopLimit, int protocol, byte[] sourceAddress, byte[] destinationAddress) 
  { 
    _dontFragment = dontFragment;
    _buffer.AppendBytes(payload);
    _nextProtocol = protocol;
    // Masked to 32 bits and stored for both header kinds.
    _identification = (int)(StringUtil._I0() & 0xffffffff);

    // Any source address length other than 16 selects IPv4, whose builder reads only the first
    // four bytes of each address.
    _isIpv6 = sourceAddress.Length == 16; //should be ipv6 if the address is 16 bytes
    if (_isIpv6) {
      _ipv6Header.TrafficClass = (byte)(trafficClass & 0xff);
      _ipv6Header.PayloadLength = payload.Length ; 
      _ipv6Header.NextHeader = (byte)(protocol & 0xff);
      _ipv6Header.HopLimit = (byte)(hopLimit & 0xff);
      _ipv6Header.SourceAddress = StringUtil._cQH(sourceAddress);
      _ipv6Header.DestinationAddress = StringUtil._cQH(destinationAddress);
    } 
    else  
    {
      _ipv4Header.TypeOfService = (byte)(trafficClass & 0xff);
      _ipv4Header.TotalLength = (int)0x14 + payload.Length;  // ip header is v4 is fixed size at 20 bytes (0x14)
      _ipv4Header.Identification = _identification; 
      _ipv4Header.Flags = 0;
      _ipv4Header.FragmentOffset = 0;
      _ipv4Header.TimeToLive = (byte)(hopLimit & 0xff);
      _ipv4Header.Protocol = (byte)(protocol & 0xff);
      _ipv4Header.SourceAddress = StringUtil._cQH(sourceAddress);
      _ipv4Header.DestinationAddress = StringUtil._cQH(destinationAddress);
    }
  }

  public byte[] NextPacket() 
  {
    // Once every byte has been handed out, callers receive null; this is the end-of-sequence
    // signal.
    if (_buffer.GetLength() == 0)
    {
      return null;
    }
    if (_isIpv6)
    {
      byte[] data, fragmentData;
      // A payload under 1024 bytes seen on the first call goes out as a plain IPv6 packet with no
      // fragment header; at exactly 1024 bytes it takes the fragment path.
      if ((_dontFragment || (_fragmentOffset == 0 && _buffer.GetLength() < MaxFragmentSize))) 
      {
        _ipv6Header.PayloadLength = _buffer.GetLength(); //total packet
        data = _buffer.ToArray();
        _buffer.ResetBuffer();
        return BuildIpv6Packet(_ipv6Header, data);
      }
      else
      {
        int fragmentLength;
        if (_buffer.GetLength() > MaxFragmentSize) 
        {
          fragmentLength = MaxFragmentSize;
        }
        else 
        {
          fragmentLength = _buffer.GetLength(); 
        }

        FragmentHeader fragmentHeader = new FragmentHeader();
        fragmentHeader.NextHeader = (byte)_nextProtocol;
        fragmentHeader.FragmentOffset = _fragmentOffset;
        fragmentHeader.Identification = _identification;
        // Measured before the slice is removed, so only the final slice (1024 bytes or fewer) has
        // the flag cleared.
        fragmentHeader.MoreFragments = _buffer.GetLength() > MaxFragmentSize;
        // Example: three calls on a 2500-byte payload give offsets 0, 128 and 256 for slices of
        // 1024, 1024 and 452 bytes.
        _fragmentOffset=_fragmentOffset+fragmentLength/8; //fragment offset is counted in 8-byte units

        fragmentData = _buffer.GetRange(0, fragmentLength);
        _buffer.RemoveRange(0, fragmentLength);
        return BuildIpv6FragmentPacket(_ipv6Header, fragmentHeader, fragmentData);
      }
    }
    else 
    {
      int fragmentLength =0;
      if (_dontFragment) 
      {
        fragmentLength = _buffer.GetLength();
        // Flags 2 becomes 0x40 in byte 6 after the shift in BuildIpv4Packet.
        _ipv4Header.Flags = 2; //don't fragment: 010
        _ipv4Header.FragmentOffset = 0;
      }
      else
      {
        // Example with 2500 bytes: the first two calls take 1024 bytes with flag 1, and the third
        // takes the last 452 bytes with flag 0, so TotalLength is 1044, 1044, then 472.
        if (_buffer.GetLength() > MaxFragmentSize) 
        {
          fragmentLength = MaxFragmentSize;
        }
        else 
        {
          fragmentLength = _buffer.GetLength(); 
        }
        _ipv4Header.Flags = (_buffer.GetLength() > MaxFragmentSize) ? (byte)0x1 : (byte)0x0; //more fragments bit 001
        _ipv4Header.FragmentOffset = _fragmentOffset ;
        _fragmentOffset=_fragmentOffset+fragmentLength/8; //fragment offset is counted in 8-byte units
      }

      byte[] fragment = _buffer.GetRange(0, fragmentLength);
      _buffer.RemoveRange(0, fragment.Length);
      // Rewritten on every call because the template is reused, and each fragment's length covers
      // only its own 20-byte header plus its slice.
      _ipv4Header.TotalLength = 0x14 + fragment.Length;
          
      return BuildIpv4Packet(_ipv4Header, fragment);
    }
  }

  private struct Ipv6Header {
    internal byte TrafficClass;  //8 bits traffic class
    internal int PayloadLength;  //2 bytes
    internal byte NextHeader;  //nextheader (byte)
    internal byte HopLimit;  //hop-limit
    internal byte[] SourceAddress; //128 bits
    internal byte[] DestinationAddress; //128 bits
  }
 
  private struct Ipv4Header {
    internal byte TypeOfService;  //8 bits type of service
    internal int TotalLength;  //2 bytes
    internal int Identification;  //2 bytes
    internal byte Flags;  //3 bits
    internal int FragmentOffset; // 13 bits
    internal byte TimeToLive;  //8 bits
    internal byte Protocol; //8 bits
    internal byte[] SourceAddress; //8*4
    internal byte[] DestinationAddress; //8*4
  }


  //optional fragment header
  private struct FragmentHeader {
    internal byte NextHeader; //first byte, the protocol of the fragmented payload
    internal int FragmentOffset;  //13 bits, then a 2 bit reserved, then m flag 1 bit
    internal bool MoreFragments; //last bit of the offset field
    internal int Identification; //4 bytes
  }
  
  //IPv4 header and payload
  private byte[] BuildIpv4Packet(Ipv4Header header, byte[] payload) 
  {
    byte[] headerBytes = new byte[20];
    // 0x45 packs version 4 in the high nibble and a header length of 5 32-bit words (20 bytes) in
    // the low nibble.
    headerBytes[0] = 0x45;
    headerBytes[1] = header.TypeOfService;
    headerBytes[2] = (byte)((header.TotalLength & 0xff00)  >> 8);
    headerBytes[3] = (byte)((header.TotalLength & 0xff) );
    headerBytes[4] = (byte)((header.Identification & 0xff00) >> 8);
    headerBytes[5] = (byte)((header.Identification & 0xff) );
    // The 3 flag bits occupy the top of byte 6, above the high bits of the 13-bit offset.
    headerBytes[6] = (byte)((header.Flags << 5) | (header.FragmentOffset & 0xff00) >> 8);
    headerBytes[7] = (byte)((header.FragmentOffset & 0xff) );
    headerBytes[8] = header.TimeToLive;
    headerBytes[9] = header.Protocol;
    headerBytes[10] = 0x0;
    headerBytes[11] = 0x0; //checksum left zero
    headerBytes[12] = header.SourceAddress[0];
    headerBytes[13] = header.SourceAddress[1];
    headerBytes[14] = header.SourceAddress[2];
    headerBytes[15] = header.SourceAddress[3];
    headerBytes[16] = header.DestinationAddress[0];
    headerBytes[17] = header.DestinationAddress[1];
    headerBytes[18] = header.DestinationAddress[2];
    headerBytes[19] = header.DestinationAddress[3];

    byte[] packet = new byte[headerBytes.Length + payload.Length];
    System.Array.Copy(headerBytes,0,packet,0,headerBytes.Length);
    System.Array.Copy(payload,0,packet,headerBytes.Length,payload.Length);
    return packet;
  }

  //IPv6 header and payload
  private byte[] BuildIpv6Packet(Ipv6Header header, byte[] payload) 
  {
    byte[] headerBytes;
    headerBytes = BuildIpv6Header(header);
    byte[] packet = new byte[headerBytes.Length + payload.Length];
    System.Array.Copy(headerBytes,0, packet,0, headerBytes.Length);
    System.Array.Copy(payload,0,packet,headerBytes.Length, payload.Length);
    return packet;
  }


  private byte[] BuildIpv6FragmentPacket(Ipv6Header header, FragmentHeader fragmentHeader, byte[] payload) 
  {
    // The header is a struct copy, so changing NextHeader and PayloadLength here leaves the stored
    // template as it was; the payload's real protocol moves into the fragment header instead.
    header.NextHeader = 44;  //type 44 for fragment
    byte[] extensionHeader =  BuildFragmentHeader(fragmentHeader);  //ext header
    // The IPv6 payload length counts the 8-byte extension header as well as the data, for example
    // 8 + 1024 = 1032.
    header.PayloadLength = extensionHeader.Length + payload.Length;  
    
    //so now we must add on the fragment header and return
    byte[] headerBytes = BuildIpv6Header(header);
    byte[] packet = new byte[headerBytes.Length + extensionHeader.Length + payload.Length];
    System.Array.Copy(headerBytes,0, packet,0, headerBytes.Length);
    System.Array.Copy(extensionHeader,0, packet,headerBytes.Length, extensionHeader.Length);
    System.Array.Copy(payload,0, packet,headerBytes.Length+extensionHeader.Length, payload.Length);
    return packet;
  }

  private byte[] BuildIpv6Header(Ipv6Header header)
  {
    byte[] headerBytes = new byte[40];
    // Byte 0 is 0x60 OR the high nibble of the traffic class, and byte 1 holds the low nibble; the
    // flow label bits in bytes 1 to 3 stay zero.
    headerBytes[0] = 0x6 << 4; //version bits are 4 bits
    headerBytes[0] |= (byte)((header.TrafficClass & 0xF0) >> 4); //1111_0000 -> xxxx_0000 -> 0000_xxxx
    headerBytes[1]  = (byte)((header.TrafficClass & 0x0F) << 4); //0000_1111 -> 1111_0000
    headerBytes[4] = (byte)((header.PayloadLength & 0xff00)  >> 8);
    headerBytes[5] = (byte)((header.PayloadLength & 0xff));
    headerBytes[6] = header.NextHeader;
    headerBytes[7] = header.HopLimit;

    for (int i = 0; i < 16; i++) 
    {
      headerBytes[8 + i] = header.SourceAddress[i];
    }

    for (int j = 0; j < 16; j++) 
    {
      headerBytes[24 + j] = header.DestinationAddress[j];
    }

    //no extension options in the fixed ipv6 header
    return headerBytes;
    }

    //fragment extension header
    private byte[] BuildFragmentHeader(FragmentHeader fragmentHeader) 
    {
      byte[] headerBytes = new byte[8];
      headerBytes[0] = fragmentHeader.NextHeader;
      headerBytes[1] = 0; //zero out reserved byte

      //fragment offset takes the upper 13 bits of the 16 bit field
      int offsetField = fragmentHeader.FragmentOffset << 3;
      // Shifting left by 3 places the offset in the upper 13 bits, for example offset 128 becomes
      // 0x0400, which gives bytes 0x04 and 0x00.
      headerBytes[2] =  (byte)((offsetField & 0xff00) >> 8);
      headerBytes[3] =  (byte)(offsetField  & 0xff);
      if (fragmentHeader.MoreFragments) 
      {
        // The two bits just above the flag are left zero because the offset is shifted by three.
        headerBytes[3] |= 0x01; //last bit is for more fragments (1) or not (0)
      }
      // The identification is written big-endian across four bytes.
      headerBytes[4] = (byte)((fragmentHeader.Identification & 0xff000000) >> 24);
      headerBytes[5] = (byte)((fragmentHeader.Identification & 0xff0000) >> 16);
      headerBytes[6] = (byte)((fragmentHeader.Identification & 0xff00) >> 8);
      headerBytes[7] = (byte)(fragmentHeader.Identification  & 0xff);

      return headerBytes;
    }

}

#endregion
}
