namespace App.OfficeEncryption {

/// <summary>
/// Returns the transformed buffer, which may be a different array from Buf.
/// </summary>
public delegate byte[] BufferTransformHandler(byte[] Buf);

} // end of namespace App.OfficeEncryption
