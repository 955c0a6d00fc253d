/*
 * Exposes the pages, empty signature fields and signatures of a PDF document as string properties
 * addressed by name, and prepares the input they are read from. A caller supplies an input file,
 * stream or byte buffer plus an optional TempPath; PrepareInputStream or OpenInputStream checks
 * that choice and builds FInStream. FinalizeOutput then fills FOutputBuffer when called with
 * AIsVerified true and removes the per-run temp copy. HandleCreateTempStream hands out scratch
 * streams whose files are recorded in FTempFiles and removed by DeleteTempFiles when oh runs. The
 * getter td and setter s read FPDFDocument and fall back to zero or empty values while it is null.
 */
using System;
using System.IO;
using sbhashfunction200N;
using sbpkcs12200N;
using sbPDF200N;
using sbpublictypes200N;
using sbcstmcert200N;
using sbPDFVRVerifierTypes200N;
using sbx200N;
using sbPDFVRVerifier200N;
using sbPDFUtils200N;
using sbtypes200N;
using sbutils200N;
using sbstreams200N;
using sbcore200N;
using sbl200N;

namespace sbx200N {

	public class TElPDFVRVerifier : fl {
		protected SBPDF.TElPDFDocument FPDFDocument;
		
		/// <summary>
		/// Working stream; ReleaseInputStream compares it with FInputStream to tell whether it is
		/// the caller's own stream.
		/// </summary>
		protected Stream FInStream;
		
		protected String FInputFile;
		
		protected String FOutputFile;
		
		protected Stream FInputStream;
		
		protected Stream FOutputStream;
		
		protected byte[] FInputBuffer;
		
		protected byte[] FOutputBuffer;
		
		/// <summary>
		/// Name of the per-run input copy; empty when no copy was made, which FinalizeOutput tests
		/// before deleting.
		/// </summary>
		protected String FTempFileName;
		
		protected String FTempPath;
		
		/// <summary>
		/// Scratch file names added by HandleCreateTempStream, kept until DeleteTempFiles clears
		/// them.
		/// </summary>
		protected SBStringList.TElStringList FTempFiles;
		
		/// <summary>
		/// Starts from the file name part of FInputFile, or temp.tmp when no input file is set,
		/// with its extension replaced by tmp, placed under FTempPath. While File.Exists finds that
		/// name, the counter i is raised and appended to the extension through Di.xL, so the first
		/// retry uses tmp plus Di.xL(1). The name is only chosen here; the file itself is created
		/// by the caller.
		/// </summary>
		protected void CreateTempFileName() {
			String LTempFileName;
			
			if (!Di.N(FInputFile)) LTempFileName = SBStrUtils.__Global.SBExtractFileName(FInputFile);
			else LTempFileName = "temp.tmp";
			
			FTempFileName = SBStrUtils.__Global.PathConcatenate(FTempPath, SBStrUtils.__Global.ReplaceExt(LTempFileName, "tmp"));
			
			int i = 0;
			
			while (true) {
				if (!File.Exists(FTempFileName)) break;
				
				i += 1;
				
				FTempFileName = SBStrUtils.__Global.PathConcatenate(FTempPath, SBStrUtils.__Global.ReplaceExt(LTempFileName, "tmp" + Di.xL(i)));
			}
		}
		
		/// <summary>
		/// Builds FTempPath plus a backslash when missing, the prefix sbxt, an 8-digit hex form of
		/// a random value drawn with bound 2147483647 and cast to int, and .tmp. On a clash i is
		/// incremented and the name rebuilt with PathConcatenate until no such file exists.
		/// </summary>
		protected String GetTempFileName() {
			String LTempPath;
			
			LTempPath = FTempPath;
			if (!SBStrUtils.__Global.StringEndsWith(LTempPath, "\\")) LTempPath += "\\";
			LTempPath += "sbxt";
			
			int i = (int) SBRandom.__Global.SBRndGenerate(2147483647u);
			
			String LFileName = LTempPath + SBUtils.__Global.IntToHex(i, 8) + ".tmp";
			
			while (true) {
				if (!File.Exists(LFileName)) break;
				
				i += 1;
				
				LFileName = SBStrUtils.__Global.PathConcatenate(LTempPath, SBUtils.__Global.IntToHex(i, 8) + ".tmp");
			}
			
			return LFileName;
		}
		
