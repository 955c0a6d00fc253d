using System;

namespace nsoftware.@async.IPWorks {

/// <summary>
///   This event fires for each request and response sent or received. 
/// </summary>
public class LdapPITrailEventArgs : EventArgs {

  /// <summary>
  /// The int is returned exactly as stored; nothing in this class limits its range.
  /// </summary>
  public int Direction {
    get {
      return _Direction;
    }
  }

  public string Description {
    get {
      return _Description;
    }
  }

  /// <summary>
  /// Null unless the component assigns _Message; Description and Message are set separately.
  /// </summary>
  public string Message {
    get {
      return _Message;
    }
  }

  /// <summary>
  /// Internal only and never read within this class.
  /// </summary>
  internal string Charset = null;

  internal int _Direction = 0;

  internal string _Description = null;

  internal string _Message = null;

  // Constructor
  public LdapPITrailEventArgs() {}

} // End class
} // End namespace
