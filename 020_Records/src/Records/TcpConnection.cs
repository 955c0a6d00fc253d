/*
 * Wraps a TCP socket for a connection object: setters store host, port, address-family and
 * socket-option settings, refuse host and port changes once a socket exists, and push options to
 * the socket at once when it is connected. ConnectAsync picks or builds a socket and hands an
 * unconnected one to BindAndConnectAsync on a pool thread, which binds, connects and passes
 * control to EnsureConnectedAsync to apply the stored options, start ReceiveLoopAsync and run the
 * post-connect calls. SendAsync writes in a loop and waits for writability through
 * WaitUntilWritable when the socket would block. The inherited field bdq holds the current socket,
 * and loops that captured an older socket stop once DisconnectAsync clears it or a new connect
 * replaces it.
 */
namespace Records {
  using System;
  using System.Runtime.CompilerServices;
  using System.Threading.Tasks;
  using System.Collections.Generic;
  using System.Text;
  using System.Threading;
  using System.IO;

  using System.Net;
  using System.Net.Sockets;

    internal sealed class TcpConnection : ConnectionBase {
      private IPAddress remoteAddress = null;
      private IPAddress localAddress = null;
      private HappyEyeballsState happyEyeballs = null;
      private string remoteHost = "";
      private int remotePort = 0;
      private bool useIPv6 = false;
      private int ipVersion = 0;
      private string localHost = "";
      private int localPort = 0;
      /// <summary>
      /// The initial size depends on PlatformInfo2.E(): below 6 it is 65536 bytes, otherwise
      /// 1048576; the send buffer default below follows the same test with 262144 as the larger
      /// value.
      /// </summary>
      private int recvBufferSize = PlatformInfo2.E() < 6 ? 65536 : 1048576;
      private int sendBufferSize = PlatformInfo2.E() < 6 ? 65536 : 262144;
      /// <summary>
      /// With lingerEnabled true and lingerTime 0, the socket gets LingerOption(false, 0), so the
      /// stack's default close behaviour is kept rather than a forced linger.
      /// </summary>
      private bool lingerEnabled = true;
      private int lingerTime = 0;
      private bool debug = false;
      private bool keepAlive = false;
      private int keepAliveTime = 0;
      private int keepAliveInterval = 0;
      /// <summary>
      /// Set while BindAndConnectAsync is binding and connecting, so DisconnectAsync still shuts
      /// the socket down even though Socket.Connected is not yet true.
      /// </summary>
      private bool connectPending = false;
      /// <summary>
      /// When true, SendAsync uses the Send overload that reports a SocketError in lastSendError
      /// instead of throwing for that error.
      /// </summary>
      private bool checkSendErrors = false;
      private SocketError lastSendError = SocketError.Success;
      /// <summary>
      /// Passed to Socket.Poll, which takes microseconds, so 1000 waits up to one millisecond for
      /// writability per check in SendAsync.
      /// </summary>
      public int PollTimeout = 1000;
      /// <summary>
      /// A positive value makes SendAsync wait this long through bdp.ov between failed writability
      /// polls; the default -1 makes it use ClientBase.i() instead.
      /// </summary>
      public int FirewallRetryDelay = -1;
      /// <summary>
      /// Single-entry gate that ReceiveLoopAsync holds only while it tests and clears bec, so two
      /// callers cannot both start a receive.
      /// </summary>
      protected SemaphoreSlim IoLock = new SemaphoreSlim(1, 1);
      internal TcpConnection(ChatSession session, Socket socket, object state) : base(session, socket, state) {
      }

      #region TCPClientControl
      /// <summary>
      /// Reports the address of the live socket's remote endpoint; with no socket, or no endpoint
      /// yet, it returns the stored host string as given.
      /// </summary>
      public string GetRemoteAddress() {
        if (bdq != null && bdq.RemoteEndPoint != null) {
          try {
            return ((IPEndPoint)bdq.RemoteEndPoint).Address.ToString();
          } catch (Exception ex) {
            throw new TlsException(ex);
          }
        }
        return remoteHost;
      }

      /// <summary>
      /// Accepts either an IP literal, which is parsed directly, or a host name, which is resolved
      /// through DNS before the method completes; an empty or null value clears the target.
      /// </summary>
      public async Task SetRemoteHostAsync(string value) {
        if (bdq != null) {
          throw new TlsException(101,
                       "Cannot change the RemoteHost at this time. A connection is in progress.");
        }

        // Null is stored as an empty string so later Length checks and
        // HappyEyeballsState.UpdateAddresses never see null.
        remoteHost = (value != null ? value : "");
        remoteAddress = null;

        if (remoteHost.Length == 0) {

        } else if (IPAddress.TryParse(remoteHost, out remoteAddress)) {
          // IP version 2 lets the address family follow the remote address: an IPv6 literal turns
          // useIPv6 on, and a local address of the other family is dropped so ConnectAsync falls
          // back to the matching wildcard address.
          if (ipVersion == 2) {
            useIPv6 = (remoteAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6);
            if (localAddress != null && !(localAddress.AddressFamily == remoteAddress.AddressFamily)) {
              localAddress = null;
            }
          }

        } else {
          remoteAddress = null;
          bdp.yH();

          await ResolveRemoteHostAsync();
        }
      }

