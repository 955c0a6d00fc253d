/*
 * Event data with a read-only partner name and a Directory property that handlers can also set.
 */
using System;

namespace nsoftware.InEDI{
  public class ProfilemgrPartnerDirectoryEventArgs:EventArgs {
	internal String Charset = null;
    internal string _Name = null;
    public string Name { get { return _Name; }  }
    internal string _Directory = null;
    public string Directory { get { return _Directory; } set { _Directory = value; }  }
	public ProfilemgrPartnerDirectoryEventArgs() {}
  }
}
