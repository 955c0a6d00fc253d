namespace PaymentGateway {

using System;

internal class DeviceConfiguration : ICloneable {
  /// <summary>
  /// Each of the five TextBuffer objects is copied into a new buffer, so a clone shares none with
  /// the original.
  /// </summary>
  public object Clone() {
    DeviceConfiguration copy = (DeviceConfiguration)MemberwiseClone();
    copy.remoteHost = CopyBuffer(remoteHost);
    copy.user = CopyBuffer(user);
    copy.password = CopyBuffer(password);
    copy.remoteFile = CopyBuffer(remoteFile);
    copy.remotePath = CopyBuffer(remotePath);
    return copy;
  }

  private static TextBuffer CopyBuffer(TextBuffer source) {
    TextBuffer copy = new TextBuffer();
    copy.P(source.K());
    return copy;
  }

private TextBuffer remoteHost = new TextBuffer();
private TextBuffer user = new TextBuffer();
private TextBuffer password = new TextBuffer();
private TextBuffer remoteFile = new TextBuffer();
private TextBuffer remotePath = new TextBuffer();

/// <summary>
/// Reset runs here, so every new instance starts with a remote port of 21 and a timeout of 60.
/// </summary>
public DeviceConfiguration() {
  Reset();
}

public int Reset() {
  remoteHost.a();
  user.a();
  password.a();
  remoteFile.a();
  remotePath.a();
  remotePort = 21;
  timeout = 60;
  return 0;
}


private int remotePort;
private int timeout;


public int SetRemoteHost(string value) { return remoteHost.P(value); }

public int SetUser(string value) { return user.P(value); }

public int SetPassword(string value) { return password.P(value); }

public int SetRemoteFile(string value) { return remoteFile.P(value); }

public int SetRemotePath(string value) { return remotePath.P(value); }


public int SetRemotePort(int value) { remotePort = value; return 0; }

/// <summary>
/// Zero and negative values throw before the assignment, so a rejected call leaves the previous
/// timeout in place.
/// </summary>
public int SetTimeout(int value) { if (!(value > 0))
  throw new GatewayException(-1, "Invalid timeout value.");
 timeout = value; return 0; }

public string GetRemoteHost() { return remoteHost.K(); }

public string GetUser() { return user.K(); }

public string GetPassword() { return password.K(); }

public string GetRemoteFile() { return remoteFile.K(); }

public string GetRemotePath() { return remotePath.K(); }

public int GetRemotePort() { return remotePort; }

public int GetTimeout() { return timeout; }
}
}
