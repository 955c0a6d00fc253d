/*
 * Signs a SOAP message read from a file, a stream or a byte array, and writes the signed document
 * to a file, a stream or outputBytes. SignInternal drives each run in a fixed order: it checks the
 * inputs, loads the document into soapMessage with LoadMessage, builds a WS-Security or plain SOAP
 * signature handler, adds references and certificates, signs, then saves with SaveMessage. Signing
 * happens locally, through the owner's external-sign callback, or by starting an asynchronous
 * request. While it signs, the handler raises HandlePrepareSignature, HandleBeforeSign and
 * HandleAfterSign, which copy the stored settings onto the signer and hook in formatting,
 * reference resolution and remote signing. KC finishes an asynchronous signature from a reply, and
 * the nested Ue creates instances.
 */
using System;
using System.ComponentModel;
using sbx200N;
namespace sbx200N{
[fW("SOAPQuickSigner", 921, "")]
public partial class vNT : fl
{
	
	// SOAPQuickSigner
	protected vNg ownerComponent;
	/// <summary>
	/// Created once in the constructor and reused. LoadMessage reads into document and parses it
	/// into soapMessage, and SaveMessage writes document.
	/// </summary>
	protected SBXMLCore.TElXMLDOMDocument document;
	protected SBXMLSOAP.TElXMLSOAPMessage soapMessage;
	/// <summary>
	/// Handler of the current run. SignInternal clears it at the start and sets it after
	/// CreateSignatureHandler, so HandleResolveReference and HandleBeforeSign only see this run's
	/// handler.
	/// </summary>
	protected SBXMLSOAP.TElXMLSOAPBaseSignatureHandler signatureHandler;
	protected string inputFile;
	protected string outputFile;
	protected System.IO.Stream inputStream;
	protected System.IO.Stream outputStream;
	/// <summary>
	/// Read only when LoadMessage does not take the file and inputStream is null. The setter
	/// O(byte[]) stores Di.xE(value).
	/// </summary>
	protected byte[] inputBytes;
	/// <summary>
	/// SignInternal resets this to Di.w() before each run, and SaveMessage fills it only when the
	/// output went to its own MemoryStream.
	/// </summary>
	protected byte[] outputBytes;
	protected string encoding;
	/// <summary>
	/// namespaces is the owned collection. namespacesRef is what Z returns: either namespaces
	/// itself or null after y(null).
	/// </summary>
	protected si namespaces;
	protected si namespacesRef;
	/// <summary>
	/// 1 selects the WSS handler and the WS-Security utility id namespace, and 2 selects the plain
	/// SOAP handler. The setter w stores 0 for any other value, and SignInternal rejects 0.
	/// </summary>
	protected int signatureType;
	protected SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate embedCertificateMethod;
	protected mA signingCertificate;
	protected lX signingChain;
	protected lX signingChainRef;
	protected SBCustomCertStorage.TElCustomCertStorage certStorage;
	protected sg references;
	protected sg referencesRef;
	/// <summary>
	/// w changes this together with signatureType: type 1 sets 3 and type 2 sets 1. Values 3 and 4
	/// also make HandlePrepareSignature pass inclusiveNamespacesPrefixList to the signer.
	/// </summary>
	protected short canonicalizationMethod;
	protected string inclusiveNamespacesPrefixList;
	protected string hashAlgorithm;
	protected byte[] hmacKey;
	/// <summary>
	/// Defaults to -1. HandleBeforeSign sets HMACOutputLength only when HMAC is used and this value
	/// is zero or more.
	/// </summary>
	protected int hmacOutputLength;
	protected bool useHmac;
	protected bool usePss;
	protected string asyncDocumentId;
	/// <summary>
	/// Defaults to -1, so no header is chosen. SignInternal applies it only to the WSS handler and
	/// only when 0 &lt;= index &lt; SecurityHeaderCount; for example, with 2 headers index 1 picks
	/// the second and index 2 is ignored.
	/// </summary>
	protected int securityHeaderIndex;
	protected bool includeKey;
	protected bool includeKeyValue;
	protected short keySelection;
	protected string keyName;
	protected string signatureId;
	protected string signedInfoId;
	protected string signatureValueId;
	protected string keyInfoId;
	/// <summary>
	/// Both start empty and are read only in HandleFormatElement, for the level-1 Signature
	/// element.
	/// </summary>
	protected string signatureElementSetting;
	protected string signatureCustomXml;
	protected string securityTokenId;
	protected string securityTokenReferenceId;
	protected string signaturePrefix;
	/// <summary>
	/// Consulted by HandleFormatText and HandleFormatElement, and given the signature's parent node
	/// in HandleBeforeSign.
	/// </summary>
	protected sT formatter;
	protected string customSetting;
	protected Zc externalCrypto;
	
	
	/// <summary>
	/// Copied from SignInternal's external flag. HandlePrepareSignature runs later as an event and
	/// reads it to decide whether to hook HandleRemoteSign.
	/// </summary>
	protected bool externalSigning;
	
	/// <summary>
	/// An owner that is not a vNg leaves ownerComponent as it was.
	/// </summary>
	protected virtual void AttachOwner(object owner)
	{
		if(owner is vNg)
			ownerComponent = (vNg)(owner);
	}
	
	/// <summary>
	/// Gives the entry the current hashAlgorithm and sets cl_ by signatureType: type 2 gives 1,
	/// type 1 gives 3, and type 0 leaves the default. T calls this, so an entry keeps the values in
	/// force when it was added, even if the type changes later.
	/// </summary>
	protected sE CreateReference()
	{
		sE reference = new sE();
		reference.Rt(hashAlgorithm);
		if(signatureType == 2)
			reference.cl_ = 1;
		else if(signatureType == 1)
			reference.cl_ = 3;
		
		return reference;
	}
	
	/// <summary>
	/// Type 1 builds a WSS handler and every other value a plain SOAP handler. SignInternal later
	/// casts the handler on the same signatureType test, so the two tests must stay in step. Both
	/// kinds of handler get keyName.
	/// </summary>
	protected SBXMLSOAP.TElXMLSOAPBaseSignatureHandler CreateSignatureHandler()
	{
		SBXMLSOAPSecurity.TElXMLWSSSignatureHandler wssHandler;
		SBXMLSOAP.TElXMLSOAPBaseSignatureHandler handler;
		
		
		if(signatureType == 1)
		{
			wssHandler = new SBXMLSOAPSecurity.TElXMLWSSSignatureHandler((SBBaseClasses.TSBComponentBase)null);
			handler = wssHandler;
		}
		else
		{
			SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler soapHandler = new SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler((SBBaseClasses.TSBComponentBase)null);
			handler = soapHandler;
		}
		handler.KeyName = keyName;
		
		return handler;
	}
	
	/// <summary>
	/// Returns null here, so SignInternal and KC set XAdESProcessor to null unless a derived class
	/// overrides this.
	/// </summary>
	protected virtual SBXMLAdESIntf.TElXAdESSigner CreateXAdESSigner()
	{
		return null;
	}
	
	/// <summary>
	/// Hooks called from the handler events. PreBeforeSign runs first in HandleBeforeSign and
	/// PostBeforeSign last, PostPrepareSignature ends HandlePrepareSignature, and PostAfterSign
	/// runs from HandleAfterSign. CleanupAfterSign runs in SignInternal's finally block whether
	/// signing succeeds or fails.
	/// </summary>
	protected virtual void PreBeforeSign(SBXMLSig.TElXMLSigner signer)
	{
		
	}
	
