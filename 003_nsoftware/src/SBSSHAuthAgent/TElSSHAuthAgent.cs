/*
 * Wraps an SSH agent connection that a subclass provides through OpenConnection and QueryAgent.
 * The constructor uses these to load the agent's key list into FSSH2Keys. CalculateSignature sends
 * a sign request for one cached key and returns the signature bytes, or an empty array if the
 * agent refuses. ProcessForwarding relays framed requests from a forwarded channel to QueryAgent
 * and frames each reply. FExpectedSize carries state between ProcessForwarding calls when a 4-byte
 * length header arrives on its own.
 */
using System;
using SBUtils;
using SBArrayUtils;
using SBConstants;
using SBStrUtils;
using SBSSHClient;
using SBSSHCommon;

using SBSSHKeyStorage;
using SBSSHUtils;
using SBSSHConstants;
using SBSSHAuthAgent;
using SBSharedResource;
using SBBufferUtils;

namespace SBSSHAuthAgent
{
	public abstract class TElSSHAuthAgent : SBBaseClasses.TSBDisposableBase 
	{
		private const byte SSH_AGENT_FAILURE = 5;
		private const byte SSH_AGENTC_REQUEST_IDENTITIES = 11;
		private const byte SSH_AGENT_IDENTITIES_ANSWER = 12;
		private const byte SSH_AGENTC_SIGN_REQUEST = 13;
		private const byte SSH_AGENT_SIGN_RESPONSE = 14;
		
		/// <summary>
		/// Nonzero only after a call received a bare 4-byte length header. It holds that length so
		/// the next ProcessForwarding call treats its whole buffer as the message body, and that
		/// call resets it to zero.
		/// </summary>
		protected uint FExpectedSize;
		
		protected TElSSHAuthAgentSSH2Key[] FSSH2Keys;
		
		protected abstract bool OpenConnection();
		
		protected abstract byte QueryAgent(byte ARequest, byte[] ARequestData, out byte[] AResponseData);
		
		protected void InitSSH2Keys()
		{
			byte[] LRespData;
			byte LResult;
			uint LDataLen;
			uint LOffset;
			int i;
			// The identities request has no payload. Any reply code other than the identities
			// answer leaves FSSH2Keys unchanged.
			LResult = QueryAgent(SSH_AGENTC_REQUEST_IDENTITIES, SBUtils.__Global.EmptyArray(), out LRespData);
			if (LResult != SSH_AGENT_IDENTITIES_ANSWER)
				return;
			try
			{
				LDataLen = (uint) (!(LRespData != null) ? 0 : LRespData.Length);
				LOffset = 0;
				uint src = SBSSHUtils.__Global.ReadLength(LRespData, (int)LOffset, (int)LDataLen);
				// every key entry carries at least two 4-byte length fields
				if ((LDataLen < 4) || (src > (LDataLen - 4) / 8))
					return;
				// With 36 bytes of data, (36 - 4) / 8 = 4, so a count above 4 was already
				// rejected. A count of 0 gives an empty array.
				FSSH2Keys = new TElSSHAuthAgentSSH2Key[(int)src];
				LOffset += 4;
				i = 0;
				for (var stop = (FSSH2Keys != null ? FSSH2Keys.Length : 0) - 1; i <= stop; i++)
				{
					// Each read starts at LOffset. The offset then advances by the buffer's length
					// plus 4 for its length prefix, so every advance must stay after its read.
					FSSH2Keys[i].FPublicKey = SBSSHUtils.__Global.ReadBuffer(LRespData, (int)LOffset, (int)LDataLen);
					FSSH2Keys[i].FComment = SBSSHUtils.__Global.ReadBuffer(FSSH2Keys[i].FPublicKey, 0, (FSSH2Keys[i].FPublicKey != null ? FSSH2Keys[i].FPublicKey.Length : 0));
					LOffset += (uint) ((FSSH2Keys[i].FPublicKey != null ? FSSH2Keys[i].FPublicKey.Length : 0) + 4);
					FSSH2Keys[i].FPrivateKey = SBSSHUtils.__Global.ReadBuffer(LRespData, (int)LOffset, (int)LDataLen);
					LOffset += (uint) ((FSSH2Keys[i].FPrivateKey != null ? FSSH2Keys[i].FPrivateKey.Length : 0) + 4);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref LRespData);
			}
		}
		
		protected int GetCount()
		{
			return (FSSH2Keys != null ? FSSH2Keys.Length : 0);
		}
		
		protected TElSSHAuthAgentSSH2Key GetSSH2Key(int AIndex)
		{
			return FSSH2Keys[AIndex];
		}
		
		public TElSSHAuthAgent()
			: base()
		{
			// The subclass overrides run here during base construction, before any subclass
			// constructor body. If OpenConnection returns false, FSSH2Keys stays null and Count is
			// 0.
			FExpectedSize = 0;
			if(OpenConnection())
				InitSSH2Keys();
		}
		
		public override void Destroy()
		{
			int i;
			for (i = 0; i <= (FSSH2Keys != null ? FSSH2Keys.Length : 0) - 1; i++)
			{
				SBUtils.__Global.ReleaseArray(ref FSSH2Keys[i].FComment);
				SBUtils.__Global.ReleaseArray(ref FSSH2Keys[i].FPublicKey);
				SBUtils.__Global.ReleaseArray(ref FSSH2Keys[i].FPrivateKey);
			}
			// SetLength takes a ref object, so the array goes through an object variable and is
			// cast back into the typed field.
			object LKeys = FSSH2Keys;
			SBUtils.__Global.SetLength(ref LKeys, 0);
			FSSH2Keys = (TElSSHAuthAgentSSH2Key[])LKeys;
			base.Destroy();
		}
		
