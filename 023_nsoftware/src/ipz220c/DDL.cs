/*
 * Event sink that passes only progress callbacks, as position and percent, to the held DOA
 * object's IS method, and ignores overwrite, error and file events.
 */
namespace ipz220c {
  internal sealed class DDL : DOb, DON {
    internal DOA I;
    public DDL(DOA a) {
      I = a;
    }

    public void FireProgress(byte[] a, string b, long c, int d) {
      if (I != null) I.IS(c, d);
    }
    public void FireOverwrite(string[] a, bool[] b) { }
    public void FireError(string a, int b, int c, string d, bool[] e) { }
    public void FireBeginFile(int a, bool[] b) { }
    public void FireEndFile(int a) { }
  }
}
