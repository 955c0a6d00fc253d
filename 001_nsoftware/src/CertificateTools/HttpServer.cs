/*
 * Runs a small listening socket server whose connections parse HTTP requests and pass each one to
 * the OAuthClient's HandleRedirect. Start first tears down any previous session, then binds and
 * listens. Stop stops input, disconnects and pumps the client's events until every connection is
 * gone. Incoming data reaches HttpConnection.ProcessData only while the running flag is set, which
 * only SetRunning turns on. Every connection and peer is accepted.
 */
using System;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace CertificateTools {
  internal class HttpServer : SocketServer
  {
      private OAuthClient oauthClient;

      /// <summary>
      /// Gates data handling. Stop clears it, and only SetRunning sets it, so data received after
      /// Start and before SetRunning(true) is ignored.
      /// </summary>
      private bool running;

      public HttpServer(OAuthClient client, Object syncRoot) : base(client, syncRoot)
      {
          oauthClient = client;
          // The server starts in line mode with lines of up to 65536 bytes, so header lines arrive
          // whole. HttpConnection switches to raw mode for request bodies.
          SetIsSingleLineMode(true);
          SetMaxLineLength(65536);
      }

      public void SetRunning(bool value)
      {
          running = value;
      }

      public bool IsRunning()
      {
          return running;
      }

      public void Start(string localHost, int port)
      {
          // A restart first shuts down the previous listener and connections before the session is
          // reset and the port is rebound.
          Stop();
          ResetSession4();
          // An empty or null host leaves the local host unchanged.
          if (!StringUtil.IsNullOrEmpty(localHost))
          {
              SetLocalHost(localHost);
          }
          SetLocalPort(port);
          SetAcceptEnabled(true);
          SetListening(true);
          SetInputEnabled(true);
      }

      public void Stop()
      {
          running = false;
          SetInputEnabled(false);
          ConnectInternal(false, false);
          // Polls every 20 ms and lets the client process events meanwhile, so Stop blocks until
          // the disconnect completes.
          while (!IsDisconnected())
          {
              oauthClient.DoEvents();
              WaitFor(20);
          }
          SetListening(false);
      }

      /// <summary>
      /// Called by connections once a request is complete. It forwards straight to the client, with
      /// no queueing or locking here.
      /// </summary>
      public void Send(String connectionId, String url, String body)
      {
          oauthClient.HandleRedirect(connectionId, url, body);
      }

      protected internal override TcpClientControl CreateConnection(Socket socket, String connectionId)
      {
          return new HttpConnection(this, socket, SyncRoot, connectionId);
      }

      protected internal override void ReleaseConnection(Object connection)
      {
          HttpConnection httpConnection = (HttpConnection)connection;
          // The forced disconnect runs under the connection's own lock.
          lock (httpConnection.GetLock())
          {
              httpConnection.ConnectInternal(true, false);
          }
      }

      protected internal override void HandleData(String connectionId, byte[] data, bool lineComplete)
      {
          if (running)
          {
              GetHttpConnection(connectionId).ProcessData(data, lineComplete);
          }
      }

      protected internal override bool AllowConnection()
      {
          return true;
      }

      protected internal override void ValidateConnection(String host, int port, bool[] accept)
      {
          // Every remote host and port is accepted; the first array slot is the out value.
          accept[0] = true;
      }

      private HttpConnection GetHttpConnection(Object connectionId)
      {
          return (HttpConnection)GetConnection(connectionId);
      }
  }
}
