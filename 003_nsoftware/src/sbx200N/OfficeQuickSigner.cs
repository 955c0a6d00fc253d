/*
 * Signs Office-family documents (Office binary, Office Open XML, Open XPS and OpenDocument) in one
 * of three ways: synchronously with a local certificate, through an external signing event, or in
 * two asynchronous steps driven by a serialized state. Every signing entry point follows the same
 * sequence. OpenSourceData copies the input file, stream or bytes into a work stream, which may be
 * backed by a temporary file, and loads it as a document. The right signature handler is then
 * configured and run. CloseSourceData saves the work stream to the output file, stream or byte
 * buffer only when signing succeeded, and then frees the document and temporary file. Settings
 * live in protected fields that are set through accessors or the config-value name lookup, and
 * they are read when signing starts.
 */
using System;
using System.IO;
using SBCustomCertStorage;
using SBDC;
using SBDCSec;
using SBMessages;
using SBOffice;
using SBOfficeSecurity;
using SBOfficeXMLCore;
using SBPublicKeyCrypto;
using SBX509;
using SBXMLAdESIntf;
using SBXMLSec;
using SBXMLSig;

#pragma warning disable 1591

namespace sbx200N {
/// <summary>
/// Component that wraps the document-signing handlers behind flat settings; the document,
/// docWorkStream and input fields it uses come from the base class, and they are only valid between
/// OpenSourceData and CloseSourceData.
/// </summary>
[ComponentInfo("OfficeQuickSigner", 4359, "")]
public class OfficeQuickSigner : OfficeSignerBase {

	/// <summary>
	/// Set only when the caller implements the events interface; when it is null, external signing
	/// returns an empty signature and no notifications are fired.
	/// </summary>
	protected OfficeQuickSignerEvents eventSink;
	/// <summary>
	/// Path of the temporary working copy, or empty when the work stream lives in memory;
	/// FinalizeTempOutput deletes this file when it is not empty.
	/// </summary>
	protected string tempFileName;
	protected string docOutputFile;
	protected Stream docOutputStream;
	/// <summary>
	/// Filled with the saved result after a successful signing, and reset to empty at the start of
	/// each DoSign.
	/// </summary>
	protected byte[] docOutputData;
	protected CertificateData signingCert;
	/// <summary>
	/// Owned list that receives the copied chain; assignedSigningChain is either this same list or
	/// null, and that is what GetSigningChain reports.
	/// </summary>
	protected CertificateList signingChain;
	protected CertificateList assignedSigningChain;
	/// <summary>
	/// Value from 0 to 5 that selects the handler for binary documents and is checked against the
	/// document format in CheckOutputType; 0 accepts any format.
	/// </summary>
	protected int signatureType;
	protected string hashAlgorithm;
	protected bool includeSignatureManifest;
	protected bool includeSignatureOrigin;
	protected bool includeCoreProperties;
	protected TElOfficeXMLSignatureInfoV1 signatureInfo;
	/// <summary>
	/// The sentinel "#auto" leaves the handler's own signature Id untouched.
	/// </summary>
	protected string xAdESSignatureId;
	/// <summary>
	/// Index of the Open XML signature line to bind the new signature to; -1 means no line.
	/// </summary>
	protected int signatureLineIndex;
	protected DateTime expireTime;
	protected DateTime signTime;
	protected string asyncDocumentID;
	protected ExternalCrypto externalCrypto;
	protected bool externalSign;

	/// <summary>
	/// Keeps the caller as event sink only when it implements the events interface; any other
	/// caller leaves the sink null.
	/// </summary>
	protected virtual void SetEventSink(object caller) {
		if (caller is OfficeQuickSignerEvents) eventSink = (OfficeQuickSignerEvents)caller;
	}

