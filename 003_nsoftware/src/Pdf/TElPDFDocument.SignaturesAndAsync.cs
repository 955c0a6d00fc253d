/*
 * Manages the signature, empty-signature-field and attachment lists of a PDF document, finishes
 * asynchronous signing inside an already written stream, registers vendor extensions in the
 * document catalog, and creates new indirect objects and references. The public list mutators
 * share one guard: once FSignatureUpdatePerformed is set, they throw instead of changing anything.
 * Removed signatures, empty fields and attachments are moved into FRemovedSignatures or
 * FRemovedAttachedFiles rather than simply dropped. Asynchronous signing is a two-step sequence:
 * an InitiateAsyncOperation overload produces the state object, and CompleteAsyncOperation later
 * uses it to fill the signature placeholder in the output stream. The internal static helpers take
 * a state struct by ref and walk AcroForm field trees and object graphs.
 */
using System;
using SBLists;
using SBDC;

namespace Pdf
{
	/// <summary>
	/// Represents PDF document
	/// </summary>
	public partial class TElPDFDocument : SBBaseClasses.TSBControlBase
	{
		/// <summary>
		/// Clears signatures list
		/// </summary>
		public void ClearSignatures()
		{
			TElPDFSignature X;
			int i;

			// Each slot is set to null before its object is freed, so the list never holds a freed
			// reference. The list is then emptied. Unlike RemoveSignature, this neither checks
			// FSignatureUpdatePerformed nor records anything in FRemovedSignatures.
			for (i = 0; i <= (FSignatureEntries.Count - 1); i++)
			{
				X = (FSignatureEntries[i] as TElPDFSignature);
				FSignatureEntries[i] = null;
				object SigObj = X;
				SBUtils.__Global.FreeAndNil(ref SigObj);
			}
			FSignatureEntries.Clear();
		}
		
		/// <summary>
		/// Removes a signature
		/// </summary>
		/// <param name="Index">Index</param>
		public void RemoveSignature(int Index)
		{
			// Option 0 is the default removal option passed to the two-argument overload.
			RemoveSignature(Index, 0);
		}

		/// <summary>
		/// Removes a signature
		/// </summary>
		/// <param name="Index">Index</param>
		/// <param name="SigRemoveOption">Option how to remove the signature</param>
		public void RemoveSignature(int Index, short SigRemoveOption)
		{
			// Once a signature update has been performed, the document is frozen, and every
			// mutator in this file that checks the flag throws error 721175.
			if (FSignatureUpdatePerformed)
				throw new EElPDFSignatureError(721175, "Cannot modify document after signature update");

			// Valid indexes run from 0 to Count-1. For example, with three entries, indexes -1 and
			// 3 both raise error 720899 with the index in the message.
			if ((Index >= 0) && (Index < FSignatureEntries.Count))
			{
				// The entry is recorded together with its removal option before it leaves
				// FSignatureEntries. It is not freed here.
				FRemovedSignatures.Add(new TElPDFRemovedSignatureInfo(FSignatureEntries[Index] as TElPDFSignature, SigRemoveOption));
				FSignatureEntries.RemoveAt(Index);
			}
			else
				throw new SBPDFCore.EElPDFError(720899, "Index out of bounds ({0})", Index);
		}

		/// <summary>
		/// Removes an empty signature field
		/// </summary>
		/// <param name="Index">Index</param>
		public void RemoveEmptySignatureField(int Index)
		{
			// Delegates with removal option 0.
			RemoveEmptySignatureField(Index, 0);
		}

		/// <summary>
		/// Removes an empty signature field
		/// </summary>
		/// <param name="Index">Index</param>
		/// <param name="SigRemoveOption">Option how to remove the empty signature field</param>
		public void RemoveEmptySignatureField(int Index, short SigRemoveOption)
		{
			if (FSignatureUpdatePerformed)
				throw new EElPDFSignatureError(721175, "Cannot modify document after signature update");
			if ((Index >= 0) && (Index < FEmptySigFields.Count))
			{
				// Empty fields are queued in the same FRemovedSignatures list as real signatures,
				// wrapped as TElPDFSignatureInfo.
				FRemovedSignatures.Add(new TElPDFRemovedSignatureInfo(FEmptySigFields[Index] as TElPDFSignatureInfo, SigRemoveOption));
				FEmptySigFields.RemoveAt(Index);
			}
			else
				throw new SBPDFCore.EElPDFError(720899, "Index out of bounds ({0})", Index);
		}

		/// <summary>
		/// Adds an attached file to the document.
		/// </summary>
		public int AddAttachedFile()
		{
			if (FSignatureUpdatePerformed)
				throw new EElPDFSignatureError(721175, "Cannot modify document after signature update");
			// The value returned is the position that the list's Add reports for the new, empty
			// attachment.
			int result = FAttachedFiles.Add(new TElPDFFileAttachment());
			return result;
		}

		/// <summary>
		/// Removes an attached file.
		/// </summary>
		/// <param name="Index">Index of the file attachment to be removed. Valid range: [0, AttachedFileCount).</param>
		public void RemoveAttachedFile(int Index)
		{
			if (FSignatureUpdatePerformed)
				throw new EElPDFSignatureError(721175, "Cannot modify document after signature update");
			// No explicit bounds check is made here. The index goes straight to the list, and the
			// attachment is kept in FRemovedAttachedFiles before it is removed.
			FRemovedAttachedFiles.Add(FAttachedFiles[Index]);
			FAttachedFiles.RemoveAt(Index);
		}

