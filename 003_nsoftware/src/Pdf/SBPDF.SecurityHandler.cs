// SBPDF's security handler base, absent from the repo: written from its callers (the document's encryption,
// decryption and handler registry in Pdf/*, the PDF engines in Core, SBPDFSecurity's handlers): only the members
// they name. The base reads and writes the encryption dictionary's common entries (Filter, SubFilter, V, Length and
// the StdCF crypt filter) and the document ID; the handlers do the key work and the per-object encryption.
using System;
using SBPDFCore;

namespace Pdf
{
	public class EElPDFSecurityHandlerError : EElPDFError
	{
		public EElPDFSecurityHandlerError(string AMessage) : base(AMessage) { }
		public EElPDFSecurityHandlerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElPDFSecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
		public EElPDFSecurityHandlerError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
		public EElPDFSecurityHandlerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
		public EElPDFSecurityHandlerError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElPDFSecurityHandlerError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElPDFSecurityHandlerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElPDFSecurityHandlerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElPDFSecurityHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElPDFSecurityHandlerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElPDFSecurityHandlerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public EElPDFSecurityHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public EElPDFSecurityHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
		public EElPDFSecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElPDFSecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElPDFSecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElPDFSecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElPDFSecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}

	public class TElPDFSecurityHandler : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>The handler class as the registry keeps it: @new makes an instance.</summary>
		public class MetaClass
		{
			public virtual object @new() { return new TElPDFSecurityHandler(); }
		}

		// RC4's algorithm code (the document sets 28673 for V1/V2 dictionaries without crypt filters; SBConstants has no
		// RC4 entry), and "no encryption" for the Identity crypt filter.
		protected internal const int AlgorithmRC4 = 28673, AlgorithmIdentity = 0;

		// Symmetric algorithm codes (SBConstants' SB_ALGORITHM_CNT_*) and key sizes for streams and strings.
		protected internal int FStreamEncryptionAlgorithm = SBConstants.__Global.SB_ALGORITHM_CNT_AES128;
		protected internal int FStringEncryptionAlgorithm = SBConstants.__Global.SB_ALGORITHM_CNT_AES128;
		protected internal int FStreamEncryptionKeyBits = 128;
		protected internal int FStringEncryptionKeyBits = 128;
		protected internal bool FEncryptMetadata = true;
		protected internal string FCustomName = "";
		protected internal string FSubFilter = "";
		// The first element of the trailer's ID array; the key derivation of the standard handler uses it.
		protected internal byte[] FDocumentID = new byte[0];

		public virtual MetaClass GetMetaClass() { return new MetaClass(); }

		public virtual string GetName() { return ""; }

		public virtual bool IsEncryptionHandler() { return false; }

		public virtual bool IsSignatureHandler() { return false; }

		public virtual bool IsEncryptionFormatSupported(string SubFilter) { return false; }

		public virtual bool IsSignatureFormatSupported(string SubFilter) { return false; }

		public int StreamEncryptionAlgorithm { get { return FStreamEncryptionAlgorithm; } set { FStreamEncryptionAlgorithm = value; } }
		public int StringEncryptionAlgorithm { get { return FStringEncryptionAlgorithm; } set { FStringEncryptionAlgorithm = value; } }
		public int StreamEncryptionKeyBits { get { return FStreamEncryptionKeyBits; } set { FStreamEncryptionKeyBits = value; } }
		public int StringEncryptionKeyBits { get { return FStringEncryptionKeyBits; } set { FStringEncryptionKeyBits = value; } }
		public bool EncryptMetadata { get { return FEncryptMetadata; } set { FEncryptMetadata = value; } }
		public string CustomName { get { return FCustomName; } set { FCustomName = value; } }

		/// <summary>The name written as /Filter: the custom name when set, else the handler's own.</summary>
		protected internal string FilterName { get { return string.IsNullOrEmpty(FCustomName) ? GetName() : FCustomName; } }

		/// <summary>Called before the document's strings and streams are encrypted: the handler prepares its keys.</summary>
		public virtual void InitializeEncryption(TElPDFFile PDFFile)
		{
			LoadBaseDocumentInfo(PDFFile);
			if (FDocumentID.Length == 0)
			{
				// A document without an ID gets one: two equal random 16-byte strings.
				FDocumentID = new byte[16];
				SBRandom.__Global.SBRndGenerate(FDocumentID, 0, 16);
				TElPDFArray id = new TElPDFArray(PDFFile);
				for (int i = 0; i < 2; i++)
				{
					TElPDFString s = new TElPDFString(PDFFile);
					s.BinaryValue = (byte[])FDocumentID.Clone();
					s.Encoding = TPDFStringEncoding.seHexadecimal;
					id.Add(s);
				}
				PDFFile.Trailer.SetItemByName("ID", id);
			}
		}