	/// <summary>
	/// Shared core of Sign, SignExternal and SignAsyncBegin. It validates the inputs, opens the
	/// document, picks the handler by document kind, then signs or starts an async signing, and
	/// always closes the source in the finally block. It returns the async state only in async
	/// mode, otherwise null. The caller owns the returned state and must free it.
	/// </summary>
	protected TElDCAsyncState DoSign(bool useExternalSigner, bool asyncmode) {
		TElDCAsyncState state = null;
		externalSign = useExternalSigner;

		// An empty byte array counts as no input, so at least one source with content is required.
		if (Util.IsEmpty(docInputFile) && docInputStream == null && (docInputData == null || docInputData.Length == 0))
		{
			Util.RaiseError(0x00100002, "Neither input filename nor an input stream have been provided");
		}
		if (!Util.IsEmpty(docInputFile) && docInputStream != null) 
		{
			Util.RaiseError(0x00100002, "Either input filename or input stream should be specified, but not both");
		}
		if (!Util.IsEmpty(docInputFile) && !System.IO.File.Exists(docInputFile)) 
		{
			Util.RaiseError(0x01700001, "The input file does not exist");
		}
		if (!Util.IsEmpty(docOutputFile) && docOutputStream != null) 
		{
			Util.RaiseError(0x00100002, "Either output filename or output stream should be specified, but not both");
		}		
		
		// A certificate with a private key is required only for plain local signing; external and
		// async signing produce the signature elsewhere.
		if (!externalSign && !asyncmode) 
		{
			if (signingCert == null || signingCert.Cert == null) 
			{
				Util.RaiseError(0x00100002, "No signing certificate is provided");
			}
			if (!signingCert.Cert.PrivateKeyExists) 
			{
				Util.RaiseError(0x00100005, "The certificate does not have an associated private key");
			}
		}

		docOutputData = Util.EmptyBytes();
		
		// Becomes true only after the handler finished and the after-sign event ran, so a failure
		// at any step leaves output unsaved.
		bool FDone = false;
		TElDCClientPSKRequestSignatureHandler pskHandler = null;
		TElDCParameters dcParams = null;
		// Called before the try because OpenSourceData frees the document and temporary file
		// itself when loading fails.
		OpenSourceData();
		TElMemoryCertStorage origCerts = new SBCustomCertStorage.TElMemoryCertStorage(null);

		try 
		{
			if (!CheckOutputType())
			{
				Util.RaiseError(0x00100002, "Selected signature type cannot be used with the document format");
			}

			// Async mode builds the distributed-signing parameters from externalCrypto: PKCS#1 is
			// the only method accepted (method 0), and authenticated requests use the key ID and
			// secret from externalCrypto.
			if (asyncmode)
			{
				TSBDCAsyncSignMethod method = TSBDCAsyncSignMethod.asmPKCS1;

				if (externalCrypto.GetMethod() == 0)
				{
					method = TSBDCAsyncSignMethod.asmPKCS1;				
				} 
				else 
				{
					Util.RaiseError(0x00100002, "Unsupported async sign method");
				}
			
				pskHandler = new TElDCClientPSKRequestSignatureHandler();
				dcParams = new TElDCParameters();

				string pString = externalCrypto.CustomParams;
				// Custom parameters are attached under the key "neocps" only when non-empty, UTF-8
				// encoded.
				if (pString != null && pString.Length > 0)
					dcParams.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(externalCrypto.CustomParams), 0);			
				pskHandler.KeyID = externalCrypto.GetKeyID();
				pskHandler.KeySecret = externalCrypto.GetKeySecret();

				dcParams.AsyncSignMethod = method;
				dcParams.RequestedCertificates = TSBDCRequestedCertificatesOption.rcoChain;
				dcParams.SecurityParameters.SignatureHandler = pskHandler;
				dcParams.SecurityParameters.UseAuthenticatedRequests = true;
				dcParams.SecurityParameters.HashAlgorithm = externalCrypto.HashAlgorithm;
				dcParams.PublicKeyAlgorithm = externalCrypto.PublicKeyAlgorithm;
				dcParams.DocumentID = asyncDocumentID;
			} 
			try 
			{
				// The signing certificate goes first, then the chain. A count of exactly 1
				// therefore means only one certificate is known, and the single-certificate
				// overloads are used below.
				origCerts.Clear();
				if (signingCert != null && signingCert.Cert != null) 
				{
					origCerts.Add(signingCert.Cert, true);
				}
				CertificateUtils.CopyToStorage(signingChain, origCerts, false);
				
				if (document.BinaryDocument != null)
				{
					// Type 1 is the only branch that uses the CryptoAPI handler for binary
					// documents; any other type gets the XML signature handler.
					if (signatureType == 1) // Office Binary, CryptoAPI signature handler
					{
						if (externalSign) 
						{
							Util.RaiseError(0x00100002, "The operation is not supported for this signature type");
						}

						TElOfficeBinaryCryptoAPISignatureHandler handler = new TElOfficeBinaryCryptoAPISignatureHandler(null);
						// The handler is added to the document before it is configured; the event
						// handlers and settings below are applied to the handler that is already
						// attached.
						document.AddSignature(handler, true);
				
						handler.SignTime = signTime;
						handler.ExpireTime = expireTime;

						handler.Certificate = signingCert.Cert;
						CertificateUtils.CopyToStorage(signingChain, handler.IntermediateCertificatesStorage, false);
				
						DoEvent(0, "OfficeSigner.BeforeSign.OfficeDocument", document);
						DoEvent(0, "OfficeSigner.BeforeSign.OfficeBinaryCryptoAPISignatureHandler", handler);

						if (asyncmode) 
						{
							state = handler.InitiateAsyncSign(dcParams, SBStrUtils.__Global.StrToUTF8(externalCrypto.GetData()));
						} 
						else
						{
							handler.Sign();
						}
					} 
					else // Office Binary, XML signature handler
					{
						TElOfficeBinaryXMLSignatureHandler handler = new TElOfficeBinaryXMLSignatureHandler(null);
						document.AddSignature(handler, true);

						// onprepareSignature switches the inner XML signer to remote signing when
						// externalSign is set; without external signing it changes nothing.
						handler.OnPrepareSignature += new TSBOfficeXMLPrepareSignatureEvent(this.onprepareSignature);			
						handler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(CryptoUtils.GetHashAlgorithm(hashAlgorithm));

						GetSignatureInfo(handler.SignatureInfoV1);
						handler.OwnXAdESProcessor = true;
						handler.XAdESProcessor = InitializeXAdESSigner();

						DoEvent(0, "OfficeSigner.BeforeSign.OfficeDocument", document);
						DoEvent(0, "OfficeSigner.BeforeSign.OfficeBinaryXMLSignatureHandler", handler);

						if (asyncmode) 
						{
							// With a single certificate, origCerts[0] is passed with a true flag;
							// with more, the whole storage is passed so the chain can be included.
							if (origCerts.Count == 1)
							{
								state = handler.InitiateAsyncSign(dcParams, origCerts[0], true, SBStrUtils.__Global.StrToUTF8(externalCrypto.GetData()));
							}
							else 
							{
								state = handler.InitiateAsyncSign(dcParams, origCerts, SBStrUtils.__Global.StrToUTF8(externalCrypto.GetData()));
							}
						} 
						else
						{
							if (origCerts.Count == 1)
							{
								handler.Sign(signingCert.Cert);
							}
							else 
							{
								handler.Sign(origCerts);
							}
						}
					}
				} 
				else if (document.OpenXMLDocument != null) // Office Open XML
				{
					// A non-negative index must point to an existing signature line that has no
					// handler yet. For example, index 2 with 2 lines fails, and so does an index
					// whose line is already signed.
					if (signatureLineIndex >= 0 && (signatureLineIndex >= document.OpenXMLDocument.SignatureLineCount || 
						document.OpenXMLDocument[signatureLineIndex].SignatureHandler != null)) 
					{
						Util.RaiseError(0x00100002, "Signature line index is out of bounds");
					}
			
					// For an unsigned document whose Open XML type value is 3, the workbook
					// calculation mode is forced to Manual before the handler is added.
					if (!document.IsSigned &&
						(int)document.OpenXMLDocument.DocumentType == 3 &&
						document.OpenXMLDocument.WorkbookCalculationMode != TSBOfficeWorkbookCalculationMode.Manual)
					{
						document.OpenXMLDocument.WorkbookCalculationMode = TSBOfficeWorkbookCalculationMode.Manual;
					}

					TElOfficeOpenXMLSignatureHandler handler = new TElOfficeOpenXMLSignatureHandler(null);
					document.AddSignature(handler, true);
					
					handler.OnPrepareSignature += new TSBOfficeXMLPrepareSignatureEvent(this.onprepareSignature);			
					handler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(CryptoUtils.GetHashAlgorithm(hashAlgorithm));

					// With the manifest enabled, the whole document is referenced; otherwise only
					// the main document part is signed.
					if (includeSignatureManifest)
					{
						handler.AddDocument();
					} 
					else 
					{
						handler.AddPart(document.OpenXMLDocument.OfficeDocumentPart);
					}
					
					if (includeCoreProperties)
					{
						handler.AddCoreProperties();
					}

					GetSignatureInfo(handler.SignatureInfoV1);
					if (xAdESSignatureId != "#auto")
					{
						handler.SignatureId = xAdESSignatureId;
					}

					// Binds the handler to the chosen signature line; the bounds check above
					// guarantees the slot exists and is free.
					if (signatureLineIndex >= 0)
					{
						document.OpenXMLDocument[signatureLineIndex].SignatureHandler = handler;
					}
					
					handler.OwnXAdESProcessor = true;
					handler.XAdESProcessor = InitializeXAdESSigner();
					
					DoEvent(0, "OfficeSigner.BeforeSign.OfficeDocument", document);
					DoEvent(0, "OfficeSigner.BeforeSign.OfficeOpenXMLSignatureHandler", handler);

					if (asyncmode) 
					{
						if (origCerts.Count == 1)
						{
							// Open XML signatures carry the certificate inside the signature,
							// while the XPS branch below stores it in a separate certificate part.
							state = handler.InitiateAsyncSign(dcParams, origCerts[0], TSBOfficeOpenXMLEmbedCertificate.InSignature, SBStrUtils.__Global.StrToUTF8(externalCrypto.GetData()));
						}
						else 
						{
							state = handler.InitiateAsyncSign(dcParams, origCerts, TSBOfficeOpenXMLEmbedCertificate.InSignature, SBStrUtils.__Global.StrToUTF8(externalCrypto.GetData()));
						}
					} 
					else
					{
						if (origCerts.Count == 1)
						{
							handler.Sign(signingCert.Cert);
						}
						else 
						{
							handler.Sign(origCerts);
						}
					}
				}
				else if (document.OpenXPSDocument != null) // Open XPS
				{
					TElOfficeOpenXPSSignatureHandler handler = new TElOfficeOpenXPSSignatureHandler(null);
					document.AddSignature(handler, true);

					handler.OnPrepareSignature += new TSBOfficeXMLPrepareSignatureEvent(this.onprepareSignature);			
					handler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(CryptoUtils.GetHashAlgorithm(hashAlgorithm));
			
					// XPS signatures always reference the whole document; the manifest flag is not
					// consulted here.
					handler.AddDocument();

					if (includeCoreProperties)
					{
						handler.AddCoreProperties();
					}

					if (includeSignatureOrigin)
					{
						handler.AddSignatureOrigin();
					}
					handler.OwnXAdESProcessor = true;
					handler.XAdESProcessor = InitializeXAdESSigner();
					
					DoEvent(0, "OfficeSigner.BeforeSign.OfficeDocument", document);
					DoEvent(0, "OfficeSigner.BeforeSign.OfficeOpenXPSSignatureHandler", handler);

					if (asyncmode) 
					{
						if (origCerts.Count == 1)
						{
							state = handler.InitiateAsyncSign(dcParams, origCerts[0], TSBOfficeOpenXMLEmbedCertificate.InCertificatePart, SBStrUtils.__Global.StrToUTF8(externalCrypto.GetData()));
						}
						else 
						{
							state = handler.InitiateAsyncSign(dcParams, origCerts, TSBOfficeOpenXMLEmbedCertificate.InCertificatePart, SBStrUtils.__Global.StrToUTF8(externalCrypto.GetData()));
						}
					} 
					else
					{
						if (origCerts.Count == 1)
						{ 
							handler.Sign(signingCert.Cert);
						}
						else 
						{
							handler.Sign(origCerts);
						}
					}
				}
				else if (document.OpenDocument != null) // OpenDocument signature handler
				{
					TElOpenOfficeSignatureHandler handler = new TElOpenOfficeSignatureHandler(null);
					document.AddSignature(handler, true);

					handler.OnPrepareSignature += new TSBOfficeXMLPrepareSignatureEvent(this.onprepareSignature);			
					handler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(CryptoUtils.GetHashAlgorithm(hashAlgorithm));

					handler.AddDocument();
					if (xAdESSignatureId != "#auto")
					{
						handler.SignatureId = xAdESSignatureId;
					}

					handler.OwnXAdESProcessor = true;
					handler.XAdESProcessor = InitializeXAdESSigner();
					
					DoEvent(0, "OfficeSigner.BeforeSign.OfficeDocument", document);
					DoEvent(0, "OfficeSigner.BeforeSign.OpenOfficeSignatureHandler", handler);

					if (asyncmode) 
					{
						if (origCerts.Count == 1)
						{
							state = handler.InitiateAsyncSign(dcParams, origCerts[0], SBStrUtils.__Global.StrToUTF8(externalCrypto.GetData()));
						}
						else 
						{
							state = handler.InitiateAsyncSign(dcParams, origCerts, SBStrUtils.__Global.StrToUTF8(externalCrypto.GetData()));
						}
					} 
					else
					{
						if (origCerts.Count == 1)
						{
							handler.Sign(signingCert.Cert);
						}
						else 
						{
							handler.Sign(origCerts);
						}
					}
				}
				else
				{
					// Reached when the loaded document exposes none of the four known document
					// kinds.
					Util.RaiseError(0x01700002, "Unsupported document format");
				}

				DoEvent(0, "OfficeSigner.AfterSign.OfficeDocument", document);
				FDone = true;
			}
			catch (Exception Ex) 
			{
				// Rethrows any failure with a "Failed to sign data" context; the finally block
				// below still runs, with FDone false.
				FileUtils.ReThrow(Ex, "Failed to sign data");
			}				
		}
		finally 
		{
			// Each object is freed through a temporary reference so the field is left null
			// afterwards; dcParams and pskHandler are null outside async mode.
			object obj = origCerts;
			Util.FreeAndNil(ref obj);
			origCerts = (TElMemoryCertStorage)obj;
			obj = dcParams;
			Util.FreeAndNil(ref obj);
			dcParams = (TElDCParameters)obj;
			obj = pskHandler;
			Util.FreeAndNil(ref obj);
			pskHandler = (TElDCClientPSKRequestSignatureHandler)obj;

			// Saves output only when FDone is true; the XAdES signer is released after the
			// document, because the handlers hold it until then.
			CloseSourceData(FDone);
			DestroyXAdESSigner();
		}
		return state;
	}

