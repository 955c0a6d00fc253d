/*
 * Defines an empty settings type and two adapters whose qx callback passes the processed count and
 * percentage to a held receiver, dropping the byte data and text; their other callbacks do
 * nothing.
 */
namespace ipc220m {
  internal sealed class EmptySettings : WWc {
    public EmptySettings() {}
  }

  internal sealed class ProgressRelay : WTc, WTJ {
    internal WTP receiver;

    public ProgressRelay(WTP target) {
      receiver = target;
    }


    public void qx(byte[] data, string text, long processed, int percent) {
      // With a null receiver, progress is silently dropped rather than throwing.
      if (receiver != null) receiver.bV(processed, percent);
    }

    public void bq(string[] names, bool[] flags) { }
    public void U(string name, int first, int second, string detail, bool[] flags) { }
    public void bb(int code, bool[] flags) { }
    public void MM(int code) { }
  }


  internal sealed class SecondaryProgressRelay : WTB, WTJ {
    internal WTe receiver;

    public SecondaryProgressRelay(WTe target) {
      receiver = target;
    }


    public void qx(byte[] data, string text, long processed, int percent) {
      // Same as the first relay, but forwards to qZ.
      if (receiver != null) receiver.qZ(processed, percent);
    }

    public void bq(string[] names, bool[] flags) {}
    public void U(string name, int first, int second, string detail, bool[] flags) { }
    public void bb(int code, bool[] flags) { }
    public void MM(int code) { }
  }
}
