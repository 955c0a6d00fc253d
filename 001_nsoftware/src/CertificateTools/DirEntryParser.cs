using System;

namespace CertificateTools {
  // FtpSession's "DirEntryFormat" listing parser: the format names the fields of a listing line in order,
  // separated by spaces or ';' ("filesize filetime filetime filetime filename"), and each line is split
  // the same way and its parts taken by position (several filetime parts are joined with a space). Absent
  // here; ported from the older generation's equivalent (pellelor's rdF), except that each line starts
  // with empty fields instead of adding its time to the previous line's.
  internal class DirEntryParser {
    private static readonly char[] Separators = { ' ', ';' };
    private readonly string[] names;
    private readonly string format;
    private bool isDir;
    private long size;
    private string time = "";
    private string fileName = "";

    public DirEntryParser(string format) {
      this.format = format;
      names = (format ?? "").Split(Separators, StringSplitOptions.RemoveEmptyEntries);
    }

    public string _Qdd() { return format; }

    // Extra parts or extra names are ignored. A filesize part that is not a number throws.
    public void _BFE(string line) {
      isDir = false;
      size = 0;
      time = "";
      fileName = "";
      string[] parts = (line ?? "").Split(Separators, StringSplitOptions.RemoveEmptyEntries);
      for (int i = 0; i < names.Length && i < parts.Length; i++) {
        if (StringUtil.EqualsIgnoreCase(names[i], "filename")) {
          fileName = parts[i];
        } else if (StringUtil.EqualsIgnoreCase(names[i], "filetime")) {
          time = time.Length > 0 ? time + " " + parts[i] : parts[i];
        } else if (StringUtil.EqualsIgnoreCase(names[i], "filesize")) {
          size = Convert.ToInt64(parts[i]);
        }
      }
    }

    public bool _Aq() { return isDir; }
    public long _eGd() { return size; }
    public string _6AI() { return time; }
    public string _akb() { return fileName; }
  }
}
