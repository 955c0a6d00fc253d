/*
 * Defines internal error types on the SecureBlackbox base error, each constructor passing its
 * codes and message unchanged to the base.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace sbx240k {
internal class AuxError : SBBaseClasses.ESecureBlackboxError {
public AuxError(int code, String message)
: base(code, message) {
}

public AuxError(int code, int subCode, String message, int extraCode)
: base(code, subCode, message, extraCode) {
}

} // AuxError

/// <summary>
/// Offers only the code-and-message constructor of its parent.
/// </summary>
internal sealed class AuxSpecificError : AuxError {

public AuxSpecificError(int code, String message)
: base(code, message) {
}

} // AuxSpecificError

} // sbx240k