		public virtual void LoadBaseDocumentInfo(TElPDFFile PDFFile)
		{
			FDocumentID = new byte[0];
			TElPDFArray id = Unwrap(PDFFile.Trailer.GetItemByName("ID")) as TElPDFArray;
			if (id != null && id.Count > 0 && Unwrap(id[0]) is TElPDFString)
				FDocumentID = (Unwrap(id[0]) as TElPDFString).BinaryValue;
		}

		public virtual void LoadCustomDocumentInfo(TElPDFFile PDFFile) { }

		/// <summary>Writes Filter, SubFilter, V, Length and, for AES, the StdCF crypt filter with StmF/StrF.</summary>
		public virtual void SaveBaseEncryptionProps(TElPDFDictionary Dictionary)
		{
			SetName(Dictionary, "Filter", FilterName);
			if (!string.IsNullOrEmpty(FSubFilter))
				SetName(Dictionary, "SubFilter", FSubFilter);
			string cfm = CryptMethodName(FStreamEncryptionAlgorithm, FStreamEncryptionKeyBits);
			int v = cfm == "V2" ? (FStreamEncryptionKeyBits > 40 ? 2 : 1) : (cfm == "AESV3" ? 5 : 4);
			SetInt(Dictionary, "V", v);
			SetInt(Dictionary, "Length", cfm == "AESV3" ? 256 : (cfm == "AESV2" ? 128 : FStreamEncryptionKeyBits));
			if (v >= 4)
			{
				TElPDFDictionary cf = new TElPDFDictionary(Dictionary.FFile);
				TElPDFDictionary std = new TElPDFDictionary(Dictionary.FFile);
				SetName(std, "Type", "CryptFilter");
				SetName(std, "CFM", cfm);
				SetName(std, "AuthEvent", "DocOpen");
				SetInt(std, "Length", cfm == "AESV3" ? 32 : 16);
				cf.Add("StdCF", std);
				Dictionary.SetItemByName("CF", cf);
				SetName(Dictionary, "StmF", "StdCF");
				SetName(Dictionary, "StrF", "StdCF");
				if (!FEncryptMetadata)
				{
					TElPDFBoolean b = new TElPDFBoolean(Dictionary.FFile);
					b.Bool = false;
					Dictionary.SetItemByName("EncryptMetadata", b);
				}
			}
		}

		public virtual void SaveCustomEncryptionProps(TElPDFDictionary Dictionary) { }

		public virtual void LoadBaseEncryptionProps(TElPDFDictionary Dictionary)
		{
			TElPDFName sub = Unwrap(Dictionary.GetItemByName("SubFilter")) as TElPDFName;
			FSubFilter = sub != null ? sub.Name : "";
			TElPDFBoolean em = Unwrap(Dictionary.GetItemByName("EncryptMetadata")) as TElPDFBoolean;
			FEncryptMetadata = em == null || em.Bool;
		}

		public virtual void LoadCustomEncryptionProps(TElPDFDictionary Dictionary) { }

		/// <summary>Reads the crypt filters StmF and StrF name from the CF dictionary (Identity: no encryption).</summary>
		public virtual void LoadBaseCipherInfo(TElPDFDictionary CF, string CFMethod, string StrFMethod)
		{
			LoadFilter(CF, CFMethod, ref FStreamEncryptionAlgorithm, ref FStreamEncryptionKeyBits);
			LoadFilter(CF, StrFMethod, ref FStringEncryptionAlgorithm, ref FStringEncryptionKeyBits);
		}

		public virtual void LoadCustomCipherInfo(TElPDFDictionary CF, string CFMethod, string StrFMethod) { }

		// Signing: the document a signature handler works on and the steps of a signature. This base signs nothing: the
		// signature handlers (SBPAdES' and SBPDFSecurity's public-key handler) are not in the repo.
		protected internal TElPDFDocument FDocument;

		public virtual void PreInitializeSigning(TElPDFFile PDFFile) { }

		public virtual void LoadBaseSignatureProps(TElPDFDictionary Dictionary, short SignatureType) { }

		public virtual void LoadCustomSignatureProps(TElPDFDictionary Dictionary, short SignatureType) { }

		public virtual void SaveBaseSignatureProps(TElPDFDictionary Dictionary) { }

		public virtual void SaveCustomSignatureProps(TElPDFDictionary Dictionary) { }

		public virtual int GetEstimatedSignatureSize(bool AsyncMode)
		{
			throw new EElPDFSecurityHandlerError("Security handler not intended for signing");
		}

		public virtual void HashBlock(byte[] Buffer, int Offset, int Count) { }

		// The signature value over the blocks hashed since the last call (the signing handlers override it), and its check.
		public virtual byte[] CalculateSignature() { throw new EElPDFSecurityHandlerError("Security handler not intended for signing"); }

