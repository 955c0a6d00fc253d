namespace AeadCipher {
  public interface IDescriptiveSource {
    string[] GetDescriptiveProps();
    bool GetShouldSerialize();
  }
}
