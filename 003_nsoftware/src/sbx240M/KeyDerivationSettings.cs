/*
 * Holds the key-derivation algorithm of a container entry: the algorithm OID and its raw
 * parameters and, for PBKDF2, the salt, iteration count, optional key length and PRF parsed from
 * those parameters. J reads an AlgorithmIdentifier and, for PBKDF2, parses its parameters with
 * G(byte[]). q writes the identifier back, first re-encoding the PBKDF2 fields with G(). k()
 * resets every field.
 */
using System;
using System.Security.Cryptography;

namespace sbx240M
{
  internal sealed class KeyDerivationSettings
  {
    /// <summary>
    /// Algorithm OID from J; q compares it with the PBKDF2 OID to decide whether u is re-encoded.
    /// </summary>
    protected internal byte[] M;

    /// <summary>
    /// Raw parameter bytes of that identifier; for PBKDF2 they are replaced by G()'s output on
    /// save.
    /// </summary>
    protected internal byte[] u;

    protected internal byte[] d;

    protected internal int Q;

    /// <summary>
    /// Optional integer after the count; unchanged when absent, and not written by G().
    /// </summary>
    protected internal int gjq;

    /// <summary>
    /// Algorithm code of the PRF; the HMAC-SHA1 code when the parameters end after the count or the
    /// optional integer.
    /// </summary>
    protected internal int gjr;

