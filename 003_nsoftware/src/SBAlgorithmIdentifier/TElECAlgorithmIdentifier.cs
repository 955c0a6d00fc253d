/*
 * Holds the parameters of an elliptic-curve public-key algorithm identifier and converts them to
 * and from an ASN.1 tree. LoadParameters reads field 1 of an identifier sequence as one of three
 * forms: a curve OID, an explicit curve SEQUENCE, or NULL for an implicit curve. SaveParameters
 * writes the same forms back, chosen by FImplicitCurve, then FSpecifiedCurve together with whether
 * FCurve is empty. LoadECParameters wraps a raw parameters buffer in an identifier sequence,
 * re-parses it and passes the result to LoadParameters. Byte-array properties route through Set*
 * methods that call CloneArray, and Assign copies every field from another EC instance.
 */
using System;

using SBASN1Tree;
using static SBASN1Tree.__Global;
using static SBConstants.__Global;
using static SBUtils.__Global;
using static SBBufferUtils.__Global;

namespace SBAlgorithmIdentifier
{
	/// <summary>
	/// The class represents the elliptic curves algorithm identifier.
	/// </summary>
	public class TElECAlgorithmIdentifier : TElAlgorithmIdentifier
	{
	
	/// <summary>
	/// Codes kept in FFieldType: the constructor starts at FieldTypeUnknown, LoadParameters sets Fp
	/// or F2m from the field OID, and SaveParameters writes field data only for Fp or F2m.
	/// </summary>
	private const int FieldTypeUnknown = 24576;
	private const int FieldTypeFp = 24577;
	private const int FieldTypeF2m = 24578;
	/// <summary>
	/// HashAlgorithmSha1 is the constructor default for FHashAlgorithm; only HashAlgorithmUnknown
	/// makes SaveParameters leave out the trailing hash sequence.
	/// </summary>
	private const int HashAlgorithmSha1 = 28929;
	private const int HashAlgorithmUnknown = 32767;
	
	/// <summary>
	/// LoadParameters accepts only versions 1 to 3, while SaveParameters writes the literal 1
	/// whatever this holds.
	/// </summary>
	internal int FVersion;
	// ECParameters
	internal byte[] FCurve;
	// ECParameters
	internal byte[] FFieldID;
	// ECParameters
	internal int FFieldType;
	// ECParameters
	internal byte[] FBasis;
	// ECParameters
	internal int FM;
	// ECParameters
	internal int FK1;
	// ECParameters
	internal int FK2;
	// ECParameters
	internal int FK3;
	// ECParameters
	internal int FK4;
	// ECParameters
	internal int FHashAlgorithm;
	// ECParameters
	internal bool FSpecifiedCurve;
	// ECParameters
	internal bool FCompressPoints;
	// ECParameters
	internal bool FHybridPoints;
	// ECParameters
	internal bool FImplicitCurve;
	// ECParameters
	internal byte[] FSeed;
	// ECParameters
	internal byte[] FP;
	// ECParameters
	internal byte[] FN;
	// ECParameters
	internal int FH;
	// ECParameters
	internal byte[] FA;
	// ECParameters
	internal byte[] FB;
	// ECParameters
	internal byte[] FX;
	// ECParameters
	internal byte[] FY;
	// ECParameters
	internal byte[] FBase;
	
	/// <summary>
	/// Treats null as length 0, so callers can test emptiness without a null check.
	/// </summary>
	private static int Length(byte[] Value)
	{
		return (Value != null) ? Value.Length : 0;
	}
	
	/// <summary>
	/// Prepends a zero byte when the top bit is set, so the INTEGER stays non-negative.
	/// </summary>
	private static byte[] ToUnsignedInteger(byte[] Value)
	{
		// Example: {0x80, 0x01} becomes {0x00, 0x80, 0x01}, while {0x7F} or an empty or null array
		// comes back as is. SaveParameters uses this for P and N, which LoadParameters stores with
		// leading zeros trimmed.
		if ((Length(Value) > 0) && ((Value[0] & 0x80) != 0))
		{
			byte[] result = new byte[Value.Length + 1];
			Array.Copy(Value, 0, result, 1, Value.Length);
			return result;
		}
		
		return Value;
	}
	
