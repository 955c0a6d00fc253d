/*
 * Verifies the signatures of an ASiC container, can remove them, and extracts container entries
 * afterwards according to an extraction mode. Verify and Unsign each pick a path from FOpened: if
 * the document is already open, they work on the signatures already loaded; otherwise they prepare
 * the input, open the container, load and process the signatures, and always release the input and
 * finalize in a finally block. After validation, InternalExtractionFinished copies zip entries to
 * disk. The same method is also attached to the container's extraction-finished event. A helper
 * class maps between the ASiC and CMS validity enumerations and converts validation-option flags
 * to and from comma-separated text.
 */
using System;
using System.IO;
using SBConstants;
using SBUtils;
using SBX509;
using SBLicUtils;
using SBCustomCertStorage;
using SBTrustedCerts;
using SBPDFCore;
using SBPKCS8;
using SBBlackboxUI;
using SBDigestMethods;
using SBASN1;
using SBASN1Tree;
using SBCMS;
using SBPKCS7;
using SBAdES;
using SBSigningCommon;
using SBCAdES;
using SBXAdES;
using SBXMLCore;
using SBXMLDefs;
using SBXMLEnc;
using SBTSPCommon;
using SBAlgorithmMapping;
using SBUrlValidation;
using SBKeyAccessor;
using SBLDAPProgressMonitor;
using SBProgressMonitor;
using SBTSPClient;
using SBCADESClient;
using SBXADESClient;
using SBDetachedSignature;
using SBLDAPTrustList;
using SBAzureProgressMonitor;
using SBWindowsCertStorage;
using SBKMIPMessages;
using SBSigningUiTypes;
using SBASiCContainer;
using SBArcZip;

namespace SBElASiCVerifier
{
	/// <summary>
	/// The component verifies the signature of the ASiC container.
	/// </summary>
	[SBProps("ASiCVerifier", 0x2002, "")]
	public class TElASiCVerifier : TElASiCSigner
	{
		/// <summary>
		/// Extraction mode: 0 extracts nothing, 1 extracts every file entry, 2 extracts files named
		/// in any signature's FForms, and 3 extracts only files first named by a signature whose
		/// FType is 0.
		/// </summary>
		protected int FASiCExtractionMode;
		protected string FASiCExtractionPath;

		/// <summary>
		/// Restores the extraction defaults; the constructor and InternalReset call it.
		/// </summary>
		private void InternalInit()
		{
			
			FASiCExtractionMode = 0;
			FASiCExtractionPath = "";
		}
		
		protected override SBASiCContainer.TElASiCContainer InternalNewASiCContainer()
		{
			SBASiCContainer.TElASiCContainer ResultValue = base.InternalNewASiCContainer();

			// Both container events are routed here, so the extraction logic runs when the
			// container raises them as well as at the end of Verify or Unsign.
			ResultValue.OnExtractionStart += new TSBZipExtractionStartEvent(InternalExtractionStart);
			ResultValue.OnExtractionFinished += new TSBZipExtractionFinishedEvent(InternalExtractionFinished);
			return ResultValue;
		}
		
		protected override void InternalClosingASiCContainer()
		{
		}
		
		/// <summary>
		/// Collects the FForms names of every signature into ExtractedFiles without duplicates. A
		/// name goes into ExtractedSignatures only if the first signature listing it has FType 0.
		/// Example: signature A (FType 1) lists doc.xml, then B (FType 0) lists doc.xml and b.txt.
		/// ExtractedFiles becomes doc.xml, b.txt, but ExtractedSignatures holds only b.txt, because
		/// A added doc.xml first.
		/// </summary>
		protected void InternalExtractionFinished()
		{
			TElASiCVerifier __self = this;

			if (FASiCExtractionMode != 0)
			{
				SBStringList.TElStringList ExtractedFiles = new SBStringList.TElStringList();
				SBStringList.TElStringList ExtractedSignatures = new SBStringList.TElStringList();
				SBStringList.TElStringList TempSignatures = null;
				// FRegInternalCalls is cleared for the duration of extraction, and the finally
				// block sets it back to true even if an extraction throws.
				this.FRegInternalCalls = false;
				try
				{
					int SignatureCount = __self.InternalGetSignatures().Count;
					for (int i = 0; i < SignatureCount; i++)
					{
						TempSignatures = __self.InternalGetSignatures().get_Item(i).FForms;
						int FormCount = TempSignatures.Count;
						for (int j = 0; j < FormCount; j++)
						{
							if (ExtractedFiles.IndexOf(TempSignatures[j]) < 0)
							{
								ExtractedFiles.Add(TempSignatures[j]);
								if (((TASiCContainerSignature)(__self.InternalGetSignatures().get_Item(i))).FType == 0)
									ExtractedSignatures.Add(TempSignatures[j]);
							}
						}
					}
					// Directory entries and the "mimetype" entry are skipped in every mode, so
					// mode 1 means all other file entries.
					int EntryCount = FZip.Directory.EntriesCount;
					for (int i = 0; i < EntryCount; i++)
					{
						SBArcZip.TElZipArchiveDirectoryEntry TempEntry = FZip.Directory[i];
						if (
							(!TempEntry.IsDirectory) 
							&& 
							(!SBStrUtils.__Global.StringEquals(TempEntry.FileName, "mimetype"))
						)
							if 
							(
								(FASiCExtractionMode == 1) 
								|| 
								((FASiCExtractionMode == 2) && (ExtractedFiles.IndexOf(TempEntry.FileName) >= 0))
								|| 
								((FASiCExtractionMode == 3) && (ExtractedSignatures.IndexOf(TempEntry.FileName) >= 0))
							)
								FZip.Extract(TempEntry, FExtractionPath);
					}
				}
				finally
				{
					this.FRegInternalCalls = true;
					ExtractedFiles = null;
					ExtractedSignatures = null;
				}
			}
		}

