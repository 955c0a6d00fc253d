/*
 * Holds the four ElGamal numbers P, G, Y and X as byte buffers and converts them to and from PEM
 * text and a KeyParameterSet. Setters go through ConvertForWriting, which clears a field on null
 * or empty input and range-checks slices; getters return the buffer bytes. Export writes P, G, Y
 * and, for private keys, X in that order before PEM encoding. Import reads them back in the same
 * order, so the two must stay in step. Two extra buffers keep the most recently exported public
 * and private text.
 */
using System;
using System.Text;

namespace XmlEncryption {
/// <summary>
/// Container for ElGamal key parameters.
/// </summary>
internal class ElGamalKeyParameters : KeyContainerBase
{
   private ByteBuffer3 prime = new ByteBuffer3();
   private ByteBuffer3 generator = new ByteBuffer3();
   private ByteBuffer3 publicValue = new ByteBuffer3();
   private ByteBuffer3 privateValue = new ByteBuffer3();
   /// <summary>
   /// Scratch buffers that hold the text produced by the last export; ResetFields and Clone handle
   /// them like the key fields.
   /// </summary>
   private ByteBuffer3 publicText = new ByteBuffer3();
   private ByteBuffer3 privateText = new ByteBuffer3();

   public ElGamalKeyParameters() : base()
   {}
   
   
   /// <summary>
   /// These constructors store the arrays with SetBytes directly, so they skip the null and range
   /// handling of ConvertForWriting.
   /// </summary>
   public ElGamalKeyParameters(byte[] p, byte[] g, byte[] y)
   {
      ResetFields();
      this.prime.SetBytes(p);
      this.generator.SetBytes(g);
      this.publicValue.SetBytes(y);
   }
   
   public ElGamalKeyParameters(byte[] p, byte[] g, byte[] y, byte[] x)
   {
      ResetFields();
      this.prime.SetBytes(p);
      this.generator.SetBytes(g);
      this.publicValue.SetBytes(y);
      this.privateValue.SetBytes(x);
   }
   
   public byte[] GetGenerator()
   {
      return ConvertForReading(this.generator);
   }
   
   public void SetGenerator(byte[] newValue)
   {
      ConvertForWriting(this.generator, newValue, 0, newValue == null? 0:newValue.Length);
   }
   
   public void SetGeneratorRange(byte[] buffer, int offset, int count)
   {
      ConvertForWriting(this.generator, buffer, offset, count);
   }
   
   /// <summary>
   /// The P value.
   /// </summary>
   public byte[] GetPrime()
   {
      return ConvertForReading(prime);
   }

   /// <summary>
   /// The P value.
   /// </summary>
   public void SetPrime(byte[] newValue)
   {
      ConvertForWriting(prime, newValue, 0, newValue == null? 0:newValue.Length);
   }
   
   /// <summary>
   /// The P value.
   /// </summary>
   public void SetPrimeRange(byte[] buffer, int offset, int count)
   {
      ConvertForWriting(prime, buffer, offset, count);
   }

   /// <summary>
   /// The X value.
   /// </summary>
   public byte[] GetPrivateValue()
   {
      return ConvertForReading(privateValue);
   }
   
   /// <summary>
   /// The X value.
   /// </summary>
   public void SetPrivateValue(byte[] newValue)
   {
      ConvertForWriting(privateValue, newValue, 0, newValue == null? 0:newValue.Length);
   }
   
   /// <summary>
   /// The X value.
   /// </summary>
   public void SetPrivateValueRange(byte[] buffer, int offset, int count)
   {
      ConvertForWriting(privateValue, buffer, offset, count);
   }

   public byte[] GetPublicValue()
   {
      return ConvertForReading(publicValue);
   }

   public void SetPublicValue(byte[] newValue)
   {
      ConvertForWriting(publicValue, newValue, 0, newValue == null? 0:newValue.Length);
   }
   
   public void SetPublicValueRange(byte[] buffer, int offset, int count)
   {
      ConvertForWriting(publicValue, buffer, offset, count);
   }
   
   public String ExportPublicKey()
   {
      // With all four fields empty there is nothing to export, so an empty string comes back
      // instead of a PEM block.
      if(IsEmpty())
      {
         return "";
      }
      publicText.Reset();
      Export(false, publicText);
      return publicText.GetText();
   }
   
   public void ImportPublicKey(String newValue)
   {
      // Null or empty text is ignored and leaves the current fields as they are.
      if(newValue == null || !(newValue.Length > 0))
      {
         return;
      }

      // The header check runs before any decoding, so text with the wrong prefix throws error 122
      // without touching the fields.
      ValidateHeader(newValue, false);
      Import(newValue, false);
   }
   
   public String ExportPrivateKey()
   {
      // A key without X yields an empty string, because the private form always includes X.
      if(this.IsPublicOnly())
      {
         return "";
      }
      privateText.Reset();
      Export(true, privateText);
      return privateText.GetText();
   }
   
   public void ImportPrivateKey(String newValue)
   {
      if(newValue == null || !(newValue.Length > 0))
      {
         return;
      }

      ValidateHeader(newValue, true);
      Import(newValue, true);
   }