		/// <summary>
		/// Initiates async operation
		/// </summary>
		/// <returns>Async state object</returns>
		public SBDC.TElDCAsyncState InitiateAsyncOperation()
		{
			TElPDFDocument __self = this;
			// The parameterless form uses PKCS#1 as the async sign method, no extra parameters and
			// an empty user-data array. The other overloads replace only the values they receive.
			SBDC.TElDCAsyncState result = __self.InternalInitiateAsyncOperation(SBDC.TSBDCAsyncSignMethod.asmPKCS1, null, SBUtils.__Global.EmptyArray<byte>());
			return result;
		}

		/// <summary>
		/// Initiates async operation
		/// </summary>
		/// <param name="AsyncSignMethod">Async sign method</param>
		/// <returns>Async state object</returns>
		public SBDC.TElDCAsyncState InitiateAsyncOperation(SBDC.TSBDCAsyncSignMethod AsyncSignMethod)
		{
			TElPDFDocument __self = this;
			// Same defaults as above, except for the caller's sign method.
			SBDC.TElDCAsyncState result = __self.InternalInitiateAsyncOperation(AsyncSignMethod, null, SBUtils.__Global.EmptyArray<byte>());
			return result;
		}


		/// <summary>
		/// Initiates async operation
		/// </summary>
		/// <param name="Pars">Extra parameters for the algorithm</param>
		/// <returns>Async state object</returns>
		public SBDC.TElDCAsyncState InitiateAsyncOperation(SBDCSec.TElDCParameters Pars)
		{
			TElPDFDocument __self = this;
			// PKCS#1 is used with the caller's parameters and empty user data.
			SBDC.TElDCAsyncState result = __self.InternalInitiateAsyncOperation(SBDC.TSBDCAsyncSignMethod.asmPKCS1, Pars, SBUtils.__Global.EmptyArray<byte>());
			return result;
		}

		/// <summary>
		/// Initiates async operation
		/// </summary>
		/// <param name="UserData">User data to pack into async state object</param>
		/// <returns>Async state object</returns>
		public SBDC.TElDCAsyncState InitiateAsyncOperation(byte[] UserData)
		{
			TElPDFDocument __self = this;
			// PKCS#1 is used with no parameters and the caller's user data.
			SBDC.TElDCAsyncState result = __self.InternalInitiateAsyncOperation(SBDC.TSBDCAsyncSignMethod.asmPKCS1, null, UserData);
			return result;
		}

		/// <summary>
		/// Initiates async operation
		/// </summary>
		/// <param name="AsyncSignMethod">Async sign method</param>
		/// <param name="UserData">User data to pack into async state object</param>
		/// <returns>Async state object</returns>
		public SBDC.TElDCAsyncState InitiateAsyncOperation(SBDC.TSBDCAsyncSignMethod AsyncSignMethod, byte[] UserData)
		{
			TElPDFDocument __self = this;
			// The caller's method and user data are used, with no parameters.
			SBDC.TElDCAsyncState result = __self.InternalInitiateAsyncOperation(AsyncSignMethod, null, UserData);
			return result;
		}

		/// <summary>
		/// Initiates async operation
		/// </summary>
		/// <param name="Pars">Extra parameters for the algorithm</param>
		/// <param name="UserData">User data to pack into async state object</param>
		/// <returns>Async state object</returns>
		public SBDC.TElDCAsyncState InitiateAsyncOperation(SBDCSec.TElDCParameters Pars, byte[] UserData)
		{
			TElPDFDocument __self = this;
			// PKCS#1 is used with both the caller's parameters and the caller's user data.
			SBDC.TElDCAsyncState result = __self.InternalInitiateAsyncOperation(SBDC.TSBDCAsyncSignMethod.asmPKCS1, Pars, UserData);
			return result;
		}

