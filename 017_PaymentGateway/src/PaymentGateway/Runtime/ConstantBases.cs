// Bases of the two constant holders (ibp60R.RF, quaviRen.GB), declared nowhere in the repo; written from their
// subclasses, which set the codes and pass the constructor values.
namespace ibp60R {
  internal class QT {
    protected readonly string First, Second;
    protected readonly int Number;
    protected readonly bool Flag;
    public QT(string first, string second, int number, bool flag) { First = first; Second = second; Number = number; Flag = flag; }
  }
}

namespace quaviRen {
  internal class En {
    protected internal static int H, U, w;
  }
}
