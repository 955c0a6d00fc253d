// Written from its callers: the TSP client base is absent from the first commit. Only the members
// TElFileTSPClient.Timestamp and Core/CommonHelpers.SetupVirtualTSPClient call: the RFC 3161 TimeStampReq for a hash
// (version 1, message imprint, requested policy, nonce, certReq), the TimeStampResp reader (status, failure info, token
// read through TSPInfo.ParseCMS), the imprint/nonce match and the error event. Options bit 4 skips the nonce match.
using SBASN1Tree;

namespace SBTSPClient
{
	public class TElCustomTSPClient : SBTSPCommon.TElTSPClass
	{
		protected internal int FHashAlgorithm;
		protected internal int FOptions;
		protected internal byte[] FReqPolicy;
		protected internal bool FIncludeCertificates;
		protected internal byte[] FRequestNonce;
		protected internal TElClientTSPInfo FTSPInfo;
		protected internal TSBTSPErrorEvent FOnTSPError;
		protected internal byte[] FReplyBlob;

		public TElCustomTSPClient() : base()
		{
			FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
			FTSPInfo = new TElClientTSPInfo();
		}

		public override void Destroy()
		{
			object O = FTSPInfo;
			SBUtils.__Global.FreeAndNil(ref O);
			FTSPInfo = null;
			base.Destroy();
		}

		public int HashAlgorithm { get { return FHashAlgorithm; } set { FHashAlgorithm = value; } }
		public int Options { get { return FOptions; } set { FOptions = value; } }
		public byte[] ReqPolicy { get { return FReqPolicy; } set { FReqPolicy = SBBufferUtils.__Global.CloneArray(value); } }
		public bool IncludeCertificates { get { return FIncludeCertificates; } set { FIncludeCertificates = value; } }
		public TElClientTSPInfo TSPInfo { get { return FTSPInfo; } }
		/// <summary>The last TimeStampResp as received.</summary>
		public byte[] ReplyBlob { get { return FReplyBlob; } }

		public event TSBTSPErrorEvent OnTSPError
		{
			add { FOnTSPError = (TSBTSPErrorEvent)System.Delegate.Combine(FOnTSPError, value); }
			remove { FOnTSPError = (TSBTSPErrorEvent)System.Delegate.Remove(FOnTSPError, value); }
		}

		protected internal void DoTSPError(int ResultCode, int ServerResult, int FailureInfo, string StatusString)
		{
			if (FOnTSPError != null)
				FOnTSPError(this, ResultCode, ServerResult, FailureInfo, StatusString);
		}

		public virtual int Timestamp(byte[] HashedData, ref int ServerResult, ref int FailureInfo, ref byte[] ReplyCMS)
		{
			ServerResult = 0;
			FailureInfo = 0;
			ReplyCMS = new byte[0];
			return SBTSPCommon.__Global.SB_TSP_ERROR_NO_PARAMETERS;
		}

		/// <summary>Builds the DER TimeStampReq for HashedData (a digest made with HashAlgorithm) with a fresh nonce.</summary>
		protected internal int CreateRequest(byte[] HashedData, ref byte[] Request)
		{
			byte[] OID = SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlgorithm);
			if (OID == null || OID.Length == 0 || HashedData == null || HashedData.Length == 0)
				return SBTSPCommon.__Global.SB_TSP_ERROR_NO_PARAMETERS;
			FRequestNonce = new byte[8];
			SBRandom.__Global.SBRndGenerate(FRequestNonce, 0, 8);
			FRequestNonce[0] = (byte)((FRequestNonce[0] | 1) & 127);
			System.Collections.Generic.List<byte[]> L = new System.Collections.Generic.List<byte[]>();
			L.Add(SBASN1.__Global.WriteInteger(1, 2));
			L.Add(SBASN1.__Global.WriteArraySequence(new byte[][] {
				SBASN1.__Global.WriteArraySequence(new byte[][] { SBASN1.__Global.WriteOID(OID), SBASN1.__Global.WriteNULL() }),
				SBASN1.__Global.WriteOctetString(HashedData) }));
			if (FReqPolicy != null && FReqPolicy.Length > 0)
				L.Add(SBASN1.__Global.WriteOID(FReqPolicy));
			L.Add(SBASN1.__Global.WritePrimitive(2, FRequestNonce));
			if (FIncludeCertificates)
				L.Add(SBASN1.__Global.WritePrimitive(1, new byte[] { 255 }));
			Request = SBASN1.__Global.WriteArraySequence(L.ToArray());
			return 0;
		}

