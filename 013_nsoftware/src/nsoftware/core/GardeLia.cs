/*
 * Two error classes turn numeric codes into fixed English messages for SMTP and SOAP failures.
 * Each builds its message on the first GetMessage call and keeps it in the inherited errorMessage
 * field. Codes not handled here fall through to the base class's GetMessage.
 */
namespace nsoftware.core {
  using nsoftware.core.j2cs;

  internal class SmtpError : ComponentError {

    internal SmtpError(int code, JString message) : base(code, message) { }

    /// <summary>
    /// Passing null leaves the text to the code lookup in GetMessage.
    /// </summary>
    internal SmtpError(int code) : base(code, null) { }

    public override JString GetMessage() {
      // Once errorMessage is set, later calls return it without running the switch again.
      if (errorMessage == null) {
        switch (errorCode) {
          case 161: errorMessage = JString.FromString("SMTP protocol error."); break;
          case 164: errorMessage = JString.FromString("Please specify a sender (From)."); break;
          case 165: errorMessage = JString.FromString("Please specify a recepient (To)."); break;
          case 166: errorMessage = JString.FromString("Busy performing current action."); break;
          case 162: errorMessage = JString.FromString("Error communicating with server."); break;
          default: {
            // The return value of the base call is discarded. The result comes from errorMessage
            // after the call runs.
            base.GetMessage();
            break;
          }
        }
      }
      return errorMessage;
    }
  }
  internal class SoapError : ComponentError {
  internal SoapError(int code) : base(code, null) { }
    public override JString GetMessage() {
      if (errorMessage == null) {
        switch (errorCode) {
          case 168: errorMessage = JString.FromString("Busy performing current operation."); break;
          case 170: errorMessage = JString.FromString("Invalid namespace index (out of range)."); break;
          case 171: errorMessage = JString.FromString("No method name. Please specify a valid MethodName."); break;
          case 172: errorMessage = JString.FromString("No method URI. Please specify a valid MethodURI."); break;
          case 173: errorMessage = JString.FromString("SOAP Fault. See the FaultCode or FaultString property for details."); break;
          case 174: errorMessage = JString.FromString("The requested parameter was not found."); break;
          default: {
            // As in SmtpError, the base call's return value is ignored and errorMessage is
            // returned.
            base.GetMessage();
            break;
          }
        }
      }
      return errorMessage;
    }
  }
}