	protected virtual void PostPrepareSignature(SBXMLSig.TElXMLSigner signer)
	{
		
	}
	
	protected virtual void PostBeforeSign(SBXMLSig.TElXMLSigner signer)
	{
		
	}
	
	protected virtual void PostAfterSign(SBXMLSig.TElXMLSigner signer)
	{
		
	}
	
	protected virtual void CleanupAfterSign()
	{
		
	}
	
	/// <summary>
	/// The file path is used when Di.N(inputFile) is false. Otherwise inputStream is used, and only
	/// when it is null does fQ.r build a stream from inputBytes. The finally block passes only the
	/// stream built here to Di.L, so a caller's stream is left to the caller. Any exception goes to
	/// fQ.S with the load message.
	/// </summary>
	protected void LoadMessage()
	{
		
		try
		{
			
			if(!Di.N(inputFile))
			{
				document.LoadFromFile(inputFile, encoding, true);
				O(0, "SOAPSigner.AfterLoadDocument.XMLDocument", document);
				soapMessage.LoadFromXML(document);
			}
			else
			{
				
				System.IO.Stream stream;
				
				if(inputStream == null)
				{
					stream = fQ.r(inputBytes);
				}
				else
					stream = inputStream;
				
				try
				{
					
					document.LoadFromStream(stream, encoding, true);
					O(0, "SOAPSigner.AfterLoadDocument.XMLDocument", document);
					soapMessage.LoadFromXML(document);
				}
				finally
				{
					if((stream != null) && (!object.ReferenceEquals(stream, inputStream)))
					{
						object disposable = stream;
						Di.L(ref disposable);
						stream = (System.IO.Stream)(disposable);
					}
				}
			}
			
			O(0, "SOAPSigner.AfterLoadMessage.SOAPMessage", soapMessage);
		}
		catch(System.Exception ex)
		{
			fQ.S(ex, "Failed to load the message");
		}
	}
	
	/// <summary>
	/// Mirrors LoadMessage. It writes to the output file first, else to outputStream, else to a
	/// fresh MemoryStream whose contents fQ.K turns into outputBytes. Only the MemoryStream built
	/// here goes to Di.L; the caller's outputStream is written to but not released. Failures go to
	/// fQ.S.
	/// </summary>
	protected void SaveMessage()
	{
		
		try
		{
			
			O(0, "SOAPSigner.BeforeSaveMessage.SOAPMessage", soapMessage);
			O(0, "SOAPSigner.BeforeSaveDocument.XMLDocument", document);
			
			if(!Di.N(outputFile))
				document.SaveToFile(outputFile, 0, encoding);
			else
			{
				
				System.IO.Stream stream;
				
				if(outputStream == null)
				{
					stream = new System.IO.MemoryStream();
				}
				else
					stream = outputStream;
				
				try
				{
					
					document.SaveToStream(stream, 0, encoding);
					// Tested again so outputBytes is replaced only when the internal MemoryStream
					// received the output.
					if(outputStream == null)
						this.outputBytes = fQ.K(stream);
				}
				finally
				{
					if(!object.ReferenceEquals(stream, outputStream))
					{
						object disposable = stream;
						Di.L(ref disposable);
						stream = (System.IO.Stream)(disposable);
					}
				}
			}
		}
		catch(System.Exception ex)
		{
			fQ.S(ex, "Failed to save the message");
		}
	}
	
