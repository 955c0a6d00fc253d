/*
 * Keeps the state of a TLS certificate-status extension and turns it into wire bytes: a list of
 * request entries (each with responder IDs and raw extension bytes) and a list of response byte
 * arrays. The constructor and Clear seed each list with one empty entry, so the first-item
 * accessors have something to read, while ClearLists leaves both lists empty. GetExtensionType and
 * GetExtensionData read the server flag, the status type and the list sizes to decide the type
 * number and layout. Assign rebuilds both lists from another instance of the same class.
 */
using System;



using System.Collections;

using SBUtils;


using SBBufferUtils;

using SBLists;

using SBConstants;

using SBSSLCommon;

using SBBaseClasses;



namespace SBSSLCommon
{
	/// <summary>
	///  This class represents Certificate Status Request SSL extension.
	/// </summary>
	public class TElCertificateStatusSSLExtension : TElCustomSSLExtension
	{
		
		/// <summary>
		/// Picks the per-item tag byte in client output, and on the server side whether the single
		/// response is written at all.
		/// </summary>
		internal TSBCertificateStatusType FStatusType;
		/// <summary>
		/// Response bodies, indexed from 0; entry 0 is what OCSPResponse reads and writes.
		/// </summary>
		internal SBLists.TElByteArrayList FOCSPResponseList;
		/// <summary>
		/// Holds TElSSLOCSPStatusRequest objects that this instance frees itself, in ClearLists and
		/// RemoveOCSPStatusRequest.
		/// </summary>
		internal SBLists.ArrayList FOCSPStatusRequestList;
		
		/// <summary>
		/// Treats a null buffer as zero length, so the length-prefix code below can handle absent
		/// IDs or extensions.
		/// </summary>
		private static int LengthOf(byte[] Buffer)
		{
			return (null == Buffer ? 0 : Buffer.Length);
		}
		
		/// <summary>
		/// Needs at least one response entry; setting OCSPResponseCount to 0 leaves nothing at
		/// index 0.
		/// </summary>
		internal byte[] GetOCSPResponse()
		{
			byte[] result;
			result = FOCSPResponseList[0];
			return result;
		}
		
		internal void SetOCSPResponse(byte[] Value)
		{
			FOCSPResponseList[0] = SBBufferUtils.__Global.CloneArray(Value);
		}
		
		internal TElSSLOCSPStatusRequest GetFirstOCSPStatusRequest()
		{
			TElSSLOCSPStatusRequest result;
			result = FOCSPStatusRequestList[0] as TElSSLOCSPStatusRequest;
			return result;
		}
		
		internal int GetOCSPStatusRequestCount()
		{
			int result;
			result = FOCSPStatusRequestList.Count;
			return result;
		}
		
		internal int GetOCSPResponseCount()
		{
			int result;
			result = FOCSPResponseList.Count;
			return result;
		}
		
		/// <summary>
		/// Shrinks by deleting from the end, or grows by appending empty arrays; for example, going
		/// from 1 to 3 adds two empty entries after the existing one.
		/// </summary>
		internal void SetOCSPResponseCount(int Value)
		{
			if (Value < FOCSPResponseList.Count) {
				while (FOCSPResponseList.Count > Value) {
					FOCSPResponseList.Delete(FOCSPResponseList.Count - 1);
				}
			} else
				if (Value > FOCSPResponseList.Count) {
					while (FOCSPResponseList.Count < Value) {
						FOCSPResponseList.Add(SBUtils.__Global.EmptyArray());
					}
				}
		}
		
		public TElSSLOCSPStatusRequest GetOCSPStatusRequest(int Index)
		{
			TElSSLOCSPStatusRequest result;
			result = FOCSPStatusRequestList[Index] as TElSSLOCSPStatusRequest;
			return result;
		}
		
		public byte[] GetOCSPResponses(int Index)
		{
			byte[] result;
			result = FOCSPResponseList[Index];
			return result;
		}
		
		public void SetOCSPResponses(int Index, byte[] Value)
		{
			FOCSPResponseList[Index] = SBBufferUtils.__Global.CloneArray(Value);
		}
		
		/// <summary>
		/// Assigned values are ignored, because the type number is always derived from current
		/// state in GetExtensionType.
		/// </summary>
		protected internal override void SetExtensionType(int Value)
		{
		}
		
