/*
 * Declares nine void callbacks over Val. Three of them take a single long, and one takes a long
 * with a byte slice given by offset and length.
 */
using System;

namespace norviNor {
  internal interface Vlc : Val {
    void nB(int code,String text);
    void Mp(String eventName,int code,String text);
    void nG(int code,String text);
    void nW(int code,String text);
    void MX(int code,String text,String detail);
    void pG(long handle);
    void pM(long id);
    void ar(long handle,byte[] data,int offset,int length);
    void pB(long handle);
  }
}