      /// <summary>
      /// Falls back in order from the live socket's local endpoint, to the stored local host
      /// string, to the machine's own host name when neither is set.
      /// </summary>
      public string GetLocalAddress() {
        if (bdq != null && bdq.LocalEndPoint != null) {
          try {
            return ((IPEndPoint)bdq.LocalEndPoint).Address.ToString();
          } catch (Exception ex) {
            throw new TlsException(ex);
          }
        } else if (localHost.Length > 0) {
          return localHost;
        } else {
          return System.Net.Dns.GetHostName();
        }
      }

      /// <summary>
      /// A literal is parsed into localAddress at once; a host name is resolved through
      /// ResolveLocalHostAsync, whose failures land in bdp.aem rather than being thrown here.
      /// </summary>
      public void SetLocalHost(string value) {
        if (bdq != null) {
          String message;
          const int code = 1119;
          message = "Cannot change the LocalHost at this time. A connection is in progress.";

          throw new TlsException(code, message);
        }

        if (value == null) {
          value = "";
        }

        localHost = value;
        localAddress = null;

        if (localHost.Length == 0) {

        } else if (IPAddress.TryParse(localHost, out localAddress)) {
          return;
        } else {
          bdp.yH();

          AsyncHelper.W(ResolveLocalHostAsync());
        }
      }

      /// <summary>
      /// Returns the port actually bound by the socket when one exists, which differs from the
      /// stored value when 0 was stored and a port was picked during bind.
      /// </summary>
      public int GetLocalPort() {
        if (bdq != null && bdq.LocalEndPoint != null) {
          try {
            return ((IPEndPoint)bdq.LocalEndPoint).Port;
          } catch (Exception ex) {
            throw new TlsException(ex);
          }
        }

        return localPort;
      }

      public void SetRemotePort(int value) {
        if (bdq == null) {
          remotePort = value;
          return;
        }

        String message;
        const int code = 100;
        message = "Cannot change the RemotePort at this time. A connection is in progress.";

        throw new TlsException(code, message);
      }

      public void SetLocalPort(int value) {
        if (bdq != null) {
          String message;
          const int code = 106;
          message = "Cannot change the LocalPort at this time. A connection is in progress.";

          throw new TlsException(code, message);
        }

        localPort = value;
      }

      /// <summary>
      /// Setting IPv6 this way maps to IP version 1 when true and 0 when false, and so turns off
      /// the follow-remote and dual-stack modes chosen through SetIPVersion.
      /// </summary>
      public void SetIPv6Enabled(bool value) {
        useIPv6 = value;
        ipVersion = (value) ? 1 : 0;
      }

      public bool IsIPv6Enabled() {
        return useIPv6;
      }

      /// <summary>
      /// Accepts 0 to 3: 0 and 3 start with IPv4 selection, 1 and 2 with IPv6, 2 later follows the
      /// remote address family, and only 3 creates the HappyEyeballsState used by ConnectAsync.
      /// </summary>
      public void SetIPVersion(int value) {
        if (value != 0 && value != 1 && value != 2 && value != 3) throw new System.Exception("Invalid IPVersion value.");
        ipVersion = value;
        useIPv6 = value == 1 || value == 2;
        happyEyeballs = (ipVersion == 3) ? new HappyEyeballsState() : null;
      }

      public int GetIPVersion() {
        return ipVersion;
      }

      public int GetRecvBufferLength() {
        return bdw.Length;
      }

      /// <summary>
      /// Unlike ApplyReceiveBufferSize, this reallocates both bdw and bez to the new size, so it is
      /// refused once connected, when buffered data would be lost.
      /// </summary>
      public void SetRecvBufferSize(int value) {
        if (bdq != null && bdq.Connected) {
          throw new TlsException(0, "Cannot change the RecvBufferSize at this time. A connection is in progress.");
        }

        // A socket that exists but is not yet connected gets the option right away; there is no
        // 2048-byte floor on this path.
        if (bdq != null) bdq.SetSocketOption(SocketOptionLevel.Socket,
                                             SocketOptionName.ReceiveBuffer,
                                             value);

        recvBufferSize = value;
        bdw = new byte[value];
        bez = new byte[value];
      }

      /// <summary>
      /// Only changes the OS receive buffer and the stored size, not the bdw and bez arrays, so it
      /// can run while connected; values of 2048 or less are stored but not sent to the socket, and
      /// option errors are ignored.
      /// </summary>
      public void ApplyReceiveBufferSize(int value) {
        if (bdq != null && bdq.Connected) {
          try {
            if (value > 2048) {
              bdq.SetSocketOption(SocketOptionLevel.Socket,
                                  SocketOptionName.ReceiveBuffer,
                                  value);
            }
          } catch {

          }
        }

        recvBufferSize = value;
      }

      public int GetRecvBufferSize() {
        return recvBufferSize;
      }

      /// <summary>
      /// Same rules as ApplyReceiveBufferSize: values of 2048 or less are kept only in
      /// sendBufferSize, and a failed socket option leaves the stored value changed anyway.
      /// </summary>
      public void SetSendBufferSize(int value) {
        if (bdq != null && bdq.Connected) {
          try {
            if (value > 2048) {
              bdq.SetSocketOption(SocketOptionLevel.Socket,
                                  SocketOptionName.SendBuffer,
                                  value);
            }
          } catch {

          }
        }

        sendBufferSize = value;
      }

      public int GetSendBufferSize() {
        return sendBufferSize;
      }

