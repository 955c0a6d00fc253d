/*
 * Passes progress reports from the okS callbacks to the owning okC: wY hands only position and
 * percent to the owner's iq, and the other callbacks here do nothing.
 */
using System;

using lorrezo;
namespace lorrezo {
  internal sealed class DecryptProgressHandler : oko, okS {
    internal okC owner;

    #region Constructors
    public DecryptProgressHandler(okC decryptor) {
      owner = decryptor;
    }
    #endregion
    #region okS implementation
    public void wY(byte[] data, String text, long position, int percent) {
      // The data and text arguments are dropped, and a handler built with a null owner drops
      // progress without error.
      if (owner != null) owner.iq(position, percent);
    }

    public void iG(string[] names, bool[] flags) { }

    public void p(string name, int first, int second, string value, bool[] flags) { }

    public void io(int code, bool[] flags) { }

    public void Mx(int code) { }
    #endregion
  }

}
