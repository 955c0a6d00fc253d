/*
 * Async wrappers on the Grpc client, each forwarding one read, write, reset or XPath check to the
 * inner object `obj`. Every method follows the same order. It runs RTKCheck, then waits on its own
 * guard unless the component is disposed. It hands its token to `obj` through WaitAsync and awaits
 * the inner call. In finally it hands `obj` CancellationToken.None and then releases the guard.
 * Errors of the inner IPWorksGrpcException type go through CheckCancelException before being
 * rewrapped as this namespace's exception type.
 */
using System;
using System.Threading;

namespace nsoftware.@async.IPWorks {
	/// <summary>
	/// The Grpc component is a gRPC client that can be used to connect to a gRPC server.
	/// </summary>
	public partial class Grpc: ipworks.IGrpcEventSource
	{
		/// <summary>
		/// Reads.
		/// </summary>
		public async System.Threading.Tasks.Task<int> ReadInt32Async(CancellationToken cancellationToken) {
			// RTKCheck sits outside the try, so anything it throws is not rewrapped and happens
			// before any guard is held.
			RTKCheck();

			// Records whether this call took the guard, so finally releases only a slot this call
			// actually holds.
			bool acquired = false;
			try {
				// ReadInt32Guard serializes only ReadInt32Async calls; each other method waits on
				// its own guard, so for example a ReadInt32Async and a WriteStringAsync can reach
				// `obj` at the same time. After disposal the guard is skipped and the call goes
				// straight to `obj`.
				if (!disposed) { await ReadInt32Guard.WaitAsync(cancellationToken); acquired = true; }
				// The token is handed over before the read starts, so the read that follows is
				// tied to this call's token.
				obj.WaitAsync(cancellationToken);
				return await obj.ReadInt32Async();
			}
			catch(ipworks.IPWorksGrpcException e) {
				// Only the inner exception type is caught here; any other exception leaves the
				// method unwrapped.
				CheckCancelException(e);
				throw new IPWorksGrpcException(e);
			}
			finally {
				// The inner object gets CancellationToken.None on every exit path of a call that held
				// the guard or ran without it, so this call's token does not stay attached to later
				// operations.
				if (acquired || disposed) obj.WaitAsync(CancellationToken.None);
				// The release comes after the token reset, so the next caller queued on this guard
				// finds `obj` already holding CancellationToken.None.
				if (!disposed && acquired) ReadInt32Guard.Release(); }
		}
		/// <summary>
		/// Reads.
		/// </summary>
		public async System.Threading.Tasks.Task<long> ReadInt64Async(CancellationToken cancellationToken) {
			RTKCheck();

			bool acquired = false;
			try {
				// If the wait on the guard ends in an exception, for example on cancellation,
				// acquired stays false. Unless the component is disposed, finally then neither
				// resets the token nor releases the guard.
				if (!disposed) { await ReadInt64Guard.WaitAsync(cancellationToken); acquired = true; }
				obj.WaitAsync(cancellationToken);
				return await obj.ReadInt64Async();
			}
			catch(ipworks.IPWorksGrpcException e) {
				CheckCancelException(e);
				throw new IPWorksGrpcException(e);
			}
			finally {
				if (acquired || disposed) obj.WaitAsync(CancellationToken.None);
				if (!disposed && acquired) ReadInt64Guard.Release(); }
		}
		/// <summary>
		/// Reads.
		/// </summary>
		public async System.Threading.Tasks.Task<int> ReadSint32Async(CancellationToken cancellationToken) {
			RTKCheck();

			bool acquired = false;
			try {
				if (!disposed) { await ReadSint32Guard.WaitAsync(cancellationToken); acquired = true; }
				obj.WaitAsync(cancellationToken);
				return await obj.ReadSint32Async();
			}
			catch(ipworks.IPWorksGrpcException e) {
				CheckCancelException(e);
				throw new IPWorksGrpcException(e);
			}
			finally {
				if (acquired || disposed) obj.WaitAsync(CancellationToken.None);
				if (!disposed && acquired) ReadSint32Guard.Release(); }
		}
		/// <summary>
		/// Reads.
		/// </summary>
		public async System.Threading.Tasks.Task<long> ReadSint64Async(CancellationToken cancellationToken) {
			RTKCheck();

			bool acquired = false;
			try {
				if (!disposed) { await ReadSint64Guard.WaitAsync(cancellationToken); acquired = true; }
				obj.WaitAsync(cancellationToken);
				// Same sequence as ReadInt32Async, but with its own ReadSint64Guard and the 64-bit
				// result of the inner call.
				return await obj.ReadSint64Async();
			}
			catch(ipworks.IPWorksGrpcException e) {
				CheckCancelException(e);
				throw new IPWorksGrpcException(e);
			}
			finally {
				if (acquired || disposed) obj.WaitAsync(CancellationToken.None);
				if (!disposed && acquired) ReadSint64Guard.Release(); }
		}
		/// <summary>
		/// Skips the current value of the field being read.
		/// </summary>
		public async System.Threading.Tasks.Task ReadSkipAsync(CancellationToken cancellationToken) {
			RTKCheck();

			bool acquired = false;
			try {
				if (!disposed) { await ReadSkipGuard.WaitAsync(cancellationToken); acquired = true; }
				obj.WaitAsync(cancellationToken);
				// No value comes back, so only the guard and token handling differ from a plain
				// forward.
				await obj.ReadSkipAsync();
			}
			catch(ipworks.IPWorksGrpcException e) {
				CheckCancelException(e);
				throw new IPWorksGrpcException(e);
			}
			finally {
				if (acquired || disposed) obj.WaitAsync(CancellationToken.None);
				if (!disposed && acquired) ReadSkipGuard.Release(); }
		}
		/// <summary>
		/// Reads.
		/// </summary>
		public async System.Threading.Tasks.Task<string> ReadStringAsync(CancellationToken cancellationToken) {
			RTKCheck();

			bool acquired = false;
			try {
				if (!disposed) { await ReadStringGuard.WaitAsync(cancellationToken); acquired = true; }
				obj.WaitAsync(cancellationToken);
				// The string comes straight from the inner call with no conversion here.
				return await obj.ReadStringAsync();
			}
			catch(ipworks.IPWorksGrpcException e) {
				CheckCancelException(e);
				throw new IPWorksGrpcException(e);
			}
			finally {
				if (acquired || disposed) obj.WaitAsync(CancellationToken.None);
				if (!disposed && acquired) ReadStringGuard.Release(); }
		}
		/// <summary>
		/// Resets internal state of the object, allowing it to be reused.
		/// </summary>
		public async System.Threading.Tasks.Task ResetAsync(CancellationToken cancellationToken) {
			RTKCheck();

			bool acquired = false;
			try {
				if (!disposed) { await ResetGuard.WaitAsync(cancellationToken); acquired = true; }
				obj.WaitAsync(cancellationToken);
				// ResetGuard serializes calls to ResetAsync only, so a reset does not wait on read
				// or write calls made through the other methods.
				await obj.ResetAsync();
			}
			catch(ipworks.IPWorksGrpcException e) {
				CheckCancelException(e);
				throw new IPWorksGrpcException(e);
			}
			finally {
				if (acquired || disposed) obj.WaitAsync(CancellationToken.None);
				if (!disposed && acquired) ResetGuard.Release(); }
		}
		/// <summary>
		/// Determines whether the given XPath references a field in the message.
		/// </summary>
		/// <param name="xpath">The XPath expression to check.</param>
		public async System.Threading.Tasks.Task<bool> TryXPathAsync(string xpath, CancellationToken cancellationToken) {
			RTKCheck();

			bool acquired = false;
			try {
				if (!disposed) { await TryXPathGuard.WaitAsync(cancellationToken); acquired = true; }
				obj.WaitAsync(cancellationToken);
				// The xpath is passed through unchanged and the inner result is returned as is.
				return await obj.TryXPathAsync(xpath);
			}
			catch(ipworks.IPWorksGrpcException e) {
				CheckCancelException(e);
				throw new IPWorksGrpcException(e);
			}
			finally {
				if (acquired || disposed) obj.WaitAsync(CancellationToken.None);
				if (!disposed && acquired) TryXPathGuard.Release(); }
		}
		/// <summary>
		/// Writes.
		/// </summary>
		/// <param name="value">Value to be written.</param>
		public async System.Threading.Tasks.Task WriteBoolAsync(bool value, CancellationToken cancellationToken) {
			RTKCheck();

			bool acquired = false;
			try {
				if (!disposed) { await WriteBoolGuard.WaitAsync(cancellationToken); acquired = true; }
				obj.WaitAsync(cancellationToken);
				// The bool is written through its own WriteBoolGuard, independent of the other
				// write methods.
				await obj.WriteBoolAsync(value);
			}
			catch(ipworks.IPWorksGrpcException e) {
				CheckCancelException(e);
				throw new IPWorksGrpcException(e);
			}
			finally {
				if (acquired || disposed) obj.WaitAsync(CancellationToken.None);
				if (!disposed && acquired) WriteBoolGuard.Release(); }
		}
		/// <summary>
		/// Writes.
		/// </summary>
		/// <param name="value">Value to be written.</param>
		public async System.Threading.Tasks.Task WriteBytesAsync(byte[] value, CancellationToken cancellationToken) {
			RTKCheck();

			bool acquired = false;
			try {
				if (!disposed) { await WriteBytesGuard.WaitAsync(cancellationToken); acquired = true; }
				obj.WaitAsync(cancellationToken);
				// The array reference is passed to `obj` as given, with no check for null or empty
				// here.
				await obj.WriteBytesAsync(value);
			}
			catch(ipworks.IPWorksGrpcException e) {
				CheckCancelException(e);
				throw new IPWorksGrpcException(e);
			}
			finally {
				if (acquired || disposed) obj.WaitAsync(CancellationToken.None);
				if (!disposed && acquired) WriteBytesGuard.Release(); }
		}
		/// <summary>
		/// Writes.
		/// </summary>
		/// <param name="value">Value to be written.</param>
		public async System.Threading.Tasks.Task WriteStringAsync(string value, CancellationToken cancellationToken) {
			RTKCheck();

			bool acquired = false;
			try {
				if (!disposed) { await WriteStringGuard.WaitAsync(cancellationToken); acquired = true; }
				obj.WaitAsync(cancellationToken);
				// The string goes to `obj` as given, with no check for null here.
				await obj.WriteStringAsync(value);
			}
			catch(ipworks.IPWorksGrpcException e) {
				CheckCancelException(e);
				throw new IPWorksGrpcException(e);
			}
			finally {
				if (acquired || disposed) obj.WaitAsync(CancellationToken.None);
				// The guard is released only when this call took it and the component is not
				// disposed; a disposed component releases nothing.
				if (!disposed && acquired) WriteStringGuard.Release(); }
		}
	}
}
