/*
 * Declares three callbacks with the parameter shapes of XXs under different names.
 */
using System;

namespace norviNor {
  internal interface Vll {
    void P(int code,String text);
    void h(int code,String text);
    void g(int code,String text,String detail);
  }
}
