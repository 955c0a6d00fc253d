using Asn1Support;

namespace CertificateTools {
// The SETTINGS and WINDOW_UPDATE frames Http2Connection sends (written from its calls).
internal class SettingsFrame : Http2Frame {
  public const int MaxConcurrentStreamsId = 3;
  public const int InitialWindowSizeId = 4;
  private ObjectList settings = new ObjectList();
  public SettingsFrame() {
    SetFrameType(SettingsFrameType);
  }
  public void _sRh(int maxConcurrentStreams) {
    settings.Add(new int[] { MaxConcurrentStreamsId, maxConcurrentStreams });
  }
  public void _1De(int initialWindowSize) {
    settings.Add(new int[] { InitialWindowSizeId, initialWindowSize });
  }
  // Each setting is a 16-bit identifier and a 32-bit value.
  public override byte[] ToBytes() {
    FrameBuffer buffer = new FrameBuffer();
    for (int i = 0; i < settings.Count; i++) {
      int[] setting = (int[])settings[i];
      buffer._USd(setting[0]);
      buffer._SdB(setting[1]);
    }
    SetPayload(buffer._u7I());
    return base.ToBytes();
  }
}
internal class WindowUpdateFrame : Http2Frame {
  private int increment;
  public WindowUpdateFrame() {
    SetFrameType(WindowUpdateFrameType);
  }
  public void _1aC(int value) {
    increment = value;
  }
  public override byte[] ToBytes() {
    FrameBuffer buffer = new FrameBuffer();
    buffer._SdB(increment & 0x7fffffff);
    SetPayload(buffer._u7I());
    return base.ToBytes();
  }
}
}
