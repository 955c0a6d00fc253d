/*
 * Configures S/MIME signing and encryption for a simple MIME message and applies them when the
 * message is written. TElSimpleSMIMEMessage owns one TElSimpleSMIMEOptions object, which it
 * creates in its constructor and frees in Destroy. It also holds references to two certificate
 * storages, which it never frees. On each DoAssemble it builds a fresh S/MIME part handler,
 * attaches it to the main part, and copies the storages and the relevant options onto it. The base
 * class then writes the stream. The options object only holds settings and a link back to its
 * message; nothing is encoded until assembly.
 */
using System;
using System.IO;

using SBUtils;
using SBASN1Tree;
using SBUserContext;
using SBCustomCertStorage;
using SBX509;
using SBRDN;
using SBCryptoProv;
using SBRSA;
using SBPKCS7;
using SBPKCS7Utils;
using SBSimpleSChannel;
using SBURI;
using SBHTTPUtils;
using SBUtilUtils;
using SBConstants;
using SBIPPacketFilter;
using SBRandom;
using SBWinsock;
using SBMIME;
using SBMD5;
using SBSHA;
using SBMessages;
using SBMessageConstants;
using SBHTTPConstants;
using SBHTTPClient;
using SBMIMEConstants;
using SBSimpleMIME;
using SBSocket;
using SBDSA;
using SBDNSUtils;
using SBBinaryTreeUtils;
using SBTypes;
using SBBaseClasses;
using SBSIMD128;
using SBLogger;


using SBDateUtils;
using SBBufferUtils;
using SBSimpleSMIME;
using SBSMIMECore;

namespace SBSMIMECore
{
	public class TElSimpleSMIMEMessage : SBSimpleMIME.TElSimpleMIMEMessage
	{
		/// <summary>
		/// Storage handed to the handler as the encryption certificate source. The reference is
		/// stored as given and is never copied or freed by this class.
		/// </summary>
		protected internal SBCustomCertStorage.TElCustomCertStorage FEncryptCertStorage;
		protected internal SBCustomCertStorage.TElCustomCertStorage FSignCertStorage;

		/// <summary>
		/// Owned by the message: created in the constructor, updated only by value through Assign,
		/// and freed in Destroy.
		/// </summary>
		protected internal TElSimpleSMIMEOptions FSMIMEOptions;
		
		protected internal override int DoAssemble(Stream Stream)
		{
			SBMIME.TElMessage Msg =  GetMessage();
			// A new handler is made on every assembly and installed on the main part, so option
			// changes made between two DoAssemble calls take effect on the next one.
			TElMessagePartHandlerSMime Handler = new TElMessagePartHandlerSMime(null);
			Handler.CryptoProviderManager = FSMIMEOptions.CryptoProviderManager;
			Handler.EncoderCryptCertStorage = FEncryptCertStorage;
			Handler.EncoderSignCertStorage = FSignCertStorage;
			Msg.MainPart.MessagePartHandler = Handler;
			
			// These two settings are passed whether or not signing or encryption is requested.
			Handler.EncoderIncludeIssuerCertificates = FSMIMEOptions.IncludeIssuerCertificates;
			Handler.EncoderIgnoreCertAddress = FSMIMEOptions.FIgnoreCertAddress;
			// Signing settings reach the handler only when SignMessage is true; otherwise the
			// handler keeps its own values. Both blocks can run, and then EncoderSignBeforeCrypt
			// is passed along for the handler to order the two steps.
			if (FSMIMEOptions.FSignMessage)
			{
				Handler.EncoderSigned = true;
				Handler.EncoderSignOnlyClearFormat = FSMIMEOptions.FSignOnlyClearFormat;
				Handler.EncoderMicalg = FSMIMEOptions.FMicalg;
				Handler.EncoderSignBeforeCrypt = FSMIMEOptions.fSignBeforeCrypt;
				Handler.EncoderSignTime = FSMIMEOptions.FSignTime;
				Handler.EncoderSignRootHeader = FSMIMEOptions.FSignRootHeader;
			}

			// Encryption settings, including the algorithm id and key length, are copied only when
			// EncryptMessage is true.
			if (FSMIMEOptions.FEncryptMessage)
			{
				Handler.EncoderCrypted = true;
				Handler.EncoderCryptBitsInKey = FSMIMEOptions.FEncryptBitsInKey;
				Handler.EncoderCryptAlgorithm = FSMIMEOptions.FEncryptAlgorithm;
				Handler.EncoderAlignEncryptedKey = FSMIMEOptions.FAlignEncryptedKey;
			}
			// Writing happens in the base class after the handler is in place, and its result is
			// returned unchanged.
			int result = base.DoAssemble(Stream);
			return result;
		}

