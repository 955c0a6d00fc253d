/*
 * Encrypts text pieces with AES, DES or 3DES and emits the result as base64 in pieces, each
 * written to the given processor's WriteOutput or, with no processor, kept in result. Initialize
 * has to run first: it picks the cipher from the algorithm name, sets the key and a random IV, and
 * places the IV at the front of the output. WriteText encrypts each piece without finishing the
 * cipher, and IsAesCbc encrypts an empty final piece to flush the rest.
 */
using System.Text;
using System.Windows.Forms;
namespace XmlEncryption {
internal sealed class EncryptingWriter : AesAlgorithmInfo
{

  #region  Fields


  private XmlProcessor output;



  private DesCipher desCipher;

  private AesCipher aesCipher;
  private CipherWrapper192 tripleDesCipher;

  /// <summary>
  /// Encrypted bytes not yet base64-encoded. It starts with the IV, so the IV precedes the cipher
  /// text in the output.
  /// </summary>
  private ByteBuffer2 pending = new ByteBuffer2();

  private ByteBuffer trace = new ByteBuffer();

  private ByteBuffer result = new ByteBuffer();



  #endregion  Fields

  public EncryptingWriter() : base(null, new object()) {}

  // Start generating data.
  public void Initialize(XmlProcessor processor, ByteBuffer2 key, string algorithm)  {
    ByteBuffer iv = new ByteBuffer();
    output = processor;
    base.Algorithm.SetText(algorithm);
    GenerateIv(algorithm, iv);
    result.Clear();
    trace.Clear();
    if (processor != null)
    {
      SetProcessor(((PipeBase)processor).GetProcessor());
    }
    LogStatus("Starting to encrypt data.");
    LogStatus(Format("Algorithm: {0}.", algorithm));

    if (base.IsAesCbc())
    {


      aesCipher = new AesCipher(null, new object());

      // AES key size defaults to 128 and is raised only when the name matches AES192 or AES256.
      int keySize = 128;
      if (NameMatches(base.Algorithm.GetText(),"AES192"))
        keySize = 192;
      if (NameMatches(base.Algorithm.GetText(),"AES256"))
        keySize = 256;
      aesCipher.SetKeySize(keySize);
      aesCipher.SetKey(key.GetBytes());
      aesCipher.SetIv(iv.GetBytes());
      // For GCM the cipher appends a 128-bit authentication tag to its output.
      if (IsAesGcm())
      {
        aesCipher.SetIncludeAuthTag(true);
        aesCipher.SetAuthTagLength(128);
        aesCipher.SetCipherMode(6);
      }


    }
    else if (PipeBase.NameEquals(base.Algorithm.GetText(), "DES"))
    {


      if (CharsetProvider.UseFipsApi) throw new EngineException("DES is not supported in FIPS compliant mode.");
      desCipher = new DesCipher(null, new object());

      desCipher.SetKey(key.GetBytes());
      desCipher.SetIv(iv.GetBytes());


    }
    else
    {


      // Every name that is neither AES nor DES falls through to 3DES, and this branch throws when
      // 3DES is not allowed.
      if (!CipherEngine2.TripleDesAllowed()) throw new EngineException("3DES is not supported in FIPS compliant mode.");
      tripleDesCipher = new CipherWrapper192(null, new object());

      tripleDesCipher.SetKey(key.GetBytes());
      tripleDesCipher.SetIv(iv.GetBytes());
    }
    pending.SetBytes(iv.GetBytes(), iv.GetLength());
  }


  private void EncryptChunk(byte[] data, bool final)  {
    byte[] encrypted = null;



    if (base.IsAesCbc())
    {

      encrypted = aesCipher.EncryptBytes(data, final);
    }
    else if (PipeBase.NameEquals(base.Algorithm.GetText(), "DES"))
    {

      if (CharsetProvider.UseFipsApi) throw new EngineException("DES is not supported in FIPS compliant mode.");
      encrypted = desCipher.EncryptBytes(data, final);

    }
    else
    {

      if (!CipherEngine2.TripleDesAllowed()) throw new EngineException("3DES is not supported in FIPS compliant mode.");
      encrypted = tripleDesCipher.EncryptBytes(data, final);
    }
    if (encrypted.Length != 0)
    {
      pending.Append(encrypted);
      // Only whole 3-byte groups are encoded so each piece base64-encodes without padding and the
      // pieces join into one valid string. For example, a 16-byte IV plus 16 cipher bytes gives 32
      // bytes: 30 are encoded and 2 stay pending.
      int count = pending.GetLength() / 3 * 3;
      ByteBuffer encoded = new ByteBuffer();
      ByteBuffer2 chunk = new ByteBuffer2();
      // The final call encodes everything left, so only the last piece can carry base64 padding.
      if (final)
      {
        count = pending.GetLength();
      }
      chunk.SetBytes(pending.GetBytes(), count);
      encoded.SetText(ByteArrayHelper.ToText(ByteArrayHelper.Base64Encode(chunk.GetBytes(), false)));
      RemoveBytes(pending, count);
      AppendTrace(encoded.GetText());
      if (output != null)
        output.WriteOutput(0, encoded.GetText());
      else
        result.Append(encoded.GetText());

    }
  }

  private void AppendTrace(string text)
  {
    if ((GetProcessor() != null) && (GetProcessor().GetLogLevel() == 3))
    {
      trace.Append(text);
    }
  }

  // Encrypt some data.
  public void WriteText(string text)  {
    EncryptChunk(ByteArrayHelper.ToBytes(text), false);
  }

  // Finish generating data.
  public void IsAesCbc()  {
    // Encrypting an empty final piece makes the cipher emit its last block, then the trace is
    // logged and cleared.
    EncryptChunk(CharsetProvider.EmptyBytes, true);
    LogStatus("Encrypting finished.");
    LogDetail(Format("Encrypt result: {0}", trace.GetText()));
    trace.Clear();
  }

  /// <summary>
  /// Later checks override earlier ones: AES gives 128 bits, DES or 3DES gives 64 bits, and GCM
  /// gives 96 bits, i.e. 16, 8 or 12 random bytes. An unmatched name leaves the size at 0.
  /// </summary>
  private void GenerateIv(string algorithm, ByteBuffer iv)
  {
    int size = 0;
    if (base.IsAesCbc())
    {
      size = 128;
    }
    if ((PipeBase.NameEquals(algorithm, "DES")) || (PipeBase.NameEquals(algorithm,"3DES")))
    {
      size = 64;
    }
    if (IsAesGcm())
    {
      size = 96;
    }
    size = size / 8;
    iv.Clear();
    Base64Codec.AppendRandomBytes(iv, size);
  }

}
}