		public byte[] CalculateSignature(int AKeyIndex, byte[] ASessionID, byte[] APacket, int AgentFlags)
		{
			byte[] LBlob, LBlobStr, LKeyBlob;
			byte[] LSessionID = null;
			byte[] response = { };
			byte[] blob2 = { };
			byte[] LAgentFlags;
			byte LResponse;
			
			try
			{
				SBUtils.__Global.SetLength(ref LSessionID, (ASessionID != null ? ASessionID.Length : 0));
				SBBufferUtils.__Global.SBMove(ASessionID, 0, LSessionID, 0, (LSessionID != null ? LSessionID.Length : 0));
				LSessionID = SBSSHUtils.__Global.WriteString(LSessionID, false);
				LBlob = SBBufferUtils.__Global.SBConcatArrays(LSessionID, APacket);
				
				LKeyBlob = SBSSHUtils.__Global.WriteString(FSSH2Keys[AKeyIndex].FPublicKey, false);
				LBlobStr = SBSSHUtils.__Global.WriteString(LBlob, false);
				// The request is the encoded key blob, then the encoded session-ID-plus-packet
				// data, then the flags as four big-endian bytes.
				LAgentFlags = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint) AgentFlags);
				blob2 = SBBufferUtils.__Global.SBConcatArrays(LKeyBlob, LBlobStr, LAgentFlags);
				
				// These intermediate arrays are freed before the agent call, and blob2 is freed in
				// finally, so only response leaves the method.
				SBUtils.__Global.ReleaseArray(ref LSessionID);
				SBUtils.__Global.ReleaseArray(ref LKeyBlob);
				SBUtils.__Global.ReleaseArray(ref LBlobStr);
				SBUtils.__Global.ReleaseArray(ref LAgentFlags);
				SBUtils.__Global.ReleaseArray(ref LBlob);
				LResponse = QueryAgent(SSH_AGENTC_SIGN_REQUEST, blob2, out response);
				if (LResponse != SSH_AGENT_SIGN_RESPONSE)
					SBUtils.__Global.SetLength(ref response, 0);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref blob2);
			}
			return response;
		}
		
		public bool ProcessForwarding(byte[] Request, int Offset, int Size, out byte[] Response)
		{
			byte[] LData;
			uint LMsgLen;
			byte LQuery;
			byte[] LStr;
			uint LMsgOffset;
			bool nfxres;
			LData = null;
			LMsgOffset = (uint)Offset;
			Response = SBUtils.__Global.EmptyArray();
			nfxres = true;
			// With no pending length, the buffer must begin with a 4-byte length. A length of
			// zero, or one larger than the bytes after the header, gets the failure reply.
			if (FExpectedSize == 0)
			{
				if (Size < 4)
				{
					LenReqInvalid(ref Response);
					return nfxres;
				}
				
				LMsgLen = SBSSHUtils.__Global.ReadLength(Request, Offset, Size);
				if (LMsgLen == 0) 
				{
					LenReqInvalid(ref Response);
					return nfxres;
				}
				// Example: a 4-byte buffer holding length 9 stores 9 and returns false. The next
				// call then reads its request code and 8 payload bytes starting at Offset.
				if (Size == 4) 
				{
					FExpectedSize = LMsgLen;
					nfxres = false;
					return nfxres;
				}
				else
				{
					if (LMsgLen > (Size - 4)) 
					{
						LenReqInvalid(ref Response);
						return nfxres;
					}	
				}
				LMsgOffset += 4;
			}
			else
			{
				LMsgLen = FExpectedSize;
				FExpectedSize = 0;
				if (LMsgLen > Size) 
				{
					LenReqInvalid(ref Response);
					return nfxres;
				}
			}
			// The first message byte is the request code, and the remaining LMsgLen - 1 bytes are
			// the payload.
			LQuery = Request[LMsgOffset];
			LMsgOffset++;
			if (LMsgLen == 1)
				LStr = SBUtils.__Global.EmptyArray();
			else
				LStr = SBBufferUtils.__Global.NewByteArray((int) (LMsgLen - 1));
			SBBufferUtils.__Global.SBMove(Request, (int) LMsgOffset, LStr, 0, (LStr != null ? LStr.Length : 0));
			
			try
			{
				LQuery = QueryAgent(LQuery, LStr, out LData);
				// The reply is 5 bytes longer than the agent data. Byte 4 holds the agent's reply
				// code and the data starts at offset 5.
				SBUtils.__Global.SetLength(ref Response, (LData != null ? LData.Length : 0) + 5);
				
				__Global.K((uint) ((LData != null ? LData.Length : 0) + 1), ref Response, 0);
				Response[4] = LQuery;
				SBBufferUtils.__Global.SBMove(LData, 0, Response, 5, (LData != null ? LData.Length : 0));
			}
			catch (System.Exception)
			{
				LenReqInvalid(ref Response);
			}
			
			SBUtils.__Global.ReleaseArray(ref LStr);
			SBUtils.__Global.ReleaseArray(ref LData);
			return nfxres;
		}
		
		public int Count
		{
			get { return GetCount(); }
		}
		
		[System.Runtime.CompilerServices.IndexerName("SSH2Keys")]
		public TElSSHAuthAgentSSH2Key this[int AIndex] //read-only
		{
			get { return GetSSH2Key(AIndex); }
		}

		/// <summary>
		/// Builds the 5-byte failure reply: big-endian length 1 followed by the failure code.
		/// </summary>
		private void LenReqInvalid(ref byte[] Response)
		{
			Response = SBBufferUtils.__Global.NewByteArray(5);
			Response[0] = 0;
			Response[1] = 0;
			Response[2] = 0;
			Response[3] = 1;
			Response[4] = SSH_AGENT_FAILURE;
		}
	}
}
