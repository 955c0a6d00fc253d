// Absent from the first commit, written from its caller (TElCMSSignature.VerifyAtsHashIndex): the reader of an
// ATS-hash-index attribute value (ETSI TS 101 733 / EN 319 122-1): SEQUENCE { hashIndAlgorithm AlgorithmIdentifier DEFAULT
// sha256, certificatesHashIndex SEQUENCE OF OCTET STRING, crlsHashIndex SEQUENCE OF OCTET STRING, unsignedAttrsHashIndex
// SEQUENCE OF OCTET STRING }.
using SBASN1Tree;

namespace SBCMS
{
	public class TElATSHashIndexProcessor : SBBaseClasses.TSBDisposableBase
	{
		readonly SBLists.TElByteArrayList FCertHashes = new SBLists.TElByteArrayList();
		readonly SBLists.TElByteArrayList FRevInfoHashes = new SBLists.TElByteArrayList();
		readonly SBLists.TElByteArrayList FAttributeHashes = new SBLists.TElByteArrayList();
		public int HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;

		public void Load(byte[] Buffer, int StartIndex, int Size)
		{
			FCertHashes.Clear();
			FRevInfoHashes.Clear();
			FAttributeHashes.Clear();
			HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
			TElASN1ConstrainedTag tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				byte[] data = SBBufferUtils.__Global.CloneArray(Buffer, StartIndex, Size);
				if (!tag.LoadFromBuffer(data) || tag.Count != 1 || !tag.GetField(0).CheckType(48, true))
					throw new EElCMSError(9229, "Invalid ATS hash index");
				TElASN1ConstrainedTag seq = (TElASN1ConstrainedTag)tag.GetField(0);
				int i = 0;
				if (seq.Count == 4)
				{
					TElASN1ConstrainedTag alg = (TElASN1ConstrainedTag)seq.GetField(0);
					HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(((TElASN1SimpleTag)alg.GetField(0)).Content);
					i = 1;
				}
				if (seq.Count - i != 3)
					throw new EElCMSError(9229, "Invalid ATS hash index");
				ReadList((TElASN1ConstrainedTag)seq.GetField(i), FCertHashes);
				ReadList((TElASN1ConstrainedTag)seq.GetField(i + 1), FRevInfoHashes);
				ReadList((TElASN1ConstrainedTag)seq.GetField(i + 2), FAttributeHashes);
			}
			finally
			{
				object o = tag;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		static void ReadList(TElASN1ConstrainedTag Seq, SBLists.TElByteArrayList List)
		{
			for (int j = 0; j < Seq.Count; j++)
				List.Add(((TElASN1SimpleTag)Seq.GetField(j)).Content);
		}

		public int GetCertHashesCount() { return FCertHashes.Count; }
		public byte[] GetCertHash(int Index) { return FCertHashes[Index]; }
		public int GetRevInfoHashesCount() { return FRevInfoHashes.Count; }
		public byte[] GetRevInfoHash(int Index) { return FRevInfoHashes[Index]; }
		public int GetAttributeHashesCount() { return FAttributeHashes.Count; }
		public byte[] GetAttributeHash(int Index) { return FAttributeHashes[Index]; }
	}
}
