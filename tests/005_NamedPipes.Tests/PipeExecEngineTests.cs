using System.Text;
using System.Threading;
using AeadCipher;
using Xunit;

// Drives PipeExec2, the engine the PipeExec component creates.
public class PipeExecEngineTests : IProcessOutputEvents {
  private readonly StringBuilder stdout = new StringBuilder();
  private int exitCode = -1;
  private string exitText;
  void IProcessOutputEvents.FireError(int errorCode, string description) { exitText = description; exitCode = errorCode; }
  void IProcessOutputEvents.FireReadyToSend() { }
  void IProcessOutputEvents.FireStderr(byte[] text, bool EOL) { }
  void IProcessOutputEvents.FireStdout(byte[] text, bool EOL) { lock (stdout) stdout.Append(Encoding.ASCII.GetString(text)); }

  [Fact]
  public void RunsACommandAndReturnsItsOutputAndExitCode() {
    PipeExec2 exec = new PipeExec2(this, new object());
    exec.SetFileName("/bin/sh");
    exec.SetArguments("-c 'echo hello; exit 3'");
    exec.SetTerminator(new byte[0]);
    // Mono has no WindowsIdentity.User, which the default descriptor is built from.
    exec.Config("CustomSecurityDescription=D:(A;OICI;GA;;;WD)");
    exec.Execute();
    for (int i = 0; i < 100 && (exec.IsRunning() || stdout.Length == 0 || exitText == null); i++) Thread.Sleep(50);
    bool running = exec.IsRunning();
    exec.Terminate();
    Assert.Equal("hello\n", stdout.ToString());
    Assert.False(running);
    Assert.Equal(3, exitCode);
    Assert.StartsWith("Process 'sh' with Id ", exitText);
  }
}
