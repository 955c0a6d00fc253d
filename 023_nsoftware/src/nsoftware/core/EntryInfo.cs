namespace nsoftware.core {
  /// <summary>
  /// The entry record IDataWriter.SetEntry takes; written from it: nothing built creates one or
  /// uses a member of it.
  /// </summary>
  internal class EntryInfo {}
}
