/*
 * Declares a single callback that takes a byte array with an offset and a length.
 */
using System.Net.Security;
using System.Net.Sockets;

namespace norviNor {
  internal interface Vwc {
    void m(byte[] data,int offset,int length);
  }
}