      public void SetLingerEnabled(bool value) {
        if (bdq != null && bdq.Connected) {
          try {
            LingerOption linger = null;

            // Enabled with time 0 keeps the default close, enabled with a time lingers that many
            // seconds, and disabled uses LingerOption(true, 0), which makes Close drop unsent data
            // at once.
            if (value) {
              if (lingerTime == 0) {
                linger = new LingerOption(false, 0);
              } else {
                linger = new LingerOption(true, lingerTime);
              }
            } else {
              linger = new LingerOption(true, 0);
            }

            bdq.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, linger);
          } catch {

          }
        }

        lingerEnabled = value;
      }

      public bool IsLingerEnabled() {
        return lingerEnabled;
      }

      /// <summary>
      /// Re-runs SetLingerEnabled with the current flag so a new time reaches a connected socket
      /// immediately.
      /// </summary>
      public void SetLingerTime(int value) {
        lingerTime = value;
        SetLingerEnabled(lingerEnabled);
      }

      public int GetLingerTime() {
        return lingerTime;
      }

      public void SetKeepAlive(bool value) {
        if (bdq != null && bdq.Connected) {
          try {
            // Custom timing needs the 12-byte keep-alive structure of three 32-bit values: on
            // flag, idle time and probe interval in milliseconds; an unset time defaults to
            // 7200000 ms (two hours) and an unset interval to 1000 ms.
            if (value && ((keepAliveTime > 0) || (keepAliveInterval > 0))) {
              byte[] keepAliveValues = new byte[12];
              BitConverter.GetBytes((uint)((value) ? 1 : 0)).CopyTo(keepAliveValues, 0);
              BitConverter.GetBytes((keepAliveTime > 0) ? keepAliveTime : 7200000).CopyTo(keepAliveValues, 4);
              BitConverter.GetBytes((keepAliveInterval > 0) ? keepAliveInterval : 1000).CopyTo(keepAliveValues, 8);
              bdq.IOControl(IOControlCode.KeepAliveValues, keepAliveValues, null);
            } else {
              bdq.SetSocketOption(SocketOptionLevel.Socket,
                                  SocketOptionName.KeepAlive,
                                  (value) ? 1 : 0);
            }
          } catch {
          }
        }

        keepAlive = value;
      }

      public bool IsKeepAlive() {
        return keepAlive;
      }

      /// <summary>
      /// A positive time turns keep-alive on; for example time 0, interval 0 and keepAlive false
      /// calls SetKeepAlive(false), while time 30000 calls SetKeepAlive(true) and sends the 12-byte
      /// values with interval 1000.
      /// </summary>
      public void SetKeepAliveTime(int value) {
        keepAliveTime = value;
        SetKeepAlive(
            (value > 0) ||
            (keepAliveInterval > 0) ||
            keepAlive);
      }

      public int GetKeepAliveTime() {
        return keepAliveTime;
      }

      public void SetKeepAliveInterval(int value) {
        keepAliveInterval = value;
        SetKeepAlive(
            (keepAliveTime > 0) ||
            (value > 0) ||
            keepAlive);
      }

      public int GetKeepAliveInterval() {
        return keepAliveInterval;
      }

      public void SetDebug(bool value) {
        if (bdq != null && bdq.Connected) {
          try {
            bdq.SetSocketOption(SocketOptionLevel.Tcp,
                                SocketOptionName.Debug,
                                value);
          } catch {

          }
        }

        debug = value;
      }

      public bool IsDebug() {
        return debug;
      }

      /// <summary>
      /// The flag in bdt is always stored so ApplySocketOptions can set it on a socket created
      /// later; the live socket is changed only when WX() is true.
      /// </summary>
      public void SetBlocking(bool value) {
        if (WX()) {
          bdq.Blocking = value;
        }

        bdt = value;
      }

      /// <summary>
      /// Reads the live socket's mode when one exists, so it can differ from the stored bdt.
      /// </summary>
      public bool IsBlocking() {
        if (bdq != null) {
          return bdq.Blocking;
        }

        return bdt;
      }
      #endregion

      /// <summary>
      /// Starts at most one pending receive: under IoLock it checks that bec allows a receive and
      /// that WW() gives a positive length, clears bec, then issues the read outside the lock.
      /// </summary>
      public override async Task ReceiveLoopAsync() {
        await IoLock.WaitAsync(((EmptyArrays)bdp).H);

        if (!bec) {
          IoLock.Release();
          return;
        }

        int length = WW();

        if (length <= 0) {
          IoLock.Release();
          return;
        }

        // Clearing bec before releasing the lock stops a second caller from starting an
        // overlapping receive until a completion sets it again.
        bec = false;
        IoLock.Release();

        byte[] buffer = bdw;
        int offset = bea;
        // When bey is present and bey.cN() is true, data is produced by bey.L into bdw at offset
        // bea without touching the socket; otherwise the socket read goes into bez from its start
        // with its full length.
        if (bey != null) {
          if (bey.cN()) {
            int count = bey.L(buffer,
                              offset,
                              length);
            bdp.B(1, buffer, offset, count);
            bea = A(bea, count);
            // bec is set again before awaiting A() so the next receive can be started from there.
            bec = true;
            await A();
            return;
          } else {
            buffer = bez;
            offset = 0;
            length = bez.Length;
          }
        }

        Exception exception = null;

        try {
          if (bdq != null) {
            ReceiveCompletion completion = new ReceiveCompletion();
            completion.owner = this;
            completion.eventArgs = new SocketAsyncEventArgs();
            completion.eventArgs.Completed += d;
            completion.eventArgs.SetBuffer(buffer,
                                           offset,
                                           length);
            completion.eventArgs.UserToken = bdq;
            // ReceiveAsync returns false when the read finished synchronously, and then the
            // Completed handler is not raised, so OnCompleted is queued to deliver the result
            // through the same handler d.
            bool? pending = bdq?.ReceiveAsync(completion.eventArgs);
            if (pending == false) {
              Task receiveTask = Task.Run(completion.OnCompleted);
            }
          }
        } catch (Exception ex) {
          exception = ex;
        }
        // A failure to start the receive is reported through e() and then either sets P or closes
        // through K, depending on beg and Wy().
        if (exception != null) {
          e(new TlsException(exception));

          try {
            if (beg && Wy()) {
              P = true;
            } else {
              await K(false, false);
            }
          } catch {

          }
        }
      }