		/// <summary>
		/// Runs the base reset first, then restores this class's extraction settings.
		/// </summary>
		protected override void InternalReset()
		{
			TElASiCVerifier __self = this;

			base.InternalReset();
			__self.InternalInit();
		}

		/// <summary>
		/// Sets the ASiCVerifier ExtractionMode.
		/// </summary>
		[SBProperty("ASiCExtractionMode")]
		public int ExtractionMode
		{
			// Any stored value outside 1 to 3 is reported as 0.
			get
			{
				int ResultValue;

				if (FASiCExtractionMode == 1)
					ResultValue = 1;
				else
					if (FASiCExtractionMode == 2)
					ResultValue = 2;
				else
						if (FASiCExtractionMode == 3)
					ResultValue = 3;
				else
						ResultValue = 0;
				return ResultValue;
			}
			set
			{
				switch (value)
				{
					case 1: 
						FASiCExtractionMode = 1;
						break;
					case 2: 
						FASiCExtractionMode = 2;
						break;
					case 3: 
						FASiCExtractionMode = 3;
						break;
					case 0: 
						FASiCExtractionMode = 0;
						break;
					// Values other than 0 to 3 raise error 0x1000004, and the stored mode stays
					// unchanged.
					default: 
						SBUtils.Unit.RaiseError(0x1000004, "Unsupported extraction mode");
						break;
				}
			}
		}

		/// <summary>
		/// If the owner is a TElASiCSignerProps it becomes FProps. FOptForceOpen is set to true
		/// here, which makes InternalUnsign validate signatures before removing them.
		/// </summary>
		public TElASiCVerifier(object Owner, object Dummy) : base(Owner, Dummy)
		{
			TElASiCVerifier __self = this;

			if (Owner is TElASiCSignerProps)
				FProps = Owner as TElASiCSignerProps;
			FConfigurationString = "ASiCVerifier";
			FOptForceOpen = true;
			this.FIsVerifier = true;
			__self.InternalInit();
		}

		public override void Dispose()
		{
			base.Dispose();
		}

		[SBMethod("Verify")]
		public void Verify()
		{
			TElASiCVerifier __self = this;

			if (FOpened)
				__self.InternalVerifyOpened();
			else
				__self.InternalVerify();
		}

		public void Unsign(string SigLabel)
		{
			TElASiCVerifier __self = this;

			if (FOpened)
				__self.InternalUnsignOpened(SigLabel);
			else
				__self.InternalUnsign(SigLabel);
		}

		/// <summary>
		/// Revalidates the signatures already loaded, and FLastSignature becomes the last entry of
		/// FSignatureInfos. Extraction runs even when there are no signatures: mode 1 still
		/// extracts, while modes 2 and 3 find empty name lists and extract nothing.
		/// </summary>
		private void InternalVerifyOpened()
		{
			TElASiCVerifier __self = this;

			if (!FOpened)
				SBUtils.Unit.RaiseError(0x100003, "The document is not opened");
			FValidated = false;
			if (FSignatureInfos.Count > 0)
			{
				__self.InternalValidateSignatures();
				FLastSignature = FSignatureInfos.GetSignature(FSignatureInfos.Count - 1);
			}
			__self.InternalExtractionFinished();
		}

