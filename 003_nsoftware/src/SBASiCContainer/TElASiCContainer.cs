using System;
using System.IO;
using System.Xml;
using SBArcZip;
using SBCMS;
using SBX509;
using SBCustomCertStorage;
using SBCRLStorage;
using SBOCSPStorage;
using SBTSPClient;

namespace SBASiCContainer
{
	/// <summary>
	/// The ASiC container (absent from the first commit; written from the calls of Core/SignedDocument.cs,
	/// Core/AsicSigner.cs, Core/ASiCVerifier.cs and Core/ASiCSignature.cs). A zip archive (ETSI EN 319 162): the first
	/// entry "mimetype" names the form (ASiC-S: one data file, its detached CAdES signature in META-INF/signature.p7s;
	/// ASiC-E: data files listed with their digests in META-INF/ASiCManifest*.xml, each manifest signed by a detached
	/// CAdES signature META-INF/signature*.p7s or timestamp token META-INF/timestamp*.tst). New signatures are made when the
	/// container is compressed: the signed content (the file, or the manifest) goes into a detached CMS message and
	/// OnExternalCAdESSign signs it (or, with no handler, the entry's certificate), or its digest is timestamped by the
	/// TSP client. XAdES signatures are META-INF/signatures*.xml (an asic:XAdESSignatures element holding ds:Signature
	/// elements whose detached references name the container entries), made through TElXMLSigner and TElXAdESSigner
	/// and checked through TElXMLVerifier and TElXAdESVerifier.
	/// </summary>
	public class TElASiCContainer : TElZipWriter
	{
		public const string MimeTypeS = "application/vnd.etsi.asic-s+zip";
		public const string MimeTypeE = "application/vnd.etsi.asic-e+zip";
		public const string ManifestNamespace = "http://uri.etsi.org/02918/v1.2.1#";
		public const string DSigNamespace = "http://www.w3.org/2000/09/xmldsig#";

		protected internal SBLists.ArrayList FSignatures = new SBLists.ArrayList();
		protected internal SBLists.ArrayList FManifests = new SBLists.ArrayList();
		protected internal TSBASiCSignatureForm FSignatureForm = TSBASiCSignatureForm.asfUnknown;
		protected internal bool FUseUTF8Filenames = true;
		protected internal bool FUpdateMode;
		protected internal bool FGenerateMetaInfEntry;
		protected internal int FASiCOptions;
		protected internal TSBASiCCAdESExternalSignEvent FOnExternalCAdESSign;
		protected internal TSBASiCXAdESExternalSignEvent FOnExternalXAdESSign;
		protected internal TSBASiCXAdESPrepareSignatureEvent FOnPrepareXAdESSignature;
		protected internal TSBASiCXAdESBeforeSignEvent FOnBeforeXAdESSign;
		protected internal TSBZipExtractionStartEvent FOnExtractionStart;
		protected internal TSBZipExtractionFinishedEvent FOnExtractionFinished;

		public TElASiCContainer(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner)
		{
		}

		public override void Destroy()
		{
			ClearSignatures();
			base.Destroy();
		}

		protected internal void ClearSignatures()
		{
			for (int i = 0; i < FSignatures.Count; i++)
				(FSignatures[i] as IDisposable).Dispose();
			FSignatures.Clear();
			FManifests.Clear();
		}

		public override void Close()
		{
			ClearSignatures();
			FSignatureForm = TSBASiCSignatureForm.asfUnknown;
			base.Close();
		}

		/// <summary>Starts an empty container; its form is set by SignatureForm before signing.</summary>
		public void CreateContainer()
		{
			CreateArchive();
			ClearSignatures();
		}

		public override void Open(string FileName, bool ReadOnly)
		{
			base.Open(FileName, ReadOnly);
			LoadContainer();
		}

		public override void Open(Stream Stream)
		{
			base.Open(Stream);
			LoadContainer();
		}

		/// <summary>The form from the mimetype entry (or, without one, from the presence of a manifest), then the signatures.</summary>
		protected internal void LoadContainer()
		{
			ClearSignatures();
			TElZipArchiveDirectoryEntry Mime = Directory.EntryWithPath("mimetype");
			TElZipArchiveDirectoryEntry MetaInf = Directory.EntryWithPath("META-INF");
			string MimeType = Mime == null ? "" : System.Text.Encoding.ASCII.GetString(GetEntryData(Mime)).Trim();
			if (MimeType == MimeTypeE)
				FSignatureForm = TSBASiCSignatureForm.asfExtended;
			else if (MimeType == MimeTypeS)
				FSignatureForm = TSBASiCSignatureForm.asfSimple;
			else
			{
				FSignatureForm = TSBASiCSignatureForm.asfSimple;
				for (int i = 0; MetaInf != null && i < MetaInf.EntriesCount; i++)
					if (MetaInf[i].FileName.StartsWith("ASiCManifest", StringComparison.OrdinalIgnoreCase))
						FSignatureForm = TSBASiCSignatureForm.asfExtended;
			}
			if (MetaInf == null)
				return;
			for (int i = 0; i < MetaInf.EntriesCount; i++)
			{
				TElZipArchiveDirectoryEntry E = MetaInf[i];
				string Name = E.FileName.ToLowerInvariant();
				if (Name.StartsWith("asicmanifest") && Name.EndsWith(".xml"))
					LoadManifest(E);
			}
			for (int i = 0; i < MetaInf.EntriesCount; i++)
			{
				TElZipArchiveDirectoryEntry E = MetaInf[i];
				string Name = E.FileName.ToLowerInvariant();
				if (Name.StartsWith("signature") && (Name.EndsWith(".p7s") || Name.EndsWith(".p7m")))
					LoadCAdESSignature(E);
				else if (Name.StartsWith("signature") && Name.EndsWith(".xml"))
					LoadXAdESSignature(E);
				else if (Name.StartsWith("timestamp") && Name.EndsWith(".tst"))
					LoadTimestamp(E);
			}
		}

