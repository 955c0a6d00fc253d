/*
 * Holds the plain key material of four key kinds (an EC private key, a DSA public key, an RSA
 * public key and an EC public key) and converts each to and from a KMIP node tree. Every class
 * follows one pattern: byte-array setters copy incoming bytes into a field, Clear resets own
 * fields after the base state, IsSet reports whether every required part is present, SaveToNode
 * writes a Key Value structure holding a Key Material child plus optional attributes, and
 * LoadFromNode reads such a structure back. Both SaveToNode and LoadFromNode call IsSet and throw
 * when a part is missing, so only complete values survive a round trip. Assign copies another
 * instance of the same class and rejects any other type.
 */
using System;


namespace SBKMIPCommon {
  /// <summary>
  /// Keeps a curve number and the bytes stored under the D tag; both must be present before the
  /// value can be saved or counts as loaded.
  /// </summary>
  public class TElKMIPTransparentECPrivateKeyValue : TElKMIPBasePlaintextKeyValue {
    /// <summary>
    /// Zero means unset; the setter only admits 1 to 68, so a positive value here came through the
    /// setter, a load or Assign.
    /// </summary>
    protected internal int FRecommendedCurve;
    protected internal byte[] FD;
    protected internal void SetRecommendedCurve(int Value)
    {
      // Inclusive range check: 1 and 68 pass, while 0 or 69 throw and leave the field holding its
      // previous value.
      if ((Value >= (int)(1)) && (Value <= (int)(68)))
        FRecommendedCurve = Value;
      else
        throw new SBKMIPConstants.EElKMIPError("Unknown Recommended Curve");
    } // SetRecommendedCurve
    
    protected internal void SetD(byte[] Value)
    {
      // Resizes FD to the input's length, treating null as length 0, before the copy below; a
      // 32-byte input leaves FD 32 bytes long, while null or empty input leaves it at length 0, so
      // IsSet turns false.
      SBUtils.__Global.SetArrayLength(ref FD, ((Value != null)  ?  SBBufferUtils.__Global.Length(Value) : (int)(0)));
      // The copy is skipped for null or empty input, since there is nothing to copy and
      // Buffer.BlockCopy throws on a null source.
      if (((Value != null)) && (((Value != null)  ?  SBBufferUtils.__Global.Length(Value) : (int)(0)) > 0))
        Buffer.BlockCopy(Value, (int)(0), FD, (int)(0), ((Value != null)  ?  SBBufferUtils.__Global.Length(Value) : (int)(0)));
    } // SetD
    
    protected internal override void Clear()
    {
      // Base state is reset first, then this class's own fields.
      base.Clear();
      // Resetting to 0 makes IsSet false until a curve is set again.
      FRecommendedCurve = (int)(0);
      FD = SBUtils.__Global.EmptyArray();
    } // Clear
    
    public TElKMIPTransparentECPrivateKeyValue()  : base()
    {
      // Starts from the cleared state, so IsSet is false until both parts are assigned.
      Clear();
    } // !Create
    
    public TElKMIPTransparentECPrivateKeyValue(int RecommendedCurve, byte[] D)  : base()
    {
      // This constructor does not call Clear; the curve is validated first, so an out-of-range
      // curve throws before D is stored.
      SetRecommendedCurve(RecommendedCurve);
      SetD(D);
    } // Create
    
    public override bool IsSet()
    {
      bool Result = (bool)(false);
      // Both parts are required: curve 5 with a 0-byte D gives false, as does a 32-byte D with
      // curve 0.
      Result = (bool)((FRecommendedCurve > (int)(0)) && (((FD != null) ? FD.Length : (int)(0)) > 0));
      return Result;
    } // IsSet
    
