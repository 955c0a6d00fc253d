/*
 * Turns numeric error codes into POP error text. Both constructors pass the code and an optional
 * message to the base class. When ej is still null, cc fills it with fixed English text for a few
 * codes, hands any other code to the base class's cc, and returns ej.
 */
using nsoftware.core;
namespace nsoftware.core {
    internal class PopException : ips62ep {
        internal PopException(int code)
            : base(code, null) {
        }
        internal PopException(int code, j2cs.ips62t message)
            : base(code, message) {
        }

        public override j2cs.ips62t cc() {

            // A non-null ej is returned unchanged. Otherwise ei picks the text; for example, 173
            // gives the MailServer prompt.
            if (ej == null) {
                switch (ei) {

                case 171: {
                            ej = j2cs.ips62t.a("POP protocol error.");
                            break;
                        }

                case 172: {
                            ej = j2cs.ips62t.a("Error communicating with server.");
                            break;
                        }

                case 173: {
                            ej = j2cs.ips62t.a("Please specify a valid MailServer");
                            break;
                        }

                case 174: {
                            ej = j2cs.ips62t.a("Busy performing current action.");
                            break;
                        }

                // 10000 lies outside the 171–174 run but is handled the same way.
                case 10000: {
                            ej = j2cs.ips62t.a("APOP timestamp not found.");
                            break;
                        }

                default: {

                            // For any other value, the base class's cc runs and its return value
                            // is dropped. ej is then returned as it stands.
                            base.cc();

                            break;
                        }

                }
            }
            return ej;
        }

    }
}