      /// <summary>
      /// Sends in a loop until length reaches 0 in blocking mode, or after one successful write in
      /// non-blocking mode; bdu counts the bytes written by this call, and bed marks a send in
      /// progress for DisconnectAsync.
      /// </summary>
      public override async Task SendAsync(byte[] data, int offset, int length, int mode, bool isBlocking) {
        bdu = 0;
        try {
          bed = true;
          // The socket is captured once so each pass can tell whether a disconnect or reconnect
          // has replaced bdq, and stop instead of writing to a new connection.
          Socket socket = bdq;
          while (length > 0) {
            // In blocking mode, polls for writability in PollTimeout steps and yields between
            // tries, ending early if a connect error appears in bef or the socket changes.
            while (bef == null && isBlocking && bdq != null && object.ReferenceEquals(socket, bdq)) {
              if (bdq.Poll(PollTimeout, SelectMode.SelectWrite)) {
                break;
              }
              if (FirewallRetryDelay > 0) {
                await bdp.ov(FirewallRetryDelay);
              } else {
                await ((ClientBase)bdp).i();
              }
            }

            if (bef != null) {
              throw bef;
            }

            await Wf();

            if (object.ReferenceEquals(socket, bdq) == false ||
                bdq == null) {
              throw new TlsException(1117, "Action impossible while not connected.");
            }

            Exception exception = null;

            try {
              int sent = 0;

              if (checkSendErrors) {
                lastSendError = SocketError.Success;
                sent = socket.Send(data,
                                   offset,
                                   length,
                                   SocketFlags.None,
                                   out lastSendError);

                // On a send error other than WouldBlock the connection is torn down, the error
                // passed to qq, then thrown; on WouldBlock a pool task watches for writability.
                if (lastSendError != SocketError.Success) {
                  SocketWaitState waitState = new SocketWaitState();
                  waitState.Owner = this;
                  if (lastSendError != SocketError.WouldBlock) {
                    TlsException sendError = new TlsException((int)lastSendError, "Send error");
                    bed = false;
                    if (bdq != null && bdq.Connected) {
                      await DisconnectAsync();
                      await qq(sendError);
                    }

                    throw sendError;
                  }

                  // Non-blocking callers get Wk() called and return at once; the writability
                  // watcher keeps running after they leave.
                  if (!isBlocking) {
                    Wk();
                  }

                  // SkipCleanup is true for blocking callers, so WaitUntilWritable skips Ws()
                  // unless the waiting loop below fails and sets it back to false.
                  waitState.Handle = new SocketHandle(bdq, isBlocking);
                  Task waitTask = Task.Run(waitState.Execute);

                  if (!isBlocking) {
                    return;
                  }

                  while (!bds) {
                    try {
                      await ((ClientBase)bdp).i();
                    } catch (Exception) {
                      waitState.Handle.SkipCleanup = false;
                      throw;
                    }
                  }
                  // bds is consumed before retrying the same remaining bytes.
                  bds = false;
                  continue;
                }
              } else {
                sent = socket.Send(data,
                                   offset,
                                   length,
                                   SocketFlags.None);
              }

              ((ClientBase)bdp).h(sent);

              if (mode != 1) {
                byte[] sentData;
                // The callback gets only the bytes actually sent: with a 100-byte array, offset 0
                // and 60 bytes sent, TextHelper.M builds a 60-byte copy, while a full send passes
                // the original array.
                if (sent < data.Length) {
                  sentData = TextHelper.M(data,
                                          offset,
                                          sent);
                } else {
                  sentData = data;
                }
                await U(sent,
                        sentData);
                sentData = null;
              }

              // Advancing offset and shrinking length lets the next pass resend only what is left,
              // for example 40 bytes at offset 60 after a 60-byte partial write.
              bdu = bdu + sent;
              offset = offset + sent;
              length = length - sent;
              bes = Clock.C();
              bep = bep + sent;

              if (!isBlocking) {
                break;
              }
            } catch (Exception ex) {
              exception = ex;
            }

            if (exception != null) {
              ReadyCheckRunner runner = new ReadyCheckRunner();
              runner.Owner = this;
              // Any exception other than a SocketException whose TlsException.Q value is 10035
              // disconnects, reports through qq and is rethrown as a TlsException.
              if (!(exception is SocketException) || TlsException.Q(exception) != 10035) {
                TlsException sendError = new TlsException(exception);
                bed = false;
                if (bdq != null && bdq.Connected) {
                  await DisconnectAsync();
                  await qq(sendError);
                }

                throw sendError;
              }

              // For that one socket code the send waits for writability like the WouldBlock path,
              // but non-blocking callers receive error 135 instead of a silent return.
              runner.Handle = new SocketHandle(bdq, isBlocking);
              Task readyTask = Task.Run(runner.WaitAndCheckAsync);

              if (!isBlocking) {
                Wk();

                throw new TlsException(135,
                                    "Operation would block.");
              }

              while (!bds) {
                try {
                  await ((ClientBase)bdp).i();
                } catch (Exception) {
                  runner.Handle.SkipCleanup = false;
                  throw;
                }
              }

              bds = false;
            }
          }

          // bds is left true after a complete send so the next call does not wait for a signal
          // that has already passed.
          bds = true;
          socket = null;
        } finally {
          bed = false;
          bee = null;
        }
      }