		/// <summary>
		/// Completes an asynchronous operation
		/// </summary> 
		public void CompleteAsyncOperation(System.IO.Stream Stream, SBDC.TElDCAsyncState AsyncState, TElPDFSecurityHandler Handler)
		{
			// The handler turns the async state back into a serialized RDN blob whose attributes
			// give the offset and length of the placeholder in Stream. The placeholder's text is
			// read, hex-decoded, passed to the handler to finish the signature, and the result is
			// written back over it.
			TElPDFDocument __self = this;

			// A handler is required, because both extracting the state and completing the
			// signature go through it.
			if (Handler == null)
				throw new SBPDFCore.EElPDFError(721154, "Security handler not found");

			byte[] state = Handler.ExtractAsyncData(AsyncState);
			byte[] data = null;
			byte[] outSig = null;
			string signature = null;
			long offset;
			int length;
			int i;

			SBRDN.TElRelativeDistinguishedName StateRDN = new SBRDN.TElRelativeDistinguishedName();

			try
			{
				// The RDN is loaded only for a non-empty state. With empty state, the RDN has no
				// attributes, offset and length stay at -1, and the validation below rejects the
				// call.
				if (((state != null) && (state.Length > 0)))
					StateRDN.LoadFromBuffer(state, 0, ((state) != null ? state.Length : 0), false);

				try
				{
					offset = -1;
					length = -1;
					// Attributes are matched by OID. If an OID appears more than once, the last
					// value read wins.
					for (i = 0; i <= (StateRDN.Count - 1); i++)
					{
						if (SBBufferUtils.__Global.CompareContent(StateRDN.get_OIDs(i), __Global.SB_OID_DC_PDF_SIGNATURE_OFFSET))
							offset = SBStrUtils.__Global.StrToInt64(SBUtils.__Global.StringOfBytes(StateRDN[i]));
						
						else if (SBBufferUtils.__Global.CompareContent(StateRDN.get_OIDs(i), __Global.SB_OID_DC_PDF_SIGNATURE_LENGTH))
							length = SBStrUtils.__Global.StrToInt(SBUtils.__Global.StringOfBytes(StateRDN[i]));
						
					}

					// Both values must have been found, and the region must lie inside the stream.
					// For example, offset 1000 with length 8192 needs a stream of at least 9192
					// bytes.
					if (((offset < 0) || (length < 0)) || ((length + offset) > SBStreams.__Global.StreamSize(Stream)))
						throw new SBPDFCore.EElPDFError(721211, "Bad asynchronous operation state");

					// Reading begins one byte past the stored offset. The state buffer is reused,
					// resized to exactly length bytes.
					Stream.Position = offset + 1;
					SBUtils.__Global.SetLength(ref state, length);
					SBStreams.__Global.StreamRead(Stream, state);
					// The placeholder's text is hex-decoded into data, which is the input the
					// handler needs to complete the signature.
					data = SBEncoding.__Global.Base16DecodeString(SBUtils.__Global.StringOfBytes(state));
				}
				catch (Exception E)
				{
					// If DefaultExceptionHandler returns true, the original exception is rethrown.
					// Otherwise, any parsing, range or read failure is reported as the generic
					// error 721211.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, __self.InternalObjectID))
						throw;

					throw new SBPDFCore.EElPDFError(721211, "Bad asynchronous operation state");
				}

				// This call sits outside the inner try, so exceptions from the handler reach the
				// caller unchanged.
				outSig = Handler.CompleteAsyncSign(data, AsyncState);

				// The string form of the signature is what gets written. Its length must not
				// exceed the placeholder length: with length 8192, a 8193-character result raises
				// error 721176.
				signature = SBBufferUtils.__Global.BinaryToString(outSig);
				if (((signature) != null ? signature.Length : 0) > length)
					throw new SBPDFCore.EElPDFError(721176, "No enough space for signature");

				outSig = SBUtils.__Global.BytesOfString(signature);

				// The result is written from the same position the placeholder was read from. A
				// shorter result overwrites only the leading part of the placeholder.
				Stream.Position = offset + 1;
				SBStreams.__Global.StreamWrite(Stream, outSig);
			}
			finally
			{
				// This cleanup runs on every path, freeing the RDN and releasing every working
				// buffer and the string.
				object RDNObj = StateRDN;
				SBUtils.__Global.FreeAndNil(ref RDNObj);
				StateRDN = null;
				SBUtils.__Global.ReleaseArray<Byte>(ref state);
				SBUtils.__Global.ReleaseArray<Byte>(ref data);
				SBUtils.__Global.ReleaseArray<Byte>(ref outSig);
				SBUtils.__Global.ReleaseString(ref signature);
			}
		}