		protected internal void SetEncryptCertStorage(SBCustomCertStorage.TElCustomCertStorage Value)
		{
			FEncryptCertStorage = Value;
		}

		protected internal void SetSignCertStorage(SBCustomCertStorage.TElCustomCertStorage Value)
		{
			FSignCertStorage = Value;
		}

		protected internal void SetSMIMEOptions(TElSimpleSMIMEOptions Value)
		{
			// Copies values into the existing options object instead of taking the reference. The
			// caller therefore keeps ownership of Value, and the back link to this message
			// survives.
			FSMIMEOptions.Assign(Value);
		}

		public TElSimpleSMIMEMessage(SBBaseClasses.TSBComponentBase AOwner)
		{
			// Every message gets its own options object, linked back to it. The sign and encrypt
			// flags start false until they are set.
			FSMIMEOptions = new TElSimpleSMIMEOptions();
			FSMIMEOptions.FMessage = this;
		}
		
		public TElSimpleSMIMEMessage() : this(null)
		{
		}
    
		public override void Destroy()
		{
			// FreeAndNil leaves FSMIMEOptions null, so SMIMEOptions returns null after Destroy.
			object tempObject = FSMIMEOptions; SBUtils.__Global.FreeAndNil(ref tempObject); FSMIMEOptions = (TElSimpleSMIMEOptions)tempObject;
			base.Destroy();
		}
		
		public TElSimpleSMIMEOptions SMIMEOptions { get { return FSMIMEOptions; } set { SetSMIMEOptions(value); } }

		public SBCustomCertStorage.TElCustomCertStorage EncryptCertStorage { get { return FEncryptCertStorage; } set { SetEncryptCertStorage(value); } }
		
		public SBCustomCertStorage.TElCustomCertStorage SignCertStorage { get { return FSignCertStorage; } set { SetSignCertStorage(value); } }
	}

	/// <summary>
	/// Represents a set of S/MIME options.
	/// </summary>
	public class TElSimpleSMIMEOptions : SBBaseClasses.TSBDisposableBase
	{
		// message should be signed before it is encrypted
		protected internal bool fSignBeforeCrypt;
		// whether to encrypt message
		protected internal bool FEncryptMessage;
		// whether to sign message
		protected internal bool FSignMessage;
		// whether to produce clear-signed messages
		protected internal bool FSignOnlyClearFormat;
		// whether to sign root header
		protected internal bool FSignRootHeader;
		// id of message digest used in signing
		protected internal string FMicalg;
		// id of encryption algorithm
		protected internal int FEncryptAlgorithm;
		// length of key in bits
		protected internal int FEncryptBitsInKey;
		// whether to automatically include issuer certificates
		// in the assembled message
		protected internal bool FIncludeIssuerCertificates;
		// time to include in signed attributes
		protected internal System.DateTime FSignTime;
		/// <summary>
		/// Forwarded as EncoderAlignEncryptedKey, and only when EncryptMessage is true.
		/// </summary>
		protected internal bool FAlignEncryptedKey;
		// crypto provider manager that will be used
		// to encode/decode S/MIME messages
		protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;
		/// <summary>
		/// Forwarded as EncoderIgnoreCertAddress on every assembly, independent of the sign and
		/// encrypt flags.
		/// </summary>
		protected internal bool FIgnoreCertAddress;
		/// <summary>
		/// Set by the owning message's constructor.
		/// </summary>
		protected internal TElSimpleSMIMEMessage FMessage;

