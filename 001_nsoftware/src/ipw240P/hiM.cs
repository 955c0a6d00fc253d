/*
 * Each read first calls the listener's l when the source's g check holds, then returns the
 * source's Q(8).
 */
namespace ipw240p {
  internal sealed class hiM : hap {
    private hsk source = null;
    private hsT listener = null;

    public hiM(hsk source, hsT listener) {
      this.source = source;
      this.listener = listener;
    }

    public override int CW() {
      if (source.g()) listener.l();
      return source.Q(8);
    }
  }
}
