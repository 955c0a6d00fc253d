/*
 * Holds Diffie-Hellman-style key material for a built-in crypto provider as raw byte arrays: group
 * modulus P, generator G, private value X, public value Y and a peer's public value. Material
 * enters through ImportPublic and ImportSecret, which parse an ASN.1 SEQUENCE of version 0, a
 * nested SEQUENCE {P, G} and one value INTEGER. It can also enter through SetKeyProp, which
 * recomputes the public and secret flags after every assignment. It leaves through the
 * mirror-image Export methods, where a first call with size 0 only reports a size and a second
 * call writes, and through GetKeyProp. Equals and Matches read the other key only through its
 * GetKeyProp values, so they also work against keys of other classes with the same algorithm id.
 */
using System;
namespace velsaNo {
				internal sealed class BuiltInDHCryptoKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
				{
	/// <summary>
	/// Returned by GetAlgorithm; Equals and Matches return false at once when the other key reports
	/// a different algorithm id.
	/// </summary>
	private const int AlgorithmDH = 29703;
	private const int ErrorExternalNotImplemented = 88068;
	private const int ErrorCannotDecodeKeyPair = 88070;
	private const int ErrorBufferTooSmall = 88080;

	/// <summary>
	/// P, G, X, Y and the peer value hold the Content octets of the ASN.1 INTEGERs they were read
	/// from, or whatever SetKeyProp was given; nothing here normalises them.
	/// </summary>
	internal byte[] fP;
	internal byte[] fG;
	internal byte[] fX;
	internal byte[] fY;
	internal byte[] fPeerY;
	/// <summary>
	/// These two flags are what GetIsSecret and GetIsPublic report, so every method that changes
	/// the arrays sets them too.
	/// </summary>
	internal bool fSecret;
	internal bool fPublic;
	/// <summary>
	/// Only stored, cloned and exposed as a key property; no method here acts on it.
	/// </summary>
	internal bool fPreserveGroupParams;
			
