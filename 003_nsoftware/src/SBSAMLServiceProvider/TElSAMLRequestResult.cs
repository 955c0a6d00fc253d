namespace SBSAMLServiceProvider
{
	using System.IO.Pipes;
	using SBUtils;
	using SBStrUtils;
	using SBDateTime;
	using SBArrayUtils;
	using SBKDF;
	using SBStringUtils;
	using SBPasswordUtils;
	using SBZip;
	using SBEncoding;
	using SBPasswordGenerator;
	using SBRandom;
	using SBMD;
	using SBPRNG;
	using SBDSA;
	using SBMath;
	using SBBLAKE2;
	using SBSHA3;
	using SBMACUtils;
	using SBSKBignum;
	using SBBlowfish;
	using SBCAST5;
	using SBCA;
	using SBAES;
	using SBDES;
	using SBLEA;
	using SBHMAC;
	using SBPKCS12;
	using SBSKDF;
	using SBHKDF;
	using SBPKDF2;
	using SBDH;
	using SBRSA;
	using SBSalsa20;
	using SBTigerWidth128;
	using SBTigerWidth160;
	using SBTigerWidth192;
	using SBTigerWidth128Hash;
	using SBTigerWidth160Hash;
	using SBTigerWidth192Hash;
	using SBMicrosoftDER;
	using SBThreefish;
	using SBSkein;
	using SBSKT;
	using SBNIST;
	using SBAES_CMAC;
	using SBCT_KIP;
	using SBConstants;
	using SBNMAC;
	using SBJWADecryptionHandlers;
	using SBJWAKeyDecryptionAlgorithms;
	using SBGOSTCommon;
	using SBTwofish;
	using SBModeWrappersCommon;
	using SBAES_Mb_X86;
	using SBAES_NI_X64;
	using SBAES_NI_X86;
	using SBAESFast;
	using SBAESCommon;
	using SBBC;
	using SBBigInteger;
	using SBBlowfishCommon;
	using SBBlowfishFast;
	using SBCAST6;
	using SBCASTCommon;
	using SBCertValidation;
	using SBECCCommon;
	using SBECPointGFp;
	using SBPointGFp;
	using SBPointP256R1;
	using SBPointP384R1;
	using SBPointP521R1;
	using SBPointRepr;
	using SBECPointGFpCommon;
	using SBECPointP256R1;
	using SBECPointP384R1;
	using SBECPointP521R1;
	using SBECPointPMersenne;
	using SBECPointPrimeFields;
	using SBPointCommon;
	using SBECPUtils;
	using SBFBigInteger;
	using SBFBigIntegerConstants;
	using SBPointAuxUtils;
	using SBFFieldElementGFp;
	using SBGF2m;
	using SBLNBigInteger;
	using SBLNBigIntegerConstants;
	using SBLRS;
	using SBMergeSort;
	using SBMGuidRec;
	using SBMurmurHash;
	using SBOCSPCommon;
	using SBPKCS1;
	using SBPollard;
	using SBRecords;
	using SBSASLCommon;
	using SBSASLLogin;
	using SBSecureBlackbox;
	using SBSP80038GCM;
	using SBSRP;
	using SBSymbolString;
	using SBTinyAES;
	using SBUHUGEINTOPS;
	using SBUHugeInt;
	using SBUInt128Ops;
	using SBUInt32Ops;
	using SBUInt64Ops;
	using SBUnicode;
	using SBVMAC;
	using SBWindows;
	using SBWindowsAz;
	using SBX509;
	using SBMath32Bit;
	using SBMath64Bit;
	using SBMathCommon;
	using SBNTRUEncrypt;
	using SBPolyadicContext;
	using SBPolyadicCRT;
	using SBPolyadicDecomposition;
	using SBPolyadicMaster;
	using SBPolyadicPackedPlaintext;
	using SBPolyadicParameterSetGenerator;
	using SBPolynomialRing;
	using SBPolynomialRingSparse;
	using SBPRNG_Hardware;
	using System.Runtime.Versioning;
	using SBASN1Tree;
	using SBKeyMaterial;
	using SBPublicKeyCrypto;
	using SBRSAES_OAEP;
	using SBWinCertStorage;
	using SBXMLDefs;
	using SBXMLEC;
	using SBXMLSec;
	using SBXMLCore;
	using SBAttributeCertificate;
	using SBFile;
	using SBPrompt;
	using SBSalsa20Core;
	using SBXMLDSig;
	using SBXMLEnc;
	using SBXMLKeyInfo;
	using SBXMLKeyInfoBase;
	using SBXMLSAMLCore;
	using SBXMLSAMLProtocol;
	using SBXMLHTTPSAML;

	/// <summary>
	/// Stores service provider acceptance result.
	/// </summary>
	public class TElSAMLRequestResult
	{
		/// <summary>
		/// The document passed to the constructor. With no setter, it is never replaced afterwards.
		/// </summary>
		internal SBXMLCore.TElXMLDOMDocument FDoc;

		/// <summary>
		/// The response passed to the constructor. Null is accepted and returned unchanged by
		/// Response.
		/// </summary>
		internal SBXMLSAMLProtocol.TElSAMLStatusResponseType FResponse;

		/// <summary>
		/// Both references are stored as passed, with no copy and no null check. This class frees
		/// neither of them.
		/// </summary>
		public TElSAMLRequestResult(SBXMLCore.TElXMLDOMDocument Doc, SBXMLSAMLProtocol.TElSAMLStatusResponseType Response) : base()
		{
			this.FDoc = Doc;
			this.FResponse = Response;
		}

		/// <summary>
		/// Document, containing the request response.
		/// </summary>
		public SBXMLCore.TElXMLDOMDocument Doc
		{
			get
			{
				// Returns the same instance given to the constructor, so a change made through it
				// is seen by every holder of the result.
				return this.FDoc;
			}
		}

		/// <summary>
		/// Response.
		/// </summary>
		public SBXMLSAMLProtocol.TElSAMLStatusResponseType Response
		{
			get
			{
				// Returns the stored object itself, not a copy. Null is returned when null was
				// passed in.
				return this.FResponse;
			}
		}
	}
}