	/// <summary>
	/// Hook for subclasses to supply a XAdES signer; the default returns null, so handlers get no
	/// XAdES processor.
	/// </summary>
	protected virtual TElXAdESSigner InitializeXAdESSigner()
	{
		return null;
	}

	/// <summary>
	/// Counterpart hook called after each signing run to release whatever InitializeXAdESSigner
	/// created.
	/// </summary>
	protected virtual void DestroyXAdESSigner()
	{
	}

	/// <summary>
	/// Picks a free temporary path in docTempDir from the input file name with its extension
	/// replaced. For example, "report.docx" gives "report.tmp", then "report.tmp1", "report.tmp2"
	/// and so on while each exists. Stream and byte inputs use "temp.tmp" as the base.
	/// </summary>
	protected void CreateTempOutput()
	{
		string Filename = !Util.IsEmpty(docInputFile) ? SBStrUtils.__Global.SBExtractFileName(docInputFile) : "temp.tmp";

		tempFileName = SBStrUtils.__Global.PathConcatenate(docTempDir, SBStrUtils.__Global.ReplaceExt(Filename, "tmp"));
		int TempFileNum = 0;
		while (System.IO.File.Exists(tempFileName)) 
		{
			TempFileNum++;
			tempFileName = SBStrUtils.__Global.PathConcatenate(docTempDir, SBStrUtils.__Global.ReplaceExt(Filename, "tmp" + Util.IntToStr(TempFileNum)));
		}
	}