    /// <summary>
    /// Parses DER PBKDF2 parameters: SEQUENCE { OCTET STRING salt, INTEGER count, optional INTEGER,
    /// optional PRF AlgorithmIdentifier }. A load failure, a missing mandatory field or a leftover
    /// field throws 88138.
    /// </summary>
    protected internal void G(byte[] data)
    {
      byte[] oid = null;
      byte[] parameters = null;
      SBASN1Tree.TElASN1ConstrainedTag root = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
      try
      {
        if (!root.LoadFromBuffer(data, 0, data?.Length ?? 0))
        {
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
        }
        if (root.Count != 1 || !root.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_SEQUENCE, true))
        {
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
        }
        SBASN1Tree.TElASN1ConstrainedTag sequence = SBASN1Tree.TElASN1CustomTag.op_Implicit(root.GetField(0));
        // index walks the fields in order, and optional fields advance it only when present.
        int index = 0;
        if (index >= sequence.Count || !sequence.GetField(index).CheckType(SBASN1.__Global.SB_ASN1_OCTETSTRING, false))
        {
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
        }
        d = SBASN1Tree.TElASN1CustomTag.op_Implicit(sequence.GetField(index)).Content;
        ++index;
        if (index >= sequence.Count || !sequence.GetField(index).CheckType(SBASN1.__Global.SB_ASN1_INTEGER, false))
        {
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
        }
        Q = SBASN1Tree.__Global.ASN1ReadInteger(SBASN1Tree.TElASN1CustomTag.op_Implicit(sequence.GetField(index)));
        ++index;
        if (index < sequence.Count && sequence.GetField(index).CheckType(SBASN1.__Global.SB_ASN1_INTEGER, false))
        {
          gjq = SBASN1Tree.__Global.ASN1ReadInteger(SBASN1Tree.TElASN1CustomTag.op_Implicit(sequence.GetField(index)));
          ++index;
        }
        // A field of any other type is not consumed here, and the trailing-field check treats it
        // as an error.
        if (index < sequence.Count && sequence.GetField(index).CheckType(SBASN1.__Global.SB_ASN1_SEQUENCE, true))
        {
          if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(sequence.GetField(index), ref oid, ref parameters, false) != 0)
          {
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
          }
          ++index;
        }
        else if (index >= sequence.Count)
        {
          oid = (byte[]) SBConstants.__Global.SB_OID_RSA_HMACSHA1;
          parameters = SBUtils.__Global.BytesOfString("\u0005\0");
        }
        gjr = SBConstants.__Global.GetAlgorithmByOID(oid, false);
        int hashAlgorithm = SBConstants.__Global.GetHashAlgorithmByHMACAlgorithm(gjr);
        // Every field must have been consumed; e.g. salt, count, integer, PRF and one extra field
        // leaves index 4 below Count 5, which throws.
        if (index < sequence.Count)
        {
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
        }
      }
      finally
      {
        // Runs even when parsing throws; oid and parameters are temporaries whose value survives
        // only as gjr.
        object obj = root;
        SBUtils.__Global.FreeAndNil(ref obj);
        root = (SBASN1Tree.TElASN1ConstrainedTag) obj;
        SBUtils.__Global.ReleaseArrays(ref oid, ref parameters);
      }
    }

    /// <summary>
    /// Encodes salt, count and PRF as DER PBKDF2 parameters, and the PRF identifier is given empty
    /// parameters.
    /// </summary>
    protected internal byte[] G()
    {
      SBASN1Tree.TElASN1ConstrainedTag root = new SBASN1Tree.TElASN1ConstrainedTag();
      SBASN1Tree.TElASN1SimpleTag field;
      SBASN1Tree.TElASN1ConstrainedTag algorithm;
      byte[] oid;
      int size;
      byte[] buffer = null;
      try
      {
        root.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
        field = SBASN1Tree.TElASN1CustomTag.op_Implicit(root.GetField(root.AddField(false)));
        field.TagId = SBASN1.__Global.SB_ASN1_OCTETSTRING;
        field.Content = d;
        field = SBASN1Tree.TElASN1CustomTag.op_Implicit(root.GetField(root.AddField(false)));
        field.TagId = SBASN1.__Global.SB_ASN1_INTEGER;
        SBASN1Tree.__Global.ASN1WriteInteger(field, Q);
        algorithm = SBASN1Tree.TElASN1CustomTag.op_Implicit(root.GetField(root.AddField(true)));
        algorithm.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
        oid = SBConstants.__Global.GetOIDByAlgorithm(gjr);
        SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(algorithm, oid, SBUtils.__Global.EmptyArray(), 0, true);
        // The first SaveToBuffer call with size 0 reports the needed length; the buffer is then
        // sized, written at offset 0 and trimmed to the bytes produced.
        size = 0;
        root.SaveToBuffer(ref buffer, ref size);
        SBUtils.__Global.SetLength(ref buffer, size);
        root.SaveToBuffer(ref buffer, 0, ref size);
        SBUtils.__Global.SetLength(ref buffer, size);
      }
      finally
      {
        object obj = root;
        SBUtils.__Global.FreeAndNil(ref obj);
        root = (SBASN1Tree.TElASN1ConstrainedTag) obj;
      }
      return buffer;
    }

    public KeyDerivationSettings()
    {
      KeyDerivationSettings self = this;
      self.k();
    }

    public void k()
    {
      M = SBUtils.__Global.EmptyArray();
      u = SBUtils.__Global.EmptyArray();
      d = SBUtils.__Global.EmptyArray();
      Q = 0;
      gjq = 0;
      gjr = 32767;
    }

    /// <summary>
    /// The arrays are shared with source, not cloned, so changing their contents affects both
    /// instances.
    /// </summary>
    public void k(KeyDerivationSettings source)
    {
      M = source.M;
      u = source.u;
      d = source.d;
      Q = source.Q;
      gjq = source.gjq;
      gjr = source.gjr;
    }

    /// <summary>
    /// Resets first, so the PBKDF2 fields stay empty or zero for other algorithms; a bad identifier
    /// throws 88125, bad PBKDF2 parameters 88138.
    /// </summary>
    public void J(SBASN1Tree.TElASN1ConstrainedTag tag)
    {
      KeyDerivationSettings self = this;
      byte[] oid = null;
      byte[] parameters = null;
      self.k();
      if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(tag, ref oid, ref parameters, false) != 0)
        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
		M = oid;
		u = parameters;
      if (SBBufferUtils.__Global.CompareContent(M, SBConstants.__Global.SB_OID_PBKDF2))
        self.G(u);
    }

    /// <summary>
    /// For PBKDF2 the parameters are rebuilt from the PBKDF2 fields; other algorithms keep their raw
    /// parameters.
    /// </summary>
    public void q(SBASN1Tree.TElASN1ConstrainedTag tag)
    {
      KeyDerivationSettings self = this;
      // After this, u reflects the current d, Q and gjr rather than the bytes originally loaded.
      if (SBBufferUtils.__Global.CompareContent(self.M, SBConstants.__Global.SB_OID_PBKDF2))
        self.u = self.G();
      SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(tag, self.M, self.u, 0, true);
    }
  }
}
