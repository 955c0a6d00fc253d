/*
 * Subclass of ips80fe that adds no members and passes its code and message straight to the base
 * constructor.
 */
using nsoftware.GardeLia;

namespace nsoftware.core {
    internal class ips80jc : ips80fe {
        public ips80jc(int code, string message) : base(code, message) {}
    }
}