	protected internal override bool GetIsPublic() => fPublic;
	protected internal override bool GetIsSecret() => fSecret;
	protected internal override bool GetIsExportable() => true;
	protected internal override bool GetIsPersistent() => false;
	protected internal override bool GetIsValid() => true;
	protected internal override int GetAlgorithm() => AlgorithmDH;
	protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer() => null;
	/// <summary>
	/// Always throws; ExternalGenerationSupported returns false, so callers that check it first
	/// never reach this throw.
	/// </summary>
	protected internal void ExternalGenerate(int bits, ref byte[] p, ref byte[] g, ref byte[] x, ref byte[] y) => throw new SBBaseClasses.ESecureBlackboxError(ErrorExternalNotImplemented, "Method not implemented for the active platform: TElBuiltInDHCryptoKey.ExternalGenerate()");
	protected internal bool ExternalGenerationSupported() => false;
	/// <summary>
	/// Reset empties every array and clears all flags, so a new key reports neither public nor
	/// secret.
	/// </summary>
	public BuiltInDHCryptoKey(SBCryptoProv.TElCustomCryptoProvider provider) : base(provider) => Reset();
	/// <summary>
	/// Releases G, X, Y and the peer value before the base class tears down.
	/// </summary>
	public override void Destroy() {
  SBUtils.__Global.ReleaseArray(ref fG);
  SBUtils.__Global.ReleaseArray(ref fX);
  SBUtils.__Global.ReleaseArray(ref fY);
  SBUtils.__Global.ReleaseArray(ref fPeerY);
  base.Destroy();
}

/// <summary>
/// Base state is reset first, then every array is set to zero length and all three flags are
/// cleared.
/// </summary>
public override void Reset() {
  base.Reset();
  SBUtils.__Global.SetLength( ref fP, 0 );
  SBUtils.__Global.SetLength( ref fG, 0 );
  SBUtils.__Global.SetLength( ref fY, 0 );
  SBUtils.__Global.SetLength( ref fPeerY, 0 );
  SBUtils.__Global.SetLength( ref fX, 0 );
  fPublic = false;
  fSecret = false;
  fPreserveGroupParams = false;
}

/// <summary>
/// Unlike Reset, this leaves P, G and the preserve flag in place, so the key still carries its
/// group after both flags drop to false.
/// </summary>
public void ClearKeyMaterial() {
  SBUtils.__Global.SetLength( ref fY, 0 );
  SBUtils.__Global.SetLength( ref fPeerY, 0 );
  SBUtils.__Global.SetLength( ref fX, 0 );
  fPublic = false;
  fSecret = false;
}

/// <summary>
/// Expected layout: SEQUENCE { INTEGER 0, SEQUENCE { INTEGER P, INTEGER G }, INTEGER Y }. An
/// unparseable buffer, any other shape or a nonzero version throws ErrorCannotDecodeKeyPair. X and
/// fSecret are left as they were.
/// </summary>
public override void ImportPublic(byte[] buffer, int startIndex, int count, SBCryptoProv.TElCPParameters parameters = null) {
  SBASN1Tree.TElASN1ConstrainedTag tag = new SBASN1Tree.TElASN1ConstrainedTag(  );
  try {
    if ( tag.LoadFromBuffer( buffer, startIndex, count ) ) {
      // Tag 48 is the ASN.1 constructed SEQUENCE and 2 is INTEGER; exactly one top-level element
      // is required.
      if ((tag.Count == 1) && tag.GetField( 0 ).CheckType( 48, true ) && SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField( 0 )).GetField( 0 ).CheckType( 2, false ) && SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField( 0 )).GetField( 1 ).CheckType( 48, true ) && SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField( 0 )).GetField( 2 ).CheckType( 2, false ) ) {
        // The leading version INTEGER must read as 0, the value ExportPublic writes.
        if ( SBASN1Tree.__Global.ASN1ReadInteger( SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField( 0 )).GetField( 0 )) ) != 0 )
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError( ErrorCannotDecodeKeyPair, "Invalid key material" );
        SBASN1Tree.TElASN1ConstrainedTag groupTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField( 0 )).GetField( 1 ));
        // The group SEQUENCE must hold exactly two INTEGERs, taken in the order P then G.
        if ( (groupTag.Count != 2) || (!groupTag.GetField( 0 ).CheckType( 2, false )) || (!groupTag.GetField( 1 ).CheckType( 2, false )) )
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError( ErrorCannotDecodeKeyPair, "Invalid key material" );
        fP = SBASN1Tree.TElASN1CustomTag.op_Implicit(groupTag.GetField( 0 )).Content;
        fG = SBASN1Tree.TElASN1CustomTag.op_Implicit(groupTag.GetField( 1 )).Content;
        fY = SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField( 0 )).GetField( 2 )).Content;
        fPublic = true;
      }
      else
        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError( ErrorCannotDecodeKeyPair, "Invalid key material" );
    }
    else
      throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError( ErrorCannotDecodeKeyPair, "Invalid key material" );
  }
  finally {
    // FreeAndNil takes an object by ref, so the tag goes through an object temporary and back.
    object tempObj = tag;
    SBUtils.__Global.FreeAndNil( ref tempObj);
    tag = (SBASN1Tree.TElASN1ConstrainedTag) tempObj;
  }
}