		protected internal void LoadManifest(TElZipArchiveDirectoryEntry E)
		{
			TElASiCManifest M = new TElASiCManifest(this, TSBASiCSignatureType.astCAdES);
			M.FEntry = E;
			M.FContents = GetEntryData(E);
			XmlDocument Doc = new XmlDocument();
			Doc.PreserveWhitespace = true;
			using (MemoryStream S = new MemoryStream(M.FContents))
				Doc.Load(S);
			XmlNamespaceManager Ns = new XmlNamespaceManager(Doc.NameTable);
			Ns.AddNamespace("m", ManifestNamespace);
			Ns.AddNamespace("ds", DSigNamespace);
			XmlElement SigRef = Doc.SelectSingleNode("/m:ASiCManifest/m:SigReference", Ns) as XmlElement;
			M.FSigReference = SigRef == null ? "" : SigRef.GetAttribute("URI");
			foreach (XmlElement R in Doc.SelectNodes("/m:ASiCManifest/m:DataObjectReference", Ns))
			{
				TElASiCManifestReference Ref = new TElASiCManifestReference();
				Ref.FURI = Uri.UnescapeDataString(R.GetAttribute("URI"));
				Ref.FMimeType = R.GetAttribute("MimeType");
				Ref.FEntry = Directory.EntryWithPath(Ref.FURI);
				XmlElement Method = R.SelectSingleNode("ds:DigestMethod", Ns) as XmlElement;
				XmlElement Value = R.SelectSingleNode("ds:DigestValue", Ns) as XmlElement;
				Ref.FHashAlgorithm = Method == null ? SBConstants.__Global.SB_ALGORITHM_UNKNOWN : HashAlgorithmByURI(Method.GetAttribute("Algorithm"));
				Ref.FDigestValue = Value == null ? new byte[0] : Convert.FromBase64String(Value.InnerText.Trim());
				M.FReferences.Add(Ref);
			}
			if (M.FReferences.Count > 0)
				M.FHashAlgorithm = (M.FReferences[0] as TElASiCManifestReference).FHashAlgorithm;
			FManifests.Add(M);
		}

		/// <summary>The content a loaded signature or timestamp file covers: its manifest (ASiC-E) or the data file (ASiC-S).</summary>
		protected internal byte[] LoadSignedContent(TElASiCSignature Sig, TElZipArchiveDirectoryEntry E)
		{
			Sig.FEntry = E;
			Sig.FFileName = E.Path;
			Sig.FContents = GetEntryData(E);
			byte[] Content = null;
			if (FSignatureForm == TSBASiCSignatureForm.asfExtended)
			{
				for (int i = 0; i < FManifests.Count; i++)
				{
					TElASiCManifest M = FManifests[i] as TElASiCManifest;
					if (string.Equals(M.FSigReference, E.Path, StringComparison.Ordinal))
					{
						M.Signature = Sig;
						Content = M.FContents;
					}
				}
			}
			else
			{
				TElZipArchiveDirectoryEntry Data = ASiCSSignedEntry();
				if (Data != null)
					Content = GetEntryData(Data);
			}
			Sig.FSignedContent = Content;
			return Content;
		}

		protected internal void LoadTimestamp(TElZipArchiveDirectoryEntry E)
		{
			TElASiCTimestamp T = new TElASiCTimestamp();
			T.FContainer = this;
			LoadSignedContent(T, E);
			T.TSPInfo = new TElClientTSPInfo();
			T.TSPInfo.ParseCMS(T.FContents);
			FSignatures.Add(T);
		}

		protected internal void LoadCAdESSignature(TElZipArchiveDirectoryEntry E)
		{
			TElASiCCAdESSignature Sig = new TElASiCCAdESSignature(this);
			byte[] Content = LoadSignedContent(Sig, E);
			Sig.FCMSMessage.Open(new MemoryStream(Sig.FContents), Content == null ? null : new MemoryStream(Content), 0, 0);
			for (int i = 0; i < Sig.FCMSMessage.SignatureCount; i++)
			{
				TElASiCCAdESSignatureEntry Entry = new TElASiCCAdESSignatureEntry();
				Entry.FSignature = Sig.FCMSMessage[i];
				Entry.FSignatureIdx = i;
				Entry.FSigningCertificate = Entry.FSignature.FindSigningCertificate();
				Sig.FEntries.Add(Entry);
			}
			FSignatures.Add(Sig);
		}

		/// <summary>Each ds:Signature element of the signatures file is an entry, read through its XML/XAdES verifiers.</summary>
		protected internal void LoadXAdESSignature(TElZipArchiveDirectoryEntry E)
		{
			TElASiCXAdESSignature Sig = new TElASiCXAdESSignature(this);
			LoadSignedContent(Sig, E);
			Sig.FXMLDocument = new SBXMLCore.TElXMLDOMDocument();
			Sig.FXMLDocument.LoadFromStream(new MemoryStream(Sig.FContents));
			for (SBXMLCore.TElXMLDOMNode N = Sig.FXMLDocument.DocumentElement.FirstChild; N != null; N = N.NextSibling)
				if (N is SBXMLCore.TElXMLDOMElement && ((SBXMLCore.TElXMLDOMElement)N).LocalName == "Signature")
				{
					TElASiCXAdESSignatureEntry Entry = new TElASiCXAdESSignatureEntry(this);
					Entry.Load((SBXMLCore.TElXMLDOMElement)N);
					Sig.FEntries.Add(Entry);
				}
			FSignatures.Add(Sig);
		}

		/// <summary>The uncompressed data of an entry: as added (buffer, stream, file) or read from the opened archive.</summary>
		public byte[] GetEntryData(TElZipArchiveDirectoryEntry E)
		{
			if (E.InputData != null)
				return E.InputData;
			if (E.InputStream != null)
			{
				if (E.InputStream.CanSeek)
					E.InputStream.Position = 0;
				MemoryStream M = new MemoryStream();
				E.InputStream.CopyTo(M);
				if (E.InputStream.CanSeek)
					E.InputStream.Position = 0;
				return M.ToArray();
			}
			if (!string.IsNullOrEmpty(E.InputPath))
				return File.ReadAllBytes(E.InputPath);
			if (!E.FAlreadyCompressed || FWorkStream == null)
				return new byte[0];
			FWorkStream.Seek((long)E.LocalHeaderOffset, SeekOrigin.Begin);
			SBZipEntities.TElZipLocalFileHeader Header = new SBZipEntities.TElZipLocalFileHeader();
			try
			{
				if (!FZipProcessor.ProcessLocalHeader(FWorkStream, ref Header))
					throw new SBZipUtils.EElZipFatalError(124934, "Invalid local file header");
				FWorkStream.Seek((long)Header.FDataOffset, SeekOrigin.Begin);
			}
			finally
			{
				Header.Dispose();
			}
			byte[] Packed = new byte[E.CompressedSize];
			int Got = 0;
			while (Got < Packed.Length)
			{
				int R = FWorkStream.Read(Packed, Got, Packed.Length - Got);
				if (R <= 0)
					throw new SBZipUtils.EElZipFatalError(124934, "Unexpected end of archive");
				Got += R;
			}
			if (E.CompressionMethod == 0)
				return Packed;
			if (E.CompressionMethod != 8)
				throw new EElASiCError(SB_ASIC_ERROR_UNSUPPORTED, "Unsupported compression method");
			using (MemoryStream Output = new MemoryStream())
			{
				using (System.IO.Compression.DeflateStream D = new System.IO.Compression.DeflateStream(new MemoryStream(Packed), System.IO.Compression.CompressionMode.Decompress))
					D.CopyTo(Output);
				return Output.ToArray();
			}
		}

