/*
 * Signs, timestamps and countersigns data taken from a file, a stream or a byte array. It supports
 * PKCS#1, public-key and MAC signatures, plus remote signing split into a begin call and an end
 * call. Sign, SignAsyncBegin, SignAsyncEnd, Timestamp and Countersign first check that the input
 * and output sources are consistent. A worker method then usually calls PrepareSigning to load
 * certificates, attributes and the timestamp client into FMessageSigner and FSigningCerts, runs
 * the signer, and copies an in-memory result into OutputBytes. Timestamp requests go through
 * TimestampClient, whose events reach OnBeforeTimestamp, OnTimestampRequest and OnTspError, and
 * the TLS callbacks collect validation results in LogState and TlsChainStore for GetSetting and
 * TlsChain. Holder fields own objects, while the matching Store fields point at those holders or
 * are null to mean unset.
 */
using System;
using System.IO;
using System.ComponentModel.Design;
namespace CadesSigning {
[ComponentAttribute("MessageSigner",277,"")]
public class MessageSigner : ProviderSettings {
	/// <summary>
	/// Set from the owner in the constructor when the owner implements ITimestampEvents2. When it
	/// is null, every path that fires notifications, timestamp requests or TLS validation events
	/// skips firing them.
	/// </summary>
	protected internal ITimestampEvents2 EventSink;
	/// <summary>
	/// Configured by PrepareSigning and by the hash, MAC, signing-time and setting accessors. It
	/// keeps the hash algorithm, MAC algorithm and signing time between calls, while certificates
	/// are reloaded for every operation.
	/// </summary>
	protected internal SBMessages.TElMessageSigner FMessageSigner;
	/// <summary>
	/// Rebuilt by PrepareSigning for each call: it holds the signer plus the chain, or only the
	/// recipient in MAC mode. Each worker that fills it clears it in its outermost finally block,
	/// so no certificates carry over from one operation to the next.
	/// </summary>
	protected internal SBCustomCertStorage.TElMemoryCertStorage FSigningCerts;
	// these members should not be serialized - they are for internal use
	// and are created on every object creation
	protected internal TspClient TimestampClient;
	/// <summary>
	/// Owned attribute lists: AuthAttributes and UnauthAttributes point at these holders, or become
	/// null after a null source is assigned. PrepareSigning copies them into the signer's
	/// authenticated and unauthenticated attribute sets on every call.
	/// </summary>
	protected internal SignatureAttributeList AuthAttributeSourceHolder;
	protected internal SignatureAttributeList AuthAttributes;
	protected internal SignatureAttributeList UnauthAttributeSourceHolder;
	protected internal SignatureAttributeList UnauthAttributes;
	/// <summary>
	/// Chooses the Sign path, from 1 (SignRsaPkcs1) to 5 (SignMacEmbedded). The constructor sets it
	/// to 2. SignAsyncBegin, Timestamp and Countersign accept only 2 or 3.
	/// </summary>
	protected internal int SignatureKind;
	/// <summary>
	/// SetSigningCert fills SignerCertHolder and points SigningCertStore at it. A null
	/// SigningCertStore is the state that PrepareSigning and SignRsaPkcs1 report as no signing
	/// certificate.
	/// </summary>
	protected internal CertificateInfo SignerCertHolder;
	protected internal CertificateInfo SigningCertStore;
	/// <summary>
	/// Same holder and store pattern for the recipient certificate, which only the MAC paths
	/// (PrepareSigning with macMode) require and use.
	/// </summary>
	protected internal CertificateInfo RecipientCertHolder;
	protected internal CertificateInfo RecipientCertStore;
	/// <summary>
	/// ChainCertStore starts as ChainHolder and is only ever ChainHolder or null. When it is not
	/// null, PrepareSigning adds its certificates after the signer certificate.
	/// </summary>
	protected internal CertificateCollection ChainHolder;
	protected internal CertificateCollection ChainCertStore;
	/// <summary>
	/// Every worker picks its input in this order: InputFileName when ErrorUtils._bM(InputFileName)
	/// is false, then InputStreamBuffer when it is not null, then InputBytes. Outputs use the same
	/// order with OutputFileName, OutputStreamBuffer and an internal MemoryStream.
	/// </summary>
	protected internal string InputFileName;
	protected internal string OutputFileName;
	/// <summary>
	/// Caller-supplied streams: the workers read and write them but do not pass them to
	/// ErrorUtils._0RA, unlike the streams they open themselves.
	/// </summary>
	protected internal Stream InputStreamBuffer;
	protected internal Stream OutputStreamBuffer;
	protected internal byte[] InputBytes;
	/// <summary>
	/// Written again only when neither OutputFileName nor OutputStreamBuffer is set. It is then
	/// taken from the MemoryStream in a finally block, so it is filled even when signing ends in an
	/// error.
	/// </summary>
	protected internal byte[] OutputBytes;
	/// <summary>
	/// Only stored here and exposed through the TempPath setting in GetSetting and SetSetting.
	/// </summary>
	protected internal string TempPath;
	/// <summary>
	/// Copied into FMessageSigner by PrepareSigning and into the RSA crypto object by SignRsaPkcs1.
	/// </summary>
	protected internal bool InputIsHash;
	/// <summary>
	/// Supplies the async method selector, the PSK key ID and secret, an extra parameter, the hash
	/// and public-key algorithms, the document ID (_P2B) and the state encoding flag (_FGc).
	/// CompleteAsyncSign and ExtractAsyncData look the saved state up with the same _P2B and _FGc
	/// values.
	/// </summary>
	protected internal CrlManagerOptions AsyncSignOptions;
	/// <summary>
	/// When ErrorUtils._bM(TspServerUrl) is false, PrepareSigning attaches the timestamp client and
	/// OnBeforeTimestamp copies the URL to it. Timestamp reports an error instead of running when
	/// that check is true.
	/// </summary>
	protected internal string TspServerUrl;
	protected internal string TspHashAlgorithm;
	protected internal string TspReqPolicy;
	/// <summary>
	/// OnTimestampRequest clears it at the start of each request. It is then filled either from the
	/// setting written during the "TimestampRequest" notification or from the holder returned by
	/// the TimestampRequest event. GetSetting returns the last value.
	/// </summary>
	protected internal string TimestampResponse;
	/// <summary>
	/// The constructor sets it to 1. It is written into the timestamp client's _ysc before each
	/// timestamp and again after each TSP error.
	/// </summary>
	protected internal int TspAttemptCount;
	// properties for the embedded TLS client
	protected internal ChainValidityResult HttpSettingsHolder;
	protected internal LoggerInfo ClientSettingsHolder;
	protected internal TlsOptions ServerSettingsHolder;
	/// <summary>
	/// Attached to each validator in the prepared callback and detached again in the finished
	/// callback.
	/// </summary>
	protected internal CertValidatorTracker CertValidatorTracker;
	/// <summary>
	/// PubCertStore points at PubCertHolder, which is the default, or is null. When a TLS server
	/// certificate is accepted, its contents become the client certificates offered by the HTTPS
	/// client.
	/// </summary>
	protected internal CertificateCollection PubCertHolder;
	protected internal CertificateCollection PubCertStore;
	/// <summary>
	/// Cleared by PrepareSigning and filled by the TLS callbacks with the server's chain. Callers
	/// can read it through TlsChain after an operation.
	/// </summary>
	protected internal CertificateCollection TlsChainStore;
	/// <summary>
	/// Store assigned to the HTTPS client as ClientCertStorage. It is refilled from PubCertStore,
	/// or emptied when PubCertStore is null, each time a server certificate is accepted.
	/// </summary>
	protected internal SBCustomCertStorage.TElMemoryCertStorage FNativeTLSClientChain;
	// the validation log must be extracted in case an error occurs
	// during the certification path validation
	protected internal ConnectionInfo LogState;
	/// <summary>
	/// Signs the input directly with the certificate's RSA key material and
	/// FMessageSigner.HashAlgorithm, honouring InputIsHash. It skips PrepareSigning, so no
	/// private-key check, chain, attributes or timestamp client apply here, and FSigningCerts is
	/// left untouched. A missing certificate or non-RSA key material goes to ErrorUtils._iGc with
	/// code 0x100002.
	/// </summary>
	protected internal void SignRsaPkcs1() {
		MessageSigner self=this;
		if (SigningCertStore==null) {
			ErrorUtils._iGc(0x100002,"No signing certificate is provided");
		}
		SBX509.TElX509Certificate certificate;
		certificate=SigningCertStore.NativeCertificate;
		if (!(certificate.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)) {
			ErrorUtils._iGc(0x100002,"PKCS#1 signature requires an RSA certificate");
		}
		SBPublicKeyCrypto.TElRSAPublicKeyCrypto crypto;
		Stream input,output;
		// Only a stream opened here from a file name or from InputBytes is passed to _0RA in the
		// outer finally. A caller's InputStreamBuffer is not.
		bool ownsInput=true;
		if (!(ErrorUtils._bM(InputFileName))) {
			input=ErrorUtils._5eB(InputFileName);
		} else if (InputStreamBuffer==null) {
			input=ErrorLogger._EPB(InputBytes);
		} else {
			input=InputStreamBuffer;
			ownsInput=false;
		}
		bool ownsOutput;
		object obj;
		try {
			// OutputBytes is reassigned and LogState._Lcc is called inside the try that releases
			// the input, so a failure at this point still releases the input stream.
			OutputBytes=ErrorUtils._G3b();
			LogState._Lcc();
			ownsOutput=true;
			if (!(ErrorUtils._bM(OutputFileName))) {
				output=ErrorUtils._oLc(OutputFileName);
			} else if (OutputStreamBuffer==null) {
				output=new MemoryStream();
			} else {
				output=OutputStreamBuffer;
				ownsOutput=false;
			}
			try {
				// A new RSA crypto object is made per call, and the inner finally passes it to
				// _0RA even when SignDetached fails.
				crypto=new SBPublicKeyCrypto.TElRSAPublicKeyCrypto();
				try {
					crypto.KeyMaterial=certificate.KeyMaterial;
					crypto.HashAlgorithm=FMessageSigner.HashAlgorithm;
					crypto.InputIsHash=InputIsHash;
					self._6H(0,"MessageSigner.BeforeSign.RSAPublicKeyCrypto",crypto);
					crypto.SignDetached(input,output,0);
				} finally {
					obj=crypto;
					ErrorUtils._0RA(ref obj);
					crypto=((SBPublicKeyCrypto.TElRSAPublicKeyCrypto)(obj));
				}
			} finally {
				// The in-memory result is read before the MemoryStream is released. With an output
				// file or a caller stream, OutputBytes keeps the value assigned at the start.
				if ((ErrorUtils._bM(OutputFileName))&&(OutputStreamBuffer==null)) {
					OutputBytes=ErrorLogger._83(output);
				}
				if (ownsOutput) {
					obj=output;
					ErrorUtils._0RA(ref obj);
					output=((Stream)(obj));
				}
			}
		} finally {
			if (ownsInput) {
				obj=input;
				ErrorUtils._0RA(ref obj);
				input=((Stream)(obj));
			}
		}
	}
	/// <summary>
	/// Public-key signing that passes true as Sign's third argument, which is its only difference
	/// from SignEmbedded. PrepareSigning(false,false) runs first, so a missing signing certificate
	/// or private key is reported before any stream is opened.
	/// </summary>
	protected internal void SignDetached() {
		MessageSigner self=this;
		self.PrepareSigning(false,false);
		OutputBytes=ErrorUtils._G3b();
		LogState._Lcc();
		Stream input,output;
		int result;
		bool ownsInput=true;
		if (!(ErrorUtils._bM(InputFileName))) {
			input=ErrorLogger._Cmc(InputFileName);
		} else if (InputStreamBuffer==null) {
			input=ErrorLogger._5nB(InputBytes);
		} else {
			input=InputStreamBuffer;
			ownsInput=false;
		}
		bool ownsOutput;
		object obj;
		try {
			ownsOutput=true;
			if (!(ErrorUtils._bM(OutputFileName))) {
				output=ErrorLogger._35(OutputFileName);
			} else if (OutputStreamBuffer==null) {
				output=new MemoryStream();
			} else {
				output=OutputStreamBuffer;
				ownsOutput=false;
			}
			try {
				self._6H(0,"MessageSigner.BeforeSign.MessageSigner",FMessageSigner);
				// A non-zero result from the signer is passed on to ErrorUtils._iGc as the error
				// code, together with a fixed message.
				result=FMessageSigner.Sign(input,output,true,0);
				if (result!=0) {
					ErrorUtils._iGc(result,"Failed to sign the file");
				}
			} finally {
				if ((ErrorUtils._bM(OutputFileName))&&(OutputStreamBuffer==null)) {
					OutputBytes=ErrorLogger._0Wc(output);
				}
				if (ownsOutput) {
					obj=output;
					ErrorUtils._0RA(ref obj);
					output=((Stream)(obj));
				}
			}
		} finally {
			// Clearing FSigningCerts in the outermost finally drops the certificates loaded by
			// PrepareSigning, whether or not signing succeeded.
			FSigningCerts.Clear();
			if (ownsInput) {
				obj=input;
				ErrorUtils._0RA(ref obj);
				input=((Stream)(obj));
			}
		}
	}
	/// <summary>
	/// Same flow as SignDetached, including PrepareSigning(false,false) and the stream ownership
	/// rules, but it passes false as Sign's third argument.
	/// </summary>
	protected internal void SignEmbedded() {
		MessageSigner self=this;
		self.PrepareSigning(false,false);
		OutputBytes=ErrorUtils._G3b();
		LogState._Lcc();
		Stream input,output;
		int result;
		bool ownsInput=true;
		if (!(ErrorUtils._bM(InputFileName))) {
			input=ErrorLogger._Cmc(InputFileName);
		} else if (InputStreamBuffer==null) {
			input=ErrorLogger._5nB(InputBytes);
		} else {
			input=InputStreamBuffer;
			ownsInput=false;
		}
		bool ownsOutput;
		object obj;
		try {
			ownsOutput=true;
			if (!(ErrorUtils._bM(OutputFileName))) {
				output=ErrorLogger._35(OutputFileName);
			} else if (OutputStreamBuffer==null) {
				output=new MemoryStream();
			} else {
				output=OutputStreamBuffer;
				ownsOutput=false;
			}
			try {
				self._6H(0,"MessageSigner.BeforeSign.MessageSigner",FMessageSigner);
				result=FMessageSigner.Sign(input,output,false,0);
				if (result!=0) {
					ErrorUtils._iGc(result,"Failed to sign the file");
				}
			} finally {
				if ((ErrorUtils._bM(OutputFileName))&&(OutputStreamBuffer==null)) {
					OutputBytes=ErrorLogger._0Wc(output);
				}
				if (ownsOutput) {
					obj=output;
					ErrorUtils._0RA(ref obj);
					output=((Stream)(obj));
				}
			}
		} finally {
			FSigningCerts.Clear();
			if (ownsInput) {
				obj=input;
				ErrorUtils._0RA(ref obj);
				input=((Stream)(obj));
			}
		}
	}
	/// <summary>
	/// MAC variant. PrepareSigning(false,true) skips the signing-certificate checks, requires
	/// RecipientCertStore, and installs FSigningCerts as the signer's RecipientCerts with mstMAC.
	/// Sign then gets true as its third argument.
	/// </summary>
	protected internal void SignMacDetached() {
		MessageSigner self=this;
		self.PrepareSigning(false,true);
		OutputBytes=ErrorUtils._G3b();
		LogState._Lcc();
		Stream input,output;
		int result;
		bool ownsInput=true;
		if (!(ErrorUtils._bM(InputFileName))) {
			input=ErrorLogger._Cmc(InputFileName);
		} else if (InputStreamBuffer==null) {
			input=ErrorLogger._5nB(InputBytes);
		} else {
			input=InputStreamBuffer;
			ownsInput=false;
		}
		bool ownsOutput;
		object obj;
		try {
			ownsOutput=true;
			if (!(ErrorUtils._bM(OutputFileName))) {
				output=ErrorLogger._35(OutputFileName);
			} else if (OutputStreamBuffer==null) {
				output=new MemoryStream();
			} else {
				output=OutputStreamBuffer;
				ownsOutput=false;
			}
			try {
				self._6H(0,"MessageSigner.BeforeSign.MessageSigner",FMessageSigner);
				result=FMessageSigner.Sign(input,output,true,0);
				if (result!=0) {
					ErrorUtils._iGc(result,"Failed to sign the file");
				}
			} finally {
				if ((ErrorUtils._bM(OutputFileName))&&(OutputStreamBuffer==null)) {
					OutputBytes=ErrorLogger._0Wc(output);
				}
				if (ownsOutput) {
					obj=output;
					ErrorUtils._0RA(ref obj);
					output=((Stream)(obj));
				}
			}
		} finally {
			FSigningCerts.Clear();
			if (ownsInput) {
				obj=input;
				ErrorUtils._0RA(ref obj);
				input=((Stream)(obj));
			}
		}
	}
	/// <summary>
	/// Same as SignMacDetached except that Sign receives false as its third argument.
	/// </summary>
	protected internal void SignMacEmbedded() {
		MessageSigner self=this;
		self.PrepareSigning(false,true);
		OutputBytes=ErrorUtils._G3b();
		LogState._Lcc();
		Stream input,output;
		int result;
		bool ownsInput=true;
		if (!(ErrorUtils._bM(InputFileName))) {
			input=ErrorLogger._Cmc(InputFileName);
		} else if (InputStreamBuffer==null) {
			input=ErrorLogger._5nB(InputBytes);
		} else {
			input=InputStreamBuffer;
			ownsInput=false;
		}
		bool ownsOutput;
		object obj;
		try {
			ownsOutput=true;
			if (!(ErrorUtils._bM(OutputFileName))) {
				output=ErrorLogger._35(OutputFileName);
			} else if (OutputStreamBuffer==null) {
				output=new MemoryStream();
			} else {
				output=OutputStreamBuffer;
				ownsOutput=false;
			}
			try {
				self._6H(0,"MessageSigner.BeforeSign.MessageSigner",FMessageSigner);
				result=FMessageSigner.Sign(input,output,false,0);
				if (result!=0) {
					ErrorUtils._iGc(result,"Failed to sign the file");
				}
			} finally {
				if ((ErrorUtils._bM(OutputFileName))&&(OutputStreamBuffer==null)) {
					OutputBytes=ErrorLogger._0Wc(output);
				}
				if (ownsOutput) {
					obj=output;
					ErrorUtils._0RA(ref obj);
					output=((Stream)(obj));
				}
			}
		} finally {
			FSigningCerts.Clear();
			if (ownsInput) {
				obj=input;
				ErrorUtils._0RA(ref obj);
				input=((Stream)(obj));
			}
		}
	}
	/// <summary>
	/// Loads per-call state into FMessageSigner. asyncMode, used by BeginAsyncSign and
	/// CompleteAsyncSign, skips the signing-certificate and private-key checks, and macMode uses
	/// the recipient certificate in place of the signer. For example, with asyncMode true and
	/// macMode false, the signing certificate is added only if one is set, then the chain is added,
	/// and the type becomes mstPublicKey.
	/// </summary>
	protected internal void PrepareSigning(bool asyncMode,bool macMode) {
		MessageSigner self=this;
		// These checks apply only to synchronous public-key calls. Timestamp and Countersign also
		// come through here with (false,false), so they need a signing certificate with a private
		// key as well.
		if ((!(asyncMode))&&(!(macMode))) {
			if ((SigningCertStore==null)||(SigningCertStore.NativeCertificate==null)) {
				ErrorUtils._iGc(0x100002,"No signing certificate is provided");
			}
			if (!SigningCertStore.NativeCertificate.PrivateKeyExists) {
				ErrorUtils._iGc(0x100005,"The certificate does not have an associated private key");
			}
		}
		if (macMode) {
			if ((RecipientCertStore==null)||(RecipientCertStore.NativeCertificate==null)) {
				ErrorUtils._iGc(0x100002,"No recipient certificate provided");
			}
		}
		// Both stores are emptied first so that certificates from an earlier call do not carry
		// into this one.
		TlsChainStore.Clear();
		FSigningCerts.Clear();
		if (macMode) {
			if (RecipientCertStore!=null) {
				// The recipient is added with false as the second argument, unlike the true used
				// below for the signer and chain certificates.
				FSigningCerts.Add((SBX509.TElX509Certificate)(RecipientCertStore.NativeCertificate),false);
			}
			FMessageSigner.RecipientCerts=FSigningCerts;
			FMessageSigner.SignatureType=SBMessages.TSBMessageSignatureType.mstMAC;
		} else {
			if (SigningCertStore!=null) {
				FSigningCerts.Add((SBX509.TElX509Certificate)(SigningCertStore.NativeCertificate),true);
			}
			// ChainCertStore is only ever ChainHolder or null, so the count read from ChainHolder
			// matches the collection being indexed.
			if (ChainCertStore!=null) {
				int index;
				// last starts at Count-1 and is raised to Count when the loop is entered, so the
				// do-while visits indexes 0 to Count-1. With 3 chain certificates, last goes from
				// 2 to 3 and indexes 0, 1 and 2 are added. With none, last is -1 and nothing is
				// added.
				int last=ChainHolder.Count-1;
				index=0;
				if (index<=last) {
					last++;
					do {
						FSigningCerts.Add((SBX509.TElX509Certificate)(ChainCertStore[index].NativeCertificate),true);
						index++;
					} while (index!=last);
				}
			}
			FMessageSigner.CertStorage=FSigningCerts;
			FMessageSigner.SignatureType=SBMessages.TSBMessageSignatureType.mstPublicKey;
		}
		// configure additional signed attributes
		SecureBlackboxConstants.CopyAttributes(AuthAttributes,FMessageSigner.AuthenticatedAttributes);
		// configure additional unsigned attributes
		SecureBlackboxConstants.CopyAttributes(UnauthAttributes,FMessageSigner.UbribemexatedAttributes);
		// prepare the TSP client if a timestamp server is specified
		if (!(ErrorUtils._bM(TspServerUrl))) {
			FMessageSigner.TSPClient=self.SetupTSPClient();
		} else {
			// Setting TSPClient to null when no URL is set stops a timestamp client from an
			// earlier call being used for this one.
			FMessageSigner.TSPClient=null;
		}
		FMessageSigner.InputIsHash=InputIsHash;
	}
	protected internal SBTSPClient.TElCustomTSPClient SetupTSPClient() {
		SBTSPClient.TElCustomTSPClient client=null;
		if ((SBStrUtils.__Global.StringStartsWith(TspServerUrl,"http://",true))||(SBStrUtils.__Global.StringStartsWith(TspServerUrl,"https://",true))||(SBStrUtils.__Global.StringStartsWith(TspServerUrl,"virtual://",true))) {
			TimestampClient._CzA(TspServerUrl,TspHashAlgorithm,"",FMessageSigner.HashAlgorithm);
			client=TimestampClient;
		} else {
			ErrorUtils._iGc(0x100008,"Unsupported timestamp type");
		}
		return client;
	}
	/// <summary>
	/// First half of remote signing. It prepares the signer without local key checks and calls
	/// InitiateAsyncSign with PSK-authenticated parameters built from AsyncSignOptions, writing
	/// whatever the signer produces to the output. It returns the saved async state as a UTF-8
	/// string. SignAsyncBegin sets detached to true only for SignatureKind 2.
	/// </summary>
	protected internal string BeginAsyncSign(bool detached) {
		MessageSigner self=this;
		int result;
		SBDC.TSBDCAsyncSignMethod method;
		SBDC.TElDCAsyncState state;
		MemoryStream buffer;
		byte[] data=null;
		self.PrepareSigning(true,false);
		// determine the async signing method to be used
		method=SBDC.TSBDCAsyncSignMethod.asmPKCS1;
		// AsyncSignOptions._nMA selects the method: 1 gives asmPKCS7, 0 keeps asmPKCS1, and any
		// other value goes to ErrorUtils._iGc.
		if (AsyncSignOptions._nMA==1) {
			method=SBDC.TSBDCAsyncSignMethod.asmPKCS7;
		} else if (AsyncSignOptions._nMA==0) {
			method=SBDC.TSBDCAsyncSignMethod.asmPKCS1;
		} else {
			ErrorUtils._iGc(0x100002,"Unsupported async sign method");
		}
		OutputBytes=ErrorUtils._G3b();
		LogState._Lcc();
		Stream input,output;
		bool ownsInput=true;
		if (!(ErrorUtils._bM(InputFileName))) {
			input=ErrorLogger._Cmc(InputFileName);
		} else if (InputStreamBuffer==null) {
			input=ErrorLogger._5nB(InputBytes);
		} else {
			input=InputStreamBuffer;
			ownsInput=false;
		}
		bool ownsOutput;
		string response;
		object obj;
		try {
			ownsOutput=true;
			if (!(ErrorUtils._bM(OutputFileName))) {
				output=ErrorLogger._35(OutputFileName);
			} else if (OutputStreamBuffer==null) {
				output=new MemoryStream();
			} else {
				output=OutputStreamBuffer;
				ownsOutput=false;
			}
			SBDCSec.TElDCParameters parameters;
			SBDCSec.TElDCClientPSKRequestSignatureHandler handler;
			// parameters and handler are created before the try, and its finally passes both to
			// _0RA together with an owned output stream.
			parameters=new SBDCSec.TElDCParameters();
			handler=new SBDCSec.TElDCClientPSKRequestSignatureHandler();
			try {
				// configure the signature handler to use PSK authentication to access the signing service
				handler.KeyID=AsyncSignOptions._SCc;
				handler.KeySecret=AsyncSignOptions._GBC;
				int length;
				// _xZc may be null. A null value and an empty value both give length 0, and the
				// extra UTF-8 parameter is added only when the length is greater than zero.
				if (AsyncSignOptions._xZc==null) {
					length=0;
				} else {
					length=AsyncSignOptions._xZc.Length;
				}
				if (length>0) {
					parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"),SBStrUtils.__Global.StrToUTF8(AsyncSignOptions._xZc),0);
				}
				// configure the async signing parameters
				parameters.AsyncSignMethod=method;
				parameters.RequestedCertificates=SBDC.TSBDCRequestedCertificatesOption.rcoChain;
				parameters.SecurityParameters.SignatureHandler=handler;
				parameters.SecurityParameters.UseAuthenticatedRequests=true;
				parameters.SecurityParameters.HashAlgorithm=AsyncSignOptions._3fb;
				parameters.PublicKeyAlgorithm=AsyncSignOptions._Web;
				parameters.DocumentID=AsyncSignOptions._P2B;
				// state starts as null, InitiateAsyncSign fills it through the ref argument, and
				// the finally releases whatever it ends up holding.
				state=null;
				try {
					self._6H(0,"MessageSigner.BeforeSign.MessageSigner",FMessageSigner);
					self._6H(0,"MessageSigner.BeforeSign.DCParameters",parameters);
// required to define the parameters for the async sign operation
					result=FMessageSigner.InitiateAsyncSign(input,output,detached,parameters,SBStrUtils.__Global.StrToUTF8(AsyncSignOptions._l3),ref state,0);
					if (result!=0) {
						ErrorUtils._iGc(result,"Failed to sign the file");
					}
					buffer=new MemoryStream();
					try {
						// _FGc equal to 4 selects the JSON encoding, and any other value selects
						// XML. CompleteAsyncSign and ExtractAsyncData pass the same comparison to
						// the state lookup, so both halves use the same choice.
						if (AsyncSignOptions._FGc==4) {
							state.SaveToStream(buffer,SBDCJSONEnc.__Global.DCJSONEncoding());
						} else {
							state.SaveToStream(buffer,SBDCXMLEnc.__Global.DCXMLEncoding());
						}
						// The buffer is rewound, data is obtained from _ydA with buffer.Length and
						// filled by a single Read, and the bytes are decoded as UTF-8 into the
						// string that is returned.
						buffer.Position=0;
						data=ErrorUtils._ydA(data,(int)(buffer.Length));
						buffer.Read(data,0,((data==null) ? (0): (data.Length)));
						response=SBStrUtils.__Global.UTF8ToStr(data);
					} finally {
						obj=buffer;
						ErrorUtils._0RA(ref obj);
						buffer=((MemoryStream)(obj));
					}
				} finally {
					obj=state;
					ErrorUtils._0RA(ref obj);
					state=((SBDC.TElDCAsyncState)(obj));
				}
			} finally {
				obj=parameters;
				ErrorUtils._0RA(ref obj);
				parameters=((SBDCSec.TElDCParameters)(obj));
				obj=handler;
				ErrorUtils._0RA(ref obj);
				handler=((SBDCSec.TElDCClientPSKRequestSignatureHandler)(obj));
				// As in the other workers, the in-memory output is captured before the output
				// stream is released.
				if ((ErrorUtils._bM(OutputFileName))&&(OutputStreamBuffer==null)) {
					OutputBytes=ErrorLogger._0Wc(output);
				}
				if (ownsOutput) {
					obj=output;
					ErrorUtils._0RA(ref obj);
					output=((Stream)(obj));
				}
			}
		} finally {
			FSigningCerts.Clear();
			if (ownsInput) {
				obj=input;
				ErrorUtils._0RA(ref obj);
				input=((Stream)(obj));
			}
		}
		return response;
	}
	/// <summary>
	/// Second half of remote signing. The input is opened and read again here, so it must be
	/// supplied for this call as well. The saved state is found from asyncResponse together with
	/// AsyncSignOptions' document ID and encoding flag, and the signer's CompleteAsyncSign uses it
	/// to write the final output.
	/// </summary>
	protected internal void CompleteAsyncSign(string asyncResponse) {
		MessageSigner self=this;
		self.PrepareSigning(true,false);
		OutputBytes=ErrorUtils._G3b();
		LogState._Lcc();
		Stream input,output;
		SBDC.TElDCAsyncState state;
		int result;
		bool ownsInput=true;
		if (!(ErrorUtils._bM(InputFileName))) {
			input=ErrorLogger._Cmc(InputFileName);
		} else if (InputStreamBuffer==null) {
			input=ErrorLogger._5nB(InputBytes);
		} else {
			input=InputStreamBuffer;
			ownsInput=false;
		}
		bool ownsOutput;
		object obj;
		try {
			ownsOutput=true;
			if (!(ErrorUtils._bM(OutputFileName))) {
				output=ErrorLogger._35(OutputFileName);
			} else if (OutputStreamBuffer==null) {
				output=new MemoryStream();
			} else {
				output=OutputStreamBuffer;
				ownsOutput=false;
			}
			try {
				// obtain the original async state that was used for the async sign operation
				state=AsyncStateRegistry.FindStateByDocumentID(asyncResponse,AsyncSignOptions._P2B,AsyncSignOptions._FGc==4);
				try {
					self._6H(0,"MessageSigner.BeforeSign.MessageSigner",FMessageSigner);
					result=FMessageSigner.CompleteAsyncSign(input,output,state,0);
					if (result!=0) {
						ErrorUtils._iGc(result,"Failed to sign the file");
					}
				} finally {
					obj=state;
					ErrorUtils._0RA(ref obj);
					state=((SBDC.TElDCAsyncState)(obj));
				}
			} finally {
				if ((ErrorUtils._bM(OutputFileName))&&(OutputStreamBuffer==null)) {
					OutputBytes=ErrorLogger._0Wc(output);
				}
				if (ownsOutput) {
					obj=output;
					ErrorUtils._0RA(ref obj);
					output=((Stream)(obj));
				}
			}
		} finally {
			FSigningCerts.Clear();
			if (ownsInput) {
				obj=input;
				ErrorUtils._0RA(ref obj);
				input=((Stream)(obj));
			}
		}
	}
	/// <summary>
	/// TLS server certificate check for the timestamp HTTPS client. Senders that are not
	/// TElCustomSimpleSSLClient are ignored. Only a certificate with no chain, or the first
	/// certificate of its chain, is handled, so Validity stays unchanged for the other
	/// certificates.
	/// </summary>
	protected internal void tsbCertificateValidateEventCallback(object Sender,SBX509.TElX509Certificate X509Certificate,ref SBX509.TSBCertificateValidity Validity,ref int Reason) {
		if (!(Sender is SBSimpleSSL.TElCustomSimpleSSLClient)) {
			return;
		}
		bool valid;
		bool[] accept;
		SBSimpleSSL.TElCustomSimpleSSLClient client=Sender as SBSimpleSSL.TElCustomSimpleSSLClient;
		LogState._DV=client.ConnectionInfo.ClientAuthRequested;
		if ((X509Certificate.Chain==null)||(X509Certificate.Chain[0].Equals(X509Certificate))) {
			// copy chain (not the CA certs) to TlsChainStore, so it can be used by the app
			CertificateCopier.CopyCertificates(X509Certificate,TlsChainStore,true);
			// The accept flag starts from the current verdict: cvOk gives true and anything else
			// gives false. For example, with cvInvalid it starts false, but the TLSCertValidate
			// handler can still set it, and then Validity is rewritten to cvOk.
			valid=Validity==SBX509.TSBCertificateValidity.cvOk;
			accept=ErrorUtils._TxB(valid);
			if (EventSink!=null) {
				EventSink.FireTLSCertValidate(client.RemoteHost,client.RemoteIP,(bool[])accept);
			}
			// Accepting also installs the client certificates: a copy of PubCertStore, or an empty
			// store when PubCertStore is null, so client authentication offers only what the
			// caller configured.
			if (ErrorUtils._g1A(accept)) {
				Validity=SBX509.TSBCertificateValidity.cvOk;
				// set up the TLS client to use cert chain established with CAdES validation
				if (PubCertStore!=null) {
					CertificateCopier.CopyCertificates(PubCertStore,(SBCustomCertStorage.TElCustomCertStorage)(FNativeTLSClientChain),true);
				} else {
					FNativeTLSClientChain.Clear();
				}
				client.ClientCertStorage=FNativeTLSClientChain;
			} else {
				Validity=SBX509.TSBCertificateValidity.cvInvalid;
			}
		}
	}
	/// <summary>
	/// Runs when a validator is prepared. The Detach call in
	/// tsbsslCertValidatorFinishedEventCallback is its counterpart.
	/// </summary>
	protected internal void tsbsslCertValidatorPreparedEventCallback(object Sender,ref SBCertValidator.TElX509CertificateValidator CertValidator,SBX509.TElX509Certificate Cert) {
		// adjust CertValidator parameters according to the policy settings in use and attach the logger
		CertValidatorTracker.Attach(CertValidator);
	}
	/// <summary>
	/// For TElCustomSimpleSSLClient senders, records the results whether or not an event handler
	/// exists. The validator's log text is appended to LogState._C, which GetSetting returns as
	/// TLSValidationLog, and validity and reason are stored for TLSChainValidationResult and
	/// TLSChainValidationDetails.
	/// </summary>
	protected internal void tsbsslCertValidatorFinishedEventCallback(object Sender,SBCertValidator.TElX509CertificateValidator CertValidator,SBX509.TElX509Certificate Cert,ref SBX509.TSBCertificateValidity Validity,ref int Reason) {
		MessageSigner self=this;
		if (!(Sender is SBSimpleSSL.TElCustomSimpleSSLClient)) {
			return;
		}
		bool[] accept;
		SBSimpleSSL.TElCustomSimpleSSLClient client=Sender as SBSimpleSSL.TElCustomSimpleSSLClient;
		// Appending keeps the text of several validations in one log until LogState._Lcc is called
		// by the next operation or HTTPS timestamp.
		LogState._C=LogState._C+CertValidator.InternalLogger.Log.Text;
		LogState._Gwc=AlgorithmMapper.ConvertCertificateValidity(Validity);
		LogState._1Lc=AlgorithmMapper._Tib(Reason);
		LogState._DV=client.ConnectionInfo.ClientAuthRequested;
		// copy chain (not the CA certs) to TlsChainStore, so it can be used by the app
		CertificateCopier.CopyCertificates(Cert,TlsChainStore,true);
		// The TLSCertValidate event, and any change it makes to Validity, happens only when
		// ServerSettings._Qd is set and an EventSink exists. Otherwise the validator's verdict
		// stands as it is.
		if ((self.ServerSettings._Qd)&&(!(EventSink==null))) {
			if (Validity==SBX509.TSBCertificateValidity.cvOk) {
				accept=ErrorUtils._TxB(true);
			} else {
				accept=ErrorUtils._TxB(false);
			}
			EventSink.FireTLSCertValidate(client.RemoteHost,client.RemoteIP,(bool[])accept);
			if (ErrorUtils._g1A(accept)) {
				Validity=SBX509.TSBCertificateValidity.cvOk;
				// set up the TLS client to use cert chain established with CAdES validation
				if (PubCertStore!=null) {
					CertificateCopier.CopyCertificates(PubCertStore,(SBCustomCertStorage.TElCustomCertStorage)(FNativeTLSClientChain),true);
				} else {
					FNativeTLSClientChain.Clear();
				}
				client.ClientCertStorage=FNativeTLSClientChain;
			} else {
				Validity=SBX509.TSBCertificateValidity.cvInvalid;
			}
		}
		// release the logger
		CertValidatorTracker.Detach(CertValidator);
	}
	/// <summary>
	/// Lets the application supply the timestamp response itself. The whole request is read from
	/// position 0 and turned into a string by _dXb, and TimestampResponse is cleared. A
	/// "TimestampRequest" notification lets the handler set the TimestampResponse setting, and only
	/// if it is still empty is the TimestampRequest event raised with array holders that the
	/// handler can write into.
	/// </summary>
	protected internal void OnTimestampRequest(object sender,Stream request,Stream response,ref bool success) {
		byte[] requestData=null;
		success=false;
		// requestData is sized from request.Length, which is cast to int, before a single Read
		// fills it.
		SBUtils.__Global.SetLength(ref requestData,(int)(request.Length));
		request.Position=0;
		request.Read(requestData,0,((requestData==null) ? (0): (requestData.Length)));
		byte[] bytes;
		bytes=requestData;
		string encodedRequest=ErrorUtils._dXb(bytes,0,((bytes==null) ? (0): (bytes.Length)));
		// Without an EventSink, nothing can set TimestampResponse after this line, so success
		// stays false.
		TimestampResponse="";
		if (EventSink!=null) {
			EventSink.FireNotification("TimestampRequest",encodedRequest);
			if (string.IsNullOrEmpty(TimestampResponse)) {
				string[] responseHolder=ErrorUtils._UZb("");
				bool[] accept=ErrorUtils._TxB(true);
				EventSink.FireTimestampRequest(TspServerUrl,encodedRequest,(string[])responseHolder,(bool[])accept);
				TimestampResponse=ErrorUtils._bec(responseHolder);
			}
		}
		// If _rtc or the write throws, the empty catch swallows the exception and success stays
		// false.
		if (!string.IsNullOrEmpty(TimestampResponse)) {
			try {
				bytes=ErrorUtils._rtc(TimestampResponse);
				response.Write(bytes,0,((bytes==null) ? (0): (bytes.Length)));
				success=true;
			} catch (Exception) {
			}
		}
	}
	/// <summary>
	/// Reports each TSP failure as a "TimestampError" notification with text built by
	/// TspClient._lGB, then writes TspAttemptCount back into the failing client's _ysc.
	/// </summary>
	protected internal void OnTspError(object sender,int errorCode,int errorDetail,int statusCode,string message) {
		if (EventSink!=null) {
			EventSink.FireNotification("TimestampError",TspClient._lGB(errorCode,errorDetail,statusCode,message));
		}
		if (sender is TspClient) {
			(sender as TspClient)._ysc=TspAttemptCount;
		}
	}
	/// <summary>
	/// Configures TimestampClient just before a request: the attempt count, the URL when one is
	/// set, and the request policy, which is the OID parsed from TspReqPolicy or an empty array
	/// when TspReqPolicy is unset.
	/// </summary>
	protected internal void OnBeforeTimestamp(object sender) {
		MessageSigner self=this;
		if (!(sender is TspClient)) {
			return;
		}
		TspClient client=sender as TspClient;
		if (EventSink!=null) {
			EventSink.FireNotification("BeforeTimestamp","");
		}
		client._ysc=TspAttemptCount;
		if (!(ErrorUtils._bM(TspServerUrl))) {
			client._Dk=TspServerUrl;
		}
		if (!(ErrorUtils._bM(TspReqPolicy))) {
			client.ReqPolicy=SBStrUtils.__Global.StrToOID(TspReqPolicy);
		} else {
			client.ReqPolicy=SBUtils.__Global.EmptyArray();
		}
		self._6H(0,"MessageSigner.BeforeSign.TSPClient",client);
		self._6H(0,"MessageSigner.BeforeSign.VirtualTSPClient",client);
		// The HTTPS setup runs only when _xcB() returns true, and LogState._Lcc is called before
		// the handlers are attached.
		if (client._xcB()) {
			LogState._Lcc();
			SBHTTPSClient.TElHTTPSClient httpsClient=client.HTTPClient;
			// Each handler is removed before it is added. Removing a delegate that is not
			// subscribed has no effect, so repeated timestamps leave exactly one subscription of
			// each.
			httpsClient.OnCertificateValidate-=new SBX509.TSBCertificateValidateEvent(tsbCertificateValidateEventCallback);
			httpsClient.OnCertValidatorPrepared-=new SBSSLClient.TSBSSLCertValidatorPreparedEvent(tsbsslCertValidatorPreparedEventCallback);
			httpsClient.OnCertValidatorFinished-=new SBSSLClient.TSBSSLCertValidatorFinishedEvent(tsbsslCertValidatorFinishedEventCallback);
			httpsClient.OnCertificateValidate+=new SBX509.TSBCertificateValidateEvent(tsbCertificateValidateEventCallback);
			httpsClient.OnCertValidatorPrepared+=new SBSSLClient.TSBSSLCertValidatorPreparedEvent(tsbsslCertValidatorPreparedEventCallback);
			httpsClient.OnCertValidatorFinished+=new SBSSLClient.TSBSSLCertValidatorFinishedEvent(tsbsslCertValidatorFinishedEventCallback);
			// configure the embedded TLS client using the provided policy settings
			HttpsClientConfigurator.ApplySettings(httpsClient,ClientSettingsHolder,HttpSettingsHolder,ServerSettingsHolder);
			SetupCookieCaching(httpsClient);
			self._6H(0,"MessageSigner.BeforeSign.HTTPSClient",httpsClient);
		}
	}
    /// <summary>
    /// Returns the options object itself, and there is no setter, so callers configure async
    /// signing by changing this object in place.
    /// </summary>
    public CrlManagerOptions GetAsyncOptions() {
		CrlManagerOptions result = AsyncSignOptions;
		return result;
	}
    /// <summary>
    /// These three getters return the objects created in the constructor, which are the same
    /// instances CertValidatorTracker and OnBeforeTimestamp use.
    /// </summary>
    public ChainValidityResult GetHttpSettings() {
		ChainValidityResult result = HttpSettingsHolder;
		return result;
	}
    public LoggerInfo GetClientSettings() {
		LoggerInfo result = ClientSettingsHolder;
		return result;
	}
    public TlsOptions GetServerSettings() {
		TlsOptions result = ServerSettingsHolder;
		return result;
	}
    /// <summary>
    /// Returns PubCertStore, which is null after SetPubCerts(null) even though PubCertHolder still
    /// exists.
    /// </summary>
    public CertificateCollection GetPubCerts() {
		CertificateCollection result = PubCertStore;
		return result;
	}
    /// <summary>
    /// A non-null value is passed to PubCertHolder._pTB, and the store is pointed at the holder,
    /// not at the caller's object. Null clears the holder and sets the store to null. Passing the
    /// object the store already points at does nothing.
    /// </summary>
    public void SetPubCerts(CertificateCollection value) {
		if (value!=PubCertStore) {
			if (value!=null) {
				PubCertHolder._pTB((KeyListBase)(value));
				PubCertStore=PubCertHolder;
			} else {
				PubCertHolder.Clear();
				PubCertStore=null;
			}
		}
	}
    public CertificateCollection GetTlsChain() {
		CertificateCollection result = TlsChainStore;
		return result;
	}
    /// <summary>
    /// Names are matched with ErrorUtils._akc in a fixed order, and values are converted through
    /// the factory. TLSClientAuthRequested, TLSValidationLog, TLSChainValidationResult and
    /// TLSChainValidationDetails appear only here, so they can be read but not set. Unknown names
    /// fall through to the base class.
    /// </summary>
    protected internal override string GetSetting(string name) {
		string result;
		if (ErrorUtils._akc(name,"UseUndefSize")) {
			result=GetFactory()._rsB(FMessageSigner.UseUndefSize);
		} else if (ErrorUtils._akc(name,"ContentType")) {
			result=GetFactory()._wQA(SBStrUtils.__Global.OIDToStr(FMessageSigner.ContentType));
		} else if (ErrorUtils._akc(name,"UsePSS")) {
			result=GetFactory()._rsB(FMessageSigner.UsePSS);
		} else if (ErrorUtils._akc(name,"TempPath")) {
			result=GetFactory()._wQA(TempPath);
		} else if (ErrorUtils._akc(name,"TLSClientAuthRequested")) {
			result=GetFactory()._rsB(LogState._Ojc);
		} else if (ErrorUtils._akc(name,"TLSValidationLog")) {
			result=GetFactory()._wQA(LogState._C);
		} else if (ErrorUtils._akc(name,"TLSChainValidationResult")) {
			result=GetFactory()._P0A(LogState._Gwc);
		} else if (ErrorUtils._akc(name,"TLSChainValidationDetails")) {
			result=GetFactory()._P0A(LogState._1Lc);
		} else if (ErrorUtils._akc(name,"AsyncDocumentID")) {
			result=GetFactory()._wQA(AsyncSignOptions._P2B);
		} else if (ErrorUtils._akc(name,"TimestampResponse")) {
			result=GetFactory()._wQA(TimestampResponse);
		} else if (ErrorUtils._akc(name,"TspHashAlgorithm")) {
			result=GetFactory()._wQA(TspHashAlgorithm);
		} else if (ErrorUtils._akc(name,"TspReqPolicy")) {
			result=GetFactory()._wQA(TspReqPolicy);
		} else if (ErrorUtils._akc(name,"TspAttemptCount")) {
			result=GetFactory()._P0A(TspAttemptCount);
		} else {
			result=base.GetSetting(name);
		}
		return result;
	}
    /// <summary>
    /// Writable counterpart of GetSetting. ContentType is turned into an OID with StrToOID,
    /// TspAttemptCount is converted with _E1, AsyncDocumentID writes straight into
    /// AsyncSignOptions._P2B, and unknown names go to the base class.
    /// </summary>
    protected internal override void SetSetting(string name,string value) {
		if (ErrorUtils._akc(name,"UseUndefSize")) {
			FMessageSigner.UseUndefSize=GetFactory()._Nd(value);
		} else if (ErrorUtils._akc(name,"ContentType")) {
			FMessageSigner.ContentType=SBStrUtils.__Global.StrToOID(GetFactory()._2wb(value));
		} else if (ErrorUtils._akc(name,"UsePSS")) {
			FMessageSigner.UsePSS=GetFactory()._Nd(value);
		} else if (ErrorUtils._akc(name,"TempPath")) {
			TempPath=GetFactory()._2wb(value);
		} else if (ErrorUtils._akc(name,"AsyncDocumentID")) {
			AsyncSignOptions._P2B=GetFactory()._2wb(value);
		} else if (ErrorUtils._akc(name,"TimestampResponse")) {
			// Setting TimestampResponse while the "TimestampRequest" notification is running is
			// how OnTimestampRequest picks up a response supplied by the caller.
			TimestampResponse=GetFactory()._2wb(value);
		} else if (ErrorUtils._akc(name,"TspHashAlgorithm")) {
			TspHashAlgorithm=GetFactory()._2wb(value);
		} else if (ErrorUtils._akc(name,"TspReqPolicy")) {
			TspReqPolicy=GetFactory()._2wb(value);
		} else if (ErrorUtils._akc(name,"TspAttemptCount")) {
			TspAttemptCount=GetFactory()._E1(value);
		} else {
			base.SetSetting(name,value);
		}
	}
    public string GetInputPath() {
		string result = InputFileName;
		return result;
	}
    public void SetInputPath(string value) {
		InputFileName=value;
	}
    public string GetOutputPath() {
		string result = OutputFileName;
		return result;
	}
    public void SetOutputPath(string value) {
		OutputFileName=value;
	}
    public Stream GetInputStream() {
		Stream result = InputStreamBuffer;
		return result;
	}
    public void SetInputStream(Stream value) {
		InputStreamBuffer=value;
	}
    public Stream GetOutputStream() {
		Stream result = OutputStreamBuffer;
		return result;
	}
    public void SetOutputStream(Stream value) {
		OutputStreamBuffer=value;
	}
    public byte[] GetInputData() {
		byte[] result = InputBytes;
		return result;
	}
    public void SetInputData(byte[] value) {
		InputBytes=ErrorUtils._3oB(value);
	}
    /// <summary>
    /// Returns the last in-memory result. When an output file or stream was used, it holds the
    /// value assigned at the start of the last operation.
    /// </summary>
    public byte[] GetOutputData() {
		byte[] result = OutputBytes;
		return result;
	}
    public CertificateInfo GetSigningCert() {
		CertificateInfo result = SigningCertStore;
		return result;
	}
    /// <summary>
    /// A non-null value goes through SignerCertHolder.CopyFrom, and the store is pointed at the
    /// holder. Null invalidates the holder's native certificate and sets the store to null, which
    /// PrepareSigning and SignRsaPkcs1 then report as a missing certificate.
    /// </summary>
    public void SetSigningCert(CertificateInfo value) {
		if (value!=SigningCertStore) {
			if (value!=null) {
				SignerCertHolder.CopyFrom((SettingsItem)(value));
				SigningCertStore=SignerCertHolder;
			} else {
				if (SignerCertHolder.NativeCertificate!=null) {
					SignerCertHolder.NativeCertificate.Invalidate();
				}
				SigningCertStore=null;
			}
		}
	}
    public CertificateInfo GetRecipientCert() {
		CertificateInfo result = RecipientCertStore;
		return result;
	}
    /// <summary>
    /// Same pattern as SetSigningCert for the certificate that the MAC paths require.
    /// </summary>
    public void SetRecipientCert(CertificateInfo value) {
		if (value!=RecipientCertStore) {
			if (value!=null) {
				RecipientCertHolder.CopyFrom((SettingsItem)(value));
				RecipientCertStore=RecipientCertHolder;
			} else {
				if (RecipientCertHolder.NativeCertificate!=null) {
					RecipientCertHolder.NativeCertificate.Invalidate();
				}
				RecipientCertStore=null;
			}
		}
	}
    public CertificateCollection GetChainCerts() {
		CertificateCollection result = ChainHolder;
		return result;
	}
    /// <summary>
    /// A non-null value is loaded into ChainHolder through _pTB. Null only sets ChainCertStore to
    /// null, so PrepareSigning skips the chain while ChainHolder keeps its entries.
    /// </summary>
    public void SetChainCerts(CertificateCollection value) {
		if (value!=ChainHolder) {
			if (value!=null) {
				ChainHolder._pTB((KeyListBase)(value));
				ChainCertStore=ChainHolder;
			} else {
				ChainCertStore=null;
			}
		}
	}
    public int GetSignatureKind() {
		int result = SignatureKind;
		return result;
	}
    /// <summary>
    /// There is no range check here. Values outside 1 to 5 are rejected later, when Sign
    /// dispatches.
    /// </summary>
    public void SetSignatureKind(int value) {
		SignatureKind=value;
	}
    /// <summary>
    /// The value lives in FMessageSigner and is converted by AlgorithmMapper in both directions.
    /// SignRsaPkcs1 and SetupTSPClient read it from FMessageSigner as well.
    /// </summary>
    public string GetHashAlgorithm() {
		string result = AlgorithmMapper._iCb(FMessageSigner.HashAlgorithm);
		return result;
	}
    public void SetHashAlgorithm(string value) {
		FMessageSigner.HashAlgorithm=AlgorithmMapper._F9(value);
	}
    public string GetMacAlgorithm() {
		string result = AlgorithmMapper._F8(FMessageSigner.MacAlgorithm);
		return result;
	}
    public void SetMacAlgorithm(string value) {
		FMessageSigner.MacAlgorithm=AlgorithmMapper._fnb(value);
	}
    /// <summary>
    /// The signing time is kept in FMessageSigner.SigningTime and converted with ErrorUtils._KrA on
    /// read and _emA on write.
    /// </summary>
    public string GetSigningTime() {
		string result = ErrorUtils._KrA(FMessageSigner.SigningTime);
		return result;
	}
    public void SetSigningTime(string value) {
		FMessageSigner.SigningTime=ErrorUtils._emA(value);
	}
    public string GetTspUrl() {
		string result = TspServerUrl;
		return result;
	}
    public void SetTspUrl(string value) {
		TspServerUrl=value;
	}
    public SignatureAttributeList GetAuthAttributeSource() {
		SignatureAttributeList result = AuthAttributeSourceHolder;
		return result;
	}
    /// <summary>
    /// A non-null value is loaded into the holder through _pTB, and AuthAttributes is pointed back
    /// at the holder. Null makes AuthAttributes null while the holder keeps its entries and the
    /// getter still returns the holder.
    /// </summary>
    public void SetAuthAttributeSource(SignatureAttributeList value) {
		if (value!=AuthAttributeSourceHolder) {
			if (value!=null) {
				AuthAttributeSourceHolder._pTB((value));
				AuthAttributes=AuthAttributeSourceHolder;
			} else {
				AuthAttributes=null;
			}
		}
	}
    public SignatureAttributeList GetUnauthAttributeSource() {
		SignatureAttributeList result = UnauthAttributeSourceHolder;
		return result;
	}
    /// <summary>
    /// Same pattern for the unauthenticated attributes that PrepareSigning copies into the signer.
    /// </summary>
    public void SetUnauthAttributeSource(SignatureAttributeList value) {
		if (value!=UnauthAttributeSourceHolder) {
			if (value!=null) {
				UnauthAttributeSourceHolder._pTB((value));
				UnauthAttributes=UnauthAttributeSourceHolder;
			} else {
				UnauthAttributes=null;
			}
		}
	}
    public bool GetInputIsHash() {
		bool result = InputIsHash;
		return result;
	}
    public void SetInputIsHash(bool value) {
		InputIsHash=value;
	}
	/// <summary>
	/// Builds every owned helper and subscribes the TimestampClient events. Defaults: SignatureKind
	/// 2, no signing or recipient certificate, chain, attributes and PubCerts pointing at their
	/// empty holders, TspAttemptCount 1, InputIsHash false, and empty strings for paths and TSP
	/// options.
	/// </summary>
	public MessageSigner(object owner,object parameter) : base(owner,parameter) {
		if (owner is ITimestampEvents2) {
			EventSink=(ITimestampEvents2)(owner);
		}
		InputFileName="";
		OutputFileName="";
		InputStreamBuffer=null;
		OutputStreamBuffer=null;
		TempPath="";
		TspServerUrl="";
		FMessageSigner=new SBMessages.TElMessageSigner((SBBaseClasses.TSBComponentBase)null);
		TimestampClient=new TspClient();
		// These subscriptions route every timestamp request made through TimestampClient to
		// OnBeforeTimestamp, OnTimestampRequest and OnTspError.
		TimestampClient._SZA+=new SimpleNotifyHandler(OnBeforeTimestamp);
		TimestampClient.OnTimestampNeeded+=new SBTSPClient.TSBTimestampNeededEvent(OnTimestampRequest);
		TimestampClient.OnTSPError+=new SBTSPClient.TSBTSPErrorEvent(OnTspError);
		// to set up a default set of attributes
		AuthAttributeSourceHolder=new SignatureAttributeList();
		UnauthAttributeSourceHolder=new SignatureAttributeList();
		SignerCertHolder=new CertificateInfo();
		RecipientCertHolder=new CertificateInfo();
		ChainHolder=new CertificateCollection();
		FSigningCerts=new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
		AsyncSignOptions=new CrlManagerOptions();
		SignatureKind=2;
		SigningCertStore=null;
		RecipientCertStore=null;
		ChainCertStore=ChainHolder;
		AuthAttributes=AuthAttributeSourceHolder;
		UnauthAttributes=UnauthAttributeSourceHolder;
		if (owner is ITimestampEvents2) {
			EventSink=(ITimestampEvents2)(owner);
		}
		// setup TLS client
		HttpSettingsHolder=new ChainValidityResult();
		ClientSettingsHolder=new LoggerInfo();
		ServerSettingsHolder=new TlsOptions();
		// The tracker receives the same three settings objects that OnBeforeTimestamp applies to
		// the HTTPS client, so one set of settings drives both.
		CertValidatorTracker=new CertValidatorTracker(ClientSettingsHolder,HttpSettingsHolder,ServerSettingsHolder,null);
		PubCertHolder=new CertificateCollection();
		PubCertStore=PubCertHolder;
		TlsChainStore=new CertificateCollection();
		FNativeTLSClientChain=new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
		LogState=new ConnectionInfo();
		TspHashAlgorithm="";
		TspReqPolicy="";
		TspAttemptCount=1;
		TimestampResponse="";
		InputIsHash=false;
		ComponentRegistry._vlc()._TMB();
	}
	/// <summary>
	/// Passes each owned helper to ErrorUtils._0RA and stores back what it leaves in the ref
	/// argument, then calls the base implementation.
	/// </summary>
	public override void ReleaseResources() {
		object obj;
		if (SignerCertHolder!=null) {
			obj=SignerCertHolder;
			ErrorUtils._0RA(ref obj);
			SignerCertHolder=((CertificateInfo)(obj));
		}
		if (RecipientCertHolder!=null) {
			obj=RecipientCertHolder;
			ErrorUtils._0RA(ref obj);
			RecipientCertHolder=((CertificateInfo)(obj));
		}
		obj=ChainHolder;
		ErrorUtils._0RA(ref obj);
		ChainHolder=((CertificateCollection)(obj));
		obj=FMessageSigner;
		ErrorUtils._0RA(ref obj);
		FMessageSigner=((SBMessages.TElMessageSigner)(obj));
		obj=FSigningCerts;
		ErrorUtils._0RA(ref obj);
		FSigningCerts=((SBCustomCertStorage.TElMemoryCertStorage)(obj));
		obj=TimestampClient;
		ErrorUtils._0RA(ref obj);
		TimestampClient=((TspClient)(obj));
		obj=AuthAttributeSourceHolder;
		ErrorUtils._0RA(ref obj);
		AuthAttributeSourceHolder=((SignatureAttributeList)(obj));
		obj=UnauthAttributeSourceHolder;
		ErrorUtils._0RA(ref obj);
		UnauthAttributeSourceHolder=((SignatureAttributeList)(obj));
		obj=SignerCertHolder;
		ErrorUtils._0RA(ref obj);
		SignerCertHolder=((CertificateInfo)(obj));
		obj=ChainHolder;
		ErrorUtils._0RA(ref obj);
		ChainHolder=((CertificateCollection)(obj));
		obj=AsyncSignOptions;
		ErrorUtils._0RA(ref obj);
		AsyncSignOptions=((CrlManagerOptions)(obj));
		obj=CertValidatorTracker;
		ErrorUtils._0RA(ref obj);
		CertValidatorTracker=((CertValidatorTracker)(obj));
		obj=PubCertHolder;
		ErrorUtils._0RA(ref obj);
		PubCertHolder=((CertificateCollection)(obj));
		obj=TlsChainStore;
		ErrorUtils._0RA(ref obj);
		TlsChainStore=((CertificateCollection)(obj));
		obj=FNativeTLSClientChain;
		ErrorUtils._0RA(ref obj);
		FNativeTLSClientChain=((SBCustomCertStorage.TElMemoryCertStorage)(obj));
		obj=LogState;
		ErrorUtils._0RA(ref obj);
		LogState=((ConnectionInfo)(obj));
		obj=HttpSettingsHolder;
		ErrorUtils._0RA(ref obj);
		HttpSettingsHolder=((ChainValidityResult)(obj));
		obj=ClientSettingsHolder;
		ErrorUtils._0RA(ref obj);
		ClientSettingsHolder=((LoggerInfo)(obj));
		obj=ServerSettingsHolder;
		ErrorUtils._0RA(ref obj);
		ServerSettingsHolder=((TlsOptions)(obj));
		base.ReleaseResources();
	}
	/// <summary>
	/// Registration and unregistration both go through the singleton
	/// MessageSignerFactory.Instance15.
	/// </summary>
	public static void RegisterSettings() {
		RegisterSettingsWith(MessageSigner.MessageSignerFactory.Instance15);
	}
	public static void UnregisterSettings() {
		UnregisterSettingsWith(MessageSigner.MessageSignerFactory.Instance15);
	}
    /// <summary>
    /// Checks the sources, then dispatches on SignatureKind. Input must come from a file, a stream
    /// or non-empty InputBytes. A file together with a stream is rejected, a named input file must
    /// exist, and an output file together with an output stream is rejected. For example,
    /// InputFileName plus InputBytes passes the checks, and the file is used.
    /// </summary>
    [ActionAttribute("Sign")]
	public void Sign() {
		MessageSigner self=this;
		bool noInput;
		if ((ErrorUtils._bM(InputFileName))&&(InputStreamBuffer==null)) {
			byte[] data=InputBytes;
			int length;
			if (data==null) {
				length=0;
			} else {
				length=data.Length;
			}
			noInput=length==0;
		} else {
			noInput=false;
		}
		if (noInput) {
			ErrorUtils._iGc(0x100002,"Neither input filename nor an input stream have been provided");
		}
		if ((!(ErrorUtils._bM(InputFileName)))&&(!(InputStreamBuffer==null))) {
			ErrorUtils._iGc(0x100002,"Either input filename or input stream should be specified, but not both");
		}
		if ((!(ErrorUtils._bM(InputFileName)))&&(!(File.Exists(InputFileName)))) {
			ErrorUtils._iGc(0x1b00001,"The input file does not exist");
		}
		if ((!(ErrorUtils._bM(OutputFileName)))&&(!(OutputStreamBuffer==null))) {
			ErrorUtils._iGc(0x100002,"Either output filename or output stream should be specified, but not both");
		}
		// Any value outside 1 to 5 ends at ErrorUtils._iGc with a fixed message, and no worker
		// runs.
		if (SignatureKind==1) {
			self.SignRsaPkcs1();
		} else if (SignatureKind==2) {
			self.SignDetached();
		} else if (SignatureKind==3) {
			self.SignEmbedded();
		} else if (SignatureKind==4) {
			self.SignMacDetached();
		} else if (SignatureKind==5) {
			self.SignMacEmbedded();
		} else {
			ErrorUtils._iGc(0x100002,"Unsupported signature type");
		}
	}
    /// <summary>
    /// Accepts only SignatureKind 2 or 3 and applies the same source checks as Sign. Kind 2 asks
    /// BeginAsyncSign for a detached signature. The returned string is the saved async state.
    /// </summary>
    [ActionAttribute("SignAsyncBegin")]
	public string SignAsyncBegin() {
		MessageSigner self=this;
		if ((SignatureKind!=2)&&(SignatureKind!=3)) {
			ErrorUtils._iGc(0x100002,"Unsupported signature type");
		}
		bool noInput;
		if ((ErrorUtils._bM(InputFileName))&&(InputStreamBuffer==null)) {
			byte[] data=InputBytes;
			int length;
			if (data==null) {
				length=0;
			} else {
				length=data.Length;
			}
			noInput=length==0;
		} else {
			noInput=false;
		}
		if (noInput) {
			ErrorUtils._iGc(0x100002,"Neither input filename nor an input stream have been provided");
		}
		if ((!(ErrorUtils._bM(InputFileName)))&&(!(InputStreamBuffer==null))) {
			ErrorUtils._iGc(0x100002,"Either input filename or input stream should be specified, but not both");
		}
		if ((!(ErrorUtils._bM(InputFileName)))&&(!(File.Exists(InputFileName)))) {
			ErrorUtils._iGc(0x1b00001,"The input file does not exist");
		}
		if ((!(ErrorUtils._bM(OutputFileName)))&&(!(OutputStreamBuffer==null))) {
			ErrorUtils._iGc(0x100002,"Either output filename or output stream should be specified, but not both");
		}
		string result = self.BeginAsyncSign(SignatureKind==2);
		return result;
	}
    /// <summary>
    /// Same source checks as Sign but no SignatureKind check. The work is done in
    /// CompleteAsyncSign.
    /// </summary>
    [ActionAttribute("SignAsyncEnd")]
	public void SignAsyncEnd(string asyncResponse) {
		MessageSigner self=this;
		bool noInput;
		if ((ErrorUtils._bM(InputFileName))&&(InputStreamBuffer==null)) {
			byte[] data=InputBytes;
			int length;
			if (data==null) {
				length=0;
			} else {
				length=data.Length;
			}
			noInput=length==0;
		} else {
			noInput=false;
		}
		if (noInput) {
			ErrorUtils._iGc(0x100002,"Neither input filename nor an input stream have been provided");
		}
		if ((!(ErrorUtils._bM(InputFileName)))&&(!(InputStreamBuffer==null))) {
			ErrorUtils._iGc(0x100002,"Either input filename or input stream should be specified, but not both");
		}
		if ((!(ErrorUtils._bM(InputFileName)))&&(!(File.Exists(InputFileName)))) {
			ErrorUtils._iGc(0x1b00001,"The input file does not exist");
		}
		if ((!(ErrorUtils._bM(OutputFileName)))&&(!(OutputStreamBuffer==null))) {
			ErrorUtils._iGc(0x100002,"Either output filename or output stream should be specified, but not both");
		}
		self.CompleteAsyncSign(asyncResponse);
	}
    /// <summary>
    /// Runs the signer's Timestamp over the input. It requires a TSP URL and SignatureKind 2 or 3,
    /// and because it goes through PrepareSigning(false,false), it also requires a signing
    /// certificate with a private key.
    /// </summary>
    [ActionAttribute("Timestamp")]
	public void Timestamp() {
		MessageSigner self=this;
		if (ErrorUtils._bM(TspServerUrl)) {
			ErrorUtils._iGc(0x100002,"No timestamp server specified");
		}
		if ((SignatureKind!=2)&&(SignatureKind!=3)) {
			ErrorUtils._iGc(0x100002,"The operation is not supported for this signature type");
		}
		bool noInput;
		if ((ErrorUtils._bM(InputFileName))&&(InputStreamBuffer==null)) {
			byte[] data=InputBytes;
			int length;
			if (data==null) {
				length=0;
			} else {
				length=data.Length;
			}
			noInput=length==0;
		} else {
			noInput=false;
		}
		if (noInput) {
			ErrorUtils._iGc(0x100002,"Neither input filename nor an input stream have been provided");
		}
		if ((!(ErrorUtils._bM(InputFileName)))&&(!(InputStreamBuffer==null))) {
			ErrorUtils._iGc(0x100002,"Either input filename or input stream should be specified, but not both");
		}
		if ((!(ErrorUtils._bM(InputFileName)))&&(!(File.Exists(InputFileName)))) {
			ErrorUtils._iGc(0x1b00001,"The input file does not exist");
		}
		if ((!(ErrorUtils._bM(OutputFileName)))&&(!(OutputStreamBuffer==null))) {
			ErrorUtils._iGc(0x100002,"Either output filename or output stream should be specified, but not both");
		}
		// PrepareSigning attaches the timestamp client here, because the URL check above ensures
		// TspServerUrl is set.
		self.PrepareSigning(false,false);
		OutputBytes=ErrorUtils._G3b();
		LogState._Lcc();
		Stream input,output;
		int result;
		bool ownsInput=true;
		if (!(ErrorUtils._bM(InputFileName))) {
			input=ErrorLogger._Cmc(InputFileName);
		} else if (InputStreamBuffer==null) {
			input=ErrorLogger._5nB(InputBytes);
		} else {
			input=InputStreamBuffer;
			ownsInput=false;
		}
		bool ownsOutput;
		object obj;
		try {
			ownsOutput=true;
			if (!(ErrorUtils._bM(OutputFileName))) {
				output=ErrorLogger._35(OutputFileName);
			} else if (OutputStreamBuffer==null) {
				output=new MemoryStream();
			} else {
				output=OutputStreamBuffer;
				ownsOutput=false;
			}
			try {
				self._6H(0,"MessageSigner.BeforeSign.MessageSigner",FMessageSigner);
				result=FMessageSigner.Timestamp(input,output,0);
				if (result!=0) {
					ErrorUtils._iGc(result,"Failed to countersign the file");
				}
			} finally {
				if ((ErrorUtils._bM(OutputFileName))&&(OutputStreamBuffer==null)) {
					OutputBytes=ErrorLogger._0Wc(output);
				}
				if (ownsOutput) {
					obj=output;
					ErrorUtils._0RA(ref obj);
					output=((Stream)(obj));
				}
			}
		} finally {
			FSigningCerts.Clear();
			if (ownsInput) {
				obj=input;
				ErrorUtils._0RA(ref obj);
				input=((Stream)(obj));
			}
		}
	}
    /// <summary>
    /// Same checks and stream handling as Timestamp without the URL requirement. A set TspServerUrl
    /// still makes PrepareSigning attach the timestamp client to the countersigning signer.
    /// </summary>
    [ActionAttribute("Countersign")]
	public void Countersign() {
		MessageSigner self=this;
		if ((SignatureKind!=2)&&(SignatureKind!=3)) {
			ErrorUtils._iGc(0x100002,"The operation is not supported for this signature type");
		}
		bool noInput;
		if ((ErrorUtils._bM(InputFileName))&&(InputStreamBuffer==null)) {
			byte[] data=InputBytes;
			int length;
			if (data==null) {
				length=0;
			} else {
				length=data.Length;
			}
			noInput=length==0;
		} else {
			noInput=false;
		}
		if (noInput) {
			ErrorUtils._iGc(0x100002,"Neither input filename nor an input stream have been provided");
		}
		if ((!(ErrorUtils._bM(InputFileName)))&&(!(InputStreamBuffer==null))) {
			ErrorUtils._iGc(0x100002,"Either input filename or input stream should be specified, but not both");
		}
		if ((!(ErrorUtils._bM(InputFileName)))&&(!(File.Exists(InputFileName)))) {
			ErrorUtils._iGc(0x1b00001,"The input file does not exist");
		}
		if ((!(ErrorUtils._bM(OutputFileName)))&&(!(OutputStreamBuffer==null))) {
			ErrorUtils._iGc(0x100002,"Either output filename or output stream should be specified, but not both");
		}
		self.PrepareSigning(false,false);
		OutputBytes=ErrorUtils._G3b();
		LogState._Lcc();
		Stream input,output;
		int result;
		bool ownsInput=true;
		if (!(ErrorUtils._bM(InputFileName))) {
			input=ErrorLogger._Cmc(InputFileName);
		} else if (InputStreamBuffer==null) {
			input=ErrorLogger._5nB(InputBytes);
		} else {
			input=InputStreamBuffer;
			ownsInput=false;
		}
		bool ownsOutput;
		object obj;
		try {
			ownsOutput=true;
			if (!(ErrorUtils._bM(OutputFileName))) {
				output=ErrorLogger._35(OutputFileName);
			} else if (OutputStreamBuffer==null) {
				output=new MemoryStream();
			} else {
				output=OutputStreamBuffer;
				ownsOutput=false;
			}
			try {
				self._6H(0,"MessageSigner.BeforeSign.MessageSigner",FMessageSigner);
				result=FMessageSigner.Countersign(input,output,0);
				if (result!=0) {
					ErrorUtils._iGc(result,"Failed to countersign the file");
				}
			} finally {
				if ((ErrorUtils._bM(OutputFileName))&&(OutputStreamBuffer==null)) {
					OutputBytes=ErrorLogger._0Wc(output);
				}
				if (ownsOutput) {
					obj=output;
					ErrorUtils._0RA(ref obj);
					output=((Stream)(obj));
				}
			}
		} finally {
			FSigningCerts.Clear();
			if (ownsInput) {
				obj=input;
				ErrorUtils._0RA(ref obj);
				input=((Stream)(obj));
			}
		}
	}
    /// <summary>
    /// Performs no input or output checks. It only finds the async state for asyncResponse by
    /// AsyncSignOptions' document ID and encoding flag and returns its additional data decoded as
    /// UTF-8. The string is built before the finally releases the state.
    /// </summary>
    [ActionAttribute("ExtractAsyncData")]
	public string ExtractAsyncData(string asyncResponse) {
		MessageSigner self=this;
		SBDC.TElDCAsyncState state;
		state=AsyncStateRegistry.FindStateByDocumentID(asyncResponse,AsyncSignOptions._P2B,AsyncSignOptions._FGc==4);
		try {
			self._6H(0,"MessageSigner.BeforeExtractAsyncData.AsyncState",state);
			byte[] data;
			data=SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(state);
			return SBStrUtils.__Global.UTF8ToStr(data);
		} finally {
			object obj = state;
			ErrorUtils._0RA(ref obj);
			state=((SBDC.TElDCAsyncState)(obj));
		}
	}
    /// <summary>
    /// The public properties below are thin wrappers over the Get and Set methods. OutputData,
    /// AsyncOptions, HttpSettings, ClientSettings, ServerSettings and TlsChain have getters only.
    /// </summary>
    public string InputPath
    {
        get {
			MessageSigner self = this;
			return self.GetInputPath();
		}
        set {
			MessageSigner self = this;
			self.SetInputPath(value);
		}
    }
    public string OutputPath
    {
        get {
			MessageSigner self = this;
			return self.GetOutputPath();
		}
        set {
			MessageSigner self = this;
			self.SetOutputPath(value);
		}
    }
    public Stream InputStream
    {
        get {
			MessageSigner self = this;
			return self.GetInputStream();
		}
        set {
			MessageSigner self = this;
			self.SetInputStream(value);
		}
    }
    public Stream OutputStream
    {
        get {
			MessageSigner self = this;
			return self.GetOutputStream();
		}
        set {
			MessageSigner self = this;
			self.SetOutputStream(value);
		}
    }
    public byte[] InputData
    {
        get {
			MessageSigner self = this;
			return self.GetInputData();
		}
        set {
			MessageSigner self = this;
			self.SetInputData(value);
		}
    }
    public byte[] OutputData
    {
        get {
			MessageSigner self = this;
			return self.GetOutputData();
		}
    }
    public CertificateInfo SigningCert
    {
        get {
			MessageSigner self = this;
			return self.GetSigningCert();
		}
        set {
			MessageSigner self = this;
			self.SetSigningCert(value);
		}
    }
    public CertificateCollection ChainCerts
    {
        get {
			MessageSigner self = this;
			return self.GetChainCerts();
		}
        set {
			MessageSigner self = this;
			self.SetChainCerts(value);
		}
    }
    /// <summary>
    /// Serialized under the element name SignatureType but stored in SignatureKind. Sign shows how
    /// values 1 to 5 are dispatched.
    /// </summary>
    [ElementNameAttribute("SignatureType")]
    public int SignatureType
    {
        get {
			MessageSigner self = this;
			return self.GetSignatureKind();
		}
        set {
			MessageSigner self = this;
			self.SetSignatureKind(value);
		}
    }
    public string HashAlgorithm
    {
        get {
			MessageSigner self = this;
			return self.GetHashAlgorithm();
		}
        set {
			MessageSigner self = this;
			self.SetHashAlgorithm(value);
		}
    }
    public string SigningTime
    {
        get {
			MessageSigner self = this;
			return self.GetSigningTime();
		}
        set {
			MessageSigner self = this;
			self.SetSigningTime(value);
		}
    }
    public string TspUrl
    {
        get {
			MessageSigner self = this;
			return self.GetTspUrl();
		}
        set {
			MessageSigner self = this;
			self.SetTspUrl(value);
		}
    }
    public SignatureAttributeList AuthAttributeSource
    {
        get {
			MessageSigner self = this;
			return self.GetAuthAttributeSource();
		}
        set {
			MessageSigner self = this;
			self.SetAuthAttributeSource(value);
		}
    }
    public SignatureAttributeList UnauthAttributeSource
    {
        get {
			MessageSigner self = this;
			return self.GetUnauthAttributeSource();
		}
        set {
			MessageSigner self = this;
			self.SetUnauthAttributeSource(value);
		}
    }
    public CrlManagerOptions AsyncOptions
    {
        get {
			MessageSigner self = this;
			return self.GetAsyncOptions();
		}
    }
    public ChainValidityResult HttpSettings
    {
        get {
			MessageSigner self = this;
			return self.GetHttpSettings();
		}
    }
    public LoggerInfo ClientSettings
    {
        get {
			MessageSigner self = this;
			return self.GetClientSettings();
		}
    }
    public TlsOptions ServerSettings
    {
        get {
			MessageSigner self = this;
			return self.GetServerSettings();
		}
    }
    public CertificateCollection PubCerts
    {
        get {
			MessageSigner self = this;
			return self.GetPubCerts();
		}
        set {
			MessageSigner self = this;
			self.SetPubCerts(value);
		}
    }
    public CertificateCollection TlsChain
    {
        get {
			MessageSigner self = this;
			return self.GetTlsChain();
		}
    }
    /// <summary>
    /// Returns the singleton created by MessageSignerFactory's static constructor, which GetSetting
    /// and SetSetting use for value conversion.
    /// </summary>
    public override ComponentHost.ValueConverter GetFactory() {
        return MessageSigner.MessageSignerFactory.Instance15;
    }
    /// <summary>
    /// Both methods call RegisterSelf or UnregisterSelf on
    /// ProviderSettings.SettingsFactory.Instance.
    /// </summary>
    public static void RegisterSettingsWith(ComponentHost.ValueConverter converter) {
        ProviderSettings.SettingsFactory.Instance.RegisterSelf();
    }
    public static void UnregisterSettingsWith(ComponentHost.ValueConverter converter) {
        ProviderSettings.SettingsFactory.Instance.UnregisterSelf();
    }
    /// <summary>
    /// Creates MessageSigner instances through CreateInstance and reports typeof(MessageSigner) as
    /// its managed type. Instance15 is the single shared instance, built in the static constructor.
    /// </summary>
    public class MessageSignerFactory : ProviderSettings.SettingsFactory {
		public static readonly MessageSigner.MessageSignerFactory Instance15;
		 protected internal MessageSignerFactory() {
		}

		static MessageSignerFactory() {
			Instance15=new MessageSigner.MessageSignerFactory();
		}

		public override System.Type GetManagedType() {
			return typeof(MessageSigner);
		}

		public override object CreateInstance(object owner,object parameter) {
			return new MessageSigner(owner,parameter);
		}

		public override void RegisterSelf() {
			MessageSigner.RegisterSettingsWith(this);
		}

		public override void UnregisterSelf() {
			MessageSigner.UnregisterSettingsWith(this);
		}
	}
}
}
