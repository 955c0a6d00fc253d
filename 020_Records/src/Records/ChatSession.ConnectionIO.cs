/*
 * Opens, tears down and carries data over a chat session's connection. UpdateConnectionAsync picks
 * host and port from proxy credentials or from the server and drives the state object; when
 * reconnecting it keeps processing events until connectionState moves on. Outgoing data goes
 * through WriteAsync and SendBlocksAsync, which refuse to run unless connectionState is 2, and
 * incoming data is read from a ProxyStream in buffer-sized chunks into ProcessFragmentAsync. When
 * Timeout is positive and no Deadline is set, the I/O methods start a timer and clear Deadline
 * afterward.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Records {
  internal partial class ChatSession : ClientBase, IClient {

    /// <summary>
    /// graceful selects the open path (true) or the close path (false); reconnect chooses closeMode
    /// 1, which waits for a state change, or closeMode 2, which does not.
    /// </summary>
    internal async Task UpdateConnectionAsync(bool graceful, bool reconnect) {
      // These saved values are restored in the finally block only when connectTimeout replaced
      // Timeout.
      int savedTimeout = Timeout;
      long savedDeadline = Deadline;
      bool timeoutOverridden = false;
      if (graceful & reconnect) {
        if (connectTimeout > 0) {
          Timeout = connectTimeout;
          timeoutOverridden = true;
        }
        if (Timeout > 0) StartTimer();
      } else if (!graceful & reconnect && Timeout > 0) {
        base.ResetTimer();
      }

      try {
        if (graceful) {
          PrepareConnect();
          ValidateProtocols();
          // If there is no direct route and auth is enabled and not bypassed, the proxy is cleared
          // when the target cannot be resolved; otherwise auth mode is set to 0.
          if (!HasDirectRoute() && authInfo != null && authInfo.IsEnabled() && !authInfo.IsBypassed()) {
            if (!TransferHelper.CanResolve(serverName, targetPort, null)) {
              ClearProxy();
            } else {
              authInfo.SetMode(0);
            }
          }
          // authInfo is marked active only when the target was not reachable through the proxy
          // host.
          bool succeeded = TransferHelper.IsReachable(GetProxyHost(), serverName, targetPort, null);
          if (authInfo != null) {
            authInfo.SetActive(!succeeded);
          }
          if (HasValidCredentials()) {
            await state.SetHostAsync(authInfo.GetHost());
            state.SetPort(authInfo.GetPort());
          } else {
            await state.SetHostAsync(serverName);
            state.SetPort(targetPort);
          }
          // Per-connection state (status, step, line reader, pending error) is reset before the
          // state object is activated.
          statusText = "";
          connectionState = 1;
          pendingStep = 0;
          lineReader.Reset();
          SetPendingError(null);
          await state.SetActiveAsync(true);
        } else {
          // If the session is already in state 0, closing only notifies the state object; the
          // finally block restores nothing here because graceful is false.
          if (connectionState == 0) {
            await state.ChangeStateAsync(false, false);
            return;
          }
          connectionState = 3;
        }

        closeMode = reconnect ? 1 : 2;
        int previousState = connectionState;
        try {
          await state.ChangeStateAsync(graceful, reconnect);
        } catch (TlsException) {
          // A graceful call keeps state 3 after a TLS failure; any other case falls back to 0
          // before the exception is rethrown.
          if (!(graceful && connectionState == 3)) {
            connectionState = 0;
          }
          throw;
        }

        if (closeMode == 1) {
          // For example, with previousState 1 the loop runs until event processing changes
          // connectionState (to 2, say) and keepWaiting is false.
          while (previousState == connectionState || keepWaiting) {
            TlsException failure = null;
            try {
              await base.ProcessEventsAsync();
            } catch (TlsException ex) {
              failure = ex;
            }
            if (failure != null) {
              // The failure is reported through NotifyAsync only if it interrupted an established
              // (state 2) connection.
              bool wasConnected = connectionState == 2;
              connectionState = 0;
              await state.ChangeStateAsync(false, false);
              if (wasConnected) {
                await NotifyAsync(failure);
              }
              throw failure;
            }
          }
        }

        // A graceful open that ends in any state other than 2 goes to HandleConnectFailure.
        if (graceful && connectionState != 2) {
          HandleConnectFailure();
        }
      } finally {
        if (timeoutOverridden) {
          Timeout = savedTimeout;
          if (HasDeadline) Deadline = savedDeadline;
        }
      }
    }

    internal async Task DeactivateAsync() {
      await CloseAsync(false);
    }

    internal async Task ActivateAsync() {
      await CloseAsync(true);
    }

    internal async Task CloseAsync(bool value) {
      isAuthenticated = value;
      if (connectionState == 2) {
        await state.SetActiveAsync(value);
      }
    }

    /// <summary>
    /// The authenticated flag is cleared while payload, window size and enabled flag are applied,
    /// then set back to its earlier value.
    /// </summary>
    internal async Task ReconnectAsync(byte[] payload, int timeout, bool enabled) {
      bool ready = IsAuthenticated();
      await CloseAsync(false);
      ReceiveData(payload);
      SetWindowSize(timeout);
      SetEnabled(enabled);
      await CloseAsync(ready);
    }

    internal async Task OpenFileAsync(string text) {
      try {
        // Setting hasCachedCount makes ReadStreamAsync add the bytes it reads into cachedCount,
        // starting from zero; SendRequestAsync turns this counting off.
        hasCachedCount = true;
        cachedCount = 0;
        await SendRequestWithFlushAsync(new StreamWrapper(new TextStream(text)), true);
      } catch (IOException ex) {
        // IOExceptions are wrapped as TlsException code 303.
        string message = "Could not open file: " + TlsException.GetMessage(ex);
        throw new TlsException(303, message);
      }
    }

    internal async Task SendRequestAsync(ProxyStream source) {
      hasCachedCount = false;
      await SendRequestWithFlushAsync(source, flushOnSend);
    }

    internal async Task ReadStreamAsync(ProxyStream target, bool closeTarget) {
      try {
        try {
          // A non-blocking state with a timeout of zero cannot run this loop, so it is rejected
          // with code 702.
          if (!state.IsBlocking() && GetTimeout() == 0) {
            throw new TlsException(702, "This operation cannot be performed in a non-blocking manner.");
          }
          bool buffering = Timeout > 0 && Deadline == 0L;
          if (buffering) {
            StartTimer();
          }
          try {
            // A GetSignatureAlgorithm value of 0 means the default 65536-byte buffer; any other
            // value is used as the buffer size.
            byte[] buffer = new byte[GetSignatureAlgorithm() == 0 ? 65536 : GetSignatureAlgorithm()];
            int bytesRead;
            while ((bytesRead = await target.ReadAsync(buffer, 0, buffer.Length)) > 0) {
              await ProcessFragmentAsync(buffer, 0, bytesRead, 1);
              if (hasCachedCount) {
                cachedCount = cachedCount + bytesRead;
              }
            }
          } finally {
            if (buffering) {
              Deadline = 0L;
              if (stopTimerAfterUse) {
                StopTimer();
              }
            }
          }
        } catch (IOException ex) {
          throw new TlsException(305, "Cannot read from stream: " + TlsException.GetMessage(ex));
        }
      } finally {
        // Errors from closing the stream are swallowed so that they do not replace an earlier
        // exception.
        try {
          if (closeTarget && target != null) target.CloseStream();
        } catch (IOException) {
        }
      }
    }

    internal async Task SetRequestAsync(ProxyStream stream) {
      currentRequest = stream;
    }

    internal async Task ExecuteAsync() {
      try {
        // A TlsException from NegotiateNtlmAsync is discarded, so callers never see it.
        await NegotiateNtlmAsync(false, false);
      } catch (TlsException) {
      }
    }

    internal async Task WriteBufferAsync(byte[] data) {
      if (data == null || data.Length == 0) return;
      await WriteRangeAsync(data, 0, data.Length);
    }

    internal async Task WriteAsync(byte[] buffer, int offset, int length) {
      hasCachedCount = false;
      // An empty write returns before the connection check, so it succeeds even when the session
      // is disconnected.
      if (buffer == null || length == 0) {
        return;
      }
      if (connectionState != 2) {
        throw new TlsException(1117, "Action impossible while not connected.");
      }
      bool buffering = Timeout > 0 && Deadline == 0L;
      if (buffering) {
        StartTimer();
      }
      try {
        await state.WriteAsync(buffer, offset, length);
      } finally {
        if (buffering) {
          Deadline = 0L;
          if (stopTimerAfterUse) {
            StopTimer();
          }
        }
      }
    }

    internal async Task FlushRangeAsync(byte[] data, int offset, int count) {
      await WriteRecordAsync(data, 0, data.Length, offset, count);
    }

    internal async Task SendBlocksAsync(byte[] data, int offset, int remaining, int flags, int maxChunk) {
      while (remaining > 0) {
        if (connectionState != 2) {
          throw new TlsException(1117, "Action impossible while not connected.");
        }
        // With remaining 10000 and maxChunk 4096, the chunks are 4096, 4096 and 1808, and the
        // connection is checked again before each one.
        int step = remaining > maxChunk ? maxChunk : remaining;
        await state.SendAsync(data, offset, step, flags);
        offset += step;
        remaining -= step;
      }
    }
  }
}
