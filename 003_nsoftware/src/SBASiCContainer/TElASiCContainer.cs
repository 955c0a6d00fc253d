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
	/// TSP client. XAdES signatures need the XAdES model, which is not built: adding or loading them raises "unsupported".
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
					throw new EElASiCError(SB_ASIC_ERROR_UNSUPPORTED, "XAdES signatures in ASiC containers are not supported");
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

		public TElASiCXAdESSignature AddXAdESSignature(TElX509Certificate Certificate, TElCustomCertStorage Chain, int SignatureMethod, int HashAlgorithm)
		{
			throw new EElASiCError(SB_ASIC_ERROR_UNSUPPORTED, "XAdES signatures in ASiC containers are not supported");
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

		public TSBASiCSignatureValidity Validate(TElASiCXAdESSignature Signature)
		{
			throw new EElASiCError(SB_ASIC_ERROR_UNSUPPORTED, "XAdES signatures in ASiC containers are not supported");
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
				if (!Sig.FNew || !(Sig is TElASiCCAdESSignature || Sig is TElASiCTimestamp))
					continue;
				bool IsTimestamp = Sig is TElASiCTimestamp;
				byte[] Content;
				string SigName;
				if (FSignatureForm == TSBASiCSignatureForm.asfExtended)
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

	/// <summary>Declared: XAdES signatures need the XAdES model, which is not built; the container refuses them.</summary>
	public class TElASiCXAdESSignature : TElASiCSignature
	{
		public TElASiCXAdESSignature() { FSignatureType = TSBASiCSignatureType.astXAdES; }
		public int SignatureEntryCount { get { return 0; } }
		public TElASiCXAdESSignatureEntry this[int Index] { get { throw new EElASiCError(TElASiCContainer.SB_ASIC_ERROR_UNSUPPORTED, "XAdES signatures in ASiC containers are not supported"); } }
		public SBXMLCore.TElXMLDOMDocument XMLDocument { get { return null; } }
		public void UpdateSignature()
		{
			throw new EElASiCError(TElASiCContainer.SB_ASIC_ERROR_UNSUPPORTED, "XAdES signatures in ASiC containers are not supported");
		}
	}

	/// <summary>Declared with TElASiCXAdESSignature.</summary>
	public class TElASiCXAdESSignatureEntry : SBBaseClasses.TSBDisposableBase
	{
		public SBXMLSig.TElXMLVerifier Verifier { get { return null; } }
		public SBXMLAdESIntf.TElXAdESProcessor XAdESProcessor { get { return null; } }
		public SBX509.TElX509Certificate SigningCertificate { get { return null; } }
		public int HashAlgorithm { get { return SBConstants.__Global.SB_ALGORITHM_UNKNOWN; } }
		public TSBASiCSignatureValidity Validity { get { return TSBASiCSignatureValidity.asvUnknown; } }
		public int ReferenceCount { get { return 0; } }
		public TElASiCManifestReference this[int Index] { get { throw new EElASiCError(TElASiCContainer.SB_ASIC_ERROR_UNSUPPORTED, "XAdES signatures in ASiC containers are not supported"); } }
		public void AddReference(TElZipArchiveDirectoryEntry Entry, string MimeType = "")
		{
			throw new EElASiCError(TElASiCContainer.SB_ASIC_ERROR_UNSUPPORTED, "XAdES signatures in ASiC containers are not supported");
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
