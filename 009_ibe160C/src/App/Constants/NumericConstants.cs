/*
 * Assigns 0, 1 and 2 to three static members when the class initializes.
 */
namespace App.Constants {
    internal sealed class NumericConstants : ConstantsBase {
        static NumericConstants() {
            d = 0;
            B = 1;
            g = 2;
        }
    }
}