      /// <summary>
      /// Waits until bet is false and beb is 0, resets the receive counters, checks that an address
      /// was resolved, then picks a socket: one preset in bdr, one already connected by the
      /// dual-stack attempt, or a new one in the remote address family.
      /// </summary>
      protected override async Task ConnectAsync() {
        ConnectRunner runner = new ConnectRunner();
        runner.Owner = this;

        while (bet == true) {
          await Y(1);
        }

        while (beb != 0) {
          await Y(1);
        }

        bdp.aem = null;
        bdz = bea = bdy = 0;
        beb = 0;

        // A null remoteAddress means the host string was empty or failed to resolve; the message
        // names the firewall host when bdp.HasValidCredentials() is true.
        if (remoteAddress == null) {
          if (bdp.HasValidCredentials()) {
            throw new TlsException(102, "The FirewallHost address is invalid.");
          } else {
            throw new TlsException(102, "The RemoteHost address is invalid.");
          }
        }

        if (localAddress == null) {
          localAddress = (useIPv6 ? IPAddress.IPv6Any : IPAddress.Any);
        }

        runner.Socket = null;
        // A socket preset in bdr is taken once and the field cleared, so the following connect
        // builds its own socket.
        if (bdr != null) {
          runner.Socket = bdr;
          bdr = null;
        } else {
          // IP version 3 first uses cached candidates when the state is usable; otherwise it tries
          // a synchronous connect, and on failure resolves both hosts again and falls through to
          // the normal path.
          if (GetIPVersion() == 3) {
            bdp.W(3, "HappyEyeballs: Local Address: " + localHost + ", Remote Address: " + remoteHost, "Info");
            happyEyeballs.UpdateAddresses(localHost, remoteHost);
            if (happyEyeballs.IsUsable()) {
              if (happyEyeballs.GetRemoteCandidate() != null) {
                remoteAddress = happyEyeballs.GetRemoteCandidate();
                localAddress = happyEyeballs.GetLocalCandidate();
              }
              bdp.W(3, "HappyEyeballs: Connect to remote host with " + (happyEyeballs.PrefersIPv6() ? "IPv6" : "IPv4"), "Info");
            } else {
              runner.Socket = happyEyeballs.TryConnectSocket(localPort, remotePort, O());
              if (runner.Socket == null) {
                bdp.W(3, "HappyEyeballs: Failed to connected to remote host with IPv6", "Info");

                try {
                  IPAddress local = TextHelper.NN(localHost) ? IPAddress.Any : AddressResolver.c(localHost, false);
                  IPAddress remote = AddressResolver.c(remoteHost, false);

                  remoteAddress = remote;
                  localAddress = local;
                } catch (Exception) {
                }
              } else {
                bdp.W(3, "HappyEyeballs: Connected to remote host with IPv6 successfully", "Info");
              }
            }
          }

          // A socket from TryConnectSocket that is connected is kept; anything else is replaced by
          // a new TCP socket matching remoteAddress's family.
          if (runner.Socket == null || !runner.Socket.Connected) {
            runner.Socket = new Socket(remoteAddress.AddressFamily,
                                       SocketType.Stream,
                                       ProtocolType.Tcp);
          }
          if (O() == true) {
            runner.Socket.SetSocketOption(SocketOptionLevel.Socket,
                                          SocketOptionName.ReuseAddress,
                                          1);
          }
        }

        bdq = runner.Socket;

        // An unconnected socket is bound and connected on a pool thread once bfg is free. An
        // already connected socket skips straight to the post-connect setup.
        if (runner.Socket.Connected == false) {
          u = true;

          await bfg.WaitAsync(((EmptyArrays)bdp).H);
          bfg.Release();

          Task connectTask = Task.Run(runner.RunAsync);
        } else {
          // For an already connected socket bff is created here, because BindAndConnectAsync,
          // which otherwise creates it, is skipped.
          bff = new TaskCompletionSource<int>();
          await EnsureConnectedAsync(runner.Socket);
        }
      }