		protected internal override int GetExtensionType()
		{
			TElCertificateStatusSSLExtension _this = this;
			int result;
			if (FServer) {
				// Server side: two or more responses give 17, unless the status type is
				// cstTLS13Response, which keeps 5 however many responses are held.
				if (_this.OCSPResponseCount > 1 && !(FStatusType == TSBCertificateStatusType.cstTLS13Response)) {
					result = 17;
				} else {
					result = 5;
				}
				// multiple responses => V2
				
				// now in TLS 1.3 status request extension in CR carries the list of responder ids (so we use 
				// cstTLS13Response status type to differentiate between CH and CR extensions)
				
				// There was no status type defined in TLS 1.2 to differentiate between single response and multiple stapled responses, 
				// so we check for presence of multiple responses in the list instead
			} else
				if (_this.OCSPStatusRequestCount > 1) {
					// Client side: the choice depends on the request count alone; a single request
					// gives 5 whatever the status type.
					result = 17;
				} else {
					result = 5;
				}
			return result;
		}
		
		/// <summary>
		/// Produces one of three layouts: a server TLS 1.3 response, a client list of tagged
		/// request items, or a single untagged client request. Any other case returns an empty
		/// array.
		/// </summary>
		protected internal override byte[] GetExtensionData()
		{
			TElCertificateStatusSSLExtension _this = this;
			byte[] result = null;
			byte[] V = null;
			byte[] V2 = null;
			byte[] ID = null;
			int OCSPLen = 0, I = 0, TmpI = 0, TmpIL = 0, TmpJ = 0, L2 = 0, L3 = 0, IDLen = 0;
			try
			{
				result = SBUtils.__Global.EmptyArray();
				SBUtils.__Global.SetLength(ref ID, 0);
				if (FServer) {
					// Only the first response is written; a server holding several responses under
					// any other status type returns an empty array from the else branch.
					if (FStatusType == TSBCertificateStatusType.cstTLS13Response && _this.OCSPResponseCount > 0) {
						OCSPLen = LengthOf(_this.OCSPResponse);
						// Layout is a tag byte 1, a 3-byte big-endian length, then the body; a
						// 300-byte response gives 01 00 01 2C followed by 300 bytes, 304 in all.
						SBUtils.__Global.SetLength(ref result, 4 + OCSPLen);
						result[0] = 1;
						result[1] = (byte)((OCSPLen >> 16) & 0xFF);
						result[2] = (byte)((OCSPLen >> 8) & 0xFF);
						result[3] = (byte)(OCSPLen & 0xFF);
						SBBufferUtils.__Global.SBMove(_this.OCSPResponse, 0, result, 4, OCSPLen);
					} else
						return result;
				} else
					if (_this.OCSPStatusRequestCount > 1) {
							// Reserves a 2-byte outer length, which is filled in at the end once
							// all items have been appended.
							SBUtils.__Global.SetLength(ref result, 2);
							// Count minus one, a guard, an increment and a do-while together act
							// as a loop over indexes 0 to count-1, and the body is skipped when
							// the count is 0.
							TmpIL = _this.OCSPStatusRequestCount - 1;
							TmpJ = 0;
							if (TmpJ <= TmpIL) {
								TmpIL++;
								do {
									if (FStatusType == TSBCertificateStatusType.cstOCSP || FStatusType == TSBCertificateStatusType.cstMultiOCSP) {
										SBUtils.__Global.SetLength(ref V2, 3);
										// Items are tagged 1 for cstOCSP and 2 for cstMultiOCSP.
										// Bytes 1 and 2 of the item hold
										// its length, which is filled in after the body is known.
										V2[0] = (byte)(FStatusType == TSBCertificateStatusType.cstOCSP ? 1 : 2);
									} else
										return result;
									// build Responder ID list
									SBUtils.__Global.SetLength(ref V, 2);
									// The responder list is a 2-byte total length followed by
									// entries, each with a 2-byte length prefix; V starts at 2
									// bytes to reserve that total.
									TmpI = _this[TmpJ].FResponderIDs.Count - 1;
									I = 0;
									if (I <= TmpI) {
										TmpI++;
										do {
											ID = _this[TmpJ].FResponderIDs[I];
											IDLen = LengthOf(ID);
											L3 = LengthOf(V);
											SBUtils.__Global.SetLength(ref V, L3 + IDLen + 2);
											V[L3] = (byte)((IDLen >> 8) & 0xFF);
											V[L3 + 1] = (byte)(IDLen & 0xFF);
											SBBufferUtils.__Global.SBMove(ID, 0, V, L3 + 2, IDLen);
											I++;
										}
										while (!(I == TmpI));
									}
									// The total excludes its own 2 bytes; with one 20-byte ID, V
									// is 24 bytes and the prefix is 22.
									L3 = LengthOf(V) - 2;
									V[0] = (byte)((L3 >> 8) & 0xFF);
									V[1] = (byte)(L3 & 0xFF);
									// Growing V2 keeps its first 3 bytes (tag and placeholder
									// length) and places the responder list right after them.
									SBUtils.__Global.SetLength(ref V2, 3 + L3 + 2);
									SBBufferUtils.__Global.SBMove(V, 0, V2, 3, L3 + 2);
									L3 = LengthOf(V2);
									// Appends the request's extension bytes with a 2-byte length
									// prefix; a null Extensions gives a zero prefix and no body.
									TmpI = LengthOf(_this[TmpJ].Extensions);
									SBUtils.__Global.SetLength(ref V2, L3 + TmpI + 2);
									V2[L3] = (byte)((TmpI >> 8) & 0xFF);
									V2[L3 + 1] = (byte)(TmpI & 0xFF);
									SBBufferUtils.__Global.SBMove(_this[TmpJ].Extensions, 0, V2, L3 + 2, TmpI);
									// The item length counts everything after the 3-byte header;
									// with one 20-byte ID and no extensions, V2 is 29 bytes and
									// the length is 26.
									L3 = LengthOf(V2) - 3;
									V2[1] = (byte)((L3 >> 8) & 0xFF);
									V2[2] = (byte)(L3 & 0xFF);
									L2 = LengthOf(result);
									SBUtils.__Global.SetLength(ref result, L2 + LengthOf(V2));
									SBBufferUtils.__Global.SBMove(V2, 0, result, L2, LengthOf(V2));
									TmpJ++;
								}
								while (!(TmpJ == TmpIL));
							}
							// The outer length excludes its own 2 bytes and covers all items
							// appended after it.
							TmpI = LengthOf(result) - 2;
							result[0] = (byte)((TmpI >> 8) & 0xFF);
							result[1] = (byte)(TmpI & 0xFF);
						} else {
							// In the single-request form the tag byte is 1 for both cstOCSP and
							// cstMultiOCSP, and it is followed by no item length.
							if (FStatusType == TSBCertificateStatusType.cstOCSP || FStatusType == TSBCertificateStatusType.cstMultiOCSP) {
								SBUtils.__Global.SetLength(ref result, 1);
								result[0] = 1;
							} else
								return result;
							// build Responder ID list
							SBUtils.__Global.SetLength(ref V, 2);
							// Only request 0 is used; this branch is reached when there are 0 or 1
							// entries, and with 0 entries the indexer access has nothing to read.
							TmpI = _this[0].FResponderIDs.Count - 1;
							I = 0;
							if (I <= TmpI) {
								TmpI++;
								do {
									ID = _this[0].FResponderIDs[I];
									IDLen = LengthOf(ID);
									L3 = LengthOf(V);
									SBUtils.__Global.SetLength(ref V, L3 + IDLen + 2);
									V[L3] = (byte)((IDLen >> 8) & 0xFF);
									V[L3 + 1] = (byte)(IDLen & 0xFF);
									SBBufferUtils.__Global.SBMove(ID, 0, V, L3 + 2, IDLen);
									I++;
								}
								while (!(I == TmpI));
							}
							L3 = LengthOf(V) - 2;
							V[0] = (byte)((L3 >> 8) & 0xFF);
							V[1] = (byte)(L3 & 0xFF);
							// Grows result from its one tag byte to tag plus responder list, with
							// the list copied at offset 1.
							SBUtils.__Global.SetLength(ref result, 1 + L3 + 2);
							SBBufferUtils.__Global.SBMove(V, 0, result, 1, L3 + 2);
							L3 = LengthOf(result);
							// Extension bytes follow with a 2-byte length, the same as in the
							// multi-item path.
							TmpI = LengthOf(_this[0].Extensions);
							SBUtils.__Global.SetLength(ref result, L3 + TmpI + 2);
							result[L3] = (byte)((TmpI >> 8) & 0xFF);
							result[L3 + 1] = (byte)(TmpI & 0xFF);
							SBBufferUtils.__Global.SBMove(_this[0].Extensions, 0, result, L3 + 2, TmpI);
						}
			}
			finally
			{
				// The finally block runs on early returns too, so V is released on every path.
				SBUtils.__Global.ReleaseArray(ref V);
			}
			return result;
		}
		
