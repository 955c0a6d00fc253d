/*
 * Event data carrying a read-only property name and value, both filled through internal fields
 * within the assembly.
 */
using System;

namespace nsoftware.InEDI{
  public class ProfilemgrPropertyEventArgs:EventArgs {
	internal String Charset = null;

    internal string _propName = null;
    public string propName { get { return _propName; }  }
    internal string _propValue = null;
    public string propValue { get { return _propValue; }  }
	public ProfilemgrPropertyEventArgs() {}
  }
}
