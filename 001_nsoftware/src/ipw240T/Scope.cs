/*
 * One nesting level: its kind, item count and writer state, which starts at 3 for kind 1.
 */
namespace ipw240T
{
#pragma warning disable

	internal sealed class Scope
	{
	    // Constructors
		public Scope(int kind) {
	        Kind = kind;
		    if (kind == 1) {
		        State = 3;
		    }
		}

        // Fields
	    public int Kind = 0;
	    public int Count = 0;
	    public int State = 1;
	}
}
