/*
 * Builds and reads HTTP/2 RST_STREAM frames, whose payload is a single four-byte error code set
 * before SerializeAsync or filled in by ParseAsync.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake
{
  // Reset Stream Frame
  internal class RstStreamFrame : Http2Frame {
    private int _errorCode;

    public void SetErrorCode(int value) {
      _errorCode = value;
    }

    public int GetErrorCode() {
      return _errorCode;
    }

    // Serialize Reset Stream Frame
    override public async Task<byte[]> SerializeAsync()
    {
      ByteBuffer2 buffer = new ByteBuffer2();

      buffer.PutInt32(_errorCode);
      // Type 3 is RST_STREAM; type and payload must be set before the base SerializeAsync produces
      // the final bytes.
      SetFrameType(3);
      SetPayload(buffer.ToByteArray());

      return await base.SerializeAsync().ConfigureAwait(false);
    }


    // Parse Reset Stream Frame
    override public async Task ParseAsync(byte[] data)
    {
      await base.ParseAsync(data).ConfigureAwait(false);

      ByteBuffer2 reader = new ByteBuffer2(GetPayload());
      _errorCode = reader.TakeInt32();
    }


    public RstStreamFrame() { }
  }
}