		/// <summary>
		/// Adds a vendor extension registration to the document catalog
		/// </summary>
		/// <param name="ExtensionName">Extension name</param>
		/// <param name="DeveloperExtension">Developer extension</param>
		/// <param name="BaseVersion">Document version</param>
		/// <param name="ExtensionLevel">Extension level</param>
		/// <param name="ExtensionRevision">Extension revision</param>
		/// <param name="URL">URL of the specification</param>
		/// <param name="SkipIfExtensionExists">Suppress this call when TRUE and the extension is already registered</param>
		public void AddVendorExtension(string ExtensionName, bool DeveloperExtension, string BaseVersion, int ExtensionLevel, string ExtensionRevision, string URL, bool SkipIfExtensionExists)
		{
			TElPDFDocument __self = this;

			{
				// versionInfo bundles the request and is passed by ref to MatchesExtension,
				// ParseVersion and CreateExtensionDictionary.
				TElPDFDocument.VersionInfo versionInfo = new TElPDFDocument.VersionInfo();

				versionInfo.BaseVersion = BaseVersion;
				versionInfo.ExtensionLevel = ExtensionLevel;
				versionInfo.DeveloperExtension = DeveloperExtension;
				versionInfo.ExtensionRevision = ExtensionRevision;
				versionInfo.Document = this;
				versionInfo.URL = URL;

				
				// Take doc catalog
				var docCatalog = __self.GetDocumentCatalog();
				// Without a catalog there is nowhere to register the extension, so the document is
				// treated as invalid.
				if (docCatalog == null)
					throw new EElPDFDocumentError(720973, "Invalid document ({0})", "Bad document catalog");


				// Get extensions dictionary
				SBPDFCore.TElPDFDictionary extensionsDictionary = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(docCatalog, "Extensions", false);
				if (extensionsDictionary == null)
				{
					// Create extensions dictionary
					extensionsDictionary = new SBPDFCore.TElPDFDictionary(FPDFFile);
					// A missing Extensions dictionary is created and attached. If the catalog sits
					// in an indirect object, that wrapper gets XrefAdd, the same call
					// CreateIndirectObject makes for new objects.
					docCatalog.Add("Extensions", extensionsDictionary);

					if (docCatalog.Parent is SBPDFCore.TElPDFIndirect)
						(docCatalog.Parent as SBPDFCore.TElPDFIndirect).XrefAdd();
				}
				
				var extensionInfoObj = extensionsDictionary.GetItemByName(ExtensionName);

				// The skip applies only when the existing entry is a dictionary or an array. An
				// entry of any other type is still replaced, even when SkipIfExtensionExists is
				// true.
				if ((extensionInfoObj != null) && SkipIfExtensionExists &&
					((extensionInfoObj is SBPDFCore.TElPDFDictionary) ||
					(extensionInfoObj is SBPDFCore.TElPDFArray)))
					return;

				// A single existing dictionary is left alone if it already matches the request.
				if (extensionInfoObj is SBPDFCore.TElPDFDictionary)
				{
					var extensionDic = extensionInfoObj as SBPDFCore.TElPDFDictionary;
					if (MatchesExtension(ref versionInfo, extensionDic))
						return;

					// Check whether the existing extension info must be replaced
					if (__self.DocumentVersion < 200)
					{
						string baseVersion = SBPDFCore.__Global.GetNameObjectFromDictionary(extensionDic, "BaseVersion", "", false);
						int d1 = ParseVersion(ref versionInfo, baseVersion);
						int d2 = ParseVersion(ref versionInfo, versionInfo.BaseVersion);
						bool doReplace = false;
						if ((d1 > 0) && (d1 == d2))
						{
							int cmp = SBPDFCore.__Global.GetIntObjectFromDictionary(extensionDic, "ExtensionLevel", 0, false);
							if (cmp < versionInfo.ExtensionLevel)
								doReplace = true;
						}
						else if (d1 < d2)
							doReplace = true;

						if (doReplace)
						{
							extensionsDictionary.RemoveItemByName(ExtensionName);
							extensionDic = CreateExtensionDictionary(ref versionInfo);
							extensionsDictionary.Add(ExtensionName, extensionDic);
						}
					}
					else
					{
						// At version 200 or later, the existing dictionary is copied into a new
						// array, followed by the new dictionary, so both registrations stay listed
						// under the same name.
						var newExtensionInfoArr = new SBPDFCore.TElPDFArray(FPDFFile);
						newExtensionInfoArr.Add((extensionInfoObj as SBPDFCore.TElPDFDictionary).CreateCopy());

						extensionDic = CreateExtensionDictionary(ref versionInfo);
						newExtensionInfoArr.Add(extensionDic);
						extensionsDictionary.RemoveItemByName(ExtensionName);
						extensionsDictionary.Add(ExtensionName, newExtensionInfoArr);
					}
				}
				else if (extensionInfoObj is SBPDFCore.TElPDFArray)
				{
					var extensionInfoArr = extensionInfoObj as SBPDFCore.TElPDFArray;
					// Appending to an existing array happens only when no dictionary element in it
					// already matches. Elements that are not dictionaries are ignored by the
					// match.
					for (int i = 0; i <= (int)(extensionInfoArr.Count - 1); i++)
					{
						extensionInfoObj = extensionInfoArr[i];
						if ((extensionInfoObj is SBPDFCore.TElPDFDictionary) && MatchesExtension(ref versionInfo, extensionInfoObj as SBPDFCore.TElPDFDictionary))
							return;
					}
					
					SBPDFCore.TElPDFDictionary extensionDic = CreateExtensionDictionary(ref versionInfo);
					extensionInfoArr.Add(extensionDic);
				}
				else
				{
					// This covers an absent entry or one of an unexpected type. A non-null entry
					// is removed first, so the name maps only to the new dictionary.
					if (extensionInfoObj != null)
						extensionsDictionary.RemoveItemByName(ExtensionName);

					SBPDFCore.TElPDFDictionary newExtensionDic = CreateExtensionDictionary(ref versionInfo);
					extensionsDictionary.Add(ExtensionName, newExtensionDic);
				}
				// The catalog's indirect wrapper is passed to XrefAdd again after the Extensions
				// content changes.
				if (docCatalog.Parent is SBPDFCore.TElPDFIndirect)
					(docCatalog.Parent as SBPDFCore.TElPDFIndirect).XrefAdd();
			}
		}

		/// <summary>
		/// Reloads revocation info from the DSS
		/// </summary>
		public void ReloadRevocationInfoFromDSS()
		{
			TElPDFDocument __self = this;
			// FDSSRevocationInfo is refilled from the DSS, and it is the same object exposed by
			// the DSSRevocationInfo property.
			__self.ExtractRevocationInfoFromDSS(FDSSRevocationInfo);

		}

		/// <summary>
		/// Add a PDFObject to the Cross-reference table
		/// </summary>
		/// <param name="Obj">Pdf Object to be added to Cross-reference table</param>
		/// <param name="ObjNum">Object Index in the file will be owned</param>
		/// <param name="GenNum">Generation level of Object to be added</param>
		public SBPDFCore.TElPDFIndirect CreateIndirectObject(SBPDFCore.TElPDFObject Obj, ref int ObjNum, ref int GenNum)
		{
			TElPDFDocument __self = this;

			// An object with no trailing bytes gets the file's newline as its After bytes.
			if ((Obj.After == null) || (((Obj.After) != null ? Obj.After.Length : 0) == 0))
				Obj.After = SBUtils.__Global.BytesOfString(FPDFFile.NewLine);
			SBPDFCore.TElPDFIndirect result = new SBPDFCore.TElPDFIndirect(FPDFFile);
			result.Obj = Obj;

			// The incoming ObjNum and GenNum values are ignored, as the parameters are outputs
			// only. The number is always FLastObjectNum + 1 with generation 0. For example, with
			// FLastObjectNum at 41, the object becomes number 42, the count is set to 43, and
			// FLastObjectNum ends at 42.
			result.ObjNumber = FLastObjectNum + 1;
			result.GenNumber = 0;

			ObjNum = result.ObjNumber;
			GenNum = result.GenNumber;

			// The wrapper is added to the file and the cross-reference table before the counters
			// advance.
			FPDFFile.Add(result);
			result.XrefAdd();
			__self.SetObjectCount(FLastObjectNum + 2);
			FLastObjectNum++;
			return result;
		}

		/// <summary>
		/// Creates an indirect reference
		/// </summary>
		/// <param name="ObjNum">Referenced object number</param>
		/// <param name="GenNum">Referenced object generation number</param>
		/// <returns>Created indirect reference</returns>
		public SBPDFCore.TElPDFRef CreateReference(int ObjNum, int GenNum)
		{
			SBPDFCore.TElPDFRef result = new SBPDFCore.TElPDFRef(FPDFFile);
			// This only builds a reference object carrying the numbers. It does not check that
			// such an object exists.
			result.SetNumbers(ObjNum, GenNum);
			return result;
		}