/// <summary>
/// SB_KEYPROP_STD_FORMAT, false by default, picks the format: when true the input has
/// ImportPublic's ASN.1 layout with X in the third slot; otherwise the whole range is raw X bytes.
/// </summary>
public override void ImportSecret(byte[] buffer, int startIndex, int count, SBCryptoProv.TElCPParameters parameters = null) {
  if ( SBCryptoProvUtils.__Global.GetBoolParameter( parameters, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false ) ) {
    SBASN1Tree.TElASN1ConstrainedTag tag = new SBASN1Tree.TElASN1ConstrainedTag(  );
    try {
      if ( tag.LoadFromBuffer( buffer, startIndex, count ) ) {
        if ((tag.Count == 1) && tag.GetField( 0 ).CheckType( 48, true ) && SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField( 0 )).GetField( 0 ).CheckType( 2, false ) && SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField( 0 )).GetField( 1 ).CheckType( 48, true ) && SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField( 0 )).GetField( 2 ).CheckType( 2, false ) ) {
          if ( SBASN1Tree.__Global.ASN1ReadInteger( SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField( 0 )).GetField( 0 )) ) != 0 )
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError( ErrorCannotDecodeKeyPair, "Invalid key material" );
          SBASN1Tree.TElASN1ConstrainedTag groupTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField( 0 )).GetField( 1 ));
          if ( (groupTag.Count != 2) || (!groupTag.GetField( 0 ).CheckType( 2, false )) || (!groupTag.GetField( 1 ).CheckType( 2, false )) )
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError( ErrorCannotDecodeKeyPair, "Invalid key material" );
          // P and G from the secret encoding overwrite any group already held, and Y and fPublic
          // are left untouched.
          fP = SBASN1Tree.TElASN1CustomTag.op_Implicit(groupTag.GetField( 0 )).Content;
          fG = SBASN1Tree.TElASN1CustomTag.op_Implicit(groupTag.GetField( 1 )).Content;
          fX = SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField( 0 )).GetField( 2 )).Content;
          fSecret = true;
        }
        else
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError( ErrorCannotDecodeKeyPair, "Invalid key material" );
      }
      else
        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError( ErrorCannotDecodeKeyPair, "Invalid key material" );
    }
    finally {
      object tempObj = tag;
      SBUtils.__Global.FreeAndNil( ref tempObj);
      tag = (SBASN1Tree.TElASN1ConstrainedTag) tempObj;
    }
  }
  else {
    // Raw path: count bytes from startIndex become X, e.g. count 32 gives a 32-byte X. P and G are
    // not touched here, and fSecret becomes true even while they are empty, unlike the rule
    // SetKeyProp applies.
    SBUtils.__Global.SetLength( ref fX, count );
    SBBufferUtils.__Global.SBMove( buffer, startIndex, fX, 0, ((fX == null) ?0:fX.Length) );
    fSecret = true;
  }
}

/// <summary>
/// When size is 0 only an estimate is returned: the P, G and Y lengths plus 48 bytes for ASN.1
/// headers, e.g. 256 + 1 + 256 + 48 = 561. Any other size builds the same layout ImportPublic
/// accepts and hands buffer and size to SaveToBuffer.
/// </summary>
public override void ExportPublic(ref byte[] buffer, int startIndex, ref int size, SBCryptoProv.TElCPParameters parameters = null) {
  if ( size == 0 )
    size = ((fP == null) ?0:fP.Length) + ((fG == null) ?0:fG.Length) + ((fY == null) ?0:fY.Length) + 48;
  else {
    SBASN1Tree.TElASN1ConstrainedTag tag = new SBASN1Tree.TElASN1ConstrainedTag(  );
    try {
      tag.TagId = 48;
      SBASN1Tree.TElASN1SimpleTag field = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField( tag.AddField( false ) ));
      // A single zero byte, the version that both Import methods require.
      field.Content = SBBufferUtils.__Global.GetByteArrayFromByte( 0 );
      field.TagId = 2;
      // AddField(true) adds a constructed child, here the nested {P, G} SEQUENCE.
      SBASN1Tree.TElASN1ConstrainedTag groupTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField( tag.AddField( true ) ));
      groupTag.TagId = 48;
      field = SBASN1Tree.TElASN1CustomTag.op_Implicit(groupTag.GetField( groupTag.AddField( false ) ));
      field.Content = fP;
      field.TagId = 2;
      field = SBASN1Tree.TElASN1CustomTag.op_Implicit(groupTag.GetField( groupTag.AddField( false ) ));
      field.Content = fG;
      field.TagId = 2;
      field = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField( tag.AddField( false ) ));
      field.Content = fY;
      field.TagId = 2;
      tag.SaveToBuffer( ref buffer, ref size );
    }
    finally {
      object tempObj = tag;
      SBUtils.__Global.FreeAndNil( ref tempObj);
      tag = (SBASN1Tree.TElASN1ConstrainedTag) tempObj;
    }
  }
}

