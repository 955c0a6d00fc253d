/*
 * Internal sealed exception type that passes an integer error code and message unchanged to
 * ESecureBlackboxError.
 */
using System;

using SBBaseClasses;

namespace sbx220k {
  internal sealed class EInternalErrorB : SBBaseClasses.ESecureBlackboxError {
    
    public EInternalErrorB(int code, String message) : base(code, message) {
    }
  } 
}
