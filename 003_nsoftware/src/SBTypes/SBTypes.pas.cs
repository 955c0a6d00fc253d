using System.Runtime.CompilerServices;

#if !MONO
using System.Runtime.ConstrainedExecution;
#endif
#if !NETCOMPACT
using System.Runtime.InteropServices.ComTypes;
#endif
using System.Security.Cryptography;
#if SB_POCKETPC || SB_PALMOS || MONO
using SBMessages;
#endif
using SBUtils;
using System.Net.Sockets;


namespace SBTypes
{
//type
	public delegate void TNotifyEvent(object Sender);

	public struct TSBUInt32Pair
	{
		public uint First;
		public uint Second;
	}

	public enum ByRefParamPattern 
	{ 
		Reference,
		Copy_,
		Invariable
	};

	public enum ConversionFlags 
	{
		strictConversion = 0,
		lenientConversion 
	};

	public enum TSBCaseConversion 
	{
		sccNone,
		sccLower,
		sccUpper
	};

	public enum ConversionResult 
	{
		conversionOK,
		sourceExhausted,
		targetExhausted,
		sourceIllegal
	};

	public enum TSBEOLMarker
    {
		emCRLF,
		emCR,
		emLF,
		emNone
    }

	public enum TSBFileTransferMode
	{
		ftmOverwrite,
		ftmSkip,
		ftmAppendToEnd,
		ftmResume,
		ftmOverwriteIfDiffSize,
		ftmSaveWithNewName,
		ftmRenameExistingTarget
	};

	public enum TSBFileCopyMode
	{
		fcmCopy,
		fcmCopyAndDeleteImmediate,
		fcmCopyAndDeleteOnCompletion
	}

	public enum TSBParamQuoteMode
    {
		pqmNone,
		pqmWithSpace,
		pqmAll
    }

	public enum TSBHostRole
    {
		hrNone,
		hrServer,
		hrClient,
		hrBoth
    }

	public enum TSBOperationErrorHandling
    {
		oehTryAllItems,
		oehStopOnFailure,
		oehIgnoreErrors
    }
	public delegate void TSBProgressFunc(long Total, long Current, object Data, ref bool Cancel);

	public delegate void TSBProgressEvent(object Sender, long Total, long Current, ref bool Cancel);
} // namespace SBTypes
