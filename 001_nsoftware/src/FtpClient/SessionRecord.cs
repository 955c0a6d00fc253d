/*
 * Plain mutable record of public fields, with no methods or checks of its own.
 */
using System;

namespace FtpClient {
internal class SessionRecord {
  public bool IsEnabled;
  public int Padding;
  public DomainLocator.DeviceHandler Target;
  public int RetryCount;
  public Exception LastError;
  public long ElapsedTicks;
  /// <summary>
  /// Starts as an empty array, not null.
  /// </summary>
  public byte[] Payload = new byte[0];
  public IntPtr Handle = IntPtr.Zero;
}
}
