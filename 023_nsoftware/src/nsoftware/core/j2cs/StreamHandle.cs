namespace nsoftware.core.j2cs {
  /// <summary>
  /// The stream type the entry interfaces (IEntryCallback, IEntryReader, IEntryHandler, IDataWriter)
  /// pass; written from them: nothing built creates one or uses a member of it.
  /// </summary>
  internal class StreamHandle {}
}
