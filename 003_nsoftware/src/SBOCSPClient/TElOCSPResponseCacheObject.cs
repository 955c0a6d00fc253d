/*
 * Holds one cached OCSP response together with a reference count and an error code and message. It
 * starts with no response and zero counters. Its internal fields are updated by other code in the
 * assembly, while the properties only read them.
 */
namespace SBOCSPClient
{
	internal class TElOCSPResponseCacheObject
	{
		internal TElOCSPResponse FResponse;
		internal int FRefCount;
		internal int FErrorCode;
		internal string FErrorMessage;

		public TElOCSPResponseCacheObject()
		{
			FResponse = null;
			FRefCount = 0;
			FErrorCode = 0;
			FErrorMessage = "";
		}

		public TElOCSPResponse Response
		{
			get { return FResponse; }
		}

		public int RefCount
		{
			get { return FRefCount; }
		}

		public int ErrorCode
		{
			get { return FErrorCode; }
		}

		public string ErrorMessage
		{
			get { return FErrorMessage; }
		}
	}
}
