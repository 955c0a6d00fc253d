using System;
using System.Collections.Generic;
using SBBaseClasses;
using SBCustomCertStorage;
using SBDC;
using SBDCSec;
using SBOffice;
using SBOfficeCommon;
using SBX509;
using SBXMLAdESIntf;
using SBXMLCore;
using SBXMLSec;
using SBXMLSig;

namespace SBOfficeSecurity
{
	public enum TSBOpenOfficeSignatureValidationStatus : int
	{
		Unknown,
		Valid,
		InvalidSignature,
		NoCertificate,
		InvalidReferenceDigest,
	}

	/// <summary>An entry of the ODF package a signature covers: its path, digest method and (after Validate) status.</summary>
	public class TElOpenOfficeSignedEntry
	{
		public short DigestMethod;
		public string Path;
		public TSBOpenOfficeEntryValidationStatus ValidationStatus;
		protected internal byte[] DigestValue;
	}

	/// <summary>
	/// The OpenDocument signature handler (absent from the first commit), written from its callers (the Office
	/// signer/verifier engines, TElOpenOfficeDocument): an ODF 1.2 XML-DSig signature in META-INF/documentsignatures.xml
	/// whose SignedInfo references each signed package entry by its path (digest of the entry bytes) and a
	/// SignatureProperty holding the signing time as dc:date; built with TElXMLSigner (certificate in KeyInfo) and checked
	/// with TElXMLVerifier. AddDocument signs every entry but mimetype and the signature entries. Asynchronous signing
	/// raises "unsupported".
	/// </summary>
	public class TElOpenOfficeSignatureHandler : TElOfficeCustomSignatureHandler
	{
		const string DCNamespace = "http://purl.org/dc/elements/1.1/";

		protected internal TElOpenOfficeDocument FDocument;
		protected internal List<TElOpenOfficeSignedEntry> FEntries = new List<TElOpenOfficeSignedEntry>();
		protected internal TElMemoryCertStorage FCertificates = new TElMemoryCertStorage();
		protected internal TElX509Certificate FSignerCertificate;
		protected internal TElXMLVerifier FVerifier;
		protected internal TElXMLDOMElement FSignatureElement;
		protected internal bool FCalculated;
		protected internal TSBOfficeXMLPrepareSignatureEvent FOnPrepareSignature;

		public TElOpenOfficeSignatureHandler(TSBComponentBase Owner) : base(Owner) { }

		public override string GetName() { return "OpenOffice"; }

		protected internal override TElOfficeCustomSecurityHandler NewInstance() { return new TElOpenOfficeSignatureHandler(null); }

		public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass() { throw new EElOfficeSecurityError(733202, "Unsupported signature handler: " + GetName()); }

		public short DigestMethod { get; set; } = SBXMLSec.__Global.xdmSHA256;
		public TElXAdESProcessor XAdESProcessor { get; set; }
		public bool OwnXAdESProcessor { get; set; }
		public TElCustomCertStorage CertStorage { get; set; }
		public TElMemoryCertStorage Certificates { get { return FCertificates; } }
		public TElX509Certificate SignerCertificate { get { return FSignerCertificate; } }
		public TElXMLVerifier Verifier { get { return FVerifier; } }
		public SBOfficeXMLCore.TElOfficeXMLSignatureTime SignatureTime { get; } = new SBOfficeXMLCore.TElOfficeXMLSignatureTime();
		public string SignatureId { get; set; }
		public int SignedEntryCount { get { return FEntries.Count; } }
		public TElOpenOfficeSignedEntry this[int Index]
		{
			get
			{
				if (Index < 0 || Index >= FEntries.Count)
					throw new EElOfficeSecurityError(733187, "Index out of bounds ({0})", Index);
				return FEntries[Index];
			}
		}

		public event TSBOfficeXMLPrepareSignatureEvent OnPrepareSignature { add { FOnPrepareSignature += value; } remove { FOnPrepareSignature -= value; } }

		public override void Reset()
		{
			FEntries.Clear();
			FCertificates.Clear();
			FSignerCertificate = null;
			FVerifier = null;
			FSignatureElement = null;
			FCalculated = false;
			SignatureTime.Clear();
		}

		static bool IsLocalReference(TElXMLReference Ref)
		{
			return string.IsNullOrEmpty(Ref.URI) || Ref.URI.StartsWith("#");
		}

		static bool IsSignatureEntry(string Path)
		{
			return Path == "mimetype" || Path.StartsWith("META-INF/") && Path.EndsWith("signatures.xml");
		}

		/// <summary>Every package entry but mimetype and the signature entries (ODF 1.2 part 3, 4.2).</summary>
		public void AddDocument()
		{
			if (FDocument == null)
				throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			FEntries.Clear();
			foreach (string Path in FDocument.Package.EntryNames)
				if (!IsSignatureEntry(Path))
					FEntries.Add(new TElOpenOfficeSignedEntry { Path = Path, DigestMethod = DigestMethod });
		}

		public bool IsDocumentSigned()
		{
			if (FDocument == null || FDocument.Package == null)
				return false;
			foreach (string Path in FDocument.Package.EntryNames)
				if (!IsSignatureEntry(Path) && !FEntries.Exists(E => E.Path == Path))
					return false;
			return true;
		}