		/// <summary>Reads a DER TimeStampResp: the status (0 granted, 1 with modifications), failure info, status text
		/// and the token, which TSPInfo parses. 83973 for a reply that is no TimeStampResp, 81925 for a rejected one.</summary>
		protected internal int ProcessReply(byte[] Reply, out int ServerResult, out int FailureInfo, out byte[] ReplyCMS, out string DebugInfo)
		{
			ServerResult = 0;
			FailureInfo = 0;
			ReplyCMS = new byte[0];
			DebugInfo = "";
			FReplyBlob = SBBufferUtils.__Global.CloneArray(Reply);
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				TElASN1ConstrainedTag R, S;
				if (!Tag.LoadFromBuffer(Reply) || Tag.Count != 1 || !Tag.GetField(0).CheckType(48, true)
					|| (R = (TElASN1ConstrainedTag)Tag.GetField(0)).Count < 1 || !R.GetField(0).CheckType(48, true)
					|| (S = (TElASN1ConstrainedTag)R.GetField(0)).Count < 1 || !S.GetField(0).CheckType(2, false))
					return SBTSPCommon.__Global.SB_TSP_ERROR_WRONG_DATA;
				ServerResult = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)S.GetField(0));
				for (int i = 1; i < S.Count; i++)
				{
					TElASN1CustomTag F = S.GetField(i);
					if (F.CheckType(3, false))
					{
						// PKIFailureInfo: the number of the first bit set (the tfi* constants; bit 0 is the first octet's top bit).
						byte[] B = ((TElASN1SimpleTag)F).Content;
						for (int j = 8; j < B.Length * 8; j++)
							if ((B[j / 8] & (128 >> (j % 8))) != 0)
							{
								FailureInfo = j - 8;
								break;
							}
					}
					else if (F.CheckType(48, true))
						for (int j = 0; j < ((TElASN1ConstrainedTag)F).Count; j++)
							DebugInfo = DebugInfo + SBStrUtils.__Global.UTF8ToStr(((TElASN1SimpleTag)((TElASN1ConstrainedTag)F).GetField(j)).Content);
				}
				if (ServerResult != 0 && ServerResult != 1)
					return SBTSPCommon.__Global.SB_TSP_ERROR_REQUEST_REJECTED;
				if (R.Count < 2 || !R.GetField(1).CheckType(48, true))
					return SBTSPCommon.__Global.SB_TSP_ERROR_WRONG_DATA;
				int Size = 0;
				R.GetField(1).SaveToBuffer(ref ReplyCMS, ref Size);
				SBUtils.__Global.SetLength(ref ReplyCMS, Size);
				R.GetField(1).SaveToBuffer(ref ReplyCMS, ref Size);
				return FTSPInfo.ParseCMS(ReplyCMS);
			}
			finally
			{
				object O = Tag;
				SBUtils.__Global.FreeAndNil(ref O);
			}
		}

		/// <summary>0 when the token's imprint is HashedData and (unless Options has bit 4) its nonce is the request's.</summary>
		protected internal int MatchTSPRequirements(byte[] HashedData)
		{
			if (!SBBufferUtils.__Global.CompareContent(FTSPInfo.HashedData, HashedData))
				return SBTSPCommon.__Global.SB_TSP_ERROR_WRONG_IMPRINT;
			if ((FOptions & 4) == 0 && !SBBufferUtils.__Global.CompareContent(FTSPInfo.Nonce, FRequestNonce))
				return SBTSPCommon.__Global.SB_TSP_ERROR_WRONG_NONCE;
			return 0;
		}
	}
}
