using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using AeadCipher;
using Xunit;

// Drives PipeServer2/PipeClient2, the engines the PipeServer/PipeClient components create.
public class PipeTransportTests {
  private class Server : IConnectionNotifier {
    public readonly List<string> Log = new List<string>();
    public PipeServer2 Engine;
    public void FireConnected(string id) { lock (Log) Log.Add("connected"); }
    public void FireDataIn(string id, byte[] text, bool EOL) { lock (Log) Log.Add("in:" + Encoding.ASCII.GetString(text)); Engine.SendDataTo(id, Encoding.ASCII.GetBytes("echo " + Encoding.ASCII.GetString(text) + "\n")); }
    public void FireDisconnected(string id) { lock (Log) Log.Add("disconnected"); }
    public void FireError(string id, int code, string description) { lock (Log) Log.Add("error:" + description); }
    public void FireReadyToSend(string id) { }
  }

  // Replies with the terminator "END" split over two writes, so the first read ends inside it.
  private class SplitServer : IConnectionNotifier {
    public PipeServer2 Engine;
    public void FireConnected(string id) { }
    public void FireDataIn(string id, byte[] text, bool EOL) {
      Thread.Sleep(1000); // lets the client start ReadResponse first
      Engine.SendDataTo(id, Encoding.ASCII.GetBytes("xEN"));
      Thread.Sleep(300);
      Engine.SendDataTo(id, Encoding.ASCII.GetBytes("D"));
    }
    public void FireDisconnected(string id) { }
    public void FireError(string id, int code, string description) { }
    public void FireReadyToSend(string id) { }
  }

  private class Client : IErrorNotifier {
    public readonly List<string> Log = new List<string>();
    public void FireConnected() { lock (Log) Log.Add("connected"); }
    public void FireDataIn(byte[] text, bool EOL) { }
    public void FireDisconnected() { lock (Log) Log.Add("disconnected"); }
    public void FireError(int errorCode, string description) { }
    public void FireReadyToSend() { }
  }

  private static void WaitUntil(Func<bool> done) {
    for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(50);
  }

  [Fact]
  public void ServerAndClientExchangeTwoMessages() {
    string name = "t" + Guid.NewGuid().ToString("N");
    Server server = new Server();
    server.Engine = new PipeServer2(server, new object());
    server.Engine.SetPipeName(name);
    server.Engine.SetDefaultEOL(new byte[0]);
    server.Engine.SetLineLength(2048);
    server.Engine.SetDefaultSingleLineMode(true);
    server.Engine.StartListening();
    Client events = new Client();
    PipeClient2 client = new PipeClient2(events, new object());
    client.SetPipeName(name);
    client.SetTerminator(new byte[] { (byte)'\n' });
    client.ConnectPipe();
    client.SendText("one\n");
    string first = client.ReadResponse();
    client.SendText("two\n");
    string second = client.ReadResponse();
    client.Disconnect();
    WaitUntil(() => server.Log.Contains("disconnected"));
    server.Engine.CloseAll();
    Assert.Equal("echo one", first);
    Assert.Equal("echo two", second);
    Assert.Equal(new[] { "connected", "in:one", "in:two", "disconnected" }, server.Log);
    Assert.Equal(new[] { "connected", "disconnected" }, events.Log);
  }

  [Fact]
  public void AResponseWhoseTerminatorIsSplitOverTwoReadsArrivesWhole() {
    string name = "t" + Guid.NewGuid().ToString("N");
    SplitServer server = new SplitServer();
    server.Engine = new PipeServer2(server, new object());
    server.Engine.SetPipeName(name);
    server.Engine.SetDefaultEOL(new byte[0]);
    server.Engine.SetLineLength(2048);
    server.Engine.SetDefaultSingleLineMode(true);
    server.Engine.StartListening();
    PipeClient2 client = new PipeClient2(new Client(), new object());
    client.SetPipeName(name);
    client.SetTerminator(Encoding.ASCII.GetBytes("END"));
    client.ConnectPipe();
    client.SendText("go\n");
    System.Threading.Tasks.Task<string> response = System.Threading.Tasks.Task.Run(() => client.ReadResponse());
    bool done = response.Wait(10000);
    client.Disconnect();
    server.Engine.CloseAll();
    Assert.True(done);
    Assert.Equal("x", response.Result);
  }

  [Fact]
  public void ClientToAPipeNobodyServesFails() {
    PipeClient2 client = new PipeClient2(new Client(), new object());
    client.SetPipeName("nobody" + Guid.NewGuid().ToString("N"));
    ServiceException e = Assert.Throws<ServiceException>(() => client.ConnectPipe());
    Assert.Equal(414, e.GetErrorCode());
  }

  [Fact]
  public void ConnectionMapRemovesAPairOnlyWhenItsValueMatches() {
    PipeServer2 engine = new PipeServer2(new Server(), new object());
    engine.SetLineLength(2048);
    Hashtable table = new Hashtable();
    table["a"] = new ServerConnection(engine, "a");
    table["b"] = new ServerConnection(engine, "b");
    nsoftware.RalsaZa.PipeConnectionMap map = new nsoftware.RalsaZa.PipeConnectionMap(table);
    Assert.False(map.Remove(new KeyValuePair<object, nsoftware.RalsaZa.PipeConnection>("a", map["b"])));
    Assert.True(map.ContainsKey("a"));
    Assert.True(map.Remove(new KeyValuePair<object, nsoftware.RalsaZa.PipeConnection>("a", map["a"])));
    Assert.False(map.ContainsKey("a"));
  }

  [Fact]
  public void AHeaderWordLongerThanTheLineWithNoBlankIsKeptWhole() {
    string word = new string('a', 100);
    Assert.Equal(word, HeaderCharset.EncodeHeader("", word, 76, ""));
  }
}
