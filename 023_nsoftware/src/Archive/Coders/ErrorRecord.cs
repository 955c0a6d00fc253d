/*
 * Defines an internal ArchiveEntryBase subtype with no state of its own; each constructor passes
 * its arguments unchanged to the matching base constructor.
 */
namespace Archive.Coders
{
  internal class ErrorRecord : ArchiveEntryBase
  {
    public ErrorRecord()
      : base()
    {
    }

    public ErrorRecord(string longMessage)
      : base(longMessage)
    {
    }

    public ErrorRecord(string longMessage, string shortMessage)
      : base(longMessage, shortMessage)
    {
    }

    /// <summary>
    /// The ByteStream goes to the base as its second argument.
    /// </summary>
    public ErrorRecord(string longMessage, FileWriting.ByteStream innerException)
      : base(longMessage, innerException)
    {
    }
  }
}