      /// <summary>
      /// Runs on a pool thread; returns at once if a newer connect has replaced bdq, otherwise
      /// binds and connects, storing any failure in bef instead of throwing so EnsureConnectedAsync
      /// can report it.
      /// </summary>
      private async Task BindAndConnectAsync(object socket) {
        if (!object.ReferenceEquals(socket, bdq)) {
          return;
        }

        connectPending = true;

        try {
          if (!bdq.Connected) {
            // With no local port and X() true, ports are tried from 512 + (Clock.C() % 300) up to
            // 999; for example a value of 1234 starts at 546 and tries 546 through 999, and bef
            // gets error 5001 if every bind fails.
            if (localPort == 0 && X()) {
              bool bound = false;
              int port = 512 + (int)(Clock.C() % 300L);
              while (!bound && port < 1000) {
                try {
                  bdq.Bind(new IPEndPoint(localAddress, port));
                  bound = true;
                } catch (SocketException) {
                  ((ClientBase)bdp).h(0);
                }
                port++;
              }
              if (!bound) {
                bef = new TlsException(5001, "All addresses are in use at this moment.");
              }
            } else {
              // A fixed port, or port 0 when X() is false, gets one bind attempt; a failure with
              // port 0 is ignored when EmptyArrays.Q() is true.
              try {
                bdq.Bind(new IPEndPoint(localAddress, localPort));
              } catch (Exception ex) {
                if (EmptyArrays.Q() && localPort == 0) {
                } else if (localPort == 0) {
                  bef = new TlsException(ex, 5001, string.Format("Could not bind to LocalAddress ({0}). Error: {1}", localAddress, ex.Message));
                } else {
                  bef = new TlsException(ex, 5001, string.Format("Could not bind to LocalAddress or LocalPort ({0}:{1}). Error: {2}", localAddress, localPort, ex.Message));
                }
              }
            }

            if (bef == null) {
              SocketAsyncEventArgs connectArgs = new SocketAsyncEventArgs();
              connectArgs.RemoteEndPoint = new IPEndPoint(remoteAddress, remotePort);
              AwaitableSocketArgs awaitableArgs = new AwaitableSocketArgs(connectArgs);
              try {
                try {
                  // bff is created before the connect starts and completed in EnsureConnectedAsync
                  // after the post-connect steps finish.
                  bff = new TaskCompletionSource<int>();
                  await SocketAwaiterFactory.O(bdq, awaitableArgs);
                } catch (Exception ex) {
                  bef = new TlsException(ex, 700, "Connection failed: " + ex.Message);
                }
              } finally {
                connectArgs.Dispose();
              }
            }
          }

          // bdx is sized like bdw only when bdp.ays is set.
          bdx = bdp.ays ? new byte[bdw.Length] : null;
          await EnsureConnectedAsync(bdq);
        } catch {
        }

        // After a dual-stack connect, success records the remote family as the preference for
        // later connects and failure clears the cached state so the next attempt starts over.
        if (GetIPVersion() == 3) {
          if (bef == null) {
            happyEyeballs.SetUsable(true);
            happyEyeballs.SetPrefersIPv6(remoteAddress.AddressFamily == AddressFamily.InterNetworkV6);
            bdp.W(3, "HappyEyeballs: Connected to remote host with " + (happyEyeballs.PrefersIPv6() ? "IPv6" : "IPv4") + " successfully", "Info");
          } else {
            bdp.W(3, "Failed to connect to the remote host", "Info");
            happyEyeballs.Reset();
          }
        }
      }

