using System;
using System.Text;
using nsoftware.SecureBlackbox;
using SBSSHKeyStorage;
using Xunit;

// The SFTPServer engine's "exec" channel on 127.0.0.1 (made as SFTPServerTests makes it, the component as its sink): the
// OpenCommand handler answers through the connection buffer that SetClientBuffer sets (the component's own methods stop at
// the refusing licence check, so the handler calls the engine's); the peer is the SFTPClient engine's
// ExecuteSSHCommand, behind TElSSHClient.Open's licence check as SFTPClientExtTests does.
public class SFTPServerCommandTests
{
    [Fact]
    public void OpenCommandHandlerAnswersTheClient()
    {
        var server = new SFTPServer();
        server.OnBeforeOpenCommand += (s, e) => { if (e.Command == "forbidden") e.Action = 4; };
        var engine = new Core.SftpServerComponent(server, new object());
        server.OnOpenCommand += (s, e) => engine.SetConnBuffer(e.ConnectionID, e.Command, Encoding.UTF8.GetBytes("ran " + e.Command));
        var hostKey = new TElSSHKey();
        hostKey.GenerateEdDSA(12);
        var key = new Core.SshKey();
        key.AssignKey(hostKey);
        engine.GetOptions().Add(key);
        engine.GetCurrentUsers().Add(new Core.UserAccount2("user", false, "secret", 0, 0, "", null));
        engine.SetHost("127.0.0.1");
        engine.SetPort(0);
        engine.Start();
        var component = new SFTPClient();
        component.OnUnknownKeyReceived += (s, e) => e.Action = 1;
        var client = new Core.SftpComponent(component, new object());
        try
        {
            client.SetUsername("user");
            client.SetPassword("secret");
            Assert.ThrowsAny<Exception>(() => client.Connect("127.0.0.1", engine.GetBoundPort()));
            var ssh = client.FClient.FClient;
            ssh.FInBufferIndex = 0;
            ssh.FInBufferNeeded = 255;
            ssh.FClientState = SBSSHClient.TSSHClientState.csBefore;
            ssh.SetDefaultCipherPreferences();
            client.FClient.OpenSession();
            Assert.Equal("ran hello", Encoding.UTF8.GetString(client.ExecuteSSHCommand("hello")));
            // Error path: BeforeOpenCommand rejects the command, the exec request is refused (tunnel error 705).
            Assert.Contains("705", Assert.ThrowsAny<Exception>(() => client.ExecuteSSHCommand("forbidden")).ToString());
            client.Disconnect();
        }
        finally
        {
            engine.Stop();
        }
    }
}
