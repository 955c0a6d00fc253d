// Written from its caller (Core.TimestampVerifier, the MessageTimestampVerifier engine): the timestamp verifier
// of SBMessages is absent from the first commit. Only the members called. Verify reads an RFC 5544 TimestampedData
// (through SBPKCS7) or a bare timestamp token (mttCMS); VerifyDetached takes the data from a second stream. Each token is
// read into a TElClientTSPInfo; the first must hold the hash of the (metadata and) content, each later one the hash of
// the previous TimeStampAndCRL, else 8218 (bad timestamp). 8198: not a timestamp message; 8230: no timestamp in it;
// 8232: no content to check. The tokens' signatures are checked by the engine through TElMessageVerifier.
using System.IO;
using SBTSPClient;

namespace SBMessages
{
	public class TElMessageTimestampVerifier : TElMessageProcessor
	{
		protected internal SBLists.TSBDisposableObjectList FTimestamps = new SBLists.TSBDisposableObjectList();
		protected internal TSBMessageTimestamperTimestampType FTimestampType;
		protected internal string FDataURI = "", FFileName = "", FMediaType = "";

		public TElMessageTimestampVerifier(SBBaseClasses.TSBComponentBase AOwner) : base()
		{
		}

		public TElClientTSPInfo this[int Index] { get { return FTimestamps[Index] as TElClientTSPInfo; } }
		public int TimestampCount { get { return FTimestamps.Count; } }
		public TSBMessageTimestamperTimestampType TimestampType { get { return FTimestampType; } }
		public string DataURI { get { return FDataURI; } }
		public string FileName { get { return FFileName; } }
		public string MediaType { get { return FMediaType; } }

		/// <summary>The hash algorithm OID and hash value of a DER MessageImprint.</summary>
		public static bool ParseMessageImprint(byte[] MessageImprint, ref byte[] AlgOID, ref byte[] Hash)
		{
			SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			if (!Tag.LoadFromBuffer(MessageImprint) || Tag.Count != 1 || !Tag.GetField(0).CheckType(48, true))
				return false;
			SBASN1Tree.TElASN1ConstrainedTag MI = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(0);
			if (MI.Count != 2 || !MI.GetField(0).CheckType(48, true) || !MI.GetField(1).CheckType(4, false)
				|| ((SBASN1Tree.TElASN1ConstrainedTag)MI.GetField(0)).Count < 1 || !((SBASN1Tree.TElASN1ConstrainedTag)MI.GetField(0)).GetField(0).CheckType(6, false))
				return false;
			AlgOID = ((SBASN1Tree.TElASN1SimpleTag)((SBASN1Tree.TElASN1ConstrainedTag)MI.GetField(0)).GetField(0)).Content;
			Hash = ((SBASN1Tree.TElASN1SimpleTag)MI.GetField(1)).Content;
			return true;
		}

		public int Verify(Stream InStream, Stream OutStream, long InCount)
		{
			return DoVerify(ReadPart(InStream, InCount), null, OutStream);
		}

		public int VerifyDetached(Stream InStream, Stream DataStream, long InCount, long DataCount)
		{
			return DoVerify(ReadPart(InStream, InCount), ReadPart(DataStream, DataCount), null);
		}

		static byte[] ReadPart(Stream S, long Count)
		{
			if (Count == 0)
				Count = S.Length - S.Position;
			byte[] B = new byte[Count];
			int Done = 0, N;
			while (Done < B.Length && (N = S.Read(B, Done, B.Length - Done)) > 0)
				Done += N;
			return B;
		}

		protected internal int DoVerify(byte[] Message, byte[] Data, Stream OutStream)
		{
			FTimestamps.Clear();
			FDataURI = FFileName = FMediaType = "";
			SBPKCS7.TElPKCS7Message Msg = new SBPKCS7.TElPKCS7Message();
			if (Msg.LoadFromBuffer(Message) != 0)
				return 8198;
			byte[] Metadata = null;
			if (Msg.ContentType == SBPKCS7.TSBPKCS7ContentType.ctTimestampedData)
			{
				SBPKCS7.TElPKCS7TimestampedData TD = Msg.TimestampedData;
				FTimestampType = TSBMessageTimestamperTimestampType.mttRFC5544;
				FDataURI = SBUtils.__Global.StringOfBytes(TD.DataURI);
				FFileName = SBStrUtils.__Global.UTF8ToStr(TD.FileName);
				FMediaType = SBUtils.__Global.StringOfBytes(TD.MediaType);
				if (TD.MetaDataAvailable && TD.HashProtected)
					Metadata = TD.WriteMetadata();
				if (Data == null && TD.Content != null && TD.Content.Length > 0)
					Data = TD.Content;
				for (int i = 0; i < TD.TimestampCount; i++)
				{
					TElClientTSPInfo Info = new TElClientTSPInfo();
					FTimestamps.Add(Info);
					if (Info.ParseCMS(TD[i].EncodedTimestamp) != 0)
						return 8218;
				}
				if (TD.TimestampCount == 0)
					return 8230;
				for (int i = 1; i < TD.TimestampCount; i++)
					if (!SBBufferUtils.__Global.CompareContent(this[i].HashedData, Digest(this[i].HashAlgorithm, TD.WriteTimestampAndCRL(TD[i - 1]), null)))
						return 8218;
			}
			else
			{
				FTimestampType = TSBMessageTimestamperTimestampType.mttCMS;
				TElClientTSPInfo Info = new TElClientTSPInfo();
				FTimestamps.Add(Info);
				if (Info.ParseCMS(Message) != 0)
					return 8198;
			}
			if (Data == null)
				return 8232;
			if (!SBBufferUtils.__Global.CompareContent(this[0].HashedData, Digest(this[0].HashAlgorithm, Metadata, Data)))
				return 8218;
			if (OutStream != null)
				OutStream.Write(Data, 0, Data.Length);
			return 0;
		}

		byte[] Digest(int Algorithm, byte[] A, byte[] B)
		{
			SBHashFunction.TElHashFunction H = new SBHashFunction.TElHashFunction(Algorithm, null, FCryptoProviderManager, null);
			if (A != null)
				H.Update(A, 0, A.Length);
			if (B != null)
			{
				H.Update(B, 0, B.Length);
				DoProgress(B.Length, B.Length);
			}
			return H.Finish();
		}
	}
}
