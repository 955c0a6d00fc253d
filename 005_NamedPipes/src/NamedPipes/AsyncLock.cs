using System.Threading;
using System.Threading.Tasks;

namespace NamedPipes {
  // One call at a time into an engine. A call made from inside the owning call's flow (an event
  // handler raised by it) does not enter again and runs without waiting.
  internal class AsyncLock {
    private readonly SemaphoreSlim gate = new SemaphoreSlim(1, 1);
    private readonly AsyncLocal<object> flow = new AsyncLocal<object>();
    private object owner;

    // True when the lock was taken (false for a call from inside the owner's flow).
    public async Task<bool> EnterAsync(CancellationToken cancellationToken) {
      object o = owner;
      if (o != null && flow.Value == o) {
        return false;
      }
      await gate.WaitAsync(cancellationToken);
      return true;
    }

    // The entered call holds the lock until Exit.
    public void AcquireOwner() {
      object o = new object();
      flow.Value = o;
      owner = o;
    }
    public void Acquire() { AcquireOwner(); }

    // Gives the lock up at once: the call only waited for the one before it.
    public void Release() { gate.Release(); }

    public void Exit(bool entered) {
      if (entered && owner != null && flow.Value == owner) {
        owner = null;
        gate.Release();
      }
    }
    public void TryRelease(bool entered) { Exit(entered); }
  }
}
