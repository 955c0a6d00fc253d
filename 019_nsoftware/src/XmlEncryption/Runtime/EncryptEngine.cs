namespace XmlEncryption {
  /// <summary>
  /// The engine the CAST component creates (written from its callers): the symmetric cipher engine set to CAST-128
  /// (algorithm 2, "cast5"), under the member names the component calls.
  /// </summary>
  internal sealed class EncryptEngine : CryptoCipher {
    public EncryptEngine(object owner, object config) : base(owner, config, 2) {}

    public byte[] GetIV() { return GetIv(); }
    public void SetIV(byte[] value) { SetIv(value); }
    public byte[] GetInputMessage() { return GetInputData(); }
    public void SetInputMessage(byte[] value) { SetInputData(value); }
    public byte[] GetOutputMessage() { return GetOutput(); }
    public string GetInputFile() { return GetInputFileName(); }
    public void SetInputFile(string value) { SetInputFileName(value); }
    public string GetOutputFile() { return GetOutputFileName(); }
    public void SetOutputFile(string value) { SetOutputFileName(value); }
    public bool GetOverwrite() { return GetOverwriteOutput(); }
    public void SetOverwrite(bool value) { SetOverwriteOutput(value); }
    public bool GetUseHex() { return IsTextEncoded(); }
    public void SetUseHex(bool value) { SetTextEncoded(value); }
    public void Encrypt() { EncryptStreams(); }
    public void Decrypt() { DecryptStreams(); }
    public byte[] EncryptBlock(byte[] data, bool last) { return EncryptBytes(data, last); }
    public byte[] DecryptBlock(byte[] data, bool last) { return DecryptBytes(data, last); }
    public void CBSetInputStream(StreamAdapter stream) { SetInputStream(stream); }
    public void CBSetOutputStream(StreamAdapter stream) { SetOutputStream(stream); }
    public string ConfigCAST(string configurationString) { return Config(configurationString); }
    /// <summary>An error raised inside an event handler.</summary>
    public void SetLastException(EngineException error) { SetHandlerError(error); }
  }

  /// <summary>The CAST component's side of its engine.</summary>
  internal interface IEncryptComponent {}
}
