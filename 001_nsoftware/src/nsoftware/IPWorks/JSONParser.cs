/*
 * Event-argument classes for a JSON parser's events: character data, ignorable whitespace, raw
 * JSON text, document start and end, element start and end, and errors. Each holds an internal
 * Charset, and all but the document start and end classes also hold internal fields exposed
 * through read-only properties, so only code in this assembly can fill them.
 */
namespace nsoftware.IPWorks;

using System;
using System.ComponentModel;

public class JSONCharactersEventArgs : EventArgs {
  internal string  Charset;
  internal string _Text;
  public string Text {
    get {
      return _Text;
    }
  }
}
/// <summary>
/// Carries only the internal Charset and has no public data; the same holds for
/// JSONStartDocumentEventArgs.
/// </summary>
public class JSONEndDocumentEventArgs : EventArgs {
  internal string  Charset;
}
public class JSONEndElementEventArgs : EventArgs {
  internal string  Charset;
  internal string _Element;
  public string Element {
    get {
      return _Element;
    }
  }
}
public class JSONErrorEventArgs : EventArgs {
  internal string  Charset;
  internal int _ErrorCode;
  public int ErrorCode {
    get {
      return _ErrorCode;
    }
  }
  internal string _Description;
  public string Description {
    get {
      return _Description;
    }
  }
}
public class JSONIgnorableWhitespaceEventArgs : EventArgs {
  internal string  Charset;
  internal string _Text;
  public string Text {
    get {
      return _Text;
    }
  }
}
/// <summary>
/// Has the same shape as the Characters and IgnorableWhitespace args: a single Text value with no
/// conversion in this class.
/// </summary>
public class JSONJSONEventArgs : EventArgs {
  internal string  Charset;
  internal string _Text;
  public string Text {
    get {
      return _Text;
    }
  }
}
public class JSONStartDocumentEventArgs : EventArgs {
  internal string  Charset;
}
public class JSONStartElementEventArgs : EventArgs {
  internal string  Charset;
  internal string _Element;
  public string Element {
    get {
      return _Element;
    }
  }
}