/// <summary>
/// Standard format mirrors ExportPublic with X in place of Y. Raw format returns X's length when
/// size is 0. Otherwise size must be at least that length or ErrorBufferTooSmall is thrown; X is
/// then copied to startIndex and size becomes the bytes written, e.g. size 64 with a 32-byte X
/// leaves size 32.
/// </summary>
public override void ExportSecret(ref byte[] buffer, int startIndex, ref int size, SBCryptoProv.TElCPParameters parameters = null) {
  if ( SBCryptoProvUtils.__Global.GetBoolParameter( parameters, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false ) ) {
    if ( size == 0 )
      size = ((fP == null) ?0:fP.Length) + ((fG == null) ?0:fG.Length) + ((fX == null) ?0:fX.Length) + 48;
    else {
      SBASN1Tree.TElASN1ConstrainedTag tag = new SBASN1Tree.TElASN1ConstrainedTag(  );
      try {
        tag.TagId = 48;
        SBASN1Tree.TElASN1SimpleTag field = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField( tag.AddField( false ) ));
        field.Content = SBBufferUtils.__Global.GetByteArrayFromByte( 0 );
        field.TagId = 2;
        SBASN1Tree.TElASN1ConstrainedTag groupTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField( tag.AddField( true ) ));
        groupTag.TagId = 48;
        field = SBASN1Tree.TElASN1CustomTag.op_Implicit(groupTag.GetField( groupTag.AddField( false ) ));
        field.Content = fP;
        field.TagId = 2;
        field = SBASN1Tree.TElASN1CustomTag.op_Implicit(groupTag.GetField( groupTag.AddField( false ) ));
        field.Content = fG;
        field.TagId = 2;
        field = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField( tag.AddField( false ) ));
        field.Content = fX;
        field.TagId = 2;
        tag.SaveToBuffer( ref buffer, ref size );
      }
      finally {
        object tempObj = tag;
        SBUtils.__Global.FreeAndNil( ref tempObj);
        tag = (SBASN1Tree.TElASN1ConstrainedTag) tempObj;
      }
    }
  }
  else if ( size == 0 )
    size = ((fX == null) ?0:fX.Length);
  else {
    if ( size < ((fX == null) ?0:fX.Length) )
      throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError( ErrorBufferTooSmall, "Buffer too small" );
    size = ((fX == null) ?0:fX.Length);
    SBBufferUtils.__Global.SBMove( fX, 0, buffer, startIndex, size );
  }
}

/// <summary>
/// Builds a key on the same provider, passes every array through CloneArray and carries all three
/// flags over unchanged.
/// </summary>
public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters parameters = null) {
  BuiltInDHCryptoKey result = new BuiltInDHCryptoKey( FCryptoProvider );
  result.fP = SBBufferUtils.__Global.CloneArray( fP );
  result.fG = SBBufferUtils.__Global.CloneArray( fG );
  result.fX = SBBufferUtils.__Global.CloneArray( fX );
  result.fY = SBBufferUtils.__Global.CloneArray( fY );
  result.fPeerY = SBBufferUtils.__Global.CloneArray( fPeerY );
  result.fPublic = fPublic;
  result.fSecret = fSecret;
  result.fPreserveGroupParams = fPreserveGroupParams;
  return result;
}

/// <summary>
/// Clone followed by emptying X and clearing fSecret; P, G, Y, the peer value and fPublic stay as
/// in the source.
/// </summary>
public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters parameters = null) {
  BuiltInDHCryptoKey result = Clone( parameters ) as BuiltInDHCryptoKey;
  result.fX = SBUtils.__Global.EmptyArray(  );
  result.fSecret = false;
  return result;
}

/// <summary>
/// Goes through Reset, so X, the group and the preserve flag are cleared along with the public
/// value.
/// </summary>
public override void ClearPublic() {
  Reset();
}

/// <summary>
/// Only X and fSecret change; P, G, Y and fPublic remain.
/// </summary>
public override void ClearSecret() {
  fX = SBUtils.__Global.EmptyArray(  );
  fSecret = false;
}

