namespace XmlEncryption {
  /// <summary>
  /// The engine the EzCrypt component creates (written from its callers): the symmetric cipher engine,
  /// with the algorithm chosen by the component's EzCryptAlgorithms index.
  /// </summary>
  internal sealed class EncryptEngine2 : CryptoCipher {
    public EncryptEngine2(object owner, object config) : base(owner, config, 0) {}

    /// <summary>Selects the algorithm and sets up its cipher.</summary>
    public new void SetAlgorithm(int value) {
      base.SetAlgorithm(value);
      InitializeAlgorithm();
    }

    public int GetAlgorithmIndex() { return GetAlgorithm(); }
    public void SetProductVersion(string value) { SetBuildNumber(value); }
    /// <summary>An error raised inside the Error event handler.</summary>
    public void FireErrorBroke(EngineException error) { SetHandlerError(error); }
  }
}

namespace XmlEncryption {
  /// <summary>The events the EzCrypt component takes from its engine.</summary>
  internal interface IEncryptionComponent {
    void FireError(int errorCode, string description);
    void FireProgress(long bytesProcessed, int percentProcessed);
  }
}
