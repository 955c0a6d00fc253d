/*
 * Declares progress, error and header callbacks, and inherits no secure-channel contract.
 */
using System;

namespace norviNor {
  internal interface IMimeEvents {
    void FireProgress(int certLength);
    void FireError(int errorCode,String Description);
    void FireHeader(int pos,String Base64,byte[] Bytes);
  }
}
