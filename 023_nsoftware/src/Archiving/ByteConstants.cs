using System;

namespace Archiving {
  /// <summary>
  /// Base of the component engines: the shared empty buffer, the charset used for text
  /// properties and the object the component synchronizes on.
  /// </summary>
  internal abstract class ByteConstants {
    public static readonly byte[] EmptyBytes = new byte[0];

    private string charset = "UTF-8";
    private object syncRoot;

    protected ByteConstants(object syncRoot) {
      this.syncRoot = syncRoot;
    }

    public string GetCharset() { return charset; }

    public void SetCharset(string value) { charset = value; }

    public object GetSyncRoot() { return syncRoot; }

    public void SetSyncRoot(object value) { syncRoot = value; }

    public void aE(object value) { SetSyncRoot(value); }
  }
}
