using System;

namespace Archiving {
  /// <summary>
  /// Error raised by the engines: a numeric code and a description. The components turn it into
  /// RalnoLorException.
  /// </summary>
  internal class ArchiveException2 : Exception {
    private readonly int code;
    private readonly string description;

    public ArchiveException2(int code, string description) : base(description) {
      this.code = code;
      this.description = description;
    }

    public ArchiveException2(Exception inner, int code, string description) : base(description, inner) {
      this.code = code;
      this.description = description;
    }

    public ArchiveException2(Exception inner) : this(inner, -1, inner.Message) {}

    public int GetCode() { return code; }

    public string GetDescription() { return description; }

    public int d() { return code; }

    public string t() { return description; }
  }
}
