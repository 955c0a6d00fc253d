using System.Collections.Generic;
using System.Text;
using AeadCipher;
using Xunit;

// Drives PipeClient2, the engine the PipeClient component creates (the component itself refuses
// without a runtime licence).
public class PipeClientEngineTests : IErrorNotifier {
  private readonly List<string> data = new List<string>();
  void IErrorNotifier.FireConnected() { }
  void IErrorNotifier.FireDataIn(byte[] text, bool EOL) { data.Add(Encoding.ASCII.GetString(text)); }
  void IErrorNotifier.FireDisconnected() { }
  void IErrorNotifier.FireError(int errorCode, string description) { }
  void IErrorNotifier.FireReadyToSend() { }

  [Fact]
  public void IncomingDataIsCutIntoFramesOfFrameSize() {
    PipeClient2 client = new PipeClient2(this, new object());
    client.SetFrameSize(4);
    client.DispatchData(0, Encoding.ASCII.GetBytes("abcdefghij"), false);
    client.DispatchData(0, Encoding.ASCII.GetBytes("kl"), false);
    Assert.Equal(new[] { "abcd", "efgh", "ijkl" }, data);
  }

  [Fact]
  public void SendingWhileNotConnectedFails() {
    PipeClient2 client = new PipeClient2(this, new object());
    ServiceException e = Assert.Throws<ServiceException>(() => client.SendText("hello"));
    Assert.Equal(417, e.GetErrorCode());
  }
}
