#if NETCORE
using System.Net.Sockets;
using System.Net.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.IO;
using System;
using System.Net;

namespace FtpClient
{
    abstract class TcpListenerBase : SessionBase {
    internal TcpListenerBase(object context, object owner) : base(context, owner) {
      acceptAwaitable = new AcceptAwaitable(acceptEventArgs);
    }

    internal TcpListenerBase(object owner) : this(null, owner) {
    }

    public System.Threading.Thread ListenerThread;

    private System.Net.Sockets.Socket listenSocket;

    protected internal abstract bool CanAcceptConnection();

    protected internal abstract Task<bool> HandleConnectionAsync(Socket socket);

    protected internal bool enableNoDelay = true;

    private string portRange = "";

    private int boundPort = -1;

    protected internal int backlog;

    protected internal bool isListening;

    protected internal bool useDefaultHostFallback;

    protected internal bool useAnyHostFallback;

    protected System.Net.Sockets.SocketAsyncEventArgs acceptEventArgs = new System.Net.Sockets.SocketAsyncEventArgs();

    protected AcceptAwaitable acceptAwaitable;

    public override void SetLocalPort(int port) {
      lock (this.syncRoot) {
        if (this.isListening)
          throw new OAuthException(106, "Cannot change LocalPort when Listening is true.");
        base.SetLocalPort(port);
      }
    }

    public override void SetLocalHost(string host) {
      lock (this.syncRoot) {
        if (this.isListening)
          throw new OAuthException(107, "Cannot change LocalHost when Listening is true.");
        this.localHost = host;
        Logger.Log(StringUtil.Format(host));
      }
    }

    public override int GetLocalPort() {
      lock (this.syncRoot) {
        if (this.isListening)
          return ArrayUtil.GetLocalPort(this.listenSocket);
        else
          return base.GetLocalPort();
      }
    }

    public override String GetLocalHost() {
      lock (this.syncRoot) {
        if (this.isListening)
          return ArrayUtil.GetLocalAddress(this.listenSocket);
        else if (this.localHost != null && this.localHost.Length > 0)
          return this.localHost;
        else if (this.useDefaultHostFallback)
          return this.GetDefaultHost();
      }
      return "";
    }

    protected internal virtual String GetDefaultHost() {
      return ArrayUtil.GetDefaultHost();
    }

    public void SetBacklog(int value) {
      this.backlog = value > 0 ? value : 0;
    }

    public int GetBacklog() {
      return this.backlog;
    }

    public void SetNoDelay(bool value) {
      this.enableNoDelay = value;
    }

    public bool GetNoDelay() {
      return this.enableNoDelay;
    }

    public String GetPortRange() {
      return this.portRange;
    }

    public void SetPortRange(String value) {
      this.boundPort = -1;
      this.portRange = value == null ? "" : value;
    }

    public int GetBoundPort() {
      return this.boundPort;
    }

    public void SetBoundPort(int port) {
      this.boundPort = port;
    }

    public bool IsListening() {
      return this.isListening;
    }