		/// <summary>The signed data file of an ASiC-S container: the one entry outside META-INF other than mimetype.</summary>
		public TElZipArchiveDirectoryEntry ASiCSSignedEntry()
		{
			for (int i = 0; i < Directory.EntriesCount; i++)
			{
				TElZipArchiveDirectoryEntry E = Directory[i];
				if (!E.IsDirectory && E.FileName != "mimetype")
					return E;
			}
			return null;
		}

		public TElZipArchiveDirectoryEntry Add(string FileName)
		{
			return Add(null, FileName);
		}

		public TElZipArchiveDirectoryEntry Add(Stream Stream, string Name)
		{
			return Add(null, Stream, Name);
		}

		public TElZipArchiveDirectoryEntry Add(byte[] Buffer, int StartIndex, int Count, string Name)
		{
			return Add(null, Buffer, StartIndex, Count, Name);
		}

		/// <summary>Writes the entry to its extraction stream or path, or below Folder under its own path.</summary>
		public void Extract(TElZipArchiveDirectoryEntry Entry, string Folder)
		{
			bool DoExtract = true;
			if (FOnExtractionStart != null)
				FOnExtractionStart(this, Entry, ref DoExtract);
			if (!DoExtract)
				return;
			if (Entry.IsDirectory)
			{
				if (Entry.ExtractionStream == null && !string.IsNullOrEmpty(Folder))
					System.IO.Directory.CreateDirectory(Path.Combine(Folder, Entry.Path));
			}
			else
			{
				byte[] Data = GetEntryData(Entry);
				if (Entry.ExtractionStream != null)
					Entry.ExtractionStream.Write(Data, 0, Data.Length);
				else
				{
					string Target = !string.IsNullOrEmpty(Entry.ExtractionPath) ? Entry.ExtractionPath : Path.Combine(Folder ?? "", Entry.Path);
					string Dir = Path.GetDirectoryName(Target);
					if (!string.IsNullOrEmpty(Dir))
						System.IO.Directory.CreateDirectory(Dir);
					File.WriteAllBytes(Target, Data);
				}
			}
			if (FOnExtractionFinished != null)
				FOnExtractionFinished(this, Entry);
		}

		public TElASiCCAdESSignature AddCAdESSignature()
		{
			if (FSignatureForm == TSBASiCSignatureForm.asfSimple && FSignatures.Count > 0)
				throw new EElASiCError(SB_ASIC_ERROR_INVALID_FORM, "An ASiC-S container holds one signature only");
			TElASiCCAdESSignature Sig = new TElASiCCAdESSignature(this);
			Sig.FNew = true;
			FSignatures.Add(Sig);
			return Sig;
		}

		/// <summary>A signatures file with one entry, signed when the container is written; references are added to the entry (ASiC-S: the data file when none is).</summary>
		public TElASiCXAdESSignature AddXAdESSignature(TElX509Certificate Certificate, TElCustomCertStorage Chain, int SignatureMethod, int HashAlgorithm)
		{
			if (FSignatureForm == TSBASiCSignatureForm.asfSimple && FSignatures.Count > 0)
				throw new EElASiCError(SB_ASIC_ERROR_INVALID_FORM, "An ASiC-S container holds one signature only");
			TElASiCXAdESSignature Sig = new TElASiCXAdESSignature(this);
			TElASiCXAdESSignatureEntry Entry = new TElASiCXAdESSignatureEntry(this);
			Entry.FSigningCertificate = Certificate;
			Entry.FSignatureMethod = (short)SignatureMethod;
			Entry.FHashAlgorithm = HashAlgorithm;
			Sig.FEntries.Add(Entry);
			Sig.FNew = true;
			FSignatures.Add(Sig);
			return Sig;
		}

		/// <summary>A timestamp token (META-INF/timestamp*.tst) over the data file or its manifest, requested from Client when the container is written.</summary>
		public TElASiCTimestamp AddTimestamp(TElCustomTSPClient Client)
		{
			if (FSignatureForm == TSBASiCSignatureForm.asfSimple && FSignatures.Count > 0)
				throw new EElASiCError(SB_ASIC_ERROR_INVALID_FORM, "An ASiC-S container holds one signature only");
			TElASiCTimestamp T = new TElASiCTimestamp(Client);
			T.FContainer = this;
			T.FNew = true;
			FSignatures.Add(T);
			return T;
		}

		public TElASiCManifest AddManifest()
		{
			return AddManifest(TSBASiCSignatureType.astTimestamp);
		}

		public TElASiCManifest AddManifest(TSBASiCSignatureType SignatureType)
		{
			TElASiCManifest M = new TElASiCManifest(this, SignatureType);
			M.FNew = true;
			FManifests.Add(M);
			return M;
		}

		public void DeleteManifest(TElASiCManifest Manifest, bool DeleteReferencedFiles)
		{
			if (Manifest == null)
				return;
			if (DeleteReferencedFiles)
				for (int i = 0; i < Manifest.ReferenceCount; i++)
					if (Manifest[i].Entry != null)
						Remove(Manifest[i].Entry.Path);
			if (Manifest.FEntry != null)
				Remove(Manifest.FEntry.Path);
			if (Manifest.FSignature != null)
				Manifest.FSignature.FManifest = null;
			FManifests.Remove(Manifest);
		}

		public void DeleteSignature(TElASiCSignature Signature)
		{
			if (Signature.FEntry != null)
				Remove(Signature.FEntry.Path);
			if (Signature.FManifest != null)
				DeleteManifest(Signature.FManifest, false);
			FSignatures.Remove(Signature);
			Signature.Dispose();
		}

		public void DeleteAllSignatures()
		{
			while (FSignatures.Count > 0)
				DeleteSignature(FSignatures[FSignatures.Count - 1] as TElASiCSignature);
		}