	/// <summary>
	/// On success, saves the work stream to the output file or stream and keeps the returned bytes
	/// in docOutputData. The stream is always freed before the temporary file is deleted, since the
	/// open stream still refers to that file.
	/// </summary>
	protected void FinalizeTempOutput(bool success)
	{
		if (success)
			docOutputData = FileUtils.SaveOutput(docWorkStream, docOutputFile, docOutputStream, docTempDir);
		
		object obj = docWorkStream;
		Util.FreeAndNil(ref obj);
		docWorkStream = (Stream)obj;
		if (!Util.IsEmpty(tempFileName))
		   System.IO.File.Delete(tempFileName);
	}

	/// <summary>
	/// Builds docWorkStream from one of five sources: a file copied into memory, a file copied to a
	/// temporary file, raw bytes, a stream copied into memory, or a stream copied into a new
	/// temporary file. A temporary file is used only when docTempDir is set. It then opens the
	/// document and rejects unsignable ones.
	/// </summary>
	protected void OpenSourceData()
	{
		object obj;

		tempFileName = "";
		if (!Util.IsEmpty(docInputFile))
		{
			if (Util.IsEmpty(docTempDir))
			{
				Stream FInputStream = FileUtils.OpenRead(docInputFile);
				try {
					docWorkStream = new MemoryStream();
					SBStreams.__Global.CopyStream(FInputStream, docWorkStream, 0, SBStreams.__Global.StreamSize(FInputStream), false);
					// Rewinds the copy so the document parser reads from the start.
					SBStreams.__Global.SetStreamPosition(docWorkStream, 0);
				}
				finally {
					obj = FInputStream;
					Util.FreeAndNil(ref obj);
					FInputStream = (Stream)obj;
				}
			}
			else 
			{
				try 
				{
					CreateTempOutput();
					// The original input file is never modified; the copy is signed in place and
					// saved to the output afterwards.
					System.IO.File.Copy(docInputFile, tempFileName, true);
				} 
				catch (Exception Ex) 
				{
					FileUtils.ReThrow(Ex, "Failed to create a temporary file");
				}				
				docWorkStream = FileUtils.OpenFile(tempFileName);
			}
  		} 
		else 
		{
			if (docInputStream == null)
			{
				docWorkStream = FileUtils.StreamFromBytes(docInputData);
			} 
			else if (Util.IsEmpty(docTempDir)) 
			{
				docWorkStream = new MemoryStream();
				SBStreams.__Global.CopyStream(docInputStream, docWorkStream, 0, SBStreams.__Global.StreamSize(docInputStream), true);
				SBStreams.__Global.SetStreamPosition(docWorkStream, 0);
			} 
			else 
			{
				try 
				{
					CreateTempOutput();
				} 
				catch (Exception Ex) 
				{
					FileUtils.ReThrow(Ex, "Failed to create a temporary file");
				}				
				docWorkStream = FileUtils.CreateFile(tempFileName);
				SBStreams.__Global.CopyStream(docInputStream, docWorkStream, 0, SBStreams.__Global.StreamSize(docInputStream), true);
				SBStreams.__Global.SetStreamPosition(docWorkStream, 0);
			}
		}

		// On a load failure or an unsignable document, the document is freed and the temporary
		// output finalized with false, so no output is written before the error propagates.
		document = new TElOfficeDocument();
		try 
		{
			document.Open(docWorkStream);
			DoEvent(0, "OfficeSigner.AfterOpenDocument.OfficeDocument", document);
			if (eventSink != null) eventSink.FireNotification("DocumentLoaded", "");		
		} 
		catch (Exception Ex) 
		{
			obj = document;
			Util.FreeAndNil(ref obj);
			document = (TElOfficeDocument)obj;
			FinalizeTempOutput(false);
			FileUtils.ReThrow(Ex, "Failed to load the Office file");
		}
		if (!document.Signable)
		{
			obj = document;
			Util.FreeAndNil(ref obj);
			document = (TElOfficeDocument)obj;
			FinalizeTempOutput(false);
			Util.RaiseError(0x01700003, "The document cannot be signed");
		}
	}

