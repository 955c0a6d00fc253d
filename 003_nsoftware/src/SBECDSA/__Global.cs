/*
 * Generates elliptic-curve key pairs from raw big-endian curve parameters, and converts private
 * keys to and from an ASN.1 structure holding the private scalar, a curve OID and the public
 * point. GenerateEx and DecodePrivateKey share a size-query pattern. When a caller buffer is too
 * small they write the needed sizes back and return false, so callers can call once to learn sizes
 * and again with big enough buffers. ExternalGenerateEx forwards to IntExternalGenerate, which
 * throws here, and ExternalGenerationSupported returns false. EncodePrivateKey and
 * DecodePrivateKey use the same pairs of integer curve IDs and OID constants.
 */
using System;
using SBECDSA;
using SBECMath;
using SBMath;
using SBConstants;
using SBBufferUtils;
using SBASN1;
using SBASN1Tree;
using SBBaseClasses;
using SBUtils;
namespace SBECDSA
{
  public partial class __Global
  {
    /// <summary>
    /// Picks a random scalar below N and multiplies the point (X, Y) by it on the curve given by A,
    /// B and P. It writes the scalar to D and the resulting coordinates to Qx and Qy. DSize, QxSize
    /// and QySize carry buffer capacities in and lengths out. FldType selects the prime-field or
    /// binary-field routine, and Fld is passed through to it.
    /// </summary>
    public static bool GenerateEx(byte[] A, byte[] B, byte [] X, byte [] Y, byte [] N, byte [] P, int FldType, int Fld, ref byte [] D, ref int DSize, ref byte [] Qx, ref int QxSize, ref byte [] Qy, ref int QySize)
    {
      SBMath.TLInt A1;
      SBMath.TLInt B1;
      SBMath.TLInt N1;
      SBMath.TLInt P1;
      SBMath.TLInt X1;
      SBMath.TLInt Y1;
      SBMath.TLInt Z1;
      SBMath.TLInt R;
      SBMath.TLInt D1;
      SBMath.TLInt K1;
      int KeyLen;
      int FieldLen;
      bool result = default(bool);
      // Lengths are byte counts of the significant bits, rounded up: an N of 256 bits gives
      // (256+7)>>3 = 32 bytes.
      KeyLen = (SBBufferUtils.__Global.BufferBitCount(N, 0, N != null ? N.Length : 0) + 7) >> 3;
      // For FldType 24577 the field length is P's own byte length. Otherwise one bit fewer than
      // P's bit length is counted, so a 169-bit P gives (169+6)>>3 = 21 bytes rather than 22.
      if (FldType == 24577)
        FieldLen = (SBBufferUtils.__Global.BufferBitCount(P, 0, P != null ? P.Length : 0) + 7) >> 3;
      else
        FieldLen = (SBBufferUtils.__Global.BufferBitCount(P, 0, P != null ? P.Length : 0) + 7 - 1) >> 3;
      // Size query: if any buffer is too small, the required lengths are written back and false is
      // returned without generating anything.
      if ((DSize < KeyLen) || (QxSize < FieldLen) || (QySize < FieldLen))
      {
        DSize = KeyLen;
        QxSize = FieldLen;
        QySize = FieldLen;
        return result;
      }
      // All ten big integers are created before the try, so the finally block can destroy each of
      // them however the body exits.
      SBMath.__Global.LCreate(out D1);
      SBMath.__Global.LCreate(out Z1);
      SBMath.__Global.LCreate(out A1);
      SBMath.__Global.LCreate(out B1);
      SBMath.__Global.LCreate(out R);
      SBMath.__Global.LCreate(out P1);
      SBMath.__Global.LCreate(out N1);
      SBMath.__Global.LCreate(out X1);
      SBMath.__Global.LCreate(out Y1);
      SBMath.__Global.LCreate(out K1);
      try
      {
        // R holds the order N. D1 and Z1 receive the base point coordinates, and A1 and B1 the
        // curve coefficients, each converted as a field element relative to P1.
        SBMath.__Global.PointerToLInt(ref P1, P, P != null ? P.Length : 0);
        SBMath.__Global.PointerToLInt(ref R, N, N != null ? N.Length : 0);
        SBECCommon.__Global.BufferToFieldElement(X, ref D1, P1);
        SBECCommon.__Global.BufferToFieldElement(Y, ref Z1, P1);
        SBECCommon.__Global.BufferToFieldElement(A, ref A1, P1);
        SBECCommon.__Global.BufferToFieldElement(B, ref B1, P1);
        // Draws a random integer as long as R and reduces it modulo R, repeating while the result
        // is zero, so N1 ends in the range 1 to N-1.
        do
        {
          SBMath.__Global.LGenerate(ref K1, SBMath.__Global.LLength(R));
          SBMath.__Global.LModEx(K1, R, ref N1);
        }
        while (!(!SBMath.__Global.LNull(N1)));
        // Multiplies the point (D1, Z1) by N1, leaving the product in X1, Y1. Any FldType other
        // than the two handled values raises EElECError with SUnsupportedField.
        if (FldType == 24577)
          SBECMath.__Global.ECPFpExpJA(D1, Z1, P1, A1, N1, ref X1, ref Y1, Fld);
        else if (FldType == 24578)
          SBECMath.__Global.ECPF2mPExpLDA(D1, Z1, A1, B1, P1, N1, ref X1, ref Y1, Fld);
        else
          throw new SBECMath.EElECError(SUnsupportedField);
        // The scalar N1, not D1, becomes the private value D, and X1, Y1 become the public
        // coordinates.
        SBMath.__Global.LIntToPointerTrunc(N1, ref D, ref DSize);
        SBMath.__Global.LIntToPointerTrunc(X1, ref Qx, ref QxSize);
        SBMath.__Global.LIntToPointerTrunc(Y1, ref Qy, ref QySize);
        result = true;
      }
      finally
      {
        // Also runs when the field type is rejected, so the exception path releases the same big
        // integers.
        SBMath.__Global.LDestroy(ref D1);
        SBMath.__Global.LDestroy(ref Z1);
        SBMath.__Global.LDestroy(ref A1);
        SBMath.__Global.LDestroy(ref B1);
        SBMath.__Global.LDestroy(ref R);
        SBMath.__Global.LDestroy(ref P1);
        SBMath.__Global.LDestroy(ref N1);
        SBMath.__Global.LDestroy(ref X1);
        SBMath.__Global.LDestroy(ref Y1);
        SBMath.__Global.LDestroy(ref K1);
      }
      return result;
    }

