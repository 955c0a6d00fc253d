/*
 * Reads the security and structure details of a loaded PDF file into the document's fields.
 * ExtractSecurityInformation can free the current handler first, then looks for an Encrypt
 * dictionary in the trailer. If one exists, the document is marked encrypted and
 * ExtractEncryptionInformation sets up a handler from it; if not, file signature information is
 * read instead. ExtractFileInformation detects linearization, works out the highest object number,
 * and gathers pages, requirements and, for unencrypted files, attachments. Handlers created on
 * demand are recorded in FActivatedSecurityHandlers, and ClearSecurityInformation takes the
 * current one out of that list before freeing it.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using System;
using System.IO;
using System.Runtime.CompilerServices;

using SBBaseClasses;
using SBCustomCertStorage;

using SBEncoding;
using SBPDFCore;






using SBRandom;
using SBUtils;

using SBStreams;
using SBX509;
using SBASN1;
using SBASN1Tree;
using SBPKCS12;


using SBMessages;
using SBStringList;




using SBLists;
using SBSharedResource;
using SBTypes;







using SBDC;
using SBDCSec;
using SBCAdES;

using SBPAdES;



using SBOCSPClient;
using Pdf;




using SBCMS;

namespace Pdf
{
	// TElPDFDocument component class
	/// <summary>
	/// Implements a PDF document.
	/// Using TElPDFDocument you can work with PDF content: encrypt the document, 
	/// decrypt the document, check the validity of digital signatures. 
	/// </summary>
	[PopulateAsyncMethods(true)]
	public partial class TElPDFDocument : TSBControlBase
	{
		protected internal TElPDFFile FPDFFile;
		protected internal TElPDFSecurityHandler FHandler;
		protected internal ArrayList FSignatureEntries;
		protected internal ArrayList FRemovedSignatures;
		protected internal Stream FStream;
		/// <summary>
		/// Highest object number in use; ExtractFileInformation sets it to the larger of the
		/// trailer-derived value and the file's own count.
		/// </summary>
		protected internal int FLastObjectNum;
		protected internal TElStringList FUsedSignatureNames;
		protected internal Boolean FLinearized;
		protected internal Boolean FActivateSecurityHandlers;
		protected internal Boolean FOwnActivatedSecurityHandlers;
		/// <summary>
		/// Holds handlers obtained from GetEncryptionSecurityHandler, so the current one is taken
		/// out before it is freed.
		/// </summary>
		protected internal ArrayList FActivatedSecurityHandlers;
		protected internal TSBPDFProgressEvent FOnProgress;
		protected internal TSBPDFCreateTemporaryStreamEvent FOnCreateTemporaryStream;
		protected internal TSBPDFDecryptionInfoNeededEvent FOnDecryptionInfoNeeded;
		protected internal TSBPDFBeforeSignDocumentEvent FOnBeforeSign;
		protected internal TSBPDFPrepareSignatureWidgetEvent FOnPrepareSignatureWidget;
		protected internal Boolean FEncrypted;
		protected internal Boolean FDecrypted;
		protected internal Boolean FOpened;
		protected internal Int32 FDecryptedObjectsCount;
		protected internal Stream FTempStream;
		protected internal Boolean FDestroyTempStream;
		protected internal Stream FRealStream;
		protected internal ArrayList FDocumentRequirements;
		protected internal ArrayList FPageInfos;
		protected internal ArrayList FEmptySigFields;
		protected internal Boolean FCompress;
		protected internal Boolean FSignAndEncrypt;
		protected internal ArrayList FAttachedFiles;
		protected internal ArrayList FRemovedAttachedFiles;
		protected internal Int32 FAssemblyOptions;
		protected internal Boolean FSignatureUpdatePerformed;
		protected internal Boolean FDocChangedBySecHandler;
		protected internal Boolean FAsyncMode;
		protected internal Boolean FAdobe8Compatibility;
		protected internal Boolean FAutoUpdatePDFUAStructureTagging;
		protected internal Boolean FExtractSignaturesFromPages;
		protected internal TElPDFLegalContentAttestation FLegalContentAttestation;
		protected internal TSBDCAsyncSignMethod FAsyncSignMethod;
		protected internal TElDCParameters FAsyncPars;
		protected internal TElDCAsyncState FAsyncState;
		protected internal Byte[] FAsyncUserData;
		protected internal Int16 FDecryptionMode;
		protected internal String FSignatureCustomDataName;
		protected internal TElPDFPublicKeyRevocationInfo FDSSRevocationInfo;
	
	
		/// <summary>
		/// Does nothing without a handler. Otherwise it removes the handler from the activated
		/// list, so that list keeps no freed reference, and then frees it.
		/// </summary>
		protected internal void ClearSecurityInformation()
		{
			if (FHandler == null)
				return;
			int i = FActivatedSecurityHandlers.IndexOf(FHandler);
			if (i >= 0)
				FActivatedSecurityHandlers.RemoveAt(i);
			// FreeAndNil takes an object by ref, so the field goes through a local and is written
			// back, leaving FHandler null.
			object tmpRef1 = FHandler;
			SBUtils.Unit.FreeAndNil(ref tmpRef1);
			FHandler = (TElPDFSecurityHandler)tmpRef1;
		}
		
		/// <summary>
		/// Passing false keeps the existing FHandler, which is then handed to
		/// ExtractEncryptionInformation and reused rather than looked up again. FEncrypted is not
		/// reset here.
		/// </summary>
		protected internal void ExtractSecurityInformation(Boolean Clear = true)
		{
			TElPDFDocument _;_= this;
			if (Clear)
				_.ClearSecurityInformation();
			TElPDFDictionary Trailer;
			TElPDFObject EncryptEntry;
			Trailer = FPDFFile.Trailer;
			EncryptEntry = Trailer.GetItemByName("Encrypt");
			EncryptEntry = SBPDFCore.Unit.UnwrapPDFObject(EncryptEntry);
			if (EncryptEntry is TElPDFDictionary)
			{
				FEncrypted = true;
				TElPDFDictionary tmpRef1;
				tmpRef1 = (EncryptEntry as TElPDFDictionary);
				_.ExtractEncryptionInformation(tmpRef1, FHandler);
			}
			// Signature information is read here only when no Encrypt dictionary was found, now or
			// earlier.
			if (!FEncrypted)
				_.ExtractFileSignatureInformation();
		}
		
		protected internal void ExtractFileInformation()
		{
			TElPDFDocument _;_ = this;
			FLinearized = false;
			Int32 i;
			TElPDFDictionary dic;
			TElPDFObject arrObj;
			Double obj_count;
			i = 0;
			// Skips leading comments. The bound Count - 1 keeps i on a valid index, so if
			// everything is a comment, i lands on the last item and fails the type test below.
			while ((i < FPDFFile.Root.Count - 1) && FPDFFile.Root[i] is TElPDFComment)
			{
				i++;
			}
			// The linearization dictionary must be the first non-comment object, an indirect
			// dictionary reached through a reference.
			if ((i < FPDFFile.Root.Count) && (FPDFFile.Root[i] is TElPDFRef) && ((FPDFFile.Root[i] as TElPDFRef).Obj is TElPDFIndirect) && (((FPDFFile.Root[i] as TElPDFRef).Obj.Obj is TElPDFDictionary)))
			{
				{
					dic = ((FPDFFile.Root[i] as TElPDFRef).Obj.Obj as TElPDFDictionary);
					obj_count = SBPDFCore.Unit.GetRealObjectFromDictionary(dic, "Linearized", 0, false);
					// The Linearized value is rounded, so 1.0 gives 1 and starts the checks below;
					// any other value, or a missing key (default 0), means not linearized.
					if (System.Convert.ToInt32(System.Math.Round(obj_count)) == 1)
					{
						// Keys L, O, E, N and T are read as required and P as optional, and H must
						// be an array. The values read are discarded; only their presence and type
						// matter. Any failure becomes "Invalid linearization dictionary" unless
						// the default handler asks for a rethrow.
						try
						{
							obj_count = SBPDFCore.Unit.GetIntObjectFromDictionary(dic, new String('L', 1), 0, true);
							obj_count = SBPDFCore.Unit.GetIntObjectFromDictionary(dic, new String('O', 1), 0, true);
							obj_count = SBPDFCore.Unit.GetIntObjectFromDictionary(dic, new String('E', 1), 0, true);
							obj_count = SBPDFCore.Unit.GetIntObjectFromDictionary(dic, new String('N', 1), 0, true);
							obj_count = SBPDFCore.Unit.GetIntObjectFromDictionary(dic, new String('T', 1), 0, true);
							obj_count = SBPDFCore.Unit.GetIntObjectFromDictionary(dic, new String('P', 1), 0, false);
							arrObj = dic.GetItemByName(new String('H', 1));
							if (arrObj is TElPDFArray)
							{
							}
							else
								throw new EElPDFSilentError(720902, "");
							FLinearized = true;
						}
						catch (Exception E)
						{
							if (SBBaseClasses.Unit.DefaultExceptionHandler(E, _.InternalObjectID))
								throw;
							throw new EElPDFDocumentError(720971, "Invalid linearization dictionary");
						}
					}
					else
						FLinearized = false;
				}
			}
			// Size counts objects from zero, so Size 120 gives 119 as the last number. A missing
			// or non-numeric Size gives 0.
			arrObj = FPDFFile.Trailer.GetItemByName("Size");
			if (arrObj == null || (!(arrObj is TElPDFReal)))
				FLastObjectNum = 0;
			else
				FLastObjectNum = (Int32)((arrObj as TElPDFReal).IntValue - 1);
			i = FPDFFile.GetLastObjectNum();
			if (i > FLastObjectNum)
				FLastObjectNum = i;
			_.ExtractPagesInformation();
			_.ExtractRequirementsInformation();
			// Attachments are read only from an unencrypted file.
			if (!FPDFFile.Encrypted)
				_.ExtractAttachedFilesInformation();
		}

		/// <summary>
		/// Reads the filter names, V and Length. If reading fails and the default handler does not
		/// rethrow, the method returns without touching FHandler.
		/// </summary>
		protected internal void ExtractEncryptionInformation(TElPDFDictionary Dictionary, TElPDFSecurityHandler Handler)
		{
			TElPDFDocument _;_ = this;
			String Filter = default(String), SubFilter = default(String), CFMethod = default(String), 
				StrFMethod = default(String);
			try
			{
				Int32 V;
				Int32 Length;
				TElPDFDictionary CF;
				TElPDFObject ptrObj;
				try
				{
					Filter = SBPDFCore.Unit.GetNameObjectFromDictionary(Dictionary, "Filter", "", true);
					SubFilter = SBPDFCore.Unit.GetNameObjectFromDictionary(Dictionary, "SubFilter", "", false);
					// Stream and string crypt filter names default to Identity when absent.
					CFMethod = SBPDFCore.Unit.GetNameObjectFromDictionary(Dictionary, "StmF", "Identity", false);
					StrFMethod = SBPDFCore.Unit.GetNameObjectFromDictionary(Dictionary, "StrF", "Identity", false);
					V = SBPDFCore.Unit.GetIntObjectFromDictionary(Dictionary, new String('V', 1), 0, false);
					// Length defaults to 40 bits when absent.
					Length = SBPDFCore.Unit.GetIntObjectFromDictionary(Dictionary, "Length", 40, false);
					ptrObj = Dictionary.GetItemByName("CF");
					ptrObj = SBPDFCore.Unit.UnwrapPDFObject(ptrObj);
					if (ptrObj is TElPDFDictionary)
						CF = (ptrObj as TElPDFDictionary);
					else
						CF = null;
				}
				catch (Exception E)
				{
					if (SBBaseClasses.Unit.DefaultExceptionHandler(E, _.InternalObjectID))
						throw;
					return;
				}
				// A handler is looked up by Filter and SubFilter only when none was passed and
				// activation is enabled. It is recorded so ClearSecurityInformation can later
				// remove it.
				if ((Handler == null) && FActivateSecurityHandlers)
				{
					Handler = Unit.GetEncryptionSecurityHandler(Filter, SubFilter);
					if (Handler != null)
						FActivatedSecurityHandlers.Add(Handler);
				}
				if (Handler != null)
				{
					Handler.FDocument = this;
					Handler.LoadBaseEncryptionProps(Dictionary);
					Handler.LoadCustomEncryptionProps(Dictionary);
					// Loading from object streams is turned off while the handler reads document
					// info, and the finally block turns it back on even if that reading throws.
					FPDFFile.SkipObjLoadingFromObjStream = true;
					try
					{
						Handler.LoadBaseDocumentInfo(FPDFFile);
						Handler.LoadCustomDocumentInfo(FPDFFile);
					}
					finally
					{
						FPDFFile.SkipObjLoadingFromObjStream = false;
					}
					// With a CF dictionary the handler reads the crypt filter definitions. Without
					// one, both strings and streams get the fixed algorithm code, and key bits are
					// 40 for V = 1, else Length; for example, V = 2 with Length 128 gives 128 bits
					// for both.
					if (CF != null)
					{
						Handler.LoadBaseCipherInfo(CF, CFMethod, StrFMethod);
						Handler.LoadCustomCipherInfo(CF, CFMethod, StrFMethod);
					}
					else
					{
						Handler.FStreamEncryptionAlgorithm = 28673;
						Handler.FStringEncryptionAlgorithm = 28673;
						if (V == 1)
							Handler.FStreamEncryptionKeyBits = 40;
						else
							Handler.FStreamEncryptionKeyBits = Length;
						Handler.FStringEncryptionKeyBits = Handler.FStreamEncryptionKeyBits;
					}
					FHandler = Handler;
				}
				else
					FHandler = null;
			}
			finally
			{
				// The four name strings are released here on every exit, including the early
				// return after a read failure.
				SBUtils.Unit.ReleaseString(ref Filter);
				SBUtils.Unit.ReleaseString(ref SubFilter);
				SBUtils.Unit.ReleaseString(ref CFMethod);
				SBUtils.Unit.ReleaseString(ref StrFMethod);
			}
		}
	}
	
}
