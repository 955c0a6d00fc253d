/*
 * Declares two ESecureBlackboxError subclasses whose constructors only forward their arguments to
 * the base.
 */
using SBBaseClasses;

namespace sbx200Y {
 class CapiError : ESecureBlackboxError {
  public CapiError(int code, string message) : base(code, message) {}
  public CapiError(int code, int detailCode, string message, int extra) : base(code, detailCode, message, extra) {}
 }

 /// <summary>
 /// Sealed, and offers only the code-and-message constructor.
 /// </summary>
 sealed class CapiSealedError : ESecureBlackboxError {
  public CapiSealedError(int code, string message) : base(code, message) {}
 }
}