		protected internal override bool GetSupportedByTLS10()
		{
			bool result;
			result = true;
			// Cert Status extension is supported by TLS 1.0
			return result;
		}
		
		protected internal override bool GetSupportedByTLS13()
		{
			bool result;
			result = true;
			// Cert Status extension is supported by TLS 1.3 as well
			return result;
		}
		
		protected internal override bool GetTLS13AllowedInHelloRetryRequest()
		{
			bool result;
			result = false;
			return result;
		}
		
		protected internal override TSBSSLExtensionDisposition GetTLS13Disposition()
		{
			TSBSSLExtensionDisposition result;
			result = TSBSSLExtensionDisposition.tedClientHello;
			return result;
		}
		
		protected internal override int GetTLS13SupportedDispositions()
		{
			int result;
			result = 25;
			return result;
		}
		
		/// <summary>
		/// Frees each request object before removing it, working from the end; both lists are empty
		/// afterwards.
		/// </summary>
		protected internal void ClearLists()
		{
			while (FOCSPStatusRequestList.Count > 0) {
				(FOCSPStatusRequestList[FOCSPStatusRequestList.Count - 1] as TElSSLOCSPStatusRequest).Free();
				FOCSPStatusRequestList.RemoveAt(FOCSPStatusRequestList.Count - 1);
			}
			FOCSPStatusRequestList.Clear();
			FOCSPResponseList.Clear();
		}
		
