/*
 * Sets a, b and c to 0, 1 and 2 in a static constructor.
 */
using System.CodeDom.Compiler;

using nsoftware.core;

namespace nsoftware.core {
    internal class ipw81bj : ipw81db {
        static ipw81bj() {
            a = 0;
            b = 1;
            c = 2;
        }
    }
}