	/// <summary>
	/// Tag is the identifier sequence: field 0 is the algorithm OID and field 1 the parameters.
	/// Each branch sets FSpecifiedCurve and FImplicitCurve so that SaveParameters later picks the
	/// same encoding. A structural mismatch throws EElAlgorithmIdentifierError, and any fields
	/// assigned before the throw keep their new values.
	/// </summary>
	internal override void LoadParameters(TElASN1ConstrainedTag Tag)
	{
		byte[] Temp = null;
		
		SetLength(ref Temp, 0);
		
		// With fewer than two fields there are no parameters to read.
		if (Tag.Count < 2)
		{
			throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
		}
		
		// An OBJECT IDENTIFIER (tag 6) names the curve, and its raw content becomes FCurve.
		if (Tag.GetField(1).CheckType((byte) 6, false))
		{
			FCurve = ((TElASN1SimpleTag) Tag.GetField(1)).Content;
			FSpecifiedCurve = false;
			FImplicitCurve = false;
		}
		else
		{
			// A SEQUENCE (tag 48) carries explicit curve parameters.
			if (Tag.GetField(1).CheckType((byte) 48, true))
			{
				TElASN1ConstrainedTag curve = (TElASN1ConstrainedTag) Tag.GetField(1);
				// The first five elements must be INTEGER version, SEQUENCE fieldID, SEQUENCE
				// curve, OCTET STRING base and INTEGER order. Elements from index 5 on are handled
				// by the loop near the end.
				if ((curve.Count < 5) || (!((TElASN1CustomTag) curve.GetField(0)).CheckType((byte) 2, false)) || (!((TElASN1CustomTag) curve.GetField(1)).CheckType((byte) 48, true)) || (!((TElASN1CustomTag) curve.GetField(2)).CheckType((byte) 48, true)) || (!((TElASN1CustomTag) curve.GetField(3)).CheckType((byte) 4, false)) || (!((TElASN1CustomTag) curve.GetField(4)).CheckType((byte) 2, false)))
				{
					throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
				}
				
				FSpecifiedCurve = true;
				FImplicitCurve = false;
				FVersion = ASN1ReadInteger(((TElASN1SimpleTag) curve.GetField(0)));
				if ((FVersion < 1) || (FVersion > 3))
				{
					throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
				}
				
				if (!curve.GetField(1).CheckType((byte) 48, true))
				{
					throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
				}
				
				TElASN1ConstrainedTag fieldIdentifier = ((TElASN1ConstrainedTag) curve.GetField(1));
				// fieldID must be exactly a field-type OID followed by that field's parameters.
				if ((fieldIdentifier.Count != 2) || (!((TElASN1CustomTag) fieldIdentifier.GetField(0)).CheckType((byte) 6, false)))
				{
					throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
				}
				
				Temp = ((TElASN1SimpleTag) fieldIdentifier.GetField(0)).Content;
				if (CompareContent(Temp, SB_OID_FLD_TYPE_FP))
				{
					if (!fieldIdentifier.GetField(1).CheckType((byte) 2, false))
					{
						throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
					}
					
					// For a prime field the parameter is the INTEGER prime p; leading zeros are
					// trimmed so that sign padding is not kept.
					FP = TrimLeadingZeros(((TElASN1SimpleTag) fieldIdentifier.GetField(1)).Content);
					FFieldType = FieldTypeFp;
				}
				else
				{
					// A binary field's parameter is a SEQUENCE of the INTEGER m, a basis OID and
					// the basis parameters.
					if (CompareContent(Temp, SB_OID_FLD_TYPE_F2M))
					{
						if (!fieldIdentifier.GetField(1).CheckType((byte) 48, true))
						{
							throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
						}
						
						fieldIdentifier = ((TElASN1ConstrainedTag) fieldIdentifier.GetField(1));
						if ((fieldIdentifier.Count != 3) || (!((TElASN1CustomTag) fieldIdentifier.GetField(0)).CheckType((byte) 2, false)) || (!((TElASN1CustomTag) fieldIdentifier.GetField(1)).CheckType((byte) 6, false)))
						{
							throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
						}
						
						FM = ASN1ReadInteger(((TElASN1SimpleTag) fieldIdentifier.GetField(0)));
						// A normal basis is recognised but rejected as unsupported.
						if (CompareContent(((TElASN1SimpleTag) fieldIdentifier.GetField(1)).Content, SB_OID_FLD_BASIS_N))
						{
							throw new EElAlgorithmIdentifierError("Unsupported algorithm parameters");
						}
						else
						{
							// Trinomial basis: a single INTEGER k. FK2 and FK3 are zeroed because
							// SaveParameters treats a zero K2 or K3 as the trinomial marker.
							if (CompareContent(((TElASN1SimpleTag) fieldIdentifier.GetField(1)).Content, SB_OID_FLD_BASIS_T))
							{
								if (!fieldIdentifier.GetField(2).CheckType((byte) 2, false))
								{
									throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
								}
								
								// A binary field has no prime, so FP is reset to empty.
								FP = EmptyArray();
								FK1 = ASN1ReadInteger(((TElASN1SimpleTag) fieldIdentifier.GetField(2)));
								FK2 = 0;
								FK3 = 0;
								FK4 = 0;
								FFieldType = FieldTypeF2m;
							}
							else
							{
								// Pentanomial basis: a SEQUENCE of at least three INTEGERs, of
								// which the first three are read.
								if (CompareContent(((TElASN1SimpleTag) fieldIdentifier.GetField(1)).Content, SB_OID_FLD_BASIS_P))
								{
									if (!fieldIdentifier.GetField(2).CheckType((byte) 48, true))
									{
										throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
									}
									
									fieldIdentifier = ((TElASN1ConstrainedTag) fieldIdentifier.GetField(2));
									if ((fieldIdentifier.Count < 3) || (!((TElASN1CustomTag) fieldIdentifier.GetField(0)).CheckType((byte) 2, false)) || (!((TElASN1CustomTag) fieldIdentifier.GetField(1)).CheckType((byte) 2, false)) || (!((TElASN1CustomTag) fieldIdentifier.GetField(2)).CheckType((byte) 2, false)))
									{
										throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
									}
									
									FP = EmptyArray();
									FK1 = ASN1ReadInteger(((TElASN1SimpleTag) fieldIdentifier.GetField(0)));
									FK2 = ASN1ReadInteger(((TElASN1SimpleTag) fieldIdentifier.GetField(1)));
									FK3 = ASN1ReadInteger(((TElASN1SimpleTag) fieldIdentifier.GetField(2)));
									FK4 = 0;
									// The K1 to K3 properties read the fields just set and must be
									// positive and strictly ascending. For example, 2, 6, 7
									// passes, while 3, 3, 7 throws.
									if (!((K1 > 0) && (K2 > K1) && (K3 > K2)))
									{
										throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
									}
									
									FFieldType = FieldTypeF2m;
								}
								else
								{
									throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
								}
							}
						}
					}
					else
					{
						throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
					}
				}
				
				// load a, b, seed in curve
				fieldIdentifier = ((TElASN1ConstrainedTag) ((TElASN1ConstrainedTag) Tag.GetField(1)).GetField(2));
				// The curve SEQUENCE must hold OCTET STRINGs a and b, optionally followed by a BIT
				// STRING seed, so its count is 2 or 3.
				if ((fieldIdentifier.Count < 2) || (fieldIdentifier.Count > 3) || (!((TElASN1CustomTag) fieldIdentifier.GetField(0)).CheckType((byte) 4, false)) || (!((TElASN1CustomTag) fieldIdentifier.GetField(1)).CheckType((byte) 4, false)))
				{
					throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
				}
				
				// Any version above 1 requires the seed to be present.
				if ((Version > 1) && (fieldIdentifier.Count != 3))
				{
					throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
				}
				
				if ((fieldIdentifier.Count == 3) && (!((TElASN1CustomTag) fieldIdentifier.GetField(2)).CheckType((byte) 3, false)))
				{
					throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
				}
				
				FA = ((TElASN1SimpleTag) fieldIdentifier.GetField(0)).Content;
				FB = ((TElASN1SimpleTag) fieldIdentifier.GetField(1)).Content;
				if (fieldIdentifier.Count == 3)
				{
					// This goes through the Seed property, so SetSeed clones the content; without
					// a seed, FSeed keeps its previous value.
					Seed = ((TElASN1SimpleTag) fieldIdentifier.GetField(2)).Content;
				}
				
				// load base in curve
				fieldIdentifier = ((TElASN1ConstrainedTag) Tag.GetField(1));
				// The base point is kept as its raw encoded octets, and FX and FY are not filled
				// from it.
				FBase = ((TElASN1SimpleTag) fieldIdentifier.GetField(3)).Content;
				// The order is trimmed like P; ToUnsignedInteger adds a zero byte back on save
				// when needed.
				FN = TrimLeadingZeros(((TElASN1SimpleTag) fieldIdentifier.GetField(4)).Content);
				
				// Optional trailing elements: an INTEGER sets the cofactor FH, and a SEQUENCE
				// whose first element is an OID sets FHashAlgorithm. Any other tag throws. A later
				// INTEGER overrides an earlier one, and an empty SEQUENCE or one that does not
				// start with an OID leaves FHashAlgorithm unchanged.
				for (int i = 5, loopTo = fieldIdentifier.Count - 1; i <= loopTo; i++)
				{
					if (fieldIdentifier.GetField(i).CheckType((byte) 2, false))
					{
						FH = ASN1ReadInteger(((TElASN1SimpleTag) fieldIdentifier.GetField(i)));
					}
					else if (fieldIdentifier.GetField(i).CheckType((byte) 48, true))
					{
						if (((TElASN1ConstrainedTag) fieldIdentifier.GetField(i)).Count > 0)
						{
							if (((TElASN1ConstrainedTag) fieldIdentifier.GetField(i)).GetField(0).CheckType((byte) 6, false))
							{
								FHashAlgorithm = GetHashAlgorithmByOID(((TElASN1SimpleTag) ((TElASN1ConstrainedTag) fieldIdentifier.GetField(i)).GetField(0)).Content);
							}
						}
					}
					else
					{
						throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
					}
				}
			}
			else
			{
				// NULL (tag 5) means the curve is implicit and carries no parameters.
				if (Tag.GetField(1).CheckType((byte) 5, false))
				{
					FImplicitCurve = true;
					FSpecifiedCurve = false;
				}
				else
				{
					throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
				}
			}
		}
	}
	