		/// <summary>
		/// One request entry and one empty response entry from the start let OCSPStatusRequest and
		/// OCSPResponse index 0 right away.
		/// </summary>
		public TElCertificateStatusSSLExtension()
		{
			FStatusType = TSBCertificateStatusType.cstOCSP;
			FOCSPStatusRequestList = new SBLists.ArrayList();
			FOCSPStatusRequestList.Add(new TElSSLOCSPStatusRequest());
			FOCSPResponseList = new SBLists.TElByteArrayList();
			FOCSPResponseList.Add(SBUtils.__Global.EmptyArray());
		}
		
		public override void Destroy()
		{
			TElCertificateStatusSSLExtension _this = this;
			// Request objects must be freed before the list that holds them is released.
			_this.ClearLists();
			object list = FOCSPStatusRequestList;
			// FreeAndNil takes an object reference, so each list goes through a local and the
			// result is cast back into the field.
			SBUtils.__Global.FreeAndNil(ref list);
			FOCSPStatusRequestList = (SBLists.ArrayList)list;
			list = FOCSPResponseList;
			SBUtils.__Global.FreeAndNil(ref list);
			FOCSPResponseList = (SBLists.TElByteArrayList)list;
			base.Destroy();
		}
		
		public override void Assign(TElCustomSSLExtension Source)
		{
			TElCertificateStatusSSLExtension _this = this;
			// Throws EConvertError for any other extension class before changing any state.
			if (!(Source is TElCertificateStatusSSLExtension)) {
				throw new SBBaseClasses.EConvertError("Invalid object type");
			}
			base.Assign(Source);
			
			// Empties both lists, removing the seeded entries, so the loops below rebuild exactly
			// the source's counts.
			_this.ClearLists();
			
			FStatusType = ((TElCertificateStatusSSLExtension)(Source)).FStatusType;
			
			// Grows the response list with empty arrays first, so the loop below can overwrite
			// each index.
			_this.OCSPResponseCount = ((TElCertificateStatusSSLExtension)(Source)).OCSPResponseCount;
			
			int TmpI, TmpJ, TmpK;
			int TmpIL = ((TElCertificateStatusSSLExtension)(Source)).OCSPResponseCount - 1;
			TmpJ = 0;
			if (TmpJ <= TmpIL) {
				TmpIL++;
				do {
					_this.set_OCSPResponses(TmpJ, ((TElCertificateStatusSSLExtension)(Source)).get_OCSPResponses(TmpJ));
					TmpJ++;
				}
				while (!(TmpJ == TmpIL));
			}
			
			TmpIL = ((TElCertificateStatusSSLExtension)(Source)).GetOCSPStatusRequestCount() - 1;
			TmpI = 0;
			if (TmpI <= TmpIL) {
				TmpIL++;
				do {
					// New request entries are appended one at a time in source order, so TmpK
					// matches TmpI.
					TmpK = _this.AddOCSPStatusRequest();
					_this[TmpK].FExtensions = SBBufferUtils.__Global.CloneArray(((TElCertificateStatusSSLExtension)(Source))[TmpI].FExtensions);
					// Sizing the responder ID list first makes indexes 0 to count-1 valid for the
					// element-by-element copy that follows.
					_this[TmpK].ResponderIDCount = ((TElCertificateStatusSSLExtension)(Source))[TmpI].ResponderIDCount;
					int TmpJL = ((TElCertificateStatusSSLExtension)(Source))[TmpI].ResponderIDCount - 1;
					TmpJ = 0;
					if (TmpJ <= TmpJL) {
						TmpJL++;
						do {
							_this[TmpK][TmpJ] = ((TElCertificateStatusSSLExtension)(Source))[TmpI][TmpJ];
							TmpJ++;
						}
						while (!(TmpJ == TmpJL));
					}
					TmpI++;
				}
				while (!(TmpI == TmpIL));
			}
		}
		