    /// <summary>
    /// Takes the same inputs and follows the same size-query rule as GenerateEx, plus a curve ID
    /// and OID, but delegates generation to IntExternalGenerate working on copies of the parameter
    /// arrays. Exceptions go to DefaultExceptionHandler: when it returns true the exception is
    /// rethrown, otherwise false is returned.
    /// </summary>
    public static bool ExternalGenerateEx(byte[] A, byte[] B, byte [] X, byte [] Y, byte [] N, byte [] P, int CurveID, byte [] CurveOID, int FldType, int Fld, ref byte [] D, ref int DSize, ref byte [] Qx, ref int QxSize, ref byte [] Qy, ref int QySize)
    {
      int KeyLen;
      int FieldLen;
      byte[] A_Buf;
      byte[] B_Buf;
      byte[] XBuf;
      byte[] YBuf;
      byte[] NBuf;
      byte[] PBuf;
      byte[] OutD = null;
      byte[] OutQx = null;
      byte[] OutQy = null;
      bool result = default(bool);
      // Uses the same length rules as GenerateEx, so both entry points report identical required
      // sizes.
      KeyLen = (SBBufferUtils.__Global.BufferBitCount(N, 0, N != null ? N.Length : 0) + 7) >> 3;
      if (FldType == 24577)
        FieldLen = (SBBufferUtils.__Global.BufferBitCount(P, 0, P != null ? P.Length : 0) + 7) >> 3;
      else
        FieldLen = (SBBufferUtils.__Global.BufferBitCount(P, 0, P != null ? P.Length : 0) + 7 - 1) >> 3;
      if ((DSize < KeyLen) || (QxSize < FieldLen) || (QySize < FieldLen))
      {
        DSize = KeyLen;
        QxSize = FieldLen;
        QySize = FieldLen;
        return result;
      }
      try
      {
        // The copies and all three outputs are released in the inner finally whether or not the
        // call succeeds.
        A_Buf = SBBufferUtils.__Global.CloneArray(A);
        B_Buf = SBBufferUtils.__Global.CloneArray(B);
        XBuf = SBBufferUtils.__Global.CloneArray(X);
        YBuf = SBBufferUtils.__Global.CloneArray(Y);
        NBuf = SBBufferUtils.__Global.CloneArray(N);
        PBuf = SBBufferUtils.__Global.CloneArray(P);
        try {
        IntExternalGenerate(A_Buf, B_Buf, XBuf, YBuf, NBuf, PBuf, CurveID, CurveOID, FldType, Fld, out OutD, out OutQx, out OutQy);
        // On success the sizes are set to the returned lengths and the outputs are copied into the
        // caller's arrays before the temporaries are released.
        DSize = OutD != null ? OutD.Length : 0;
        QxSize = OutQx != null ? OutQx.Length : 0;
        QySize = OutQy != null ? OutQy.Length : 0;
        SBBufferUtils.__Global.CopyOrCloneArray(OutD, 0, OutD != null ? OutD.Length : 0, ref D);
        SBBufferUtils.__Global.CopyOrCloneArray(OutQx, 0, OutQx != null ? OutQx.Length : 0, ref Qx);
        SBBufferUtils.__Global.CopyOrCloneArray(OutQy, 0, OutQy != null ? OutQy.Length : 0, ref Qy);
        result = true;
        }
        finally {
          SBUtils.__Global.ReleaseArrays(ref A_Buf, ref B_Buf, ref XBuf, ref YBuf, ref NBuf, ref PBuf, ref OutD, ref OutQx, ref OutQy);
        }
      }
      catch (Exception E)
      {
        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
          throw;
        result = false;
      }
      return result;
    }

