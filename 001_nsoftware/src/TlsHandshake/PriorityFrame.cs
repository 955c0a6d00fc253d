/*
 * Builds and reads HTTP/2 PRIORITY frames, whose payload is only a four-byte stream dependency
 * followed by a one-byte weight. Values are set before SerializeAsync and read back after
 * ParseAsync.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake
{

  // Priority Frame
  internal class PriorityFrame : Http2Frame {
    private int _streamDependency;
    private int _weight;


    public void SetStreamDependency(int value) {
      _streamDependency = value;
    }

    public void SetWeight(int value) {
      _weight = value;
    }

    public int GetStreamDependency() {
      return _streamDependency;
    }

    public int GetWeight() {
      return _weight;
    }

    // Serialize Priority Frame
    override public async Task<byte[]> SerializeAsync()
    {
      ByteBuffer2 buffer = new ByteBuffer2();

      buffer.PutInt32(_streamDependency);
      // Weight is masked to its low byte, so only 0 to 255 reach the wire; type 2 is PRIORITY.
      buffer.PutByte((byte)(_weight & 0xFF));
      SetFrameType(2);
      SetPayload(buffer.ToByteArray());

      return await base.SerializeAsync().ConfigureAwait(false);
    }


    // Parse Priority Frame
    override public async Task ParseAsync(byte[] data)
    {
      await base.ParseAsync(data).ConfigureAwait(false);

      ByteBuffer2 reader = new ByteBuffer2(GetPayload());
      _streamDependency = reader.TakeInt32();
      _weight = reader.TakeByte() & 0xFF;
    }


    public PriorityFrame() { }
  }
}
