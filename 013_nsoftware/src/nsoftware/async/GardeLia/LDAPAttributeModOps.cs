namespace nsoftware.@async.GardeLia {
  /// <summary>
  /// Zero is add, so a default value adds values rather than replacing the attribute.
  /// </summary>
  public enum LDAPAttributeModOps
  {
    /// <summary>
    /// Adds the attributes in "Vals" to the Attribute.
    /// </summary>
    amoAdd = 0,
    /// <summary>
    /// Deletes the attributes in "Vals" from Attribute on the server.
    /// </summary>
    amoDelete = 1,
    /// <summary>
    /// Replaces the attribute on the server with the values in Attribute.
    /// </summary>
    amoReplace = 2,
  }

}
