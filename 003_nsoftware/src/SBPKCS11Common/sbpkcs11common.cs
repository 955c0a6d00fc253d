/*
 * Describes a PKCS#11 attribute (type, value pointer, value length) as a native structure whose
 * alignment, pointer and long sizes are set at construction, so it can be written to or read from
 * differing platform layouts.
 */
using System;
using SBUtils;
using SBDynStruct;
using SBStrUtils;
#pragma warning disable 1591

namespace SBPKCS11Common
{
  public partial class TPKCS11Attribute : SBDynStruct.TElDynStruct {
    
    public uint _type;
    
    public IntPtr pValue;
    
    public uint ulValueLen;
    
    /// <summary>
    /// Writes fields in the same order DoDeserialize reads them back.
    /// </summary>
    protected internal override void DoSerialize() {
      TPKCS11Attribute a = this;;
      a.WriteLongInt(_type);
      a.WritePtr(pValue);
      a.WriteLongInt(ulValueLen);
    }
    
    protected internal override void DoDeserialize() {
      TPKCS11Attribute a = this;;
      _type = unchecked((uint)a.ReadLongInt());
      pValue = a.ReadPtr(pValue); 
      ulValueLen = unchecked((uint)a.ReadLongInt());
    }
    
    public TPKCS11Attribute(int Alignment, int PointerSize, int LongIntSize, bool AnsiCPaddingMode) : base(Alignment, PointerSize, LongIntSize, AnsiCPaddingMode) {
      pValue = SBDynStruct.__Global.NullPtr();
      // Takes the larger of the two sizes, e.g. LongIntSize 4 and PointerSize 8 give 8.
      FMaxFieldLength = (int)SBUtils.__Global.Max((long)LongIntSize, (long)PointerSize);
    }
    
    public override void Destroy() {
      base.Destroy();
    }
  }
  
}

namespace SBPKCS11Common {
	#pragma warning restore 1591
}