		public void Sign(TElX509Certificate Certificate)
		{
			TElXMLKeyInfoX509Data KI = new TElXMLKeyInfoX509Data(false, CryptoProviderManager, null);
			KI.Certificate = Certificate;
			KI.IncludeDataParams = 8;
			InternalSign(KI, SBXMLSec.__Global.ChooseSignatureMethodByCertificateAlgorithm(Certificate.PublicKeyAlgorithm, DigestMethod, false));
		}

		public void Sign(TElCustomCertStorage CertStorage)
		{
			if (CertStorage.Count == 0)
				throw new EElOfficeSecurityError(733471, "No certificate");
			TElXMLKeyInfoX509Data KI = new TElXMLKeyInfoX509Data(false, CryptoProviderManager, null);
			KI.CertStorage = CertStorage;
			KI.IncludeDataParams = 8;
			InternalSign(KI, SBXMLSec.__Global.ChooseSignatureMethodByCertificateAlgorithm(CertStorage[0].PublicKeyAlgorithm, DigestMethod, false));
		}

		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElX509Certificate Certificate, byte[] AdditionalData) { throw new EElOfficeSecurityError(733202, "Asynchronous signing is not supported by " + GetName()); }
		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElCustomCertStorage CertStorage, byte[] AdditionalData) { throw new EElOfficeSecurityError(733202, "Asynchronous signing is not supported by " + GetName()); }

		/// <summary>References to each entry (digests of its bytes) and to the signing-time property, then the signature
		/// is generated and saved into the signatures entry.</summary>
		protected internal void InternalSign(TElXMLKeyInfoData KeyData, short SignatureMethod)
		{
			if (FCalculated)
				throw new EElOfficeSecurityError(733473, "Cannot sign (signature already calculated)");
			if (FDocument == null)
				throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			if (FEntries.Count == 0)
				throw new EElOfficeSecurityError(733476, "Nothing to sign");
			if (string.IsNullOrEmpty(SignatureTime.Value))
				SignatureTime.ValueUTC = DateTime.UtcNow;
			if (string.IsNullOrEmpty(SignatureId) || SignatureId == "#auto")
				SignatureId = "ID_" + Guid.NewGuid().ToString("N");
			TElXMLSigner Signer = new TElXMLSigner(null);
			Signer.CryptoProviderManager = CryptoProviderManager;
			if (XAdESProcessor is TElXAdESSigner)
			{
				Signer.XAdESProcessor = XAdESProcessor as TElXAdESSigner;
				if (Signer.XAdESProcessor.QualifyingProperties == null)
					Signer.XAdESProcessor.Generate();
			}
			Signer.CanonicalizationMethod = 1;
			Signer.SignatureMethod = SignatureMethod;
			foreach (TElOpenOfficeSignedEntry Entry in FEntries)
			{
				TElXMLReference Ref = new TElXMLReference();
				Ref.URI = Uri.EscapeUriString(Entry.Path);
				Ref.DigestMethod = Entry.DigestMethod;
				Ref.DigestValue = Entry.DigestValue = SBXMLSec.__Global.CalculateDigest(FDocument.Package.ReadEntry(Entry.Path), Entry.DigestMethod);
				Signer.References.Add(Ref);
			}
			TElXMLReference PropRef = new TElXMLReference();
			PropRef.URI = "#" + SignatureId + "_SignatureTime";
			PropRef.RefType = "http://www.w3.org/2000/09/xmldsig#SignatureProperties";
			PropRef.DigestMethod = DigestMethod;
			Signer.References.Add(PropRef);
			Signer.IncludeKey = true;
			Signer.KeyData = KeyData;
			if (FOnPrepareSignature != null)
				FOnPrepareSignature(this, Signer);
			Signer.GenerateSignature();
			SaveSignature(Signer);
		}

		/// <summary>The steps after generation: the signing-time property, the Signature element appended to the
		/// document-signatures element and written into the package; the handler then reads it back as a loaded one.</summary>
		protected internal void SaveSignature(TElXMLSigner Signer)
		{
			TElXMLDOMElement Root = FDocument.SignaturesElement;
			TElXMLDOMDocument Doc = Root.OwnerDocument;
			Signer.Signature.ID = SignatureId;
			TElXMLProperty Prop = new TElXMLProperty();
			Prop.ID = SignatureId + "_SignatureTime";
			Prop.Target = "#" + SignatureId;
			Prop.PropertyNode = Doc.CreateElement("dummy");
			Prop.OwnPropertyNode = true;
			TElXMLDOMElement Date = Doc.CreateElementNS(DCNamespace, "dc:date");
			Date.AppendChild(Doc.CreateTextNode(SignatureTime.Value));
			Prop.PropertyNode.AppendChild(Date);
			TElXMLSignatureProperties Props = new TElXMLSignatureProperties();
			Props.Add(Prop);
			TElXMLObject Obj = new TElXMLObject();
			Obj.DataList.Add(Props);
			Signer.Signature.Objects.Add(Obj);
			TElXMLDOMNode Node = Root;
			Signer.Save(ref Node);
			FDocument.SaveSignatures();
			LoadFromElement(FDocument, Signer.Signature.XMLElement);
		}

		/// <summary>Reads a Signature element of the signatures entry: the verifier, the signed entries (the references
		/// that are not same-document ones), the signing time and the certificates in KeyInfo.</summary>
		protected internal void LoadFromElement(TElOpenOfficeDocument Document, TElXMLDOMElement Element)
		{
			Reset();
			FDocument = Document;
			FSignatureElement = Element;
			FVerifier = new TElXMLVerifier(null);
			OwnXAdESProcessor = true;
			XAdESProcessor = new TElXAdESVerifier(null);
			FVerifier.XAdESProcessor = XAdESProcessor as TElXAdESVerifier;
			FVerifier.Load(Element);
			FVerifier.CryptoProviderManager = CryptoProviderManager;
			SignatureId = FVerifier.Signature.ID;
			for (int i = 0; i < FVerifier.References.Count; i++)
			{
				TElXMLReference Ref = FVerifier.References[i];
				if (IsLocalReference(Ref))
					continue;
				FEntries.Add(new TElOpenOfficeSignedEntry { Path = Uri.UnescapeDataString(Ref.URI), DigestMethod = Ref.DigestMethod, DigestValue = Ref.DigestValue });
				DigestMethod = Ref.DigestMethod;
			}
			TElXMLDOMElement Date = SBXMLUtils.__Global.FindElementByName(Element, "date", DCNamespace);
			if (Date != null)
				SignatureTime.Value = Date.TextContent;
			FVerifier.Signature.KeyInfo.ExtractAllCertificates(FCertificates);
			FCalculated = true;
		}

		/// <summary>Checks the signature with each embedded certificate, then those of CertStorage; the first that
		/// verifies is the signer, and the references and entries are then checked.</summary>
		public TSBOpenOfficeSignatureValidationStatus Validate()
		{
			if (!FCalculated)
				throw new EElOfficeSecurityError(733475, "Cannot validate (signature is not calculated)");
			FSignerCertificate = null;
			TSBOpenOfficeSignatureValidationStatus Result = TSBOpenOfficeSignatureValidationStatus.NoCertificate;
			List<TElX509Certificate> Candidates = new List<TElX509Certificate>();
			for (int i = 0; i < FCertificates.Count; i++)
				Candidates.Add(FCertificates[i]);
			for (int i = 0; CertStorage != null && i < CertStorage.Count; i++)
				Candidates.Add(CertStorage[i]);
			TElXMLKeyInfoX509Data KI = new TElXMLKeyInfoX509Data(false, CryptoProviderManager, null);
			FVerifier.KeyData = KI;
			try
			{
				foreach (TElX509Certificate Cert in Candidates)
				{
					KI.Certificate = Cert;
					if (FVerifier.ValidateSignature())
					{
						FSignerCertificate = Cert;
						return ValidateReferences();
					}
					Result = TSBOpenOfficeSignatureValidationStatus.InvalidSignature;
				}
			}
			finally
			{
				FVerifier.KeyData = null;
			}
			foreach (TElOpenOfficeSignedEntry Entry in FEntries)
				Entry.ValidationStatus = TSBOpenOfficeEntryValidationStatus.InvalidSignature;
			return Result;
		}

		/// <summary>The steps after the signature value check: the same-document references, then each entry's digest
		/// against the package.</summary>
		protected internal TSBOpenOfficeSignatureValidationStatus ValidateReferences()
		{
			TSBOpenOfficeSignatureValidationStatus Result = TSBOpenOfficeSignatureValidationStatus.Valid;
			for (int i = 0; i < FVerifier.References.Count; i++)
				if (IsLocalReference(FVerifier.References[i]) && !FVerifier.ValidateReference(FVerifier.References[i]))
					Result = TSBOpenOfficeSignatureValidationStatus.InvalidReferenceDigest;
			foreach (TElOpenOfficeSignedEntry Entry in FEntries)
			{
				byte[] Data = FDocument.Package.ReadEntry(Entry.Path);
				if (Data == null)
					Entry.ValidationStatus = TSBOpenOfficeEntryValidationStatus.EntryIsMissing;
				else if (SBBufferUtils.__Global.CompareMem(SBXMLSec.__Global.CalculateDigest(Data, Entry.DigestMethod), Entry.DigestValue))
					Entry.ValidationStatus = TSBOpenOfficeEntryValidationStatus.Valid;
				else
					Entry.ValidationStatus = TSBOpenOfficeEntryValidationStatus.InvalidDigest;
				if (Entry.ValidationStatus != TSBOpenOfficeEntryValidationStatus.Valid)
					Result = TSBOpenOfficeSignatureValidationStatus.InvalidReferenceDigest;
			}
			return Result;
		}

		/// <summary>Writes the (changed) Signature element back into the signatures entry.</summary>
		public void UpdateSignature()
		{
			if (!FCalculated)
				throw new EElOfficeSecurityError(733475, "Cannot validate (signature is not calculated)");
			FDocument.SaveSignatures();
		}
	}
}
