/*
 * Gives access to the document's trailer-backed parts (ID, version, catalog, info and names
 * dictionaries, XMP metadata) and its lists of signatures, requirements, pages, empty signature
 * fields and attachments, and runs the open, close, encrypt and sign lifecycle. Open copies the
 * caller's stream into a temporary stream, parses that copy and remembers the caller's stream.
 * Close(true) picks how the file is assembled, re-encrypts decrypted content where needed, saves,
 * calculates each pending signature in turn, and finally overwrites the caller's stream with the
 * temporary stream. The signing entry points add uncalculated signature entries that Close later
 * processes. FOpened gates Close and SetDecryptionMode, and FSignatureUpdatePerformed blocks
 * further modification.
 */
using System;
using SBPDFCore;
using SBDC;

namespace Pdf
{
	public partial class TElPDFDocument : SBBaseClasses.TSBControlBase
	{
		/// <summary>
		/// Boxes the reference into an object so the shared FreeAndNil helper can release and clear
		/// it. The result is then written back cast to T, so Value ends up null when the helper
		/// cleared it.
		/// </summary>
		private static void FreeObject<T>(ref T Value) where T : class
		{
			object obj = Value;
			SBUtils.__Global.FreeAndNil(ref obj);
			Value = obj as T;
		}

		/// <summary>
		/// Returns the trailer's ID array. When there is no ID, an unencrypted document gets a new
		/// array filled by AddFileIdentifier, which is stored in the trailer so later calls return
		/// the same array. An encrypted document returns null instead. Any ID that is not an array
		/// raises an error.
		/// </summary>
		protected internal SBPDFCore.TElPDFArray GetDocumentID()
		{
			SBPDFCore.TElPDFDictionary trailer = FPDFFile.Trailer;
			SBPDFCore.TElPDFObject element = trailer.GetItemByName("ID");
			SBPDFCore.TElPDFArray result;
			if (element is SBPDFCore.TElPDFArray)
			{
				result = element as SBPDFCore.TElPDFArray;
			}
			else if (element == null)
			{
				if (FEncrypted)
				{
					return null;
				}

				result = new SBPDFCore.TElPDFArray(FPDFFile);
				AddFileIdentifier(result);
				trailer.SetItemByName("ID", result);
			}
			else
			{
				throw new EElPDFDocumentError(720972, "Invalid document ID");
			}

			return result;
		}

		protected internal int GetDocumentVersion()
		{
			return FPDFFile.Version;
		}

		/// <summary>
		/// Refuses the change once any signature entry is calculated. Uncalculated entries do not
		/// block it.
		/// </summary>
		protected internal void SetDocumentVersion(int Version)
		{
			for (int i = 0; i <= FSignatureEntries.Count - 1; i++)
			{
				if ((FSignatureEntries[i] as TElPDFSignature).FCalculated)
				{
					throw new EElPDFDocumentError(720979, "Cannot modify version in signed document");
				}
			}

			FPDFFile.Version = Version;
		}

		protected internal SBPDFCore.TElPDFArray GetDocumentRoot()
		{
			return FPDFFile.Root;
		}

		protected internal int GetSignatureEntryCount()
		{
			return FSignatureEntries.Count;
		}

		/// <summary>
		/// When the document is encrypted and the trailer's Encrypt entry is a resolved reference
		/// to a dictionary, the handler is first loaded with that encryption information. In every
		/// case the handler is then stored and linked back to this document, so Value must not be
		/// null.
		/// </summary>
		protected internal void SetHandler(TElPDFSecurityHandler Value)
		{
			if (Encrypted)
			{
				SBPDFCore.TElPDFObject element = FPDFFile.Trailer.GetItemByName("Encrypt");
				SBPDFCore.TElPDFRef reference = element as SBPDFCore.TElPDFRef;
				if ((reference != null) && (reference.Obj != null))
				{
					SBPDFCore.TElPDFDictionary encryptDict = reference.Obj.Obj as SBPDFCore.TElPDFDictionary;
					if (encryptDict != null)
					{
						ExtractEncryptionInformation(encryptDict, Value);
					}
				}
			}

			FHandler = Value;
			Value.FDocument = this;
		}

		/// <summary>
		/// Writes Value into the trailer's Size entry, creating the entry when it is absent. An
		/// existing Size of another object type is left unchanged.
		/// </summary>
		protected internal void SetObjectCount(int Value)
		{
			SBPDFCore.TElPDFObject element = FPDFFile.Trailer.GetItemByName("Size");
			if (element == null)
			{
				element = new SBPDFCore.TElPDFReal(FPDFFile);
				FPDFFile.Trailer.Add("Size", element);
			}

			if (element is SBPDFCore.TElPDFReal)
			{
				(element as SBPDFCore.TElPDFReal).IntValue = Value;
			}
		}

