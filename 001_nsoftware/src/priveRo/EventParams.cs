using System.ComponentModel;
using nsoftware.async;

namespace priveRo {
/// <summary>
/// Holds the parameter values for one event; fields that an event does not set keep their initial
/// defaults of empty strings, zero, false or the starting arrays and lists.
/// </summary>
internal sealed class EventParams : jRU {
/// <summary>
/// The copy is shallow, so the byte arrays and jRA lists stay shared with the original, and changes
/// made through a copy show in both.
/// </summary>
public override object Clone() { return this.MemberwiseClone(); }
/* Info for Event Parameter: StringSent */
public string StringSent = "";
/* Info for Event Parameter: ResponseCode */
public string ResponseCode = "";
/* Info for Event Parameter: MessageParts */
public int MessageParts = 0;
/* Info for Event Parameter: MessageChunk */
public byte[] MessageChunk = jRY.T;
/* Info for Event Parameter: StartValidity */
public long StartValidity = 0L;
/* Info for Event Parameter: EndValidity */
public long EndValidity = 0L;
/* Info for Event Parameter: ModifiedDate */
public long ModifiedDate = 0L;
/* Info for Event Parameter: NonStandardDate */
public long NonStandardDate = 0L;
/* Info for Event Parameter: IssueList */
public jRA IssueList = new jRA();
/* Info for Event Parameter: CertSubjectAlternativeNameDirectoryNames */
public jRA CertSubjectAlternativeNameDirectoryNames = new jRA();
/* Info for Event Parameter: Trusted */
public bool Trusted = false;
/* Info for Event Parameter: ErrorCode */
public int ErrorCode = 0;
/* Info for Event Parameter: Description */
public byte[] Description = jRY.T;
/* Info for Event Parameter: Value */
public byte[] Value = jRY.T;
}
}
