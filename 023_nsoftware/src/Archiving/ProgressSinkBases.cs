namespace Archiving {
  /// <summary>
  /// Bases of ExtractProgressSink and SaveProgressSink, written from them: each sink implements
  /// IProgressListener in full and uses no member of its base.
  /// </summary>
  internal abstract class ProgressSinkBase {}

  internal abstract class SaveEventSinkBase {}
}