		/// <summary>
		/// Resolves the trailer's Root entry through UnwrapPDFObject. Returns null when Root is
		/// absent, and throws when it resolves to anything other than a dictionary.
		/// </summary>
		protected internal SBPDFCore.TElPDFDictionary GetDocumentCatalog()
		{
			SBPDFCore.TElPDFObject element = FPDFFile.Trailer.GetItemByName("Root");
			if (element == null)
			{
				return null;
			}

			element = SBPDFCore.__Global.UnwrapPDFObject(element);
			if (!(element is SBPDFCore.TElPDFDictionary))
			{
				throw new EElPDFDocumentError(720973, "Invalid document ({0})", "Bad document catalog");
			}

			return element as SBPDFCore.TElPDFDictionary;
		}

		/// <summary>
		/// Works like GetDocumentCatalog but reads the trailer's Info entry, with its own error
		/// code.
		/// </summary>
		protected internal SBPDFCore.TElPDFDictionary GetDocumentInfoDictionary()
		{
			SBPDFCore.TElPDFObject element = FPDFFile.Trailer.GetItemByName("Info");
			if (element == null)
			{
				return null;
			}

			element = SBPDFCore.__Global.UnwrapPDFObject(element);
			if (!(element is SBPDFCore.TElPDFDictionary))
			{
				throw new EElPDFDocumentError(720974, "Invalid document ({0})", "Bad information dictionary");
			}

			return element as SBPDFCore.TElPDFDictionary;
		}

		/// <summary>
		/// A missing or non-dictionary Names entry yields null rather than an error. A bad catalog
		/// still throws through GetDocumentCatalog.
		/// </summary>
		protected internal SBPDFCore.TElPDFDictionary GetDocumentNameDictionary()
		{
			SBPDFCore.TElPDFDictionary result = null;
			SBPDFCore.TElPDFDictionary catalog = GetDocumentCatalog();
			if (catalog != null)
			{
				SBPDFCore.TElPDFObject element = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(catalog, "Names", false);
				if (element != null)
				{
					element = SBPDFCore.__Global.UnwrapPDFObject(element);
					if (element is SBPDFCore.TElPDFDictionary)
					{
						result = element as SBPDFCore.TElPDFDictionary;
					}
				}
			}

			return result;
		}

		protected internal bool GetEncrypted()
		{
			return FEncrypted;
		}

		/// <summary>
		/// Counts every signature entry, calculated or not.
		/// </summary>
		protected internal bool GetSigned()
		{
			return FSignatureEntries.Count > 0;
		}

		protected internal int GetDocumentRequirementCount()
		{
			return FDocumentRequirements.Count;
		}

		protected internal int GetPageInfoCount()
		{
			return FPageInfos.Count;
		}

		protected internal int GetEmptySignatureFieldCount()
		{
			return FEmptySigFields.Count;
		}

		protected internal int GetAttachedFileCount()
		{
			return FAttachedFiles.Count;
		}

		/// <summary>
		/// Allowed only while no document is open; Close clears FOpened.
		/// </summary>
		protected internal void SetDecryptionMode(short Value)
		{
			if (FOpened)
			{
				throw new EElPDFDocumentError(720980, "Cannot change DecryptionMode property for opened document");
			}

			FDecryptionMode = Value;
		}

		/// <summary>
		/// Returns the content of the catalog's Metadata stream when that entry is a resolved
		/// reference to a stream. Every other case, including a missing catalog, returns an empty
		/// array.
		/// </summary>
		protected internal byte[] GetXMPMetadataContent()
		{
			byte[] result = SBUtils.__Global.EmptyArray();
			SBPDFCore.TElPDFDictionary catalog = DocumentCatalog;
			if (catalog == null)
			{
				return result;
			}

			SBPDFCore.TElPDFRef reference = catalog.GetItemByName("Metadata") as SBPDFCore.TElPDFRef;
			if ((reference == null) || (reference.Obj == null))
			{
				return result;
			}

			SBPDFCore.TElPDFStream stream = reference.Obj.Obj as SBPDFCore.TElPDFStream;
			if (stream != null)
			{
				result = stream.Stream;
			}

			return result;
		}

