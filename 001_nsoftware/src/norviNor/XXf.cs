/*
 * Extends XXn with one member that takes an index and a string array.
 */
using System;

namespace norviNor {
  internal interface XXf : XXn {
    void p(int index,String[] props);
  }
}
