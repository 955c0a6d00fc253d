namespace nsoftware.@async.GardeLia {
  /// <summary>
  /// Values run from never to always, with the two partial cases in between.
  /// </summary>
  public enum LdapSearchDerefAliases
  {
    /// <summary>
    /// Never deference aliases.
    /// </summary>
    sdaNever = 0,
    /// <summary>
    /// Deference aliases while search the subordinates of the base object, but not while finding the base object.
    /// </summary>
    sdaInSearching = 1,
    /// <summary>
    /// Deference aliases in finding the base object, but not while searching the subordinates.
    /// </summary>
    sdaFindingBaseObject = 2,
    /// <summary>
    /// Always dereference aliases.
    /// </summary>
    sdaAlways = 3,
  }

}
