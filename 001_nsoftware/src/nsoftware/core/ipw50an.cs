/*
 * Two static fields, both starting at zero, and a static method a whose body is empty.
 */
using System.Net.Sockets;
using System.Windows.Forms;

using nsoftware.core;
using nsoftware.core.j2cs;
namespace nsoftware.core {
internal class ipw50an
{
  internal static int alf = 0;
  internal static long b = 0;
  public static void a(ipw50v value)
  {
  }

}
}
