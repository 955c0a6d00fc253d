// ibq42p as in core/ibq42ed_CA-3_0.cs (left out of the build with the engine it shares that file with): the checksum ibq42fz sends to a remote connector.
using nsoftware.core.j2cs;

namespace nsoftware.core
{
  internal class ibq42p
  {
    internal static int a(ibq42d text)
    {
      int[] key = new int[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
      int sum1 = 1;
      int sum2 = 0;
      int index;
      int ch;
      for (index = 0; index < text.b(); index++)
      {
        ch = text.b(index);
        if (ch < 32 || ch > 127)
        {
          continue;
        }

        sum1 = ((sum1 + (ch ^ key[index % key.Length])) % 0xFFF1);
        sum2 = ((sum2 + sum1) % 0xFFF1);
      }

      int result = (sum1 << 12) + sum2;
      return result;
    }

    internal static void a(ibq42d text, ibq42d expected)
    {
      int checksum = a(text);
      ibq42d actual = ibq42d.a("" + checksum);
      if (!actual.c(ibq42d.a(expected)))
      {
        throw new ibq42cx(999, ibq42d.a("Checksum mismatch."));
      }
    }
  }
}
