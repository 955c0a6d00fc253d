/*
 * Hand-written async state machines that move plaintext and handshake records between a
 * ClientHandshake and its listener. Each machine follows the same pattern: State -1 means running,
 * small non-negative values mark the await it must resume from, and -2 means finished, with
 * SetResult or SetException called once. Application data and close go through ReadPlaintextAsync
 * and keep any part the listener did not take in the owner's pendingPlaintext, so a later send or
 * close delivers it first. Incoming bytes are split into records on a 4-byte header, a type byte
 * plus a 3-byte big-endian body length, and handed one at a time to WriteRecordAsync. The alert
 * and end-of-early-data machines update the owner's connectionState and write keys.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Records {
  internal sealed partial class ClientHandshake : IRecordChannel {
    private sealed partial class ApplicationDataSender : System.Runtime.CompilerServices.IAsyncStateMachine {

      /// <summary>
      /// On a fresh call, when no handshakeListener is set, nothing is delivered and the task
      /// completes at once. State 0 resumes the flush of pendingPlaintext and state 1 resumes the
      /// send of the new packet. Each resume takes the saved awaiter and clears the field before
      /// reading its result.
      /// </summary>
      void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {
        int state = this.State;
        try {
          TaskAwaiter<int> taskAwaiter = new TaskAwaiter<int>();
          ApplicationDataSender machine;
          // A resume (state 0 or 1) must enter this branch even if the listener has since been
          // cleared, because an awaited result is still pending.
          if (state == 0 || state == 1 || this.Owner.handshakeListener != null) {
            bool sendData = true;
            if (state != 1) {
              // flushPending is true either when resuming the pending flush or, below, when that
              // flush finished synchronously; both paths then read the same awaiter.
              bool flushPending = state == 0;
              if (flushPending) {
                taskAwaiter = this.awaiter;
                this.awaiter = new TaskAwaiter<int>();
                this.State = state = -1;
              } else {
                this.offset = 0;
                // The packet's bytes are read from its buffer starting at its current position;
                // Offset is used as the byte count of the packet data, not as a start index.
                this.sourceOffset = this.Packet.Position();
                this.data = this.Packet.GetBuffer();
                // Bytes the listener did not take last time must go out before the new packet, or
                // the stream order would break.
                if (this.Owner.pendingPlaintext != null) {
                  taskAwaiter = this.Owner.ReadPlaintextAsync(this.Owner.pendingPlaintext, 0, this.Owner.pendingPlaintext.Length).GetAwaiter();
                  if (!taskAwaiter.IsCompleted) {
                    this.State = state = 0;
                    this.awaiter = taskAwaiter;
                    machine = this;
                    this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter<int>, ApplicationDataSender>(ref taskAwaiter, ref machine);
                    return;
                  }
                  flushPending = true;
                }
              }
              if (flushPending) {
                this.count = taskAwaiter.GetResult();
                this.offset = this.count;
                // Part of the old pending data was refused, so the new packet is not sent. For
                // example, 10 pending bytes with 4 accepted and Offset 5 give a new buffer of 6 +
                // 5 = 11 bytes: the 6 unsent old bytes followed by the 5 new ones.
                if (this.offset < this.Owner.pendingPlaintext.Length) {
                  this.pending = new ByteBuffer(this.Owner.pendingPlaintext.Length - this.offset + this.Offset);
                  this.pending.Write(this.Owner.pendingPlaintext, this.offset, this.Owner.pendingPlaintext.Length - this.offset);
                  this.pending.Write(this.data, this.sourceOffset, this.Offset);
                  this.Owner.pendingPlaintext = this.pending.GetBuffer();
                  sendData = false;
                }
              }
              // Reached either with no pending data or after the pending data was fully accepted.
              if (sendData) {
                taskAwaiter = this.Owner.ReadPlaintextAsync(this.data, this.sourceOffset, this.Offset).GetAwaiter();
                if (!taskAwaiter.IsCompleted) {
                  this.State = state = 1;
                  this.awaiter = taskAwaiter;
                  machine = this;
                  this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter<int>, ApplicationDataSender>(ref taskAwaiter, ref machine);
                  return;
                }
              }
            } else {
              taskAwaiter = this.awaiter;
              this.awaiter = new TaskAwaiter<int>();
              this.State = state = -1;
            }
            // Any tail of the new packet past the accepted count becomes the new pendingPlaintext;
            // for example, 3 of 8 bytes written stores the last 5. When everything was taken,
            // pendingPlaintext is cleared.
            if (sendData) {
              this.written = taskAwaiter.GetResult();
              this.offset = this.written;
              if (this.offset < this.Offset)
                this.Owner.pendingPlaintext = TextHelper.SubArray(this.data, this.sourceOffset + this.offset, this.Offset - this.offset);
              else
                this.Owner.pendingPlaintext = null;
              // Drops the reference to the packet buffer once it is no longer needed.
              this.data = null;
            }
          }
        } catch (Exception ex) {
          this.State = -2;
          this.Builder.SetException(ex);
          return;
        }
        this.State = -2;
        this.Builder.SetResult();
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }

    /// <summary>
    /// Backs a plaintext delivery call and returns how many bytes were taken. With no
    /// handshakeListener, it reports the full Length as consumed without passing the bytes
    /// anywhere.
    /// </summary>
    private sealed class PlaintextStateMachine : IAsyncStateMachine {
      public int State;
      public AsyncTaskMethodBuilder<int> Builder;
      public byte[] Buffer;
      public int Offset;
      public int Length;
      public ClientHandshake Owner;
      private int result;
      private TaskAwaiter<int> awaiter;

      public PlaintextStateMachine() {
      }

      void IAsyncStateMachine.MoveNext() {
        int state = this.State;
        int count;
        try {
          // Only a fresh run checks the listener; a resume at state 0 always goes on to read the
          // awaited DeliverAsync count.
          if (state != 0 && this.Owner.handshakeListener == null) {
            count = this.Length;
          } else {
            TaskAwaiter<int> taskAwaiter;
            if (state == 0) {
              taskAwaiter = this.awaiter;
              this.awaiter = new TaskAwaiter<int>();
              this.State = state = -1;
            } else {
              taskAwaiter = this.Owner.handshakeListener.DeliverAsync(this.Buffer, this.Offset, this.Length).GetAwaiter();
              if (!taskAwaiter.IsCompleted) {
                this.State = state = 0;
                this.awaiter = taskAwaiter;
                PlaintextStateMachine machine = this;
                this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter<int>, PlaintextStateMachine>(ref taskAwaiter, ref machine);
                return;
              }
            }
            this.result = taskAwaiter.GetResult();
            count = this.result;
          }
        } catch (Exception ex) {
          this.State = -2;
          this.Builder.SetException(ex);
          return;
        }
        this.State = -2;
        // The count returned is what callers compare with their length to decide how much to keep
        // in pendingPlaintext.
        this.Builder.SetResult(count);
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }

    /// <summary>
    /// On close, makes one last attempt to hand pendingPlaintext to the listener. The accepted
    /// count is ignored, so any part still refused is left as it is.
    /// </summary>
    private sealed class CloseStateMachine : IAsyncStateMachine {
      public int State;
      public AsyncTaskMethodBuilder Builder;
      public ClientHandshake Owner;
      private TaskAwaiter<int> awaiter;

      public CloseStateMachine() {
      }

      void IAsyncStateMachine.MoveNext() {
        int state = this.State;
        try {
          // Skipped entirely when there is no listener or no pending data, and the task then
          // completes at once.
          if (state == 0 || (this.Owner.handshakeListener != null && this.Owner.pendingPlaintext != null)) {
            TaskAwaiter<int> taskAwaiter;
            if (state == 0) {
              taskAwaiter = this.awaiter;
              this.awaiter = new TaskAwaiter<int>();
              this.State = state = -1;
            } else {
              taskAwaiter = this.Owner.ReadPlaintextAsync(this.Owner.pendingPlaintext, 0, this.Owner.pendingPlaintext.Length).GetAwaiter();
              if (!taskAwaiter.IsCompleted) {
                this.State = state = 0;
                this.awaiter = taskAwaiter;
                CloseStateMachine machine = this;
                this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter<int>, CloseStateMachine>(ref taskAwaiter, ref machine);
                return;
              }
            }
            taskAwaiter.GetResult();
          }
        } catch (Exception ex) {
          this.State = -2;
          this.Builder.SetException(ex);
          return;
        }
        this.State = -2;
        this.Builder.SetResult();
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }

    /// <summary>
    /// Ends early data and switches the owner's write side to new keys. Unless connectionState is
    /// 32, an "EndOfEarlyData" message is first sent through SendAlertAsync and awaited.
    /// </summary>
    private sealed class EarlyDataEndMachine : IAsyncStateMachine {
      public int State;
      public AsyncTaskMethodBuilder Builder;
      public ByteBuffer Message;
      public ClientHandshake Owner;
      private TaskAwaiter awaiter;

      public EarlyDataEndMachine() {
      }

      void IAsyncStateMachine.MoveNext() {
        int state = this.State;
        try {
          // When connectionState is already 32, no message is sent, but the key switch below still
          // runs.
          if (state == 0 || this.Owner.connectionState != 32) {
            TaskAwaiter taskAwaiter;
            if (state == 0) {
              taskAwaiter = this.awaiter;
              this.awaiter = new TaskAwaiter();
              this.State = state = -1;
            } else {
              taskAwaiter = this.Owner.SendAlertAsync("EndOfEarlyData").GetAwaiter();
              if (!taskAwaiter.IsCompleted) {
                this.State = state = 0;
                this.awaiter = taskAwaiter;
                EarlyDataEndMachine machine = this;
                this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter, EarlyDataEndMachine>(ref taskAwaiter, ref machine);
                return;
              }
            }
            taskAwaiter.GetResult();
          }
          // The switch runs after the send, so the EndOfEarlyData message goes out under the old
          // write state. A new cipher is set first, then WriteKey is derived from HandshakeSecret
          // and loaded with WriteIv. The record sequence is reset so the new keys start at zero.
          this.Owner.connectionState = 8;
          this.Owner.activeContext.WriteState.SetCipher(this.Owner.activeContext.WriteState.Suite.CreateCipher());
          this.Owner.activeContext.DeriveTrafficKeys(this.Owner.activeContext.HandshakeSecret, this.Owner.activeContext.WriteKey);
          this.Owner.activeContext.WriteState.SetKey(this.Owner.activeContext.WriteKey);
          this.Owner.activeContext.WriteState.SetIv(this.Owner.activeContext.WriteIv);
          this.Owner.activeContext.WriteState.ResetSequence();
        } catch (Exception ex) {
          this.State = -2;
          this.Builder.SetException(ex);
          return;
        }
        this.State = -2;
        this.Builder.SetResult();
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }

    /// <summary>
    /// Handles one received alert record, which is a level byte followed by a code byte. Code 0
    /// closes the connection and answers with close_notify. Level 2 is passed to HandleFailureAsync
    /// as a failure, and any other alert is only logged.
    /// </summary>
    private sealed class AlertHandlerMachine : IAsyncStateMachine {
      public int State;
      public AsyncTaskMethodBuilder Builder;
      public ByteBuffer Message;
      public ClientHandshake Owner;
      private byte alertLevel;
      private byte alertCode;
      private string alertName;
      private TlsException failure;
      private TaskAwaiter awaiter;

      public AlertHandlerMachine() {
      }

      void IAsyncStateMachine.MoveNext() {
        int state = this.State;
        try {
          TaskAwaiter taskAwaiter;
          AlertHandlerMachine machine;
          // The two bytes are read only on the first run; a resume at state 0, 1 or 2 must not
          // read the message again.
          if (state != 0 && state != 1 && state != 2) {
            this.alertLevel = this.Message.ReadByte();
            this.alertCode = this.Message.ReadByte();
            this.alertName = ChainResultCodes.GetAlertName(this.alertCode);
          }
          // Code 0 is tested before the level, so a code-0 alert takes the close path whatever its
          // level.
          if (state == 0 || state == 1 || (state != 2 && this.alertCode == 0)) {
            if (state != 1) {
              if (state == 0) {
                taskAwaiter = this.awaiter;
                this.awaiter = new TaskAwaiter();
                this.State = state = -1;
              } else {
                taskAwaiter = this.Owner.CloseConnectionAsync().GetAwaiter();
                if (!taskAwaiter.IsCompleted) {
                  this.State = state = 0;
                  this.awaiter = taskAwaiter;
                  machine = this;
                  this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter, AlertHandlerMachine>(ref taskAwaiter, ref machine);
                  return;
                }
              }
              taskAwaiter.GetResult();
              this.Owner.LogMessage("Received ALERT_CLOSE_NOTIFY, closing SSL connection");
            }
            // close_notify is sent back only when connectionState is not already 20, so a second
            // close does not reply again. State 1 must come back here to finish that send.
            if (state == 1 || this.Owner.connectionState != 20) {
              // A TlsException from sending close_notify is stored in failure rather than thrown,
              // so the state still becomes 20 below.
              try {
                if (state == 1) {
                  taskAwaiter = this.awaiter;
                  this.awaiter = new TaskAwaiter();
                  this.State = state = -1;
                } else {
                  taskAwaiter = this.Owner.SendCloseNotifyAsync().GetAwaiter();
                  if (!taskAwaiter.IsCompleted) {
                    this.State = state = 1;
                    this.awaiter = taskAwaiter;
                    machine = this;
                    this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter, AlertHandlerMachine>(ref taskAwaiter, ref machine);
                    return;
                  }
                }
                taskAwaiter.GetResult();
              } catch (TlsException ex) {
                this.failure = ex;
              }
            }
            this.Owner.connectionState = 20;
          } else if (state == 2 || this.alertLevel == 2) {
            if (state == 2) {
              taskAwaiter = this.awaiter;
              this.awaiter = new TaskAwaiter();
              this.State = state = -1;
            } else {
              // Error code 286 and the alert's name are wrapped in a TlsException; what happens to
              // the connection after that depends on HandleFailureAsync.
              taskAwaiter = this.Owner.HandleFailureAsync(new TlsException(286, "Received fatal alert: " + this.alertName)).GetAwaiter();
              if (!taskAwaiter.IsCompleted) {
                this.State = state = 2;
                this.awaiter = taskAwaiter;
                machine = this;
                this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter, AlertHandlerMachine>(ref taskAwaiter, ref machine);
                return;
              }
            }
            taskAwaiter.GetResult();
          } else {
            this.Owner.LogMessage("Warning Alert: " + this.alertName);
          }
        } catch (Exception ex) {
          this.State = -2;
          // alertName is cleared on both exits so the finished machine does not keep the string.
          this.alertName = null;
          this.Builder.SetException(ex);
          return;
        }
        this.State = -2;
        this.alertName = null;
        this.Builder.SetResult();
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }

    /// <summary>
    /// Walks the handshake messages in Input, with Remaining holding the unread byte count. Each
    /// message's size comes from its 3-byte length after the type byte, plus 4 header bytes. Each
    /// complete message goes to WriteRecordAsync, and a trailing partial message is copied into the
    /// owner's receivedData.
    /// </summary>
    private sealed class HandshakeReaderMachine : IAsyncStateMachine {
      public int State;
      public AsyncTaskMethodBuilder Builder;
      public ByteBuffer Input;
      public int Remaining;
      public ClientHandshake Owner;
      private int position;
      private int length;
      private int consumed;
      private ByteBuffer chunk;
      private TaskAwaiter awaiter;

      public HandshakeReaderMachine() {
      }

      void IAsyncStateMachine.MoveNext() {
        int state = this.State;
        try {
          while (state == 0 || state == 1 || this.Remaining > 0) {
            TaskAwaiter taskAwaiter;
            HandshakeReaderMachine machine;
            if (state != 0 && state != 1) {
              this.position = this.Input.Position();
              // The length is peeked at position + 1 to skip the type byte without moving the
              // buffer's position.
              this.length = this.Input.PeekUInt24(this.position + 1);
              this.consumed = this.length + 4;
            }
            // When the message fills exactly what is left, the whole Input is sent with no copy.
            // For example, Remaining 10 with a length of 6 gives consumed 10, and Remaining then
            // drops to 0, which ends the loop.
            if (state == 0 || (state != 1 && this.consumed == this.Remaining)) {
              if (state == 0) {
                taskAwaiter = this.awaiter;
                this.awaiter = new TaskAwaiter();
                this.State = state = -1;
              } else {
                taskAwaiter = this.Owner.WriteRecordAsync(this.Input).GetAwaiter();
                if (!taskAwaiter.IsCompleted) {
                  this.State = state = 0;
                  this.awaiter = taskAwaiter;
                  machine = this;
                  this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter, HandshakeReaderMachine>(ref taskAwaiter, ref machine);
                  return;
                }
              }
              taskAwaiter.GetResult();
              // receivedData is cleared after each complete message, so a partial message from an
              // earlier call is not used again.
              this.Owner.receivedData = null;
              this.Remaining -= this.consumed;
            } else if (state == 1 || this.consumed < this.Remaining) {
              if (state == 1) {
                taskAwaiter = this.awaiter;
                this.awaiter = new TaskAwaiter();
                this.State = state = -1;
              } else {
                this.chunk = new ByteBuffer(this.Input.ReadBytes(this.consumed));
                taskAwaiter = this.Owner.WriteRecordAsync(this.chunk).GetAwaiter();
                if (!taskAwaiter.IsCompleted) {
                  this.State = state = 1;
                  this.awaiter = taskAwaiter;
                  machine = this;
                  this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter, HandshakeReaderMachine>(ref taskAwaiter, ref machine);
                  return;
                }
              }
              taskAwaiter.GetResult();
              this.Owner.receivedData = null;
              this.Remaining -= this.consumed;
              this.chunk = null;
            } else {
              // The message runs past the available bytes, so everything from its start is kept
              // for a later call. Setting Remaining to 0 ends the loop.
              this.Owner.receivedData = this.Input.CopyFrom(this.position);
              this.Remaining = 0;
            }
          }
        } catch (Exception ex) {
          this.State = -2;
          this.Builder.SetException(ex);
          return;
        }
        this.State = -2;
        this.Builder.SetResult();
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }

    /// <summary>
    /// Adds newly received bytes to the owner's pendingBytes, sends each complete record through
    /// WriteRecordAsync in order, and stores any incomplete tail back in pendingBytes. pendingBytes
    /// is read and written while holding a lock on connectionContext; the record sends happen
    /// outside that lock.
    /// </summary>
    private sealed class ReceiveBufferMachine : IAsyncStateMachine {
      public int State;
      public AsyncTaskMethodBuilder Builder;
      public byte[] Data;
      public ClientHandshake Owner;
      private ByteBuffer buffer;
      private object lockObject;
      private bool lockTaken;
      private int prefixLength;
      private int recordLength;
      private ByteBuffer chunk;
      private object flushLock;
      private bool flushLockTaken;
      private TaskAwaiter awaiter;

      public ReceiveBufferMachine() {
      }

      void IAsyncStateMachine.MoveNext() {
        int state = this.State;
        try {
          if (state != 0) {
            this.buffer = null;
            // The monitor on connectionContext guards the read of pendingBytes here and its
            // replacement at the end.
            this.lockObject = this.Owner.connectionContext;
            this.lockTaken = false;
            try {
              Monitor.Enter(this.lockObject, ref this.lockTaken);
              this.prefixLength = this.Owner.pendingBytes != null ? this.Owner.pendingBytes.Length : 0;
              // Old bytes are placed first and the new Data after them, so a record split across
              // two calls is joined again. With 3 bytes pending and 10 new, the buffer holds 13.
              this.buffer = new ByteBuffer(this.prefixLength + this.Data.Length);
              if (this.prefixLength > 0)
                this.buffer.Append(this.Owner.pendingBytes);
              this.buffer.Append(this.Data);
            } finally {
              if (state < 0 && this.lockTaken)
                Monitor.Exit(this.lockObject);
            }
            this.lockObject = null;
            // Rewind moves back to the start so the record loop reads from the carried-over bytes
            // first.
            this.buffer.Rewind();
          }
          // Needs at least the 4-byte header left in the buffer. With fewer bytes left, they
          // are carried over.
          while (state == 0 || this.buffer.Remaining() >= 4) {
            TaskAwaiter taskAwaiter;
            if (state == 0) {
              taskAwaiter = this.awaiter;
              this.awaiter = new TaskAwaiter();
              this.State = state = -1;
            } else {
              // The 3 bytes after the type byte are read as a big-endian body length, without
              // moving the position.
              this.recordLength = TextHelper.ReadBigEndian(this.buffer.PeekBytes(this.buffer.Position() + 1, 3), 0, 3);
              // A header whose body has not fully arrived stops the loop. For example, 7 bytes
              // left with a length of 5 needs 9, so all 7 are kept for the next call.
              if (this.buffer.Remaining() < this.recordLength + 4)
                break;
              // Each record, header included, is copied into its own buffer before it is handed to
              // WriteRecordAsync.
              this.chunk = new ByteBuffer(this.buffer.ReadBytes(this.recordLength + 4));
              taskAwaiter = this.Owner.WriteRecordAsync(this.chunk).GetAwaiter();
              if (!taskAwaiter.IsCompleted) {
                this.State = state = 0;
                this.awaiter = taskAwaiter;
                ReceiveBufferMachine machine = this;
                this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter, ReceiveBufferMachine>(ref taskAwaiter, ref machine);
                return;
              }
            }
            taskAwaiter.GetResult();
            this.chunk = null;
          }
          this.flushLock = this.Owner.connectionContext;
          this.flushLockTaken = false;
          try {
            Monitor.Enter(this.flushLock, ref this.flushLockTaken);
            // Whatever is left, possibly zero bytes, replaces pendingBytes, so bytes that were
            // already sent are not sent again next time.
            this.Owner.pendingBytes = this.buffer.ReadBytes(this.buffer.Remaining());
          } finally {
            if (state < 0 && this.flushLockTaken)
              Monitor.Exit(this.flushLock);
          }
          this.flushLock = null;
        } catch (Exception ex) {
          this.State = -2;
          this.buffer = null;
          this.Builder.SetException(ex);
          return;
        }
        this.State = -2;
        // The combined buffer is dropped on both exits so the finished machine does not keep the
        // data.
        this.buffer = null;
        this.Builder.SetResult();
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }

    private sealed partial class HandshakeMessageMachine : IAsyncStateMachine {
      /// <summary>
      /// The usual State, Builder and Owner fields, with one awaiter for void awaits and one for
      /// awaits that return an int, so it can resume after either kind.
      /// </summary>
      public int State;
      public AsyncTaskMethodBuilder Builder;
      public ByteBuffer Message;
      public ClientHandshake Owner;
      private int BodyStart;
      private byte MessageType;
      private int Length;
      private int BodyEnd;
      private byte Phase;
      private int Result;
      private int CheckedLength;
      private int ResultCount;
      private TaskAwaiter VoidAwaiter;
      private TaskAwaiter<int> IntAwaiter;

      public HandshakeMessageMachine() {
      }
    }
  }
}
