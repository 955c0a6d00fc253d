/*
 * Event arguments that expose a file's name, size and modification date as read-only values. They
 * also offer Extract and DestFile, which a handler may set. Each value sits in an internal field,
 * so code in the same assembly can fill it.
 */
namespace nsoftware.SecureBlackbox {
using System; using System.Net; using System.Text; using System.IO; using System.Security.Cryptography; using System.Collections; using System.Globalization; using System.Runtime.InteropServices; using sbx220w;
public class AsicverifierFileExtractionStartEventArgs : EventArgs {


  /// <summary>
  /// Internal only, with no public accessor.
  /// </summary>
  internal string Charset = null;
  public string FileName { get {
    return _FileName;
  } }
  internal string _FileName = null;

  public long FileSize { get {
    return _FileSize;
  } }
  internal long _FileSize = 0;

  public string ModDate { get {
    return _ModDate;
  } }
  internal string _ModDate = null;

  /// <summary>
  /// Stays false unless something sets it.
  /// </summary>
  public bool Extract { get {
    return _Extract;
  }
    set {
      _Extract = value;
  } }
  internal bool _Extract = false;

  /// <summary>
  /// Starts null until set.
  /// </summary>
  public string DestFile { get {
    return _DestFile;
  }
    set {
      _DestFile = value;
  } }
  internal string _DestFile = null;

}

}
