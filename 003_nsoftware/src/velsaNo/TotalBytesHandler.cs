namespace velsaNo {
  /// <summary>
  /// Delegate that returns a long total for the sender.
  /// </summary>
  public delegate long TotalBytesHandler(object Sender);
}
