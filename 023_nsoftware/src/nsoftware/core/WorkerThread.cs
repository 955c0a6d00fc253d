/*
 * An internal thread type whose four constructors pass their arguments unchanged to ThreadBase,
 * adding no behavior of their own.
 */
using System.Windows.Forms;

namespace nsoftware.core {
internal class WorkerThread : ThreadBase {
  public WorkerThread() {
  }
  public WorkerThread(string name) : base(name) {
  }
  public WorkerThread(string name, string detail) : base(name, detail) {
  }
  public WorkerThread(string name, nsoftware.core.j2cs.ThreadGroupBase group) : base(name, group) {
  }
}
} //end of namespace