		/// <summary>
		/// Retrieves pages of the document
		/// </summary>
		/// <param name="Index">Page number to retrieve</param>
		/// <returns>Page information</returns>
		[System.Runtime.CompilerServices.IndexerName("PageInfos")]
		public TElPDFPageInfo this[int Index]
		{
			// Exposed to other languages under the name PageInfos through IndexerName.
			get
			{
				TElPDFDocument __self = this;
				return __self.GetPageInfo(Index);
			}
		}

		/// <summary>
		/// Retrieves signatures of the document
		/// </summary>
		/// <param name="Index">Index</param>
		[System.Runtime.CompilerServices.SpecialName]
		public TElPDFSignature get_Signatures(int Index)
		{
			// SpecialName marks this and the following get_ methods as accessor-style methods that
			// read from the document's lists.
			TElPDFDocument __self = this;
			return __self.GetSignatureEntry(Index);
		}

		/// <summary>
		///	Retrieves attached files
		/// </summary>
		/// <param name="Index">Index</param>
		[System.Runtime.CompilerServices.SpecialName]
		public TElPDFFileAttachment get_AttachedFiles(int Index)
		{
			TElPDFDocument __self = this;
			return __self.GetAttachedFile(Index);
		}

		/// <summary>
		/// Retrieves empty signature fields
		/// </summary>
		/// <param name="Index">Index</param>
		[System.Runtime.CompilerServices.SpecialName]
		public TElPDFSignatureInfo get_EmptySignatureFields(int Index)
		{
			TElPDFDocument __self = this;
			return __self.GetEmptySignatureField(Index);
		}

		/// <summary>
		/// Retrieves document requirements
		/// </summary>
		/// <param name="Index">Index</param>
		[System.Runtime.CompilerServices.SpecialName]
		public TElPDFRequirement get_DocumentRequirements(int Index)
		{
			TElPDFDocument __self = this;
			return __self.GetDocumentRequirement(Index);
		}




		/// <summary>
		/// Retrieves document ID array from document file
		/// </summary>
		public SBPDFCore.TElPDFArray DocumentID
		{
			get
			{
				TElPDFDocument __self = this;
				return __self.GetDocumentID();
			}
		}

		/// <summary>
		/// Specifies document version
		/// </summary>
		public int DocumentVersion
		{
			get
			{
				TElPDFDocument __self = this;
				// The version is read and written through GetDocumentVersion and
				// SetDocumentVersion. AddVendorExtension compares this value against 200.
				return __self.GetDocumentVersion();
			}
			set {
				TElPDFDocument __self = this;
				__self.SetDocumentVersion(value);
			}
		}

		/// <summary>
		/// Returns empty signature fields' count
		/// </summary>
		public int EmptySignatureFieldCount
		{
			get
			{
				TElPDFDocument __self = this;
				return __self.GetEmptySignatureFieldCount();
			}
		}

		/// <summary>
		/// Specifies whether the document is decrypted
		/// </summary>
		public bool Decrypted
		{
			get
			{
				// This returns the stored flag directly, without recomputing it.
				return FDecrypted;
			}
		}

		/// <summary>
		/// Specifies whether the document is encrypted
		/// </summary>
		public bool Encrypted
		{
			get
			{
				TElPDFDocument __self = this;
				// Unlike Decrypted, this is computed by GetEncrypted on each read.
				return __self.GetEncrypted();
			}
		}

		/// <summary>
		/// Sets a new encryption handler for the PDF document
		/// </summary>
		public TElPDFSecurityHandler EncryptionHandler
		{
			get
			{
				// The getter returns the field directly, while the setter goes through SetHandler.
				return FHandler;
			}
			set {
				TElPDFDocument __self = this;
				__self.SetHandler(value);
			}
		}

		/// <summary>
		/// Specifies whether the document has already opened
		/// </summary>
		public bool Opened
		{
			get
			{
				return FOpened;
			}
		}

		/// <summary>
		/// Retrieves document requirement count
		/// </summary>
		public int DocumentRequirementCount
		{
			get
			{
				TElPDFDocument __self = this;
				return __self.GetDocumentRequirementCount();
			}
		}

		/// <summary>
		/// Retrieves page info count
		/// </summary>
		public int PageInfoCount
		{
			get
			{
				TElPDFDocument __self = this;
				return __self.GetPageInfoCount();
			}

		}

		/// <summary>
		/// Retrieves signature entries count
		/// </summary>
		public int SignatureCount
		{
			get
			{
				TElPDFDocument __self = this;
				return __self.GetSignatureEntryCount();
			}
		}

		/// <summary>
		/// Specifies whether the document is signed
		/// </summary>
		public bool Signed
		{
			get
			{
				TElPDFDocument __self = this;
				return __self.GetSigned();
			}
		}

		/// <summary>
		/// Retrieves attached file count
		/// </summary>
		public int AttachedFileCount
		{
			get
			{
				TElPDFDocument __self = this;
				return __self.GetAttachedFileCount();
			}
		}

		/// <summary>
		/// Specifies whether page assembly is needed
		/// </summary>
		public int AssemblyOptions
		{
			get
			{
				return FAssemblyOptions;
			}
			set {
				// The value is stored as given, with no validation.
				FAssemblyOptions = value;
			}
		}

		
		/// <summary>
		/// Retrieves document root
		/// </summary>
		public SBPDFCore.TElPDFArray DocumentRoot
		{
			get
			{
				TElPDFDocument __self = this;
				return __self.GetDocumentRoot();
			}
		}

