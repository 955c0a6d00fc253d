/*
 * Writes byte data to the console after converting it with ibq42bt.g; the text overload does
 * nothing.
 */
using System;
using nsoftware.core.j2cs;

namespace nsoftware.core {
  internal class ibq42f6 {
    internal static int mn = 0;
    internal static long b = 0;

    public static void a(ibq42d text) {
    }

    public static void a(byte[] data) {
      Console.WriteLine(ibq42d.a(ibq42bt.g(data)));
    }
  }
}
