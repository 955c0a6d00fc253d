/*
 * Extends IDisposable, so implementers also supply Dispose and instances can be used in using
 * statements. The two r overloads differ only by a trailing String, and the two J overloads by a
 * byte array versus a String. VV returns an nint and eI takes one; nint is a native-sized integer
 * whose width follows the process.
 */
using System;

namespace norviNor {
  internal interface XVQ : System.IDisposable {
    void r(String name,int arg1,int arg2,int arg3,Qr store,Xul entry,XQV settings,String text,int mode,String value,String extra);
    void en(nj source);
    void eW(String name);
    Xul ea(String name);
    Xul J(String name,byte[] data);
    Xul J(String name,String value);
    byte[] eH(String name);
    Qr[] eV(String name);
    nint VV();
    int Ve();
    String ef(String name);
    bool eB(String name);
    String eG(String name);
    mi eM(String name);
    String T(String name,byte[] data);
    md u(String name,byte[] data);
    void M(byte[] data,String name,String text,int mode);
    void r(String name,int arg1,int arg2,int arg3,Qr store,Xul entry,XQV settings,String text,int mode,String value);
    void W(int mode,byte[] data,String name);
    void Va();
    void eI(nint handle);
    String G(byte[] data,int offset,int length,int mode,String name);
    System.Collections.Hashtable Vf();
  }
}