		/// <summary>
		/// Retrieves document catalog
		/// </summary>
		public SBPDFCore.TElPDFDictionary DocumentCatalog
		{
			get
			{
				TElPDFDocument __self = this;
				return __self.GetDocumentCatalog();
			}
		}

		/// <summary>
		/// Retrieves document info dictionary
		/// </summary>
		public SBPDFCore.TElPDFDictionary DocumentInfoDictionary
		{
			get
			{
				TElPDFDocument __self = this;
				return __self.GetDocumentInfoDictionary();
			}
		}

		/// <summary>
		/// Contains the internal SBPDFCore.TElPDFFile object
		/// </summary>
		public SBPDFCore.TElPDFFile PDFFile
		{
			get
			{
				return FPDFFile;
			}
		}

		/// <summary>
		/// Specifies the decryption mode
		/// </summary>
		public short DecryptionMode
		{
			get
			{
				return FDecryptionMode;
			}
			set {
				TElPDFDocument __self = this;
				// Writes go through SetDecryptionMode, while reads return the stored field.
				__self.SetDecryptionMode(value);
			}
		}

		/// <summary>
		/// Instructs the library to save the document using Adobe 8 compatible format
		/// </summary>
		public bool Adobe8Compatibility
		{
			get
			{
				return FAdobe8Compatibility;
			}
			set {
				FAdobe8Compatibility = value;
			}
		}

		/// <summary>
		/// Tells the library to keep the structure tagging in sync with the semantics of the marked content on update.
		/// </summary>
		public bool AutoUpdatePDFUAStructureTagging
		{
			get
			{
				return FAutoUpdatePDFUAStructureTagging;
			}
			set {
				FAutoUpdatePDFUAStructureTagging = value;
			}
		}

		/// <summary>
		/// Instructs the library to load signature fields from the document pages
		/// </summary>
		public bool ExtractSignaturesFromPages
		{
			get
			{
				return FExtractSignaturesFromPages;
			}
			set {
				FExtractSignaturesFromPages = value;
			}
		}

		/// <summary>
		/// Adds the custom data name to document signatures
		/// </summary>
		public string SignatureCustomDataName
		{
			get
			{
				return FSignatureCustomDataName;
			}
			set {
				FSignatureCustomDataName = value;
			}
		}

		/// <summary>
		/// Specifies legal content attestation information
		/// </summary>
		public TElPDFLegalContentAttestation LegalContentAttestation
		{
			get
			{
				return FLegalContentAttestation;
			}
		}

		/// <summary>
		/// Contains revocation info for document-level timestamps
		/// </summary>
		public TElPDFPublicKeyRevocationInfo DSSRevocationInfo
		{
			get
			{
				return FDSSRevocationInfo;
			}
		}

		/// <summary>
		/// Specifies the C14N XML document representing the XMP metadata
		/// </summary>
		public byte[] XMPMetadataContent
		{
			get
			{
				TElPDFDocument __self = this;
				return __self.GetXMPMetadataContent();
			}
			set {
				TElPDFDocument __self = this;
				__self.SetXMPMetadataContent(value);
			}
		}

		public bool ActivateSecurityHandlers
		{
			get
			{
				return FActivateSecurityHandlers;
			}
			set
			{
				FActivateSecurityHandlers = value;
			}
		}

		public bool OwnActivatedSecurityHandlers
		{
			get
			{
				return FOwnActivatedSecurityHandlers;
			}
			set
			{
				FOwnActivatedSecurityHandlers = value;
			}
		}

		public bool Compress
		{
			get
			{
				return FCompress;
			}
			set
			{
				FCompress = value;
			}
		}

		public event SBPDFCore.TSBPDFProgressEvent OnProgress
		{
			// add and remove rebuild the multicast delegate stored in the backing field. Removing
			// a handler that was never added leaves the delegate unchanged.
			add { FOnProgress = (SBPDFCore.TSBPDFProgressEvent) System.Delegate.Combine(FOnProgress, value); }
			remove { FOnProgress = (SBPDFCore.TSBPDFProgressEvent) System.Delegate.Remove(FOnProgress, value); }
		}
		public event SBPDFCore.TSBPDFCreateTemporaryStreamEvent OnCreateTemporaryStream
		{
			add { FOnCreateTemporaryStream = (SBPDFCore.TSBPDFCreateTemporaryStreamEvent) System.Delegate.Combine(FOnCreateTemporaryStream, value); }
			remove { FOnCreateTemporaryStream = (SBPDFCore.TSBPDFCreateTemporaryStreamEvent) System.Delegate.Remove(FOnCreateTemporaryStream, value); }
		}
		public event SBPDFCore.TSBPDFDecryptionInfoNeededEvent OnDecryptionInfoNeeded
		{
			add { FOnDecryptionInfoNeeded = (SBPDFCore.TSBPDFDecryptionInfoNeededEvent) System.Delegate.Combine(FOnDecryptionInfoNeeded, value); }
			remove { FOnDecryptionInfoNeeded = (SBPDFCore.TSBPDFDecryptionInfoNeededEvent) System.Delegate.Remove(FOnDecryptionInfoNeeded, value); }
		}
		public event TSBPDFBeforeSignDocumentEvent OnBeforeSign
		{
			add { FOnBeforeSign = (TSBPDFBeforeSignDocumentEvent) System.Delegate.Combine(FOnBeforeSign, value); }
			remove { FOnBeforeSign = (TSBPDFBeforeSignDocumentEvent) System.Delegate.Remove(FOnBeforeSign, value); }
		}
		public event TSBPDFPrepareSignatureWidgetEvent OnPrepareSignatureWidget
		{
			add { FOnPrepareSignatureWidget = (TSBPDFPrepareSignatureWidgetEvent) System.Delegate.Combine(FOnPrepareSignatureWidget, value); }
			remove { FOnPrepareSignatureWidget = (TSBPDFPrepareSignatureWidgetEvent) System.Delegate.Remove(FOnPrepareSignatureWidget, value); }
		}