		/// <summary>
		/// Requires a catalog. An existing Metadata entry that is not a resolved reference to a
		/// stream is removed, and the code then takes the creation path. That path makes a new
		/// stream typed Metadata with subtype XML, turns it into an indirect object referenced from
		/// the catalog, and marks the catalog's indirect parent with XrefAdd when there is one. A
		/// valid existing stream is overwritten in place instead.
		/// </summary>
		protected internal void SetXMPMetadataContent(byte[] Value)
		{
			int objNumber = 0;
			int genNumber = 0;
			SBPDFCore.TElPDFDictionary catalog = DocumentCatalog;
			if (catalog == null)
			{
				throw new EElPDFDocumentError(720973, "Invalid document ({0})", "Bad document catalog");
			}

			SBPDFCore.TElPDFObject element = catalog.GetItemByName("Metadata");
			SBPDFCore.TElPDFRef reference = element as SBPDFCore.TElPDFRef;
			if ((element != null) && ((reference == null) || (reference.Obj == null) || !(reference.Obj.Obj is SBPDFCore.TElPDFStream)))
			{
				catalog.RemoveItemByName("Metadata");
				element = null;
			}

			SBPDFCore.TElPDFStream stream;
			if (element == null)
			{
				stream = SBPDFCore.__Global.CreateStream(FPDFFile);
				stream.Stream = Value;
				SBPDFCore.__Global.AddNameObjectToDictionary(stream.Dict, "Type", "Metadata");
				SBPDFCore.__Global.AddNameObjectToDictionary(stream.Dict, "Subtype", "XML");
				// CreateIndirectObject fills objNumber and genNumber, which then build the
				// catalog's reference.
				CreateIndirectObject(stream, ref objNumber, ref genNumber);
				SBPDFCore.__Global.AddReferenceToDictionary(catalog, "Metadata", CreateReference(objNumber, genNumber));
				if (catalog.Parent is SBPDFCore.TElPDFIndirect)
				{
					(catalog.Parent as SBPDFCore.TElPDFIndirect).XrefAdd();
				}
			}
			else
			{
				// Here reference is non-null and points to a stream, because any other non-null
				// entry was removed by the check above.
				stream = reference.Obj.Obj as SBPDFCore.TElPDFStream;
				stream.Stream = Value;
				reference.Obj.XrefAdd();
			}
		}

		/// <summary>
		/// Sets the async fields, keeps a copy of UserData, runs Close(true), and returns
		/// FAsyncState as Close leaves it. If no document is open, Close returns at once and the
		/// previous FAsyncState comes back. The finally block turns async mode off and releases the
		/// copied data even when Close throws.
		/// </summary>
		protected internal SBDC.TElDCAsyncState InternalInitiateAsyncOperation(SBDC.TSBDCAsyncSignMethod AsyncSignMethod, SBDCSec.TElDCParameters Pars, byte[] UserData)
		{
			FAsyncMode = true;
			FAsyncSignMethod = AsyncSignMethod;
			FAsyncPars = Pars;
			FAsyncUserData = SBBufferUtils.__Global.CloneArray(UserData);
			try
			{
				Close(true);
				return FAsyncState;
			}
			finally
			{
				FAsyncMode = false;
				SBUtils.__Global.ReleaseArray(ref FAsyncUserData);
			}
		}

		/// <summary>
		/// Valid indices run from 0 to Count-1. Anything else, including negatives, raises error
		/// 720899 with the index as its argument.
		/// </summary>
		public TElPDFSignature GetSignatureEntry(int Index)
		{
			TElPDFSignature result;
			if ((Index >= 0) && (Index < FSignatureEntries.Count))
			{
				result = FSignatureEntries[Index] as TElPDFSignature;
			}
			else
			{
				throw new SBPDFCore.EElPDFError(720899, "Index out of bounds ({0})", Index);
			}

			return result;
		}

		/// <summary>
		/// Uses the same bounds rule and error as GetSignatureEntry.
		/// </summary>
		public TElPDFRequirement GetDocumentRequirement(int Index)
		{
			TElPDFRequirement result;
			if ((Index >= 0) && (Index < FDocumentRequirements.Count))
			{
				result = FDocumentRequirements[Index] as TElPDFRequirement;
			}
			else
			{
				throw new SBPDFCore.EElPDFError(720899, "Index out of bounds ({0})", Index);
			}

			return result;
		}

		public TElPDFPageInfo GetPageInfo(int Index)
		{
			TElPDFPageInfo result;
			if ((Index >= 0) && (Index < FPageInfos.Count))
			{
				result = FPageInfos[Index] as TElPDFPageInfo;
			}
			else
			{
				throw new SBPDFCore.EElPDFError(720899, "Index out of bounds ({0})", Index);
			}

			return result;
		}

		public TElPDFSignatureInfo GetEmptySignatureField(int Index)
		{
			TElPDFSignatureInfo result;
			if ((Index >= 0) && (Index < FEmptySigFields.Count))
			{
				result = FEmptySigFields[Index] as TElPDFSignatureInfo;
			}
			else
			{
				throw new SBPDFCore.EElPDFError(720899, "Index out of bounds ({0})", Index);
			}

			return result;
		}

