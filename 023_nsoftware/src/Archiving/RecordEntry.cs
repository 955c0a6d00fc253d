/*
 * Declares a sealed entry type whose four constructors pass their arguments straight to the base.
 */
namespace Archiving {
	internal sealed class RecordEntry : IEntry {
		public RecordEntry() : base() { }
		public RecordEntry(string f) : base(f) { }
		public RecordEntry(string f, string g) : base(f, g) { }
		public RecordEntry(string f, StreamWrapper g) : base(f, g) { }
	}
}
