using SBUtils;
using SBStrUtils;

namespace SBCRL
{
	public class __Global
	{
		public const TSBCRLType crtComplete = SBCRL.TSBCRLType.crtComplete;
		public const TSBCRLType crtDelta = SBCRL.TSBCRLType.crtDelta;
		public const TElInstructionCode icNone = SBCRL.TElInstructionCode.icNone;
		public const TElInstructionCode icCallIssuer = SBCRL.TElInstructionCode.icCallIssuer;
		public const TElInstructionCode icReject = SBCRL.TElInstructionCode.icReject;
		public const TSBCRLObjectFactoryMode cofmDefault = SBCRL.TSBCRLObjectFactoryMode.cofmDefault;
		public const TSBCRLObjectFactoryMode cofmPreferRaw = SBCRL.TSBCRLObjectFactoryMode.cofmPreferRaw;
		public const TSBCRLObjectFactoryMode cofmPreferStandard = SBCRL.TSBCRLObjectFactoryMode.cofmPreferStandard;
		/// <summary>
		///  Specifies that the format of the CRL is not valid.
		/// </summary>
		public const int SB_CRL_ERROR_INVALID_FORMAT = 8705;
		/// <summary>
		///  Specifies that the CRL is signed with an unsupported or unknown algorithm.
		/// </summary>
		public const int SB_CRL_ERROR_BAD_SIGNATURE_ALGORITHM = 8706;
		/// <summary>
		///  The CRL was not signed with the specified certificate.
		/// </summary>
		public const int SB_CRL_ERROR_INVALID_ISSUER = 8707;
		/// <summary>
		///  The signature is invalid. The CRL has been altered or damaged.
		/// </summary>
		public const int SB_CRL_ERROR_INVALID_SIGNATURE = 8708;
		/// <summary>
		///  The CRL version is not supported
		/// </summary>
		public const int SB_CRL_ERROR_UNSUPPORTED_VERSION = 8709;
		/// <summary>
		///  The algorithm, used to sign the CRL, is not recognized.
		/// </summary>
		public const int SB_CRL_ERROR_UNSUPPORTED_ALGORITHM = 8710;
		/// <summary>
		///  Certificate not specified or certificate algorithm does not correspond to CRL signature algorithm.
		/// </summary>
		public const int SB_CRL_ERROR_INVALID_CERTIFICATE = 8711;
		public const int SB_CRL_ERROR_ALREADY_EXISTS = 8712;
		public const int SB_CRL_ERROR_NOT_FOUND = 8713;
		/// <summary>
		///  Specified certificate does not have a private key, necessary to sign the CRL.
		/// </summary>
		public const int SB_CRL_ERROR_PRIVATE_KEY_NOT_FOUND = 8714;
		/// <summary>
		///  The certificate utilizes unsupported public key algorithm.
		/// </summary>
		public const int SB_CRL_ERROR_UNSUPPORTED_CERTIFICATE = 8715;
		/// <summary>
		///  Internal CRL error.
		/// </summary>
		public const int SB_CRL_ERROR_INTERNAL_ERROR = 8716;
		/// <summary>
		///  Specified buffer is to small to save the CRL to.
		/// </summary>
		public const int SB_CRL_ERROR_BUFFER_TOO_SMALL = 8717;
		/// <summary>
		///  Nothing to verify.
		/// </summary>
		public const int SB_CRL_ERROR_NOTHING_TO_VERIFY = 8718;
		/// <summary>
		///  An unsigned CRL has been received.
		/// </summary>
		public const int SB_CRL_ERROR_NO_SIGNED_CRL_FOUND = 8719;
		public const int SB_CRL_ERROR_ABSTRACT_ERROR = 8720;
		public const int SB_CRL_ERROR_FIRST = SB_CRL_ERROR_INVALID_FORMAT;
		public const int SB_CRL_ERROR_LAST = SB_CRL_ERROR_ABSTRACT_ERROR;
		/// <summary>
		///  This extension points to the certificate of the CA that signed the CRL.
		/// </summary>
		public const short crlAuthorityKeyIdentifier = 1;
		/// <summary>
		///  This extension specifies the alternative names of the CRL issuer.
		/// </summary>
		public const short crlIssuerAlternativeName = 2;
		/// <summary>
		///  This extension specifies the number of the CRL.
		/// </summary>
		public const short crlCRLNumber = 4;
		/// <summary>
		///  This extension specifies the number of the CRL that this delta-CRL is based on.
		/// </summary>
		public const short crlDeltaCRLIndicator = 8;
		/// <summary>
		///  This extension indicates certificate type the CRL was issued to and the distribution point(s) that the CRL is available at.
		/// </summary>
		public const short crlIssuingDistributionPoint = 16;
		/// <summary>
		///  This extension indicates where delta-CRLs for this CRL are available.
		/// </summary>
		public const short crlFreshestCRL = 32;
		/// <summary>
		///  This extensions specifies the CRL reason code of the CRL entry.
		/// </summary>
		public const short crlReasonCode = 1;
		/// <summary>
		///  This extensions specifies the hold instruction code of the CRL entry.
		/// </summary>
		public const short crlHoldInstructionCode = 2;
		/// <summary>
		///  This extension specifies the invalidity date of the issuer.
		/// </summary>
		public const short crlInvalidityDate = 4;
		/// <summary>
		///  This extension identifies the certificate issuer associated with an entry in an indirect CRL, that is, a CRL that has the indirectCRL indicator set in its issuing distribution point extension.
		/// </summary>
		public const short crlCertificateIssuer = 8;
		/// <summary>
		///  The format of the CRL has not been defined.
		/// </summary>
		public const int crlfUnknown = 0;
		/// <summary>
		///  The CRL is given in binary DER format
		/// </summary>
		public const int crlfDER = 1;
		/// <summary>
		///  The CRL is given in PEM (Base-64) format
		/// </summary>
		public const int crlfPEM = 2;
		public const double YEAR2050 = 54789.00;
		public const string SInvalidCRL = "Invalid CRL";
		public const string SNumberTooLong = "Number is too long to fit into 32 bit integer";
		public const string SInvalidCRLEntry = "Invalid CRL entry";
		public const string SCannotCloneAbstractObject = "Cannot clone abstract CRL object";
		public const string SInconsistentCRLFactoryMode = "Inconsistent CRL factory mode";
		public const string SCrlErrorInvalidFormat = "The format of the data buffer is not valid";
		public const string SCrlErrorBadSignatureAlgorithm = "The CRL is signed with unknown or unsupported algorithm";
		public const string SCrlErrorInvalidIssuer = "The CRL was not signed with the specified certificate";
		public const string SCrlErrorInvalidSignature = "The signature is invalid. The CRL has been altered or broken.";
		public const string SCrlErrorUnsupportedVersion = "The CRL version is not supported";
		public const string SCrlErrorUnsupportedAlgorithm = "The algorithm, used to sign the CRL, was not recognized.";
		public const string SCrlErrorInvalidCertificate = "Certificate not specified or certificate algorithm does not correspond to CRL signature algorithm.";
		public const string SCrlErrorPrivateKeyNotFound = "Specified certificate does not have a private key, necessary to sign the CRL.";
		public const string SCrlErrorUnsupportedCertificate = "The certificate utilizes unsupported public key algorithm.";
		public const string SCrlErrorInternalError = "Internal CRL error";
		public const string SCrlErrorBufferTooSmall = "Specified buffer is too small to save the CRL to.";
		public const string SCrlErrorNothingToVerify = "Nothing to verify";
		public const string SCrlErrorNoSignedCrlFound = "An unsigned CRL has been received.";
		internal static SBConstants.TByteArrayConst SB_OID_EXT_AUTHORITYKEYIDENTIFIER = "U\u001D#";
		internal static SBConstants.TByteArrayConst SB_OID_EXT_ISSUERALTERNATIVENAME = "U\u001D\u0012";
		internal static SBConstants.TByteArrayConst SB_OID_EXT_CRLNUMBER = "U\u001D\u0014";
		internal static SBConstants.TByteArrayConst SB_OID_EXT_DELTACRLINDICATOR = "U\u001D\u001B";
		internal static SBConstants.TByteArrayConst SB_OID_EXT_ISSUINGDISTRIBUTIONPOINT = "U\u001D\u001C";
		internal static SBConstants.TByteArrayConst SB_OID_EXT_FRESHESTCRL = "U\u001D.";
		internal static SBConstants.TByteArrayConst SB_OID_EXT_REASONCODE = "U\u001D\u0015";
		internal static SBConstants.TByteArrayConst SB_OID_EXT_HOLDINSTRUCTIONCODE = "U\u001D\u0017";
		internal static SBConstants.TByteArrayConst SB_OID_EXT_INVALIDITYDATE = "U\u001D\u0018";
		internal static SBConstants.TByteArrayConst SB_OID_EXT_CERTIFICATEISSUER = "U\u001D\u001D";
		internal static TElCRLObjectFactory G_CRLObjectFactory = (TElCRLObjectFactory)(null);
		/// <summary>
		///  Descriptions of the CRL error codes, in the order of the codes starting with SB_CRL_ERROR_FIRST.
		/// </summary>
		internal static readonly string[] ErrorDescriptions = new string[]{"The format of the data buffer is not valid", "The CRL is signed with unknown or unsupported algorithm", "The CRL was not signed with the specified certificate", "The signature is invalid. The CRL has been altered or broken.", "The CRL version is not supported", "The algorithm, used to sign the CRL, was not recognized.", "Certificate not specified or certificate algorithm does not correspond to CRL signature algorithm.", "", "", "Specified certificate does not have a private key, necessary to sign the CRL.", "The certificate utilizes unsupported public key algorithm.", "Internal CRL error", "Specified buffer is too small to save the CRL to.", "Nothing to verify", "An unsigned CRL has been received.", "Cannot clone abstract CRL object"};
		internal static SBConstants.TByteArrayConst SB_OID_EXT_HIC_NONE = "";
		internal static SBConstants.TByteArrayConst SB_OID_EXT_HIC_CALLISSUER = "";
		internal static SBConstants.TByteArrayConst SB_OID_EXT_HIC_REJECT = "";
		internal static bool Initialized = false;
		public static TElCRLObjectFactory CRLObjectFactory()
		{
			if (G_CRLObjectFactory == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (G_CRLObjectFactory == null)
					{
						G_CRLObjectFactory = new TElCRLObjectFactory();
						SBUtils.__Global.RegisterGlobalObject((object)G_CRLObjectFactory, 120, null);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			TElCRLObjectFactory Result = G_CRLObjectFactory;
			return Result;
		}
		public static int CompareCRLNumbers(byte[] N1, byte[] N2)
		{
			int NN1 = 0;
			while ((NN1 < ((N1 != null) ? (N1.Length) : (0)) - 1 && N1[NN1] == 0))
				NN1++;
			int NN2 = 0;
			while ((NN2 < ((N2 != null) ? (N2.Length) : (0)) - 1 && N2[NN2] == 0))
				NN2++;
			int Size1 = ((N1 != null) ? (N1.Length) : (0)) - NN1;
			int Size2 = ((N2 != null) ? (N2.Length) : (0)) - NN2;
			if (Size1 < Size2)
				return -1;
			if (Size1 > Size2)
				return 1;
			for (int I = 0, _end = Size1 - 1; I <= _end; I++)
			{
				if (N1[NN1 + I] < N2[NN2 + I])
					return -1;
				if (N1[NN1 + I] > N2[NN2 + I])
					return 1;
			}
			return 0;
		}
		public static void Initialize()
		{
			if (!Initialized)
			{
				Initialized = true;
				InternalInitialize();
			}
		}
		public static void RegisterErrors()
		{
			SBErrors.__Global.RegisterErrors(ErrorDescriptions, SB_CRL_ERROR_FIRST, SB_CRL_ERROR_LAST);
		}
		internal static void InternalInitialize()
		{
			RegisterErrors();
		}
		internal static void InternalFinalize()
		{
		}
	}
}
