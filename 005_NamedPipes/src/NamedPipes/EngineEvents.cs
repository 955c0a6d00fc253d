using System.Collections;

namespace NamedPipes {
  // Event sinks the async engines report to (the components implement them), written from the Fire calls.
  internal interface IErrorEvents {
    void FireConnected();
    void FireDataIn(byte[] text, bool EOL);
    void FireDisconnected();
    void FireError(int errorCode, string description);
    void FireReadyToSend();
  }

  internal interface IConnectionEvents {
    void FireConnected(string connectionId);
    void FireDataIn(string connectionId, byte[] text, bool EOL);
    void FireDisconnected(string connectionId);
    void FireError(string connectionId, int errorCode, string description);
    void FireReadyToSend(string connectionId);
  }

  internal interface IProcessEvents {
    void FireError(int errorCode, string description);
    void FireReadyToSend();
    void FireStderr(byte[] text, bool EOL);
    void FireStdout(byte[] text, bool EOL);
  }

  // Objects that list their properties for display.
  public interface IDescriptiveProvider {
    string[] GetDescriptiveProps();
    bool GetShouldSerialize();
  }

  internal delegate object ObjectTransform(object value);
}
