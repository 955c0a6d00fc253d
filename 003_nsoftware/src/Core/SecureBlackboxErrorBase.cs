using System;

namespace Core {
    /// <summary>An error raised inside the core, with the numeric code the public exceptions carry.</summary>
    public class SecureBlackboxErrorBase : SecureBlackboxException2 {
        public SecureBlackboxErrorBase(Exception inner, int code, string description) : base(inner, code, description) {
        }

        public SecureBlackboxErrorBase(int code, string description) : base(null, code, description) {
        }

        public SecureBlackboxErrorBase(string description) : base(null, 0, description) {
        }

        // The form Core/ArchiveConstants.cs's ArchiveException passes: an inner error with a description.
        public SecureBlackboxErrorBase(Exception inner, string description) : base(inner, -1, description) {
        }

        public SecureBlackboxErrorBase(Exception error) : base(error, -1, error.Message) {
        }

        // The code and text of any error, as the DTLS server session reports a failed datagram.
        public static int CodeOf(Exception error) {
            if (error is SBBaseClasses.ESecureBlackboxError)
                return (error as SBBaseClasses.ESecureBlackboxError).ErrorCode;
            return error is SecureBlackboxException2 ? (error as SecureBlackboxException2).GetErrorCode() : 0;
        }

        public static string MessageOf(Exception error) {
            return error.Message;
        }
    }

    /// <summary>
    /// Written from its callers (absent from the first commit): the core error the CamelCase components catch
    /// and wrap (catch (Core.SecureBlackboxException2), new Core.SecureBlackboxException2(inner, code, text),
    /// GetDescription). The core raises it as SecureBlackboxErrorBase, which derives from it.
    /// </summary>
    public class SecureBlackboxException2 : Exception {
        protected readonly int code;

        public SecureBlackboxException2(Exception inner, int code, string description) : base(description, inner) {
            this.code = code;
        }

        public string GetDescription() { return Message; }

        public int GetErrorCode() { return code; }
    }
}