		/// <summary>
		/// Checks each CMS signature over its content, and for ASiC-E the manifest's digests against the files; sets each
		/// entry's Validity and returns the weakest.
		/// </summary>
		public TSBASiCSignatureValidity Validate(TElASiCCAdESSignature Signature)
		{
			bool HashesValid = true;
			if (Signature.FManifest != null)
				HashesValid = Signature.FManifest.CheckDigests();
			else if (FSignatureForm == TSBASiCSignatureForm.asfExtended)
				HashesValid = false;
			TSBASiCSignatureValidity Result = TSBASiCSignatureValidity.asvValidSignatureAndHash;
			if (Signature.SignatureEntryCount == 0)
				Result = TSBASiCSignatureValidity.asvUnknown;
			for (int i = 0; i < Signature.SignatureEntryCount; i++)
			{
				TElASiCCAdESSignatureEntry Entry = Signature[i];
				SBPKICommon.TSBCMSSignatureValidity V = Entry.Signature.Validate();
				if (V != SBPKICommon.TSBCMSSignatureValidity.csvValid)
					Entry.FValidity = TSBASiCSignatureValidity.asvInvalidSignature;
				else
					Entry.FValidity = HashesValid ? TSBASiCSignatureValidity.asvValidSignatureAndHash : TSBASiCSignatureValidity.asvInvalidHash;
				if (Entry.FValidity < Result)
					Result = Entry.FValidity;
			}
			return Result;
		}

		/// <summary>Each loaded entry's signature value (TElXMLVerifier.ValidateSignature), then its references; returns the weakest.</summary>
		public TSBASiCSignatureValidity Validate(TElASiCXAdESSignature Signature)
		{
			TSBASiCSignatureValidity Result = Signature.SignatureEntryCount == 0 ? TSBASiCSignatureValidity.asvUnknown : TSBASiCSignatureValidity.asvValidSignatureAndHash;
			for (int i = 0; i < Signature.SignatureEntryCount; i++)
			{
				TElASiCXAdESSignatureEntry Entry = Signature[i];
				Entry.FValidity = Entry.FVerifier == null ? TSBASiCSignatureValidity.asvUnknown : Entry.CheckReferences(Entry.FVerifier.ValidateSignature());
				if (Entry.FValidity < Result)
					Result = Entry.FValidity;
			}
			return Result;
		}

		/// <summary>The token's CMS signature, then its message imprint against the covered content (and, for ASiC-E, the manifest's digests).</summary>
		public TSBASiCSignatureValidity Validate(TElASiCTimestamp Signature)
		{
			TElSignedCMSMessage Token = new TElSignedCMSMessage();
			try
			{
				Token.Open(new MemoryStream(Signature.FContents), null, 0, 0);
				if (Token.SignatureCount == 0 || Token[0].Validate() != SBPKICommon.TSBCMSSignatureValidity.csvValid)
					return TSBASiCSignatureValidity.asvInvalidSignature;
			}
			catch (Exception)
			{
				return TSBASiCSignatureValidity.asvInvalidSignature;
			}
			finally
			{
				Token.Dispose();
			}
			TElClientTSPInfo Info = Signature.TSPInfo;
			if (Signature.FSignedContent == null || Info == null
				|| !SBBufferUtils.__Global.CompareMem(Digest(Info.HashAlgorithm, Signature.FSignedContent), Info.HashedData))
				return TSBASiCSignatureValidity.asvInvalidHash;
			if (Signature.FManifest != null ? !Signature.FManifest.CheckDigests() : FSignatureForm == TSBASiCSignatureForm.asfExtended)
				return TSBASiCSignatureValidity.asvInvalidHash;
			return TSBASiCSignatureValidity.asvValidSignatureAndHash;
		}

		public new void Compress()
		{
			PrepareEntries();
			base.Compress();
		}

		public new void Compress(string FileName)
		{
			PrepareEntries();
			base.Compress(FileName);
		}

		public new void Compress(Stream Output)
		{
			PrepareEntries();
			base.Compress(Output);
		}

		/// <summary>The mimetype entry, then the new manifests and signatures (each signed here), before the zip is written.</summary>
		protected internal void PrepareEntries()
		{
			if (FSignatureForm == TSBASiCSignatureForm.asfUnknown)
				FSignatureForm = TSBASiCSignatureForm.asfSimple;
			if (Directory.EntryWithPath("mimetype") == null)
			{
				byte[] Mime = System.Text.Encoding.ASCII.GetBytes(FSignatureForm == TSBASiCSignatureForm.asfExtended ? MimeTypeE : MimeTypeS);
				TElZipArchiveDirectoryEntry E;
				if (FWorkStream == null)
				{
					// mimetype is stored, not deflated: a new container takes it from a one-entry archive written with
					// compression off, whose entry the writer then copies as it is.
					MemoryStream Seed = new MemoryStream();
					using (TElZipWriter W = new TElZipWriter())
					{
						W.CreateArchive();
						W.CompressionLevel = 0;
						W.Add(null, Mime, 0, Mime.Length, "mimetype");
						W.Compress(Seed);
					}
					FWorkStream = Seed;
					FOwnStream = true;
					LoadArchive();
					E = Directory.EntryWithPath("mimetype");
				}
				else
					E = Add(null, Mime, 0, Mime.Length, "mimetype");
				// mimetype is the first entry of the archive.
				Directory.FEntries.Remove(E);
				Directory.FEntries.Insert(0, E);
			}
			for (int i = 0; i < FSignatures.Count; i++)
			{
				TElASiCSignature Sig = FSignatures[i] as TElASiCSignature;
				if (!Sig.FNew)
					continue;
				bool IsTimestamp = Sig is TElASiCTimestamp;
				byte[] Content;
				string SigName;
				if (Sig is TElASiCXAdESSignature)
				{
					SigName = FreeName("META-INF/signatures", ".xml");
					Content = null;
				}
				else if (FSignatureForm == TSBASiCSignatureForm.asfExtended)
				{
					if (Sig.FManifest == null)
						throw new EElASiCError(SB_ASIC_ERROR_INVALID_FORM, "An ASiC-E signature needs a manifest");
					SigName = IsTimestamp ? FreeName("META-INF/timestamp", ".tst") : FreeName("META-INF/signature", ((FASiCOptions & 1) != 0) ? ".p7m" : ".p7s");
					Sig.FManifest.FSigReference = SigName;
					Content = Sig.FManifest.Save(FreeName("META-INF/ASiCManifest", ".xml"), IsTimestamp ? "application/vnd.etsi.timestamp-token" : "application/x-pkcs7-signature");
				}
				else
				{
					TElZipArchiveDirectoryEntry Data = ASiCSSignedEntry();
					if (Data == null)
						throw new EElASiCError(SB_ASIC_ERROR_INVALID_FORM, "No file to sign");
					Content = GetEntryData(Data);
					SigName = IsTimestamp ? FreeName("META-INF/timestamp", ".tst") : FreeName("META-INF/signature", ".p7s");
				}
				Sig.FSignedContent = Content;
				if (IsTimestamp)
					Stamp(Sig as TElASiCTimestamp, Content);
				else if (Sig is TElASiCXAdESSignature)
					(Sig as TElASiCXAdESSignature).Sign();
				else
					(Sig as TElASiCCAdESSignature).Sign(Content);
				Sig.FFileName = SigName;
				Sig.FEntry = AddFile(SigName, Sig.FContents);
				Sig.FNew = false;
			}
		}

