/*
 * Turns numeric SMTP error codes into readable message text, building it only on the first request
 * and returning the stored text on later calls.
 */
using nsoftware.core.j2cs;

namespace nsoftware.core {
    internal class SmtpError : ipw61c1 {
        internal SmtpError(int code) : base(code, null) {
        }
        public override ipw61s b7() {
            // The switch runs only while no text is stored, so each instance does the lookup at
            // most once.
            if (ho == null) {
                switch (hn) {
                    case 161:
                        ho = ipw61s.a("SMTP protocol error.");
                        break;
                    case 164:
                        ho = ipw61s.a("Please specify a sender (From).");
                        break;
                    case 165:
                        ho = ipw61s.a("Please specify a recepient (To).");
                        break;
                    case 166:
                        ho = ipw61s.a("Busy performing current action.");
                        break;
                    case 162:
                        ho = ipw61s.a("Error communicating with server.");
                        break;
                    default:
                        // Codes without a case here, such as 163, are left to the base
                        // implementation.
                        base.b7();
                        break;
                }
            }
            return ho;
        }
    }
}
