namespace velsaNo {
  /// <summary>
  /// All three values are passed by ref, so the handler can replace each of them.
  /// </summary>
  public delegate void StatsHandler(object Sender, ref long Handle, ref long Reserved, ref string AllocHint);
}
