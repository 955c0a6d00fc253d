/*
 * Queues written blocks under a shared lock and hands them to a background thread that sends them
 * in order to a TcpClientSocket. WriteBytes copies each block into a list and adds its length to a
 * running byte count, and the first write starts the pump thread. The pump sends each block after
 * a header line built from its length and follows it with two bytes from LicenseChecker.Default.
 * It stops only after Close has been called and the list is empty.
 */
using System.Threading;

namespace TlsHandshake
{
internal class BufferedPumpStream : Common.StreamAdapter {
  /// <summary>
  /// Bytes copied in but not yet taken by the pump; raised in WriteBytes and lowered in Pump, both
  /// under syncRoot.
  /// </summary>
  private long queuedBytes;
  private object syncRoot;
  private bool closed = false;
  private Common.ObjectList chunks = new Common.ObjectList();
  private bool started = false;
  private TcpClientSocket socket;

  public BufferedPumpStream(object lockObject, TcpClientSocket target) {
    syncRoot = lockObject;
    socket = target;
  }

  /// <summary>
  /// Peeks at the first byte of the oldest queued block without removing it; returns -1 when
  /// nothing is queued.
  /// </summary>
  public override int ReadByte() {
    if (chunks.Count <= 0)
      return -1;
    byte[] first = (byte[]) chunks[0];
    return first[0];
  }

  public long GetQueuedBytes() {
    return queuedBytes;
  }

  public override void WriteBytes(byte[] data, int offset, int length) {
    lock (syncRoot) {
      chunks.Add(StringUtil._z0j(data, offset, length));
      queuedBytes += length;
    }
    if (!started) {
      started = true;
      FlowSuppression.StartThread(new Thread(Pump));
    }
  }

  public override void Close() {
    lock (syncRoot) {
      closed = true;
    }
  }

  /// <summary>
  /// Runs until Close, after the blocks still queued then are sent. Dequeueing under syncRoot keeps
  /// write order.
  /// </summary>
  private void Pump() {
    while (true) {
      lock (syncRoot) {
        if (chunks.Count > 0) {
          byte[] buf = (byte[]) chunks[0];
          chunks.RemoveAt(0);
          queuedBytes -= buf.Length;
          byte[] header = StringUtil.EncodeLabel(StringUtil._Rbh(buf.Length) + "\r\n");
          socket.SendTrackedAsync(header, 0, header.Length, 1);
          socket.SendTrackedAsync(buf, 0, buf.Length, 2);
          socket.SendTrackedAsync(LicenseChecker.Default, 0, 2, 1);
        } else if (closed) {
          break;
        } else {
          NetworkHelpers.DelayAsync(syncRoot, 20);
        }
      }
    }
  }
}

} // ns
