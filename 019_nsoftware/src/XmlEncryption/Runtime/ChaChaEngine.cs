namespace XmlEncryption {
  /// <summary>
  /// The engine the ChaCha component creates (written from its callers): the symmetric cipher engine with
  /// ChaCha20 (algorithm 11), under the member names the component calls.
  /// </summary>
  internal sealed class ChaChaEngine : CryptoCipher {
    public ChaChaEngine(object owner, object config) : base(owner, config, 11) {}

    public byte[] GetIV() { return GetIv(); }
    public void SetIV(byte[] value) { SetIv(value); }
    public string GetInputFile() { return GetInputFileName(); }
    public void SetInputFile(string value) { SetInputFileName(value); }
    public string GetOutputFile() { return GetOutputFileName(); }
    public void SetOutputFile(string value) { SetOutputFileName(value); }
    public byte[] GetInputMessage() { return GetInputData(); }
    public void SetInputMessage(byte[] value) { SetInputData(value); }
    public byte[] GetOutputMessage() { return GetOutput(); }
    public bool GetOverwrite() { return GetOverwriteOutput(); }
    public void SetOverwrite(bool value) { SetOverwriteOutput(value); }
    public bool GetUseHex() { return IsTextEncoded(); }
    public void SetUseHex(bool value) { SetTextEncoded(value); }
    public bool GetUseAEAD() { return GetChaChaAead(); }
    public void SetUseAEAD(bool value) { SetChaChaAead(value); }
    public void SetAdditionalAuthData(byte[] value) { SetAdditionalAuthDataBytes(value); }
    public byte[] GetAdditionalAuthData() { return GetAdditionalAuthDataBytes(); }
    public void Encrypt() { EncryptStreams(); }
    public void Decrypt() { DecryptStreams(); }
    public byte[] EncryptBlock(byte[] data, bool last) { return EncryptBytes(data, last); }
    public byte[] DecryptBlock(byte[] data, bool last) { return DecryptBytes(data, last); }
    /// <summary>An error raised inside the Error event handler.</summary>
    public void ReportError(EngineException error) { SetHandlerError(error); }
  }
}

namespace XmlEncryption {
  /// <summary>The events the ChaCha component takes from its engine.</summary>
  internal interface IChaChaEventSink {
    void FireError(int errorCode, string description);
    void FireProgress(long bytesProcessed, int percentProcessed);
  }
}
