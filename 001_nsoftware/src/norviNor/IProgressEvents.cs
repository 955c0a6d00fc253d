/*
 * Declares an error callback and a progress callback that carries one int.
 */
using System;

namespace norviNor {
  internal interface IProgressEvents {
    void FireError(int errorCode,String errorDescription);
    void FireProgress(int percentDone);
  }
}