	/// <summary>
	/// external routes the signature value through HandleRemoteSign, and asyncMode uses
	/// InitiateAsyncSign; with both false the stored certificates or HMAC key sign locally.
	/// HandlePrepareSignature reads certStorage while Sign runs, so the storage is released only
	/// after signing. Returns the async state, which is null unless asyncMode is set.
	/// </summary>
	protected SBDC.TElDCAsyncState SignInternal(bool external, bool asyncMode)
	{
		
		SBDC.TElDCAsyncState asyncState = null;
		
		signatureHandler = null;
		
		
		externalSigning = external;
		
		// The checks, in order: no source at all (Di.N(inputFile) holds, inputStream is null and
		// inputBytes is null or empty); both a file and a stream; a path that File.Exists rejects;
		// both an output file and an output stream. inputBytes may sit beside a file or stream,
		// and LoadMessage then never reads it.
		if((Di.N(inputFile)) && (inputStream == null) && ((((inputBytes != null) ? ((System.Array)(inputBytes)).Length : 0) == 0)))
			Di.w(1048578, "Neither input filename nor an input stream have been provided");
		
		if((!Di.N(inputFile)) && (!(inputStream == null)))
			Di.w(1048578, "Either input filename or input stream should be specified, but not both");
		
		if((!Di.N(inputFile)) && (!System.IO.File.Exists(inputFile)))
			Di.w(33554433, "The input file does not exist");
		
		if((!Di.N(outputFile)) && (!(outputStream == null)))
			Di.w(1048578, "Either output filename or output stream should be specified, but not both");
		
		if(signatureType == 0)
			Di.w(1048578, "No signature type is specified");
		
		// The certificate and private-key checks apply only to local signing without HMAC.
		// External and async runs may go ahead with no certificate.
		if((!(externalSigning || asyncMode)) && (!useHmac))
		{
			if((signingCertificate == null) || (signingCertificate.at_ == null))
				Di.w(1048578, "No signing certificate is provided");
			
			if(!signingCertificate.at_.PrivateKeyExists)
				Di.w(1048581, "The certificate does not have an associated private key");
		}
		
		// Reset before loading so that a failed run, or one with file output, leaves no bytes from
		// the previous run.
		this.outputBytes = Di.w();
		
		
		
		LoadMessage();
		
		SBXMLSOAP.TElXMLSOAPBaseSignatureHandler handler = CreateSignatureHandler();
		
		signatureHandler = handler;
		
		// A new memory storage for each run. It receives the signing certificate and chain below,
		// and HandlePrepareSignature reads it to pick the signature method.
		certStorage = new SBCustomCertStorage.TElMemoryCertStorage((System.ComponentModel.Component)null);
		
		try
		{
			
			// The events are hooked after AddSignature and before signing, so they fire inside the
			// Sign or InitiateAsyncSign call further down.
			soapMessage.AddSignature(handler, true);
			
			handler.OnPrepareSignature += new SBXMLSOAP.TSBXMLSOAPPrepareSignatureEvent(this.HandlePrepareSignature);
			handler.OnBeforeSign += new SBXMLSOAP.TSBXMLSOAPBeforeSignEvent(this.HandleBeforeSign);
			handler.OnAfterSign += new SBXMLSOAP.TSBXMLSOAPAfterSignEvent(this.HandleAfterSign);
			
			if((((handler is SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)) && (securityHeaderIndex >= 0)) && (securityHeaderIndex < soapMessage.SecurityHeaderCount))
				((SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)(handler)).SecurityHeader = soapMessage.get_SecurityHeaders(securityHeaderIndex);
			
			// With no stored references, only the envelope body is referenced. Otherwise the
			// stored list is turned into handler references using the id namespace that matches
			// the signature type.
			if(references.get_Count() > 0)
			{
				string idNamespace;
				
				if(signatureType == 1)
					idNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
				else
					idNamespace = "http://schemas.xmlsoap.org/soap/security/2000-12";
				
				// The soap_cur_ver prefix used by H is bound to the loaded envelope's namespace
				// only for the sP.b call. The finally block removes the last namespace entry
				// again, even when sP.b fails.
				namespaces.L(new sQ("soap_cur_ver", soapMessage.Envelope.NamespaceURI));
				try
				{
					sP.b(references, handler.References, document, Di.w(), namespaces, "", idNamespace, "");
				}
				finally
				{
					namespaces.RemoveAt(namespaces.get_Count() - 1);
				}
			}
			else
				handler.AddReference(soapMessage.Envelope.Body, true);
			
			if((signingCertificate != null) && (signingCertificate.at_ != null))
				certStorage.Add(signingCertificate.at_, true);
			
			SBDC.TSBDCAsyncSignMethod asyncSignMethod;
			
			lm.m(signingChain, certStorage, false);
			
			// KC does the same: OwnXAdESProcessor is set before CreateXAdESSigner's result is
			// assigned.
			handler.OwnXAdESProcessor = true;
			handler.XAdESProcessor = CreateXAdESSigner();
			
			O(0, "SOAPSigner.BeforeSign.SignatureHandler", handler);
			
			try
			{
				
				if(asyncMode)
				{
					
					asyncSignMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
					// asmPKCS1 is the only method accepted. Any other value from
					// externalCrypto.E() goes to Di.w with the unsupported message.
					if(externalCrypto.E() == 0)
						asyncSignMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
					else
						Di.w(1048578, "Unsupported async sign method");
					
					SBDCSec.TElDCClientPSKRequestSignatureHandler requestHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
					
					SBDCSec.TElDCParameters parameters = new SBDCSec.TElDCParameters();
					
					
					try
					{
						
						// The extra parameter is added only when dej is non-empty. The key id and
						// secret come from externalCrypto, and authenticated requests are switched
						// on.
						if(!string.IsNullOrEmpty(externalCrypto.dej))
							parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(externalCrypto.dej), 0);
						
						requestHandler.KeyID = externalCrypto.q();
						requestHandler.KeySecret = externalCrypto.S();
						
						parameters.AsyncSignMethod = asyncSignMethod;
						parameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
						parameters.SecurityParameters.SignatureHandler = requestHandler;
						parameters.SecurityParameters.UseAuthenticatedRequests = true;
						
						parameters.SecurityParameters.HashAlgorithm = externalCrypto.H;
						
						parameters.PublicKeyAlgorithm = externalCrypto.B;
						
						parameters.DocumentID = asyncDocumentId;
						
						// For WSS, exactly one certificate in storage is sent as an X509v3 token,
						// while zero or several send the whole storage as PKCS7. The SOAP handler
						// takes the storage and the include-key options.
						if(signatureType == 1)
							if(certStorage.Count == 1)
								asyncState = ((SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)(handler)).InitiateAsyncSign(parameters, certStorage[0], embedCertificateMethod, SBXMLWSSCore.TSBXMLWSSETokenType.X509v3, securityTokenId, SBStrUtils.__Global.StrToUTF8(externalCrypto.j()));
							else
								asyncState = ((SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)(handler)).InitiateAsyncSign(parameters, certStorage, embedCertificateMethod, SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7, securityTokenId, SBStrUtils.__Global.StrToUTF8(externalCrypto.j()));
						else
							asyncState = ((SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler)(handler)).InitiateAsyncSign(parameters, certStorage, includeKey, includeKeyValue, keySelection, SBStrUtils.__Global.StrToUTF8(externalCrypto.j()));
					}
					finally
					{
						// parameters and requestHandler go to Di.L whether or not
						// InitiateAsyncSign succeeded.
						object disposable;
						
						disposable = parameters;
						Di.L(ref disposable);
						parameters = (SBDCSec.TElDCParameters)(disposable);
						disposable = requestHandler;
						Di.L(ref disposable);
						requestHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)(disposable);
					}
				}
				else
				{
					// Synchronous path. The HMAC branch exists only for signature type 1; with
					// type 2 the SOAP handler signs with certStorage whatever useHmac says.
					if(signatureType == 1)
						
						if(useHmac)
						{
							
							SBXMLSec.TElXMLKeyInfoHMACData hmacKeyData = new SBXMLSec.TElXMLKeyInfoHMACData(true);
							
							
							// The key data gets a copy of hmacKey, so handing hmacKeyData to Di.L
							// afterwards works on the copy, not on the stored array.
							hmacKeyData.Key.Key = SBUtils.__Global.CloneArray(hmacKey);
							
							try
							{
								((SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)(handler)).Sign(hmacKeyData, 3, false);
							}
							finally
							{
								object disposable;
								
								disposable = hmacKeyData;
								Di.L(ref disposable);
								hmacKeyData = (SBXMLSec.TElXMLKeyInfoHMACData)(disposable);
							}
						}
						else
							if(certStorage.Count == 1)
								((SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)(handler)).Sign(certStorage[0], embedCertificateMethod, SBXMLWSSCore.TSBXMLWSSETokenType.X509v3, securityTokenId);
							else
								((SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)(handler)).Sign(certStorage, embedCertificateMethod, SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7, securityTokenId);
					else
						((SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler)(handler)).Sign(certStorage, includeKey, includeKeyValue, keySelection);
				}
			}
			catch(System.Exception ex)
			{
				// Signing failures go to fQ.S, and the finally block below still runs.
				fQ.S(ex, "Failed to sign the message");
			}
		}
		finally
		{
			
			// Runs even when signing fails. SaveMessage sits outside this block, so if an
			// exception leaves the try, nothing is saved.
			object disposable;
			
			disposable = certStorage;
			Di.L(ref disposable);
			certStorage = (SBCustomCertStorage.TElCustomCertStorage)(disposable);
			
			CleanupAfterSign();
		}
		
		// In async mode this saves the message with the pending signature. KC expects that saved
		// message as its input, because it completes the last signature handler it finds.
		SaveMessage();
		
