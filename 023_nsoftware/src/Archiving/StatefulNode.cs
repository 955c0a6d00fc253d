/*
 * Defines an archive exception carrying code 310 and an entry type that holds an integer state and
 * can be shallow-copied.
 */
using System;
namespace Archiving {
internal sealed class TaggedItem : ArchiveException {
public TaggedItem(string message) : base(310, message) {
}
}
internal sealed class StatefulNode : IEntry {	
	public StatefulNode() { }
	public StatefulNode(string name) : base(name) {}
	public StatefulNode(string name, string path) : base(name, path) {}
	public StatefulNode(string name, StreamWrapper stream) : base(name, stream) {}

	/// <summary>
	/// Stays -1 until SetState is called, and Reset leaves it unchanged.
	/// </summary>
	private int state=-1;
	public void SetState(int value) {
		state=value;
	}
	public int GetState() {
		return state;
	}

	public void Reset() {
		this.L(-1L);
		e(-1L);
	}
	
	/// <summary>
	/// The copy keeps state but shares reference fields with the original.
	/// </summary>
	public override Object Clone() {
		return this.MemberwiseClone();
	}
}
}