      /// <summary>
      /// Pushes the stored settings to a newly connected socket; when an option is refused, the
      /// socket's current value is read back into the field so getters report what is really in
      /// effect.
      /// </summary>
      private void ApplySocketOptions() {
        bdq.Blocking = bdt;
        try {
          bdq.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, debug ? 1 : 0);
        } catch {
          try {
            debug = (int)bdq.GetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug) == 1;
          } catch {
          }
        }

        try {
          SetKeepAlive(keepAlive);
        } catch {
          try {
            keepAlive = (int)bdq.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive) == 1;
          } catch {
          }
        }

        try {
          // Sizes of 2048 or less are not applied, matching the setters.
          if (recvBufferSize > 2048) {
            bdq.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, recvBufferSize);
          }
        } catch {
          try {
            recvBufferSize = (int)bdq.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer);
          } catch {
          }
        }

        try {
          if (sendBufferSize > 2048) {
            bdq.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, sendBufferSize);
          }
        } catch {
          try {
            sendBufferSize = (int)bdq.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer);
          } catch {
          }
        }

        LingerOption linger = null;
        try {
          if (lingerEnabled) {
            if (lingerTime == 0) {
              linger = new LingerOption(false, 0);
            } else {
              linger = new LingerOption(true, lingerTime);
            }
          } else {
            linger = new LingerOption(true, 0);
          }
          bdq.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, linger);
        } catch {
        }
      }

      /// <summary>
      /// Clears bdq before shutting down, which makes SendAsync, WaitUntilWritable and
      /// BindAndConnectAsync see a replaced socket and stop; shutdown and close errors are passed
      /// to e() rather than thrown.
      /// </summary>
      protected override async Task DisconnectAsync() {
        bec = bdv = false;
        Socket socket = bdq;
        bdq = null;

        if (socket != null) {
          if (connectPending == true || socket.Connected) {
            try {
              // Receive is shut first; send is shut only after any running send finishes, so
              // queued outgoing bytes can still be flushed.
              socket.Shutdown(SocketShutdown.Receive);
            } catch (Exception ex) {
              e(new TlsException(ex));
            }

            // Waits while bed shows a send in progress, beb is neither 0 nor 2, and bee is not
            // AddressResolver.X().
            while (bed && beb != 0 && beb != 2 &&
                   (object)bee != (object)AddressResolver.X()) {
              await ((ClientBase)bdp).i();
            }

            try {
              socket.Shutdown(SocketShutdown.Send);
            } catch (Exception ex) {
              e(new TlsException(ex));
            }
          }

          try {
            if (socket != null) {
              socket.Close();
            }
          } catch (Exception ex) {
            e(new TlsException(ex));
          }
        }

        // Counters are reset so a later ConnectAsync starts from a clean state.
        bdz = bea = bdy = 0;
        beb = 0;
      }

      private async Task ResolveLocalHostAsync() {
        try {
          // Takes the first resolved address, then prefers the first one whose family matches
          // useIPv6; for example a list of an IPv6 then an IPv4 address gives the IPv4 one when
          // useIPv6 is false.
          IPHostEntry entry = await Dns.GetHostEntryAsync(localHost);

          localAddress = entry.AddressList[0];
          for (int i = 0; i < entry.AddressList.Length; i++) {
            if (entry.AddressList[i].AddressFamily == (useIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork)) {
              localAddress = entry.AddressList[i];
              break;
            }
          }
        } catch (Exception ex) {
          // An empty address list or a lookup failure ends up here as bdp.aem, leaving
          // localAddress null.
          bdp.aem = new TlsException(ex);
        }
      }

      private async Task ResolveRemoteHostAsync() {
        try {
          // Resolution runs on a pool thread, then uses the same family preference as
          // ResolveLocalHostAsync.
          IPHostEntry entry = await Task.Run(ResolveRemoteHostEntry);

          remoteAddress = entry.AddressList[0];
          for (int i = 0; i < entry.AddressList.Length; i++) {
            if (entry.AddressList[i].AddressFamily == (useIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork)) {
              remoteAddress = entry.AddressList[i];
              break;
            }
          }

          // For IP version 2 the resolved address decides the family, and a local address of the
          // other family is dropped so ConnectAsync picks the matching wildcard.
          if (ipVersion == 2) {
            useIPv6 = (remoteAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6);
            if (localAddress != null && !(localAddress.AddressFamily == remoteAddress.AddressFamily)) localAddress = null;
          }

        } catch (Exception ex) {
          bdp.aem = new TlsException(ex);
        }

        // bdp.F() and B() run whether or not resolution succeeded.
        bdp.F();

        B();
      }

      /// <summary>
      /// Runs on a pool thread and polls every 10 microseconds until the socket reports writable;
      /// it gives up silently when bdq is cleared or replaced, leaving bds false.
      /// </summary>
      private void WaitUntilWritable(object state) {
        SocketHandle handle = (SocketHandle)state;

        object socket = handle.Socket;

        while (bds == false) {
          if (bdq == null || object.ReferenceEquals(socket, bdq) == false) {
            return;
          }
          try {
            bds = bdq.Poll(10, SelectMode.SelectWrite);
          } catch (Exception) {
          }
        }

        if (object.ReferenceEquals(socket, bdq)) {
          bds = true;

          // Ws() is skipped for a blocking sender that is waiting on bds itself, unless that wait
          // failed and reset SkipCleanup.
          if (!handle.SkipCleanup) {
            Ws();
          }

          B();
        }
      }

      /// <summary>
      /// Clears connectPending, then, if the socket connected, applies options, takes bfg, starts
      /// receiving and runs Wv(); if not, reports bef through F and clears it under bfg.
      /// </summary>
      private async Task EnsureConnectedAsync(object socket) {
        try {
          connectPending = false;

          if (bdq != null &&
              bdq.Connected) {
            ApplySocketOptions();
            // beb is set to 1 before bfg is taken; ConnectAsync waits for beb to return to 0
            // before a new connect.
            beb = 1;

            // bfg stays held through the first receive and Wv(), and the finally releases it even
            // when Wv() fails; ConnectAsync waits for this release before starting another bind.
            await bfg.WaitAsync(((EmptyArrays)bdp).H);

            bds = bec = true;
            B();

            await ReceiveLoopAsync();

            try {
              TlsException error = null;

              try {
                await Wv();

                if (bff != null) {
                  // Copying bff to a local before completing it avoids acting on a field another
                  // path may clear; TrySetResult also tolerates a source already completed.
                  TaskCompletionSource<int> completion = bff;
                  if (completion != null) {
                    completion.TrySetResult(0);
                    bff = null;
                  }
                }
              } catch (TlsException ex) {
                error = ex;
              }

              // A TlsException from Wv() leads to a Wt() attempt whose own failure is ignored,
              // then to F(error), and the method returns without calling A().
              if (error != null) {
                if (error.K() == 303 &&
                    bdp.s().Length > 0 &&
                    !System.IO.File.Exists(bdp.s())) {
                  try {
                    await Wt();
                  } catch {
                  }

                  await F(error);
                  return;
                }

                try {
                  await Wt();
                } catch {
                }

                await F(error);
                return;
              }
            } finally {
              bfg.Release();
            }

            // A disconnect or reconnect during the awaits above leaves a different bdq, and then
            // the rest of the start-up for this socket is skipped.
            if (!object.ReferenceEquals(socket, bdq)) {
              return;
            }

            await A();
          } else {
            await Wt();
            await F(bef);
            // bef is cleared only after F has seen it, and under bfg so a concurrent bind cannot
            // race with the reset.
            await bfg.WaitAsync(((EmptyArrays)bdp).H);
            bef = null;
            bfg.Release();
          }

          B();
        } catch {
        }
      }

      private System.Net.IPHostEntry ResolveRemoteHostEntry() {
        return System.Net.Dns.GetHostEntry(remoteHost);
      }

      /// <summary>
      /// Pairs the socket a writability wait was started for with the flag that tells
      /// WaitUntilWritable whether to skip Ws().
      /// </summary>
      private sealed class SocketHandle {
        public object Socket = null;
        public bool SkipCleanup = false;
        public SocketHandle(object socket, bool skipCleanup) {
          Socket = socket;
          SkipCleanup = skipCleanup;
        }
      }

      /// <summary>
      /// Caches the outcome of dual-stack connects for IP version 3: whether the last host pair
      /// gave a usable result, which family it used, and the addresses from a successful
      /// synchronous connect.
      /// </summary>
      private sealed class HappyEyeballsState {
        private string localHost = "";
        private string remoteHost = "";
        private int attemptTimeout = 300;
        private bool usable = false;
        private bool prefersIPv6 = false;
        public System.Net.IPAddress LocalCandidate = null;
        public System.Net.IPAddress RemoteCandidate = null;

        public bool IsUsable() {
          return usable;
        }
        public void SetUsable(bool value) {
          usable = value;
        }
        public bool PrefersIPv6() {
          return prefersIPv6;
        }
        public void SetPrefersIPv6(bool value) {
          prefersIPv6 = value;
        }
        public System.Net.IPAddress GetLocalCandidate() {
          return this.LocalCandidate;
        }
        public System.Net.IPAddress GetRemoteCandidate() {
          return RemoteCandidate;
        }

        public void UpdateAddresses(string local, string remote) {
          // State is recomputed only when either host string changes, so a success recorded by
          // SetUsable or TryConnectSocket survives repeated connects to the same hosts.
          if (!localHost.Equals(local) || !this.remoteHost.Equals(remote)) {
            localHost = local;
            this.remoteHost = remote;

            this.LocalCandidate = null;
            RemoteCandidate = null;

            bool localEmpty = local.Length == 0;
            bool localIPv4 = IsIPv4Literal(local);
            bool localIPv6 = this.IsIPv6Literal(local);
            bool remoteIPv4 = IsIPv4Literal(remote);
            bool remoteIPv6 = this.IsIPv6Literal(remote);

            // With no local host, a remote IP literal makes the state usable and its family sets
            // the preference; with a local host, any literal on either side does; two host names
            // leave it unusable with prefersIPv6 true, sending ConnectAsync to TryConnectSocket.
            if (localEmpty && (remoteIPv4 | remoteIPv6)) {
              usable = true;
              prefersIPv6 = remoteIPv6;
            } else if (localEmpty == false && (localIPv4 | localIPv6 | remoteIPv4 | remoteIPv6)) {
              usable = true;
              prefersIPv6 = remoteIPv6;
            } else {
              usable = false;
              prefersIPv6 = true;
            }
          }
        }

        public void Reset() {
          usable = false;
          prefersIPv6 = false;
          localHost = "";
          this.remoteHost = "";
        }
        /// <summary>
        /// Resolves both hosts through AddressResolver.c with true, then binds and connects
        /// synchronously; on success it stores the addresses as candidates and marks the state
        /// usable, on any failure it returns null with prefersIPv6 false.
        /// </summary>
        public System.Net.Sockets.Socket TryConnectSocket(int localPort, int remotePort, bool reuseAddress) {
          System.Net.IPAddress local = System.Net.IPAddress.IPv6Any;
          System.Net.IPAddress remote = null;

          try {
            // An empty local host keeps the IPv6 wildcard address for the bind.
            if (TextHelper.NN(localHost) == false) local = AddressResolver.c(localHost, true);
            remote = AddressResolver.c(this.remoteHost, true);

            System.Net.Sockets.Socket socket = new System.Net.Sockets.Socket(remote.AddressFamily,
                                                                    System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);

            if (reuseAddress == true) {
              socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket,
                                                 System.Net.Sockets.SocketOptionName.ReuseAddress,
                                                                  1);
            }

            socket.Bind(new System.Net.IPEndPoint(local, localPort));
            socket.Connect(new System.Net.IPEndPoint(remote, remotePort));

            prefersIPv6 = true;
            usable = true;
            this.LocalCandidate = local;
            RemoteCandidate = remote;

            return socket;
          } catch (System.Exception) {
            prefersIPv6 = false;

            return null;
          }
        }

        private bool IsIPv6Literal(string value) {
          if (value.Length == 0) return false;

          System.Net.IPAddress address = null;
          if ((System.Net.IPAddress.TryParse(value, out address)) == false) return false;

          return (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6);
        }

        private bool IsIPv4Literal(string value) {
          if (value.Length == 0) return false;

          System.Net.IPAddress address = null;
          if ((System.Net.IPAddress.TryParse(value, out address)) == false) return false;

          return (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
        }
      }

      /// <summary>
      /// Carries the event args of a receive that finished synchronously so OnCompleted can pass
      /// them to d from a pool task.
      /// </summary>
      private sealed class ReceiveCompletion {
        public System.Net.Sockets.SocketAsyncEventArgs eventArgs;
        public TcpConnection owner;
        internal void OnCompleted() {
          owner.d(null, eventArgs);
        }
      }

      /// <summary>
      /// Lets Task.Run start WaitUntilWritable with a given handle on a pool thread.
      /// </summary>
      private sealed class SocketWaitState {
        public SocketHandle Handle;
        public TcpConnection Owner;
        internal void Execute() {
          this.Owner.WaitUntilWritable(Handle);
        }
      }

      private sealed class ReadyCheckRunner {
        public SocketHandle Handle;
        public TcpConnection Owner;
        /// <summary>
        /// Yields first so the wait never runs inline on the thread that scheduled it.
        /// </summary>
        internal async Task WaitAndCheckAsync() {
          await Task.Yield();
          Owner.WaitUntilWritable(Handle);
        }
      }

      /// <summary>
      /// Carries the socket chosen by ConnectAsync so BindAndConnectAsync can check it is still the
      /// current one.
      /// </summary>
      private sealed class ConnectRunner {
        public TcpConnection Owner;
        public System.Net.Sockets.Socket Socket;
        internal async Task RunAsync() {
          await Owner.BindAndConnectAsync(Socket);
        }
      }
    }
}