	/// <summary>
	/// Appends the parameters as field 1, so Tag must already hold exactly the algorithm OID at
	/// field 0. Precedence is implicit, then named (FSpecifiedCurve false and FCurve non-empty),
	/// then explicit. An empty FCurve with FSpecifiedCurve false therefore still produces the
	/// explicit SEQUENCE.
	/// </summary>
	internal override void SaveParameters(TElASN1ConstrainedTag Tag)
	{
		TElASN1ConstrainedTag temp = null;
		TElASN1ConstrainedTag fieldContainer = null;
		
		if (FImplicitCurve)
		{
			Tag.AddField(false);
			Tag.GetField(1).TagId = 5;
		}
		else
		{
			if ((!FSpecifiedCurve) && (Length(FCurve) > 0))
			{
				Tag.AddField(false);
				Tag.GetField(1).TagId = 6;
				((TElASN1SimpleTag) Tag.GetField(1)).Content = FCurve;
			}
			else
			{
				Tag.AddField(true);
				Tag.GetField(1).TagId = 48;
				temp = (TElASN1ConstrainedTag) Tag.GetField(1);
				temp.AddField(false);
				// The version INTEGER written here is always 1, independent of FVersion.
				ASN1WriteInteger(((TElASN1SimpleTag) temp.GetField(0)), 1);
				temp.AddField(true);
				fieldContainer = (TElASN1ConstrainedTag) temp.GetField(1);
				fieldContainer.TagId = 48;
				fieldContainer.AddField(false);
				((TElASN1CustomTag) fieldContainer.GetField(0)).TagId = 6;
				// Prime field: the fieldID becomes the Fp OID and INTEGER p, with a zero byte
				// prepended when p's top bit is set.
				if (FieldType == FieldTypeFp)
				{
					((TElASN1SimpleTag) fieldContainer.GetField(0)).Content = SB_OID_FLD_TYPE_FP;
					fieldContainer.AddField(false);
					((TElASN1CustomTag) fieldContainer.GetField(1)).TagId = 2;
					((TElASN1SimpleTag) fieldContainer.GetField(1)).Content = ToUnsignedInteger(FP);
				}
				else if (FieldType == FieldTypeF2m)
				{
					((TElASN1SimpleTag) fieldContainer.GetField(0)).Content = SB_OID_FLD_TYPE_F2M;
					fieldContainer.AddField(true);
					fieldContainer.GetField(1).TagId = 48;
					fieldContainer = (TElASN1ConstrainedTag) fieldContainer.GetField(1);
					fieldContainer.AddField(false);
					ASN1WriteInteger(((TElASN1SimpleTag) fieldContainer.GetField(0)), FM);
					fieldContainer.AddField(false);
					fieldContainer.GetField(1).TagId = 6;
					// A zero K2 or K3 selects the trinomial form, which writes only K1. For
					// example, K1=9, K2=0, K3=5 still writes a trinomial with k=9. Otherwise K1,
					// K2 and K3 go out as a pentanomial SEQUENCE.
					if ((K2 == 0) || (K3 == 0))
					{
						((TElASN1SimpleTag) fieldContainer.GetField(1)).Content = SB_OID_FLD_BASIS_T;
						
						fieldContainer.AddField(false);
						ASN1WriteInteger(((TElASN1SimpleTag) fieldContainer.GetField(2)), FK1);
					}
					else
					{
						((TElASN1SimpleTag) fieldContainer.GetField(1)).Content = SB_OID_FLD_BASIS_P;
						fieldContainer.AddField(true);
						fieldContainer.GetField(2).TagId = 48;
						fieldContainer = (TElASN1ConstrainedTag) fieldContainer.GetField(2);
						fieldContainer.AddField(false);
						fieldContainer.AddField(false);
						fieldContainer.AddField(false);
						ASN1WriteInteger(((TElASN1SimpleTag) fieldContainer.GetField(0)), FK1);
						ASN1WriteInteger(((TElASN1SimpleTag) fieldContainer.GetField(1)), FK2);
						ASN1WriteInteger(((TElASN1SimpleTag) fieldContainer.GetField(2)), FK3);
					}
				}
				else
				{
					// With any other field type, writing stops after the version and the fieldID
					// OID tag, and no curve, base or order is appended.
					return;
				}
				
				// Curve parameters
				
				temp.AddField(true);
				// The curve SEQUENCE: a and b as OCTET STRINGs, with the seed added as a BIT
				// STRING only when non-empty.
				temp.GetField(2).TagId = 48;
				fieldContainer = (TElASN1ConstrainedTag) temp.GetField(2);
				fieldContainer.AddField(false);
				fieldContainer.GetField(0).TagId = 4;
				((TElASN1SimpleTag) fieldContainer.GetField(0)).Content = FA;
				fieldContainer.AddField(false);
				fieldContainer.GetField(1).TagId = 4;
				((TElASN1SimpleTag) fieldContainer.GetField(1)).Content = FB;
				if (Length(Seed) > 0)
				{
					fieldContainer.AddField(false);
					fieldContainer.GetField(2).TagId = 3;
					((TElASN1SimpleTag) fieldContainer.GetField(2)).Content = FSeed;
				}
				
				// Base
				
				temp.AddField(false);
				((TElASN1CustomTag) temp.GetField(3)).TagId = 4;
				((TElASN1SimpleTag) temp.GetField(3)).Content = FBase;
				// N
				
				temp.AddField(false);
				((TElASN1CustomTag) temp.GetField(4)).TagId = 2;
				((TElASN1SimpleTag) temp.GetField(4)).Content = ToUnsignedInteger(FN);
				// H
				if (H > 0)
				{
					// The cofactor is written only when positive, so H = 0 reads back as absent.
					temp.AddField(false);
					ASN1WriteInteger(((TElASN1SimpleTag) temp.GetField(5)), FH);
				}
				
				// The hash is written as SEQUENCE {OID, NULL}. The index returned by AddField puts
				// it at 5 or 6, depending on whether a cofactor was added.
				if (FHashAlgorithm != HashAlgorithmUnknown)
				{
					int hashIndex = temp.AddField(true);
					((TElASN1CustomTag) temp.GetField(hashIndex)).TagId = 48;
					((TElASN1ConstrainedTag) temp.GetField(hashIndex)).AddField(false);
					((TElASN1ConstrainedTag) temp.GetField(hashIndex)).AddField(false);
					((TElASN1CustomTag) ((TElASN1ConstrainedTag) temp.GetField(hashIndex)).GetField(0)).TagId = 6;
					((TElASN1SimpleTag) ((TElASN1ConstrainedTag) temp.GetField(hashIndex)).GetField(0)).Content = GetOIDByHashAlgorithm(FHashAlgorithm);
					((TElASN1CustomTag) ((TElASN1ConstrainedTag) temp.GetField(hashIndex)).GetField(1)).TagId = 5;
				}
			}
		}
	}
	
