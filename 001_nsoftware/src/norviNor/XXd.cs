/*
 * Declares fifteen void members over ISslClientEvents. The m overloads are a two-argument form and
 * a four-argument form, whose long count and byte array match the transfer callbacks elsewhere. An
 * implementer supplies every overload separately.
 */
using System;

namespace norviNor {
  /// <summary>
  /// Short-named contract that inherits ISslClientEvents; several names are overloaded by parameter list.
  /// </summary>
  internal interface XXd : ISslClientEvents {
    void m(int code,String text);
    void B(String name,int code,String text);
    void A(int code,String text);
    void y(int code);
    void u(int code,String text);
    void w(String name,String value);
    void P(String name,bool[] accept);
    void P(String name,String value,String text1,String text2,String text3,bool flag);
    void G(String name,int code,String text);
    void B(String text);
    void G(String text);
    void c(String text);
    void v(String text);
    void a(int code);
    void m(int direction,long count,int percent,byte[] data);
  }
}
