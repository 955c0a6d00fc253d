/*
 * Async plumbing for sockets, streams, cancellation and locking. SocketAwaitable lets code await a
 * reused SocketAsyncEventArgs. Each extension in SocketAwaitableExtensions resets it, starts the
 * socket operation, and marks it completed when the operation finished synchronously; otherwise
 * the Completed event resumes the awaiting code, and a sentinel continuation settles the race
 * between completion and registration. CancellationScope keeps an async-local chain of
 * cancellation tokens that EnterScope pushes and ExitScope pops. AsyncReentrantLock guards a
 * one-slot semaphore with a per-flow key, so an owning flow or thread does not wait on itself and
 * the owner can lend the lock to waiters and take it back.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake
{
    internal sealed class SocketAwaitable : INotifyCompletion
    {
        /// <summary>
        /// The sentinel marks that the operation already completed before a continuation was
        /// registered; it does nothing and is only compared by reference.
        /// </summary>
        private static readonly Action sentinel = new Action(SentinelHolder.Instance.OnSentinel);

        internal Action continuation;
        internal SocketAsyncEventArgs eventArgs;
        internal bool isConnect;
        /// <summary>
        /// Starts true, so an awaitable that was never reset reports itself completed; Reset sets
        /// it false, and only the extension methods set it true again, when the socket call
        /// finished synchronously.
        /// </summary>
        internal bool isCompleted = true;

        [System.Diagnostics.DebuggerHidden]
        public SocketAwaitable(SocketAsyncEventArgs eventArgs)
        {
            if (eventArgs == null) { throw new ArgumentNullException(nameof(eventArgs)); }
            this.eventArgs = eventArgs;
            // The handler is attached once, so the same awaitable and event args can serve
            // successive operations, each started after Reset.
            eventArgs.Completed += OnSocketCompleted;
        }

        internal void Reset()
        {
            isCompleted = false;
            // Clearing continuation, which may still hold the sentinel from the previous
            // operation, keeps the next registration from being run at once as if that operation
            // had already completed.
            continuation = null;
            isConnect = false;
        }

        public SocketAwaitable GetAwaiter() { return this; }

        public bool IsCompleted => isCompleted;

        public void OnCompleted(Action continuation)
        {
            // If completion already stored the sentinel, the continuation runs at once. Otherwise
            // it is stored with CompareExchange, and if that finds the sentinel instead of null,
            // completion won the race and the continuation runs here. A successful store leaves it
            // for OnSocketCompleted to invoke.
            if (ReferenceEquals(this.continuation, sentinel) ||
                Interlocked.CompareExchange(ref this.continuation, continuation, null) == sentinel)
            {
                FlowSuppression.RunTask(continuation);
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public void GetResult()
        {
            // Only SocketError is checked, so callers read transferred bytes or accepted sockets
            // from eventArgs themselves. A failed connect with a known remote endpoint throws
            // SocketExceptionWithEndPoint; every other failure throws a plain SocketException with
            // the same error code.
            if (eventArgs.SocketError != SocketError.Success)
            {
                if (isConnect && eventArgs.RemoteEndPoint != null)
                {
                    throw new SocketExceptionWithEndPoint((int)eventArgs.SocketError, eventArgs.RemoteEndPoint.ToString());
                }
                else
                {
                    throw new SocketException((int)eventArgs.SocketError);
                }
            }
        }


        private void OnSocketCompleted(object sender, SocketAsyncEventArgs args)
        {
            // A registered continuation is invoked directly. Otherwise the sentinel is swapped
            // into the empty slot; CompareExchange returns the previous value, so null means the
            // sentinel is now stored for OnCompleted to find, and non-null is a continuation
            // registered in between, invoked here.
            Action action = continuation ?? Interlocked.CompareExchange(ref continuation, sentinel, null);
            if (action != null)
            {
                action();
            }
        }

        [Serializable]
        private sealed class SentinelHolder
        {
            public static readonly SentinelHolder Instance = new SentinelHolder();

            internal void OnSentinel()
            {
            }
        }
    }

    [System.Serializable]
    internal sealed class SocketExceptionWithEndPoint : SocketException
    {
        private readonly string m_endPoint;
        public SocketExceptionWithEndPoint(int errorCode, string endPoint) : base(errorCode) { m_endPoint = endPoint; }

        public override string Message
        {
            // When an endpoint was given, its text is appended to the base message after a single
            // space.
            get { return m_endPoint == null ? base.Message : base.Message + " " + m_endPoint; }
        }
    }

    static class SocketAwaitableExtensions
    {
        public static SocketAwaitable ConnectAwaitable(this Socket socket, SocketAwaitable awaitable)
        {
            awaitable.Reset();
            awaitable.isConnect = true; // connect are the only ops that use the remote address as part of the error message
            // ConnectAsync returns false when it finished synchronously, and the Completed event
            // is then not raised, so isCompleted must be set here or the await would never resume.
            if (!socket.ConnectAsync(awaitable.eventArgs))
            {
                awaitable.isCompleted = true;
            }
            return awaitable;
        }

        public static SocketAwaitable ReceiveAwaitable(this Socket socket, SocketAwaitable awaitable)
        {
            awaitable.Reset();
            // Same synchronous-completion rule as ConnectAwaitable; isConnect stays false after
            // Reset, so receive errors carry no endpoint text.
            if (!socket.ReceiveAsync(awaitable.eventArgs))
            {
                awaitable.isCompleted = true;
            }
            return awaitable;
        }

        public static SocketAwaitable SendAwaitable(this Socket socket, SocketAwaitable awaitable)
        {
            awaitable.Reset();
            if (!socket.SendAsync(awaitable.eventArgs))
            {
                awaitable.isCompleted = true;
            }
            return awaitable;
        }

        public static SocketAwaitable SendToAwaitable(this Socket socket, SocketAwaitable awaitable)
        {
            awaitable.Reset();
            if (!socket.SendToAsync(awaitable.eventArgs))
            {
                awaitable.isCompleted = true;
            }
            return awaitable;
        }

        public static SocketAwaitable AcceptAwaitable(this Socket socket, SocketAwaitable awaitable)
        {
            awaitable.Reset();
            if (!socket.AcceptAsync(awaitable.eventArgs))
            {
                awaitable.isCompleted = true;
            }
            return awaitable;
        }
    }

    static class AsyncExtensions
    {
        public static int GetBagCount<T0>(this ConcurrentBag<T0> bag)
        {
            return bag.Count;
        }

        public static void ClearBag<T0>(this ConcurrentBag<T0> bag)
        {
            // TryTake runs until Count reaches zero, removing one item at a time, so items added
            // concurrently while the loop runs are removed as well.
            while (bag.Count > 0)
            {
                T0 item;
                bag.TryTake(out item);
            }
        }

        public static System.Threading.Tasks.Task WriteBytesAsync(this Stream stream, byte[] buffer, int offset, int count)
        {
            return stream.WriteAsync(buffer, offset, count);
        }

        public static System.Threading.Tasks.Task<int> ReadBytesAsync(this Stream stream, byte[] buffer, int offset, int count)
        {
            return stream.ReadAsync(buffer, offset, count);
        }


        public static async System.Threading.Tasks.Task<byte[]> ComputeHashAsync(this HashAlgorithm hashAlgorithm, Stream stream)
        {
            // Initialize resets any earlier state, so the digest covers only this stream.
            hashAlgorithm.Initialize();

            // Reads 32 KiB at a time until ReadAsync returns 0 at end of stream.
            byte[] buffer = new byte[32 * 1024];
            int bytesRead;
            while ((bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
            {
                hashAlgorithm.TransformBlock(buffer, 0, bytesRead, null, 0);
            }
            // A zero-length final block finishes the computation, after which Hash holds the
            // digest; an empty stream gives the hash of no data.
            hashAlgorithm.TransformFinalBlock(buffer, 0, 0);

            return hashAlgorithm.Hash;
        }
    }

    internal sealed class AsyncStringHolder
    {
        /// <summary>
        /// Each async flow sees its own value, and a value set inside an awaited async method does
        /// not flow back to the caller after it returns.
        /// </summary>
        private readonly AsyncLocal<string> currentValue = new AsyncLocal<string>();

        public string CurrentToken
        {
            get { return currentValue.Value; }
            set { currentValue.Value = value; }
        }
    }

    internal sealed class CancellationNode
    {
        internal readonly System.Threading.CancellationToken token;
        /// <summary>
        /// The scope that was current when this node's scope was entered, restored by ExitScope.
        /// </summary>
        internal readonly CancellationNode parent;

        internal CancellationNode(System.Threading.CancellationToken token, CancellationNode parent)
        {
            this.token = token;
            this.parent = parent;
        }
    }


    static class CancellationScope
    {
        private static readonly AsyncLocal<CancellationNode> currentNode = new AsyncLocal<CancellationNode>();

        private static CancellationNode Current
        {
            get { return currentNode.Value; }
        }
        private static void SetCurrent(CancellationNode node) { currentNode.Value = node; }
        private static CancellationNode CreateNode(System.Threading.CancellationToken token, CancellationNode parent)
        {
            return new CancellationNode(token, parent);
        }
        private static void ReleaseNode(CancellationNode node)
        {
        }



        public static System.Threading.CancellationToken CurrentToken
        {
            get
            {
                // Outside any scope the result is CancellationToken.None, which is never
                // cancelled.
                CancellationNode bag = Current;
                if (bag != null)
                {
                    return bag.token;
                }

                return System.Threading.CancellationToken.None;
            }
        }

        public static CancellationNode EnterScope(System.Threading.CancellationToken token)
        {
            // ExitScope resets to this node's parent whatever scope is current at that moment, so
            // scopes have to be exited in the reverse order of entry.
            CancellationNode keepAliveCancels = CreateNode(token, Current);
            SetCurrent(keepAliveCancels);

            return keepAliveCancels;
        }

        public static void ExitScope(CancellationNode node)
        {
            // A null node does nothing, so ExitScope can be passed a node from a scope that was
            // never entered.
            if (node == null)
            {
                return;
            }

            SetCurrent(node.parent);
            ReleaseNode(node);
        }
    }

    sealed class AsyncReentrantLock
    {
        /// <summary>
        /// A count of one: whoever completed WaitAsync holds the lock until the matching Release.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Holds the flow-local key; it matches currentKey only in the flow that owns the
        /// semaphore.
        /// </summary>
        private readonly AsyncStringHolder keyHolder = new AsyncStringHolder();
        /// <summary>
        /// Per-thread nesting depth from IncrementActive, which lets code on a thread already
        /// inside an active section skip waiting.
        /// </summary>
        private readonly ThreadLocal<int> threadDepth = new ThreadLocal<int>();
        private readonly object syncRoot = new object();
        /// <summary>
        /// Keys lent out by TryTakeReleasableKey; the value turns true when ReleaseCurrentKey runs
        /// for that key while it is on loan.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, bool> pendingReleases = new System.Collections.Generic.Dictionary<string, bool>();

        private volatile string currentKey;

        /// <summary>
        /// activeCount counts active sections across all threads; waiterCount counts callers
        /// blocked in semaphore.WaitAsync, from either WaitForLockAsync or ReleaseKeyAsync.
        /// </summary>
        private int activeCount;
        private int waiterCount;
        public void IncrementActive()
        {
            Interlocked.Increment(ref activeCount);
            threadDepth.Value++;
        }

        public void DecrementActive()
        {
            threadDepth.Value--;
            Interlocked.Decrement(ref activeCount);
        }

        public async Task<bool> WaitForLockAsync(System.Threading.CancellationToken token)
        {
            // Returns false without waiting when this thread is inside an active section, or when
            // this flow owns the lock while any section is active; true means the semaphore has
            // just been taken by the caller.
            if (threadDepth.Value > 0)
            {
                return false;
            }

            string key = keyHolder.CurrentToken;
            if (key != null && key == currentKey && Volatile.Read(ref activeCount) > 0)
            {
                return false;
            }

            Interlocked.Increment(ref waiterCount);
            try
            {
                // If the token is cancelled, WaitAsync throws OperationCanceledException, and the
                // finally block still decrements the waiter count.
                await semaphore.WaitAsync(token);
            }
            finally
            {
                Interlocked.Decrement(ref waiterCount);
            }
            return true;
        }

        public string TryTakeReleasableKey()
        {
            // Fast path: no thread is currently waiting in WaitForLockAsync, so there
            // is no one to barge against.  Skips the lock, dictionary
            // lookup, and token read on uncontended code paths.
            if (Volatile.Read(ref waiterCount) == 0)
            {
                return null;
            }

            // Lending is refused while any section is active, on this thread or any other.
            if (threadDepth.Value > 0 || Volatile.Read(ref activeCount) > 0)
            {
                return null;
            }

            string key = keyHolder.CurrentToken;
            if (key == null)
            {
                return null;
            }

            lock (syncRoot)
            {
                // Only the flow whose key owns the lock can lend it. The key is marked pending
                // with false before the semaphore is released, so ReleaseCurrentKey can tell that
                // it is on loan.
                if (key != currentKey)
                {
                    return null;
                }

                currentKey = null;
                pendingReleases[key] = false;
            }

            // The semaphore is released outside the lock so that a waiter can take it; the
            // returned key must later be passed to ReleaseKeyAsync to take the lock back.
            semaphore.Release();
            return key;
        }

        public async Task ReleaseKeyAsync(string key)
        {
            // Counting the lender as a waiter keeps TryTakeReleasableKey off its fast path while
            // the lender waits to get the lock back.
            Interlocked.Increment(ref waiterCount);
            try
            {
                await semaphore.WaitAsync().ConfigureAwait(false);
            }
            finally
            {
                Interlocked.Decrement(ref waiterCount);
            }

            bool signalled;
            lock (syncRoot)
            {
                pendingReleases.TryGetValue(key, out signalled);
                pendingReleases.Remove(key);
                // False means the owner has not released during the loan, so ownership returns to
                // key. True means ReleaseCurrentKey already ran and skipped its release, so the
                // semaphore just taken is released here to complete that release.
                if (!signalled)
                {
                    currentKey = key;
                }
            }

            if (signalled)
            {
                semaphore.Release();
            }
        }

        public void AcquireKey()
        {
            // A fresh GUID string for each acquisition, stored both in the flow-local holder and
            // as the owning key; WaitForLockAsync and TryTakeReleasableKey compare the two.
            string key = System.Guid.NewGuid().ToString("N");
            keyHolder.CurrentToken = key;
            currentKey = key;
        }

        public void ReleaseCurrentKey(bool release)
        {
            // With release false nothing happens, not even clearing the flow's key.
            if (!release)
            {
                return;
            }

            string key = keyHolder.CurrentToken;

            keyHolder.CurrentToken = null;

            lock (syncRoot)
            {
                // While the key is lent, the semaphore is already released, so this only marks it
                // true and ReleaseKeyAsync releases after reacquiring; otherwise ownership is
                // cleared and the semaphore released now.
                if (key != null && pendingReleases.ContainsKey(key))
                {
                    pendingReleases[key] = true;
                    return;
                }

                currentKey = null;
            }

            semaphore.Release();
        }
    }
}
