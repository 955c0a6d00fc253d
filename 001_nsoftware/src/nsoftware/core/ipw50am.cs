/*
 * A whois client built on ipw50bk. c(domain) runs a lookup and collects the reply, and the other
 * methods read or set the server, the root server, the queried domain and the collected response.
 * When no server is set, it first sends "domain <name>" to the root server and keeps calling bm
 * until the text in mu contains "whois server:". It then queries the server named there and
 * appends each received chunk until ipw50ax 32000 ends the read. A state flag guarded by ho stops
 * two lookups from overlapping and blocks server changes while one is running.
 */
using System;
using System.Net.Sockets;
using System.Windows.Forms;

using nsoftware.core;
using nsoftware.core.j2cs;
namespace nsoftware.core {
internal class ipw50am : ipw50bk
{
  private const int WhoisPort = 43;
  private const int StateIdle = 0;
  private const int StateBusy = 1;
  internal ipw50bn i;

  /// <summary>
  /// 0 while idle and 1 while c(domain) is running; it is only read and written while holding the
  /// ho lock.
  /// </summary>
  private int state = 0;
  /// <summary>
  /// While this is empty, each lookup first asks rootServer which server to query.
  /// </summary>
  private ipw50v server = ipw50v.a("");
  private ipw50v queriedDomain = ipw50v.a("");
  private ipw50v rootServer = ipw50v.a("whois.internic.net");
  /// <summary>
  /// Holds the reply of the latest lookup; a() returns it.
  /// </summary>
  private ipw50g response = new ipw50g();
  public ipw50am(object owner, object context) : base(owner, context)
  {
    if (owner is ipw50bn) {
      i = (ipw50bn)(owner);
    }

    // Passes 43, the WhoisPort value. Any ipw50ax thrown here is swallowed, so construction still
    // succeeds.
    try {
      ag(43);
      j(ipw50q.q);
    }
    catch (ipw50ax) {}
  }

  /// <summary>
  /// An alias that only forwards to c(domain).
  /// </summary>
  public void d(ipw50v domain)
  {
    c(domain);
  }

  public ipw50v c()
  {
    ipw50v value = queriedDomain;
    return value;
  }

  /// <summary>
  /// A null domain does nothing, and an empty domain calls ay instead of running a lookup. Starting
  /// a lookup while another one is running fails with ipw50ax 531.
  /// </summary>
  public void c(ipw50v domain)
  {
    if (domain == null) {
      return;
    }

    if (domain.d() == 0) {
      ay();
    }
    else {
      int start;
      int end;
      // A local copy: a server found through the root server updates only this variable and not
      // the server field, so the next lookup asks the root server again.
      ipw50v target = server;
      {
        object  lockObj;
        System.Threading.Monitor.Enter(lockObj = ho);
        try {
          if (state != 0) {
            throw (new ipw50ax(531));
          }

          ai();
          state = 1;
          queriedDomain = domain;
        }
        finally {
          System.Threading.Monitor.Exit(lockObj);
        }

      }
      try {
        if (target.d() == 0) {
          am(rootServer);
          f(true);
          h(ipw50bm.c(ipw50v.a(ipw50v.a("domain "), domain)));
          h(ipw50q.r);
          while (target.d() == 0) {
            bm();
            // Looks for the referral marker in the received text; the server name comes after it,
            // following any spaces and tabs.
            start = mu.e().IndexOf("whois server:");
            end = 0;
            if (start != -1) {
              try {
                start += "whois server:".Length;
                // Reading past the end of the text throws, and the catch leaves the index where it
                // stopped.
                while (mu.b(start) == ' ' || mu.b(start) == '\t') {
                  start += 1;
                }

              }
              catch (Exception) {}

              try {
                // For text ending in "whois server:  abc", start skips the two spaces to "a", and
                // end moves forward until the text runs out, so the name is "abc".
                end = start;
                while (mu.b(end) != ' ' && mu.b(end) != '\t') {
                  end += 1;
                }

              }
              catch (Exception) {}

              // Once this is non-empty the loop ends; an empty match (start equal to end) keeps it
              // going.
              target = ipw50v.a(mu.a(start, end));
            }
          }
          {
            object  lockObj;
            System.Threading.Monitor.Enter(lockObj = ho);
            try {
              a(false, 0L);
            }
            finally {
              System.Threading.Monitor.Exit(lockObj);
            }

          }
        }

        response.c(0);

        am(target);
        f(true);
        h(ipw50bm.c(domain));
        h(ipw50q.r);

        try {
          // Only an exception ends this loop. Code 32000 is treated as normal completion and
          // swallowed, and any other code is passed on to the caller.
          while (true) {
            bm();
            // Each chunk taken from mu is appended, followed by ipw50q.o.
            response.a(ipw50v.a(mu)).a(ipw50v.a(ipw50q.o));
          }
        }
        catch (ipw50ax ex) {
          if (ex.b() != 32000) {
            throw (ex);
          }

        }

      }
      finally {
        {
          // This always sets state back to idle, even after a failure. Errors from a(false, 0L)
          // are swallowed here so they can't replace the outcome of the lookup.
          object  lockObj;
          System.Threading.Monitor.Enter(lockObj = ho);
          try {
            state = 0;
            try {
              a(false, 0L);
            }
            catch (ipw50ax) {}

          }
          finally {
            System.Threading.Monitor.Exit(lockObj);
          }

        }

        // When no server was set and none could be found, the lookup reports ipw50ax 125 after
        // this cleanup.
        if (target.d() == 0) {
          throw new ipw50ax(125);
        }
      }
    }
  }

  public ipw50v a()
  {
    ipw50v value = response.h();
    return value;
  }

  public ipw50v d()
  {
    ipw50v value = server;
    return value;
  }

  /// <summary>
  /// Refused with ipw50ax 531 while a lookup is running; a null value is stored as ipw50q.l.
  /// </summary>
  public void b(ipw50v value)
  {
    {
      object  lockObj;
      System.Threading.Monitor.Enter(lockObj = ho);
      try {
        if (state != 0) {
          throw (new ipw50ax(531));
        }

        server = (value != null ? value : ipw50q.l);
      }
      finally {
        System.Threading.Monitor.Exit(lockObj);
      }

    }
  }

  public ipw50v b()
  {
    ipw50v value = rootServer;
    return value;
  }

  /// <summary>
  /// Follows the same rules as the server setter: 531 while busy, and null is replaced by ipw50q.l.
  /// </summary>
  public void a(ipw50v value)
  {
    {
      object  lockObj;
      System.Threading.Monitor.Enter(lockObj = ho);
      try {
        if (state != 0) {
          throw (new ipw50ax(531));
        }

        rootServer = (value != null ? value : ipw50q.l);
      }
      finally {
        System.Threading.Monitor.Exit(lockObj);
      }

    }
  }
}
}
