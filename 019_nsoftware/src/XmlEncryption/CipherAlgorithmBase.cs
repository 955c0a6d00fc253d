/*
 * Classifies the algorithm name held in Algorithm so subclasses can pick a cipher, comparing
 * Algorithm.xw() with fixed names through SignatureUtilities.j.
 */
namespace XmlEncryption {
  internal class CipherAlgorithmBase : SignatureUtilities {
    protected internal ByteBuffer3 Algorithm = new ByteBuffer3();
    
    public CipherAlgorithmBase(object i, object z): base(i, z) {
    }
    
    /// <summary>
    /// The three GCM names also count as AES through IsAesGcm, so code on the AES branch must test
    /// IsAesGcm separately.
    /// </summary>
    protected internal bool IsAes() {
      return ((SignatureUtilities.j(Algorithm.xw(), "AES128") || SignatureUtilities.j(Algorithm.xw(), "AES192")) 
              || (SignatureUtilities.j(Algorithm.xw(), "AES256") || IsAesGcm()));
    }
    
    protected internal bool IsAesGcm() {
      return ((SignatureUtilities.j(Algorithm.xw(), "AES128GCM") || SignatureUtilities.j(Algorithm.xw(), "AES192GCM")) || SignatureUtilities.j(Algorithm.xw(), "AES256GCM"));
    }
  }
}