		/// <summary>Requests a token over the digest of Content (the client's hash algorithm) and keeps it with its parsed info.</summary>
		protected internal void Stamp(TElASiCTimestamp T, byte[] Content)
		{
			int ServerResult = 0, FailureInfo = 0;
			byte[] Reply = null;
			int Result = T.FTSPClient.Timestamp(Digest(T.FTSPClient.HashAlgorithm, Content), ref ServerResult, ref FailureInfo, ref Reply);
			if (Result != 0 || Reply == null || Reply.Length == 0)
				throw new EElASiCError(SB_ASIC_ERROR_TIMESTAMP, "Failed to timestamp the container (error " + Result + ")");
			T.FContents = Reply;
			T.FTSPInfo = new TElClientTSPInfo();
			T.FTSPInfo.ParseCMS(Reply);
		}

		/// <summary>"META-INF/signature.p7s", or the first of "META-INF/signature001.p7s", ... that is free.</summary>
		protected internal string FreeName(string Prefix, string Ext)
		{
			string Name = Prefix + Ext;
			for (int n = 1; Directory.EntryWithPath(Name) != null; n++)
				Name = Prefix + n.ToString("000") + Ext;
			return Name;
		}

		protected internal TElZipArchiveDirectoryEntry AddFile(string Path, byte[] Data)
		{
			int Slash = Path.LastIndexOf('/');
			TElZipArchiveDirectoryEntry Dir = Slash < 0 ? Directory : MakeDir(Path.Substring(0, Slash));
			return Add(Dir, Data, 0, Data.Length, Path.Substring(Slash + 1));
		}

		public static int HashAlgorithmByURI(string URI)
		{
			switch (URI)
			{
				case "http://www.w3.org/2000/09/xmldsig#sha1": return SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
				case "http://www.w3.org/2001/04/xmldsig-more#sha224": return SBConstants.__Global.SB_ALGORITHM_DGST_SHA224;
				case "http://www.w3.org/2001/04/xmlenc#sha256": return SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
				case "http://www.w3.org/2001/04/xmldsig-more#sha384": return SBConstants.__Global.SB_ALGORITHM_DGST_SHA384;
				case "http://www.w3.org/2001/04/xmlenc#sha512": return SBConstants.__Global.SB_ALGORITHM_DGST_SHA512;
				default: return SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
			}
		}

		public static string HashAlgorithmURI(int Alg)
		{
			if (Alg == SBConstants.__Global.SB_ALGORITHM_DGST_SHA1) return "http://www.w3.org/2000/09/xmldsig#sha1";
			if (Alg == SBConstants.__Global.SB_ALGORITHM_DGST_SHA224) return "http://www.w3.org/2001/04/xmldsig-more#sha224";
			if (Alg == SBConstants.__Global.SB_ALGORITHM_DGST_SHA384) return "http://www.w3.org/2001/04/xmldsig-more#sha384";
			if (Alg == SBConstants.__Global.SB_ALGORITHM_DGST_SHA512) return "http://www.w3.org/2001/04/xmlenc#sha512";
			return "http://www.w3.org/2001/04/xmlenc#sha256";
		}

		public static byte[] Digest(int Alg, byte[] Data)
		{
			SBHashFunction.TElHashFunction H = new SBHashFunction.TElHashFunction(Alg == SBConstants.__Global.SB_ALGORITHM_UNKNOWN ? SBConstants.__Global.SB_ALGORITHM_DGST_SHA256 : Alg);
			try
			{
				H.Update(Data, 0, Data.Length);
				return H.Finish();
			}
			finally
			{
				H.Dispose();
			}
		}

		public const int SB_ASIC_ERROR_UNSUPPORTED = 1048582;
		public const int SB_ASIC_ERROR_INVALID_FORM = 1048578;
		public const int SB_ASIC_ERROR_TIMESTAMP = 28311555;

		public TSBASiCSignatureForm SignatureForm { get { return FSignatureForm; } set { FSignatureForm = value; } }
		public int ASiCSignatureCount { get { return FSignatures.Count; } }
		public TElASiCSignature get_ASiCSignatures(int Index) { return FSignatures[Index] as TElASiCSignature; }
		public int ManifestCount { get { return FManifests.Count; } }
		public TElASiCManifest get_Manifests(int Index) { return FManifests[Index] as TElASiCManifest; }
		public bool UseUTF8Filenames { get { return FUseUTF8Filenames; } set { FUseUTF8Filenames = value; } }
		/// <summary>Held: the zip writer keeps the entries of an opened container and writes them as they are.</summary>
		public bool UpdateMode { get { return FUpdateMode; } set { FUpdateMode = value; } }
		/// <summary>Held: the META-INF/manifest.xml of the OpenDocument form is not written.</summary>
		public bool GenerateMetaInfEntry { get { return FGenerateMetaInfEntry; } set { FGenerateMetaInfEntry = value; } }
		/// <summary>Bit 1: ".p7m" for ASiC-E CAdES signature files; bit 2 (IRI-encoded references) is held.</summary>
		public int ASiCOptions { get { return FASiCOptions; } set { FASiCOptions = value; } }
		public event TSBASiCCAdESExternalSignEvent OnExternalCAdESSign { add { FOnExternalCAdESSign += value; } remove { FOnExternalCAdESSign -= value; } }
		public event TSBASiCXAdESExternalSignEvent OnExternalXAdESSign { add { FOnExternalXAdESSign += value; } remove { FOnExternalXAdESSign -= value; } }
		public event TSBASiCXAdESPrepareSignatureEvent OnPrepareXAdESSignature { add { FOnPrepareXAdESSignature += value; } remove { FOnPrepareXAdESSignature -= value; } }
		public event TSBASiCXAdESBeforeSignEvent OnBeforeXAdESSign { add { FOnBeforeXAdESSign += value; } remove { FOnBeforeXAdESSign -= value; } }
		public event TSBZipExtractionStartEvent OnExtractionStart { add { FOnExtractionStart += value; } remove { FOnExtractionStart -= value; } }
		public event TSBZipExtractionFinishedEvent OnExtractionFinished { add { FOnExtractionFinished += value; } remove { FOnExtractionFinished -= value; } }
	}

