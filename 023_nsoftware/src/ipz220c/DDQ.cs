/*
 * Archive entry that hides the base t and r with its own index field. m() sets d and f to -1, and
 * Clone returns a shallow MemberwiseClone copy.
 */
using nsoftware.RalnoLor;
using nsoftware.Async;
using nsoftware.IPWorks;

namespace ipz220c{
	
internal sealed class DDQ : DVS 
{
	private int index = -1;
	
	public DDQ() : base() {}

	public DDQ(string g) : base(g) {}

	public DDQ(string g, string j) : base(g, j) {}

	public DDQ(string g, DGm k) : base(g, k) {}
	
	public new void t(int g)
	{
		this.index = g;
	}
	
	public new int r()
	{
		return this.index;
	}

	public new void m()
	{
		base.d(-1);
		base.f(-1);
	}

	sealed public override System.Object Clone()
	{
		return MemberwiseClone();
	}
}
}