	/// <summary>
	/// Only the EC public-key OID matches this identifier class.
	/// </summary>
	internal override bool CheckAlgorithmOID(byte[] OID)
	{
		return CompareContent(OID, SB_OID_EC_KEY);
	}
	
	/// <summary>
	/// These three overrides classify the identifier as a public-key algorithm only, never as a
	/// signature or encryption algorithm.
	/// </summary>
	internal override bool GetIsSignatureAlgorithm()
	{
		return false;
	}
	
	internal override bool GetIsPublicKeyAlgorithm()
	{
		return true;
	}
	
	internal override bool GetIsEncryptionAlgorithm()
	{
		return false;
	}
	
	/// <summary>
	/// Each Set* helper stores CloneArray of its argument, and the matching byte-array property
	/// setters call them.
	/// </summary>
	internal void SetCurve(byte[] V)
	{
		FCurve = CloneArray(V);
	}
	
	internal void SetFieldID(byte[] V)
	{
		FFieldID = CloneArray(V);
	}
	
	internal void SetBasis(byte[] V)
	{
		FBasis = CloneArray(V);
	}
	
	internal void SetSeed(byte[] V)
	{
		FSeed = CloneArray(V);
	}
	
	internal void SetP(byte[] V)
	{
		FP = CloneArray(V);
	}
	