	public class EElASiCError : SBBaseClasses.ESecureBlackboxError
	{
		public EElASiCError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
	}

	/// <summary>A signature file of the container (written from its callers).</summary>
	public class TElASiCSignature : SBBaseClasses.TSBDisposableBase
	{
		protected internal TSBASiCSignatureType FSignatureType;
		protected internal TElASiCContainer FContainer;
		protected internal TElZipArchiveDirectoryEntry FEntry;
		protected internal string FFileName = "";
		protected internal byte[] FContents = new byte[0];
		protected internal TElASiCManifest FManifest;
		protected internal bool FNew;
		/// <summary>The content the signature file covers (the data file or the manifest).</summary>
		protected internal byte[] FSignedContent;

		public TElASiCSignature() { }

		public virtual void ExtractAllValidationElements(TElCustomCertStorage Storage, TElMemoryCRLStorage Crls, TElOCSPResponseStorage Ocsps) { }

		public TSBASiCSignatureType SignatureType { get { return FSignatureType; } }
		/// <summary>The signature file's bytes.</summary>
		public byte[] Contents { get { return FContents; } }
		public string FileName { get { return FFileName; } }
		public TElASiCManifest Manifest { get { return FManifest; } }
	}

	/// <summary>A CAdES signature file: one detached CMS SignedData whose signers are the entries.</summary>
	public class TElASiCCAdESSignature : TElASiCSignature
	{
		protected internal TElSignedCMSMessage FCMSMessage = new TElSignedCMSMessage();
		protected internal SBLists.ArrayList FEntries = new SBLists.ArrayList();

		public TElASiCCAdESSignature(TElASiCContainer Container)
		{
			FContainer = Container;
			FSignatureType = TSBASiCSignatureType.astCAdES;
		}

		public override void Destroy()
		{
			for (int i = 0; i < FEntries.Count; i++)
				(FEntries[i] as IDisposable).Dispose();
			FEntries.Clear();
			FCMSMessage.Dispose();
			base.Destroy();
		}

		/// <summary>A signer to be made when the container is written; returns its index in CMSMessage.</summary>
		public int AddSignatureEntry(TElX509Certificate Certificate, TElCustomCertStorage Chain)
		{
			int Index = FCMSMessage.AddSignature();
			TElASiCCAdESSignatureEntry Entry = new TElASiCCAdESSignatureEntry();
			Entry.FSigningCertificate = Certificate;
			Entry.FSigningCertificateChain = Chain;
			Entry.FSignature = FCMSMessage[Index];
			Entry.FSignatureIdx = Index;
			FEntries.Add(Entry);
			FNew = true;
			return Index;
		}

		/// <summary>
		/// Puts Content into a new detached message, moves the pending signers there (with their digest algorithm) and
		/// signs each: through OnExternalCAdESSign when set, else with the entry's certificate.
		/// </summary>
		protected internal void Sign(byte[] Content)
		{
			TElSignedCMSMessage Msg = new TElSignedCMSMessage();
			Msg.CreateNew(Content, 0, Content.Length);
			Msg.Detached = true;
			for (int i = 0; i < FEntries.Count; i++)
			{
				TElASiCCAdESSignatureEntry Entry = FEntries[i] as TElASiCCAdESSignatureEntry;
				int Index = Msg.AddSignature();
				TElCMSSignature S = Msg[Index];
				S.DigestAlgorithm = Entry.FSignature.DigestAlgorithm;
				Entry.FSignature = S;
				Entry.FSignatureIdx = Index;
				if (FContainer.FOnExternalCAdESSign != null)
					FContainer.FOnExternalCAdESSign(FContainer, S, Entry.FSigningCertificate, Entry.FSigningCertificateChain);
				else
					S.Sign(Entry.FSigningCertificate, Entry.FSigningCertificateChain);
			}
			FCMSMessage.Dispose();
			FCMSMessage = Msg;
			SaveContents();
		}

		protected internal void SaveContents()
		{
			MemoryStream S = new MemoryStream();
			FCMSMessage.Save(S);
			FContents = S.ToArray();
		}

		/// <summary>Writes the changed CMS message (e.g. with a new timestamp) back into its container entry.</summary>
		public void UpdateSignature()
		{
			SaveContents();
			if (FEntry != null)
			{
				FEntry.InputData = FContents;
				FEntry.FileSize = (ulong)FContents.Length;
				FEntry.FAlreadyCompressed = false;
			}
		}

		public TElSignedCMSMessage CMSMessage { get { return FCMSMessage; } }
		public int SignatureEntryCount { get { return FEntries.Count; } }
		public TElASiCCAdESSignatureEntry this[int Index] { get { return FEntries[Index] as TElASiCCAdESSignatureEntry; } }
	}

	/// <summary>A XAdES signatures file (META-INF/signatures*.xml): an asic:XAdESSignatures element whose ds:Signature elements are the entries.</summary>
	public class TElASiCXAdESSignature : TElASiCSignature
	{
		protected internal SBLists.ArrayList FEntries = new SBLists.ArrayList();
		protected internal SBXMLCore.TElXMLDOMDocument FXMLDocument;

		public TElASiCXAdESSignature(TElASiCContainer Container)
		{
			FContainer = Container;
			FSignatureType = TSBASiCSignatureType.astXAdES;
		}

		public override void Destroy()
		{
			for (int i = 0; i < FEntries.Count; i++)
				(FEntries[i] as IDisposable).Dispose();
			FEntries.Clear();
			base.Destroy();
		}

		/// <summary>A new XAdESSignatures document; each entry's signature is made into it and the document becomes the file's bytes.</summary>
		protected internal void Sign()
		{
			FXMLDocument = new SBXMLCore.TElXMLDOMDocument();
			SBXMLCore.TElXMLDOMElement Root = FXMLDocument.CreateElementNS(TElASiCContainer.ManifestNamespace, "asic:XAdESSignatures");
			FXMLDocument.AppendChild(Root);
			for (int i = 0; i < FEntries.Count; i++)
				this[i].Sign(Root);
			UpdateSignature();
		}

		/// <summary>Writes the (changed) XML document back as the file's bytes and into its container entry.</summary>
		public void UpdateSignature()
		{
			MemoryStream S = new MemoryStream();
			FXMLDocument.SaveToStream(S);
			FContents = S.ToArray();
			if (FEntry != null)
			{
				FEntry.InputData = FContents;
				FEntry.FileSize = (ulong)FContents.Length;
				FEntry.FAlreadyCompressed = false;
			}
		}

