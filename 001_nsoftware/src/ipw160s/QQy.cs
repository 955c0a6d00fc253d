namespace ipw160s {
	// Absent from the first commit; written from its caller: QQm hands it each non-null value and
	// returns what it gives back.
	internal delegate object QQy(object value);
}
