using System;

namespace Core {
    /// <summary>An error raised inside the core, with the numeric code the public exceptions carry.</summary>
    public class SecureBlackboxErrorBase : Exception {
        private readonly int code;

        public SecureBlackboxErrorBase(Exception inner, int code, string description) : base(description, inner) {
            this.code = code;
        }

        public string GetDescription() { return Message; }
    }
}
