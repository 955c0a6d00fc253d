/*
 * Supplies SNPP error text for codes 321 to 324, filling ho only while it is null.
 */
namespace nsoftware.core
{
using nsoftware.core.j2cs;

internal class SnppError : ipw61c1
{ 

internal SnppError(int id) : base(id, null) {
}

internal SnppError(int id, ipw61s msg) : base(id, msg) {
}

public override ipw61s b7(){
    // A message that is already set, such as one passed to the second constructor, is returned
    // unchanged.
    if (this.ho == null) {
        switch (this.hn) {
        case 321:
            this.ho = ipw61s.a("SNPP protocol error.");
            break;
        case 324:
            this.ho = ipw61s.a("Please specify a pagerId.");
            break;
        case 323:
            this.ho = ipw61s.a("Busy performing current action.");
            break;
        case 322:
            this.ho = ipw61s.a("Error communicating with server.");
            break;
        // Other codes go to the base b7, and its return value is ignored; the result is whatever
        // ho then holds.
        default: {
            base.b7();
            break;
        }        }
    }
    ipw61s message = this.ho;
    return message;
}
}
}