		internal bool HasSignatureObject(SBPDFCore.TElPDFObject SigObj)
		{
			int i;
			bool result = false;
			// This is a linear scan that compares each entry's FObject by reference with SigObj
			// and stops at the first hit.
			for (i = 0; i <= (FSignatureEntries.Count - 1); i++)
			{
				if ((FSignatureEntries[i] as TElPDFSignature).FObject == SigObj)
				{
					result = true;
					break;
				}
			}
			return result;
		}

		internal string BuildFullFieldName(SBPDFCore.TElPDFDictionary ADict, string ALocalName)
		{
			SBPDFCore.TElPDFDictionary ParentDict, NextDict;
			SBPDFCore.TElPDFObject ParentDictObj;
			string FieldName;

			string result = ALocalName;
			ParentDict = ADict;
			// The method walks up the Parent chain, prepending each non-empty T name with a dot.
			// For example, local "Sig1" under parent "Form" under "Root" gives "Root.Form.Sig1".
			while (ParentDict != null)
			{
				ParentDictObj = ParentDict.GetItemByName("Parent");
				ParentDictObj = SBPDFCore.__Global.UnwrapPDFObject(ParentDictObj);
				if (ParentDictObj is SBPDFCore.TElPDFDictionary)
					NextDict = ParentDictObj as SBPDFCore.TElPDFDictionary;
				else
					NextDict = null;
				
				// A dictionary whose Parent is itself ends the walk, so that case cannot loop.
				if (NextDict == ParentDict)
					ParentDict = null;
				else
					ParentDict = NextDict;
				
				if (ParentDict != null)
				{
					FieldName = SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary(ParentDict, "T", false));
					
					if (((FieldName) != null ? FieldName.Length : 0) > 0)
						result = FieldName + "." + result;
				}
			}
			return result;
		}

		internal static short ConvertAllowedChanges(ref TElPDFDocument.ProcessedDictionaryState a, int P)
		{
			short result;
			// P value 3 maps to 3 and 2 maps to 1. Any other value, including 1, maps to 0.
			if (P == 3)
				result = 3;
			else if (P == 2)
				result = 1;
			else
				result = 0;
			return result;
		}

		internal static void LoadSignatureReferences(ref TElPDFDocument.ProcessedDictionaryState a, SBPDFCore.TElPDFArray References, TElPDFSignature Entry)
		{
			int i;
			SBPDFCore.TElPDFObject Obj;
			TElPDFSigRefEntry RefEntry;

			// Every reference must unwrap to a dictionary, or error 721186 is thrown.
			// FMDPHashAlgorithm is overwritten by each entry, so the last one wins, and
			// AllowedChanges is set only for entries whose TransformMethod is 1.
			for (i = 0; i <= (int)(References.Count - 1); i++)
			{
				Obj = References[i];
				Obj = SBPDFCore.__Global.UnwrapPDFObject(Obj);
				if (Obj is SBPDFCore.TElPDFDictionary)
				{
					RefEntry = Entry.AddEntry();
					RefEntry.LoadFromDictionary(Obj as SBPDFCore.TElPDFDictionary);
					Entry.FMDPHashAlgorithm = RefEntry.DigestMethod;
					if (RefEntry.TransformMethod == 1)
					{
						Entry.AllowedChanges = ConvertAllowedChanges(ref a, RefEntry.FP);
					}
				}
				else
					throw new EElPDFDocumentError(721186, "Invalid signature information");
			}
		}

		internal static SBPDFCore.TElPDFDictionary FindSignatureFieldRecursive(ref TElPDFDocument.ProcessedDictionaryState a, SBPDFCore.TElPDFObject FieldRef, SBPDFCore.TElPDFArray FieldArray)
		{
			SBPDFCore.TElPDFObject RefObj, KidsObj, FTObj;
			int i;

			SBPDFCore.TElPDFDictionary result = null;
			RefObj = SBPDFCore.__Global.UnwrapPDFObject(FieldRef);
			// A node is skipped if it is not a dictionary or is already in a.Processed, so shared
			// or repeated fields are visited once.
			if (!(RefObj is SBPDFCore.TElPDFDictionary) || (a.Processed.IndexOf(RefObj) >= 0))
				return result;
			a.Processed.Add(RefObj);

			KidsObj = (RefObj as SBPDFCore.TElPDFDictionary).GetItemByName("Kids");
			KidsObj = SBPDFCore.__Global.UnwrapPDFObject(KidsObj);
			if (KidsObj is SBPDFCore.TElPDFArray)
			{
				// Kids are searched from last to first, depth-first, and a match in a descendant
				// is returned before the node's own V is checked.
				for (i = (int)((KidsObj as SBPDFCore.TElPDFArray).Count - 1); i >= 0; i--)
				{
					result = FindSignatureFieldRecursive(ref a, (KidsObj as SBPDFCore.TElPDFArray)[i], KidsObj as SBPDFCore.TElPDFArray);
					if (result != null)
						return result;
				}
			}

			FTObj = (RefObj as SBPDFCore.TElPDFDictionary).GetItemByName("V");
			FTObj = SBPDFCore.__Global.UnwrapPDFObject(FTObj);
			// A field matches when its unwrapped V is the very same object as a.Dictionary.
			if (FTObj is SBPDFCore.TElPDFDictionary && (FTObj == a.Dictionary))
				result = RefObj as SBPDFCore.TElPDFDictionary;

			return result;
		}

