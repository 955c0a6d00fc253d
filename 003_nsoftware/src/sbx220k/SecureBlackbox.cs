/*
 * Exception types hand an error code, with either a message or a component, procedure and line, to
 * the base SecureBlackbox error.
 */
using System;

namespace sbx220k {
	internal class ComponentException : SBBaseClasses.ESecureBlackboxError {
		public ComponentException(Int32 errorCode, String message) : base(errorCode, message) {
		}
		
		public ComponentException(Int32 errorCode, Int32 component, String procedure, Int32 line) : base(errorCode, component, procedure, line){
		}
	}
  /// <summary>
  /// Sealed variant exposes only the code-and-message constructor.
  /// </summary>
  internal sealed class SealedComponentException : ComponentException {
    public SealedComponentException(Int32 errorCode, String message) : base(errorCode, message) {
    }
  }
}
