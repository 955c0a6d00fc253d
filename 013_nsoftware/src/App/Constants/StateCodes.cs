/*
 * Keeps three private static integers, set to 0, 1 and 2 in order.
 */
#region Using

using System.Runtime.InteropServices.ComTypes;

#endregion

namespace App.Constants {
    internal sealed class StateCodes : RecordBase {
        private static int first;
        private static int second;
        private static int third;

        /// <summary>
        /// Runs once, before the type's first use.
        /// </summary>
        static StateCodes() {
            first = 0;
            second = 1;
            third = 2;
        }
    }
}