		public TElPDFFileAttachment GetAttachedFile(int Index)
		{
			TElPDFFileAttachment result;
			if ((Index >= 0) && (Index < FAttachedFiles.Count))
			{
				result = FAttachedFiles[Index] as TElPDFFileAttachment;
			}
			else
			{
				throw new SBPDFCore.EElPDFError(720899, "Index out of bounds ({0})", Index);
			}

			return result;
		}

		/// <summary>
		/// Every list is created empty here and freed in Destroy, so these fields are non-null
		/// while the object lives. Defaults are hybrid references for assembly, reassembly for
		/// decryption, and signature extraction from pages. FAsyncUserData starts as an empty array
		/// rather than null.
		/// </summary>
		public TElPDFDocument() : base()
		{
			FSignatureEntries = new SBLists.ArrayList();
			FRemovedSignatures = new SBLists.ArrayList();
			FPDFFile = new TElPDFFile(null);
			FStream = null;
			FHandler = null;
			FUsedSignatureNames = new SBStringList.TElStringList();
			FLinearized = false;
			FActivateSecurityHandlers = true;
			FOwnActivatedSecurityHandlers = true;
			FActivatedSecurityHandlers = new SBLists.ArrayList();
			FEncrypted = false;
			FDecrypted = false;
			FDecryptedObjectsCount = 0;
			FSignAndEncrypt = false;
			FOpened = false;
			FRealStream = null;
			FTempStream = null;
			FDestroyTempStream = false;

			FDocumentRequirements = new SBLists.ArrayList();
			FPageInfos = new SBLists.ArrayList();

			FCompress = false;

			FEmptySigFields = new SBLists.ArrayList();
			FAttachedFiles = new SBLists.ArrayList();
			FRemovedAttachedFiles = new SBLists.ArrayList();

			FAssemblyOptions = (int)TPDFAssemblyOptions.aoUseHybridReferences;
			FSignatureUpdatePerformed = false;
			FDocChangedBySecHandler = false;
			FDecryptionMode = (short)TPDFDecryptionMode.dmReassemble;
			FAdobe8Compatibility = false;
			FAutoUpdatePDFUAStructureTagging = false;
			FExtractSignaturesFromPages = true;
				
			FLegalContentAttestation = new TElPDFLegalContentAttestation();

			FSignatureCustomDataName = "MivaZo.SecureBlackbox.AttachedData";

			FLastObjectNum = 0;

			FAsyncMode = false;
			FAsyncSignMethod = TSBDCAsyncSignMethod.asmPKCS1;
			FAsyncPars = null;
			FAsyncState = null;
			FAsyncUserData = SBUtils.__Global.EmptyArray();
			FDSSRevocationInfo = new TElPDFPublicKeyRevocationInfo();
		}

		/// <summary>
		/// Closes without saving first, while the file and lists still exist. Each list with a
		/// Clear helper is emptied through it before the list itself is freed.
		/// </summary>
		public override void Destroy()
		{
			Close(false);
			FreeObject(ref FPDFFile);
			ClearSignatures();
			FreeObject(ref FSignatureEntries);
			ClearRemovedSignatures();
			FreeObject(ref FRemovedSignatures);
			FreeObject(ref FUsedSignatureNames);
			ClearActivatedSecurityHandlers();
			FreeObject(ref FActivatedSecurityHandlers);
			ClearDocumentRequirements();
			FreeObject(ref FDocumentRequirements);
			ClearPageInfos();
			FreeObject(ref FPageInfos);
			ClearEmptySignatureFields();
			FreeObject(ref FEmptySigFields);
			ClearAttachedFiles();
			FreeObject(ref FAttachedFiles);
			FreeObject(ref FRemovedAttachedFiles);
			FreeObject(ref FLegalContentAttestation);
			FreeObject(ref FDSSRevocationInfo);
			SBUtils.__Global.ReleaseString(ref FSignatureCustomDataName);
			FAsyncState = null;

			base.Destroy();
		}

