/*
 * Event data pairing an integer direction code with message text, both read-only outside this
 * assembly.
 */
using System;

namespace nsoftware.@async.IPWorks {
#region PopPITrailEventArgs
public class PopPITrailEventArgs : EventArgs {
  
  #region Properties
  internal int _Direction = 0;
  public int Direction {
    get { return _Direction; }
  }
  internal string _Message = null;
  public string Message {
    get { return _Message; }
  }
  /// <summary>
  /// No public property reads this field.
  /// </summary>
  internal string Charset = null;
  #endregion

  #region Constructor
  public PopPITrailEventArgs() {}
  #endregion

}
#endregion

}
