using System;
using Asn1Support;

namespace CertificateTools {
  // The file filter SmtpMailer lists its queue folder with: only queued messages ("x.queued"), so
  // files being sent or already sent/failed are not picked up. Absent here; twin of TlsHandshake's
  // QueuedFileFilter.
  internal class AllFilesFilter : IFileNameFilter {
    public bool Accept(ExpiryInfo directory, string name) {
      return name.EndsWith(".queued", StringComparison.Ordinal);
    }
  }
}
