using System;
using SBASN1;

using SBConstants;
using SBUtils;

namespace SBASN1 {

	/// <summary>
	/// Represents the method that handles the OnData event of <see cref="TElASN1ConstrainedTag"/>.
	/// </summary>
	public delegate void TSBASN1DataAvailableEvent(object Sender, byte TagID, long DataLen, ref bool ReturnData, ref object UserData);


	/// <summary>
	/// Represents the method that will handle the OnCompleted event of <see cref="TElASN1ConstrainedTag"/>.
	/// </summary>
	public delegate void TSBASN1DataCompletedEvent(object Sender, object UserData);


	/// <summary>
	/// Represents the method that handles a data event of <see cref="TElASN1ConstrainedTag"/>.
	/// </summary>
	public delegate void TSBASN1DataEvent(object Sender, object UserData, byte[] Buffer, int StartIndex, int Count, ref bool SkipRest);


	/// <summary>
	/// Represents the method that will handle the OnRead event of <see cref="TElASN1SimpleTag"/>.
	/// </summary>
	public delegate void TSBASN1ReadEvent(object Sender, byte[] Buffer, ref int Size);


	/// <summary>
	/// Represents the method that will handle the OnSkipData event of <see cref="TElASN1SimpleTag"/>.
	/// </summary>
	public delegate void TSBASN1SkipEvent(object Sender, ref long Count);


	/// <summary>
	/// Represents the method that will handle the OnTag event of <see cref="TElASN1SimpleTag"/>.
	/// </summary>
	public delegate void TSBASN1TagEvent(object Sender, short TagType, bool TagConstrained, uint Tag, long Size, byte[] Data, int BitRest, ref bool Valid);


	/// <summary>
	/// For internal use only.
	/// </summary>
	public delegate void TSBASN1TagHeaderEvent(object Sender, byte TagID, long TagLen, int HeaderLen, bool UndefLen);


	/// <summary>
	/// Represents the method that will handle an ASN.1 tag callback function.
	/// </summary>
	/// <param name="Stream"> pointer to the stream </param>
	/// <param name="TagType"> the data type of the tag received </param>
	/// <param name="TagConstrained"> indicates whether the tag is constrained or not </param>
	/// <param name="Tag"> the tag identifier </param>
	/// <param name="TagSize"> the size of the tag data </param>
	/// <param name="Size"> the size of the structural component that encloses the tag
	/// </param>
	/// <param name="Data"> a pointer to the tag data </param>
	/// <param name="BitRest"> if this is a bit string tag, indicates how many free bits remain
	/// after the end of the tag data </param>
	/// <returns> When this event handler returns a value of True, the ASN.1 parsing engine will exit
	/// immediately. When this event handler returns False, all the other tags, if any, will be
	/// processed. </returns>
	public delegate bool asn1tCallBackFunc(byte[] Stream, short TagType, bool TagConstrained, byte[] Tag, int TagSize, int Size, byte[] Data, int BitRest);


	/// <summary>
	/// Represents the method that will handle an ASN.1 read callback function.
	/// </summary>
	/// <param name="Stream"> pointer to the stream </param>
	/// <param name="Data"> a pointer to the buffer where to write the data read </param>
	/// <param name="Size"> the number of bytes to read </param>
	/// <returns> the number of bytes read </returns>
	public delegate int asn1tReadFunc(byte[] Stream, byte[] Data, int Size);


	/// <summary>
	/// Represents the method that will handle an ASN.1 write callback function.
	/// </summary>
	/// <param name="Stream"> pointer to the stream </param>
	/// <param name="Data"> a pointer to the buffer with the data to write </param>
	/// <param name="Size"> the number of bytes to write </param>
	public delegate void asn1tWriteFunc(byte[] Stream, byte[] Data, int Size, int FromIndex = 0);
}
