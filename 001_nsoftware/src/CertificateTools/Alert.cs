/*
 * Holds a two-byte alert: ToBytes writes the Level byte then the Description byte, and Parse reads
 * them back in the same order; IsFatal and IsCloseNotify test for the values the field comments
 * name.
 */
namespace CertificateTools {
internal class Alert {
  /// <summary>
  /// 2 for Fatal
  /// </summary>
  public int Level;
  /// <summary>
  /// 0 for Close notify
  /// </summary>
  public int Description;

  public bool IsFatal() {
    return Level == 2;
  }

  public bool IsCloseNotify() {
    return Description == 0;
  }

  public string GetDescriptionText() {
    return BitLength.GetAlertText(Description);
  }

  public byte[] ToBytes() {
    FrameBuffer bytes = new FrameBuffer();
    bytes.WriteUInt8(Level);
    bytes.WriteUInt8(Description);
    return bytes.ToArray();
  }

  public void Parse(byte[] data) {
    FrameBuffer alertBytes = new FrameBuffer(data);
    Level = alertBytes.ReadByte();
    // Only the first two bytes are read, so any bytes after them are ignored.
    Description = alertBytes.ReadByte();
  }
}
}