		public int SignatureEntryCount { get { return FEntries.Count; } }
		public TElASiCXAdESSignatureEntry this[int Index] { get { return FEntries[Index] as TElASiCXAdESSignatureEntry; } }
		public SBXMLCore.TElXMLDOMDocument XMLDocument { get { return FXMLDocument; } }
	}

	/// <summary>
	/// One XAdES signature of a signatures file: its detached references to container entries (URI: the entry path, digest
	/// of the entry bytes), made with TElXMLSigner/TElXAdESSigner (certificate in KeyInfo) or read with
	/// TElXMLVerifier/TElXAdESVerifier.
	/// </summary>
	public class TElASiCXAdESSignatureEntry : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElASiCContainer FContainer;
		protected internal SBXMLSig.TElXMLVerifier FVerifier;
		protected internal SBXMLAdESIntf.TElXAdESProcessor FXAdESProcessor;
		protected internal TElX509Certificate FSigningCertificate;
		protected internal short FSignatureMethod;
		protected internal int FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
		protected internal TSBASiCSignatureValidity FValidity = TSBASiCSignatureValidity.asvUnknown;
		protected internal SBLists.ArrayList FReferences = new SBLists.ArrayList();

		public TElASiCXAdESSignatureEntry(TElASiCContainer Container) { FContainer = Container; }

		public SBXMLSig.TElXMLVerifier Verifier { get { return FVerifier; } }
		public SBXMLAdESIntf.TElXAdESProcessor XAdESProcessor { get { return FXAdESProcessor; } }
		public TElX509Certificate SigningCertificate { get { return FSigningCertificate; } }
		public int HashAlgorithm { get { return FHashAlgorithm; } }
		public TSBASiCSignatureValidity Validity { get { return FValidity; } }
		public int ReferenceCount { get { return FReferences.Count; } }
		public TElASiCManifestReference this[int Index] { get { return FReferences[Index] as TElASiCManifestReference; } }

		public void AddReference(TElZipArchiveDirectoryEntry Entry, string MimeType = "")
		{
			TElASiCManifestReference Ref = new TElASiCManifestReference();
			Ref.FEntry = Entry;
			Ref.FURI = Entry.Path;
			Ref.FMimeType = MimeType;
			Ref.FHashAlgorithm = FHashAlgorithm;
			FReferences.Add(Ref);
		}

		/// <summary>
		/// The references (an ASiC-S signature without one covers the data file), the container's OnPrepareXAdESSignature
		/// (the XAdES signer's properties are generated after it when it did not), GenerateSignature, OnBeforeXAdESSign,
		/// then the signature saved under Root; with OnExternalXAdESSign set, the handler generates and saves it instead.
		/// </summary>
		protected internal void Sign(SBXMLCore.TElXMLDOMElement Root)
		{
			TElASiCContainer C = FContainer;
			if (FReferences.Count == 0 && C.FSignatureForm != TSBASiCSignatureForm.asfExtended && C.ASiCSSignedEntry() != null)
				AddReference(C.ASiCSSignedEntry());
			SBXMLSig.TElXMLSigner Signer = new SBXMLSig.TElXMLSigner(null);
			SBXMLAdESIntf.TElXAdESSigner XAdES = new SBXMLAdESIntf.TElXAdESSigner(null);
			Signer.XAdESProcessor = XAdES;
			FXAdESProcessor = XAdES;
			Signer.CanonicalizationMethod = 1;
			Signer.SignatureMethod = FSignatureMethod;
			Signer.IncludeKey = true;
			SBXMLSec.TElXMLKeyInfoX509Data KI = new SBXMLSec.TElXMLKeyInfoX509Data(false);
			KI.Certificate = FSigningCertificate;
			KI.IncludeDataParams = SBXMLSec.__Global.xkidX509Certificate;
			Signer.KeyData = KI;
			short Method = SBXMLSec.__Global.HashAlgorithmToDigestMethod(FHashAlgorithm);
			for (int i = 0; i < FReferences.Count; i++)
			{
				TElASiCManifestReference Ref = this[i];
				SBXMLSec.TElXMLReference R = new SBXMLSec.TElXMLReference();
				R.URI = Uri.EscapeUriString(Ref.FURI);
				R.DigestMethod = Method;
				R.DigestValue = Ref.FDigestValue = SBXMLSec.__Global.CalculateDigest(C.GetEntryData(Ref.FEntry), Method);
				Signer.References.Add(R);
			}
			if (C.FOnPrepareXAdESSignature != null)
				C.FOnPrepareXAdESSignature(C, Signer, XAdES);
			if (XAdES.QualifyingProperties == null)
				XAdES.Generate();
			if (C.FOnExternalXAdESSign == null)
				Signer.GenerateSignature();
			if (C.FOnBeforeXAdESSign != null)
				C.FOnBeforeXAdESSign(C, Signer, XAdES);
			SBXMLCore.TElXMLDOMNode Node = Root;
			if (C.FOnExternalXAdESSign != null)
				C.FOnExternalXAdESSign(C, Signer, XAdES, Root);
			else
				Signer.Save(ref Node);
		}

		/// <summary>Reads a ds:Signature element: the verifiers, the references to container entries and the first KeyInfo certificate.</summary>
		protected internal void Load(SBXMLCore.TElXMLDOMElement Element)
		{
			FVerifier = new SBXMLSig.TElXMLVerifier(null);
			SBXMLAdESIntf.TElXAdESVerifier XAdES = new SBXMLAdESIntf.TElXAdESVerifier(null);
			FVerifier.XAdESProcessor = XAdES;
			FXAdESProcessor = XAdES;
			FVerifier.Load(Element);
			for (int i = 0; i < FVerifier.References.Count; i++)
			{
				SBXMLSec.TElXMLReference R = FVerifier.References[i];
				if (string.IsNullOrEmpty(R.URI) || R.URI.StartsWith("#"))
					continue;
				TElASiCManifestReference Ref = new TElASiCManifestReference();
				Ref.FURI = Uri.UnescapeDataString(R.URI);
				Ref.FEntry = FContainer.Directory.EntryWithPath(Ref.FURI);
				Ref.FHashAlgorithm = FHashAlgorithm = SBXMLSec.__Global.DigestMethodToHashAlgorithm(R.DigestMethod);
				Ref.FDigestValue = R.DigestValue;
				FReferences.Add(Ref);
			}
			TElMemoryCertStorage Certs = new TElMemoryCertStorage();
			FVerifier.Signature.KeyInfo.ExtractAllCertificates(Certs);
			if (Certs.Count > 0)
				FSigningCertificate = Certs[0];
		}