	/// <summary>
	/// Closes the document, which may write into the work stream. Success is forced to false when
	/// Close throws, so the finally block discards output instead of saving a half-written
	/// document.
	/// </summary>
	protected void CloseSourceData(bool success)
	{
		try 
		{
			document.Close();
		} 
		catch (Exception Ex) 
		{
			success = false;
			FileUtils.ReThrow(Ex, "Failed to save the file");
		}
		finally 
		{
			object obj = document;
			Util.FreeAndNil(ref obj);
			document = (TElOfficeDocument)obj;
			FinalizeTempOutput(success);
		}
	}

	/// <summary>
	/// Checks the signature type against the document format value: types 1 and 2 need format 1,
	/// type 3 format 2, type 4 format 3, type 5 format 4, and type 0 accepts any.
	/// </summary>
	protected bool CheckOutputType()
	{
		switch (signatureType) 
		{
		case 1: 
		case 2: 
		    return (int)document.DocumentFormat == 1;
		case 3: 
		    return (int)document.DocumentFormat == 2;
		case 4: 
		    return (int)document.DocumentFormat == 3;
		case 5: 
			return (int)document.DocumentFormat == 4;
		default: 
		    return true;
		}
	}

	/// <summary>
	/// Copies the configured signature info into the handler's own instance, so the handler never
	/// shares the component's object.
	/// </summary>
	protected void GetSignatureInfo(TElOfficeXMLSignatureInfoV1 xmlInfo)
	{
		xmlInfo.Assign(signatureInfo);
	}

	/// <summary>
	/// Remote-sign callback raised by the XML signer; it passes the signer (null if the sender is
	/// not an XML signer) and the input bytes to InternalExternalSign.
	/// </summary>
	protected void onremotesign(Object sender, byte[] inHash, ref byte[] signature)
	{
		TElXMLSigner xmlSigner;
		if (sender is TElXMLSigner)
		{
			xmlSigner = sender as TElXMLSigner; 
		}
		else
		{
			xmlSigner = null;
		}
			
		signature = InternalExternalSign(xmlSigner, inHash);
	}

	/// <summary>
	/// Only in external mode: it sets the signer to PKCS#1 remote signing, copies the
	/// hash-calculation choice from externalCrypto, and routes the actual signing to onremotesign.
	/// </summary>
	protected void onprepareSignature(Object sender, TElXMLSigner sigObject)
	{
		if (externalSign) 
		{
		    if (ExternalCrypto.GetMethod() == 0)
			{
				sigObject.RemoteSigningParams.SignatureType = TSBRemoteSignatureType.rstPKCS1;
			}
			else 
			{
				Util.RaiseError(0x00100002, "Unsupported async sign method");
			}
			sigObject.RemoteSigningParams.ExternalHashCalculation = externalCrypto.GetExternalHashCalculation();
			sigObject.OnRemoteSign += new TSBXMLRemoteSignEvent(this.onremotesign);
		}		
	}

	/// <summary>
	/// Builds the request for the external-sign event and decodes the reply. For a hash computed
	/// locally with RSA PKCS#1, the options become "InputIsHash=1;Scheme=PKCS1" and the prefix is
	/// the hash algorithm name. Any exception yields an empty signature rather than an error.
	/// </summary>
	protected byte[] InternalExternalSign(TElXMLSigner elXMLSigner, byte[] data)
	{
		byte[] result;
		if (eventSink == null) 
		{
			return Util.EmptyBytes();
		}
			
		try 
		{
			string opt = "";
			string pre = "";

			if (elXMLSigner != null) 
			{
				pre = hashAlgorithm;
				// When the external side computes the hash, the input is the raw data, so
				// InputIsHash=0.
				if (elXMLSigner.RemoteSigningParams.ExternalHashCalculation)
				{ 
					opt = "InputIsHash=0";
				}
				else 
				{
					opt = "InputIsHash=1";
				}
				if (elXMLSigner.RemoteSigningParams.SignatureType == TSBRemoteSignatureType.rstPKCS1) 
				{
					if (SBXMLSec.__Global.IsRSAPSSSignatureMethod(elXMLSigner.SignatureMethod))
					{
						opt = opt + ";Scheme=PSS";
						TElX509Certificate cert = null;
						if (elXMLSigner.KeyData is TElXMLKeyInfoX509Data)
						{
							TElXMLKeyInfoX509Data xmlKeyData = (elXMLSigner.KeyData as TElXMLKeyInfoX509Data);
							int idx;
							// A non-positive certificate index falls back to 0. The certificate
							// info is appended only for PSS, and a null certificate is passed when
							// the key data has no certificate at that index.
							if (elXMLSigner.RemoteSigningParams.CertificateIndex > 0)
								idx = elXMLSigner.RemoteSigningParams.CertificateIndex;
							else
								idx = 0;
							if ((idx >= 0) && (xmlKeyData.CertStorage != null) && (xmlKeyData.CertStorage.Count > idx))
							{
								cert = xmlKeyData.CertStorage[idx];
							}
						}
						opt = opt + CryptoUtils.CertToInfoString(cert);
					}
					else 
					{
						opt = opt + ";Scheme=PKCS1";
					}
				}
			}
			
			int dataLength = data != null ? data.Length : 0;
			string cData;
			// Modes 3 and 4 wrap the request and unwrap the reply through CryptoUtils; other modes
			// pass the encoded bytes unchanged.
			if (externalCrypto.GetMode() == 3 || externalCrypto.GetMode() == 4)
			{
			    cData = CryptoUtils.WrapExternalSignData(externalCrypto, "", pre, opt, Util.EncodeBytes(data, 0, dataLength));
			}
			else
			{
			    cData = Util.EncodeBytes(data, 0, dataLength);
			}
			// Single-element reference holder that the event fills with the encoded signature.
			string[] sig = Util.NewStringRef("");
			eventSink.FireExternalSign("", pre, opt, cData, sig);
			if (externalCrypto.GetMode() == 3 || externalCrypto.GetMode() == 4)
			{
			    result = Util.DecodeBytes(CryptoUtils.UnwrapExternalSignature(externalCrypto, Util.GetStringRef(sig)));
			}
			else 
			{
			    result = Util.DecodeBytes(Util.GetStringRef(sig));
			}
		}
		catch (Exception) 
		{
			result = Util.EmptyBytes();
		}
		return result;
	}

	public string GetOutputFile() {
		return docOutputFile;
	}
	public void SetOutputFile(string value) {
		docOutputFile = value;
	}

