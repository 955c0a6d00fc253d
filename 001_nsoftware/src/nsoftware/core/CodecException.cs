/*
 * Maps a few numeric codec error codes to fixed message text, used when the object was built
 * without a message.
 */
namespace nsoftware.core {
using System.Windows.Forms;
using nsoftware.core.j2cs;
class CodecException : ipw61c1 {
    internal CodecException(int code, ipw61s message) : base(code, message) {}
    internal CodecException(int code) : this(code, null) { }
    /// <summary>
    /// Text is filled in only while ho is null, so a supplied message is kept; code 446 with no
    /// message yields "Error decoding."
    /// </summary>
    public override ipw61s b7() {
        if (ho == null) {
            switch (hn) {
            case 445:
                ho = ipw61s.a("Error encoding.");
                break;
            case 446:
                ho = ipw61s.a("Error decoding.");
                break;
            case 447:
                ho = ipw61s.a("No more data.");
                break;
            case 305:
                ho = ipw61s.a("Unsupported version.");
                break;
            default: base.b7(); break;
            }
        }
        return ho;
    }
}
}
