// Minimal declaration: only the members TElIMAPClient names (its Append overloads for simple messages, its dump lines). The
// SBSimpleMIME unit's message class is absent from the first commit: saving one raises "unsupported"; appending a
// TElMessage or a stream works.
using System.IO;
using SBBaseClasses;

namespace SBSimpleMIME
{
	public class TElSimpleMIMEMessage : TSBDisposableBase
	{
		public string Sender = "";
		public string Subject = "";
		public int AttachmentCount;

		public void SaveToStream(Stream Stream)
		{
			throw new ESecureBlackboxError("Simple MIME messages are not supported");
		}
	}
}
