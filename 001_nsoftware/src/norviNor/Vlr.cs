/*
 * Aliases CertificateTools.NativeException as VOw so that one member can take that type. The other
 * members take byte arrays, a bool, or nothing at all.
 */
using VOw = CertificateTools.NativeException;
namespace norviNor {
  internal interface Vlr {
    int Br(byte[] data,int pos,int length);
    void eo(byte[] data,int pos,int index,int dataLength,int lengthLength);
    void XG(byte[] data);
    void XW(VOw value);
    void uH();
    void Xn(bool value);
    void uI();
  }
}