    /// <summary>
    /// Builds a SEQUENCE holding four parts: INTEGER 1, an OCTET STRING holding D, a tag-160 field
    /// wrapping the curve OID, and a tag-161 field wrapping a BIT STRING of the public point. It
    /// then returns the result of SaveToBuffer into OutBuffer and OutSize.
    /// </summary>
    public static bool EncodePrivateKey(byte [] D, byte [] Qx, byte [] Qy, int Curve, ref byte [] OutBuffer, ref int OutSize)
    {
      SBASN1Tree.TElASN1ConstrainedTag Seq;
      SBASN1Tree.TElASN1ConstrainedTag SubSeq;
      SBASN1Tree.TElASN1SimpleTag Num;
      byte[] Key;
      Key = null;
      // Seq is freed and the scratch Key array released in finally, including when building or
      // serialization throws.
      Seq = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
      try
      {
        Seq.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
        Num = SBASN1Tree.TElASN1CustomTag.op_Implicit(Seq.GetField(Seq.AddField(false)));
        Num.TagId = SBASN1Tree.__Global.SB_ASN1_INTEGER;
        Num.Content = SBBufferUtils.__Global.GetByteArrayFromByte(1);
        Num = SBASN1Tree.TElASN1CustomTag.op_Implicit(Seq.GetField(Seq.AddField(false)));
        Num.TagId = SBASN1Tree.__Global.SB_ASN1_OCTETSTRING;
        // Key is reused below for the point bytes, so the tag is given a clone of it rather than
        // Key itself.
        SBUtils.__Global.SetLength(ref Key, D != null ? D.Length : 0);
        SBBufferUtils.__Global.SBMove(D, 0, Key, 0, D != null ? D.Length : 0);
        Num.Content = SBBufferUtils.__Global.CloneArray(Key);
        // The tag-160 field holds one child with tag 6, whose content is the curve OID chosen
        // below.
        SubSeq = SBASN1Tree.TElASN1CustomTag.op_Implicit(Seq.GetField(Seq.AddField(true)));
        SubSeq.TagId = 160;
        Num = SBASN1Tree.TElASN1CustomTag.op_Implicit(SubSeq.GetField(SubSeq.AddField(false)));
        Num.TagId = 6;
        // Each listed curve ID maps to one OID constant, and DecodePrivateKey matches the same
        // pairs in reverse.
        switch (Curve) 
        {
          case 25097 :
            Num.Content = SBBufferUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_EC_SECP192R1);
          break;
          case 25099 :
            Num.Content = SBBufferUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_EC_SECP224R1);
          break;
          case 25108 :
            Num.Content = SBBufferUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_EC_SECT163K1);
          break;
          case 25113 :
            Num.Content = SBBufferUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_EC_SECT233K1);
          break;
          case 25114 :
            Num.Content = SBBufferUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_EC_SECT233R1);
          break;
          case 25116 :
            Num.Content = SBBufferUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_EC_SECT283K1);
          break;
          case 25101 :
            Num.Content = SBBufferUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_EC_SECP256R1);
          break;
          case 25119 :
            Num.Content = SBBufferUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_EC_SECT409R1);
          break;
          case 25118 :
            Num.Content = SBBufferUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_EC_SECT409K1);
          break;
          case 25102 :
            Num.Content = SBBufferUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_EC_SECP384R1);
          break;
          case 25103 :
            Num.Content = SBBufferUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_EC_SECP521R1);
          break;
          case 25120 :
            Num.Content = SBBufferUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_EC_SECT571K1);
          break;
          case 25167 :
            Num.Content = SBBufferUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_EC_CURVE25519);
          break;
        }
        SubSeq = SBASN1Tree.TElASN1CustomTag.op_Implicit(Seq.GetField(Seq.AddField(true)));
        SubSeq.TagId = 161;
        Num = SBASN1Tree.TElASN1CustomTag.op_Implicit(SubSeq.GetField(SubSeq.AddField(false)));
        // Point layout is a 0 byte, a 4 byte, then Qx, then Qy, so 32-byte coordinates give 66
        // bytes. DecodePrivateKey strips the leading 0, requires the 4 and splits the rest in
        // half.
        SBUtils.__Global.SetLength(ref Key, (Qx != null ? Qx.Length : 0) + (Qy != null ? Qy.Length : 0) + 2);
        Key[0] = 0;
        Key[1] = 4;
        SBBufferUtils.__Global.SBMove(Qx, 0, Key, 2, Qx != null ? Qx.Length : 0);
        SBBufferUtils.__Global.SBMove(Qy, 0, Key, 2 + (Qx != null ? Qx.Length : 0), Qy != null ? Qy.Length : 0);
        Num.TagId = SBASN1Tree.__Global.SB_ASN1_BITSTRING;
        Num.Content = SBBufferUtils.__Global.CloneArray(Key);
        return Seq.SaveToBuffer(ref OutBuffer, ref OutSize);
      }
      finally
      {
        object SeqObj = Seq;
        SBUtils.__Global.FreeAndNil(ref SeqObj);
        SBUtils.__Global.ReleaseArray(ref Key);
      }
    }

    /// <summary>
    /// Parses a buffer in the layout EncodePrivateKey writes and copies D, Qx and Qy into the
    /// caller's buffers. On success Curve is set to the matched ID or -1. Sizes are always
    /// overwritten with the lengths found, and the result is false with nothing copied when any
    /// buffer is too small. A malformed structure throws EElBasicCryptoError.
    /// </summary>
    public static bool DecodePrivateKey(byte [] Buffer, ref byte [] D, ref int DSize, ref byte [] Qx, ref int QxSize, ref byte [] Qy, ref int QySize, ref int Curve)
    {
      SBASN1Tree.TElASN1ConstrainedTag Tag;
      SBASN1Tree.TElASN1ConstrainedTag SubTag;
      SBASN1Tree.TElASN1ConstrainedTag Tmp_QTag;
      SBASN1Tree.TElASN1ConstrainedTag Tmp_CurveTag;
      int JDx;
      int KeyLen;
      int CurveLen;
      int CompPosDx;
      int DPosDx;
      int DLen;
      byte[] DContent;
      byte[] CurveTag;
      bool result = default(bool);
      Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
      try
      {
        // Requires a loadable buffer whose first element is a constructed SEQUENCE starting with
        // an INTEGER and an OCTET STRING. The integer's value is not checked.
        if (!Tag.LoadFromBuffer(Buffer))
          throw new SBBaseClasses.EElBasicCryptoError("");
        if ((Tag.Count < 1) || (Tag.GetField(0).TagId != SBASN1Tree.__Global.SB_ASN1_SEQUENCE) || (Tag.GetField(0).IsConstrained == false))
          throw new SBBaseClasses.EElBasicCryptoError("");
        SubTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(0));
        if ((SubTag.CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true) == false) || (SubTag.Count < 2) || (SubTag.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_INTEGER, false) == false) || (SubTag.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_OCTETSTRING, false) == false))
          throw new SBBaseClasses.EElBasicCryptoError("");
        KeyLen = 0;
        CurveLen = 0;
        CompPosDx = 0;
        Tmp_QTag = null;
        Tmp_CurveTag = null;
        // Optional fields after the first two are scanned in any order, and if a tag repeats, the
        // later one wins.
        if (SubTag.Count > 2)
        for (JDx = 2; (JDx <= SubTag.Count - 1); JDx++)
        {
          if (SubTag.GetField(JDx).CheckType(161, true) == true)
          {
            Tmp_QTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(SubTag.GetField(JDx));
            if (Tmp_QTag.Count > 0)
            {
              KeyLen = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tmp_QTag.GetField(0)).Content != null ? SBASN1Tree.TElASN1CustomTag.op_Implicit(Tmp_QTag.GetField(0)).Content.Length : 0;
              // Content 00 04 followed by two 32-byte coordinates (66 bytes) gives KeyLen 65 after
              // stripping the zero, then (65-1)>>1 = 32, with CompPosDx 2 pointing at X. Without
              // the 4 byte, KeyLen becomes 0 and no point is returned.
              if ((KeyLen > 0) && (SBASN1Tree.TElASN1CustomTag.op_Implicit(Tmp_QTag.GetField(0)).Content[0] == 0))
              {
                CompPosDx = 1;
                KeyLen = KeyLen - 1;
              }
              else
                CompPosDx = 0;
              if ((KeyLen > 0) && (SBASN1Tree.TElASN1CustomTag.op_Implicit(Tmp_QTag.GetField(0)).Content[CompPosDx] == 4))
              {
                KeyLen = (KeyLen - 1) >> 1;
                CompPosDx = CompPosDx + 1;
              }
              else
                KeyLen = 0;
            }
          }
          // Only the length of the first child's content is recorded here. The OID bytes are
          // compared after the size checks.
          if (SubTag.GetField(JDx).CheckType(160, true) == true)
          {
            Tmp_CurveTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(SubTag.GetField(JDx));
            if (Tmp_CurveTag.Count > 0)
              CurveLen = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tmp_CurveTag.GetField(0)).Content != null ? SBASN1Tree.TElASN1CustomTag.op_Implicit(Tmp_CurveTag.GetField(0)).Content.Length : 0;
            else
              CurveLen = 0;
          }
        }
        DContent = SBASN1Tree.TElASN1CustomTag.op_Implicit(SubTag.GetField(1)).Content;
        DLen = DContent != null ? DContent.Length : 0;
        // A leading zero on D is skipped, so a 33-byte content starting with 0 yields DLen 32 read
        // from offset 1.
        if ((DLen > 0) && (DContent[0] == 0))
        {
          DPosDx = 1;
          DLen = DLen - 1;
        }
        else
          DPosDx = 0;
        // Capacities are tested against the lengths found, and the sizes are then overwritten
        // regardless, so a false result still tells the caller what to allocate.
        bool check = DSize >= DLen;
        if (check)
        {
          check = (QxSize >= KeyLen) && (QySize >= KeyLen);
        }
        result = check;
        DSize = DLen;
        QxSize = KeyLen;
        QySize = KeyLen;
        if (result)
        {
          SBBufferUtils.__Global.SBMove(SBASN1Tree.TElASN1CustomTag.op_Implicit(SubTag.GetField(1)).Content, DPosDx, D, 0, DSize);
          // When no usable point was found, KeyLen is 0, so Qx and Qy are left untouched and
          // Tmp_QTag is not dereferenced.
          if (QxSize > 0)
          {
            SBBufferUtils.__Global.SBMove(SBASN1Tree.TElASN1CustomTag.op_Implicit(Tmp_QTag.GetField(0)).Content, CompPosDx, Qx, 0, QxSize);
            SBBufferUtils.__Global.SBMove(SBASN1Tree.TElASN1CustomTag.op_Implicit(Tmp_QTag.GetField(0)).Content, CompPosDx + QxSize, Qy, 0, QySize);
          }
          // Curve stays -1 when there was no tag-160 field or its OID matches none of the listed
          // constants.
          Curve = -1;
          if (CurveLen > 0)
          {
            CurveTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tmp_CurveTag.GetField(0)).Content;
            if (SBBufferUtils.__Global.CompareContent(CurveTag, SBConstants.__Global.SB_OID_EC_SECP192R1))
              Curve = 25097;
            else if (SBBufferUtils.__Global.CompareContent(CurveTag, SBConstants.__Global.SB_OID_EC_SECP256R1))
              Curve = 25101;
            else if (SBBufferUtils.__Global.CompareContent(CurveTag, SBConstants.__Global.SB_OID_EC_SECT163K1))
              Curve = 25108;
            else if (SBBufferUtils.__Global.CompareContent(CurveTag, SBConstants.__Global.SB_OID_EC_SECP224R1))
              Curve = 25099;
            else if (SBBufferUtils.__Global.CompareContent(CurveTag, SBConstants.__Global.SB_OID_EC_SECT233K1))
              Curve = 25113;
            else if (SBBufferUtils.__Global.CompareContent(CurveTag, SBConstants.__Global.SB_OID_EC_SECT233R1))
              Curve = 25114;
            else if (SBBufferUtils.__Global.CompareContent(CurveTag, SBConstants.__Global.SB_OID_EC_SECT283K1))
              Curve = 25116;
            else if (SBBufferUtils.__Global.CompareContent(CurveTag, SBConstants.__Global.SB_OID_EC_SECP384R1))
              Curve = 25102;
            else if (SBBufferUtils.__Global.CompareContent(CurveTag, SBConstants.__Global.SB_OID_EC_SECT409K1))
              Curve = 25118;
            else if (SBBufferUtils.__Global.CompareContent(CurveTag, SBConstants.__Global.SB_OID_EC_SECT409R1))
              Curve = 25119;
            else if (SBBufferUtils.__Global.CompareContent(CurveTag, SBConstants.__Global.SB_OID_EC_SECP521R1))
              Curve = 25103;
            else if (SBBufferUtils.__Global.CompareContent(CurveTag, SBConstants.__Global.SB_OID_EC_SECT571K1))
              Curve = 25120;
            else if (SBBufferUtils.__Global.CompareContent(CurveTag, SBConstants.__Global.SB_OID_EC_CURVE25519))
              Curve = 25167;
          }
        }
      }
      finally
      {
        object TagObj = Tag;
        SBUtils.__Global.FreeAndNil(ref TagObj);
      }
      return result;
    }

    /// <summary>
    /// Returns false unconditionally. IntExternalGenerate throws EElNotImplementedError, so
    /// ExternalGenerateEx cannot produce keys here.
    /// </summary>
    public static bool ExternalGenerationSupported()
    {
      bool result = default(bool);
      result = false;
      return result;
    }

    public const string SInvalidECParameter = "Invalid EC parameter";
    public const string SUnsupportedField = "Unsupported field";
    /// <summary>
    /// Throws EElNotImplementedError on every call, so its out parameters are never assigned.
    /// </summary>
    internal static void IntExternalGenerate(byte [] A, byte [] B, byte [] X, byte [] Y, byte [] N, byte [] P, int CurveID, byte [] CurveOID, int FldType, int Fld, out byte [] D, out byte [] Qx, out byte [] Qy)
    {
      throw new SBBaseClasses.EElNotImplementedError("Method not implemented for the active platform: SBECDSA.IntExternalGenerate()");
    }
  }
}
