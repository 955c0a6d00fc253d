namespace ipw160V {
  // Absent from the first commit; written from its caller: ValueConvertingEnumerator hands it each
  // non-null value and returns what it gives back.
  internal delegate object ggB(object value);
}