		/// <summary>
		/// Validates the input choice, then builds FInStream without any copy: the file name wins,
		/// then the caller's stream, and the byte buffer is used only when both are absent.
		/// FTempPath plays no part here.
		/// </summary>
		protected void OpenInputStream() {
			// Rejected only when there is no file name, no stream and a null or zero-length
			// buffer; a buffer alone is enough.
			if ((Di.N(FInputFile)) && (FInputStream == null) && (((FInputBuffer == null) ? 0 : FInputBuffer.Length) == 0)) Di.w(1048578, "Neither input filename nor an input stream have been provided");
			
			// A file name and a stream together are rejected, but a buffer set alongside either is
			// accepted and left unused.
			if ((!Di.N(FInputFile)) && (FInputStream != null)) Di.w(1048578, "Either input filename or input stream should be specified, but not both");
			
			if ((!Di.N(FInputFile)) && (!File.Exists(FInputFile))) Di.w(26214401, "The input file does not exist");
			
			if (!Di.N(FInputFile)) FInStream = fQ.P(FInputFile);
			else if (FInputStream == null) FInStream = fQ.r(FInputBuffer);
			     else FInStream = FInputStream;
		}
		
		/// <summary>
		/// Runs the same input checks as OpenInputStream plus the output pair, then builds
		/// FInStream from a copy of the file or the caller's stream rather than from the original.
		/// With an empty FTempPath the copy is held in a MemoryStream; otherwise it goes to a temp
		/// file named by CreateTempFileName. A byte buffer source is used directly with no copy,
		/// even when FTempPath is set.
		/// </summary>
		protected void PrepareInputStream() {
			if ((Di.N(FInputFile)) && (FInputStream == null) && (((FInputBuffer == null) ? 0 : FInputBuffer.Length) == 0)) Di.w(1048578, "Neither input filename nor an input stream have been provided");
			
			if ((!Di.N(FInputFile)) && (FInputStream != null)) Di.w(1048578, "Either input filename or input stream should be specified, but not both");
			
			if ((!Di.N(FInputFile)) && (!File.Exists(FInputFile))) Di.w(26214401, "The input file does not exist");
			
			if ((!Di.N(FOutputFile)) && (FOutputStream != null)) Di.w(1048578, "Either output filename or output stream should be specified, but not both");
			
			// Cleared first so that FinalizeOutput deletes a temp file only if this run made one.
			FTempFileName = "";
			
			if (!Di.N(FInputFile)) {
				if (Di.N(FTempPath)) {
					Stream LFileStream = fQ.P(FInputFile);
					try {
						FInStream = new MemoryStream();
						SBStreams.__Global.CopyStream(LFileStream, FInStream, 0L, SBStreams.__Global.StreamSize(LFileStream), false);
						// Rewound after the copy, because writing leaves a MemoryStream positioned
						// at its end.
						SBStreams.__Global.SetStreamPosition(FInStream, 0L);
					} finally {
						// In finally so that the source file stream reaches Di.L even when the
						// copy throws.
						Object LFileObj = LFileStream;
						Di.L(ref LFileObj);
					}
				} else {
					try {
						CreateTempFileName();
						File.Copy(FInputFile, FTempFileName, true);
					} catch (Exception E) {
						fQ.S(E, "Failed to create a temporary file");
					}
					
					FInStream = fQ.L(FTempFileName);
				}
			} else if (FInputStream == null) FInStream = fQ.r(FInputBuffer);
			else if (Di.N(FTempPath)) {
				FInStream = new MemoryStream();
				SBStreams.__Global.CopyStream(FInputStream, FInStream, 0L, SBStreams.__Global.StreamSize(FInputStream), true);
				SBStreams.__Global.SetStreamPosition(FInStream, 0L);
			} else {
				try {
					CreateTempFileName();
				} catch (Exception E) {
					fQ.S(E, "Failed to create a temporary file");
				}
				
				FInStream = fQ.H(FTempFileName);
				SBStreams.__Global.CopyStream(FInputStream, FInStream, 0L, SBStreams.__Global.StreamSize(FInputStream), true);
				SBStreams.__Global.SetStreamPosition(FInStream, 0L);
			}
		}
		
