/*
 * Declares only an error callback, identical in signature to the one in XXT.
 */
using System;

namespace norviNor {
  internal interface Vlj {
    void FireError(int errorCode,String Description);
  }
}
