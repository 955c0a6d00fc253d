/*
 * Event data carrying a read-only partner identifier and partner URL, both set through internal
 * fields within the assembly.
 */
using System;

namespace nsoftware.InEDI{
  public class ProfilemgrPartnerEventArgs:EventArgs {
	internal String Charset = null;

    internal string _partnerIdentifier = null;
    public string partnerIdentifier { get { return _partnerIdentifier; }  }
    internal string _partnerURL = null;
    public string partnerURL { get { return _partnerURL; }  }
	public ProfilemgrPartnerEventArgs() {}
  }
}
