using System;

namespace TlsHandshake {
	// Absent from the shipped files; written from its callers: the hop record TraceSession fills and
	// the asynchronous TraceHop wraps (address, host name, round-trip time, error code and text).
	internal class RecordItem : ICloneable {
		internal long timestamp;
		private string name = "";
		private string title = "";
		private string notes = "";
		private int count;
		private int revision;

		public string GetName() { return name; }
		public void SetName(string value) { name = value; }
		public string GetTitle() { return title; }
		public void SetTitle(string value) { title = value; }
		public string GetNotes() { return notes; }
		public void SetNotes(string value) { notes = value; }
		public int GetCount() { return count; }
		public void SetCount(int value) { count = value; }
		public int GetRevision() { return revision; }
		public void SetRevision(int value) { revision = value; }

		public object Clone() { return MemberwiseClone(); }
	}
}
