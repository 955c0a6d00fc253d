/*
 * A concrete archive entry that adds no state and clones itself as a shallow field-by-field copy.
 */
using System;

namespace Archive.Coders {
  internal class CloneableEntry : ArchiveEntryBase {
    public CloneableEntry() {
    }
    public CloneableEntry(String name) : base(name) {
    }
    public CloneableEntry(String name, String source) : base(name, source) {
    }
    public CloneableEntry(String name, FileWriting.ByteStream source) : base(name, source) {
    }
    /// <summary>
    /// MemberwiseClone copies fields shallowly, so any objects the entry references stay shared
    /// between the original and its clone.
    /// </summary>
    public override Object Clone() { return MemberwiseClone(); }
  }
}