		/// <summary>
		/// Full verification pass over the input. The inner finally releases the input and
		/// finalizes with false; any exception clears FValidated and goes to TElErrorHandler.
		/// </summary>
		private void InternalVerify()
		{
			TElASiCVerifier __self = this;

			try
			{
				FOutputBytes = SBUtils.Unit.BytesOfString("");
				FValidated = false;
				__self.InternalPrepareInput();
				try
				{
					__self.InternalOpenASiCContainer();
					__self.InternalLoadSignatures();
					__self.InternalProcessSignatures();
					if (FSignatureInfos.Count > 0)
					{
						__self.InternalValidateSignatures();
						FLastSignature = FSignatureInfos.GetSignature(FSignatureInfos.Count - 1);
					}
					__self.InternalExtractionFinished();
				}
				finally
				{
					__self.InternalReleaseInput();
					__self.InternalFinalizeOperation(false);
				}
			}
			catch (Exception E)
			{
				FValidated = false;
				TElErrorHandler.HandleException(E);
			}
		}

		/// <summary>
		/// Both precondition errors are raised before the try block. Inside it, ESBError is
		/// rethrown unchanged and any other exception goes to the handler. An empty label removes
		/// every signature and clears both signature lists.
		/// </summary>
		private void InternalUnsignOpened(string SigLabel)
		{
			TElASiCVerifier __self = this;

			if (!FOpened)
				SBUtils.Unit.RaiseError(0x100003, "The document is not opened");
			if (FSignatureInfos.Count == 0)
				SBUtils.Unit.RaiseError(0x1000008, "The document is not signed");
			try
			{
				if (StringUtils.IsEmpty(SigLabel))
				{
					FZip.DeleteAllSignatures();
					FSignatureInfos.Clear();
					FSignatureEntries.Clear();
				}
				else
				{
					int Index = FSignatureInfos.IndexOfLabel(SBSignatureLabels.LabelToID(SigLabel));
					if (Index < 0)
						SBSignatureLabels.RaiseSignatureNotFound();
					// Second guard, for a found index that is past the end of FSignatureInfos.
					if ((Index >= 0) && (FSignatureInfos.Count <= Index))
						SBUtils.Unit.RaiseError(0x100001, "Index out of bounds");
					__self.InternalRemoveSignature(Index);
				}
			}
			catch (ESBError)
			{
				throw;
			}
			catch (Exception E)
			{
				TElErrorHandler.HandleException(E);
			}
		}

		/// <summary>
		/// Opens and loads the container, validates only when FOptForceOpen is set and signatures
		/// exist, then processes and extracts. It then removes one signature or all of them and
		/// saves the container; it finalizes with true.
		/// </summary>
		private void InternalUnsign(string SigLabel)
		{
			TElASiCVerifier __self = this;

			try
			{
				FOutputBytes = SBUtils.Unit.BytesOfString("");
				FValidated = false;
				__self.InternalPrepareInput();
				try
				{
					__self.InternalOpenASiCContainer();
					__self.InternalLoadSignatures();
					if (FOptForceOpen && (FSignatureInfos.Count > 0))
						__self.InternalValidateSignatures();
					__self.InternalProcessSignatures();
					__self.InternalExtractionFinished();
					// The not-signed check comes after extraction, so entries of an unsigned
					// container are still extracted before the error.
					if (FSignatureInfos.Count == 0)
						SBUtils.Unit.RaiseError(0x1000008, "The document is not signed");
					if (StringUtils.IsEmpty(SigLabel))
					{
						FZip.DeleteAllSignatures();
						FSignatureInfos.Clear();
						FSignatureEntries.Clear();
					}
					else
					{
						int Index = FSignatureInfos.IndexOfLabel(SBSignatureLabels.LabelToID(SigLabel));
						if (Index < 0)
							SBSignatureLabels.RaiseSignatureNotFound();
						if ((Index >= 0) && (FSignatureInfos.Count <= Index))
							SBUtils.Unit.RaiseError(0x100001, "Index out of bounds");
						__self.InternalRemoveSignature(Index);
					}
					// Reached only if removal succeeded; writes the modified zip back through the
					// save routine.
					__self.InternalSaveASiCContainer(FZip, true);
				}
				finally
				{
					__self.InternalReleaseInput();
					__self.InternalFinalizeOperation(true);
				}
			}
			catch (Exception E)
			{
				FValidated = false;
				TElErrorHandler.HandleException(E);
			}
		}
	}

