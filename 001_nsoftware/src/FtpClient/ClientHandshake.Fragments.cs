using System;
using System.Threading.Tasks;

namespace FtpClient {
  internal partial class ClientHandshake : ISocketClient {
    /// <summary>
    /// Hands the held-back bytes in outputBuffer to ReadBytesAsync, advancing by however many each
    /// call takes; when a call takes none, ProcessHandshakeAsync runs before retrying, and the
    /// buffer is cleared only once every byte is taken.
    /// </summary>
    private async Task FlushPendingAsync() {
      if (exceptionSink == null || outputBuffer == null) {
        return;
      }

      int pendingValue = 0;
      while (pendingValue < outputBuffer.Length) {
        int written = await ReadBytesAsync(outputBuffer, pendingValue, outputBuffer.Length - pendingValue);
        pendingValue += written;
        if (written == 0) {
          await ProcessHandshakeAsync();
        }
      }

      outputBuffer = null;
    }

    /// <summary>
    /// Splits the data into chunks of at most MaxPacketSize, e.g. 16384 with totalLength 40000
    /// gives 16384, 16384 and 7232, each sent as record type 23.
    /// </summary>
    private async Task SendFragmentAsync(byte[] data, int offset, int totalLength, int recordType) {
      int remaining = totalLength;
      while (remaining > 0) {
        int chunkLength = Math.Min(MaxPacketSize, remaining);
        // Before each chunk, ProcessHandshakeAsync runs repeatedly for as long as IsConnected2()
        // holds on a client.
        while (IsConnected2() && !isServer) {
          await ProcessHandshakeAsync();
        }

        await SendEncryptedAlertAsync(23, context._6pi, data, offset, chunkLength);
        // Record type 2 passes the sink a separate chunk built from offset and chunkLength, and
        // type 3 passes it null.
        if (recordType == 2 && exceptionSink != null) {
          byte[] chunk = StringUtil._U8H(data, offset, chunkLength);
          exceptionSink._MGc(chunk);
        }
        else if (recordType == 3 && exceptionSink != null) {
          exceptionSink._MGc(null);
        }

        offset += chunkLength;
        remaining -= chunkLength;
      }
    }

    /// <summary>
    /// Reads the level byte and then the description byte; description 0 is handled before the
    /// level is checked.
    /// </summary>
    private async Task HandleAlertAsync(ByteBuffer2 reader) {
      byte level = reader._J4F();
      byte description = reader._J4F();
      string alertText = TlsConstants._cHd(description);
      if (description == 0) {
        await FlushAsync();
        FireStatus("Received ALERT_CLOSE_NOTIFY, closing SSL connection");
        // StartAsyncSetup runs only on the first close notice and its OAuthException is ignored;
        // the state is set either way.
        if (connectionState != ChangeCipherSpecType) {
          try {
            await StartAsyncSetup();
          } catch (OAuthException) { }
        }
        connectionState = ChangeCipherSpecType;
      }
      else if (level == 2) {
        await HandleExceptionAsync(new OAuthException(ErrorCodeDecode, "Received fatal alert: " + alertText));
      }
      else {
        FireStatus("Warning Alert: " + alertText);
      }
    }

    private async Task ReceiveFragmentAsync(ByteBuffer2 reader, int count) {
      if (exceptionSink == null) {
        return;
      }

      int written = 0;
      int position = reader._Fqg();
      byte[] buffer = reader._yYg();
      // Leftover bytes go out before new ones so the order is kept; if some are still refused, the
      // new count bytes are appended after them, e.g. 10 held, 4 taken, count 20 gives 26 bytes.
      if (outputBuffer != null) {
        written = await ReadBytesAsync(outputBuffer, 0, outputBuffer.Length);
        if (written < outputBuffer.Length) {
          ByteBuffer2 pending = new ByteBuffer2(outputBuffer.Length - written + count);
          pending._b9A(outputBuffer, written, outputBuffer.Length - written);
          pending._b9A(buffer, position, count);
          outputBuffer = pending._yYg();
          return;
        }
      }

      written = await ReadBytesAsync(buffer, position, count);
      if (written < count) {
        outputBuffer = StringUtil._U8H(buffer, position + written, count - written);
      }
      else {
        outputBuffer = null;
      }
    }

    private async Task<int> ReadBytesAsync(byte[] buffer, int offset, int count) {
      // With no sink, every byte counts as taken, so callers' loops end.
      if (exceptionSink == null) {
        return count;
      }

      return await exceptionSink._oTA(buffer, offset, count);
    }

    private async Task EndOfEarlyDataAsync() {
      // EndOfEarlyData is passed to SetServerNameAsync unless the state is AsciiPrintableStart,
      // and the state becomes 8 before the context calls.
      if (connectionState != AsciiPrintableStart) {
        await SetServerNameAsync("EndOfEarlyData");
      }

      connectionState = 8;
      context._4JI._8EC(context._4JI._oXh._jje());
      context._beH(context._NXc, context._31C);
      context._4JI._79d(context._31C);
      context._4JI._NmF(context._gRe);
      context._4JI._WNd();
    }

    private async Task ParseRecordAsync(ByteBuffer2 input, int remaining) {
      while (remaining > 0) {
        int start = input._Fqg();
        int length = input._klB(start + 1);
        // The length read at start+1 excludes the 4 header bytes; remaining 30 with length 10
        // takes a 14-byte record and leaves 16.
        int recordLength = length + 4;
        if (recordLength == remaining) {
          await SendMessageAsync(input);
          writeBuffer = null;
          remaining -= recordLength;
        }
        else if (recordLength < remaining) {
          ByteBuffer2 record = new ByteBuffer2(input._8Oc(recordLength));
          await SendMessageAsync(record);
          writeBuffer = null;
          remaining -= recordLength;
        }
        else {
          // An incomplete record is kept in writeBuffer from its start, and the loop ends.
          writeBuffer = input._nZh(start);
          remaining = 0;
        }
      }
    }
  }
}
