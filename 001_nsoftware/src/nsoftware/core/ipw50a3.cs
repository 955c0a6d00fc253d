/*
 * A plain holder of fields: a reference of its own type, three ipw50v values, six ipw50x slots and
 * one ipw50g. It has no behavior of its own.
 */
using System.Net.Sockets;
using System.Windows.Forms;

using nsoftware.core;
using nsoftware.core.j2cs;
namespace nsoftware.core {
internal class ipw50a3
{
  internal ipw50a3 a;
  internal ipw50v b = new ipw50v("");
  internal ipw50v c = new ipw50v("");
  internal ipw50v d = new ipw50v(ipw50q.l);
  internal ipw50x e;
  internal ipw50x f;
  internal ipw50x g;
  internal ipw50x h;
  internal ipw50x i;
  internal ipw50x j;
  internal ipw50g k = new ipw50g();
}
}
