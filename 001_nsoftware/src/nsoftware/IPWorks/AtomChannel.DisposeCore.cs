namespace nsoftware.IPWorks {
	// The rest of AtomChannel (it is declared partial): Dispose ends in the DisposeCore hook, which
	// no shipped piece declares. Declared here as a partial method; with no piece implementing it,
	// the call compiles to nothing.
	public partial class AtomChannel {
		partial void DisposeCore();
	}
}