		internal static SBPDFCore.TElPDFDictionary FindAcroFormSignatureField(ref TElPDFDocument.ProcessedDictionaryState a)
		{
			SBPDFCore.TElPDFObject RootObject, AcroObj, FieldsObj;
			int i;

			SBPDFCore.TElPDFDictionary result = null;
			RootObject = a.Document.FPDFFile.Trailer.GetItemByName("Root");
			// Root must be a reference that resolves to a dictionary. In every other case, the
			// result is null.
			if ((RootObject == null) || !(RootObject is SBPDFCore.TElPDFRef) || ((RootObject as SBPDFCore.TElPDFRef).Obj == null) || !((RootObject as SBPDFCore.TElPDFRef).Obj.Obj is SBPDFCore.TElPDFDictionary))
				return result;
			RootObject = (RootObject as SBPDFCore.TElPDFRef).Obj.Obj;
			AcroObj = (RootObject as SBPDFCore.TElPDFDictionary).GetItemByName("AcroForm");
			AcroObj = SBPDFCore.__Global.UnwrapPDFObject(AcroObj);
			if (!(AcroObj is SBPDFCore.TElPDFDictionary))
				return result;
			FieldsObj = (AcroObj as SBPDFCore.TElPDFDictionary).GetItemByName("Fields");
			FieldsObj = SBPDFCore.__Global.UnwrapPDFObject(FieldsObj);
			if (!(FieldsObj is SBPDFCore.TElPDFArray))
				return result;
			// a.Processed exists only for the duration of the search and is freed and reset to
			// null afterwards, even when an exception occurs.
			a.Processed = new ArrayList();
			try
			{
				// Top-level fields are also scanned from the end, and the first match found is
				// returned.
				for (i = (int)((FieldsObj as SBPDFCore.TElPDFArray).Count - 1); i >= 0; i--)
				{
					result = FindSignatureFieldRecursive(ref a, (FieldsObj as SBPDFCore.TElPDFArray)[i], FieldsObj as SBPDFCore.TElPDFArray);
					if (result != null)
						break;
				}
			}
			finally
			{
				object ProcessedObj = a.Processed;
				SBUtils.__Global.FreeAndNil(ref ProcessedObj);
				a.Processed = null;
			}

			return result;
		}

		internal SBPDFCore.TElPDFArray GetRequirementsArray()
		{
			TElPDFDocument __self = this;

			SBPDFCore.TElPDFDictionary DocCatalog;
			SBPDFCore.TElPDFObject ReqObj;

			SBPDFCore.TElPDFArray result = null;
			DocCatalog = __self.GetDocumentCatalog();
			if (DocCatalog != null)
			{
				ReqObj = DocCatalog.GetItemByName("Requirements");
				// A missing Requirements entry yields null. One that is present but does not
				// unwrap to an array raises error 720976.
				if (ReqObj != null)
				{
					ReqObj = SBPDFCore.__Global.UnwrapPDFObject(ReqObj);
					if (!(ReqObj is SBPDFCore.TElPDFArray))
						throw new EElPDFDocumentError(720976, "Invalid document ({0})", "Invalid requirements dictionary");
					result = ReqObj as SBPDFCore.TElPDFArray;
				}

			}
			return result;
		}

		internal static void CollectOpaqueObjects(ref TElPDFDocument.CopyOptions a, ArrayList ComplexList, SBDictionary.TElHashSet OpaqueObjHashSet)
		{
			int i;
			int j = 0;
			int Progress;
			int LastProgress = 0;
			SBPDFCore.TElPDFObject Obj;
			SBPDFCore.TElPDFDictionary Dict;

			// ComplexList serves as a breadth-first work queue that grows while j walks it. The
			// loop ends when j catches up with the list's count.
			while (ComplexList.Count > j)
			{
				Obj = (ComplexList[j] as SBPDFCore.TElPDFObject);

				if ((Obj is SBPDFCore.TElPDFString) && a.IncludeStrings)
					OpaqueObjHashSet.Add(Obj);
				else if (Obj is SBPDFCore.TElPDFStream)
				{
					// A stream is recorded only when IncludeStreams is set, but its dictionary
					// values are always queued. Strings are recorded only when IncludeStrings is
					// set.
					if (a.IncludeStreams)
						OpaqueObjHashSet.Add(Obj);

					Dict = (Obj as SBPDFCore.TElPDFStream).Dict;
					for (i = 0; i <= (int)(Dict.Count - 1); i++)
						ComplexList.Add(Dict[i]);
				}
				else if (Obj is SBPDFCore.TElPDFDictionary)
				{
					Dict = (Obj as SBPDFCore.TElPDFDictionary);
					for (i = 0; i <= (int)(Dict.Count - 1); i++)
						ComplexList.Add(Dict[i]);
				}
				else if (Obj is SBPDFCore.TElPDFArray)
				{
					for (i = 0; i <= (int)((Obj as SBPDFCore.TElPDFArray).Count - 1); i++)
						ComplexList.Add((Obj as SBPDFCore.TElPDFArray)[i]);
				}

				j++;
				// Progress is held from falling, because a growing list can lower the ratio
				// j/Count. It maps onto 45 to 84 of the overall scale. For example, j = 50 and
				// Count = 200 give 25, and 45 + 25*39/100 = 54.
				Progress = (int)(((long)j * 100) / ComplexList.Count);
				if (Progress < LastProgress)
					Progress = LastProgress;

				LastProgress = Progress;
				// A false return from DoProgress stops the walk with error 720901.
				if (!a.Document.DoProgress(45 + (Progress * 39) / 100))
					throw new EElPDFDocumentError(720901, "Operation was interrupted by user");
			}
		}
	}
}