		/// <summary>
		/// Parses the handler's async data as a relative distinguished name and returns a copy of
		/// the first value whose OID equals the PDF user-data OID. With no data or no match it
		/// returns an empty array. LoadFromBuffer runs outside the inner try, so its failures are
		/// not turned into the state error.
		/// </summary>
		public static byte[] ExtractAdditionalDataFromAsyncState(TElPDFSecurityHandler Handler, SBDC.TElDCAsyncState State)
		{
			byte[] result = SBUtils.__Global.EmptyArray();
			byte[] asyncData = Handler.ExtractAsyncData(State);
			SBRDN.TElRelativeDistinguishedName rdn = new SBRDN.TElRelativeDistinguishedName();
			try
			{
				// Null async data counts as length zero, so parsing is skipped and the scan below
				// sees an empty name.
				int dataLength = (asyncData != null) ? asyncData.Length : 0;
				if (dataLength > 0)
				{
					rdn.LoadFromBuffer(asyncData, 0, dataLength, false);
				}

				try
				{
					for (int i = 0; i <= rdn.Count - 1; i++)
					{
						if (SBBufferUtils.__Global.CompareContent(rdn.get_OIDs(i), __Global.SB_OID_DC_PDF_USER_DATA))
						{
							result = SBBufferUtils.__Global.CloneArray(rdn[i]);
							break;
						}
					}
				}
				catch (Exception e)
				{
					// When DefaultExceptionHandler returns true the original exception propagates;
					// otherwise it is replaced by the bad-state error.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(e, ""))
					{
						throw;
					}

					throw new SBPDFCore.EElPDFError(721211, "Bad asynchronous operation state");
				}
			}
			finally
			{
				FreeObject(ref rdn);
				SBUtils.__Global.ReleaseArray(ref asyncData);
			}

			return result;
		}

		/// <summary>
		/// After the license check, the caller's stream is copied without seeking into a new
		/// temporary stream, and the document is parsed from that copy. The caller's stream is
		/// remembered only after parsing succeeds, and FOpened is set last. A failed Open therefore
		/// leaves the document closed with FStream cleared.
		/// </summary>
		public void Open(System.IO.Stream Stream)
		{
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet())
			{
				if (!SBUtils.__Global.SwSPackageIncluded(5))
				{
					throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
				}
			}

			if (1 != SBUtils.__Global.GetTimeLen())
			{
				SBPDFUtils.__Global.TickCounter();
			}
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());

			Reset();
			CreateTemporaryStream();
			SBStreams.__Global.CopyStreamNoSeek(Stream, FTempStream, 0);
			FStream = FTempStream;

			try
			{
				LoadFromStream(FStream, 0);
			}
			catch (Exception)
			{
				FStream = null;
				throw;
			}

