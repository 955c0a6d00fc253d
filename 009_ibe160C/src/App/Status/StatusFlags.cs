/*
 * Sets the inherited First, Second and Third to 0, 1 and 2 when StatusFlags is type-initialized.
 */
namespace App.Status {
    internal sealed class StatusFlags : StatusFlagsBase {
        static StatusFlags() {
            First = 0;
            Second = 1;
            Third = 2;
        }
    }

}