		public virtual bool ValidateSignature(TElPDFSignature Signature) { return false; }

		/// <summary>The signer, details and algorithm shown on a widget; false when the handler has none.</summary>
		public virtual bool GetSignatureInfo(ref string Signer, ref string Info, ref string Algorithm) { return false; }

		/// <summary>The pre-signed value for /Contents over the blocks hashed since the last call; State gets the DC
		/// request for its signature value, carrying AdditionalData (async mode of the document).</summary>
		public virtual byte[] InitiateAsyncSign(SBDC.TSBDCAsyncSignMethod Method, SBDCSec.TElDCParameters Pars, byte[] AdditionalData, ref SBDC.TElDCAsyncState State)
		{
			throw new EElPDFSecurityHandlerError("Security handler not intended for signing");
		}

		public virtual byte[] ExtractAsyncData(SBDC.TElDCAsyncState AsyncState)
		{
			throw new EElPDFSecurityHandlerError("Security handler not intended for signing");
		}

		public virtual byte[] CompleteAsyncSign(byte[] Data, SBDC.TElDCAsyncState AsyncState)
		{
			throw new EElPDFSecurityHandlerError("Security handler not intended for signing");
		}

		public virtual void EncryptObject(TElPDFObject Obj)
		{
			throw new EElPDFSecurityHandlerError("Security handler not intended for encryption");
		}

		public virtual void DecryptObject(TElPDFObject Obj)
		{
			throw new EElPDFSecurityHandlerError("Security handler not intended for encryption");
		}

		protected internal static void LoadFilter(TElPDFDictionary CF, string Name, ref int Algorithm, ref int KeyBits)
		{
			if (Name == "Identity")
			{
				Algorithm = AlgorithmIdentity;
				KeyBits = 0;
				return;
			}
			TElPDFDictionary f = CF == null ? null : Unwrap(CF.GetItemByName(Name)) as TElPDFDictionary;
			if (f == null)
				throw new EElPDFSecurityHandlerError(SBPDFSecurity.__Global.SPDFUnexpectedCipherInfo);
			TElPDFName cfm = Unwrap(f.GetItemByName("CFM")) as TElPDFName;
			string m = cfm == null ? "None" : cfm.Name;
			TElPDFReal len = Unwrap(f.GetItemByName("Length")) as TElPDFReal;
			switch (m)
			{
				case "V2":
					Algorithm = AlgorithmRC4;
					// Length is given in bytes (5 to 16) by some writers and in bits by others.
					KeyBits = len == null ? 128 : (len.IntValue <= 16 ? (int)len.IntValue * 8 : (int)len.IntValue);
					break;
				case "AESV2":
					Algorithm = SBConstants.__Global.SB_ALGORITHM_CNT_AES128;
					KeyBits = 128;
					break;
				case "AESV3":
					Algorithm = SBConstants.__Global.SB_ALGORITHM_CNT_AES256;
					KeyBits = 256;
					break;
				case "None":
					Algorithm = AlgorithmIdentity;
					KeyBits = 0;
					break;
				default:
					throw new EElPDFSecurityHandlerError(string.Format(SBPDFSecurity.__Global.SFPDFUnsupportedAlgorithm, m));
			}
		}

		protected internal static string CryptMethodName(int Algorithm, int KeyBits)
		{
			if (Algorithm == AlgorithmRC4)
				return "V2";
			if (Algorithm == SBConstants.__Global.SB_ALGORITHM_CNT_AES128)
				return "AESV2";
			if (Algorithm == SBConstants.__Global.SB_ALGORITHM_CNT_AES256)
				return "AESV3";
			throw new EElPDFSecurityHandlerError(string.Format(SBPDFSecurity.__Global.SFPDFUnsupportedAlgorithm, Algorithm));
		}

		protected internal static TElPDFObject Unwrap(TElPDFObject Obj)
		{
			while (Obj is TElPDFRef || Obj is TElPDFIndirect)
				Obj = Obj is TElPDFRef ? ((Obj as TElPDFRef).Obj == null ? null : (Obj as TElPDFRef).Obj.Obj) : (Obj as TElPDFIndirect).Obj;
			return Obj;
		}

		protected internal static void SetName(TElPDFDictionary Dictionary, string Key, string Value)
		{
			TElPDFName n = new TElPDFName(Dictionary.FFile);
			n.Name = Value;
			Dictionary.SetItemByName(Key, n);
		}

		protected internal static void SetInt(TElPDFDictionary Dictionary, string Key, long Value)
		{
			TElPDFReal r = new TElPDFReal(Dictionary.FFile);
			r.Value = Value;
			Dictionary.SetItemByName(Key, r);
		}
	}
}