	internal void SetN(byte[] V)
	{
		FN = CloneArray(V);
	}
	
	internal void SetA(byte[] V)
	{
		FA = CloneArray(V);
	}
	
	internal void SetB(byte[] V)
	{
		FB = CloneArray(V);
	}
	
	internal void SetX(byte[] V)
	{
		FX = CloneArray(V);
	}
	
	internal void SetY(byte[] V)
	{
		FY = CloneArray(V);
	}
	
	internal void SetBase(byte[] V)
	{
		FBase = CloneArray(V);
	}
	
	
	/// <summary>
	/// Initializes class instance, assigns some default values.
	/// </summary>
	public TElECAlgorithmIdentifier() : base()
	{
		// Defaults describe an empty named-curve identifier: version 1, unknown field type, no
		// implicit or specified curve, and every byte array empty rather than null.
		FVersion = 1;
		FCurve = EmptyArray();
		FFieldID = EmptyArray();
		FFieldType = FieldTypeUnknown;
		FBasis = EmptyArray();
		FM = 0;
		FK1 = 0;
		FK2 = 0;
		FK3 = 0;
		FK4 = 0;
		// Because of this default, saving an explicit curve from a fresh instance includes the
		// SHA-1 hash sequence unless HashAlgorithm is changed.
		FHashAlgorithm = HashAlgorithmSha1;
		FSpecifiedCurve = false;
		FCompressPoints = false;
		FHybridPoints = false;
		FImplicitCurve = false;
		FSeed = EmptyArray();
		FP = EmptyArray();
		FN = EmptyArray();
		FH = 0;
		FA = EmptyArray();
		FB = EmptyArray();
		FX = EmptyArray();
		FY = EmptyArray();
		FBase = EmptyArray();
		// The algorithm OID is fixed to the EC key OID, which is the only one CheckAlgorithmOID
		// accepts.
		AlgorithmOID = SB_OID_EC_KEY;
	}
	