    public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
    {
      int kyChild = 0;
      // Refuses to write a partial key, so a saved node always carries both children.
      if (!IsSet())
        throw new SBKMIPConstants.EElKMIPError("Invalid Key Value");
      // Clones the shared tag constant so the node does not hold the constant's array itself.
      ANode.TagName = (byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE.Clone();
      ANode.TagType = (byte)(SBKMIPEncodingCommon.__Global.SB_KMIP_TYPE_STRUCTURE);
      // AddChildNode returns the new child's index, which the next two lines use to reach the Key
      // Material node.
      kyChild = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_MATERIAL));
      // The curve is written as an enumeration before D; LoadFromNode does not depend on this
      // order.
      ANode[kyChild].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RECOMMENDED_CURVE, (byte)(SBKMIPEncodingCommon.__Global.SB_KMIP_TYPE_ENUMERATION), FRecommendedCurve, null));
      // D is written with type code 4 as given.
      ANode[kyChild].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_D, (byte)(4), FD));
      // Attributes are added after the key material and only when set, so unset attributes produce
      // no node.
      if (FAttributes.IsSet())
        FAttributes.SaveToParentNode(ANode);
    } // SaveToNode
    
    public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
    {
      int pAttrsChild = 0;
      int idx = 0;
      int xInt = 0;
      // The tag is checked before Clear, so a wrong tag throws and leaves the current values
      // untouched.
      if (SBBufferUtils.__Global.CompareContent(ANode.TagName, (byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE))
      {
        // Clearing first keeps nothing from earlier content once the load finishes.
        Clear();
        // The index returned by LoadAttributesFromNode is used as the Key Material child's
        // position.
        pAttrsChild = LoadAttributesFromNode(ANode);
        SBKMIPEncodingCommon.TElKMIPNode kmChild = ANode[pAttrsChild];
        // Children with unknown tags are skipped; if a tag appears twice, the later child wins
        // because each match overwrites the field.
        for (idx = (int)(0); idx <= (int)(kmChild.ChildNodesCount - 1); idx++)
        {
          if (SBBufferUtils.__Global.CompareContent(kmChild[idx].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RECOMMENDED_CURVE))
          {
            xInt = (int)(kmChild[idx].ValueAsInteger);
            // The range is checked here and again inside SetRecommendedCurve; both paths throw the
            // same error.
            if ((xInt >= (int)(1)) && (xInt <= (int)(68)))
              SetRecommendedCurve(xInt);
            else
              throw new SBKMIPConstants.EElKMIPError("Unknown Recommended Curve");
          }
          if (SBBufferUtils.__Global.CompareContent(kmChild[idx].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_D))
          {
            // FD is sized to the child's byte value, then filled only when that length is
            // positive.
            SBUtils.__Global.SetArrayLength(ref FD, (SBBufferUtils.__Global.Length(kmChild[idx].ValueAsByteArray)));
            if (SBBufferUtils.__Global.Length(FD) > 0)
              Buffer.BlockCopy(kmChild[idx].ValueAsByteArray, (int)(0), FD, (int)(0), SBBufferUtils.__Global.Length(kmChild[idx].ValueAsByteArray));
          }
        }
        // A missing curve or D throws here, leaving this object cleared or partly filled rather
        // than restored.
        if (!IsSet())
          throw new SBKMIPConstants.EElKMIPError("Invalid Key Value");
      }
      else
        throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
    } // LoadFromNode
    
    public override void Assign(TElKMIPKeyValue Source)
    {
      // Only the same class is accepted; any other key value kind throws.
      if (!(Source is TElKMIPTransparentECPrivateKeyValue))
        throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
      FAttributes.Assign(((TElKMIPTransparentECPrivateKeyValue)Source).FAttributes);
      // The curve is copied directly, bypassing the range check; a source still at 0 copies 0 and
      // makes this value's IsSet false.
      FRecommendedCurve = (int)(((TElKMIPTransparentECPrivateKeyValue)Source).RecommendedCurve);
      // D goes through SetD, so its bytes are copied into this object's field.
      SetD(((TElKMIPTransparentECPrivateKeyValue)Source).D);
    } // Assign
    
    /// <summary>
    /// Setting a value outside 1 to 68 throws.
    /// </summary>
    public int RecommendedCurve { 
      get { return FRecommendedCurve; }
      set { SetRecommendedCurve(value); }
    }
    
    public byte[] D { 
      // The getter hands back the field itself, not a copy.
      get { return FD; }
      set { SetD(value); }
    }
  } // TElKMIPTransparentECPrivateKeyValue
  
  /// <summary>
  /// Keeps four byte parts, P, Q, G and Y, all of which must be non-empty to save or to finish a
  /// load.
  /// </summary>
  public class TElKMIPTransparentDSAPublicKeyValue : TElKMIPBasePlaintextKeyValue {
    protected internal byte[] FP;
    protected internal byte[] FQ;
    protected internal byte[] FG;
    protected internal byte[] FY;
    protected internal void SetP(byte[] Value)
    {
      // Same pattern as the other setters: size to the input (null counts as 0), then copy when
      // non-empty.
      SBUtils.__Global.SetArrayLength(ref FP, ((Value != null)  ?  SBBufferUtils.__Global.Length(Value) : (int)(0)));
      if (((Value != null)) && (((Value != null)  ?  SBBufferUtils.__Global.Length(Value) : (int)(0)) > 0))
        Buffer.BlockCopy(Value, (int)(0), FP, (int)(0), ((Value != null)  ?  SBBufferUtils.__Global.Length(Value) : (int)(0)));
    } // SetP
    
    protected internal void SetQ(byte[] Value)
    {
      SBUtils.__Global.SetArrayLength(ref FQ, ((Value != null)  ?  SBBufferUtils.__Global.Length(Value) : (int)(0)));
      if (((Value != null)) && (((Value != null)  ?  SBBufferUtils.__Global.Length(Value) : (int)(0)) > 0))
        Buffer.BlockCopy(Value, (int)(0), FQ, (int)(0), ((Value != null)  ?  SBBufferUtils.__Global.Length(Value) : (int)(0)));
    } // SetQ
    
    protected internal void SetG(byte[] Value)
    {
      SBUtils.__Global.SetArrayLength(ref FG, ((Value != null)  ?  SBBufferUtils.__Global.Length(Value) : (int)(0)));
      if (((Value != null)) && (((Value != null)  ?  SBBufferUtils.__Global.Length(Value) : (int)(0)) > 0))
        Buffer.BlockCopy(Value, (int)(0), FG, (int)(0), ((Value != null)  ?  SBBufferUtils.__Global.Length(Value) : (int)(0)));
    } // SetG
    
    protected internal void SetY(byte[] Value)
    {
      SBUtils.__Global.SetArrayLength(ref FY, ((Value != null)  ?  SBBufferUtils.__Global.Length(Value) : (int)(0)));
      if (((Value != null)) && (((Value != null)  ?  SBBufferUtils.__Global.Length(Value) : (int)(0)) > 0))
        Buffer.BlockCopy(Value, (int)(0), FY, (int)(0), ((Value != null)  ?  SBBufferUtils.__Global.Length(Value) : (int)(0)));
    } // SetY
    
    protected internal override void Clear()
    {
      base.Clear();
      // All four parts become empty, so IsSet is false after Clear.
      FP = SBUtils.__Global.EmptyArray();
      FQ = SBUtils.__Global.EmptyArray();
      FG = SBUtils.__Global.EmptyArray();
      FY = SBUtils.__Global.EmptyArray();
    } // Clear
    
    /// <summary>
    /// Arguments default to null and are stored through CloneArray; Clear is not called, and since
    /// IsSet treats a null field as length 0, an instance built without all four parts reports
    /// unset.
    /// </summary>
    public TElKMIPTransparentDSAPublicKeyValue(byte[] P = null, byte[] Q = null, byte[] G = null, byte[] Y = null)  : base()
    {
      FP = SBBufferUtils.__Global.CloneArray(P);
      FQ = SBBufferUtils.__Global.CloneArray(Q);
      FG = SBBufferUtils.__Global.CloneArray(G);
      FY = SBBufferUtils.__Global.CloneArray(Y);
    } // Create
    
    public override bool IsSet()
    {
      bool Result = (bool)(false);
      // All four are checked; a single empty part, such as a missing G, makes the result false.
      Result = (bool)(((FP != null) ? FP.Length : (int)(0)) > 0 && ((FQ != null) ? FQ.Length : (int)(0)) > 0 && ((FG != null) ? FG.Length : (int)(0)) > 0 && ((FY != null) ? FY.Length : (int)(0)) > 0);
      return Result;
    } // IsSet
    
    public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
    {
      int kyChild = 0;
      if (!IsSet())
        throw new SBKMIPConstants.EElKMIPError("Invalid Key Value");
      ANode.TagName = (byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE.Clone();
      ANode.TagType = (byte)(SBKMIPEncodingCommon.__Global.SB_KMIP_TYPE_STRUCTURE);
      kyChild = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_MATERIAL));
      // Parts are written in the order P, Q, G, Y, each with type code 4.
      ANode[kyChild].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_P, (byte)(4), FP));
      ANode[kyChild].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Q, (byte)(4), FQ));
      ANode[kyChild].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_G, (byte)(4), FG));
      ANode[kyChild].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Y, (byte)(4), FY));
      if (FAttributes.IsSet())
        FAttributes.SaveToParentNode(ANode);
    } // SaveToNode
    
    public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
    {
      int pAttrsChild = 0;
      int idx = 0;
      if (SBBufferUtils.__Global.CompareContent(ANode.TagName, (byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE))
      {
        // Runs only after the tag matched, so a wrong tag leaves the old parts in place.
        Clear();
        pAttrsChild = LoadAttributesFromNode(ANode);
        SBKMIPEncodingCommon.TElKMIPNode kmChild = ANode[pAttrsChild];
        // Parts may arrive in any order; unknown tags are ignored and a repeated tag overwrites
        // the earlier one.
        for (idx = (int)(0); idx <= (int)(kmChild.ChildNodesCount - 1); idx++)
        {
          if (SBBufferUtils.__Global.CompareContent(kmChild[idx].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_P))
          {
            SBUtils.__Global.SetArrayLength(ref FP, (SBBufferUtils.__Global.Length(kmChild[idx].ValueAsByteArray)));
            if (SBBufferUtils.__Global.Length(FP) > 0)
              Buffer.BlockCopy(kmChild[idx].ValueAsByteArray, (int)(0), FP, (int)(0), SBBufferUtils.__Global.Length(kmChild[idx].ValueAsByteArray));
          }
          if (SBBufferUtils.__Global.CompareContent(kmChild[idx].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Q))
          {
            SBUtils.__Global.SetArrayLength(ref FQ, (SBBufferUtils.__Global.Length(kmChild[idx].ValueAsByteArray)));
            if (SBBufferUtils.__Global.Length(FQ) > 0)
              Buffer.BlockCopy(kmChild[idx].ValueAsByteArray, (int)(0), FQ, (int)(0), SBBufferUtils.__Global.Length(kmChild[idx].ValueAsByteArray));
          }
          if (SBBufferUtils.__Global.CompareContent(kmChild[idx].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_G))
          {
            SBUtils.__Global.SetArrayLength(ref FG, (SBBufferUtils.__Global.Length(kmChild[idx].ValueAsByteArray)));
            if (SBBufferUtils.__Global.Length(FG) > 0)
              Buffer.BlockCopy(kmChild[idx].ValueAsByteArray, (int)(0), FG, (int)(0), SBBufferUtils.__Global.Length(kmChild[idx].ValueAsByteArray));
          }
          if (SBBufferUtils.__Global.CompareContent(kmChild[idx].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Y))
          {
            SBUtils.__Global.SetArrayLength(ref FY, (SBBufferUtils.__Global.Length(kmChild[idx].ValueAsByteArray)));
            if (SBBufferUtils.__Global.Length(FY) > 0)
              Buffer.BlockCopy(kmChild[idx].ValueAsByteArray, (int)(0), FY, (int)(0), SBBufferUtils.__Global.Length(kmChild[idx].ValueAsByteArray));
          }
        }
        // Any of the four parts still empty after the loop throws.
        if (!IsSet())
          throw new SBKMIPConstants.EElKMIPError("Invalid Key Value");
      }
      else
        throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
    } // LoadFromNode
    
    public override void Assign(TElKMIPKeyValue Source)
    {
      if (!(Source is TElKMIPTransparentDSAPublicKeyValue))
        throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
      FAttributes.Assign(((TElKMIPTransparentDSAPublicKeyValue)Source).FAttributes);
      // Each part goes through its setter, so bytes are copied rather than the source's fields
      // shared.
      SetP(((TElKMIPTransparentDSAPublicKeyValue)Source).P);
      SetQ(((TElKMIPTransparentDSAPublicKeyValue)Source).Q);
      SetG(((TElKMIPTransparentDSAPublicKeyValue)Source).G);
      SetY(((TElKMIPTransparentDSAPublicKeyValue)Source).Y);
    } // Assign
    
    public byte[] P { 
      get { return FP; }
      set { SetP(value); }
    }
    
    public byte[] Q { 
      get { return FQ; }
      set { SetQ(value); }
    }
    
    public byte[] G { 
      get { return FG; }
      set { SetG(value); }
    }
    
    public byte[] Y { 
      get { return FY; }
      set { SetY(value); }
    }
  } // TElKMIPTransparentDSAPublicKeyValue
  
  /// <summary>
  /// Keeps a modulus and a public exponent as byte arrays; both must be non-empty to save or load.
  /// </summary>
  public class TElKMIPTransparentRSAPublicKeyValue : TElKMIPBasePlaintextKeyValue {
    protected internal byte[] FModulus;
    protected internal byte[] FPublicExponent;
    protected internal void SetModulus(byte[] Value)
    {
      SBUtils.__Global.SetArrayLength(ref FModulus, ((Value != null)  ?  SBBufferUtils.__Global.Length(Value) : (int)(0)));
      if (((Value != null)) && (((Value != null)  ?  SBBufferUtils.__Global.Length(Value) : (int)(0)) > 0))
        Buffer.BlockCopy(Value, (int)(0), FModulus, (int)(0), ((Value != null)  ?  SBBufferUtils.__Global.Length(Value) : (int)(0)));
    } // SetModulus
    
    protected internal void SetPublicExponent(byte[] Value)
    {
      SBUtils.__Global.SetArrayLength(ref FPublicExponent, ((Value != null)  ?  SBBufferUtils.__Global.Length(Value) : (int)(0)));
      if (((Value != null)) && (((Value != null)  ?  SBBufferUtils.__Global.Length(Value) : (int)(0)) > 0))
        Buffer.BlockCopy(Value, (int)(0), FPublicExponent, (int)(0), ((Value != null)  ?  SBBufferUtils.__Global.Length(Value) : (int)(0)));
    } // SetPublicExponent
    
    protected internal override void Clear()
    {
      base.Clear();
      FModulus = SBUtils.__Global.EmptyArray();
      FPublicExponent = SBUtils.__Global.EmptyArray();
    } // Clear
    
    public TElKMIPTransparentRSAPublicKeyValue(byte[] Modulus = null, byte[] PublicExponent = null)  : base()
    {
      // Clones the arguments without calling Clear; omitted arguments leave IsSet false.
      FModulus = SBBufferUtils.__Global.CloneArray(Modulus);
      FPublicExponent = SBBufferUtils.__Global.CloneArray(PublicExponent);
    } // Create
    
    public override bool IsSet()
    {
      bool Result = (bool)(false);
      // A non-empty modulus with an empty exponent, or the reverse, gives false.
      Result = (bool)(((FModulus != null) ? FModulus.Length : (int)(0)) > 0 && ((FPublicExponent != null) ? FPublicExponent.Length : (int)(0)) > 0);
      return Result;
    } // IsSet
    
    public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
    {
      int kyChild = 0;
      if (!IsSet())
        throw new SBKMIPConstants.EElKMIPError("Invalid Key Value");
      ANode.TagName = (byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE.Clone();
      ANode.TagType = (byte)(SBKMIPEncodingCommon.__Global.SB_KMIP_TYPE_STRUCTURE);
      kyChild = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_MATERIAL));
      // The modulus is written before the exponent, both with type code 4.
      ANode[kyChild].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_MODULUS, (byte)(4), FModulus));
      ANode[kyChild].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PUBLIC_EXPONENT, (byte)(4), FPublicExponent));
      if (FAttributes.IsSet())
        FAttributes.SaveToParentNode(ANode);
    } // SaveToNode
    
    public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
    {
      int pAttrsChild = 0;
      int idx = 0;
      if (SBBufferUtils.__Global.CompareContent(ANode.TagName, (byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE))
      {
        Clear();
        // The returned index is used as the Key Material child's position.
        pAttrsChild = LoadAttributesFromNode(ANode);
        SBKMIPEncodingCommon.TElKMIPNode kmChild = ANode[pAttrsChild];
        // Matching by tag makes child order irrelevant; a repeated tag keeps the last value.
        for (idx = (int)(0); idx <= (int)(kmChild.ChildNodesCount - 1); idx++)
        {
          if (SBBufferUtils.__Global.CompareContent(kmChild[idx].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_MODULUS))
          {
            SBUtils.__Global.SetArrayLength(ref FModulus, (SBBufferUtils.__Global.Length(kmChild[idx].ValueAsByteArray)));
            if (SBBufferUtils.__Global.Length(FModulus) > 0)
              Buffer.BlockCopy(kmChild[idx].ValueAsByteArray, (int)(0), FModulus, (int)(0), SBBufferUtils.__Global.Length(kmChild[idx].ValueAsByteArray));
          }
          if (SBBufferUtils.__Global.CompareContent(kmChild[idx].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PUBLIC_EXPONENT))
          {
            SBUtils.__Global.SetArrayLength(ref FPublicExponent, (SBBufferUtils.__Global.Length(kmChild[idx].ValueAsByteArray)));
            if (SBBufferUtils.__Global.Length(FPublicExponent) > 0)
              Buffer.BlockCopy(kmChild[idx].ValueAsByteArray, (int)(0), FPublicExponent, (int)(0), SBBufferUtils.__Global.Length(kmChild[idx].ValueAsByteArray));
          }
        }
        // Missing either part throws after the loop, leaving the fields cleared or partly filled.
        if (!IsSet())
          throw new SBKMIPConstants.EElKMIPError("Invalid Key Value");
      }
      else
        throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
    } // LoadFromNode
    
    public override void Assign(TElKMIPKeyValue Source)
    {
      if (!(Source is TElKMIPTransparentRSAPublicKeyValue))
        throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
      FAttributes.Assign(((TElKMIPTransparentRSAPublicKeyValue)Source).FAttributes);
      // Both parts are copied through their setters.
      SetModulus(((TElKMIPTransparentRSAPublicKeyValue)Source).Modulus);
      SetPublicExponent(((TElKMIPTransparentRSAPublicKeyValue)Source).PublicExponent);
    } // Assign
    
    public byte[] Modulus { 
      get { return FModulus; }
      set { SetModulus(value); }
    }
    
    public byte[] PublicExponent { 
      get { return FPublicExponent; }
      set { SetPublicExponent(value); }
    }
  } // TElKMIPTransparentRSAPublicKeyValue
  
  /// <summary>
  /// Keeps a curve number and a Q string; both must be present to save or to finish a load.
  /// </summary>
  public class TElKMIPTransparentECPublicKeyValue : TElKMIPBasePlaintextKeyValue {
    protected internal int FRecommendedCurve;
    protected internal byte[] FQString;
    protected internal void SetRecommendedCurve(int Value)
    {
      // Inclusive 1 to 68 check, as in the private EC key; out-of-range values throw and leave the
      // field unchanged.
      if ((Value >= (int)(1)) && (Value <= (int)(68)))
        FRecommendedCurve = Value;
      else
        throw new SBKMIPConstants.EElKMIPError("Unknown Recommended Curve");
    } // SetRecommendedCurve
    
    protected internal void SetQString(byte[] Value)
    {
      // Size-then-copy pattern; null or empty input leaves an empty Q string and IsSet false.
      SBUtils.__Global.SetArrayLength(ref FQString, ((Value != null)  ?  SBBufferUtils.__Global.Length(Value) : (int)(0)));
      if (((Value != null)) && (((Value != null)  ?  SBBufferUtils.__Global.Length(Value) : (int)(0)) > 0))
        Buffer.BlockCopy(Value, (int)(0), FQString, (int)(0), ((Value != null)  ?  SBBufferUtils.__Global.Length(Value) : (int)(0)));
    } // SetQString
    
    protected internal override void Clear()
    {
      base.Clear();
      FRecommendedCurve = (int)(0);
      FQString = SBUtils.__Global.EmptyArray();
    } // Clear
    
    public TElKMIPTransparentECPublicKeyValue()  : base()
    {
      // Starts cleared, so the curve is 0 and IsSet is false.
      Clear();
    } // !Create
    
    public TElKMIPTransparentECPublicKeyValue(int RecommendedCurve, byte[] QString)  : base()
    {
      // Clear is not called; the curve is validated before the Q string is stored.
      SetRecommendedCurve(RecommendedCurve);
      SetQString(QString);
    } // Create
    
    public override bool IsSet()
    {
      bool Result = (bool)(false);
      // Requires a positive curve and a non-empty Q string.
      Result = (bool)((FRecommendedCurve > (int)(0)) && (((FQString != null) ? FQString.Length : (int)(0)) > 0));
      return Result;
    } // IsSet
    
    public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
    {
      int kyChild = 0;
      if (!IsSet())
        throw new SBKMIPConstants.EElKMIPError("Invalid Key Value");
      ANode.TagName = (byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE.Clone();
      ANode.TagType = (byte)(SBKMIPEncodingCommon.__Global.SB_KMIP_TYPE_STRUCTURE);
      kyChild = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_MATERIAL));
      ANode[kyChild].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RECOMMENDED_CURVE, (byte)(SBKMIPEncodingCommon.__Global.SB_KMIP_TYPE_ENUMERATION), FRecommendedCurve, null));
      // The Q string is written with the named byte-string type constant, after the curve
      // enumeration.
      ANode[kyChild].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Q_STRING, (byte)(SBKMIPEncodingCommon.__Global.SB_KMIP_TYPE_BYTE_STRING), FQString));
      if (FAttributes.IsSet())
        FAttributes.SaveToParentNode(ANode);
    } // SaveToNode
    
    public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
    {
      int pAttrsChild = 0;
      int idx = 0;
      int xInt = 0;
      if (SBBufferUtils.__Global.CompareContent(ANode.TagName, (byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE))
      {
        Clear();
        pAttrsChild = LoadAttributesFromNode(ANode);
        SBKMIPEncodingCommon.TElKMIPNode kmChild = ANode[pAttrsChild];
        for (idx = (int)(0); idx <= (int)(kmChild.ChildNodesCount - 1); idx++)
        {
          if (SBBufferUtils.__Global.CompareContent(kmChild[idx].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RECOMMENDED_CURVE))
          {
            xInt = (int)(kmChild[idx].ValueAsInteger);
            // Double range check: an out-of-range curve in the node throws here before the setter
            // is reached.
            if ((xInt >= (int)(1)) && (xInt <= (int)(68)))
              SetRecommendedCurve(xInt);
            else
              throw new SBKMIPConstants.EElKMIPError("Unknown Recommended Curve");
          }
          if (SBBufferUtils.__Global.CompareContent(kmChild[idx].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Q_STRING))
          {
            SBUtils.__Global.SetArrayLength(ref FQString, (SBBufferUtils.__Global.Length(kmChild[idx].ValueAsByteArray)));
            if (SBBufferUtils.__Global.Length(FQString) > 0)
              Buffer.BlockCopy(kmChild[idx].ValueAsByteArray, (int)(0), FQString, (int)(0), SBBufferUtils.__Global.Length(kmChild[idx].ValueAsByteArray));
          }
        }
        // A node lacking either the curve or the Q string throws here.
        if (!IsSet())
          throw new SBKMIPConstants.EElKMIPError("Invalid Key Value");
      }
      else
        throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
    } // LoadFromNode
    
    public override void Assign(TElKMIPKeyValue Source)
    {
      if (!(Source is TElKMIPTransparentECPublicKeyValue))
        throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
      FAttributes.Assign(((TElKMIPTransparentECPublicKeyValue)Source).FAttributes);
      // The curve is copied without the range check, so a source at 0 yields an unset value.
      FRecommendedCurve = (int)(((TElKMIPTransparentECPublicKeyValue)Source).RecommendedCurve);
      SetQString(((TElKMIPTransparentECPublicKeyValue)Source).QString);
    } // Assign
    
    public int RecommendedCurve { 
      get { return FRecommendedCurve; }
      set { SetRecommendedCurve(value); }
    }
    
    public byte[] QString { 
      get { return FQString; }
      set { SetQString(value); }
    }
  } // TElKMIPTransparentECPublicKeyValue
} // namespace SBKMIPCommon
