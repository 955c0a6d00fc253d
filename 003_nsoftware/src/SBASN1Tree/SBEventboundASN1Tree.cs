using System;
using SBASN1Tree;

using SBConstants;
using SBUtils;

namespace SBASN1Tree {

	/// <summary> This enum indicates the desired working mode </summary>
	public enum TSBASN1DataSourceType {
		/// <summary> The TElASN1StreamProcessor component will process watch data
		/// stored in the buffer. </summary>
		dstBuffer = 0,
		/// <summary> The TElASN1StreamProcessor component will read data from the
		/// specified stream object. </summary>
		dstStream = 1,
		/// <summary> The TElASN1StreamProcessor component will read data using the
		/// TSBASN1VirtualDataNeededEvent event. </summary>
		dstVirtual = 2,
		/// <summary> The TElASN1StreamProcessor component will process data
		/// of a reference that this class derived from TElASN1DataReference
		/// provides. (usually ContentInfo in signed or enveloped data)
		/// For decoding this structure use the instance of a TElASN1StreamProcessor. </summary>
		dstReference = 3
	}


	/// <summary> Specifies the display format for binary string representation. </summary>
	public enum TSBASN1DisplayFormat {
		/// <summary> Default display mode. Prints data as raw hex strings from TElASN1Tag object.
		/// Pereference is used for integer and string nodes. </summary>
		adfDefault = 0
	}


	/// <summary> This enumeration indicates the desired stream mode. The store stream
	/// mode is suitable when constructing streams. </summary>
	public enum TSBASN1StreamAccess {
		/// <summary> The store stream mode is suitable when constructing streams. </summary>
		saStoreStream = 0
	}


	/// <summary>
	/// Represents the method that will handle a TagBegin events.
	/// </summary>
	public delegate void TSBASN1StreamProcessorTagBeginEvent(object Sender, TElASN1TagInfo TagInfo, ref bool Skip);


	/// <summary>
	/// Represents the method that will handle a TagData event.
	/// </summary>
	public delegate void TSBASN1StreamProcessorTagDataEvent(object Sender, TElASN1TagInfo TagInfo, byte[] Buffer, int StartIndex, int Count, ref bool SkipRest);


	/// <summary>
	/// Represents the method that will handle a TagEnd event.
	/// </summary>
	public delegate void TSBASN1StreamProcessorTagEndEvent(object Sender, TElASN1TagInfo TagInfo);


	/// <summary>
	/// This enumeration contains the available actions the event handler should return
	/// in its Action parameter.
	/// </summary>
	public enum TSBASN1TagPathAction {
		/// <summary>
		/// Indicates that the component should advance to the next tag.
		/// </summary>
		tpaContinue,
		/// <summary>
		/// Indicates that the component should skip the tag and proceed to the next one.
		/// It hs no effect on primitive, non-constructed tags.
		/// </summary>
		tpaSkip,
		/// <summary>
		/// Indicates that the component should terminate the current operation.
		/// </summary>
		tpaTerminate
	}


	/// <summary>
	/// Represents the methods that will handle a TagPath event.
	/// </summary>
	public delegate void TSBASN1TagPathHandler(object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action);


	/// <summary>
	/// Represents the method that will handle a VirtualDataNeeded event.
	/// </summary>
	public delegate void TSBASN1VirtualDataNeededEvent(object Sender, long StartIndex, byte[] Buffer, int Offset, int MaxSize, ref int Read);
}
