namespace CertificateTools {
  // Absent interface of an AEAD algorithm that must be told the input has ended (bribenex's transform
  // calls it at end of data); written from that caller.
  internal interface IAeadFinalizer {
    void _Zeg(bool final);
  }
}