	/// <summary>
	/// Releases all resources allocated for storing internal fields.
	/// </summary>
	public override void Destroy()
	{
		// Every byte-array field is released before the base class cleans up its own state.
		ReleaseArray(ref FCurve);
		ReleaseArray(ref FFieldID);
		ReleaseArray(ref FBasis);
		ReleaseArray(ref FSeed);
		ReleaseArray(ref FP);
		ReleaseArray(ref FN);
		ReleaseArray(ref FA);
		ReleaseArray(ref FB);
		ReleaseArray(ref FX);
		ReleaseArray(ref FY);
		ReleaseArray(ref FBase);
		base.Destroy();
	}
	
	/// <summary>
	/// Assigns one TElAlgorithmIdentifier object to another 
	/// </summary>
	/// <param name="Source">
	/// The value to assign
	/// </param>
	public override void Assign(TElAlgorithmIdentifier Source)
	{
		// The base copy runs before the type check, so with a non-EC source the base part has
		// already been copied when the exception is thrown.
		base.Assign(Source);
		if (!(Source is TElECAlgorithmIdentifier))
		{
			throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
		}
		
		FVersion = ((TElECAlgorithmIdentifier) Source).FVersion;
		// Byte arrays go through CloneArray, while ints and flags are copied directly.
		FCurve = CloneArray(((TElECAlgorithmIdentifier) Source).FCurve);
		FFieldID = CloneArray(((TElECAlgorithmIdentifier) Source).FFieldID);
		FFieldType = ((TElECAlgorithmIdentifier) Source).FFieldType;
		FBasis = CloneArray(((TElECAlgorithmIdentifier) Source).FBasis);
		FM = ((TElECAlgorithmIdentifier) Source).FM;
		FK1 = ((TElECAlgorithmIdentifier) Source).FK1;
		FK2 = ((TElECAlgorithmIdentifier) Source).FK2;
		FK3 = ((TElECAlgorithmIdentifier) Source).FK3;
		FK4 = ((TElECAlgorithmIdentifier) Source).FK4;
		FHashAlgorithm = ((TElECAlgorithmIdentifier) Source).FHashAlgorithm;
		FSpecifiedCurve = ((TElECAlgorithmIdentifier) Source).FSpecifiedCurve;
		FCompressPoints = ((TElECAlgorithmIdentifier) Source).FCompressPoints;
		FHybridPoints = ((TElECAlgorithmIdentifier) Source).FHybridPoints;
		FImplicitCurve = ((TElECAlgorithmIdentifier) Source).FImplicitCurve;
		FSeed = CloneArray(((TElECAlgorithmIdentifier) Source).FSeed);
		FP = CloneArray(((TElECAlgorithmIdentifier) Source).FP);
		FN = CloneArray(((TElECAlgorithmIdentifier) Source).FN);
		FH = ((TElECAlgorithmIdentifier) Source).FH;
		FA = CloneArray(((TElECAlgorithmIdentifier) Source).FA);
		FB = CloneArray(((TElECAlgorithmIdentifier) Source).FB);
		FX = CloneArray(((TElECAlgorithmIdentifier) Source).FX);
		FY = CloneArray(((TElECAlgorithmIdentifier) Source).FY);
		FBase = CloneArray(((TElECAlgorithmIdentifier) Source).FBase);
	}
	
