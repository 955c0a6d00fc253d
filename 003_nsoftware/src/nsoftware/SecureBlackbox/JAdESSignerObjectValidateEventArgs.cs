/*
 * Lets a handler judge an object: URI, content type, hash algorithm, hash bytes and the Base64
 * flag are read-only, and the handler reports its verdict through Valid.
 */
namespace nsoftware.SecureBlackbox
{
using System;

public class JAdESSignerObjectValidateEventArgs: EventArgs
{
  internal string Charset;
  
  internal String _URI; // readonly
  internal String _ContentType; // readonly
  internal String _HashAlgorithm; // readonly
  /// <summary>
  /// The Hash getter hands out this same array, not a copy.
  /// </summary>
  internal byte[] _Hash; // readonly
  internal bool _Base64; // readonly
  internal bool _Valid;
  public String URI
  {
    get { return _URI; }
  }
  public String ContentType
  {
    get { return _ContentType; }
  }
  public String HashAlgorithm
  {
    get { return _HashAlgorithm; }
  }
  public byte[] Hash
  {
    get { return _Hash; }
  }
  public bool Base64
  {
    get { return _Base64; }
  }
  public bool Valid
  {
    get { return _Valid; }
    set { _Valid = value; }
  }

  public JAdESSignerObjectValidateEventArgs()
  {
  }

}
}
