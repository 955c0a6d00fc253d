namespace AeadCipher {
  // Base of CloneableBase; holds the shared byte constants.
  public abstract class CommonBase {
    internal static readonly byte[] EmptyBytes = new byte[0];
    internal static readonly byte[] SpaceBytes = { (byte)' ' };
    internal static readonly byte[] TabBytes = { (byte)'\t' };
    internal static readonly byte[] LineBreakBytes = { (byte)'\r', (byte)'\n' };
  }
}