	/// <summary>
	/// Estimates the output size of the Destination buffer
	/// </summary>
	/// <returns>
	/// The estimated value
	/// </returns>
	public int EstimateOutputSize()
	{
		// Estimates an upper size from fixed per-element allowances plus the variable lengths, and
		// ends with 64 added as extra margin. Example: a named curve with an 8-byte OID gives 32 +
		// 2 + 8 + 64 = 106.
		int result = 0;
		result += 32;
		if (ImplicitCurve)
		{
			result += 2;
		}
		else if ((!SpecifiedCurve) && (Length(FCurve) > 0))
		{
			result += 2 + Length(FCurve);
		}
		else
		{
			result += 10;
			// Example: a prime field with a 32-byte p adds 10 + 16 + 32 = 58 before the curve and
			// base terms are added.
			if (FieldType == FieldTypeFp)
			{
				result += 16 + Length(FP);
			}
			else if (FieldType == FieldTypeF2m)
			{
				result += 30;
				if ((K2 == 0) || (K3 == 0))
				{
					result += 24;
				}
				else
				{
					result += 52;
				}
			}
			
			// The fixed terms sum to 68, so this adds 68 plus the lengths of A, B, seed, base and
			// N. FX and FY are not counted.
			result += 8 + Length(FA) + 4 + Length(FB) + 4 + Length(FSeed) + 4 + Length(FBase) + 4 + Length(FN) + 8 + 4 + 32;
		}
		
		result += 64;
		return result;
	}
	
	/// <summary>
	/// Accepts the DER encoding of the parameters alone and returns true only when LoadParameters
	/// finishes. Every exception is swallowed and gives false, and a partial load may have changed
	/// fields by then.
	/// </summary>
	public bool LoadECParameters(byte[] Buffer, int StartIndex, int Count)
	{
		TElASN1ConstrainedTag tag = null;
		TElASN1SimpleTag valTag = null;
		int copied = 0;
		byte[] temp = null;
		bool result = false;
		object disposable = null;
		try
		{
			tag = new TElASN1ConstrainedTag();
			try
			{
				// Builds a temporary identifier SEQUENCE of the EC key OID plus the caller's
				// bytes, so the buffer can be parsed by the same path as a full identifier.
				tag.TagId = 48;
				
				// add OID
				valTag = (TElASN1SimpleTag) tag.GetField(tag.AddField(false));
				valTag.TagId = 6;
				valTag.Content = SB_OID_EC_KEY;
				
				// add value as raw buffer
				valTag = (TElASN1SimpleTag) tag.GetField(tag.AddField(false));
				// With the header off, the bytes are emitted as they are, so Buffer must already
				// be a complete element (OID, SEQUENCE or NULL) for the re-parse to work.
				valTag.WriteHeader = false;
				valTag.Content = CloneArray(Buffer, StartIndex, Count);
				// make the buffer
				
				copied = 0;
				// The first save, made with an empty temp, yields the size in copied. temp is then
				// sized to that and saved again to fill it, and finally trimmed to the bytes
				// written.
				tag.SaveToBuffer(ref temp, 0, ref copied);
				SetLength(ref temp, copied);
				tag.SaveToBuffer(ref temp, 0, ref copied);
				SetLength(ref temp, copied);
			}
			finally
			{
				disposable = tag;
				// FreeAndNil takes an object by ref, which is why the tag goes through the
				// disposable variable.
				FreeAndNil(ref disposable);
				tag = null;
			}
			
			// and load tree
			
			tag = new TElASN1ConstrainedTag();
			try
			{
				// The re-parsed tree must contain exactly one top-level SEQUENCE, and that
				// sequence is the identifier LoadParameters expects, with the parameters at field
				// 1.
				if ((tag.LoadFromBuffer(temp, 0, copied, true)) && (tag.Count == 1) && ((tag.GetField(0).CheckType((byte) 48, true))))
				{
					LoadParameters((TElASN1ConstrainedTag) tag.GetField(0));
					result = true;
				}
			}
			finally
			{
				disposable = tag;
				FreeAndNil(ref disposable);
				tag = null;
			}
		}
		catch (Exception)
		{
		}
		
		return result;
	}
	
	
	/// <summary>
	/// Version.
	/// </summary>
	public int Version
	{
		get
		{
			return FVersion;
		}
		set
		{
			FVersion = value;
		}
	}
	
