using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using NamedPipes;
using Xunit;

// Drives the engines the async components create: PipeServer2, NamedPipeClient and PipeExecutor
// (namespace NamedPipes), set up as the components' constructors set them up.
public class AsyncEngineTests {
  private class Server : IConnectionEvents {
    public readonly List<string> Log = new List<string>();
    public PipeServer2 Engine;
    public void FireConnected(string id) { lock (Log) Log.Add("connected"); }
    public void FireDataIn(string id, byte[] text, bool EOL) { lock (Log) Log.Add("in:" + Encoding.ASCII.GetString(text)); Engine.SendTextAsync(id, "pong").Wait(); }
    public void FireDisconnected(string id) { lock (Log) Log.Add("disconnected"); }
    public void FireError(string id, int code, string description) { lock (Log) Log.Add("error:" + description); }
    public void FireReadyToSend(string id) { }
  }

  private class Client : IErrorEvents, IProcessEvents {
    public readonly List<string> Log = new List<string>();
    public void FireConnected() { lock (Log) Log.Add("connected"); }
    public void FireDataIn(byte[] text, bool EOL) { lock (Log) Log.Add("in:" + Encoding.ASCII.GetString(text)); }
    public void FireDisconnected() { lock (Log) Log.Add("disconnected"); }
    public void FireError(int errorCode, string description) { lock (Log) Log.Add(errorCode + ":" + description); }
    public void FireReadyToSend() { }
    public void FireStderr(byte[] text, bool EOL) { }
    public void FireStdout(byte[] text, bool EOL) { FireDataIn(text, EOL); }
  }

  private static async Task Until(Func<bool> done) {
    for (int i = 0; i < 100 && !done(); i++) await Task.Delay(50);
  }

  [Fact]
  public async Task AsyncServerAndClientExchangeAMessage() {
    string name = "a" + Guid.NewGuid().ToString("N");
    Server server = new Server();
    server.Engine = new PipeServer2(server, new object());
    server.Engine.SetDefaultEOL(new byte[0]);
    server.Engine.SetDefaultMaxLineLength(2048);
    server.Engine.SetPipeName(name);
    await server.Engine.ListenAsync(true);

    Client client = new Client();
    NamedPipeClient engine = new NamedPipeClient(client, new object());
    engine.SetTerminator(new byte[0]);
    engine.SetPipeName(name);
    await engine.ConnectAsync();
    await engine.SendTextAsync("ping");
    await Until(() => client.Log.Contains("in:pong"));
    await engine.OnDisconnectingAsync();
    await Until(() => server.Log.Contains("disconnected"));

    Assert.Equal(new[] { "connected", "in:ping", "disconnected" }, server.Log);
    Assert.Equal(new[] { "connected", "in:pong", "disconnected" }, client.Log);
    Assert.Empty(server.Engine.GetConnections());
  }

  [Fact]
  public async Task AsyncClientToAPipeNobodyServesFails() {
    NamedPipeClient engine = new NamedPipeClient(new Client(), new object());
    engine.SetPipeName("a" + Guid.NewGuid().ToString("N"));
    MailException e = await Assert.ThrowsAsync<MailException>(() => engine.ConnectAsync());
    Assert.Equal(414, e.GetCode());
  }

  [Fact]
  public async Task AsyncExecReturnsOutputAndExitCode() {
    Client events = new Client();
    PipeExecutor exec = new PipeExecutor(events, new object());
    exec.SetTerminator(new byte[0]);
    exec.SetTimeout(60);
    exec.SetExecutable("/bin/sh");
    exec.SetArguments("-c 'echo hello; exit 3'");
    // Mono has no WindowsIdentity.User, which the default descriptor is built from.
    await exec.ConfigAsync("CustomSecurityDescription=D:(A;OICI;GA;;;WD)");
    await exec.StartProcessAsync();
    await Until(() => events.Log.Count == 2 && !exec.IsProcessRunning());

    Assert.Equal("in:hello\n", events.Log.Find(s => s.StartsWith("in:")));
    Assert.StartsWith("3:Process 'sh' with Id ", events.Log.Find(s => s.StartsWith("3:")));
    Assert.False(exec.IsProcessRunning());
    await exec.CloseAsync();
  }
}
