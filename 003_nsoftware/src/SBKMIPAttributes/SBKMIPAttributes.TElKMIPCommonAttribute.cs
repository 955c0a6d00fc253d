/*
 * Models a KMIP attribute whose value is one string and marks it as allowing multiple instances.
 * SaveToNode writes the base attribute fields, then adds an ATTRIBUTE_VALUE child node with type
 * code 7 that holds the string. LoadFromNode checks the tag, clears the attribute, lets the base
 * read its fields and takes the string from the child index the base returns. Saving and loading
 * both throw EElKMIPError when IsSet reports the attribute incomplete.
 */
using System;

using SBConstants;
using SBRandom;
using SBTypes;
using SBUtils;
using SBErrors;
using SBSHA;
using SBSymmetricCrypto;
using SBStrUtils;
using SBKMIPConstants;
using SBKMIPEncodingCommon;

namespace SBKMIPAttributes {
public class TElKMIPCommonAttribute : TElKMIPAttribute
{
  protected internal string FValue;
  
  protected internal override  void Clear()
  {
    base.Clear();
    FValue = "";
  }
  
  public TElKMIPCommonAttribute(string Name, string Value = "") : base()
  {
    FValue = Value;
    FName = Name;
    FMultiple = true;
  }
  
  public override  bool IsSet()
  {
    return base.IsSet();
  }
  
  public override  void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
  {
    if (!IsSet())
      throw new EElKMIPError("Invalid Attribute");
    base.SaveToNode(ANode, SaveIndex);
    // The value child is appended after the base fields, so it follows them in the node's
    // children.
    ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_VALUE, (byte) 7, FValue));
  }
  
  public override  void LoadFromNode(TElKMIPNode ANode)
  {
    TElKMIPCommonAttribute attribute = this;
    if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
    {
      Clear();
      int index = attribute.LoadFromBaseNode(ANode);
      // A negative index from LoadFromBaseNode is treated as an invalid attribute; otherwise that
      // child's string becomes the value.
      if (index >= 0)
        FValue = ANode[index].ValueAsString;
      else
        throw new EElKMIPError("Invalid Attribute");
      if (!IsSet())
        throw new EElKMIPError("Invalid Attribute");
    }
    else
      throw new EElKMIPError("Wrong Tag Name");
  }
  
  public override  void Assign(TElKMIPAttribute Source)
  {
    // Rejects other attribute types before anything is copied, so a failed Assign leaves this
    // object unchanged.
    if (!(Source is TElKMIPCommonAttribute))
      throw new EElKMIPError("Invalid type cast");
    base.Assign(Source);
    FName = (Source as TElKMIPCommonAttribute).Name;
    FValue = (Source as TElKMIPCommonAttribute).Value;
  }
  
  public string Name { get { return FName; } set { FName = value; } }
  
  public string Value { get { return FValue; } set { FValue = value; } }
  
}
}
