using System;
using Asn1Support;

namespace CertificateTools {
// One client stream of an Http2Connection (written from its calls): the request HEADERS and DATA
// frames out, received DATA handed to the connection's client, and the HPACK header coding.
internal class Http2Stream {
  private Http2Connection connection;
  private int streamId;
  public Http2Stream(Http2Connection owner) {
    connection = owner;
  }
  public int GetStreamId() {
    return streamId;
  }
  public void _37G(int id) {
    streamId = id;
  }
  public Http2Connection _DNd() {
    return connection;
  }
  // The header list (HeaderField entries) as one HEADERS frame.
  public void _EGA(ObjectList headers, bool endStream) {
    Http2Frame frame = new Http2Frame();
    frame.SetFrameType(Http2Frame.HeadersFrameType);
    frame.SetFlags(Http2Frame.EndHeadersFlag | (endStream ? Http2DataFrame.EndStreamFlag : 0));
    frame.SetStreamId(streamId);
    frame.SetPayload(EncodeHeaders(headers, connection.GetLocalHeaderTable()));
    connection.SendFrame(frame.ToBytes());
  }
  // The data as DATA frames of at most the frame size; the last one ends the stream when asked.
  public void _lhg(byte[] data, int offset, int length, bool endStream) {
    do {
      int count = Math.Min(length, connection.GetMaxFrameSize());
      Http2DataFrame frame = new Http2DataFrame();
      frame.SetDataRange(data, offset, count);
      frame.SetStreamId(streamId);
      if (endStream && count == length) {
        frame.MarkEndStream();
      }
      connection.SendFrame(frame.ToBytes());
      offset += count;
      length -= count;
    } while (length > 0);
  }
  public void _t8B() {
    throw new NativeException(301, "Timeout: no HTTP/2 frame arrived on stream " + streamId + ".");
  }
  // Frames are written as they are made, so there is nothing held back.
  public void _QQd() {
  }
  public void _yQf(byte[] data, int length, bool endStream) {
    connection.NotifyTransport(1, StringUtil._cQj(data, 0, length));
  }

  // HPACK: a field found whole in the table is sent indexed, else as a literal without indexing
  // (the name indexed when the table has it).
  public static byte[] EncodeHeaders(ObjectList headers, StaticTable table) {
    ByteBuffer2 block = new ByteBuffer2();
    for (int i = 0; i < headers.Count; i++) {
      HeaderField field = (HeaderField)headers[i];
      int index = table.FindEntry(field);
      if (index > 0) {
        WriteInteger(block, 0x80, 7, index);
        continue;
      }
      index = table.FindNameIndex(field.GetName());
      WriteInteger(block, 0, 4, index > 0 ? index : 0);
      if (index <= 0) {
        WriteString(block, field.GetName());
      }
      WriteString(block, field.GetValue());
    }
    return block._abG();
  }
  public static ObjectList DecodeHeaders(byte[] block, StaticTable table, int maxTableSize) {
    ObjectList fields = new ObjectList();
    int[] pos = { 0 };
    while (pos[0] < block.Length) {
      int first = block[pos[0]];
      if ((first & 0x80) != 0) {
        HeaderField entry = GetEntry(table, ReadInteger(block, pos, 7));
        fields.Add(new HeaderField(entry.GetName(), entry.GetValue()));
      }
      else if ((first & 0xE0) == 0x20) {
        table.EvictToSize(ReadInteger(block, pos, 5));
      }
      else {
        bool indexed = (first & 0x40) != 0;
        int nameIndex = ReadInteger(block, pos, indexed ? 6 : 4);
        string name = nameIndex > 0 ? GetEntry(table, nameIndex).GetName() : ReadString(block, pos);
        string value = ReadString(block, pos);
        if (indexed) {
          table.InsertEntry(name, value);
          table.EvictToSize(maxTableSize);
        }
        fields.Add(new HeaderField(name, value));
      }
    }
    return fields;
  }
  private static HeaderField GetEntry(StaticTable table, int index) {
    try {
      return table.GetEntry(index);
    }
    catch (ArgumentOutOfRangeException) {
      throw new NativeException(Http2Frame.CompressionError, "COMPRESSION_ERROR: header table index " + index + " is out of range.");
    }
  }
  private static void WriteInteger(ByteBuffer2 block, int pattern, int prefixBits, int value) {
    int max = (1 << prefixBits) - 1;
    if (value < max) {
      block._dmE((byte)(pattern | value));
      return;
    }
    block._dmE((byte)(pattern | max));
    for (value -= max; value >= 128; value >>= 7) {
      block._dmE((byte)((value & 127) | 128));
    }
    block._dmE((byte)value);
  }
  private static void WriteString(ByteBuffer2 block, string text) {
    byte[] bytes = StringUtil._eXH(text);
    WriteInteger(block, 0, 7, bytes.Length);
    block._j6j(bytes);
  }
  private static int ReadInteger(byte[] block, int[] pos, int prefixBits) {
    int max = (1 << prefixBits) - 1;
    int value = block[pos[0]++] & max;
    if (value < max) {
      return value;
    }
    for (int shift = 0; ; shift += 7) {
      if (pos[0] >= block.Length || shift > 28) {
        throw new NativeException(Http2Frame.CompressionError, "COMPRESSION_ERROR: truncated header block integer.");
      }
      int next = block[pos[0]++];
      value += (next & 127) << shift;
      if ((next & 128) == 0) {
        return value;
      }
    }
  }
  private static string ReadString(byte[] block, int[] pos) {
    if (pos[0] >= block.Length) {
      throw new NativeException(Http2Frame.CompressionError, "COMPRESSION_ERROR: truncated header block.");
    }
    bool huffman = (block[pos[0]] & 0x80) != 0;
    int length = ReadInteger(block, pos, 7);
    if (huffman) {
      throw new NativeException(Http2Frame.CompressionError, "COMPRESSION_ERROR: Huffman-coded header strings are not supported.");
    }
    if (length > block.Length - pos[0]) {
      throw new NativeException(Http2Frame.CompressionError, "COMPRESSION_ERROR: truncated header block.");
    }
    string text = StringUtil.DecodeString(block, pos[0], length);
    pos[0] += length;
    return text;
  }
}
}
