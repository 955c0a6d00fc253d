namespace PaymentGateway {

using System;

internal class DeviceConfiguration : ICloneable {
  /// <summary>
  /// Each of the five TextBuffer objects is copied into a new buffer, so a clone shares none with
  /// the original.
  /// </summary>
  public object Clone() {
    DeviceConfiguration copy = (DeviceConfiguration)MemberwiseClone();
    copy.statusBuffer = CopyBuffer(statusBuffer);
    copy.messageBuffer = CopyBuffer(messageBuffer);
    copy.aliasBuffer = CopyBuffer(aliasBuffer);
    copy.pathBuffer = CopyBuffer(pathBuffer);
    copy.labelBuffer = CopyBuffer(labelBuffer);
    return copy;
  }

  private static TextBuffer CopyBuffer(TextBuffer source) {
    TextBuffer copy = new TextBuffer();
    copy.P(source.K());
    return copy;
  }

private TextBuffer statusBuffer = new TextBuffer();
private TextBuffer messageBuffer = new TextBuffer();
private TextBuffer aliasBuffer = new TextBuffer();
private TextBuffer pathBuffer = new TextBuffer();
private TextBuffer labelBuffer = new TextBuffer();

/// <summary>
/// Reset runs here, so every new instance starts with a poll interval of 21 and a timeout of 60.
/// </summary>
public DeviceConfiguration() {
  Reset();
}

public int Reset() {
  statusBuffer.a();
  messageBuffer.a();
  aliasBuffer.a();
  pathBuffer.a();
  labelBuffer.a();
  pollInterval = 21;
  timeout = 60;
  return 0;
}


private int pollInterval;
private int timeout;


public int FindStatusCode(string value) { return statusBuffer.P(value); }

public int FindMessage(string value) { return messageBuffer.P(value); }

public int FindAlias(string value) { return aliasBuffer.P(value); }

public int FindPath(string value) { return pathBuffer.P(value); }

public int FindLabel(string value) { return labelBuffer.P(value); }


public int SetPollInterval(int value) { pollInterval = value; return 0; }

/// <summary>
/// Zero and negative values throw before the assignment, so a rejected call leaves the previous
/// timeout in place.
/// </summary>
public int SetTimeout(int value) { if (!(value > 0))
  throw new GatewayException(-1, "Invalid timeout value.");
 timeout = value; return 0; }

public string GetStatusKey() { return statusBuffer.K(); }

public string GetMessageKey() { return messageBuffer.K(); }

public string GetAliasKey() { return aliasBuffer.K(); }

public string GetPathKey() { return pathBuffer.K(); }

public string GetLabelKey() { return labelBuffer.K(); }

public int GetPollInterval() { return pollInterval; }

public int GetTimeout() { return timeout; }
}
}