	public Stream GetOutputStream() {
		return docOutputStream;
	}
	public void SetOutputStream(Stream value) {
		docOutputStream = value;
	}

	public byte[] GetOutputData() {
		return docOutputData;
	}

	public CertificateData GetSigningCertificate() {
		return signingCert;
	}
	/// <summary>
	/// Frees the current certificate and stores a fresh clone of the given one, so later changes to
	/// the caller's object do not affect signing; null just clears it.
	/// </summary>
	public void SetSigningCertificate(CertificateData value) {
		object obj = signingCert;
		Util.FreeAndNil(ref obj);
		signingCert = (CertificateData)obj;
		if (value != null) {
			signingCert = new CertificateData();
			value.Cert.Clone(signingCert.Cert, true);
		}
	}

	public CertificateList GetSigningChain() {
		return assignedSigningChain;
	}
	/// <summary>
	/// Copies the list into the owned signingChain rather than keeping the caller's object. Passing
	/// back the list returned by GetSigningChain is a no-op because of the reference check, and
	/// null empties the chain.
	/// </summary>
	public void SetSigningChain(CertificateList value) {
		if (!ReferenceEquals(value, assignedSigningChain)) {
			if (value != null) {
				signingChain.Assign(value);
				assignedSigningChain = signingChain;
			} else {
				signingChain.Clear();
				assignedSigningChain = null;
			}
		}
	}

	public int GetSignatureType() { 
		return signatureType;
	}
	/// <summary>
	/// Values outside 0..5 silently become 0; for example, 7 is stored as 0.
	/// </summary>
	public void SetSignatureType(int value) { 
		if (value >= 0 && value <= 5) signatureType = value;
		else signatureType = 0;
	}

	public string GetHashAlgorithm() {
		return hashAlgorithm;
	}
	/// <summary>
	/// Empty input restores SHA256. Other names are accepted only if they convert to an XML digest
	/// method, otherwise an error is raised and the old value is kept.
	/// </summary>
	public void SetHashAlgorithm(string value) {
		try {
			if (Util.IsEmpty(value)) {
				hashAlgorithm = "SHA256";
			} else {
				SBXMLSec.__Global.HashAlgorithmToDigestMethod(CryptoUtils.GetHashAlgorithm(value));
				hashAlgorithm = value;
			}
		} catch (Exception) {
			Util.RaiseError(0x00100004, "Unsupported hash algorithm");
		}
	}

	public bool GetIncludeSignatureManifest() {
		return includeSignatureManifest;
	}
	public void SetIncludeSignatureManifest(bool value) {
		includeSignatureManifest = value;
	}

	public bool GetIncludeSignatureOrigin() {
		return includeSignatureOrigin;
	}
	public void SetIncludeSignatureOrigin(bool value) {
		includeSignatureOrigin = value;
	}

	public bool GetIncludeCoreProperties() {
		return includeCoreProperties;
	}
	public void SetIncludeCoreProperties(bool value) {
		includeCoreProperties = value;
	}

	public bool GetSignatureInfoIncluded() {
		return signatureInfo.Included;
	}
	public void SetSignatureInfoIncluded(bool value) {
		signatureInfo.Included = value;
	}

	public string GetSignatureText() {
		return signatureInfo.SignatureText;
	}
	public void SetSignatureText(string value) {
		signatureInfo.SignatureText = value;
	}

	public string GetSignatureComments() {
		return signatureInfo.SignatureComments;
	}
	public void SetSignatureComments(string value) {
		signatureInfo.SignatureComments = value;
	}

	public string GetSignTime() {
		return Util.DateTimeToStr(signTime);
	}
	/// <summary>
	/// Parsed with Util.StrToDateTime; GetSignTime formats it back the same way, and the
	/// constructor starts it as an empty date-time.
	/// </summary>
	public void SetSignTime(string value) {
		signTime = Util.StrToDateTime(value);
	}

	public string GetExpireTime() {
		return Util.DateTimeToStr(expireTime);
	}
	public void SetExpireTime(string value) {
		expireTime = Util.StrToDateTime(value);
	}

	public ExternalCrypto GetExternalCrypto() {
		return externalCrypto;
	}