/// <summary>
/// The five DH arrays are returned through CloneArray and the preserve flag through
/// GetBufferFromBool. Any other id goes to the base class along with defaultValue.
/// </summary>
public override byte[] GetKeyProp(byte[] propId, byte[] defaultValue = null) {
  if ( SBBufferUtils.__Global.CompareContent( propId, SBCryptoProv.__Global.SB_KEYPROP_DH_P ) )
    return SBBufferUtils.__Global.CloneArray( fP );
  else if ( SBBufferUtils.__Global.CompareContent( propId, SBCryptoProv.__Global.SB_KEYPROP_DH_G ) )
    return SBBufferUtils.__Global.CloneArray( fG );
  else if ( SBBufferUtils.__Global.CompareContent( propId, SBCryptoProv.__Global.SB_KEYPROP_DH_X ) )
    return SBBufferUtils.__Global.CloneArray( fX );
  else if ( SBBufferUtils.__Global.CompareContent( propId, SBCryptoProv.__Global.SB_KEYPROP_DH_Y ) )
    return SBBufferUtils.__Global.CloneArray( fY );
  else if ( SBBufferUtils.__Global.CompareContent( propId, SBCryptoProv.__Global.SB_KEYPROP_DH_PEER_Y ) )
    return SBBufferUtils.__Global.CloneArray( fPeerY );
  else if ( SBBufferUtils.__Global.CompareContent( propId, SBCryptoProv.__Global.SB_KEYPROP_DH_PRESERVE_GROUP_PARAMS ) )
    return SBCryptoProvUtils.__Global.GetBufferFromBool( fPreserveGroupParams );
  else
    return base.GetKeyProp( propId, defaultValue );
}

/// <summary>
/// One property is set per call, then both flags are recomputed from the arrays, whichever property
/// changed.
/// </summary>
public override void SetKeyProp(byte[] propId, byte[] value) {
  if ( SBBufferUtils.__Global.CompareContent( propId, SBCryptoProv.__Global.SB_KEYPROP_DH_P ) )
    fP = SBBufferUtils.__Global.CloneArray( value );
  else if ( SBBufferUtils.__Global.CompareContent( propId, SBCryptoProv.__Global.SB_KEYPROP_DH_G ) )
    fG = SBBufferUtils.__Global.CloneArray( value );
  else if ( SBBufferUtils.__Global.CompareContent( propId, SBCryptoProv.__Global.SB_KEYPROP_DH_X ) )
    fX = SBBufferUtils.__Global.CloneArray( value );
  else if ( SBBufferUtils.__Global.CompareContent( propId, SBCryptoProv.__Global.SB_KEYPROP_DH_Y ) )
    fY = SBBufferUtils.__Global.CloneArray( value );
  else if ( SBBufferUtils.__Global.CompareContent( propId, SBCryptoProv.__Global.SB_KEYPROP_DH_PEER_Y ) )
    fPeerY = SBBufferUtils.__Global.CloneArray( value );
  else if ( SBBufferUtils.__Global.CompareContent( propId, SBCryptoProv.__Global.SB_KEYPROP_DH_PRESERVE_GROUP_PARAMS ) )
    fPreserveGroupParams = SBCryptoProvUtils.__Global.GetBoolFromBuffer( value, false );
  else
    base.SetKeyProp( propId, value );
  // Public needs non-empty P and G plus either Y or the peer value, so P, G and only a peer value
  // count as public.
  fPublic = ((((fP == null) ?0:fP.Length) > 0) && (((fG == null) ?0:fG.Length) > 0)) && ((((fY == null) ?0:fY.Length) > 0) || (((fPeerY == null) ?0:fPeerY.Length) > 0));
  // A key counts as secret once P, G and X are set, so a key holding only group parameters and a
  // peer value does not report as secret.
  fSecret = ((((fP == null) ?0:fP.Length) > 0) && (((fG == null) ?0:fG.Length) > 0)) && (((fX == null) ?0:fX.Length) > 0);
}

