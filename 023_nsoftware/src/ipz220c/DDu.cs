/*
 * Event sink that passes only progress callbacks, as position and percent, to the held DOe
 * object's Ib method, and ignores overwrite, error and file events.
 */
namespace ipz220c {
  internal sealed class DDu : DOr, DON {
    internal DOe I;
    public DDu(DOe a) {
      I = a;
    }

    public void FireProgress(byte[] a, string c,
long d, int e) {
      if (I != null) I.Ib(d, e);
    }
    public void FireOverwrite(string[] rfiles, bool[] overwrite) { }
    public void FireError(string a, int b, int c,
        string d, bool[] e) { }
    public void FireBeginFile(int a, bool[] b) { }
    public void FireEndFile(int a) { }
  }
}
