/*
 * Writes single gRPC message field values asynchronously on the Grpc component, each method
 * handing its value to the shared core object obj. Every method follows the same path: RTKCheck,
 * then wait on that method's own guard unless the component is disposed, pass the caller's token
 * to obj through Marshal, await the core write, and turn a core error into IPWorksGrpcException
 * after CheckCancelException has seen it. The finally block clears the token before it releases
 * the guard, so the next caller that gets the guard never runs with an earlier caller's token.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using nsoftware.async.IPWorks;
using norviNor;

namespace nsoftware.async.IPWorks {
  #pragma warning disable CS1591, CS0067

  /// <summary>The Grpc component provides for constructions or parsing of gRPC calls.</summary>
  public partial class Grpc : System.ComponentModel.Component {
    #region Public Methods

    /// <summary>
    /// Writes Double message field.
    /// </summary>
    public async Task WriteDoubleAsync(string value, CancellationToken cancellationToken = default(CancellationToken)) {
      // RTKCheck runs before the guard is taken, so if it throws there is nothing to release or
      // clear.
      RTKCheck();
      // guarded records whether this call owns the guard, so the finally block releases only a
      // slot that this call actually took.
      bool guarded = false;
      try {
        try {
          // Once disposed is set, the call skips the guard and goes straight to the write without
          // waiting.
          if (!disposed) {
            // If the token is cancelled during the wait, WaitAsync throws
            // OperationCanceledException, which the CoreException handler does not catch; guarded
            // stays false, so nothing is released.
            await WriteDoubleGuard.WaitAsync(cancellationToken);
            guarded = true;
          }
          // The token stays on obj for the whole write and is only reset in the finally block.
          obj.Marshal(cancellationToken);
          await obj.WriteDoubleAsync(value);
        } catch (norviNor.CoreException ex) {
          // CheckCancelException sees the core error first; only if it returns does the error
          // reach the caller wrapped as IPWorksGrpcException.
          CheckCancelException(ex);
          throw new IPWorksGrpcException(ex);
        } // try ex
      } finally {
        // The token is cleared on exit by a call that held the guard or ran without it, so a later
        // call does not run against this call's token.
        if (guarded || disposed) obj.Marshal(CancellationToken.None);
        // For example, if the component is disposed while this call holds the guard, the finally
        // block still clears the token but skips Release.
        if (guarded && !disposed) WriteDoubleGuard.Release();
      }
    } // WriteDouble

    /// <summary>
    /// Writes the field number of a message field.
    /// </summary>
    public async Task WriteFieldNumberAsync(int value, CancellationToken cancellationToken = default(CancellationToken)) {
      RTKCheck();
      bool guarded = false;
      try {
        try {
          if (!disposed) {
            // A caller blocks here while another WriteFieldNumberAsync call holds this guard.
            await WriteFieldNumberGuard.WaitAsync(cancellationToken);
            guarded = true;
          }
          obj.Marshal(cancellationToken);
          // The int is passed unchanged; no range check happens at this layer.
          await obj.WriteFieldNumberAsync(value);
        } catch (norviNor.CoreException ex) {
          CheckCancelException(ex);
          throw new IPWorksGrpcException(ex);
        } // try ex
      } finally {
        // The token is cleared before the guard is released.
        if (guarded || disposed) obj.Marshal(CancellationToken.None);
        // The token was reset on the line above, so a waiter that gets the guard sets its own
        // token before it writes.
        if (guarded && !disposed) WriteFieldNumberGuard.Release();
      }
    } // WriteFieldNumber

    /// <summary>
    /// Writes Fixed32 message field.
    /// </summary>
    public async Task WriteFixed32Async(int value, CancellationToken cancellationToken = default(CancellationToken)) {
      RTKCheck();
      bool guarded = false;
      try {
        try {
          if (!disposed) {
            // The wait uses the caller's token, so cancelling it also ends a wait that is still
            // queued.
            await WriteFixed32Guard.WaitAsync(cancellationToken);
            guarded = true;
          }
          obj.Marshal(cancellationToken);
          // The int is forwarded as is, with no conversion here.
          await obj.WriteFixed32Async(value);
        } catch (norviNor.CoreException ex) {
          CheckCancelException(ex);
          throw new IPWorksGrpcException(ex);
        } // try ex
      } finally {
        if (guarded || disposed) obj.Marshal(CancellationToken.None);
        // A call that never got the guard, because the wait failed or the component was disposed,
        // skips this release.
        if (guarded && !disposed) WriteFixed32Guard.Release();
      }
    } // WriteFixed32

    /// <summary>
    /// Writes Fixed64 message field.
    /// </summary>
    public async Task WriteFixed64Async(long value, CancellationToken cancellationToken = default(CancellationToken)) {
      RTKCheck();
      bool guarded = false;
      try {
        try {
          if (!disposed) {
            // Same guard pattern as the other writers, with a long value.
            await WriteFixed64Guard.WaitAsync(cancellationToken);
            guarded = true;
          }
          obj.Marshal(cancellationToken);
          await obj.WriteFixed64Async(value);
        } catch (norviNor.CoreException ex) {
          CheckCancelException(ex);
          throw new IPWorksGrpcException(ex);
        } // try ex
      } finally {
        // This also runs for an unguarded call on a disposed component, so its token does not stay
        // on obj.
        if (guarded || disposed) obj.Marshal(CancellationToken.None);
        if (guarded && !disposed) WriteFixed64Guard.Release();
      }
    } // WriteFixed64

    /// <summary>
    /// Writes Float message field.
    /// </summary>
    public async Task WriteFloatAsync(string value, CancellationToken cancellationToken = default(CancellationToken)) {
      RTKCheck();
      bool guarded = false;
      try {
        try {
          if (!disposed) {
            // Like WriteDoubleAsync, this method takes its value as a string and passes it on
            // unchanged.
            await WriteFloatGuard.WaitAsync(cancellationToken);
            guarded = true;
          }
          obj.Marshal(cancellationToken);
          await obj.WriteFloatAsync(value);
        } catch (norviNor.CoreException ex) {
          CheckCancelException(ex);
          // Any CoreException is rethrown as the component's own exception type, with the core
          // exception passed to its constructor.
          throw new IPWorksGrpcException(ex);
        } // try ex
      } finally {
        if (guarded || disposed) obj.Marshal(CancellationToken.None);
        if (guarded && !disposed) WriteFloatGuard.Release();
      }
    } // WriteFloat

    /// <summary>
    /// Writes Int32 message field.
    /// </summary>
    public async Task WriteInt32Async(int value, CancellationToken cancellationToken = default(CancellationToken)) {
      RTKCheck();
      bool guarded = false;
      try {
        try {
          if (!disposed) {
            // Each of these writers waits on its own named guard.
            await WriteInt32Guard.WaitAsync(cancellationToken);
            guarded = true;
          }
          obj.Marshal(cancellationToken);
          await obj.WriteInt32Async(value);
        } catch (norviNor.CoreException ex) {
          CheckCancelException(ex);
          throw new IPWorksGrpcException(ex);
        } // try ex
      } finally {
        // The token is cleared before the guard is released.
        if (guarded || disposed) obj.Marshal(CancellationToken.None);
        if (guarded && !disposed) WriteInt32Guard.Release();
      }
    } // WriteInt32

    /// <summary>
    /// Writes Int64 message field.
    /// </summary>
    public async Task WriteInt64Async(long value, CancellationToken cancellationToken = default(CancellationToken)) {
      RTKCheck();
      bool guarded = false;
      try {
        try {
          if (!disposed) {
            await WriteInt64Guard.WaitAsync(cancellationToken);
            guarded = true;
          }
          obj.Marshal(cancellationToken);
          // The long is passed to the core unchanged.
          await obj.WriteInt64Async(value);
        } catch (norviNor.CoreException ex) {
          CheckCancelException(ex);
          throw new IPWorksGrpcException(ex);
        } // try ex
      } finally {
        if (guarded || disposed) obj.Marshal(CancellationToken.None);
        if (guarded && !disposed) WriteInt64Guard.Release();
      }
    } // WriteInt64

    /// <summary>
    /// Writes Sint32 message field.
    /// </summary>
    public async Task WriteSint32Async(int value, CancellationToken cancellationToken = default(CancellationToken)) {
      RTKCheck();
      bool guarded = false;
      try {
        try {
          if (!disposed) {
            // Any other exception from the wait or the write passes through unwrapped, but the
            // finally block still runs.
            await WriteSint32Guard.WaitAsync(cancellationToken);
            guarded = true;
          }
          obj.Marshal(cancellationToken);
          await obj.WriteSint32Async(value);
        } catch (norviNor.CoreException ex) {
          CheckCancelException(ex);
          throw new IPWorksGrpcException(ex);
        } // try ex
      } finally {
        if (guarded || disposed) obj.Marshal(CancellationToken.None);
        if (guarded && !disposed) WriteSint32Guard.Release();
      }
    } // WriteSint32

    /// <summary>
    /// Writes Sint64 message field.
    /// </summary>
    public async Task WriteSint64Async(long value, CancellationToken cancellationToken = default(CancellationToken)) {
      RTKCheck();
      bool guarded = false;
      try {
        try {
          if (!disposed) {
            // Same guard pattern as the other writers, with a long value.
            await WriteSint64Guard.WaitAsync(cancellationToken);
            guarded = true;
          }
          obj.Marshal(cancellationToken);
          await obj.WriteSint64Async(value);
        } catch (norviNor.CoreException ex) {
          CheckCancelException(ex);
          throw new IPWorksGrpcException(ex);
        } // try ex
      } finally {
        if (guarded || disposed) obj.Marshal(CancellationToken.None);
        if (guarded && !disposed) WriteSint64Guard.Release();
      }
    } // WriteSint64

    /// <summary>
    /// Writes String message field.
    /// </summary>
    public async Task WriteStringAsync(string value, CancellationToken cancellationToken = default(CancellationToken)) {
      RTKCheck();
      bool guarded = false;
      try {
        try {
          if (!disposed) {
            await WriteStringGuard.WaitAsync(cancellationToken);
            guarded = true;
          }
          obj.Marshal(cancellationToken);
          // The string is passed unchanged; this method adds no null check of its own.
          await obj.WriteStringAsync(value);
        } catch (norviNor.CoreException ex) {
          CheckCancelException(ex);
          throw new IPWorksGrpcException(ex);
        } // try ex
      } finally {
        if (guarded || disposed) obj.Marshal(CancellationToken.None);
        // Release happens last, after the token has been reset to CancellationToken.None.
        if (guarded && !disposed) WriteStringGuard.Release();
      }
    } // WriteString

    #endregion
  }

  #pragma warning restore CS1591, CS0067
}
