/*
 * A license that keeps its key as bytes; LicenseKey turns those bytes back into a string, or
 * returns an empty string when no key is held.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Net.Sockets;

using nsoftware.core;
using nsoftware.core.j2cs;

namespace nsoftware.IPWorks {
internal class NLicense: License
{
  public byte[] key;
  public override string LicenseKey {
    get {
      if (key == null) {
        return "";
      }
      return ipw50v.a(ipw50bm.c(key));
    }
  }

  public override void Dispose()
  {
    key = null;
  }
}
}
