/*
 * Static helpers that write one XML-style element <tag>value</tag>, with no trailing newline.
 * Every overload converts its tag and value to ibq42d, numbers as decimal text, and ends in the
 * four-argument writer. writeEmpty controls empty values: when false, a null or zero-length value
 * writes nothing at all, not even the tags. Overloads without the flag pass false.
 */
using System;
using System.Security;
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal class ibq42f8 {
        
        /// <summary>
        /// Returns 0 whether or not anything was written, so callers cannot tell a skipped element
        /// from a written one. With writeEmpty true, a null value still reaches output.c.
        /// </summary>
        public static int a(ibq42dx output, ibq42d tag, ibq42d value, Boolean writeEmpty) {

            if (!writeEmpty) {
                if (value == null || LengthOf(value) == 0) {
                    return 0;
                }
            }

            output.a('<');
            output.c(tag);
            output.a('>');
            output.c(value);
            output.c(ibq42d.a("</"));
            output.c(tag);
            output.c(ibq42d.a(">"));

            return 0;
        }

        public static int a(ibq42dx output, ibq42dx tag, ibq42d value, Boolean writeEmpty) {
            int result = a(output, tag.b(), value, writeEmpty);
            return result;
        }

        public static int a(ibq42dx output, ibq42dx tag, ibq42dx value, Boolean writeEmpty) {
            int result = a(output, tag.b(), value.b(), writeEmpty);
            return result;
        }

        public static int a(ibq42dx output, ibq42d tag, ibq42dx value, Boolean writeEmpty) {
            int result = a(output, tag, value.b(), writeEmpty);
            return result;
        }

        public static int a(ibq42dx output, ibq42d tag, int value, Boolean writeEmpty) {
            int result = a(output, tag, ibq42d.a("" + value), writeEmpty);
            return result;
        }

        /// <summary>
        /// b forwards to the Int64 overload of a; the two-argument form defaults writeEmpty to
        /// false.
        /// </summary>
        internal static int b(ibq42dx output, ibq42d tag, Int64 value, Boolean writeEmpty) {
            int result = a(output, tag, value, writeEmpty);
            return result;
        }

        internal static int b(ibq42dx output, ibq42d tag, Int64 value) {
            int result = b(output, tag, value, false);
            return result;
        }

        public static int a(ibq42dx output, ibq42dx tag, int value, Boolean writeEmpty) {
            int result = a(output, tag.b(), value, writeEmpty);
            return result;
        }

        public static int a(ibq42dx output, ibq42d tag, ibq42d value) {
            int result = a(output, tag, value, false);
            return result;
        }

        public static int a(ibq42dx output, ibq42dx tag, ibq42d value) {
            int result = a(output, tag, value, false);
            return result;
        }

        public static int a(ibq42dx output, ibq42dx tag, ibq42dx value) {
            int result = a(output, tag, value, false);
            return result;
        }

        public static int a(ibq42dx output, ibq42d tag, ibq42dx value) {
            int result = a(output, tag, value, false);
            return result;
        }

        public static int a(ibq42dx output, ibq42d tag, int value) {
            int result = a(output, tag, value, false);
            return result;
        }

        public static int a(ibq42dx output, ibq42dx tag, int value) {
            int result = a(output, tag, value, false);
            return result;
        }

        /// <summary>
        /// Treats null as length 0, so null and empty values are skipped alike.
        /// </summary>
        private static int LengthOf(ibq42d value) {
            if (value == null) {
                return 0;
            } else {
                return value.b();
            }
        }

        public static int a(ibq42dx output, ibq42d tag, Int64 value, Boolean writeEmpty) {
            // A number always has text, so for int and Int64 values the element is written even
            // when writeEmpty is false; 0 becomes "0".
            int result = a(output, tag, ibq42d.a("" + value), writeEmpty);
            return result;
        }

        public static int a(ibq42dx output, ibq42d tag, Int64 value) {
            int result = a(output, tag, value, false);
            return result;
        }
    }
}
