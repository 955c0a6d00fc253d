/*
 * Runs a TCP listening socket for a server component and hands each accepted connection to a
 * subclass, followed by three small classes that hold string values. ListenAsync works out the
 * address, creates and configures the socket, and binds it, stepping through a port-range string
 * with NextPort when one is set. It then starts AcceptLoopAsync on the thread pool and polls until
 * that loop sets isListening. The loop and StopListeningAsync share isListening, listenSocket and
 * listenThread: stopping clears the flag and closes the socket, and the loop nulls the socket and
 * thread fields as it exits, which is what the stop wait watches for. StringTriple, EventRecord
 * and RequestRecord only return values fixed at construction and copy themselves with
 * MemberwiseClone.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
namespace TlsHandshake {
internal abstract class ServerBase : ProxyTunnel {
  /// <summary>
  /// The accept loop sets this to null when it exits, and StopListeningAsync with waitForCompletion
  /// polls until that happens.
  /// </summary>
  public Thread listenThread;

  /// <summary>
  /// Stays null until ListenAsync creates it, and is reset to null on any create, configure or bind
  /// failure and by the accept loop as it exits.
  /// </summary>
  private Socket listenSocket = null;
  protected internal int backlog = 0;
  protected internal bool isListening;
  protected internal bool useDefaultHost;
  protected internal bool useFallbackAddress;
  protected SocketAwaitable acceptor;
  protected internal bool exclusiveAddress = true;
  /// <summary>
  /// A comma-separated list of single ports or low-high ranges, where a trailing dash means up to
  /// 65535; empty means bind the plain LocalPort.
  /// </summary>
  private string portRanges = "";
  /// <summary>
  /// Holds the last port tried or bound from portRanges; -1 means none yet, so NextPort starts from
  /// the first entry.
  /// </summary>
  private int activePort = -1;
  /// <summary>
  /// One args object is reused for every accept: the loop clears its AcceptSocket before each wait
  /// and reads the new connection from it afterwards.
  /// </summary>
  protected SocketAsyncEventArgs acceptArgs = new SocketAsyncEventArgs();


  internal ServerBase(Object parent, Object owner) : base(parent, owner) {
    // acceptor wraps acceptArgs, so awaiting acceptor fills the same args object the accept loop
    // reads.
    acceptor = new SocketAwaitable(acceptArgs);
  }

  internal ServerBase(Object owner) : this(null, owner) { }

  protected internal override async Task<string> ProcessOptionAsync(ConfigEntry request) {
    return await base.ProcessOptionAsync(request);
  }

  /// <summary>
  /// The port is locked while listening because the socket is already bound to it.
  /// </summary>
  public override void SetLocalPort(int port) {
    if (isListening) {
      throw new MailException(106, "Cannot change LocalPort when Listening is true.");
    }

    base.SetLocalPort(port);
  }

  public override void SetLocalHost(string host) {
    if (isListening) {
      throw new MailException(107, "Cannot change LocalHost when Listening is true.");
    }

    LocalHost = host;
    // LocalHost keeps the string exactly as given, while Transport2 receives the normalized form.
    Transport2.SetLocalHost(StringUtil.NormalizeHost(host));
  }


  /// <summary>
  /// While listening, the port is read from the bound socket, so it reports the real port when
  /// LocalPort was 0 or the port came from portRanges.
  /// </summary>
  public override int GetLocalPort() {
    if (!(isListening)) {
      return base.GetLocalPort();
    }

    return NetworkHelpers.GetLocalPort(listenSocket);
  }

  /// <summary>
  /// Order of precedence: the bound socket's address while listening, then a non-empty LocalHost,
  /// then the default host if useDefaultHost is set, otherwise "".
  /// </summary>
  public override string GetLocalHost() {
    if (isListening) {
      return NetworkHelpers.GetLocalAddressString(listenSocket);
    }

    if (LocalHost != null && LocalHost.Length > 0) {
      return LocalHost;
    }

    if (useDefaultHost) {
      return GetDefaultHost();
    }

    return "";
  }

  protected internal virtual string GetDefaultHost() {
    return NetworkHelpers.GetLocalIPv4Address();
  }


  public void SetBacklog(int value) {
    // Negative values are stored as 0, which ListenAsync treats as "use the default
    // backlog".
    backlog = ((value > 0) ? value : 0);
  }

  public int GetBacklog() {
    return backlog;
  }

  public void SetExclusiveAddress(bool value) {
    exclusiveAddress = value;
  }

  public bool GetExclusiveAddress() {
    return exclusiveAddress;
  }

  public String GetPortRanges() {
    return portRanges;
  }

  public void SetPortRanges(String value) {
    // Resetting to -1 makes the next ListenAsync start at the first port of the new list rather
    // than after a port from the old one.
    activePort = -1;
    portRanges = (value == null) ? "" : value;
  }

  public int GetActivePort() {
    return activePort;
  }

  public void SetActivePort(int value) {
    activePort = value;
  }

  public bool IsListening() {
    return isListening;
  }

  /// <summary>
  /// Passing true while already listening stops the server and starts it again; passing false only
  /// stops it, and only if it is listening.
  /// </summary>
  public virtual async Task ListenAsync(bool enable) {
    if (enable) {
      if (isListening) {
        await StopServerAsync();
      }

      UpdateIpVersionEffective();
      // The certificate and cipher-suite checks run only when GetIpVersion returns 0 or 1, as set
      // by UpdateIpVersionEffective just before.
      if ((GetIpVersion() == 1) || (GetIpVersion() == 0)) {
        if (GetClientCertificateBase() == null) {
          String message = "A valid certificate is required before the server can be activated.";
          throw new MailException(282, message);
        }
        ProxyTunnel.ValidateCipherSuites(IsUsingInternalSecurity(), GetAllowedHosts());
      }

      IPAddress address = null;
      String host = GetLocalHost();
      int port = GetLocalPort();
      Exception createError = null;
      try {
        // The wildcard address is the default, IPv6 when GetKeepAliveFlag is true; a host that
        // parses as an address replaces it, and any other host is looked up in DNS.
        address = (GetKeepAliveFlag()) ? System.Net.IPAddress.IPv6Any : System.Net.IPAddress.Any;
        if (host.Length > 0) {
          IPHostEntry entry = (IPAddress.TryParse(host.Trim(), out address)) ? null : Dns.GetHostEntry(host);

          // A failed TryParse leaves address null, so a host name depends on the DNS result; if
          // that list is empty, creating the socket below fails and the error is kept.
          if (entry != null) {
            if (entry.AddressList.Length > 0) {
              // Takes the first address whose family matches the wanted one, falling back to the
              // first address in the list.
              address = entry.AddressList[0];
              for (int i = 0; i < entry.AddressList.Length; i++) {
                if (entry.AddressList[i].AddressFamily == ((GetKeepAliveFlag()) ? System.Net.Sockets.AddressFamily.InterNetworkV6 : System.Net.Sockets.AddressFamily.InterNetwork)) {
                  address = entry.AddressList[i];
                  break;
                }
              }
            }
          }
        }
        listenSocket = new Socket(address.AddressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
      } catch(Exception ex) {
        listenSocket = null;
        createError = ex;
      }

      try {
        // Falls back to loopback only when no host was configured and useFallbackAddress is set;
        // with a host configured, the creation error is reported instead.
        if (listenSocket == null) {
          if (host == null || host.Length == 0) {
            if (useFallbackAddress) {
              address = Asn1Support.AddressHelper.GetLoopbackAddress();
              listenSocket = new Socket(address.AddressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
            }
          }
        }
      } catch (Exception ex) {
        listenSocket = null;
        createError = ex;
      }

      if (listenSocket == null) {
        String createMessage = "Could not create server socket";
        if (createError != null) {
          createMessage += ": " + MailException.GetMessage(createError);
        } else {
          createMessage += ".";
        }

        // Socket errors keep their native code in the exception; any other error is reported with
        // code 0.
        throw new MailException((createError is SocketException) ? MailException.ErrorCodeOf(createError) : 0, createMessage);
      }

      try {
        try {
          // Clearing IPv6Only lets an IPv6 socket also accept IPv4 connections; this happens only
          // when GetLinger returns 2, and a failure is ignored.
          if (address.AddressFamily == AddressFamily.InterNetworkV6 && GetLinger() == 2) {
            listenSocket.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.IPv6Only, false);
          }
        } catch (Exception) { /* Silently ignore exceptions here. */ }
        try {
          // ExclusiveAddressUse is not set when the Mono.Runtime type is present.
          if (Type.GetType("Mono.Runtime", false) == null) {
            listenSocket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ExclusiveAddressUse, ((exclusiveAddress) ? 1 : 0));
          }
        } catch (TypeLoadException) { /* Just incase. */ }

        // ReuseAddress is changed only when its current state equals exclusiveAddress, which
        // leaves it off when exclusive and on when not.
        if ((((int)listenSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress)) == 1) == exclusiveAddress) {
          listenSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, (exclusiveAddress ? 0 : 1));
        }
      } catch (Exception ex) {
        listenSocket = null;
        String configureMessage = "Could not configure server socket: " + MailException.GetMessage(ex);

        throw new MailException((ex is SocketException) ? MailException.ErrorCodeOf(ex) : 0, configureMessage);
      }

      // With ranges "1000-1002,2000" and activePort -1, NextPort returns 1000, so the first bind
      // attempt uses port 1000 instead of LocalPort.
      if (portRanges != null && portRanges.Length > 0) {
        activePort = NextPort(portRanges, activePort);
        port = activePort;
      }

      // Remembers the first port tried, so the search stops after NextPort wraps around to it
      // again.
      int firstPort = activePort;
      while (true) {
        try {
          listenSocket.Bind(new IPEndPoint(address, port));
          // A backlog of 0 means the default, which is passed to Listen as 50.
          listenSocket.Listen((backlog == 0) ? 50 : backlog);
          activePort = port;
          break;
        } catch (Exception ex) {
          int code = MailException.ErrorCodeOf(ex);
          String bindMessage = "Could not bind server socket: " + MailException.GetMessage(ex);
          // Each failed port is reported through OnProxyError and the next one in the ranges is
          // tried; without ranges the first bind failure throws.
          if (portRanges != null && portRanges.Length > 0) {
            activePort = NextPort(portRanges, activePort);
            if (activePort == -1) {
              listenSocket = null;
              throw new MailException(code, bindMessage);
            }
            if (activePort == firstPort) {
              listenSocket = null;
              throw new MailException(code, bindMessage);
            }
            port = activePort;
            OnProxyError(code, bindMessage);
            continue;
          }

          listenSocket = null;
          throw new MailException(code, bindMessage);
        }
      }


      try {
        // The accept loop is started but not awaited, because it runs until listening stops; the
        // poll below waits for it to set isListening.
        Task.Run(new Func<Task>(RunAcceptLoopAsync));

        while (!isListening) {
          await NetworkHelpers.DelayAsync(_pMe, 1);
        }
      } catch (MailException ex) {
        await StopServerAsync();
        throw ex;
      }
    } else {
      if (isListening) {
        await StopServerAsync();
      }
    }


  }

  /// <summary>
  /// Returns the first range start above current, or current+1 inside a range, or the first port of
  /// the list once past the end. Example for "1000-1002,2000": 1000 gives 1001, 1002 gives 2000,
  /// and 2000 wraps to 1000. Returns -1 when no entry parses.
  /// </summary>
  private static int NextPort(string ranges, int current) {
    string[] entries = StringUtil.Split(ranges, ",", true);
    int firstPort = -1;

    for (int i = 0; i < entries.Length; i++) {
      if (entries[i].Length == 0) {
        continue;
      }
      // A trailing dash such as "5000-" becomes "5000-65535".
      if (entries[i].Trim().EndsWith("-", StringComparison.Ordinal)) {
        entries[i] += "65535";
      }

      string[] bounds = StringUtil.Split(entries[i], "-", true);
      int low = 0;
      int high = 0;
      try {
        if (bounds.Length > 0) {
          low = int.Parse(bounds[0]);
          if (firstPort < 0) {
            firstPort = low;
          }
          if (low > current) {
            return low;
          }
        }
        if (bounds.Length > 1) {
          high = int.Parse(bounds[1]);
          if (current < high) {
            return current + 1;
          }
        }
      } catch (Exception) {
        /* Just incase of an invalid port mapping. Ignore it. */
      }
    }
    return firstPort;
  }

  protected internal async Task StopServerAsync() {
    await StopListeningAsync(true);
  }

  /// <summary>
  /// Returns at once when nothing is running. Closing the socket ends a pending accept, and with
  /// waitForCompletion the method waits until the accept loop has cleared listenThread and then
  /// listenSocket.
  /// </summary>
  protected internal virtual async Task StopListeningAsync(bool waitForCompletion) {
    if (!isListening && listenThread == null) {
      return;
    }
    isListening = false;
    if (listenSocket != null) {
      try {
        listenSocket.Close();
      } catch (IOException) { }
    }
    NetworkHelpers.ReleaseHandle(_pMe);
    if (waitForCompletion) {
      while (listenThread != null) {
        await NetworkHelpers.DelayAsync(_pMe, 20);
      }

      while (listenSocket != null) {
        await NetworkHelpers.YieldAsync(_pMe);
      }
    }
  }

  protected internal abstract bool CanAcceptConnection();

  protected internal abstract Task<bool> AcceptSocketAsync(Socket client);

  /// <summary>
  ///   <para> Accepts incoming sockets and passes them on until listening stops. </para>
  /// </summary>
  protected internal virtual async Task AcceptLoopAsync() {
    // Setting the flag here is what releases the polling loop in ListenAsync.
    isListening = true;

    // The loop runs until isListening is cleared by StopListeningAsync.
    while (isListening) {
      try {
        // Cleared so that a socket from the previous accept cannot be read as a new connection.
        acceptArgs.AcceptSocket = null;
        // Socket and IO errors from this wait or from the handoff, such as when stopping closes
        // the listening socket, are swallowed, and the while condition then checks isListening
        // again.
        await listenSocket.AcceptAwaitable(acceptor);

        Socket client = acceptArgs.AcceptSocket;

        // When there are no free slots, the connection is reported, shut down and closed at once,
        // and the loop goes on accepting.
        if (!CanAcceptConnection()) {
          OnProxyError(0, "Out of connection slots.");
          try {
            client.Shutdown(System.Net.Sockets.SocketShutdown.Both);
          } catch (Exception) {
            /*  Just in case the socket has already been shutdown.  */
          }
          try {
            client.Close();
          } catch (Exception) {
            /* Just in case the socket has already been closed. */
          }
          continue;
        }

        try {
          // On true the subclass keeps the client socket; on false this loop shuts it down and
          // closes it.
          bool accepted = await AcceptSocketAsync(client);
          if (!accepted) {
            try {
              client.Shutdown(System.Net.Sockets.SocketShutdown.Both);
            } catch (Exception) {
              /* Just in case the socket has already been shutdown. */
            }
            try {
              client.Close();
            } catch (Exception) {
              /* Just in case the socket has already been closed. */
            }
          }

          // If listening stopped during the handoff, the loop returns at once, clearing the same
          // state as a normal exit so StopListeningAsync can finish waiting.
          if (!isListening) {
            listenSocket = null;
            listenThread = null;
            NetworkHelpers.ReleaseHandle(_pMe);
            return;
          }
        } catch (Exception ex) {
          // A failed handoff closes the client and reports the error through both OnProxyError and
          // OnError, but the server keeps listening.
          try {
            client.Shutdown(System.Net.Sockets.SocketShutdown.Both);
          } catch (Exception) {
            /* Just in case the socket has already been shutdown. */
          }
          try {
            client.Close();
          } catch (Exception) {
            /* Just in case the socket has already been closed. */
          }

          String errorMessage = "Listening error: " + MailException.GetMessage(ex);
          OnProxyError(0, errorMessage);
          OnError(ex);
        }
        client = null;
      } catch (SocketException) {
      } catch (IOException) {
      } catch(Exception ex) { 
        OnProxyError(0, MailException.GetMessage(ex));
      }
    }

    // Clearing listenSocket and listenThread here is what StopListeningAsync waits for.
    listenSocket = null;
    NetworkHelpers.ReleaseHandle(_pMe);
    listenThread = null;
  }

  private async Task RunAcceptLoopAsync() {
    await AcceptLoopAsync();
  }
}
}