    public virtual async Task StartAsync(bool start) {
      if (start) {
        if (this.isListening)
          await this.StopAsync();
        this.PrepareStart();
        if (this.GetSslStartMode() == 1 || this.GetSslStartMode() == 0) {
          if (this.GetSslCertificate() == null) {
            String certMessage = "A valid certificate is required before the server can be activated.";
            throw new OAuthException(282, certMessage);
          }
          this.LoadSslCertificate();
          SessionBase.CheckSslSettings(this.GetSslProtocols(), this.GetSslProvider());
        }
        System.Net.IPAddress address = null;
        String host = this.GetLocalHost();
        int port = this.GetLocalPort();
        Exception error = null;
        try {
          address = this.UseIPv6() ? IPAddress.IPv6Any : IPAddress.Any;
          if (host.Length > 0) {
            IPHostEntry hostEntry = !IPAddress.TryParse(host.Trim(), out address) ? Dns.GetHostEntry(host) : null;
            if (hostEntry != null && hostEntry.AddressList.Length != 0) {
              address = hostEntry.AddressList[0];
              for (int i = 0; i < hostEntry.AddressList.Length; i++) {
                if (hostEntry.AddressList[i].AddressFamily == (this.UseIPv6() ? System.Net.Sockets.AddressFamily.InterNetworkV6 : System.Net.Sockets.AddressFamily.InterNetwork)) {
                  address = hostEntry.AddressList[i];
                  break;
                }
              }
            }
          }
          this.listenSocket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
        }
        catch (Exception ex) {
          this.listenSocket = null;
          error = ex;
        }
        try {
          if (this.listenSocket == null && ((host == null || host.Length == 0) && this.useAnyHostFallback)) {
            address = CredentialTypes.HostResolver.GetFallbackAddress();
            this.listenSocket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
          }
        }
        catch (Exception ex) {
          this.listenSocket = null;
          error = ex;
        }
        if (this.listenSocket == null) {
          String createMessage = "Could not create server socket";
          createMessage = error != null ? createMessage + ": " + OAuthException.GetMessage(error) : createMessage + ".";
          throw new OAuthException(error is SocketException ? OAuthException.GetErrorCode(error) : 0, createMessage);
        }
        try {
          try {
            if ((address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6) && (this.GetIPVersionMode() == 2))
              this.listenSocket.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.IPv6Only, false);
          } catch (Exception) {
          }
          try {
            if (Type.GetType("Mono.Runtime", false) == null)
              this.listenSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ExclusiveAddressUse, this.enableNoDelay ? 1 : 0);
          } catch (TypeLoadException) {
          }
          if (((int)this.listenSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress) != 1) != this.enableNoDelay)
            this.listenSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, this.enableNoDelay ? 0 : 1);
        }
        catch (Exception ex) {
          this.listenSocket = null;
          String configureMessage = "Could not configure server socket: " + OAuthException.GetMessage(ex);
          throw new OAuthException(ex is SocketException ? OAuthException.GetErrorCode(ex) : 0, configureMessage);
        }
        if (this.portRange != null && this.portRange.Length > 0) {
          this.boundPort = ResolveNextPort(this.portRange, this.boundPort);
          port = this.boundPort;
        }
        int firstPort = this.boundPort;
        while (true) {
          try {
            this.listenSocket.Bind(new IPEndPoint(address, port));
            this.listenSocket.Listen(this.backlog == 0 ? 50 : this.backlog);
            this.boundPort = port;
            break;
          }
          catch (Exception ex) {
            int code = OAuthException.GetErrorCode(ex);
            String bindMessage = "Could not bind server socket: " + OAuthException.GetMessage(ex);
            if (this.portRange != null && this.portRange.Length > 0)
              this.boundPort = ResolveNextPort(this.portRange, this.boundPort);
            if (this.portRange == null || this.portRange.Length == 0 || this.boundPort == -1) {
              this.listenSocket = null;
              throw new OAuthException(code, bindMessage);
            }
            if (this.boundPort == firstPort) {
              this.listenSocket = null;
              throw new OAuthException(code, bindMessage);
            }
            port = this.boundPort;
            this.FireError(code, bindMessage);
          }
        }
        try {
          TaskScheduler.Run(new Func<Task>(this.RunAcceptLoopAsync));
          while (!this.isListening)
            await this.DelayAsync(1);
        }
        catch (OAuthException ex) {
          await this.StopAsync();
          throw ex;
        }
      }
      else if (this.isListening) {
        await this.StopAsync();
      }
    }

    public static int ResolveNextPort(String range, int currentPort) {
      String[] parts = StringUtil.Split(range, ",", true);
      int firstPort = -1;
      for (int i = 0;i < parts.Length; i++) {
        if (parts[i].Length == 0)
          continue;
        if (parts[i].Trim().EndsWith("-", StringComparison.Ordinal))
          parts[i] += "65535";
        String[] bounds = StringUtil.Split(parts[i], "-", true);
        int low = 0;
        int high = 0;
        try {
          if (bounds.Length > 0) {
            low = int.Parse(bounds[0]);
            if (firstPort < 0)
              firstPort = low;
            if (low > currentPort)
              return low;
          }
          if (bounds.Length > 1) {
            high = int.Parse(bounds[1]);
            if (currentPort < high)
              return currentPort + 1;
          }
        }
        catch (Exception) {
        }
      }
      return firstPort;
    }

    protected internal async Task StopAsync() {
      await this.CloseListenerAsync(true);
    }

    protected internal virtual async Task CloseListenerAsync(bool wait) {
      if (!this.isListening && this.ListenerThread == null)
        return;
      this.isListening = false;
      if (this.listenSocket != null) {
        try {
          this.listenSocket.Close();
        } catch (IOException) {
        }
      }
      ArrayUtil.PulseAll(this.syncRoot);
      if (wait) {
        while (this.ListenerThread != null)
          await ArrayUtil.WaitAsync(this.syncRoot, 20);
        while (this.listenSocket != null)
          await this.YieldAsync();
      }
    }

    protected internal virtual async Task AcceptAsync() {
      this.isListening = true;
      while (this.isListening) {
        lock (this.syncRoot) {
          if (!this.isListening)
            break;
        }
        try {
          this.acceptEventArgs.AcceptSocket = null;
          await SocketAcceptor.AcceptAsync(this.listenSocket, this.acceptAwaitable);
          Socket socket = this.acceptEventArgs.AcceptSocket;
          if (!this.CanAcceptConnection()) {
            this.FireError(0, "Out of connection slots.");
            try {
              socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception) {
            }
            try {
              socket.Close();
            }
            catch (Exception) {
            }
            continue;
          }
          try {
            if (!await this.HandleConnectionAsync(socket)) {
              try {
                socket.Shutdown(SocketShutdown.Both);
              }
              catch (Exception) {
              }
              try {
                socket.Close();
              }
              catch (Exception) {
              }
            }
            if (!this.isListening) {
              this.listenSocket = null;
              this.ListenerThread = null;
              ArrayUtil.PulseAll(this.syncRoot);
              return;
            }
          }
          catch (Exception ex) {
            try {
              socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception) {
            }
            try {
              socket.Close();
            }
            catch (Exception) {
            }
            string errorMessage = "Listening error: " + OAuthException.GetMessage(ex);
            this.FireError(0, errorMessage);
            this.HandleException(ex);
          }
        }
        catch (SocketException) {
        }
        catch (IOException) {
        }
        catch (Exception ex) {
          this.FireError(0, OAuthException.GetMessage(ex));
        }
      }
      lock (this.syncRoot) {
        this.listenSocket = null;
        ArrayUtil.PulseAll(this.syncRoot);
      }
      this.ListenerThread = null;
    }

    private async Task RunAcceptLoopAsync() {
      await this.AcceptAsync();
    }
  }

  class ConnectionInfo : AddressBase {
    public ConnectionInfo() {
      this.first = "";
      this.second = "";
      this.third = "";
    }

    public ConnectionInfo(String first, String second, String third) {
      this.first = first;
      this.second = second;
      this.third = third;
    }

    public String GetFirst() {
      return this.first;
    }

    public String GetSecond() {
      return this.second;
    }

    public String GetThird() {
      return this.third;
    }

    public override object Clone() {
      return base.MemberwiseClone();
    }

    private String third;

    private String first;

    private String second;
  }

  class ConnectionDetails : AddressBase {
    public ConnectionDetails(String host, String port, String user, String password, String database, long timeout) {
      this.host = host;
      this.port = port;
      this.user = user;
      this.password = password;
      this.database = database;
      this.timeout = timeout;
      this.option1 = "";
      this.option2 = "";
      this.option3 = "";
    }

    public ConnectionDetails(String host, String port, String user, String password, String database, long timeout, String option1, String option2, String option3) {
      this.host = host;
      this.port = port;
      this.user = user;
      this.password = password;
      this.database = database;
      this.timeout = timeout;
      this.option1 = option1;
      this.option2 = option2;
      this.option3 = option3;
    }

    public ConnectionDetails() {
      this.host = "";
      this.port = "";
      this.user = "";
      this.password = "";
      this.database = "";
      this.timeout = 0L;
      this.option1 = "";
      this.option2 = "";
      this.option3 = "";
    }

    public String GetHost() {
      return this.host;
    }

    public String GetPort() {
      return this.port;
    }

    public String GetUser() {
      return this.user;
    }

    public String GetPassword() {
      return this.password;
    }

    public String GetDatabase() {
      return this.database;
    }

    public long GetTimeout() {
      return this.timeout;
    }

    public String GetOption1() {
      return this.option1;
    }

    public String GetOption2() {
      return this.option2;
    }

    public String GetOption3() {
      return this.option3;
    }

    public override object Clone() {
      return base.MemberwiseClone();
    }

    private String host;

    private String port;

    private String user;

    private String password;

    private String database;

    private long timeout;

    private String option1;

    private String option2;

    private String option3;
  }
}

#endif
