/*
 * Gets a timestamp through a caller-supplied event instead of a built-in transport. Timestamp
 * builds a request from the hash, or copies the hash bytes as they are when HashOnlyNeeded is set,
 * and writes it to a memory stream. It then invokes OnTimestampNeeded, which must fill the reply
 * stream and may report failure. The reply bytes are processed and checked against the hashed
 * data, and both streams are freed in the finally block.
 */
using System;
using System.Buffers;
using System.IO;
using System.Runtime.CompilerServices;
using TElBufferedStream = System.IO.MemoryStream;
using SBBaseClasses;
using SBCustomCertStorage;
using SBSharedResource;
using SBStrUtils;
using SBTSPCommon;
using SBTypes;
using SBUtils;
using SBX509;

namespace SBTSPClient
{
	[PopulateAsyncMethods(true)]
	public class TElFileTSPClient : TElCustomTSPClient
	{
		protected internal TSBTimestampNeededEvent FOnTimestampNeeded;
		
		protected internal bool FHashOnlyNeeded;

		public TElFileTSPClient(TSBComponentBase AOwner) : base()
		{
			// HashOnlyNeeded starts false, so by default Timestamp builds a full request from the
			// hash.
			FHashOnlyNeeded = false;
		}

		public TElFileTSPClient() : this(null)
		{
		}
		
		/// <summary>
		/// The main function of the class. Queries the TSA and returns the
		/// response.
		/// </summary>
		/// <param name="HashedData">Hashed data for which the timestamp needs
		/// to be calculated.</param>
		/// <param name="ServerResult">Indicates TSA response to the request.</param>
		/// <param name="FailureInfo">Failure details.</param>
		/// <param name="ReplyCMS">Contains the TSPToken if the status is 0.</param>
		/// <returns>0 in case of success. TSA error code in case the operation has
		/// failed (general error code is 83970).</returns>
		public override int Timestamp(byte[] HashedData, ref int ServerResult, ref int FailureInfo, ref byte[] ReplyCMS)
		{
			int result = 0;
			MemoryStream Request = null, Reply = null;
			byte[] ReqAsn = null;
			bool Success = false;
			string DebugInfo = "";
			// The outputs are reset first, so every early return leaves zeros and an empty
			// ReplyCMS.
			ServerResult = 0;
			FailureInfo = 0;
			ReplyCMS = new byte[0];
			// Without a handler or a hash algorithm no reply can be obtained, so both checks
			// return the same code before any stream is allocated.
			if (FOnTimestampNeeded == null)
			{
				result = 83971;
				DoTSPError(result, ServerResult, FailureInfo, "");
				return result;
			}

			if (FHashAlgorithm == 0)
			{
				result = 83971;
				DoTSPError(result, ServerResult, FailureInfo, "");
				return result;
			}

			Request = new MemoryStream();
			Reply = new MemoryStream();
			
			try
			{
				if (!HashOnlyNeeded)
				{
					result = CreateRequest(HashedData, ref ReqAsn);
					if (result != 0)
					{
						DoTSPError(result, ServerResult, FailureInfo, "");
						return result;
					}
					
					SBStreams.__Global.StreamWrite(Request, ReqAsn, 0, (ReqAsn == null) ? 0 : ReqAsn.Length);
				}
				else
				{
					// In hash-only mode no request is built; HashedData is copied as it is, and 4
					// is ORed into FOptions.
					SBStreams.__Global.StreamWrite(Request, HashedData, 0, (HashedData == null) ? 0 : HashedData.Length);
					FOptions |= 4;
				}
				
				// The write left the position at the end, so the stream is rewound for the handler
				// to read from the start.
				Request.Position = 0;
				// Success is preset to true, so a handler that never assigns it counts as having
				// succeeded.
				Success = true;
				FOnTimestampNeeded.Invoke(this, Request, Reply, ref Success);
				if (!Success)
				{
					result = 83970;
					DoTSPError(result, ServerResult, FailureInfo, "");
					return result;
				}
			
				// ReqAsn is reused as the reply buffer, sized to the whole Reply stream; an empty
				// reply gives length zero and takes the error branch below.
				SBUtils.__Global.SetLength(ref ReqAsn, (int)SBStreams.__Global.StreamSize(Reply));
				if (ReqAsn != null && ReqAsn.Length > 0)
				{
					// The handler's writes may leave Reply positioned at its end, so it is rewound
					// before reading.
					Reply.Position = 0;
					SBStreams.__Global.StreamRead(Reply, ReqAsn, 0, ReqAsn.Length);
				}
				else
				{
					result = 83973;
					DoTSPError(result, ServerResult, FailureInfo, "");
					return result;
				}
				
				result = ProcessReply(ReqAsn, out ServerResult, out FailureInfo, out ReplyCMS, out DebugInfo);
				if (result == 0)
				{
					// Matching runs only when the reply was processed without error, and its
					// result replaces the success code.
					result = MatchTSPRequirements(HashedData);
				}
				if (result != 0)
				{
					DoTSPError(result, ServerResult, FailureInfo, DebugInfo);
				}
			}
			finally
			{
				{
					// FreeAndNil takes an object by ref, so each stream goes through a temporary
					// and is cast back.
					object tempRef_Dispose = Request;
					SBUtils.__Global.FreeAndNil(ref tempRef_Dispose);
					Request = (MemoryStream)tempRef_Dispose;
				}
				{
					object tempRef_Dispose2 = Reply;
					SBUtils.__Global.FreeAndNil(ref tempRef_Dispose2);
					Reply = (MemoryStream)tempRef_Dispose2;
				}
			}

			return result;
		}
		#region Encapsulated fields

		public bool HashOnlyNeeded
		{
			get
			{
				return FHashOnlyNeeded;
			}

			set
			{
				FHashOnlyNeeded = value;
			}
		} // property HashOnlyNeeded
		#endregion

		#region Events

		public event TSBTimestampNeededEvent OnTimestampNeeded
		{
			add
			{
				// Handlers are combined, so every attached handler runs in order, sharing the same
				// streams and the same ref Success value.
				FOnTimestampNeeded = Delegate.Combine(FOnTimestampNeeded, value) as TSBTimestampNeededEvent;
			}

			remove
			{
				FOnTimestampNeeded = Delegate.Remove(FOnTimestampNeeded, value) as TSBTimestampNeededEvent;
			}
		} // event OnTimestampNeeded
		#endregion

	} // class TElFileTSPClient
} // namespace SBTSPClient
