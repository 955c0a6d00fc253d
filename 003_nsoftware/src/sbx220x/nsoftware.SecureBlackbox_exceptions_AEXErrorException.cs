using System;
using SBBaseClasses;

namespace sbx220x
{
  /// Exception class for the archive extractor.
  internal sealed class ArchiveExtractorException : ArchiverException
  {
    /// <summary>
    /// Only the code-and-message form exists here; extractor errors carry no extra values.
    /// </summary>
    public ArchiveExtractorException(int code, String message) : base(code, message) { }
  }
}