		public override void Clear()
		{
			TElCertificateStatusSSLExtension _this = this;
			// Only cstUnknown is reset; any other status type survives Clear.
			if (FStatusType == TSBCertificateStatusType.cstUnknown) {
				FStatusType = TSBCertificateStatusType.cstOCSP;
			}
			_this.ClearLists();
			// Restores the single-entry state set up by the constructor.
			FOCSPStatusRequestList.Add(new TElSSLOCSPStatusRequest());
			FOCSPResponseList.Add(SBUtils.__Global.EmptyArray());
		}
		
		/// <summary>
		///  This property is used only in client mode. Set StatusType to cstOCSP to use normal OCSP or cstMultiOCSP
		///             for Multi-Stapling
		/// </summary>
		public TSBCertificateStatusType StatusType
		{
			get
			{
				return FStatusType;
			}
			set
			{
				FStatusType = value;
			}
		}
		
		/// <summary>
		///  The first OCSPStatusRequest item.
		/// </summary>
		public TElSSLOCSPStatusRequest OCSPStatusRequest
		{
			get
			{
				TElCertificateStatusSSLExtension _this = this;
				return _this.GetFirstOCSPStatusRequest();
			}
		}

		/// <summary>
		///  Add a new OCSP Status Request entry
		/// </summary>
		/// <returns>The index of the new entry</returns>
		public int AddOCSPStatusRequest()
		{
			int result;
			// Returns the position ArrayList.Add reports, which is the new last index.
			result = FOCSPStatusRequestList.Add(new TElSSLOCSPStatusRequest());
			return result;
		}

		/// <summary>
		///  Remove the OCSP Status Request entry
		/// </summary>
		/// <param name="Index">The index of the entry to remove</param>
		public void RemoveOCSPStatusRequest(int Index)
		{
			(FOCSPStatusRequestList[Index] as TElSSLOCSPStatusRequest).Free();
			// The entry is freed before removal, so it must not be used afterwards.
			FOCSPStatusRequestList.RemoveAt(Index);
		}
		
		[System.Runtime.CompilerServices.IndexerName("OCSPStatusRequests")]
		public TElSSLOCSPStatusRequest this[int Index]
		{
			get
			{
				TElCertificateStatusSSLExtension _this = this;
				return _this.GetOCSPStatusRequest(Index);
			}
		}
		
		/// <summary>
		///  Number of OCSP Status Requests
		/// </summary>
		public int OCSPStatusRequestCount
		{
			get
			{
				TElCertificateStatusSSLExtension _this = this;
				return _this.GetOCSPStatusRequestCount();
			}
		}
		
		/// <summary>
		///  The OCSP main (first) Response
		/// </summary>
		public byte[] OCSPResponse
		{
			get
			{
				TElCertificateStatusSSLExtension _this = this;
				return _this.GetOCSPResponse();
			}
			
			set
			{
				TElCertificateStatusSSLExtension _this = this;
				_this.SetOCSPResponse(value);
			}
			
		}
		
		/// <summary>
		///  The array of OCSP Responses
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public byte[] get_OCSPResponses(int Index)
		{
			TElCertificateStatusSSLExtension _this = this;
			return _this.GetOCSPResponses(Index);
		}
		
		/// <summary>
		///  The array of OCSP Responses
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void set_OCSPResponses(int Index, byte[] value)
		{
			TElCertificateStatusSSLExtension _this = this;
			_this.SetOCSPResponses(Index, value);
		}
		
		/// <summary>
		///  Number of OCSP Responses
		/// </summary>
		public int OCSPResponseCount
		{
			get
			{
				TElCertificateStatusSSLExtension _this = this;
				return _this.GetOCSPResponseCount();
			}
			
			set
			{
				// Resizes the response list rather than just reporting its size; see
				// SetOCSPResponseCount for how entries are trimmed or padded.
				TElCertificateStatusSSLExtension _this = this;
				_this.SetOCSPResponseCount(value);
			}
			
		}
	}
}
