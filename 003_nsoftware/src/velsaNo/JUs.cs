namespace velsaNo {
  /// <summary>
  /// Handler that returns a long computed for Sender.
  /// </summary>
  public delegate long JUs(object Sender);
}
