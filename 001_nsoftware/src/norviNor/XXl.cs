/*
 * Declares data, error and readiness callbacks, and incoming data arrives with a reference string
 * and an int.
 */
using System;

namespace norviNor {
  internal interface XXl {
    void FireDataIn(byte[] data,String referenceObjectGuid,int referenceObjectType);
    void FireError(int errorCode,String Description);
    void FireReadyToSend();
  }
}
