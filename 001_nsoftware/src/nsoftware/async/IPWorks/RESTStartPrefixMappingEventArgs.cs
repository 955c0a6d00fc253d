/*
 * Carries the prefix and URI of a REST StartPrefixMapping event; assembly code fills both internal
 * fields, and handlers read them through read-only properties.
 */
using System;
namespace nsoftware.async.IPWorks {
  public class RESTStartPrefixMappingEventArgs : nsoftware.async.IPWorks.AsyncEventArgs {
    internal string Charset;
    internal String _Prefix;
    internal String _URI;

    public RESTStartPrefixMappingEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

    public String Prefix {
      get {
        return _Prefix;
      }
    }

    public String URI {
      get {
        return _URI;
      }
    }
  }
}