namespace TlsHandshake {

/// <summary>
/// Holds three strings, all empty when built with no arguments.
/// </summary>
class StringTriple : CloneableBase {
  string third;

  string first;

  string second;

  public StringTriple() {
    first = "";
    second = "";
    third = "";
  }

  public StringTriple(string first, string second, string third) {
    this.first = first;
    this.second = second;
    this.third = third;
  }

  public string GetFirst() {
    return first;
  }

  public string GetSecond() {
    return second;
  }

  public string GetThird() {
    return third;
  }

  /// <summary>
  /// MemberwiseClone makes a new object with the same field values, so the clone shares the
  /// original's strings.
  /// </summary>
  public override Object Clone() {
    return base.MemberwiseClone();
  }
}
}

namespace TlsHandshake {

class EventRecord : CloneableBase {
  string category;
  string message;
  string summary;
  string id;
  long timestamp;
  string title;
  string detail;
  string tag;
  string note;

  /// <summary>
  /// The last three fields, detail, tag and note, are set to empty strings by this shorter
  /// constructor.
  /// </summary>
  public EventRecord(string id, string title, string category, string summary, string message, long timestamp) { 
    this.id = id;
    this.title = title;
    this.category = category;
    this.summary = summary;
    this.message = message;
    this.timestamp = timestamp;
    detail = "";
    tag = "";
    note = "";
  }

