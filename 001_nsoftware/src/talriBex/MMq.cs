namespace talriBex {
	// Absent from the first commit; written from its caller: MMa hands it each non-null value and
	// returns what it gives back.
	internal delegate object MMq(object value);
}
