/*
 * Declares three code-and-text callbacks with the same shapes as those in Vll.
 */
using System;

namespace norviNor {
  internal interface XXs {
    void R(int code,String text);
    void B(int code,String text);
    void P(int code,String text,String detail);
  }
}
