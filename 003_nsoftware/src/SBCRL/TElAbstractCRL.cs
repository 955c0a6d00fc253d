// Written from its callers (TElCertificateRevocationList, TElRevocationItem, the CRL cache object and factory): the base class
// TElAbstractCRL is absent from the first commit. Only the members they use: the loaded CRL's state (binary, TBS range, version,
// signature algorithm and value, issuer, dates, extensions), the shared-cache links, the load options, the PEM load, and the
// operations the subclass overrides, the DER save SBPKCS7 calls, the signed part SBCRLEx overrides, and the CRL fields
// Core.CrlHolder reads (dates, signature algorithm, source, type).
namespace SBCRL
{
	public abstract partial class TElAbstractCRL : SBBaseClasses.TSBDisposableBase
	{
		protected internal byte[] FCRLBinary;
		protected internal int FTBSOffset;
		protected internal int FTBSLen;
		protected internal int FVersion;
		protected internal SBAlgorithmIdentifier.TElAlgorithmIdentifier FSignatureAlgorithm;
		protected internal byte[] FSignature;
		protected internal SBRDN.TElRelativeDistinguishedName FIssuer = new SBRDN.TElRelativeDistinguishedName();
		protected internal System.DateTime FThisUpdate;
		protected internal System.DateTime FNextUpdate;
		protected internal TElCRLExtensions FExtensions = new TElCRLExtensions();
		/// <summary>The shared, read-only copy this CRL reads through (set by the CRL object factory), or null.</summary>
		protected internal TElAbstractCRL FCachedObject;
		/// <summary>True on a shared copy held by the factory: it refuses changes.</summary>
		protected internal bool FIntCacheObject;
		protected internal bool FUseDelayedLoad;
		protected internal bool FUseLegacyLoadMode;
		protected internal int FSource;
		protected internal string FLocation = "";

		protected internal abstract bool AddItemToList(TElRevocationItem Item);
		public abstract void Assign(TElAbstractCRL Source);
		public abstract TElAbstractCRL Clone();
		public abstract bool IsPresent(SBX509.TElX509Certificate Certificate);
		public abstract TElRevocationItem GetCertItem(SBX509.TElX509Certificate Certificate);
		public abstract int LoadFromBufferUncached(byte[] Buffer, int StartIndex, int Size);
		public abstract int LoadFromBuffer(byte[] Buffer, int StartIndex, int Size);
		public int LoadFromBuffer(byte[] Buffer) { return LoadFromBuffer(Buffer, 0, Buffer == null ? 0 : Buffer.Length); }
		public abstract int LoadFromStream(System.IO.Stream Stream, int Count = 0);

		/// <summary>Loads the CRL from a PEM block; the result is SBPEM.Decode's (7426 for an incomplete block) or the load's.</summary>
		public int LoadFromBufferPEM(byte[] Buffer, string Passphrase)
		{
			byte[] Decoded = null;
			int Size = Buffer == null ? 0 : Buffer.Length;
			string Header = "";
			SBUtils.__Global.SetLength(ref Decoded, Size);
			int Result = SBPEM.__Global.Decode(Buffer, ref Decoded, Passphrase, ref Size, ref Header);
			if (Result != 0)
				return Result;
			return LoadFromBuffer(Decoded, 0, Size);
		}

		/// <summary>LoadFromBufferPEM over the rest of the stream.</summary>
		public int LoadFromStreamPEM(System.IO.Stream Stream, string Passphrase)
		{
			System.IO.MemoryStream Buffer = new System.IO.MemoryStream();
			Stream.CopyTo(Buffer);
			return LoadFromBufferPEM(Buffer.ToArray(), Passphrase);
		}

		/// <summary>The signed part (TBSCertList) of the loaded CRL, a copy; SBCRLEx returns the bytes it signed instead.</summary>
		protected internal virtual byte[] GetTBS()
		{
			if (FCachedObject != null)
				return FCachedObject.GetTBS();
			return FTBSLen > 0 ? SBBufferUtils.__Global.CloneArray(FCRLBinary, FTBSOffset, FTBSLen) : SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// The CRL's DER as loaded or last saved (SBPKCS7's originator CRLs, two-pass): with Size less than needed, Size is
		/// set to the length needed and the result is false.
		/// </summary>
		public bool SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			byte[] b = FCachedObject != null ? FCachedObject.FCRLBinary : FCRLBinary;
			int Len = b == null ? 0 : b.Length;
			if (Buffer == null || Size < Len || Buffer.Length < Len)
			{
				Size = Len;
				return false;
			}
			SBBufferUtils.__Global.SBMove(b, 0, Buffer, 0, Len);
			Size = Len;
			return true;
		}

		/// <summary>The CRL's DER as loaded or last saved (Core.CrlHolder.SaveToBytes).</summary>
		public byte[] SaveToBuffer()
		{
			return CRLBinary;
		}

		/// <summary>The signed part of the loaded CRL (Core.CrlHolder).</summary>
		public byte[] TBS
		{
			get { return GetTBS(); }
		}

		public System.DateTime ThisUpdate
		{
			get { return FCachedObject != null ? FCachedObject.ThisUpdate : FThisUpdate; }
			set { FThisUpdate = value; }
		}

		public System.DateTime NextUpdate
		{
			get { return FCachedObject != null ? FCachedObject.NextUpdate : FNextUpdate; }
			set { FNextUpdate = value; }
		}

		/// <summary>The signature algorithm code of the loaded CRL; SB_ALGORITHM_UNKNOWN when none is loaded.</summary>
		public int SignatureAlgorithm
		{
			get
			{
				SBAlgorithmIdentifier.TElAlgorithmIdentifier Alg = FCachedObject != null ? FCachedObject.FSignatureAlgorithm : FSignatureAlgorithm;
				return Alg != null ? Alg.Algorithm : SBConstants.ConstantGroups.SB_ALGORITHM_UNKNOWN;
			}
		}

		/// <summary>Where the CRL came from (the loaders' source code; Core.CrlHolder normalises it).</summary>
		public int Source
		{
			get { return FSource; }
			set { FSource = value; }
		}

		/// <summary>A delta CRL carries the delta CRL indicator extension (Included bit crlDeltaCRLIndicator).</summary>
		public TSBCRLType CRLType
		{
			get { return (Extensions.Included & __Global.crlDeltaCRLIndicator) != 0 ? TSBCRLType.crtDelta : TSBCRLType.crtComplete; }
		}

		public TElCRLExtensions Extensions
		{
			get { return FCachedObject != null ? FCachedObject.Extensions : FExtensions; }
		}

		public SBRDN.TElRelativeDistinguishedName Issuer
		{
			get { return FCachedObject != null ? FCachedObject.Issuer : FIssuer; }
		}

		public byte[] CRLBinary
		{
			get { return SBBufferUtils.__Global.CloneArray(FCachedObject != null ? FCachedObject.FCRLBinary : FCRLBinary); }
		}

		public int CRLSize
		{
			get { byte[] b = FCachedObject != null ? FCachedObject.FCRLBinary : FCRLBinary; return b == null ? 0 : b.Length; }
		}

		public override void Destroy()
		{
			object Obj = FExtensions;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FExtensions = null;
			Obj = FIssuer;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FIssuer = null;
			base.Destroy();
		}
	}
}