   /// <summary>
   /// Each value goes through its setter, so a null array in the blob clears that field rather than
   /// keeping the old value.
   /// </summary>
   public void LoadFromParameters(KeyParameterSet blob)
   {
      SetPrime(blob.P);
      SetGenerator(blob.G);
      SetPublicValue(blob.Y);
      SetPrivateValue(blob.X);
   }

   public int SaveToParameters(KeyParameterSet blob)
   {
      blob.P = GetPrime();
      blob.G = GetGenerator();
      blob.Y = GetPublicValue();
      blob.X = GetPrivateValue();
      return 0;
   }
   
   /// <summary>
   /// Sets the object state to its default when newly instantiated.
   /// </summary>
   public void ResetFields()
   {
      prime.Reset();
      generator.Reset();
      publicValue.Reset();
      privateValue.Reset();
      publicText.Reset();
      privateText.Reset();
   }
   
   /// <summary>
   /// Whether the object has no values.
   /// </summary>
   public bool IsEmpty()
   {
      // The key counts as empty only when all four numeric fields have length zero; the export
      // text buffers are not considered.
      if(prime.GetLength() <= 0 && publicValue.GetLength() <= 0 && generator.GetLength() <= 0 && privateValue.GetLength() <= 0)
      {
         return true;
      }
      return false;
   }
   
   public bool IsPublicOnly()
   {
      // A key with P, G and Y but no X counts as public only, as does a fully empty key.
      if(this.IsEmpty() || privateValue.GetLength() <= 0)
      {
         return true;
      }
      return false;
   }
   
   public override object Clone()
   {
      // The clone receives its own copies of the byte buffers.
      ElGamalKeyParameters copy = (ElGamalKeyParameters)MemberwiseClone();
      // MemberwiseClone shares the buffer objects, so each one is replaced with a fresh copy.
      // Otherwise, changing the clone would change the original.
      copy.prime = CopyBuffer(prime);
      copy.generator = CopyBuffer(generator);
      copy.publicValue = CopyBuffer(publicValue);
      copy.privateValue = CopyBuffer(privateValue);
      copy.publicText = CopyBuffer(publicText);
      copy.privateText = CopyBuffer(privateText);
      return copy;
   }
   
   private static ByteBuffer3 CopyBuffer(ByteBuffer3 src)
   {
      ByteBuffer3 copy = new ByteBuffer3();
      if(src.GetLength() > 0)
      {
         // Only the first GetLength() bytes are copied; an empty source gives an empty new buffer.
         copy.SetBytes(StringUtils.ExtractBytes(src.GetBytes(), 0, src.GetLength()));
      }
      return copy;
   }
   
   private byte[] ConvertForReading(ByteBuffer3 iBuf)
   {
      return iBuf.GetBytes();
   }
   
   private void ConvertForWriting(ByteBuffer3 iBuf, byte[] iSrc, int iOffset, int iLength)
   {
      // A null source, or a count of zero or less, clears the field instead of storing an empty
      // array.
      if(iSrc == null || !(iLength > 0))
      {
         iBuf.Reset();
         return;
      }
      
      // Example: a 10-byte array with offset 4 and count 8 needs 12 bytes, so error 105 is thrown.
      if(iOffset + iLength > iSrc.Length)
      {
         throw new ArchiveException(105, "ElGamal key parameters incorrect.");
      }
      
      iBuf.SetBytes(StringUtils.ExtractBytes(iSrc, iOffset, iLength));
   }
   
   private void Export(bool priv, ByteBuffer3 listBuf)
   {
      ByteBuffer3 seg = new ByteBuffer3();
      BufferCipher.AppendField(seg, prime);
      BufferCipher.AppendField(seg, this.generator);
      BufferCipher.AppendField(seg, this.publicValue);
      if(priv)
      {
         // X is appended last, so a public export is the private layout without its final field.
         BufferCipher.AppendField(seg, this.privateValue);
      }

      listBuf.Reset();
      BufferCipher.EncodePem(seg.GetBytes(), seg.GetLength(), (priv ? "ELGAMAL PRIVATE KEY" : "ELGAMAL PUBLIC KEY"), listBuf);
   }
   
   private void Import(String iBuf, bool priv)
   {
      ByteBuffer3 listBuf = new ByteBuffer3();
      BufferCipher.DecodePem(iBuf, priv ? "ELGAMAL PRIVATE KEY" : "ELGAMAL PUBLIC KEY", listBuf);
      // If decoding yields no bytes, no field is read and all fields keep their previous values.
      if(listBuf.GetLength() > 0)
      {
         BufferCipher.ReadField(listBuf, this.prime);
         BufferCipher.ReadField(listBuf, this.generator);
         BufferCipher.ReadField(listBuf, this.publicValue);
         // On a public import X is not read, so any private value already held stays in place.
         if(priv)
         {
            BufferCipher.ReadField(listBuf, this.privateValue);
         }
      }
   }
   
   private void ValidateHeader(String value, bool priv)
   {
      String s;
      ByteBuffer3 chk = new ByteBuffer3();
      chk.SetText(value);
      chk.Trim();
      // The public prefix is shorter, and a private key header also matches it; the private check
      // needs the longer prefix.
      if(priv)
      {
         s = "-----BEGIN ELGAMAL PRIVATE";
      }
      else
         s = "-----BEGIN ELGAMAL";
      if(!chk.StartsWith(s))
      {
         throw new ArchiveException(122, "The specified key is invalid.");
      }
   }
}
}
