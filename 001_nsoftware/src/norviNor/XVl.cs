/*
 * Declares a mix of members, four of which return Task; callers must await these to observe
 * completion and exceptions. fG takes an XXh. fW is overloaded: one form returns object and the
 * other takes one.
 */
using System;
using System.Threading.Tasks;
using System.Net.Sockets;

namespace norviNor {
  internal interface XVl {
    bool fJ();
    int T(byte[] buffer,int offset,int count);
    Task u(byte[] buffer,int offset,int count);
    Task W(byte[] buffer,int offset,int count,int flags);
    object fW();
    object fn();
    System.Collections.Hashtable fH();
    Task fG(XXh conn);
    void fa(String addr);
    void fV(String addr);
    void aL(bool val);
    void ao(Qr val);
    void aC(object val);
    void fr(int val);
    void az(yi val);
    void ff(bool val);
    void fM(bool val);
    void fe(String val);
    void fW(object val);
    Task fI();
    void fB(bool val);
  }
}