			FRealStream = Stream;
			FOpened = true;
		}

		/// <summary>
		/// Does nothing unless a document is open. With Save false it only frees the temporary
		/// stream, when this document owns it, and clears the stream fields. With Save true it
		/// assembles and signs the document, then truncates the caller's stream and rewrites it
		/// with the temporary stream's full content.
		/// </summary>
		public void Close(bool Save)
		{
			int i;
			SBPDFCore.TElPDFObject element;
			object localP;

			if (!FOpened)
				return;

			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet())
			{
				if (!SBUtils.__Global.SwSPackageIncluded(5))
				{
					throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
				}
			}

			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());

			if (Save)
			{
				// The aoExpandHybridReferences option makes the file split hybrid reference
				// sections when it is written.
				if ((AssemblyOptions & (int)TPDFAssemblyOptions.aoExpandHybridReferences) == (int)TPDFAssemblyOptions.aoExpandHybridReferences)
				{
					FPDFFile.SplitHybridReferenceSection = true;
				}

				// After a signature update only the updated signatures are refreshed, and the
				// whole assembly path below is skipped.
				if (!FSignatureUpdatePerformed)
				{
					FPDFFile.OnProgress += HandlePDFFileProgress;

					bool found = false;
					bool isMDP = false;
					// If any signature is already calculated, changes are appended so the earlier
					// revision stays as written; otherwise the file is reassembled. With no
					// signatures at all, added or removed, it is always reassembled.
					if ((FSignatureEntries.Count > 0) || (FRemovedSignatures.Count > 0))
					{
						isMDP = false;
						for (i = 0; i <= FSignatureEntries.Count - 1; i++)
						{
							if ((FSignatureEntries[i] as TElPDFSignature).FCalculated)
							{
								isMDP = true;
								break;
							}
						}
						if (isMDP)
						{
							FPDFFile.AssembleType = TPDFAssembleType.atAppendChanges;
						}
						else
						{
							FPDFFile.AssembleType = TPDFAssembleType.atReassemble;
						}

						// found becomes true when at least one signature entry is still
						// uncalculated. A review signature first in the list then requires MDP
						// support and normalization.
						for (i = 0; i <= FSignatureEntries.Count - 1; i++)
						{
							if (!(FSignatureEntries[i] as TElPDFSignature).FCalculated)
							{
								found = true;
								break;
							}
						}

						if (found && ((FSignatureEntries[0] as TElPDFSignature).SignatureType == (int)TPDFSignatureType.stReviewSignature))
						{
							if (!DocumentSupportsMDP())
							{
								throw new EElPDFDocumentError(720968, "Unsupported document format");
							}

							NormalizeDocumentForMDP();
						}

						// Unless signing and encrypting, any signature entry forces append mode
						// and overrides the choice above. For example, one uncalculated signature
						// in an unencrypted file gives atAppendChanges.
						if (!FSignAndEncrypt && (FSignatureEntries.Count > 0))
						{
							FPDFFile.AssembleType = TPDFAssembleType.atAppendChanges;
						}
					}
					else
					{
						FPDFFile.AssembleType = TPDFAssembleType.atReassemble;
						isMDP = false;
					}

					bool atchChanged = RefreshAttachedFiles();

					// isDecrypted is true for a decrypted document that has a pending signature or
					// is in re-encrypt mode. Every such case must use dmReencrypt, otherwise error
					// 721173 is raised. Two EncryptCallback passes with different arguments
					// follow.
					bool isDecrypted = false;
					if (FDecrypted)
					{
						for (i = 0; i <= FSignatureEntries.Count - 1; i++)
						{
							if (!(FSignatureEntries[i] as TElPDFSignature).FCalculated)
							{
								isDecrypted = true;
								break;
							}
						}
						if (!isDecrypted && (FDecryptionMode == (short)TPDFDecryptionMode.dmReencrypt))
						{
							isDecrypted = true;
						}
					}
					if (isDecrypted)
					{
						if (FDecryptionMode != (short)TPDFDecryptionMode.dmReencrypt)
						{
							throw new EElPDFDocumentError(721173, "Invalid decryption mode");
						}
						EnumerateStringsAndStreams(EncryptCallback, true, false, 0, false, null, false);
						EnumerateStringsAndStreams(EncryptCallback, false, true, FDecryptedObjectsCount, true, null, false);
					}

					// Reassembly drops the trailer's Prev link. When there are no signatures,
					// added or removed, the file is saved right here.
					if (FPDFFile.AssembleType == TPDFAssembleType.atReassemble)
					{
						element = FPDFFile.Trailer.GetItemByName("Prev");
						if (element != null)
						{
							FPDFFile.Trailer.Remove(element);
						}

						if ((FSignatureEntries.Count == 0) && (FRemovedSignatures.Count == 0))
						{
							if (isDecrypted)
							{
								FPDFFile.OnDecryptStream -= DecryptCallback;
							}

							FPDFFile.Save();
						}
					}

					// In append mode, changed attachments and security-handler changes each
					// trigger SaveAndReopen before any signing.
					if (((FPDFFile.AssembleType == TPDFAssembleType.atAppendChanges) && atchChanged))
					{
						SaveAndReopen(true, isDecrypted);
					}

					if (((FPDFFile.AssembleType == TPDFAssembleType.atAppendChanges) && FDocChangedBySecHandler))
					{
						SaveAndReopen(true, isDecrypted);
					}

					bool sigCalculated = (FSignatureEntries.Count > 0) && (FSignatureEntries[0] as TElPDFSignature).FCalculated;

					// In append mode, the file switches to reassembly, drops Prev and is saved and
					// reopened in two cases. The first is sign-and-encrypt or a decrypted document
					// without the re-encrypt path. The second is a file that requests reassembly
					// while its first signature is uncalculated.
					if ((((FSignAndEncrypt || FDecrypted) && !isDecrypted) || (FPDFFile.PromptReassemble && (!sigCalculated))) && (FPDFFile.AssembleType == TPDFAssembleType.atAppendChanges))
					{
						if (isDecrypted)
						{
							FPDFFile.OnDecryptStream -= DecryptCallback;
						}

						FPDFFile.AssembleType = TPDFAssembleType.atReassemble;

						element = FPDFFile.Trailer.GetItemByName("Prev");
						if (element != null)
						{
							FPDFFile.Trailer.Remove(element);
						}

						SaveAndReopen(true, isDecrypted);
					}

					// Deleted signatures are removed before the pending ones are collected.
					RemoveDeletedSignatures();

					SBLists.ArrayList encryptNotifications = null;

					// list holds the uncalculated signatures in entry order. Each one gets one
					// Save, is marked calculated, and is followed by SaveAndReopen unless it is
					// the last.
					SBLists.ArrayList list = new SBLists.ArrayList();
					try
					{
						for (i = 0; i <= FSignatureEntries.Count - 1; i++)
						{
							if (!(FSignatureEntries[i] as TElPDFSignature).FCalculated)
							{
								list.Add(FSignatureEntries[i]);
							}
						}

						for (i = 0; i <= list.Count - 1; i++)
						{
							// found is always true when list is non-empty, because both come from
							// uncalculated entries.
							if (found)
							{
								// objCount is captured before PreCalculateSignatures and passed to
								// both the decrypt pass before it and the encrypt pass after it.
								int objCount = (int)DocumentRoot.Count;
								if (FSignAndEncrypt || isDecrypted)
								{
									element = FPDFFile.Trailer.GetItemByName("Root");
									if (element != null)
									{
										// encryptNotifications holds the unwrapped catalog, plus
										// the AcroForm dictionary when it is a resolved reference.
										// It also holds the AcroForm's Fields array when that is a
										// resolved reference to an array. The list is freed after
										// each encrypt pass, so it is rebuilt for each signature.
										if (encryptNotifications == null)
										{
											encryptNotifications = new SBLists.ArrayList();
											element = SBPDFCore.__Global.UnwrapPDFObject(element);
											encryptNotifications.Add(element);
											if (element is SBPDFCore.TElPDFDictionary)
											{
												element = (element as SBPDFCore.TElPDFDictionary).GetItemByName("AcroForm");
												if ((element is SBPDFCore.TElPDFRef) && ((element as SBPDFCore.TElPDFRef).Obj != null) && (((element as SBPDFCore.TElPDFRef).Obj.Obj) is SBPDFCore.TElPDFDictionary))
												{
													element = (element as SBPDFCore.TElPDFRef).Obj.Obj;
													encryptNotifications.Add(element);
												}

												if (element is SBPDFCore.TElPDFDictionary)
												{
													element = (element as SBPDFCore.TElPDFDictionary).GetItemByName("Fields");
													if ((element is TElPDFRef) && ((element as TElPDFRef).Obj != null) && ((element as TElPDFRef).Obj.Obj is SBPDFCore.TElPDFArray))
													{
													encryptNotifications.Add((element as SBPDFCore.TElPDFRef).Obj.Obj);
													}
												}
											}
										}

										EnumerateStringsAndStreams(DecryptCallback, true, true, objCount, false, encryptNotifications, false);
									}
								}

								PreCalculateSignatures(isMDP);

								// The handler sees each signature after precalculation and before
								// the file is saved.
								if (FOnBeforeSign != null)
								{
									FOnBeforeSign(this, (list[i] as TElPDFSignature));
								}

								if (FSignAndEncrypt || isDecrypted)
								{
									EnumerateStringsAndStreams(EncryptCallback, true, true, objCount, isDecrypted, encryptNotifications, false);
									localP = encryptNotifications;
									SBUtils.__Global.FreeAndNil(ref localP);
									encryptNotifications = (SBLists.ArrayList)localP;
								}
							}

							// Save runs for every pending signature, whether found is set or not.
							FPDFFile.Save();

							if (found)
							{
								InsertActualSignatureInformation(isMDP);
							}

							(list[i] as TElPDFSignature).FCalculated = true;
							if (i < list.Count - 1)
							{
								SaveAndReopen(false, false);
							}
						}
					}
					finally
					{
						localP = encryptNotifications;
						SBUtils.__Global.FreeAndNil(ref localP);
						encryptNotifications = (SBLists.ArrayList)localP;
						localP = list;
						SBUtils.__Global.FreeAndNil(ref localP);
						list = (SBLists.ArrayList)localP;
					}
				}
				else
				{
					RefreshUpdatedSignatures();
				}

				// The caller's stream is truncated and rewritten from position zero with the whole
				// temporary stream.
				SBStreams.__Global.StreamSetSize(FRealStream, 0);
				SBStreams.__Global.StreamSetPosition(FRealStream, 0);
				SBStreams.__Global.CopyStream(FTempStream, FRealStream, 0, SBStreams.__Global.StreamSize(FTempStream), true);
			}

			// The temporary stream is freed only when FDestroyTempStream says this document owns
			// it.
			if (FDestroyTempStream)
			{
				localP = FTempStream;
				SBUtils.__Global.FreeAndNil(ref localP);
				FTempStream = (System.IO.Stream)localP;
			}

			// Clearing FOpened makes any later Close return at once.
			FRealStream = null;
			FPDFFile.FOnProgress = null;
			FStream = null;
			FOpened = false;
		}

		/// <summary>
		/// Refused when any signature entry exists, calculated or not, and after a signature
		/// update.
		/// </summary>
		public void Encrypt()
		{
			if (Signed)
			{
				throw new EElPDFDocumentError(721167, "Cannot encrypt signed document");
			}

			if (FSignatureUpdatePerformed)
			{
				throw new EElPDFSignatureError(721175, "Cannot modify document after signature update");
			}

			InternalEncrypt();
		}

		/// <summary>
		/// Unlike Encrypt, this allows uncalculated entries, but at most one entry in total. It
		/// sets FSignAndEncrypt, which Close uses when choosing reassembly and running the encrypt
		/// passes around signing.
		/// </summary>
		public void SignAndEncrypt()
		{
			int i;
			for (i = 0; i <= FSignatureEntries.Count - 1; i++)
			{
				if ((FSignatureEntries[i] as TElPDFSignature).FCalculated)
				{
					throw new EElPDFDocumentError(721167, "Cannot encrypt signed document");
				}
			}

			if (FSignatureUpdatePerformed)
			{
				throw new EElPDFSignatureError(721175, "Cannot modify document after signature update");
			}

			if (FSignatureEntries.Count > 1)
			{
				throw new EElPDFDocumentError(721172, "Cannot sign and encrypt document with more than one signature.");
			}

			FSignAndEncrypt = true;
			InternalEncrypt();
		}

		/// <summary>
		/// Signature and attachment information is extracted after InternalDecrypt runs.
		/// </summary>
		public void Decrypt()
		{
			InternalDecrypt();
			ExtractFileSignatureInformation();
			ExtractAttachedFilesInformation();
		}

		/// <summary>
		/// Refused for an encrypted document, for a decrypted one unless its mode is dmReencrypt,
		/// and after a signature update. The new uncalculated entry gets the current UTC signing
		/// time and is appended. Its index is returned, and Close(true) calculates it.
		/// </summary>
		public int AddSignature()
		{
			if (Encrypted)
			{
				throw new EElPDFDocumentError(721169, "Cannot sign encrypted document");
			}
			if (FDecrypted && (FDecryptionMode != (int)TPDFDecryptionMode.dmReencrypt))
			{
				throw new EElPDFDocumentError(721174, "Cannot sign encrypted document. Invalid decryption mode.");
			}

			if (FSignatureUpdatePerformed)
			{
				throw new EElPDFSignatureError(721175, "Cannot modify document after signature update");
			}

			TElPDFSignature sig = new TElPDFSignature(this);
			sig.SigningTime = SBDateUtils.__Global.DateTimeUtcNow();

			int result = FSignatureEntries.Add(sig);
			return result;
		}

		/// <summary>
		/// Besides the checks of AddSignature, this refuses while any uncalculated signature is
		/// pending. An out-of-range field index returns -1 and adds nothing. Otherwise the new
		/// visible signature reuses the empty field's annotation, names, page and required lock
		/// settings, with field info preserved.
		/// </summary>
		public int AddSignature(int EmptySignatureField)
		{
			TElPDFSignature sig;
			TElPDFSignatureInfo info;
			int result = -1;

			if (Encrypted)
			{
				throw new EElPDFDocumentError(721169, "Cannot sign encrypted document");
			}

			if (FDecrypted && (FDecryptionMode != (short)TPDFDecryptionMode.dmReencrypt))
			{
				throw new EElPDFDocumentError(721174, "Cannot sign encrypted document. Invalid decryption mode.");
			}

			if (FSignatureUpdatePerformed)
			{
				throw new EElPDFSignatureError(721175, "Cannot modify document after signature update");
			}

			for (int i = 0; i <= FSignatureEntries.Count - 1; i++)
			{
				if (!(FSignatureEntries[i] as TElPDFSignature).FCalculated)
				{
					throw new EElPDFDocumentError(721185, "Cannot add more than one signature");
				}
			}

			if ((EmptySignatureField >= 0) && (EmptySignatureField < EmptySignatureFieldCount))
			{
				info = get_EmptySignatureFields(EmptySignatureField);

				sig = new TElPDFSignature(this);
				sig.SigningTime = SBDateUtils.__Global.DateTimeUtcNow();
				result = FSignatureEntries.Add(sig);

				sig.FObject = info.FAnnotObject;
				sig.FPreserveFieldInfo = true;
				sig.Invisible = false;
				sig.FSignatureName = info.FFieldName;

				sig.FAlternateName = info.FAlternateName;
				sig.FMappingName = info.FMappingName;
				sig.Page = info.Page;
				sig.LockAction = info.RequiredLockAction;
				// Lock fields are transferred through their Text form.
				sig.LockFields.Text = info.RequiredLockFields.Text;
				sig.LockAllowedChanges = info.RequiredAllowedChanges;
			}

			return result;
		}

		/// <summary>
		/// Runs the same checks as AddSignature but sets no signing time, and inserts the entry at
		/// Index instead of appending it.
		/// </summary>
		public TElPDFSignature InsertSignature(int Index)
		{
			if (Encrypted)
			{
				throw new EElPDFDocumentError(721169, "Cannot sign encrypted document");
			}
			if (FDecrypted && (FDecryptionMode != (int)TPDFDecryptionMode.dmReencrypt))
			{
				throw new EElPDFDocumentError(721174, "Cannot sign encrypted document. Invalid decryption mode.");
			}

			if (FSignatureUpdatePerformed)
			{
				throw new EElPDFSignatureError(721175, "Cannot modify document after signature update");
			}

			TElPDFSignature sig = new TElPDFSignature(this);

			FSignatureEntries.Insert(Index, sig);

			TElPDFSignature result = sig;
			return result;
		}
	}
}