		return asyncState;
	}
	
	/// <summary>
	/// The protected properties from here on forward to the public accessor pairs further down
	/// (IncludeKey to CY and Kd, and so on), so each setting keeps a single backing field.
	/// </summary>
	[Dv]
	protected bool IncludeKey
	{
		
		get
		{
			
			return CY();
		}
		
		set
		{
			
			Kd(value);
		}
	}
	
	[Dv]
	protected bool IncludeKeyValue
	{
		
		get
		{
			
			return Co();
		}
		
		set
		{
			
			KQ(value);
		}
	}
	
	[Dv]
	protected string KeySelection
	{
		
		get
		{
			
			return CM();
		}
		
		set
		{
			
			Ke(value);
		}
	}
	
	[Dv]
	protected string KeyName
	{
		
		get
		{
			
			return Cb();
		}
		
		set
		{
			
			KM(value);
		}
	}
	
	[Dv]
	protected string SignatureId
	{
		
		get
		{
			
			return Cj();
		}
		
		set
		{
			
			KO(value);
		}
	}
	
	[Dv]
	protected string SignedInfoId
	{
		
		get
		{
			
			return Cv();
		}
		
		set
		{
			
			Ka(value);
		}
	}
	
	[Dv]
	protected string SignatureValueId
	{
		
		get
		{
			
			return Cf();
		}
		
		set
		{
			
			Kp(value);
		}
	}
	
	[Dv]
	protected string KeyInfoId
	{
		
		get
		{
			
			return Ck();
		}
		
		set
		{
			
			Ki(value);
		}
	}
	
	[Dv]
	protected string SignaturePrefix
	{
		
		get
		{
			
			return Cx();
		}
		
		set
		{
			
			Kj(value);
		}
	}
	
	[Dv]
	protected string InclusiveNamespacesPrefixList
	{
		
		get
		{
			
			return CD();
		}
		
		set
		{
			
			KG(value);
		}
	}
	
	[Dv]
	protected int SecurityHeaderIndex
	{
		
		get
		{
			
			return Cw();
		}
		
		set
		{
			
			Ky(value);
		}
	}
	
	/// <summary>
	/// WriteBOM has no field of its own; its value lives on document, through Ca and Kw.
	/// </summary>
	[Dv]
	protected bool WriteBOM
	{
		
		get
		{
			
			return Ca();
		}
		
		set
		{
			
			Kw(value);
		}
	}
	
	[Dv]
	protected string CustomSetting
	{
		
		get
		{
			
			return CI();
		}
		
		set
		{
			
			KB(value);
		}
	}
	
	[Dv]
	protected string AsyncDocumentId
	{
		
		get
		{
			
			return Cp();
		}
		
		set
		{
			
			KX(value);
		}
	}
	
	/// <summary>
	/// Public integer views: i maps to signatureType through CT and w, EmbedCertificateMethod
	/// through CC and S, and d through CN and Kt.
	/// </summary>
	[DX("SOAPSignatureType")]
	public int i
	{
		
		get
		{
			
			return CT();
		}
		
		set
		{
			
			w(value);
		}
	}
	
	[DX("WSSEmbedCertificateMethod")]
	public int EmbedCertificateMethod
	{
		
		get
		{
			
			return CC();
		}
		
		set
		{
			
			S(value);
		}
	}
	
	[DX("XMLCanonicalizationMethod")]
	public int d
	{
		
		get
		{
			
			return CN();
		}
		
		set
		{
			
			Kt(value);
		}
	}
	
	/// <summary>
	/// Hooked by HandlePrepareSignature when externalSigning is set. A sender that is not a
	/// TElXMLSigner gives ExternalSign a null signer, so the callback then gets empty parameters
	/// and an empty hash name.
	/// </summary>
	protected void HandleRemoteSign(object sender, byte[] data, ref byte[] signature)
	{
		
		SBXMLSig.TElXMLSigner signer;
		
		if(sender is SBXMLSig.TElXMLSigner)
			signer = sender as SBXMLSig.TElXMLSigner;
		else
			signer = null;
		
		signature = ExternalSign(signer, data);
	}
	
	/// <summary>
	/// The formatter runs first and the owner second. The text goes to FireFormatText inside the
	/// array from Di.xf, and text is then set from Di.xR of that array.
	/// </summary>
	protected void HandleFormatText(object sender, ref string text, short textType, int level, string path)
	{
		
		formatter.g(ref text, textType, level, path);
		
		if(ownerComponent != null)
		{
			
			string[] textRef = Di.xf(text);
			
			ownerComponent.FireFormatText(textRef, textType, level, path);
			
			text = Di.xR(textRef);
		}
	}
	
	/// <summary>
	/// Only the level-1 Signature element gets the element setting and the custom XML. Every
	/// element then passes through the formatter and the owner's FireFormatElement. A level-1
	/// element with non-empty start whitespace also adds it to formatter.A() when formatter.g(true)
	/// holds.
	/// </summary>
	protected void HandleFormatElement(object sender, SBXMLCore.TElXMLDOMElement element, int level, string path, ref string startTagWhitespace, ref string endTagWhitespace)
	{
		
		if(level == 1 && element.LocalName == "Signature")
		{
			
			if(!Di.N(signatureElementSetting))
				sP.H(element, signatureElementSetting);
			
			if(!Di.N(signatureCustomXml))
				if(formatter.A() is SBXMLCore.TElXMLDOMElement)
				{
					SBXMLCore.TElXMLDOMNodeList customNodes = SBXMLUtils.__Global.ParseNodeListFromXMLString(signatureCustomXml, element.OwnerDocument);
					
					if(customNodes != null)
					{
						
						SBXMLCore.TElXMLDOMNode node;
						
						// When formatter.A() ends with a text node (DOM NodeType 3) and Di.N holds
						// on its value, the custom nodes go before that node so it stays last;
						// otherwise they are appended. Each node is deep-cloned, so the parsed
						// list is left unchanged.
						if((formatter.A().LastChild != null) && (formatter.A().LastChild.NodeType == 3) && Di.N(Di.w(formatter.A().LastChild.NodeValue)))
						{
							node = customNodes.GetFirstNode();
							while(true)
							{
								
								if(node == null)
								{
									break;
								}
								
								formatter.A().InsertBefore(node.CloneNode(true), formatter.A().LastChild);
								node = customNodes.GetNextNode(node);
							}
						}
						else
						{
							node = customNodes.GetFirstNode();
							while(true)
							{
								
								if(node == null)
								{
									break;
								}
								
								formatter.A().AppendChild(node.CloneNode(true));
								node = customNodes.GetNextNode(node);
							}
						}
					}
				}
		}
		
		formatter.O(element, level, path, ref startTagWhitespace, ref endTagWhitespace);
		
		if(ownerComponent != null)
		{
			
			string[] startRef = Di.xf(startTagWhitespace);
			string[] endRef = Di.xf(endTagWhitespace);
			
			ownerComponent.FireFormatElement(startRef, endRef, level, path, sP.AN(element));
			
			startTagWhitespace = Di.xR(startRef);
			endTagWhitespace = Di.xR(endRef);
		}
		
		// Same trailing text-node test as above: the whitespace goes before that node, or else it
		// is appended, followed by a newline and formatter.P(0).
		if((level == 1) && (!string.IsNullOrEmpty(startTagWhitespace)) && (formatter.g(true)) && (formatter.A() is SBXMLCore.TElXMLDOMElement))
			if((formatter.A().LastChild != null) && (formatter.A().LastChild.NodeType == 3) && Di.N(Di.w(formatter.A().LastChild.NodeValue)))
				SBXMLUtils.__Global.InsertTextBeforeXMLElement(startTagWhitespace, formatter.A() as SBXMLCore.TElXMLDOMElement, formatter.A().LastChild);
			else
			{
				SBXMLUtils.__Global.AddTextToXMLElement(startTagWhitespace, formatter.A() as SBXMLCore.TElXMLDOMElement);
				SBXMLUtils.__Global.AddTextToXMLElement("\n" + formatter.P(0), formatter.A() as SBXMLCore.TElXMLDOMElement);
			}
	}
	
	/// <summary>
	/// Finds the signer's reference by identity in signatureHandler.References and uses that
	/// position as the index into references. Example: with no stored references, SignInternal adds
	/// only the body reference and references has 0 entries, so index 0 fails the bound check and
	/// the signer resolves that reference itself.
	/// </summary>
	protected void HandleResolveReference(object sender, string uri, SBXMLSec.TElXMLReference reference)
	{
		
		if(signatureHandler == null)
			return;
		
		int referenceIndex = -1;
		
		int count = signatureHandler.References.Count;
		int index = 0;
		if(index < count)
			do
			{
				if((object)signatureHandler.References[index] == (object)reference)
				{
					referenceIndex = index;
					break;
				}
				index = index + 1;
			} while (index != count);
		
		if((referenceIndex < 0) || (referenceIndex >= references.get_Count()))
			return;
		
		if(ownerComponent != null)
			ownerComponent.FireResolveReference(uri, referenceIndex);
		
		// The bound is checked again after the owner's event, before references.b is read.
		if(referenceIndex >= references.get_Count())
			return;
		
		sE referenceInfo = references.b(referenceIndex);
		
		// An entry with a non-empty Fj is resolved to an element of document through namespaces;
		// it gets the FP id only when FP is non-empty and the element has no id yet. Otherwise
		// non-empty FC data is copied into URIData.
		if(!Di.N(referenceInfo.Fj()))
		{
			SBXMLCore.TElXMLDOMElement target = sP.H(document, referenceInfo.Fj(), namespaces);
			
			if(target != null)
			{
				
				reference.URINode = target;
				
				if(!Di.N(referenceInfo.FP()) && Di.N(SBXMLUtils.__Global.GetElementId(target)))
					SBXMLUtils.__Global.SetElementId(target, referenceInfo.FP());
			}
		}
		else
		{
			
			byte[] data = referenceInfo.FC();
			if(((data != null) ? ((System.Array)(data)).Length : 0) > 0)
				reference.URIData = SBUtils.__Global.CloneArray(referenceInfo.FC());
		}
	}
	
	/// <summary>
	/// Runs inside the handler's Sign or InitiateAsyncSign, so certStorage still holds this run's
	/// certificates when sP.A reads it. HMAC sets method type 1 with a MAC method derived from
	/// hashAlgorithm. Otherwise type 0 is set, with a method chosen from the storage, the hash and
	/// usePss.
	/// </summary>
	protected void HandlePrepareSignature(object sender, SBXMLSig.TElXMLSigner signer)
	{
		
		if(useHmac)
		{
			signer.SignatureMethodType = 1;
			signer.MACMethod = SBXMLSec.__Global.GetMACMethodFromDigestMethod(SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZX.xu(hashAlgorithm)));
		}
		else
		{
			signer.SignatureMethodType = 0;
			signer.SignatureMethod = sP.A(certStorage, ZX.xu(hashAlgorithm), usePss, false);
		}
		
		signer.CanonicalizationMethod = canonicalizationMethod;
		
		// Only methods 3 and 4 get the prefix list, so type 1 with its default of 3 uses it unless
		// the canonicalization is changed.
		if((canonicalizationMethod == 3) || (canonicalizationMethod == 4))
			signer.InclusiveNamespacesPrefixList = inclusiveNamespacesPrefixList;
		
		signer.OnFormatText += new SBXMLSec.TSBXMLFormatTextEvent(this.HandleFormatText);
		
		signer.OnFormatElement += new SBXMLSec.TSBXMLFormatElementEvent(this.HandleFormatElement);
		
		signer.OnResolveReference += new SBXMLSig.TSBXMLResolveReferenceEvent(this.HandleResolveReference);
		
		// Rw() returns externalCrypto, so E() must be 0 for PKCS#1 remote signatures.
		// ExternalHashCalculation follows externalCrypto.A().
		if(externalSigning)
		{
			if(Rw().E() == 0)
				signer.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
			else
				Di.w(1048578, "Unsupported async sign method");
			
			signer.RemoteSigningParams.ExternalHashCalculation = externalCrypto.A();
			
			signer.OnRemoteSign += new SBXMLSig.TSBXMLRemoteSignEvent(this.HandleRemoteSign);
		}
		
		PostPrepareSignature(signer);
	}
	
	/// <summary>
	/// Each id is written only when Di.N rejects it; otherwise the signer keeps its own id.
	/// </summary>
	protected void HandleBeforeSign(object sender, SBXMLSig.TElXMLSigner signer)
	{
		
		PreBeforeSign(signer);
		
		signer.Signature.SignaturePrefix = sP.AE(signaturePrefix);
		
		if(!Di.N(signatureId))
		{
			
			signer.Signature.ID = signatureId;
			
			// Keeps the XAdES target pointing at the signature; for example, an id of sig1 gives a
			// target of #sig1.
			if((signer.XAdESProcessor != null) && (signer.XAdESProcessor.QualifyingProperties != null))
				signer.XAdESProcessor.QualifyingProperties.Target = "#" + signatureId;
		}
		
		if(!Di.N(signedInfoId))
			signer.Signature.SignedInfo.ID = signedInfoId;
		
		if(!Di.N(signatureValueId))
			signer.Signature.SignatureValue.ID = signatureValueId;
		
		if(!Di.N(keyInfoId))
			signer.Signature.KeyInfo.ID = keyInfoId;
		
		if(!Di.N(securityTokenReferenceId))
		{
			
			// Only the first security token reference in KeyInfo gets the id.
			int count = signer.Signature.KeyInfo.Count;
			int index = 0;
			if(index < count)
				do
				{
					if(signer.Signature.KeyInfo[index] is SBXMLWSSCore.TElXMLWSSESecurityTokenReference)
					{
						(signer.Signature.KeyInfo[index] as SBXMLWSSCore.TElXMLWSSESecurityTokenReference).ID = securityTokenReferenceId;
						break;
					}
					index = index + 1;
				} while (index != count);
		}
		
		if(useHmac && hmacOutputLength >= 0)
			signer.Signature.SignedInfo.SignatureMethod.HMACOutputLength = hmacOutputLength;
		
		// Finds the signature's parent for formatter.U. For WSS it is the chosen security header's
		// element. For the SOAP handler it is the last Signature element in the SOAP-security
		// namespace, found by walking back from the header's last child. It stays null when there
		// is no header or no such element.
		SBXMLCore.TElXMLDOMNode parentNode = null;
		
		if(signatureHandler is SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)
		{
			if((signatureHandler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).SecurityHeader != null)
				parentNode = (signatureHandler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).SecurityHeader.XMLElement;
		}
		else
		{
			if(signatureHandler is SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler)
			{
				parentNode = soapMessage.Envelope.Header.XMLElement;
				
				if(parentNode != null)
				{
					parentNode = parentNode.LastChild;
					while(true)
					{
						
						if(parentNode == null)
						{
							break;
						}
						
						if(parentNode.NodeType == 1 && parentNode.LocalName == "Signature" && parentNode.NamespaceURI == "http://schemas.xmlsoap.org/soap/security/2000-12")
						{
							break;
						}
						
						parentNode = parentNode.PreviousSibling;
					}
				}
			}
		}
		
		formatter.U(parentNode, (SBXMLCore.TElXMLDOMNode)null);
		
		PostBeforeSign(signer);
	}
	
	protected void HandleAfterSign(object sender, SBXMLSig.TElXMLSigner signer)
	{
		
		PostAfterSign(signer);
	}
	
	/// <summary>
	/// Sends the data to the owner's FireExternalSign and turns the returned text into signature
	/// bytes. With no owner, or when anything throws, the result is Di.w().
	/// </summary>
	protected byte[] ExternalSign(SBXMLSig.TElXMLSigner signer, byte[] data)
	{
		
		byte[] result;
		
		if(ownerComponent == null)
		{
			result = Di.w();
			return result;
		}
		
		try
		{
			
			string parameters = "";
			string hashAlgorithmName = "";
			
			if(signer != null)
			{
				
				hashAlgorithmName = hashAlgorithm;
				
				// parameters starts with InputIsHash=0 when ExternalHashCalculation is true and
				// InputIsHash=1 otherwise. For PKCS#1 remote signing it then adds Scheme=PSS plus
				// ZX.xF of the certificate when the method is RSA-PSS, or Scheme=PKCS1 otherwise.
				if(signer.RemoteSigningParams.ExternalHashCalculation)
					parameters = "InputIsHash=0";
				else
					parameters = "InputIsHash=1";
				
				if(signer.RemoteSigningParams.SignatureType == SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1)
					if(SBXMLSec.__Global.IsRSAPSSSignatureMethod(signer.SignatureMethod))
					{
						
						parameters += ";Scheme=PSS";
						
						SBX509.TElX509Certificate certificate = null;
						
						if(signer.KeyData is SBXMLSec.TElXMLKeyInfoX509Data)
						{
							
							SBXMLSec.TElXMLKeyInfoX509Data x509Data = signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data;
							
							int certificateIndex;
							// A CertificateIndex of zero or less falls back to 0. The certificate
							// is taken only when the storage holds more entries than the index;
							// for example, index 2 needs at least 3 certificates, else certificate
							// stays null.
							if(signer.RemoteSigningParams.CertificateIndex > 0)
								certificateIndex = signer.RemoteSigningParams.CertificateIndex;
							else
								certificateIndex = 0;
							
							if((certificateIndex >= 0) && (x509Data.CertStorage != null) && (x509Data.CertStorage.Count > certificateIndex))
								certificate = x509Data.CertStorage[certificateIndex];
						}
						
						parameters += ZX.xF(certificate);
					}
					else
						parameters += ";Scheme=PKCS1";
			}
			
			string dataText;
			
			// When externalCrypto.O() is 3 or 4, the data from Di.Q is wrapped with ZX.w before
			// the event and the reply is unwrapped with ZX.E. Other modes pass and read the text
			// directly.
			if((externalCrypto.O() == 3) || (externalCrypto.O() == 4))
				dataText = ZX.w(externalCrypto, "", hashAlgorithmName, parameters, Di.Q(data, 0, ((data != null) ? ((System.Array)(data)).Length : 0)));
			else
				dataText = Di.Q(data, 0, ((data != null) ? ((System.Array)(data)).Length : 0));
			
			string[] signatureText = Di.xf("");
			
			ownerComponent.FireExternalSign("", hashAlgorithmName, parameters, dataText, signatureText);
			
			if((externalCrypto.O() == 3) || (externalCrypto.O() == 4))
				result = Di.xS(ZX.E(externalCrypto, Di.xR(signatureText)));
			else
				result = Di.xS(Di.xR(signatureText));
		}
		catch(System.Exception)
		{
			result = Di.w();
		}
		
		return result;
	}
	
	/// <summary>
	/// Plain accessors for the input and output settings. They check nothing; SignInternal and KC
	/// check the values.
	/// </summary>
	public string b()
	{
		
		return inputFile;
	}
	
	public void V(string value)
	{
		
		inputFile = value;
	}
	
	public string j()
	{
		
		return outputFile;
	}
	
	public void K(string value)
	{
		
		outputFile = value;
	}
	
	public System.IO.Stream x()
	{
		
		return inputStream;
	}
	
	public void r(System.IO.Stream value)
	{
		
		inputStream = value;
	}
	
	public System.IO.Stream D()
	{
		
		return outputStream;
	}
	
	public void M(System.IO.Stream value)
	{
		
		outputStream = value;
	}
	
	public byte[] w()
	{
		
		return inputBytes;
	}
	
	public void O(byte[] value)
	{
		
		inputBytes = Di.xE(value);
	}
	
	/// <summary>
	/// outputBytes has a getter only; SaveMessage fills it.
	/// </summary>
	public byte[] I()
	{
		
		return outputBytes;
	}
	
	public string U()
	{
		
		return encoding;
	}
	
	public void j(string value)
	{
		
		encoding = value;
	}
	
	public si Z()
	{
		
		return namespacesRef;
	}
	
	/// <summary>
	/// A different non-null value goes to namespaces.tW, and namespacesRef becomes namespaces, so Z
	/// returns the owned object, not the caller's. Passing back what Z returned does nothing. Null
	/// clears namespaces and makes Z return null. KK and Kf follow the same rule.
	/// </summary>
	public void y(si value)
	{
		
		if(!object.ReferenceEquals(value, namespacesRef))
			if(value != null)
			{
				namespaces.tW(value);
				namespacesRef = namespaces;
			}
			else
			{
				namespaces.Clear();
				namespacesRef = null;
			}
	}
	
	public int CT()
	{
		
		return signatureType;
	}
	
	/// <summary>
	/// Setting the current value returns early, so canonicalization changes only on a real change:
	/// 1 sets 3 and 2 sets 1. Any other value stores 0 and leaves canonicalization alone.
	/// </summary>
	public void w([DX("SOAPSignatureType")]int value)
	{
		
		if(signatureType == value)
			return ;
		
		if(value == 1)
		{
			canonicalizationMethod = 3;
			signatureType = value;
		}
		else
			if(value == 2)
			{
				canonicalizationMethod = 1;
				signatureType = value;
			}
			else
				signatureType = 0;
	}
	
	/// <summary>
	/// 0 to 4 map to the enum members, and S maps them back. Unknown input in either direction
	/// falls back to InBinarySecurityToken or 1, so S(9) followed by CC() yields 1.
	/// </summary>
	public int CC()
	{
		
		switch((embedCertificateMethod))
		{
			case SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InSignature:
				return 0;
			
			case SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityToken:
				return 1;
			
			case SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InSignedBinarySecurityToken:
				return 2;
			
			case SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityTokenAndSignature:
				return 3;
			
			case SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.None:
				return 4;
			
			default:
				return 1;
		}
	}
	
	public void S([DX("WSSEmbedCertificateMethod")]int value)
	{
		
		switch((value))
		{
			case 0:
				embedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InSignature;
				break;
			
			case 1:
				embedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityToken;
				break;
			
			case 2:
				embedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InSignedBinarySecurityToken;
				break;
			
			case 3:
				embedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityTokenAndSignature;
				break;
			
			case 4:
				embedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.None;
				break;
			
			default:
				embedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityToken;
				break;
		}
	}
	
	public mA CR()
	{
		
		return signingCertificate;
	}
	
	/// <summary>
	/// The previous certificate goes to Di.L first. A non-null value is then cloned into a new mA,
	/// so the stored certificate is separate from the caller's object; null creates nothing new.
	/// </summary>
	public void KV(mA value)
	{
		
		object disposable = signingCertificate;
		Di.L(ref disposable);
		signingCertificate = (mA)(disposable);
		
		if(value != null)
		{
			signingCertificate = new mA();
			value.at_.Clone(signingCertificate.at_, true);
		}
	}
	
	public lX Ce()
	{
		
		return signingChainRef;
	}
	
	public void KK(lX value)
	{
		
		if(!object.ReferenceEquals(value, signingChainRef))
			if(value != null)
			{
				signingChain.tW(value);
				signingChainRef = signingChain;
			}
			else
			{
				signingChain.Clear();
				signingChainRef = null;
			}
	}
	
	public int CN()
	{
		
		return sP.F(canonicalizationMethod);
	}
	
	public void Kt([DX("XMLCanonicalizationMethod")]int value)
	{
		
		canonicalizationMethod = sP.c(value);
	}
	
	public string CG()
	{
		
		return hashAlgorithm;
	}
	
	/// <summary>
	/// When Di.N(value) holds, the hash reverts to SHA256. Otherwise the name is stored only after
	/// its conversion to a digest method succeeds; a failure goes to Di.w and the old value stays.
	/// Entries added earlier keep the hash they were given.
	/// </summary>
	public void Kr(string value)
	{
		
		try
		{
			
			if(Di.N(value))
				hashAlgorithm = "SHA256";
			else
			{
				SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZX.xu(value));
				hashAlgorithm = value;
			}
		}
		catch(System.Exception)
		{
			Di.w(1048580, "Unsupported hash algorithm");
		}
	}
	
	public bool Ch()
	{
		
		return usePss;
	}
	
	public void Kl(bool value)
	{
		
		usePss = value;
	}
	
	public sg Cq()
	{
		
		return referencesRef;
	}
	
	public void Kf(sg value)
	{
		
		if(!object.ReferenceEquals(value, referencesRef))
			if(value != null)
			{
				references.tW(value);
				referencesRef = references;
			}
			else
			{
				references.Clear();
				referencesRef = null;
			}
	}
	
	public bool CY()
	{
		
		return includeKey;
	}
	
	public void Kd(bool value)
	{
		
		includeKey = value;
	}
	
	public bool Co()
	{
		
		return includeKeyValue;
	}
	
	public void KQ(bool value)
	{
		
		includeKeyValue = value;
	}
	
	/// <summary>
	/// Ke passes the current keySelection to sP.P along with the new text.
	/// </summary>
	public string CM()
	{
		
		return sP.AG(keySelection);
	}
	
	public void Ke(string value)
	{
		
		keySelection = sP.P(value, keySelection);
	}
	
	public string Cb()
	{
		
		return keyName;
	}
	
	public void KM(string value)
	{
		
		keyName = value;
	}
	
	public string Cj()
	{
		
		return signatureId;
	}
	
	public void KO(string value)
	{
		
		signatureId = value;
	}
	
	public string Cv()
	{
		
		return signedInfoId;
	}
	
	public void Ka(string value)
	{
		
		signedInfoId = value;
	}
	
	public string Cf()
	{
		
		return signatureValueId;
	}
	
	public void Kp(string value)
	{
		
		signatureValueId = value;
	}
	
	public string Ck()
	{
		
		return keyInfoId;
	}
	
	public void Ki(string value)
	{
		
		keyInfoId = value;
	}
	
	public string Cx()
	{
		
		return signaturePrefix;
	}
	
	public void Kj(string value)
	{
		
		signaturePrefix = value;
	}
	
	public string CD()
	{
		
		return inclusiveNamespacesPrefixList;
	}
	
	public void KG(string value)
	{
		
		inclusiveNamespacesPrefixList = value;
	}
	
	public int Cw()
	{
		
		return securityHeaderIndex;
	}
	
	public void Ky(int value)
	{
		
		securityHeaderIndex = value;
	}
	
	public string CI()
	{
		
		return customSetting;
	}
	
	public void KB(string value)
	{
		
		customSetting = value;
	}
	
	public string Cp()
	{
		
		return asyncDocumentId;
	}
	
	public void KX(string value)
	{
		
		asyncDocumentId = value;
	}
	
	/// <summary>
	/// Without a document, the getter reports true and the setter does nothing.
	/// </summary>
	public bool Ca()
	{
		
		if(document != null)
			return document.WriteBOM;
		else
			return true;
	}
	
	public void Kw(bool value)
	{
		
		if(document != null)
			document.WriteBOM = value;
	}
	
	public Zc CU()
	{
		
		return externalCrypto;
	}
	
	/// <summary>
	/// Defaults are signature type 1 with canonicalization 3 (what w(1) sets), SHA256, no HMAC with
	/// output length -1, embedding in a binary security token, no chosen security header, and
	/// prefix ds. Each Ref field starts pointing at its owned collection, so the getters return
	/// non-null until set to null.
	/// </summary>
	public vNT(object owner, object context) : base(owner, context)
	{
		
		AttachOwner(owner);
		
		inputFile = "";
		outputFile = "";
		inputStream = null;
		outputStream = null;
		
		customSetting = "";
		encoding = "";
		namespaces = new si();
		namespacesRef = namespaces;
		signingCertificate = null;
		signingChain = new lX();
		signingChainRef = signingChain;
		certStorage = null;
		references = new sg();
		referencesRef = references;
		signatureType = 1;
		canonicalizationMethod = 3;
		inclusiveNamespacesPrefixList = Di.q();
		hashAlgorithm = "SHA256";
		hmacKey = Di.w();
		hmacOutputLength = -1;
		useHmac = false;
		usePss = false;
		keyName = Di.q();
		includeKey = true;
		includeKeyValue = true;
		keySelection = 8;
		embedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityToken;
		securityHeaderIndex = -1;
		signatureId = "";
		signedInfoId = "";
		signatureValueId = "";
		keyInfoId = "";
		signatureElementSetting = "";
		signatureCustomXml = "";
		securityTokenId = "";
		securityTokenReferenceId = "";
		signaturePrefix = "ds";
		document = new SBXMLCore.TElXMLDOMDocument();
		soapMessage = new SBXMLSOAP.TElXMLSOAPMessage((SBBaseClasses.TSBComponentBase)null);
		externalCrypto = new Zc();
		
		
		externalSigning = false;
		
		
		signatureHandler = null;
		
		
		asyncDocumentId = "";
		formatter = new sT();
		AZ.D().x();
		SBXMLSOAPSecurity.__Global.Initialize();
	}
	
	/// <summary>
	/// Each owned object goes to Di.L and the result is written back before base.oh.
	/// signatureHandler is only cleared.
	/// </summary>
	public override void oh()
	{
		
		object disposable = externalCrypto;
		Di.L(ref disposable);
		externalCrypto = (Zc)(disposable);
		
		disposable = signingChain;
		Di.L(ref disposable);
		signingChain = (lX)(disposable);
		
		disposable = signingCertificate;
		Di.L(ref disposable);
		signingCertificate = (mA)(disposable);
		
		disposable = certStorage;
		Di.L(ref disposable);
		certStorage = (SBCustomCertStorage.TElCustomCertStorage)(disposable);
		
		disposable = soapMessage;
		Di.L(ref disposable);
		soapMessage = (SBXMLSOAP.TElXMLSOAPMessage)(disposable);
		
		disposable = document;
		Di.L(ref disposable);
		document = (SBXMLCore.TElXMLDOMDocument)(disposable);
		
		disposable = references;
		Di.L(ref disposable);
		references = (sg)(disposable);
		
		disposable = namespaces;
		Di.L(ref disposable);
		namespaces = (si)(disposable);
		
		disposable = formatter;
		Di.L(ref disposable);
		formatter = (sT)(disposable);
		
		signatureHandler = null;
		
		base.oh();
	}
	
	/// <summary>
	/// CreateReference gives the entry the hash algorithm and type-dependent setting in force at
	/// this call. Returns what references.L returns.
	/// </summary>
	[fZ("AddReference")]
	public int T(string targetXmlElement, string customId, bool autoGenerateId)
	{
		
		sE reference = CreateReference();
		
		reference.RI(targetXmlElement);
		reference.RL(customId);
		reference.Rk(autoGenerateId);
		
		return references.L(reference);
	}
	
	/// <summary>
	/// Unlike T, builds the entry directly, so only the hash algorithm, URI and data are set.
	/// </summary>
	[fZ("AddDataReference")]
	public int P(string dataUri, byte[] data)
	{
		
		sE reference = new sE();
		
		reference.Rt(hashAlgorithm);
		reference.RQ(dataUri);
		reference.Re(data);
		
		return references.L(reference);
	}
	
	/// <summary>
	/// The path uses the soap_cur_ver prefix, which SignInternal binds to whatever namespace the
	/// loaded envelope has.
	/// </summary>
	[fZ("AddBodyReference")]
	public int H(string customId, bool autoGenerateId)
	{
		
		return T("/soap_cur_ver:Envelope/soap_cur_ver:Body", customId, autoGenerateId);
	}
	
	/// <summary>
	/// Cl signs locally; Cs sets external, so the signature value comes from ExternalSign.
	/// </summary>
	[fZ("Sign")]
	public void Cl()
	{
		
		SignInternal(false, false);
	}
	
	[fZ("SignExternal")]
	public void Cs()
	{
		
		SignInternal(true, false);
	}
	
	/// <summary>
	/// SignInternal saves the message with the pending signature and returns the state. The state
	/// is written as JSON when externalCrypto.O() is 4 and as XML otherwise, then returned as UTF-8
	/// decoded text. The finally block hands the state to Di.L.
	/// </summary>
	[fZ("SignAsyncBegin")]
	public string CZ()
	{
		
		SBDC.TElDCAsyncState asyncState = null;
		
		try
		{
			
			asyncState = SignInternal(false, true);
			
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			try
			{
				
				if(externalCrypto.O() == 4)
					asyncState.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
				else
					asyncState.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
				
				return SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
			}
			finally
			{
				object disposable;
				
				disposable = stream;
				Di.L(ref disposable);
				stream = (System.IO.MemoryStream)(disposable);
			}
		}
		finally
		{
			
			object disposable;
			
			disposable = asyncState;
			Di.L(ref disposable);
			asyncState = (SBDC.TElDCAsyncState)(disposable);
		}
	}
	
	/// <summary>
	/// Repeats only the input and output checks, reloads the message and completes its last
	/// signature handler with the state parsed from asyncReply. The JSON flag uses the same O() ==
	/// 4 test as CZ, so both calls must run in the same mode.
	/// </summary>
	[fZ("SignAsyncEnd")]
	public void KC(string asyncReply)
	{
		
		if((Di.N(inputFile)) && (inputStream == null) && ((((inputBytes != null) ? ((System.Array)(inputBytes)).Length : 0) == 0)))
			Di.w(1048578, "Neither input filename nor an input stream have been provided");
		
		if((!Di.N(inputFile)) && (!(inputStream == null)))
			Di.w(1048578, "Either input filename or input stream should be specified, but not both");
		
		if((!Di.N(inputFile)) && (!System.IO.File.Exists(inputFile)))
			Di.w(33554433, "The input file does not exist");
		
		if((!Di.N(outputFile)) && (!(outputStream == null)))
			Di.w(1048578, "Either output filename or output stream should be specified, but not both");
		
		LoadMessage();
		
		// A loaded message with no signature handlers leaves nothing to complete.
		if(soapMessage.SignatureHandlerCount <= 0)
			Di.w(33554435, "No signature found to complete the asynchronous signing");
		
		SBDC.TElDCAsyncState asyncState = ZO.m(asyncReply, asyncDocumentId, externalCrypto.O() == 4);
		
		try
		{
			
			try
			{
				
				SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler = soapMessage[soapMessage.SignatureHandlerCount - 1];
				
				O(0, "SOAPSigner.BeforeCompleteAsyncSign.SignatureHandler", handler);
				
				if(handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler)
				{
					
					SBXMLSOAP.TElXMLSOAPBaseSignatureHandler baseHandler = handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
					baseHandler.OwnXAdESProcessor = true;
					baseHandler.XAdESProcessor = CreateXAdESSigner();
				}
				
				soapMessage.CompleteAsyncSign(handler, asyncState);
			}
			catch(System.Exception ex)
			{
				fQ.S(ex, "Failed to sign the message");
			}
		}
		finally
		{
			
			object disposable;
			
			disposable = asyncState;
			Di.L(ref disposable);
			asyncState = (SBDC.TElDCAsyncState)(disposable);
		}
		
		SaveMessage();
	}
	
	/// <summary>
	/// Parses the reply the same way KC does and returns the state's additional data as UTF-8 text,
	/// without loading or saving any message.
	/// </summary>
	[fZ("ExtractAsyncData")]
	public string KS(string asyncReply)
	{
		
		SBDC.TElDCAsyncState asyncState = ZO.m(asyncReply, asyncDocumentId, externalCrypto.O() == 4);
		
		try
		{
			
			O(0, "SOAPSigner.BeforeExtractAsyncData.AsyncState", asyncState);
			byte[] additionalData = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(asyncState);
			return SBStrUtils.__Global.UTF8ToStr(additionalData);
		}
		finally
		{
			object disposable = asyncState;
			Di.L(ref disposable);
			asyncState = (SBDC.TElDCAsyncState)(disposable);
		}
	}
	
	public override Dr.Az oB() { return Ue.Instance; }
	
	/// <summary>
	/// RD, rl and Rw forward to Ch, Kl and CU, so they share usePss and externalCrypto.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public bool RD()
	{
		
		return Ch();
	}
	
	[System.Runtime.CompilerServices.SpecialName]
	public void rl(bool value)
	{
		
		Kl(value);
	}
	
	[System.Runtime.CompilerServices.SpecialName]
	public Zc Rw()
	{
		
		return CU();
	}
	
	/// <summary>
	/// Factory for vNT. The static constructor fills the single Instance that oB returns, oR
	/// reports typeof(vNT), and C builds a new vNT from the given owner and context. on and ov only
	/// call the base.
	/// </summary>
	public class Ue : fl.Ay
	{
		
		internal static readonly vNT.Ue Instance;
		
		public Ue() : base()
		{
			
		}
		
		public override System.Type oR()
		{
			
			return typeof(vNT);
		}
		
		static Ue()
		{
			
			
			Instance = new vNT.Ue();
		}
		
		public override object C(object owner, object context)
		{
			
			
			return new vNT(owner, context);
		}
		
		public override void on()
		{
			
			
			base.on();
		}
		
		public override void ov()
		{
			
			
			base.ov();
		}
	}
}
}