  public EventRecord(string id, string title, string category, string summary, string message, long timestamp, 
    string detail, string tag , string note) {
    this.id = id;
    this.title = title;
    this.category = category;
    this.summary = summary;
    this.message = message;
    this.timestamp = timestamp;
    this.detail = detail;
    this.tag = tag;
    this.note = note;
  }

  /// <summary>
  /// All strings start empty and the timestamp starts at 0.
  /// </summary>
  public EventRecord() { 
    id = "";
    title = "";
    category = "";
    summary = "";
    message = "";
    timestamp = 0;
    detail = "";
    tag = "";
    note = "";
  }

  public string GetId() {
    return id;
  }

  public string GetTitle() {
    return title;
  }

  public string GetCategory() {
    return category;
  }

  public string GetSummary() {
    return summary;
  }

  public string GetMessage() {
    return message;
  }

  public long GetTimestamp() {
    return timestamp;
  }

  public string GetDetail() {
    return detail;
  }

  public string GetTag() {
    return tag;
  }

  public string GetNote() {
    return note;
  }

  /// <summary>
  /// Returns a new record with the same field values as this one.
  /// </summary>
  public override Object Clone() {
    return base.MemberwiseClone();
  }
}

}

namespace TlsHandshake {

class RequestRecord : CloneableBase {
  string user;
  string host;
  string path;
  string code;
  string referrer;
  string agent;
  long sequence;
  string token;
  string reason;

