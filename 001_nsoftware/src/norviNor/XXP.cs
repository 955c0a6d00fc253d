/*
 * Declares the same parameter shapes as Vlh under different method names, with no base contract.
 */
using System;

namespace norviNor {
  internal interface XXP {
    void Ve(String name,String value);
    void e(int index,String text0,String text1,String text2,String text3,String text4,String text5,String text6,String text7,String text8);
  }
}
