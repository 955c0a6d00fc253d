/*
 * Tracks one open ASN.1 element for the builder and parser stacks: its tag, declared length, bytes
 * consumed, value offset and its parent and child links.
 */
using CertificateTools;
using Asn1Support;

#pragma warning disable 1591

namespace CertificateTools
{
  using Asn1Support;

    internal class AsnElement : CloneableBase {
    #region Private properties

    public int tag;

    public int reserved;


    /// <summary>
    /// A length of -1 marks indefinite length.
    /// </summary>
    public long length;

    public long consumed;

    public int valueOffset;

    public AsnElement parent;

    public AsnElement child;
    #endregion

    #region Public methods
    public bool IsConstructed(){
      return (tag & 0x20) != 0;
    }


    public bool IsIndefinite(){
      return length == -1;
    }
    #endregion
  }
}
