/*
 * Makes a SocketAsyncEventArgs operation awaitable. A compare-exchange on the continuation field
 * settles the race between the Completed event and the await's OnCompleted registration.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake
{
  internal sealed class SocketAwaiter : INotifyCompletion
  {
    internal System.Action continuation;
    internal SocketAsyncEventArgs eventArgs;
    internal bool isCompleted = true;

    [DebuggerHidden]
    public SocketAwaiter(SocketAsyncEventArgs e)
    {
      if (e == null)
      {
        throw new System.ArgumentNullException("eventArgs");
      }
      eventArgs = e;
      // The handler stays attached for the awaiter's lifetime, so one awaiter serves every
      // operation on these event args.
      e.Completed += OnEventCompleted;
    }

    private static readonly Action Sentinel = () => { };

    /// <summary>
    /// Must run before each operation; otherwise the Sentinel left by the last completion makes
    /// OnCompleted run the next continuation at once.
    /// </summary>
    internal void Reset()
    {
      isCompleted = false;
      continuation = null;
    }

    public SocketAwaiter GetAwaiter()
    {
      return this;
    }

    public bool IsCompleted
    {

      get
      {
        return isCompleted;
      }
    }
    public void OnCompleted(System.Action continuation)
    {
      // Sentinel is a dummy: when the operation completes before a continuation is registered,
      // OnEventCompleted stores it in the continuation field to mark the operation as complete
      if (this.continuation == Sentinel || System.Threading.Interlocked.CompareExchange(ref this.continuation,
                  continuation, null) == Sentinel)
      {
        System.Threading.Tasks.Task.Run(continuation);
      }
    }

    [DebuggerHidden]
    public void GetResult()
    {
      if (eventArgs.SocketError != SocketError.Success)
      {
        throw new SocketException((int)eventArgs.SocketError);
      }
    }

    private void OnEventCompleted(object sender, SocketAsyncEventArgs args)
    {
      // A registered continuation runs inline on the completing thread. If none is registered yet,
      // Sentinel is stored and OnCompleted later queues the continuation with Task.Run.
      var action = continuation ?? Interlocked.CompareExchange(ref continuation, Sentinel, null);

      if (action != null)
      {
        action();
      }
    }
  }
}
