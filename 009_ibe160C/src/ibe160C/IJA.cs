namespace ibe160C {
	// A quality of service entry of the message's list (IEO.bm()); the code reads or sets none of
	// its fields.
	internal sealed class IJA {
	}
}
