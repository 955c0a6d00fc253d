namespace App.OfficeEncryption {

/// <summary>
/// Returns the object to use in place of o.
/// </summary>
public delegate object ObjectFilterHandler(object o);

} // end of namespace App.OfficeEncryption
