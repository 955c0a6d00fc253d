namespace velsaNo {
  /// <summary>
  /// Extends GP with document loading, reference resolution and per-reference validation results.
  /// </summary>
  public interface JiY : GP {
    void FireDocumentLoaded(bool[] NoDocSignPKI);
    void FireResolveReference(int ReferenceIndex, string Id);
    void FireReferenceValidated(int ReferenceIndex, string TransformAlgorithm, string HashAlgorithm, string ReferencedObject, bool ReferenceValid);
  }
}