  /// <summary>
  /// The parameter order differs from the field order: code and sequence come first, then host,
  /// path, user, agent, referrer, token and reason.
  /// </summary>
  public RequestRecord(string code, long sequence, string host, string path, string user,
    string agent, string referrer, string token, string reason) {
    this.user = user;
    this.host = host;
    this.path = path;
    this.code = code;
    this.referrer = referrer;
    this.agent = agent;
    this.sequence = sequence;
    this.token = token;
    this.reason = reason;
  }

  /// <summary>
  /// All strings start empty and the sequence starts at 0.
  /// </summary>
  public RequestRecord() {
    user = "";
    host = "";
    path = "";
    code = "";
    referrer = "";
    agent = "";
    sequence = 0;
    token = "";
    reason = "";
  }

  public string GetUser() {
    return user;
  }

  public string GetHost() {
    return host;
  }

  public string GetPath() {
    return path;
  }


  public string GetCode() {
    return code;
  }

  public string GetReferrer() {
    return referrer;
  }

  public string GetAgent() {
    return agent;
  }

  public long GetSequence() {
    return sequence;
  }

  public string GetToken() {
    return token;
  }

  public string GetReason() {
    return reason;
  }

  /// <summary>
  /// Returns a new record with the same field values as this one.
  /// </summary>
  public override Object Clone() {
    return base.MemberwiseClone();
  }
}
}
