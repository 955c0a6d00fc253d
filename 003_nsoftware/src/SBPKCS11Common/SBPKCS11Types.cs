/*
 * Two fixed-field records built on TElDynStruct. In each, DoSerialize writes the fields in
 * declaration order through WriteLongInt and WritePtr, and DoDeserialize reads them back in that
 * same order. Sizes and padding follow the Alignment, PointerSize, LongIntSize and
 * AnsiCPaddingMode values that each constructor passes to the base.
 */
using System;
using SBDynStruct;
using SBUtils;

namespace SBPKCS11Common
{
	public class TPKCS11RSAPKCSOAEPParams: TElDynStruct
	{
		public UInt32 hashAlg;
		public UInt32 mgf;
		public UInt32 source;
		public IntPtr sourceData;
		public UInt32 sourceDataLen;

		protected internal override void DoSerialize()
		{
			// The write order here must match the read order in DoDeserialize, since adding or
			// moving one call without the other shifts every later field.
			WriteLongInt(hashAlg);
			WriteLongInt(mgf);
			WriteLongInt(source);
			WritePtr(sourceData);
			WriteLongInt(sourceDataLen);
		}

		protected internal override void DoDeserialize()
		{
			hashAlg = ((uint)ReadLongInt());
			mgf = ((uint)ReadLongInt());
			source = ((uint)ReadLongInt());
			sourceData = ReadPtr();
			sourceDataLen = ((uint)ReadLongInt());
		}

		public TPKCS11RSAPKCSOAEPParams ( int Alignment, int PointerSize, int LongIntSize, 
			bool AnsiCPaddingMode):base(Alignment, PointerSize, LongIntSize, AnsiCPaddingMode)
        {
		}

		public override void Destroy()
		{
			base.Destroy();
		}
	}

	public class SB_CK_MECHANISM: TElDynStruct
	{
		public UInt32 mechanism;
		public IntPtr pParameter;
		public UInt32 ulParameterLen;

		protected internal override void DoSerialize()
		{
			WriteLongInt(mechanism);
			WritePtr(pParameter);
			WriteLongInt(ulParameterLen);
		}

		protected internal override void DoDeserialize()
		{
			mechanism = ((uint)ReadLongInt());
			pParameter =  ReadPtr(pParameter);
			ulParameterLen = ((uint)ReadLongInt());
		}

		public SB_CK_MECHANISM(int Alignment, int PointerSize, int LongIntSize, bool AnsiCPaddingMode) : 
			base(Alignment, PointerSize, LongIntSize, AnsiCPaddingMode)
		{
			// Starts with a null parameter pointer and sets FMaxFieldLength to the larger of the
			// long and pointer sizes; for example, LongIntSize 4 and PointerSize 8 give 8.
			pParameter = SBDynStruct.__Global.NullPtr();
			FMaxFieldLength = (int)SBUtils.__Global.Max((long)LongIntSize, (long)PointerSize);
		}

		public override void Destroy()
		{
			base.Destroy();
		}
	}
}