	internal sealed class SBASiCContainerHelpers
	{
		/// <summary>
		/// fsfValid maps to valid; invalid, not found and unknown map to invalid. Every other
		/// value, such as fsfParentInvalid or fsfSignerNotFound, maps to fsvParentInvalid.
		/// </summary>
		public static int ToSBPKCS7(SBASiCContainer.TSBASiCSignatureValidity Value)
		{
			switch (Value)
			{
				case SBASiCContainer.TSBASiCSignatureValidity.fsfValid:
					return (int)SBPKICommon.TSBCMSSignatureValidity.fsvValid;
				case SBASiCContainer.TSBASiCSignatureValidity.fsfInvalid:
				case SBASiCContainer.TSBASiCSignatureValidity.fsfNotFound:
				case SBASiCContainer.TSBASiCSignatureValidity.fsfUnknown:
					return (int)SBPKICommon.TSBCMSSignatureValidity.fsvInvalid;
				default: 
					return (int)SBPKICommon.TSBCMSSignatureValidity.fsvParentInvalid;
			}
		}

		/// <summary>
		/// Reverse mapping; any CMS value not listed falls back to fsfSignerNotFound.
		/// </summary>
		public static int ToSBASiCKeyType(SBPKICommon.TSBCMSSignatureValidity Value)
		{
			switch (Value)
			{
				case SBPKICommon.TSBCMSSignatureValidity.fsvValid:
					return (int)SBASiCContainer.TSBASiCSignatureValidity.fsfValid;
				case SBPKICommon.TSBCMSSignatureValidity.fsvInvalid:
					return (int)SBASiCContainer.TSBASiCSignatureValidity.fsfInvalid;
				case SBPKICommon.TSBCMSSignatureValidity.fsvParentInvalid:
					return (int)SBASiCContainer.TSBASiCSignatureValidity.fsfParentInvalid;
				case SBPKICommon.TSBCMSSignatureValidity.fsvSignerNotFound:
					return (int)SBASiCContainer.TSBASiCSignatureValidity.fsfSignerNotFound;
				default: 
					return (int)SBASiCContainer.TSBASiCSignatureValidity.fsfSignerNotFound;
			}
		}

		/// <summary>
		/// The input is lowercased and trimmed; empty text or "none" yields 0. Otherwise
		/// comma-separated tokens are matched case-insensitively and their bits OR-ed together.
		/// Example: "EncodeIRI, UseP7MExtensionForExtendedCAdES" gives 2 | 1 = 3. Any unrecognized
		/// token throws ESBError 0x100004.
		/// </summary>
		public static int GetValidationOptions(string Value)
		{
			string Buffer = StringUtils.Trim(StringUtils.Lower(Value));
			if 
			(
				(StringUtils.IsEmpty(Buffer)) 
				|| 
				(SBStrUtils.__Global.StringEquals(Buffer, "none", true))
			)
			{
				return 0;
			}
			int ResultValue = 0;
			while (true)
			{
				if (StringUtils.IsEmpty(Buffer))
					break;
				int EqualPos = StringUtils.Pos(",", Buffer);
				string CurrentSubstring = null;
				if (EqualPos >= StringUtils.StringStartOffset())
				{
					CurrentSubstring = StringUtils.Trim(StringUtils.Copy(Buffer, StringUtils.StringStartOffset(), EqualPos - StringUtils.StringStartOffset()));
					Buffer = StringUtils.Trim(StringUtils.Delete(Buffer, EqualPos + 1));
				}
				else
				{
					CurrentSubstring = Buffer;
					Buffer = "";
				}
				if (SBStrUtils.__Global.StringEquals(CurrentSubstring, "usep7mextensionforextendedcades", true))
					ResultValue = ResultValue | 1;
				else
						if (SBStrUtils.__Global.StringEquals(CurrentSubstring, "encodeiri", true))
					ResultValue = ResultValue | 2;
				else
					throw new ESBError(0x100004, "Invalid value");
			}
			return ResultValue;
		}
		
		/// <summary>
		/// Bit 1 is written first and bit 2 second, joined by a comma. Other bits are ignored, and
		/// 0 yields an empty string rather than "none".
		/// </summary>
		public static string GetValidationOptions(int Value)
		{
			string ResultValue = "";
			if (((1 & Value)) > 0)
				ResultValue = "UseP7MExtensionForExtendedCAdES";
			if (((2 & Value)) > 0)
			{
				if (!(StringUtils.IsEmpty(ResultValue)))
					ResultValue += ",";
				ResultValue += "EncodeIRI";
			}
			return ResultValue;
		}

	}
	
}