/// <summary>
/// After the algorithm check, P, G and Y are compared in turn by length and then by bytes. Once one
/// differs the result stays false, though the remaining properties are still fetched. X is never
/// compared.
/// </summary>
public override bool Equals(SBCryptoProv.TElCustomCryptoKey key, bool publicOnly, SBCryptoProv.TElCPParameters parameters = null) {
  byte[] other = default( byte[] );
  try {
    bool result;
    result = false;
    if ( Algorithm != key.Algorithm )
      return result;
    result = true;
    other = key.GetKeyProp( SBCryptoProv.__Global.SB_KEYPROP_DH_P, null );
    // Lengths are compared before CompareMem, so it reads only as many bytes as both arrays hold;
    // a null array counts as length 0.
    if ( result && (((fP == null) ?0:fP.Length) == ((other == null) ?0:other.Length)) && SBBufferUtils.__Global.CompareMem( fP, 0, other, 0, ((fP == null) ?0:fP.Length) ) ) {
      result = true;
    }
    else
      result = false;
    other = key.GetKeyProp( SBCryptoProv.__Global.SB_KEYPROP_DH_G, null );
    if ( result && (((fG == null) ?0:fG.Length) == ((other == null) ?0:other.Length)) && SBBufferUtils.__Global.CompareMem( fG, 0, other, 0, ((fG == null) ?0:fG.Length) ) ) {
      result = true;
    }
    else
      result = false;
    other = key.GetKeyProp( SBCryptoProv.__Global.SB_KEYPROP_DH_Y, null );
    if ( result && (((fY == null) ?0:fY.Length) == ((other == null) ?0:other.Length)) && SBBufferUtils.__Global.CompareMem( fY, 0, other, 0, ((fY == null) ?0:fY.Length) ) ) {
      result = true;
    }
    else
      result = false;
    return result;
  }
  finally {
    // Only the last value fetched is still referenced here; the earlier ones were replaced by
    // reassigning other.
    SBUtils.__Global.ReleaseArray( ref other);
  }
}

/// <summary>
/// Same steps as Equals but only P and G are checked, so two different key pairs in the same group
/// match.
/// </summary>
public override bool Matches(SBCryptoProv.TElCustomCryptoKey key, SBCryptoProv.TElCPParameters parameters = null) {
  byte[] other = default( byte[] );
  try {
    bool result;
    result = false;
    if ( Algorithm != key.Algorithm )
      return result;
    result = true;
    other = key.GetKeyProp( SBCryptoProv.__Global.SB_KEYPROP_DH_P, null );
    if ( result && (((fP == null) ?0:fP.Length) == ((other == null) ?0:other.Length)) && SBBufferUtils.__Global.CompareMem( fP, 0, other, 0, ((fP == null) ?0:fP.Length) ) ) {
      result = true;
    }
    else
      result = false;
    other = key.GetKeyProp( SBCryptoProv.__Global.SB_KEYPROP_DH_G, null );
    if ( result && (((fG == null) ?0:fG.Length) == ((other == null) ?0:other.Length)) && SBBufferUtils.__Global.CompareMem( fG, 0, other, 0, ((fG == null) ?0:fG.Length) ) ) {
      result = true;
    }
    else
      result = false;
    return result;
  }
  finally {
    SBUtils.__Global.ReleaseArray( ref other);
  }
}
					/// <summary>
					/// Exposes the shared TClass instance so the provider can create keys of this
					/// class from a meta-class.
					/// </summary>
					public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass() { return BuiltInDHCryptoKey.TClass.Instance; }
					public sealed class TClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
					{
						internal static readonly TClass Instance = new TClass();
						public TClass() {}
					public override System.Type ActualType { get { return typeof(BuiltInDHCryptoKey); } }
					
																				/// <summary>
																				/// Returns a new key on the given provider, already
																				/// in the empty state Reset leaves.
																				/// </summary>
																				public override object @new(SBCryptoProv.TElCustomCryptoProvider provider) {
							return new BuiltInDHCryptoKey(provider);
						}
					}
				}
}
