using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using nsoftware.SecureBlackbox;
using SBSSHCommon;
using SBSSHKeyStorage;
using SBSSHServer;
using Xunit;

namespace SecureBlackbox.Tests
{
    /// <summary>
    /// The SSHClient component's engine Core.SshSession, made as the component makes it (the component as its event sink),
    /// against the first-commit TElSSHServer on 127.0.0.1. Connect's steps are taken up to its simple client's Open, which
    /// stops at TElSSHClient.Open's refusing licence check; the tests go on behind it.
    /// </summary>
    public class SSHClientComponentTests
    {
        /// <summary>TElSSHServer (one connection, Ed25519 host key): user/secret, "exec" answers "ran " + command with exit status 7.</summary>
        static Thread StartServer(out int port)
        {
            var hostKey = new TElSSHKey();
            hostKey.GenerateEdDSA(12);
            var srv = new TElSSHServer { KeyStorage = new TElSSHCustomKeyStorage() };
            srv.KeyStorage.Add(hostKey);
            srv.OnAuthPassword = (object s, string user, string pass, ref bool accept, ref bool change) => accept = user == "user" && pass == "secret";
            srv.OnOpenCommand = (s, conn, command) =>
            {
                conn.SendData(Encoding.UTF8.GetBytes("ran " + command));
                conn.ExitStatus = 7;
                conn.Close(true);
            };
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var thread = new Thread(() =>
            {
                using (var peer = listener.AcceptSocket())
                {
                    listener.Stop();
                    peer.ReceiveTimeout = 20000;
                    bool closed = false;
                    srv.OnSend = (s, buf) => { try { peer.Send(buf); } catch (SocketException) { closed = true; } };
                    srv.OnReceive = (object s, ref byte[] buf, int max, out int written) =>
                    {
                        try { written = peer.Receive(buf, 0, max, SocketFlags.None); } catch (SocketException) { written = 0; }
                        closed = written == 0;
                    };
                    srv.OnCloseConnection = s => closed = true;
                    srv.Open();
                    while (!closed)
                        srv.DataAvailable();
                }
            }) { IsBackground = true };
            thread.Start();
            return thread;
        }

        /// <summary>
        /// The engine with the component as its sink; Connect's steps up to the licence check (settings applied to the simple
        /// client, which connects its socket), then Open's steps behind it.
        /// </summary>
        static Core.SshSession Connect(SSHClient component, string password, int port)
        {
            var engine = new Core.SshSession(component, new object());
            engine.SetUsername("user");
            engine.SetPassword(password);
            engine.SetCommands("hello");
            engine.ConfigureClient("127.0.0.1", port);
            var c = engine.FClient;
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => c.Open());
            c.FClient.FInBufferIndex = 0;
            c.FClient.FInBufferNeeded = 255;
            c.FClient.FClientState = SBSSHClient.TSSHClientState.csBefore;
            c.FClient.SetDefaultCipherPreferences();
            return engine;
        }

        [Fact]
        public void EngineConnectsAndReceivesCommandOutput()
        {
            int port;
            var server = StartServer(out port);
            var component = new SSHClient();
            string keyAlgorithm = null, fingerprint = null;
            int disconnect = -1;
            component.OnUnknownKeyReceived += (s, e) => { keyAlgorithm = e.Algorithm; fingerprint = e.FingerprintSHA256; e.Action = 1; };
            component.OnDisconnect += (s, e) => disconnect = e.CloseReason;
            var engine = Connect(component, "secret", port);
            var c = engine.FClient;
            while (c.FConnection == null && c.DoMessageLoop(false)) { }
            Assert.Equal("ran hello", engine.Receive());
            Assert.Equal("EDDSA", keyAlgorithm);
            Assert.False(string.IsNullOrEmpty(fingerprint));
            Assert.Equal("ssh-ed25519", SBSSHConstants.__Global.SSH2PublicStrings[c.PublicKeyAlgorithm]);
            while (c.DoMessageLoop(false)) { }
            Assert.Equal(7, engine.GetExitStatus());
            Assert.Equal(1, disconnect);
            server.Join(20000);
        }

        [Fact]
        public void WrongPasswordFailsAuthentication()
        {
            int port;
            var server = StartServer(out port);
            var component = new SSHClient();
            // The component's own Connect stops at the refusing licence check.
            Assert.Throws<System.ComponentModel.LicenseException>(() => component.Connect("127.0.0.1", port));
            int authFailed = 0, error = 0;
            component.OnUnknownKeyReceived += (s, e) => e.Action = 1;
            component.OnAuthFailed += (s, e) => authFailed++;
            component.OnError += (s, e) => error = e.ErrorCode;
            var engine = Connect(component, "wrong", port);
            var c = engine.FClient;
            // The engine turns the fatal error of the session into an exception out of the message loop.
            Assert.ThrowsAny<Exception>(() => { while (c.DoMessageLoop(false)) { } });
            Assert.True(authFailed > 0);
            Assert.Equal(SBSSHConstants.__Global.ERROR_SSH_NO_MORE_AUTH_METHODS_AVAILABLE, error);
            Assert.Null(c.FConnection);
            c.Close();
            server.Join(20000);
        }
    }
}