	/// <summary>
	/// Curve OID if SpecifiedCurve = False.
	/// </summary>
	public byte[] Curve
	{
		get
		{
			return FCurve;
		}
		set
		{
			SetCurve(value);
		}
	}
	
	/// <summary>
	/// FieldID is stored and cloned on Assign, but LoadParameters and SaveParameters work from
	/// FieldType, P, M and K1 to K3.
	/// </summary>
	public byte[] FieldID
	{
		get
		{
			return FFieldID;
		}
		set
		{
			SetFieldID(value);
		}
	}
	
	/// <summary>
	/// Compared with the private field-type codes. Any other value makes SaveParameters stop after
	/// the fieldID OID.
	/// </summary>
	public int FieldType
	{
		get
		{
			return FFieldType;
		}
		set
		{
			FFieldType = value;
		}
	}
	
	public byte[] Basis
	{
		get
		{
			return FBasis;
		}
		set
		{
			SetBasis(value);
		}
	}
	
	public int M
	{
		get
		{
			return FM;
		}
		set
		{
			FM = value;
		}
	}
	
	/// <summary>
	/// K1 to K3 hold the binary-field basis exponents. A zero K2 or K3 makes SaveParameters write a
	/// trinomial.
	/// </summary>
	public int K1
	{
		get
		{
			return FK1;
		}
		set
		{
			FK1 = value;
		}
	}
	
	public int K2
	{
		get
		{
			return FK2;
		}
		set
		{
			FK2 = value;
		}
	}
	
	public int K3
	{
		get
		{
			return FK3;
		}
		set
		{
			FK3 = value;
		}
	}
	
	public int K4
	{
		get
		{
			return FK4;
		}
		set
		{
			FK4 = value;
		}
	}
	
	/// <summary>
	/// Hash algorithm.
	/// </summary>
	public int HashAlgorithm
	{
		get
		{
			return FHashAlgorithm;
		}
		set
		{
			FHashAlgorithm = value;
		}
	}
	
	/// <summary>
	/// Whether the curve is encoded as specified curve.
	/// </summary>
	public bool SpecifiedCurve
	{
		get
		{
			return FSpecifiedCurve;
		}
		set
		{
			FSpecifiedCurve = value;
		}
	}
	
	/// <summary>
	/// Whether Public key data should be stored in compressed form.
	/// </summary>
	public bool CompressPoints
	{
		get
		{
			return FCompressPoints;
		}
		set
		{
			FCompressPoints = value;
		}
	}
	
	/// <summary>
	/// Whether Public key data should be stored in hybrid form.
	/// </summary>
	public bool HybridPoints
	{
		get
		{
			return FHybridPoints;
		}
		set
		{
			FHybridPoints = value;
		}
	}
	
	/// <summary>
	/// Implicit curve.
	/// </summary>
	public bool ImplicitCurve
	{
		get
		{
			return FImplicitCurve;
		}
		set
		{
			FImplicitCurve = value;
		}
	}
	
	public byte[] Seed
	{
		get
		{
			return FSeed;
		}
		set
		{
			SetSeed(value);
		}
	}
	
	/// <summary>
	/// P is trimmed of leading zeros on load and padded again by ToUnsignedInteger on save. It is
	/// empty for binary fields.
	/// </summary>
	public byte[] P
	{
		get
		{
			return FP;
		}
		set
		{
			SetP(value);
		}
	}
	
	public byte[] N
	{
		get
		{
			return FN;
		}
		set
		{
			SetN(value);
		}
	}
	
	/// <summary>
	/// The cofactor; only positive values are written by SaveParameters.
	/// </summary>
	public int H
	{
		get
		{
			return FH;
		}
		set
		{
			FH = value;
		}
	}
	
	public byte[] A
	{
		get
		{
			return FA;
		}
		set
		{
			SetA(value);
		}
	}
	
	public byte[] B
	{
		get
		{
			return FB;
		}
		set
		{
			SetB(value);
		}
	}
	
	public byte[] X
	{
		get
		{
			return FX;
		}
		set
		{
			SetX(value);
		}
	}
	
	public byte[] Y
	{
		get
		{
			return FY;
		}
		set
		{
			SetY(value);
		}
	}
	
	/// <summary>
	/// The base point as raw encoded octets, written unchanged as an OCTET STRING.
	/// </summary>
	public byte[] Base
	{
		get
		{
			return FBase;
		}
		set
		{
			SetBase(value);
		}
	}
}
}
