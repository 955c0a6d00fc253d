namespace nsoftware.@async.GardeLia {
  /// <summary>
  /// Each larger value widens the search: base only, then one level, then the whole subtree.
  /// </summary>
  public enum LdapSearchScopes
  {
    /// <summary>
    /// The component will search only the specified base object.
    /// </summary>
    ssBaseObject = 0,
    /// <summary>
    /// The component will search the base object and the immediate subordinates.
    /// </summary>
    ssSingleLevel = 1,
    /// <summary>
    /// The component will search the base object and all subordinates.
    /// </summary>
    ssWholeSubtree = 2,
  }

}