		/// <summary>
		/// Only a stream other than the caller's FInputStream is passed to Di.L, so a stream given
		/// through SetInputStream is left to the caller; the result of Di.L is stored back into
		/// FInStream.
		/// </summary>
		protected void ReleaseInputStream() {
			if (FInStream != FInputStream) {
				Object LInStream = FInStream;
				Di.L(ref LInStream);
				FInStream = (Stream) LInStream;
			}
		}
		
		/// <summary>
		/// When AIsVerified is false, FOutputBuffer keeps its previous value; otherwise fQ.b
		/// receives the working stream with the output file, output stream and temp path.
		/// </summary>
		protected void FinalizeOutput(bool AIsVerified) {
			if (AIsVerified) FOutputBuffer = fQ.b(FInStream, FOutputFile, FOutputStream, FTempPath);
			
			// No comparison with FInputStream is made here, so the working stream is passed to
			// Di.L in every case.
			Object LInStream = FInStream;
			Di.L(ref LInStream);
			FInStream = (Stream) LInStream;
			
			// Comes after the stream step, since FInStream may have been built from FTempFileName
			// in PrepareInputStream.
			if (!Di.N(FTempFileName)) File.Delete(FTempFileName);
		}
		
		/// <summary>
		/// Each recorded file is tried in turn, and an exception for one entry is swallowed so the
		/// rest are still tried; the finally clears the list even if the loop fails. For an empty
		/// list i is -1 and the guard skips the do-while.
		/// </summary>
		protected void DeleteTempFiles() {
			try {
				int i = FTempFiles.Count - 1;			
				int LIndex = 0;
				if (LIndex <= i) {
					do {		
						try {
							if (Di.xu(FTempFiles[LIndex])) Di.xC(FTempFiles[LIndex]);
						} catch (Exception) {
						}	
						
						LIndex += 1;
					} while (LIndex != i + 1);
				}
			} finally {
				FTempFiles.Clear();
			}
		}
		
		/// <summary>
		/// With an empty FTempPath the scratch stream lives in memory; otherwise it is built on a
		/// file named by GetTempFileName, and that name is recorded in FTempFiles for
		/// DeleteTempFiles. AShouldDispose is true in both branches.
		/// </summary>
		protected void HandleCreateTempStream(Object ASender, ref Stream AStream, ref bool AShouldDispose) {
			if (Di.N(FTempPath)) {
				AStream = new MemoryStream();
				
				AShouldDispose = true;
			} else {
				String LTempFile = GetTempFileName();
				
				AStream = fQ.H(LTempFile);
				
				AShouldDispose = true;
				
				FTempFiles.Add(LTempFile);
			}
		}
		
		public String GetInputFile() {
			return FInputFile;
		}
		
		public void SetInputFile(String AValue) {
			FInputFile = AValue;
		}
		
		public Stream GetInputStream() {
			return FInputStream;
		}
		
		public void SetInputStream(Stream AValue) {
			FInputStream = AValue;
		}
		
		public byte[] GetInputBytes() {
			return FInputBuffer;
		}
		
		public void SetInputBytes(byte[] AValue) {
			FInputBuffer = Di.xE(AValue);
		}
		
		public String GetTempPath() {
			return FTempPath;
		}
		