		protected internal void SetCryptoProviderManager(SBCryptoProv.TElCustomCryptoProviderManager Value)
		{
			FCryptoProviderManager = Value;
		}
		
		/// <summary>
		/// Copies the signing, encryption, digest, time and key-alignment settings.
		/// CryptoProviderManager, IgnoreCertAddress and the message back link are left as they
		/// were.
		/// </summary>
		public void Assign(TElSimpleSMIMEOptions Source)
		{
			fSignBeforeCrypt = Source.fSignBeforeCrypt;
			FEncryptMessage = Source.FEncryptMessage;
			FSignMessage = Source.FSignMessage;
			FSignOnlyClearFormat = Source.FSignOnlyClearFormat;
			FSignRootHeader = Source.FSignRootHeader;
			FMicalg = Source.FMicalg;
			FEncryptAlgorithm = Source.FEncryptAlgorithm;
			FEncryptBitsInKey = Source.FEncryptBitsInKey;
			FIncludeIssuerCertificates = Source.FIncludeIssuerCertificates;
			FSignTime = Source.FSignTime;
			FAlignEncryptedKey = Source.FAlignEncryptedKey;
		}

		/// <summary>
		/// Defaults are algorithm id 28675 with a 128-bit key, "sha1" as the mic algorithm, and
		/// signing before encryption. The sign and encrypt flags, SignTime and
		/// IncludeIssuerCertificates keep their type defaults: false and the zero DateTime.
		/// </summary>
		public TElSimpleSMIMEOptions()
		{
			FAlignEncryptedKey = false;
			FCryptoProviderManager = null;
			FEncryptAlgorithm = 28675;
			FEncryptBitsInKey = 128;
			FIgnoreCertAddress = false;
			FMicalg = "sha1";
			fSignBeforeCrypt = true;
			FSignOnlyClearFormat = false;
		}
		
		public override void Destroy()
		{
			// Goes through the property setter, which only drops the reference; the manager itself
			// is not freed here.
			CryptoProviderManager = null;
			SBUtils.__Global.ReleaseString(ref FMicalg);
			base.Destroy();
		}

		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager { get { return FCryptoProviderManager; } set { SetCryptoProviderManager(value); } }
		
		public bool EncryptMessage { get { return FEncryptMessage; } set { FEncryptMessage = value; } }
		
		public bool SignMessage { get { return FSignMessage; } set { FSignMessage = value; } }
		
		public bool SignBeforeCrypt { get { return fSignBeforeCrypt; } set { fSignBeforeCrypt = value; } }
		
		public bool SignOnlyClearFormat { get { return FSignOnlyClearFormat; } set { FSignOnlyClearFormat = value; } }
		
		public string MicAlg { get { return FMicalg; } set { FMicalg = value; } }
		
		public int EncryptAlgorithm { get { return FEncryptAlgorithm; } set { FEncryptAlgorithm = value; } }
		
		public int EncryptBitsInKey { get { return FEncryptBitsInKey; } set { FEncryptBitsInKey = value; } }
		
		public bool IncludeIssuerCertificates { get { return FIncludeIssuerCertificates; } set { FIncludeIssuerCertificates = value; } }
		
		public bool SignRootHeader { get { return FSignRootHeader; } set { FSignRootHeader = value; } }
		
		public System.DateTime SignTime { get { return FSignTime; } set { FSignTime = value; } }
		
		public bool AlignEncryptedKey { get { return FAlignEncryptedKey; } set { FAlignEncryptedKey = value; } }
		
		public bool IgnoreCertAddress { get { return FIgnoreCertAddress; } set { FIgnoreCertAddress = value; } }
	}
}
