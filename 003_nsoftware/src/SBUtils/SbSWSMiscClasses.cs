/*
 * Decodes a checksum-protected byte frame taken from a shared ArrayList stack, and holds a small
 * value container. ChecksumFrameDecoder pops one array and checks its length, a count byte and an
 * 8-byte trailing checksum. It then pushes three arrays back onto the same stack for whatever runs
 * next. Its MetaClass singleton lets callers get the type and create decoders without naming the
 * class. ValueBox holds a string, a byte array and a 64-bit integer that Assign takes from another
 * box.
 */
namespace SBUtils
{
using System;
using SBBufferUtils;
using SBConstants;
using SBLists;
using SBSmartCardCrypto;
using SBBaseClasses;
using SBUtils;

/// <summary>
/// TElSwSBaseProcessingUnit descendant.
///</summary>
/// 
    internal class ChecksumFrameDecoder : TElSwSBaseProcessingUnit 
    {
	    public override int Process(ArrayList Stack)
	    {int Result = 0;
	    try
	    	{
	    	 // Result starts at 81 and stays there for every rejected frame and for any caught
	    	 // exception; only a frame that passes every check reaches 12.
	    	 Result = 81;
	    	 byte[] ParsedData = __Global.SwSPopByteArray(Stack);
	    	 if ((0+((ParsedData!=null) ? ((System.Array)ParsedData).Length : 0)) < 18 )
	    	 	{
	    		 return Result;
	    		}
	    	 // The byte at Length-9, just before the 8 trailing checksum bytes, gives c. The frame
	    	 // must hold at least 17+c bytes: Length 30 with c 3 passes, while c 0 always fails.
	    	 int c = ParsedData[((0+((ParsedData!=null) ? ((System.Array)ParsedData).Length : 0))-9)];
	    	 if ( (c < 1) || ((0+((ParsedData!=null) ? ((System.Array)ParsedData).Length : 0)) < (17+c)) )
	    	 	{
	    		 return Result;
	    		}
	    	 byte[] macData = SBBufferUtils.__Global.CloneArray(ParsedData, 0, 8);
	    	 // The payload is Length-17-c bytes starting at offset 8. For Length 30 and c 3 that
	    	 // is 10 bytes, indexes 8 to 17.
	    	 byte[] payLoad = SBBufferUtils.__Global.CloneArray(ParsedData, 8, ((0+((ParsedData!=null) ? ((System.Array)ParsedData).Length : 0))-16)-1-c);
	    	 // The checksum covers everything except the last 8 bytes, and those last 8 bytes must
	    	 // equal it.
	    	 byte[] calculatedChecksum = __Global.SwSCalculateOuterChecksum(SBBufferUtils.__Global.CloneArray(ParsedData, 0, (0+((ParsedData!=null) ? ((System.Array)ParsedData).Length : 0))-8));
	    	 if (! SBBufferUtils.__Global.CompareContent(ParsedData, (0+((ParsedData!=null) ? ((System.Array)ParsedData).Length : 0))-8, 8, calculatedChecksum, 0, 0+((calculatedChecksum!=null) ? ((System.Array)calculatedChecksum).Length : 0)) )
	    	 	{
	    		 return Result;
	    		}
	    	 // This push order leaves payLoad on top of the stack, then macData, then the
	    	 // checksum.
	    	 __Global.SwSPushByteArray(Stack, calculatedChecksum);
	    	 __Global.SwSPushByteArray(Stack, macData);
	    	 __Global.SwSPushByteArray(Stack, payLoad);
	    	 Result = 12;
	    	} catch (Exception)
	    	{
	    	}
	    return Result;}

    	    /// <summary>
        /// Returns the common metaclass for all instances of this class.
        /// </summary>
        /// 
        /// <returns>
        /// metaclass
        ///</returns>
	    public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
	    {
            return MetaClass.Instance;
        }

        #region MetaClass

	    public new class MetaClass : TElSwSBaseProcessingUnit.MetaClass
	    {
	        public readonly static new MetaClass Instance = new MetaClass();

	        protected internal MetaClass()
	        {
	        }

	        public override Type ActualType()
	        {
	            return typeof(ChecksumFrameDecoder);
	        }

	        /// <summary>
	        /// Each call returns a new decoder, while Instance stays one shared MetaClass.
	        /// </summary>
	        public override Object @new()
	        {
	            return new ChecksumFrameDecoder();
	        }
	    }
	    #endregion
	}

internal class ValueBox : SBBaseClasses.TSBDisposableBase 
	{
        protected internal string StringValue;
        protected internal byte[] BytesValue;
        protected internal long Int64Value;
        
	    /// <summary>
	    /// Src must be non-null. BytesValue goes through CloneArray, while the string and integer
	    /// are assigned directly.
	    /// </summary>
	    protected internal void Assign(ValueBox Src)
	    {
	        StringValue = Src.StringValue;
	        BytesValue = SBBufferUtils.__Global.CloneArray(Src.BytesValue);
	        Int64Value = Src.Int64Value;
	    }
	}
}