		public void SetTempPath(String AValue) {
			FTempPath = AValue;
		}
		
		/// <summary>
		/// Property names are tested in order, and each Count name comes before the prefix it
		/// shares, since PageInfoCount also starts with PageInfo. Unknown names go to base.td; with
		/// no document, counts give 0 and indexed properties give the empty value.
		/// </summary>
		protected override String td(String APropName) {
			int j;
			String s = default(String);
			
			if (SBStrUtils.__Global.StringEquals(APropName, "PageInfoCount", true)) {
				if (FPDFDocument == null) s = oB().oi(0L); else s = oB().oi(FPDFDocument.PageInfoCount);
			} else if (SBStrUtils.__Global.StringStartsWith(APropName, "PageInfo", true)) {
				if (FPDFDocument == null) s = oB().oi("");
				else {
					// PageInfo is 8 characters; viv.V then fills LValue, used as the page index,
					// and LPropValue, the sub-property name, with the page count passed to it.
					String LPropName = SBStrUtils.__Global.StringRemove(APropName, 0, 8);
					int LValue = 0;
					String LPropValue = null;
					
					viv.V(LPropName, FPDFDocument.PageInfoCount, ref LValue, ref LPropValue);
					SBPDF.TElPDFPageInfo LPageInfo = FPDFDocument[LValue];
					
					if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "Width")) s = oB().oi(LPageInfo.Width);
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "Height")) s = oB().oi(LPageInfo.Height);
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "Rotate")) s = oB().oi(LPageInfo.Rotate);
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "CropBoxEmpty")) s = oB().oi(LPageInfo.CropBoxEmpty());
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "CropLLX")) s = oB().oi((int) Math.Round(LPageInfo.CropLLX));
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "CropLLY")) s = oB().oi((int) Math.Round(LPageInfo.CropLLY));
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "CropURX")) s = oB().oi((int) Math.Round(LPageInfo.CropURX));
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "CropURY")) s = oB().oi((int) Math.Round(LPageInfo.CropURY));
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "MediaLLX")) s = oB().oi((int) Math.Round(LPageInfo.MediaLLX));
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "MediaLLY")) s = oB().oi((int) Math.Round(LPageInfo.MediaLLY));
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "MediaURX")) s = oB().oi((int) Math.Round(LPageInfo.MediaURX));
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "MediaURY")) s = oB().oi((int) Math.Round(LPageInfo.MediaURY));
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "UserUnit")) s = oB().oi(LPageInfo.UserUnit);
					else Di.w(1048580, "Invalid property name");
				}
			} else if (SBStrUtils.__Global.StringEquals(APropName, "EmptySignatureFieldCount", true)) {
				if (FPDFDocument == null) s = oB().oi(0L); else s = oB().oi(FPDFDocument.EmptySignatureFieldCount);
			} else if (SBStrUtils.__Global.StringStartsWith(APropName, "EmptySignatureField", true)) {
				if (FPDFDocument == null) s = oB().oi("");
				else {
					// EmptySignatureField is 19 characters, so only the index and sub-property
					// part is left for viv.V.
					String LPropName = SBStrUtils.__Global.StringRemove(APropName, 0, 19);
					int LValue = 0;
					String LPropValue = null;
					
					viv.V(LPropName, FPDFDocument.EmptySignatureFieldCount, ref LValue, ref LPropValue);
					SBPDF.TElPDFSignatureInfo LSignatureInfo = FPDFDocument.get_EmptySignatureFields(LValue);
					
					if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "Width")) s = oB().oi(LSignatureInfo.Width);
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "Height")) s = oB().oi(LSignatureInfo.Height);
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "ViewWidth")) {
						// A 200 by 50 field on a page with Rotate 90 or 270 reports ViewWidth 50;
						// other rotations, or a Page outside 0 to PageInfoCount-1, give Width
						// unchanged.
						if ((LSignatureInfo.Page >= 0) && (LSignatureInfo.Page < FPDFDocument.PageInfoCount)) {
							SBPDF.TElPDFPageInfo LPageInfo = FPDFDocument[LSignatureInfo.Page];
							
							if ((LPageInfo.Rotate == 90) || (LPageInfo.Rotate == 270)) s = oB().oi(LSignatureInfo.Height);
							else s = oB().oi(LSignatureInfo.Width);
						} else s = oB().oi(LSignatureInfo.Width);
					} else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "ViewHeight")) {
						if ((LSignatureInfo.Page >= 0) && (LSignatureInfo.Page < FPDFDocument.PageInfoCount)) {
							SBPDF.TElPDFPageInfo LPageInfo = FPDFDocument[LSignatureInfo.Page];
							
							if ((LPageInfo.Rotate == 90) || (LPageInfo.Rotate == 270)) s = oB().oi(LSignatureInfo.Width);
							else s = oB().oi(LSignatureInfo.Height);
						} else s = oB().oi(LSignatureInfo.Height);
					} else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "OffsetX")) s = oB().oi(LSignatureInfo.OffsetX);
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "OffsetY")) s = oB().oi(LSignatureInfo.OffsetY);
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "Page")) s = oB().oi(LSignatureInfo.Page);
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "Invisible")) s = oB().oi(LSignatureInfo.Invisible);
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "AddRevInfo")) s = oB().oi(LSignatureInfo.AddRevInfo);
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "LegalAttestations")) s = oB().oi(LSignatureInfo.LegalAttestations.Text);
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "TimestampRequired")) s = oB().oi(LSignatureInfo.TimestampRequired);
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "TSPURL")) s = oB().oi(LSignatureInfo.TSPURL);
					else if ((SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "FieldName")) || (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "Name"))) s = oB().oi(LSignatureInfo.FieldName);
					else if ((SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "FieldFlags")) || (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "Flags"))) {
						// Bits 1, 2 and 4 add readonly, required and noexport in that order with
						// commas between; other bits are ignored, so a value of 5 lists readonly
						// then noexport.
						s = "";
						
						if ((LSignatureInfo.FieldFlags & 1) > 0) s = "readonly";
						if ((LSignatureInfo.FieldFlags & 2) > 0) {
							if (!Di.N(s)) s = s + ",";
							
							s = s + "required";
						}
						if ((LSignatureInfo.FieldFlags & 4) > 0) {
							if (!Di.N(s)) s = s + ",";
							
							s = s + "noexport";
						}
						
						s = oB().oi(s);
					} else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "MappingName")) s = oB().oi(LSignatureInfo.MappingName);
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "AlternateName")) s = oB().oi(LSignatureInfo.AlternateName);
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "RequiredConstraints")) {
						// Nine bits from 1 to 256 each add one name in ascending bit order, from
						// filter through appearancefilter; higher bits are ignored.
						s = "";
						
						if ((LSignatureInfo.RequiredConstraints & 1) > 0) s = "filter";
						if ((LSignatureInfo.RequiredConstraints & 2) > 0) {
							if (!Di.N(s)) s = s + ",";
							
							s = s + "subfilter";
						}
						if ((LSignatureInfo.RequiredConstraints & 4) > 0) {
							if (!Di.N(s)) s = s + ",";
							
							s = s + "v";
						}
						if ((LSignatureInfo.RequiredConstraints & 8) > 0) {
							if (!Di.N(s)) s = s + ",";
							
							s = s + "reasons";
						}
						if ((LSignatureInfo.RequiredConstraints & 16) > 0) {
							if (!Di.N(s)) s = s + ",";
							
							s = s + "legalattestation";
						}
						if ((LSignatureInfo.RequiredConstraints & 32) > 0) {
							if (!Di.N(s)) s = s + ",";
							
							s = s + "addrevinfo";
						}
						if ((LSignatureInfo.RequiredConstraints & 64) > 0) {
							if (!Di.N(s)) s = s + ",";
							
							s = s + "digestmethod";
						}
						if ((LSignatureInfo.RequiredConstraints & 128) > 0) {
							if (!Di.N(s)) s = s + ",";
							
							s = s + "lockdocument";
						}
						if ((LSignatureInfo.RequiredConstraints & 256) > 0) {
							if (!Di.N(s)) s = s + ",";
							
							s = s + "appearancefilter";
						}
						
						s = oB().oi(s);
					} else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "RequiredFilter")) s = oB().oi(LSignatureInfo.RequiredFilter);
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "RequiredSubfilters")) s = oB().oi(LSignatureInfo.RequiredSubfilters.Text);
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "RequiredDigestAlgorithms")) {
						s = "";
						
						// A null array gives j = -1, so the loop is skipped and the result is
						// empty; entries equal to 32767 are left out and the rest are converted by
						// ZX.xj.
						j = ((LSignatureInfo.RequiredDigestAlgorithms == null) ? 0 : LSignatureInfo.RequiredDigestAlgorithms.Length) - 1;
						int LIndex = 0;
						if (LIndex <= j) {
							do {
								if (LSignatureInfo.RequiredDigestAlgorithms[LIndex] != 32767) {
									if (!Di.N(s)) s = s + ",";
									
									s = s + ZX.xj(LSignatureInfo.RequiredDigestAlgorithms[LIndex]);
								}
								
								LIndex += 1;
							} while (LIndex != j + 1);
						}
						
						s = oB().oi(s);
					} else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "RequiredReasons")) s = oB().oi(LSignatureInfo.RequiredReasons.Text);
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "RequiredLockAction")) {
						// Lock actions other than laAll, laInclude and laExclude give an empty
						// string.
						if (LSignatureInfo.RequiredLockAction == SBPDFUtils.__Global.TElPDFLockAction.laAll) s = "all";
						else if (LSignatureInfo.RequiredLockAction == SBPDFUtils.__Global.TElPDFLockAction.laInclude) s = "include";
						     else if (LSignatureInfo.RequiredLockAction == SBPDFUtils.__Global.TElPDFLockAction.laExclude) s = "exclude";
						     else s = "";
						
						s = oB().oi(s);
					} else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "RequiredLockFields")) s = oB().oi(LSignatureInfo.RequiredLockFields.Text);
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "RequiredAllowedChanges")) {
						s = "";
						
						if ((LSignatureInfo.RequiredAllowedChanges & 1) > 0) s = "fillinforms";
						if ((LSignatureInfo.RequiredAllowedChanges & 2) > 0) {
							if (!Di.N(s)) s = s + ",";
							
							s = s + "comment";
						}
						
						s = oB().oi(s);
					} else Di.w(1048580, "Invalid property name");
				}
			} else if (SBStrUtils.__Global.StringEquals(APropName, "SignatureCount", true)) {
				if (FPDFDocument == null) s = oB().oi(0L); else s = oB().oi(FPDFDocument.SignatureCount);
			} else if (SBStrUtils.__Global.StringStartsWith(APropName, "Signature", true)) {
				if (FPDFDocument == null) s = oB().oi("");
				else {
					// Signature is 9 characters; the remainder holds the index and sub-property,
					// checked by viv.V against SignatureCount.
					String LPropName = SBStrUtils.__Global.StringRemove(APropName, 0, 9);
					int LValue = 0;
					String LPropValue = null;
					
					viv.V(LPropName, FPDFDocument.SignatureCount, ref LValue, ref LPropValue);
					SBPDF.TElPDFSignature LSignature = FPDFDocument.get_Signatures(LValue);
					
					if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "Width")) s = oB().oi(LSignature.WidgetProps.Width);
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "Height")) s = oB().oi(LSignature.WidgetProps.Height);
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "OffsetX")) s = oB().oi(LSignature.WidgetProps.OffsetX);
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "OffsetY")) s = oB().oi(LSignature.WidgetProps.OffsetY);
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "Page")) s = oB().oi(LSignature.Page);
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "Invisible")) s = oB().oi(LSignature.Invisible);
					else if ((SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "SignatureName")) || (SBStrUtils.__Global.StringEqualsIgnoreCase(LPropValue, "Name"))) s = oB().oi(LSignature.SignatureName);
					else Di.w(1048580, "Invalid property name");
				}
			} else if (SBStrUtils.__Global.StringEquals(APropName, "XMPMetadataContent", true)) {
				if (FPDFDocument == null) s = oB().oi("");
				else s = oB().oi(FPDFDocument.XMPMetadataContent);
			} else if (SBStrUtils.__Global.StringEquals(APropName, "TempPath", true)) s = oB().oi(TempPath);
			else s = base.td(APropName);
			
			return s;
		}
		
		/// <summary>
		/// XMPMetadataContent can only be written while a document is loaded and otherwise throws
		/// DT; oB().A receives AValue together with the current content. TempPath goes through the
		/// TempPath property, and every other name goes to base.s.
		/// </summary>
		protected override void s(String APropName, String AValue) {
			if (SBStrUtils.__Global.StringEquals(APropName, "XMPMetadataContent", true)) {
				if (FPDFDocument != null) FPDFDocument.XMPMetadataContent = oB().A(AValue, FPDFDocument.XMPMetadataContent);
				else throw new DT(1048579, "The document is not opened");
			} else if (SBStrUtils.__Global.StringEquals(APropName, "TempPath", true)) TempPath = oB().A(AValue);
			     else base.s(APropName, AValue);
		}

		/// <summary>
		/// Instantiates <c>TElPDFVRVerifier</c> instance.
		/// </summary>
		public TElPDFVRVerifier(Object AOwner, Object AParent) : base(AOwner, AParent) {
			FPDFDocument = null;
			
			FInStream = null;
			FInputFile = "";
			FOutputFile = "";
			FInputStream = null;
			FOutputStream = null;
			FTempFileName = "";
			FTempPath = "";
			
			// FTempFiles has to exist before HandleCreateTempStream or DeleteTempFiles run.
			FTempFiles = new SBStringList.TElStringList();
		}

		/// <summary>
		/// DeleteTempFiles reads FTempFiles, so it has to run before FTempFiles is passed to Di.L;
		/// FPDFDocument is set to null again at the end.
		/// </summary>
		public override void oh() {
			Object LFDocument = FPDFDocument;
			Di.L(ref LFDocument);
			FPDFDocument = (SBPDF.TElPDFDocument) LFDocument;
			
			DeleteTempFiles();
			
			Object LFTempFiles = FTempFiles;
			Di.L(ref LFTempFiles);
			FTempFiles = (SBStringList.TElStringList) LFTempFiles;
			
			FPDFDocument = null;
			
			base.oh();
		}
		
		/// <summary>Gets or sets the path for temporary files.</summary>
		[Dv]
		protected String TempPath {
			get {
				return GetTempPath();
			}
			set {
				SetTempPath(value);
			}
		}
		
		/// <summary>
		/// Returns the single shared __TypeInfo, whose oi and A members td and s call.
		/// </summary>
		public override Dr.Az oB() {
			return TElPDFVRVerifier.__TypeInfo.Instance;
		}
		
		/// <summary>
		/// Type descriptor for this class: oR reports TElPDFVRVerifier, C builds a verifier from an
		/// owner and parent, and all verifiers share the one static Instance.
		/// </summary>
		public class __TypeInfo : fl.Ay {
			internal static readonly __TypeInfo Instance = new __TypeInfo();
			
			public override Type oR() {
				return typeof(TElPDFVRVerifier);
			}

			public override Object C(Object AOwner, Object AParent) {
				return new TElPDFVRVerifier(AOwner, AParent);
			}
			
			public override void on() {
				base.on();
			}
			
			public override void ov() {
				base.ov();
			}
		}
	}

}