		/// <summary>The steps after the signature value check: the same-document references (the signed properties), then each entry's digest.</summary>
		protected internal TSBASiCSignatureValidity CheckReferences(bool SignatureValid)
		{
			if (!SignatureValid)
				return TSBASiCSignatureValidity.asvInvalidSignature;
			for (int i = 0; i < FVerifier.References.Count; i++)
			{
				SBXMLSec.TElXMLReference R = FVerifier.References[i];
				if ((string.IsNullOrEmpty(R.URI) || R.URI.StartsWith("#")) && !FVerifier.ValidateReference(R))
					return TSBASiCSignatureValidity.asvInvalidHash;
			}
			for (int i = 0; i < FReferences.Count; i++)
				if (this[i].FEntry == null || !SBBufferUtils.__Global.CompareMem(TElASiCContainer.Digest(this[i].FHashAlgorithm, FContainer.GetEntryData(this[i].FEntry)), this[i].FDigestValue))
					return TSBASiCSignatureValidity.asvInvalidHash;
			return TSBASiCSignatureValidity.asvValidSignatureAndHash;
		}
	}

	/// <summary>A data object reference of a manifest: the file, its MIME type and digest.</summary>
	public class TElASiCManifestReference
	{
		protected internal TElZipArchiveDirectoryEntry FEntry;
		protected internal string FURI = "";
		protected internal string FMimeType = "";
		protected internal int FHashAlgorithm;
		protected internal byte[] FDigestValue = new byte[0];

		public TElZipArchiveDirectoryEntry Entry { get { return FEntry; } }
		public string URI { get { return FURI; } }
		public string MimeType { get { return FMimeType; } }
		public int HashAlgorithm { get { return FHashAlgorithm; } }
		public byte[] DigestValue { get { return FDigestValue; } }
	}

	/// <summary>An ASiC-E manifest (ASiCManifest XML): the signature it belongs to and the data objects it covers.</summary>
	public class TElASiCManifest
	{
		protected internal TElASiCContainer FContainer;
		protected internal TSBASiCSignatureType FSignatureType;
		protected internal TElZipArchiveDirectoryEntry FEntry;
		protected internal TElASiCSignature FSignature;
		protected internal string FSigReference = "";
		protected internal byte[] FContents = new byte[0];
		protected internal int FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
		protected internal SBLists.ArrayList FReferences = new SBLists.ArrayList();
		protected internal bool FNew;

		public TElASiCManifest(TElASiCContainer Container, TSBASiCSignatureType SignatureType)
		{
			FContainer = Container;
			FSignatureType = SignatureType;
		}

		public int AddReference(TElZipArchiveDirectoryEntry Entry, string MimeType)
		{
			TElASiCManifestReference Ref = new TElASiCManifestReference();
			Ref.FEntry = Entry;
			Ref.FURI = Entry.Path;
			Ref.FMimeType = string.IsNullOrEmpty(MimeType) ? "application/octet-stream" : MimeType;
			return FReferences.Add(Ref);
		}

		/// <summary>Digests the referenced files, writes the manifest XML to Path in the container and returns its bytes.</summary>
		protected internal byte[] Save(string Path, string SigMimeType)
		{
			MemoryStream S = new MemoryStream();
			XmlWriterSettings Settings = new XmlWriterSettings();
			Settings.Encoding = new System.Text.UTF8Encoding(false);
			using (XmlWriter W = XmlWriter.Create(S, Settings))
			{
				W.WriteStartDocument(true);
				W.WriteStartElement("ASiCManifest", TElASiCContainer.ManifestNamespace);
				W.WriteAttributeString("xmlns", "ns2", null, TElASiCContainer.DSigNamespace);
				W.WriteStartElement("SigReference", TElASiCContainer.ManifestNamespace);
				W.WriteAttributeString("URI", FSigReference);
				W.WriteAttributeString("MimeType", SigMimeType);
				W.WriteEndElement();
				for (int i = 0; i < FReferences.Count; i++)
				{
					TElASiCManifestReference Ref = FReferences[i] as TElASiCManifestReference;
					Ref.FHashAlgorithm = FHashAlgorithm;
					Ref.FDigestValue = TElASiCContainer.Digest(FHashAlgorithm, FContainer.GetEntryData(Ref.FEntry));
					W.WriteStartElement("DataObjectReference", TElASiCContainer.ManifestNamespace);
					W.WriteAttributeString("URI", Ref.FURI);
					W.WriteAttributeString("MimeType", Ref.FMimeType);
					W.WriteStartElement("DigestMethod", TElASiCContainer.DSigNamespace);
					W.WriteAttributeString("Algorithm", TElASiCContainer.HashAlgorithmURI(FHashAlgorithm));
					W.WriteEndElement();
					W.WriteElementString("DigestValue", TElASiCContainer.DSigNamespace, Convert.ToBase64String(Ref.FDigestValue));
					W.WriteEndElement();
				}
				W.WriteEndElement();
				W.WriteEndDocument();
			}
			FContents = S.ToArray();
			FEntry = FContainer.AddFile(Path, FContents);
			FNew = false;
			return FContents;
		}

		/// <summary>Whether every referenced file is there and has the digest the manifest gives.</summary>
		public bool CheckDigests()
		{
			for (int i = 0; i < FReferences.Count; i++)
			{
				TElASiCManifestReference Ref = FReferences[i] as TElASiCManifestReference;
				if (Ref.FEntry == null)
					return false;
				byte[] D = TElASiCContainer.Digest(Ref.FHashAlgorithm, FContainer.GetEntryData(Ref.FEntry));
				if (!SBBufferUtils.__Global.CompareMem(D, Ref.FDigestValue))
					return false;
			}
			return true;
		}

		public int ReferenceCount { get { return FReferences.Count; } }
		public TElASiCManifestReference this[int Index] { get { return FReferences[Index] as TElASiCManifestReference; } }
		public int HashAlgorithm { get { return FHashAlgorithm; } set { FHashAlgorithm = value; } }
		public TSBASiCSignatureType SignatureType { get { return FSignatureType; } }
		/// <summary>The signature over this manifest.</summary>
		public TElASiCSignature Signature
		{
			get { return FSignature; }
			set
			{
				FSignature = value;
				if (value != null)
					value.FManifest = this;
			}
		}
	}
}

namespace SBASiCContainer
{
	/// <summary>Declared: only named by TSBASiCBeforeManifestPreparedEvent; the OpenDocument manifest form is not built.</summary>
	public class TElOpenDocumentXMLManifest : SBBaseClasses.TSBDisposableBase
	{
	}
}
