/*
 * Passes progress reports from the okS callbacks to the owning oku: wY hands only position and
 * percent to the owner's ii, and the other callbacks here do nothing.
 */
using System;
using nsoftware.IPWorksEncrypt;
using lorrezo;
namespace lorrezo {
  internal sealed class EncryptProgressHandler : oka, okS {
    internal oku owner;

    #region Constructors
    public EncryptProgressHandler(oku encryptor) {
      owner = encryptor;
    }
    #endregion
    #region okS implementation
    public void wY(byte[] data, String text, long position, int percent) {
      // The data and text arguments are dropped, and a null owner, possible since the constructor
      // accepts any value, drops the report without error.
      if (owner != null) owner.ii(position, percent);
    }

    public void iG(string[] names, bool[] flags) { }

    public void p(string name, int first, int second, string value, bool[] flags) { }

    public void io(int code, bool[] flags) { }

    public void Mx(int code) { }
    #endregion
  }

}