	/// <summary>
	/// Reads named settings; any name not listed here falls through to the base class.
	/// </summary>
	protected override string GetConfigValue(string OptSym) {
		if (SBStrUtils.__Global.StringEquals(OptSym, "SignatureInfoIncluded", true)) {
			return GetFactory().FormatValue(SignatureInfoIncluded);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "SignatureInfoText", true)) {
			return GetFactory().FormatValue(SignatureInfoText);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "SignatureInfoComments", true)) {
			return GetFactory().FormatValue(SignatureInfoComments);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "SignatureInfoDelegateSuggestedSigner", true)) {
			return GetFactory().FormatValue(signatureInfo.DelegateSuggestedSigner);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "SignatureInfoDelegateSuggestedSigner2", true)) {
			return GetFactory().FormatValue(signatureInfo.DelegateSuggestedSigner2);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "SignatureInfoDelegateSuggestedSignerEmail", true)) {
			return GetFactory().FormatValue(signatureInfo.DelegateSuggestedSignerEmail);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "SignatureInfoImage", true)) {
			return GetFactory().FormatValue(signatureInfo.SignatureImage);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "SignatureInfoValidLnImage", true)) {
			return GetFactory().FormatValue(signatureInfo.ValidSignatureLnImage);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "SignatureInfoInvalidLnImage", true)) {
			return GetFactory().FormatValue(signatureInfo.InvalidSignatureLnImage);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "SignatureInfoSignatureType", true)) {
			return GetFactory().FormatValue(signatureInfo.SignatureType);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "SignatureInfoAddress1", true)) {
			return GetFactory().FormatValue(signatureInfo.SignatureInfoV2.Address1);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "SignatureInfoAddress2", true)) {
			return GetFactory().FormatValue(signatureInfo.SignatureInfoV2.Address2);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "SignatureId", true)) {
			return GetFactory().FormatValue(xAdESSignatureId);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "SignatureLineIndex", true)) {
			return GetFactory().FormatValue(signatureLineIndex);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "SignTime", true)) {
			return GetFactory().FormatValue(SignTime);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "ExpireTime", true)) {
			return GetFactory().FormatValue(ExpireTime);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "AsyncDocumentID", true)) {
			return GetFactory().FormatValue(asyncDocumentID);
		}
		return base.GetConfigValue(OptSym);
	}

	/// <summary>
	/// Writes named settings. Boolean, integer and image values pass their current value to the
	/// parser along with the new text. SignTime and ExpireTime go through the string properties, so
	/// they are parsed as date-times. Any name not listed falls through to the base class.
	/// </summary>
	protected override void SetConfigValue(string OptSym, string value) {
		if (SBStrUtils.__Global.StringEquals(OptSym, "SignatureInfoIncluded", true)) {
			SignatureInfoIncluded = GetFactory().ParseBool(value, SignatureInfoIncluded);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "SignatureInfoText", true)) {
			SignatureInfoText = GetFactory().ParseString(value);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "SignatureInfoComments", true)) {
			SignatureInfoComments = GetFactory().ParseString(value);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "SignatureInfoDelegateSuggestedSigner", true)) {
			signatureInfo.DelegateSuggestedSigner = GetFactory().ParseString(value);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "SignatureInfoDelegateSuggestedSigner2", true)) {
			signatureInfo.DelegateSuggestedSigner2 = GetFactory().ParseString(value);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "SignatureInfoDelegateSuggestedSignerEmail", true)) {
			signatureInfo.DelegateSuggestedSignerEmail = GetFactory().ParseString(value);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "SignatureInfoImage", true)) {
			signatureInfo.SignatureImage = GetFactory().ParseString(value, signatureInfo.SignatureImage);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "SignatureInfoValidLnImage", true)) {
			signatureInfo.ValidSignatureLnImage = GetFactory().ParseString(value, signatureInfo.ValidSignatureLnImage);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "SignatureInfoInvalidLnImage", true)) {
			signatureInfo.InvalidSignatureLnImage = GetFactory().ParseString(value, signatureInfo.InvalidSignatureLnImage);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "SignatureInfoSignatureType", true)) {
			signatureInfo.SignatureType = GetFactory().ParseInt(value, signatureInfo.SignatureType);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "SignatureInfoAddress1", true)) {
			signatureInfo.SignatureInfoV2.Address1 = GetFactory().ParseString(value);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "SignatureInfoAddress2", true)) {
			signatureInfo.SignatureInfoV2.Address2 = GetFactory().ParseString(value);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "SignatureId", true)) {
			xAdESSignatureId = GetFactory().ParseString(value);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "SignatureLineIndex", true)) {
			signatureLineIndex = GetFactory().ParseInt(value, signatureLineIndex);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "SignTime", true)) {
			SignTime = GetFactory().ParseString(value);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "ExpireTime", true)) {
			ExpireTime = GetFactory().ParseString(value);
		} else if (SBStrUtils.__Global.StringEquals(OptSym, "AsyncDocumentID", true)) {
			asyncDocumentID = GetFactory().ParseString(value);
		} else 
			base.SetConfigValue(OptSym, value);
	}

	/// <summary>
	/// Sets the defaults: SHA256, manifest included, automatic signature Id, no signature line (-1)
	/// and empty sign and expire times.
	/// </summary>
	public OfficeQuickSigner(Object caller, Object container) : base(caller, container) {
		SetEventSink(caller);
		tempFileName = "";
		docOutputFile = "";
		docOutputStream = null;
		signingCert = null;
		signingChain = new CertificateList();
		assignedSigningChain = signingChain;
		signatureType = 0;
		hashAlgorithm = "SHA256";
		includeSignatureManifest = true;
		includeSignatureOrigin = false;
		includeCoreProperties = false;
		signatureInfo = new TElOfficeXMLSignatureInfoV1();
		xAdESSignatureId = "#auto";
		signatureLineIndex = -1;
		expireTime = SBUtils.__Global.EmptyDateTime();
		signTime = SBUtils.__Global.EmptyDateTime();
		externalCrypto = new ExternalCrypto();
		asyncDocumentID = "";
		ComponentRuntime.Instance().Initialize();
	}

	/// <summary>
	/// Frees every object this component created, including any document still open, before the
	/// base cleanup.
	/// </summary>
	public override void Destroy() {
		object obj = externalCrypto;
		Util.FreeAndNil(ref obj);
		externalCrypto = (ExternalCrypto)obj;
		obj = document;
		Util.FreeAndNil(ref obj);
		document = (TElOfficeDocument)obj;
		obj = signingCert;
		Util.FreeAndNil(ref obj);
		signingCert = (CertificateData)obj;
		obj = signingChain;
		Util.FreeAndNil(ref obj);
		signingChain = (CertificateList)obj;
		obj = signatureInfo;
		Util.FreeAndNil(ref obj);
		signatureInfo = (TElOfficeXMLSignatureInfoV1)obj;
		base.Destroy();
	}

	[ExposedMethod("Sign")]
	public void Sign() {
		DoSign(false, false);
	}

	[ExposedMethod("SignExternal")]
	public void SignExternal() {
		DoSign(true, false);
	}

	/// <summary>
	/// Runs DoSign in async mode, which also saves the document with its pending signature to the
	/// configured output. It then serializes the returned state as JSON when the external mode is
	/// 4, otherwise as XML, and returns it as a UTF-8 string. The state is freed in all cases.
	/// </summary>
	[ExposedMethod("SignAsyncBegin")]
	public string SignAsyncBegin() {
		TElDCAsyncState state = null;
		object obj;

		try {
			state = DoSign(false, true);

			MemoryStream Stream = new MemoryStream();

			try {
				if (externalCrypto.GetMode() == 4)
					state.SaveToStream(Stream, SBDCJSONEnc.__Global.DCJSONEncoding());
				else
					state.SaveToStream(Stream, SBDCXMLEnc.__Global.DCXMLEncoding());
				return SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(Stream));
			}
			finally {
				obj = Stream;
				Util.FreeAndNil(ref obj);
				Stream = (MemoryStream)obj;
			}
		}
		finally {
			obj = state;
			Util.FreeAndNil(ref obj);
			state = (TElDCAsyncState)obj;
		}
	}

	/// <summary>
	/// Completes an async signing: it reopens the input, loads the state for asyncDocumentID, and
	/// finishes the last signature handler of the document with it. No signing certificate is
	/// needed here.
	/// </summary>
	[ExposedMethod("SignAsyncEnd")]
	public void SignAsyncEnd(string input) {
		bool FDone;

		if (Util.IsEmpty(docInputFile) && docInputStream == null && (docInputData == null || docInputData.Length == 0))
		{
			Util.RaiseError(0x00100002, "Neither input filename nor an input stream have been provided");
		}
		if (!Util.IsEmpty(docInputFile) && docInputStream != null) 
		{
			Util.RaiseError(0x00100002, "Either input filename or input stream should be specified, but not both");
		}
		if (!Util.IsEmpty(docInputFile) && !System.IO.File.Exists(docInputFile)) 
		{
			Util.RaiseError(0x01700001, "The input file does not exist");
		}
		if (!Util.IsEmpty(docOutputFile) && docOutputStream != null) 
		{
			Util.RaiseError(0x00100002, "Either output filename or output stream should be specified, but not both");
		}		
		
		FDone = false;
		OpenSourceData();

		// JSON is expected when the external mode is 4, and XML otherwise, matching
		// SignAsyncBegin.
		TElDCAsyncState state = AsyncStateUtils.Load(input, asyncDocumentID, externalCrypto.GetMode() == 4);

		try {
			if (document.SignatureHandlerCount <= 0)
			{
				Util.RaiseError(0x0170000A, "No signature found to complete the asynchronous signing");
			}

			try {
				// The most recently added handler is taken as the pending one.
				TElOfficeCustomSignatureHandler signHandler = document[document.SignatureHandlerCount - 1];

				DoEvent(0, "OfficeSigner.BeforeCompleteAsyncSign.SignatureHandler", signHandler);

				// XAdES processors are attached again for the XML-based handlers because the
				// reopened document's handlers have none; the CryptoAPI binary handler gets none.
				if (signHandler is TElOfficeOpenXMLBaseSignatureHandler)
				{
					TElOfficeOpenXMLBaseSignatureHandler handler = (signHandler as TElOfficeOpenXMLBaseSignatureHandler);
					handler.OwnXAdESProcessor = true;
					handler.XAdESProcessor = InitializeXAdESSigner();
				} 
				else if (signHandler is TElOfficeBinaryXMLSignatureHandler)
				{
					TElOfficeBinaryXMLSignatureHandler handler = (signHandler as TElOfficeBinaryXMLSignatureHandler);
					handler.OwnXAdESProcessor = true;
					handler.XAdESProcessor = InitializeXAdESSigner();
				} 
				else if (signHandler is TElOpenOfficeSignatureHandler)
				{
					TElOpenOfficeSignatureHandler handler = (signHandler as TElOpenOfficeSignatureHandler);
					handler.OwnXAdESProcessor = true;
					handler.XAdESProcessor = InitializeXAdESSigner();
				}
				
				document.CompleteAsyncSign(signHandler, state);

				FDone = true;
			}
			catch (Exception Ex) 
			{
				FileUtils.ReThrow(Ex, "Failed to sign data");
			}
		}
		finally {
			object obj = state;
			Util.FreeAndNil(ref obj);
			state = (TElDCAsyncState)obj;
			CloseSourceData(FDone);
			DestroyXAdESSigner();
		}
	}

	/// <summary>
	/// Loads a state the same way as SignAsyncEnd and returns its additional data decoded from
	/// UTF-8, without touching any document.
	/// </summary>
	[ExposedMethod("ExtractAsyncData")]
	public string ExtractAsyncData(string input) {
		TElDCAsyncState state = AsyncStateUtils.Load(input, asyncDocumentID, externalCrypto.GetMode() == 4);
		try {
			DoEvent(0, "OfficeSigner.BeforeExtractAsyncData.AsyncState", state);

			byte[] Data = TElMessageSigner.ExtractAdditionalDataFromAsyncState(state);
			return SBStrUtils.__Global.UTF8ToStr(Data);
		}
		finally {
			object obj = state;
			Util.FreeAndNil(ref obj);
			state = (TElDCAsyncState)obj;
		}
	}

	/// <summary>
	/// The config-setting properties below forward to the Get and Set accessors, so named config
	/// access follows the same parsing and validation.
	/// </summary>
	[ConfigSetting]
	protected bool SignatureInfoIncluded 
	{ 
		get { 
			return GetSignatureInfoIncluded(); 
		}
		set { 
			SetSignatureInfoIncluded(value);
		} 
	}

	[ConfigSetting]
	protected string SignatureInfoText 
	{ 
		get { 
			return GetSignatureText(); 
		}
		set { 
			SetSignatureText(value);
		} 
	}

	[ConfigSetting]
	protected string SignatureInfoComments 
	{ 
		get { 
			return GetSignatureComments(); 
		}
		set { 
			SetSignatureComments(value);
		} 
	}

	[ConfigSetting]
	protected string SignTime 
	{ 
		get { 
			return GetSignTime(); 
		}
		set { 
			SetSignTime(value);
		} 
	}

	[ConfigSetting]
	protected string ExpireTime 
	{ 
		get { 
			return GetExpireTime(); 
		}
		set { 
			SetExpireTime(value);
		} 
	}

	/// <summary>
	/// Public property over the signature type; setting it applies the 0..5 clamp.
	/// </summary>
	[ExposedProperty("OfficeSignatureType")]
	public int OfficeSignatureType 
	{
		get { 
			return GetSignatureType(); 
		}
		set { 
			SetSignatureType(value);
		}
	}

	public ExternalCrypto ExternalCrypto
	{
		get {
			return GetExternalCrypto();
		}
	}

	public override ComponentRegistry.ComponentFactory GetFactory() {
		return Factory.Instance;
	}

	/// <summary>
	/// Factory that creates components of this type; the single shared instance is returned by
	/// GetFactory.
	/// </summary>
	public class Factory : OfficeSignerBase.ClassFactory {
		internal static readonly Factory Instance = new Factory();

		public Factory() {
		}

		public override System.Type GetComponentType() {
			return typeof(OfficeQuickSigner);
		}

		public override object CreateInstance(object caller, object container) {
			return new OfficeQuickSigner(caller, container);
		}
	}
}

}
