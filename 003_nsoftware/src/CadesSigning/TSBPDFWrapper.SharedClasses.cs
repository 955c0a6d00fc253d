/*
 * Wraps a PDF document object with input and output plumbing and a settings interface keyed by
 * name. Callers give exactly one input source (file name, stream or bytes) and may give an output
 * file or an output stream. PrepareInputStream or ValidateInputs turns that input into
 * workingStream, copying it into memory or into a temp file under tempPath when needed. Once
 * FPDFDocument is set, LoadDocumentInfo fills the page and attachment lists, FireDocumentLoaded
 * gives a chance to cancel, and FinishOutput writes the result, frees workingStream and deletes
 * the temp copy. GetSetting, SetSetting and ExecuteAction expose page, signature-field and
 * signature details by string names, and convert values through the DocumentAccessor singleton.
 * Temp streams made during processing are recorded in FTempFiles and removed by DeleteTempFiles,
 * which Dispose also runs.
 */
using System;
using System.IO;

namespace CadesSigning
{
	public abstract class PdfDocumentBase : ProviderSettings
	{
		/// <summary>
		/// The loaded document; when null, GetSetting returns zero counts and empty strings, and
		/// SaveAttachment and the XMP setter raise errors.
		/// </summary>
		protected internal SBPDF.TElPDFDocument FPDFDocument;
		/// <summary>
		/// The stream actually read and written during processing: a memory copy, a temp file, a
		/// file opened directly, or the caller's own inputStream (only via ValidateInputs).
		/// </summary>
		protected internal Stream workingStream;
		protected internal PdfEncryptionOptions settings;
		protected internal AttachmentList attachments;
		protected internal PageInfoList pageInfos;
		protected internal string inputFileName;
		protected internal string outputFileName;
		protected internal Stream inputStream;
		protected internal Stream outputStream;
		protected internal byte[] inputBytes;
		protected internal byte[] outputBytes;
		protected internal bool processingStarted;
		protected internal bool readCompleted;
		protected internal bool enableOldSignatures;
		/// <summary>
		/// Path of the temp copy made by PrepareInputStream; FinishOutput deletes it whenever it is
		/// not empty.
		/// </summary>
		protected internal string tempFileName;
		/// <summary>
		/// Folder for temp files; when empty, every copy is kept in memory instead.
		/// </summary>
		protected internal string tempPath;
		/// <summary>
		/// Files created by CreateTempStream, kept so that DeleteTempFiles can remove them later.
		/// </summary>
		protected internal SBStringList.TElStringList FTempFiles;
		/// <summary>
		/// Derived classes set cancel[0] to true to abort; FireDocumentLoaded passes a one-element
		/// array so the value can come back.
		/// </summary>
		protected internal abstract void RaiseProgress(bool[] cancel);
		
		/// <summary>
		/// Generates temp file name for the input temp file
		/// </summary>
		protected internal void CreateTempFileName()
		{
			string baseName;
			
			// With no input file name, "temp.tmp" is the base, so stream and byte input still get
			// a temp name.
			if (!(ErrorUtils.IsEmpty(inputFileName)))
			{
				baseName = SBStrUtils.__Global.SBExtractFileName(inputFileName);
			}
			else
			{
				baseName = "temp.tmp";
			}
			
			// The first candidate passes "tmp" to ReplaceExt; each collision then tries "tmp1",
			// "tmp2" and so on, so the name only changes by its suffix counter.
			tempFileName = SBStrUtils.__Global.PathConcatenate(tempPath, SBStrUtils.__Global.ReplaceExt(baseName, "tmp"));
			int counter = 0;
			
			// The check only looks for an existing file; the file is not created here, so the name
			// is reserved only once File.Copy or CreateFile runs.
			while (File.Exists(tempFileName))
			{
				counter++;
				tempFileName = SBStrUtils.__Global.PathConcatenate(tempPath, SBStrUtils.__Global.ReplaceExt(baseName, "tmp" + ErrorUtils.IntToString(counter)));
			}
		}
		
		/// <summary>
		/// Generates a unique temp file path
		/// </summary>
		protected internal string GenerateTempPath()
		{
			string prefix = tempPath;
			// A backslash is appended only when tempPath lacks one, so "C:\Temp" and "C:\Temp\"
			// yield the same prefix.
			if (!(SBStrUtils.__Global.StringEndsWith(prefix, "\\")))
			{
				prefix += "\\";
			}
			prefix += "sbxt";
			// Starts at a random number below 2147483647 and counts up on each collision, giving
			// names of the form prefix + "sbxt" + 8 hex digits + ".tmp".
			int number = (int) SBRandom.__Global.SBRndGenerate(2147483647u);
			string fileName = prefix + SBUtils.__Global.IntToHex(number, 8) + ".tmp";
			
			while (File.Exists(fileName))
			{
				number++;
				fileName = prefix + SBUtils.__Global.IntToHex(number, 8) + ".tmp";
			}
			
			return fileName;
		}
		
		/// <summary>
		/// Initializes the input stream prior to loading a file
		/// </summary>
		protected internal void ValidateInputs()
		{
			// A null byte array counts as length 0, so input counts as missing only when the file
			// name is empty, the stream is null and there are no bytes.
			if (((ErrorUtils.IsEmpty(inputFileName)) && (inputStream == null)) && (((inputBytes == null ? 0 : ((System.Array) inputBytes).Length) == 0)))
			{
				ErrorUtils.RaiseError(1048578, "Neither input filename nor an input stream have been provided");
			}
			
			// Bytes are not checked against the other two sources, so with a file name or stream
			// set, inputBytes is ignored by the selection below.
			if (((!(ErrorUtils.IsEmpty(inputFileName))) && (!(inputStream == null))))
			{
				ErrorUtils.RaiseError(1048578, "Either input filename or input stream should be specified, but not both");
			}
			
			if (((!(ErrorUtils.IsEmpty(inputFileName))) && (!(File.Exists(inputFileName)))))
			{
				ErrorUtils.RaiseError(26214401, "The input file does not exist");
			}
			
			// Unlike PrepareInputStream, this opens the input file directly and uses the caller's
			// stream as is, with no copy and no temp file.
			if (!(ErrorUtils.IsEmpty(inputFileName)))
			{
				workingStream = ErrorLogger.OpenFileForRead(inputFileName);
			}
			else if (inputStream == null)
			{
				workingStream = ErrorLogger.CreateMemoryStream(inputBytes);
			}
			else
			{
				workingStream = inputStream;
			}
		}
		/// <summary>
		/// Checks the same input rules as ValidateInputs plus the output rule, then builds a
		/// private workingStream, so later writes never touch the caller's file or stream.
		/// </summary>
		protected internal void PrepareInputStream()
		{
			PdfDocumentBase self = this;
			
			// Initialize the input stream prior to loading a file
			if (((ErrorUtils.IsEmpty(inputFileName)) && (inputStream == null)) && (((inputBytes == null ? 0 : ((System.Array) inputBytes).Length) == 0)))
			{
				ErrorUtils.RaiseError(1048578, "Neither input filename nor an input stream have been provided");
			}
			
			if (((!(ErrorUtils.IsEmpty(inputFileName))) && (!(inputStream == null))))
			{
				ErrorUtils.RaiseError(1048578, "Either input filename or input stream should be specified, but not both");
			}
			
			if (((!(ErrorUtils.IsEmpty(inputFileName))) && (!(File.Exists(inputFileName)))))
			{
				ErrorUtils.RaiseError(26214401, "The input file does not exist");
			}
			
			// Only the output file name and output stream conflict; leaving both empty is allowed
			// here.
			if (((!(ErrorUtils.IsEmpty(outputFileName))) && (!(outputStream == null))))
			{
				ErrorUtils.RaiseError(1048578, "Either output filename or output stream should be specified, but not both");
			}
			
			// Cleared first so that FinishOutput only deletes a temp file made by this call, not a
			// name left from an earlier run.
			tempFileName = "";
			if (!(ErrorUtils.IsEmpty(inputFileName)))
			{
				if (ErrorUtils.IsEmpty(tempPath))
				{
					#region Using directive
					// The whole file is copied into memory inside a using block, so the input file
					// is closed before processing begins.
					using (Stream fileStream = ErrorLogger.OpenFileForRead(inputFileName))
					#endregion
					{
						workingStream = new MemoryStream();
						// Copies from offset 0 for the stream's full size, then rewinds, so the
						// document is read from the start.
						SBStreams.__Global.CopyStream(fileStream, workingStream, 0L, SBStreams.__Global.StreamSize(fileStream), false);
						SBStreams.__Global.SetStreamPosition(workingStream, 0L);
					}
				}
				else
				{
					try
					{
						// The input file is copied to a fresh temp name and that copy is opened
						// read/write, so the original file stays unchanged.
						self.CreateTempFileName();
						File.Copy(inputFileName, tempFileName, true);
					}
					catch (System.Exception copyError)
					{
						System.Exception error = copyError;
						
						// Any failure while naming or copying is passed to RaiseFileError, and the
						// copy is not opened.
						ErrorLogger.RaiseFileError(error, "Failed to create a temporary file");
					}
					
					workingStream = ErrorLogger.OpenFileForReadWrite(tempFileName);
				}
			}
			else if (inputStream == null)
			{
				// Byte input is wrapped in a memory stream with no temp file, even when tempPath
				// is set.
				workingStream = ErrorLogger.CreateMemoryStream(inputBytes);
			}
			else
			{
				
				if (ErrorUtils.IsEmpty(tempPath))
				{
					workingStream = new MemoryStream();
					SBStreams.__Global.CopyStream(inputStream, workingStream, 0L, SBStreams.__Global.StreamSize(inputStream), true);
					SBStreams.__Global.SetStreamPosition(workingStream, 0L);
				}
				else
				{
					try
					{
						self.CreateTempFileName();
					}
					catch (System.Exception nameError)
					{
						System.Exception error = nameError;
						
						ErrorLogger.RaiseFileError(error, "Failed to create a temporary file");
					}
						
					// The caller's stream is copied into a newly created temp file, rewound, and
					// used from here on; inputStream is not used again.
					workingStream = ErrorLogger.CreateFile(tempFileName);
					SBStreams.__Global.CopyStream(inputStream, workingStream, 0L, SBStreams.__Global.StreamSize(inputStream), true);
					SBStreams.__Global.SetStreamPosition(workingStream, 0L);
				}
			}
		}
		
		/// <summary>
		/// Releases the input stream after the file has been loaded
		/// </summary>
		protected internal void ReleaseInputStream()
		{
			// The caller's inputStream is never freed here, because ValidateInputs may have made
			// it the working stream.
			if (!(workingStream == inputStream))
			{
				object stream = workingStream;
				// FreeAndNil works on an object reference, so the field goes through a local and
				// is copied back, which leaves workingStream null.
				ErrorUtils.FreeAndNil(ref stream);
				workingStream = (Stream) stream;
			}
		}
		
		/// <summary>
		/// Writes the output and releases the working stream
		/// </summary>
		/// <param name="success">Indicates whether the save has succeeded</param>
		protected internal void FinishOutput(bool success)
		{
			if (success)
			{
				// WriteOutput gets the output file name, the output stream and tempPath, and its
				// return value becomes outputBytes; on failure outputBytes stays as it was.
				outputBytes = ErrorLogger.WriteOutput(workingStream, outputFileName, outputStream, tempPath);
			}
			
			object stream = workingStream;
			// The stream is freed before the delete below, since with a tempPath workingStream is
			// the open handle on tempFileName.
			ErrorUtils.FreeAndNil(ref stream);
			workingStream = (Stream) stream;
			
			if (!(ErrorUtils.IsEmpty(tempFileName)))
			{
				File.Delete(tempFileName);
			}
		}
		
		/// <summary>
		/// Deletes all the temp files
		/// </summary>
		protected internal void DeleteTempFiles()
		{
			// Each file is deleted in its own try block, so one failure does not stop the rest,
			// and the finally block empties the list even if an error is rethrown.
			try
			{
				int index;
				int lastIndex = FTempFiles.Count - 1;
				
				#region For statement
				index = 0;
				// Runs for each index from 0 to Count-1 and skips an empty list: with 3 entries
				// lastIndex goes from 2 to 3, and the loop visits 0, 1 and 2.
				if (index <= lastIndex)
				{
					lastIndex++;
					
					do
					{
						try
						{
							if (ErrorUtils.FileExists(FTempFiles[index]))
							{
								ErrorUtils.DeleteFile(FTempFiles[index]);
							}
						}
						catch (System.Exception error)
						{
							// An error is rethrown only when DefaultExceptionHandler returns true;
							// otherwise it is dropped and the next file is tried.
							if (SBBaseClasses.__Global.DefaultExceptionHandler(error, ""))
							{
								throw;
							}
						}
					} while (++index != lastIndex);
				} 
				#endregion
				
			}
			finally
			{
				FTempFiles.Clear();
			}
		}
		
		/// <summary>
		/// Imports page infos and attachments from the PDF document
		/// </summary>
		protected internal void LoadDocumentInfo()
		{
			PdfDocumentBase self = this;
			// Imports page infos and attachments from the PDF document
			if (FPDFDocument == null)
			{
				// With no document loaded, the page and attachment lists keep their old contents.
				return;
			}
			
			// Both lists are cleared and rebuilt, so calling this again does not add duplicates.
			pageInfos.Clear();
			int index;
			PdfPageGeometry geometry;
			int lastIndex = FPDFDocument.PageInfoCount - 1;
			
			#region For statement
			index = 0;
			if (index <= lastIndex)
			{
				lastIndex++;
				
				do
				{
					geometry = new PdfPageGeometry();
					// Each PdfPageGeometry imports its values from the document's page info at the
					// same index, so pageInfos[i] matches FPDFDocument[i].
					geometry.Import(FPDFDocument[index]);
					pageInfos.Add(geometry);
				} while (++index != lastIndex);
			} 
			#endregion
			
			
			attachments.Clear();
			lastIndex = FPDFDocument.AttachedFileCount - 1;
			
			#region For statement
			index = 0;
			if (index <= lastIndex)
			{
				lastIndex++;
				
				do
				{
					// Attachments go through RegisterAttachment, the same path outside callers use
					// to add one.
					self.RegisterAttachment(FPDFDocument.get_AttachedFiles(index));
				} while (++index != lastIndex);
			} 
			#endregion
			
		}
		
		/// <summary>
		/// Raises the document load event
		/// </summary>
		protected internal void FireDocumentLoaded()
		{
			// The hook runs before the progress callback, and it runs whether or not the load is
			// then cancelled.
			NotifyEvent("DocumentLoaded", "");
			
			bool cancel = false;
			bool[] cancelHolder = ErrorUtils.WrapBool(cancel);
			RaiseProgress(cancelHolder);
			cancel = ErrorUtils.UnwrapBool(cancelHolder);
			if (cancel)
			{
				// Cancelling raises an error, so callers stop through the usual error path rather
				// than by a return value.
				ErrorUtils.RaiseError(1048582, "Cancelled by the user");
			}
		}
		/// <summary>
		/// Makes a scratch stream: a memory stream when tempPath is empty, or else a new file with
		/// a unique name. freeStream is true in both cases.
		/// </summary>
		protected internal void CreateTempStream(object sender, ref Stream stream, ref bool freeStream)
		{
			PdfDocumentBase self = this;
			if (ErrorUtils.IsEmpty(tempPath))
			{
				stream = new MemoryStream();
				freeStream = true;
			}
			else
			{
				string fileName = self.GenerateTempPath();
				stream = ErrorLogger.CreateFile(fileName);
				freeStream = true;
				// Only file-backed streams are recorded, since only they leave something on disk
				// for DeleteTempFiles to remove.
				FTempFiles.Add(fileName);
			}
		}
		/// <summary>
		/// Empty by default; derived classes override it to report named events such as
		/// "DocumentLoaded".
		/// </summary>
		protected internal virtual void NotifyEvent(string eventName, string eventParams)
		{
			
		}
		
		protected internal void SavePermissions(int Value, SBPDFUtils.TElPDFPermissions Permissions)
		{
			
			// Everything is cleared first, so a bit missing from Value always leaves that
			// permission off.
			Permissions.DisableAll();
			
			// Bits 1 to 128 map to eight permissions, for example Value 5 (1+4) enables only
			// Annotations and Extract.
			Permissions.Annotations = (int) (1 & Value) == 1;
			Permissions.Assemble = (int) (2 & Value) == 2;
			Permissions.Extract = (int) (4 & Value) == 4;
			Permissions.ExtractAcc = (int) (8 & Value) == 8;
			Permissions.FillInForms = (int) (16 & Value) == 16;
			Permissions.HighQualityPrint = (int) (32 & Value) == 32;
			Permissions.LowQualityPrint = (int) (64 & Value) == 64;
			Permissions.Modify = (int) (128 & Value) == 128;
		}
		/// <summary>
		/// The inverse of SavePermissions: each enabled permission adds its bit, so Annotations
		/// plus Modify gives 1+128 = 129, and SavePermissions(129) restores the same two flags.
		/// </summary>
		protected internal int LoadPermissions(SBPDFUtils.TElPDFPermissions Permissions)
		{
			int result = 0;
			
			if (Permissions.Annotations)
			{
				result |= 1;
			}
			
			if (Permissions.Assemble)
			{
				result |= 2;
			}
			
			if (Permissions.Extract)
			{
				result |= 4;
			}
			
			if (Permissions.ExtractAcc)
			{
				result |= 8;
			}
			
			if (Permissions.FillInForms)
			{
				result |= 16;
			}
			
			if (Permissions.HighQualityPrint)
			{
				result |= 32;
			}
			
			if (Permissions.LowQualityPrint)
			{
				result |= 64;
			}
			
			if (Permissions.Modify)
			{
				result |= 128;
			}
			
			return result;
		}
		public string GetInputFileName()
		{
			string result = inputFileName;
			return result;
		}
		public void SetInputFileName(string value)
		{
			inputFileName = value;
		}
		public Stream GetInputStream()
		{
			Stream result = inputStream;
			return result;
		}
		public void SetInputStream(Stream value)
		{
			inputStream = value;
		}
		public byte[] GetInputBytes()
		{
			byte[] result = inputBytes;
			return result;
		}
		public void SetInputBytes(byte[] value)
		{
			inputBytes = ErrorUtils.CloneArray(value);
		}
		public string GetOutputFileName()
		{
			string result = outputFileName;
			return result;
		}
		public void SetOutputFileName(string value)
		{
			outputFileName = value;
		}
		public Stream GetOutputStream()
		{
			Stream result = outputStream;
			return result;
		}
		public void SetOutputStream(Stream value)
		{
			outputStream = value;
		}
		public byte[] GetOutputBytes()
		{
			byte[] result = outputBytes;
			return result;
		}
		public PdfEncryptionOptions GetSettings()
		{
			PdfEncryptionOptions result = settings;
			return result;
		}
		public AttachmentList GetAttachments()
		{
			AttachmentList result = attachments;
			return result;
		}
		public PageInfoList GetPageInfos()
		{
			PageInfoList result = pageInfos;
			return result;
		}
		/// <summary>
		/// Checks the document and the index (0 to AttachedFileCount-1), saves the attachment into
		/// a memory buffer, rewinds it, and hands it to WriteOutput with the given file name or
		/// stream.
		/// </summary>
		public byte[] SaveAttachment(int index, string fileName, Stream stream)
		{
			if (FPDFDocument == null)
			{
				ErrorUtils.RaiseError(1048579, "Invalid component state");
			}
			
			if (((index < 0 ? true : index >= FPDFDocument.AttachedFileCount)))
			{
				ErrorUtils.RaiseError(1048577, "Index out of bounds");
			}
			
			#region Using directive
			using (MemoryStream buffer = new MemoryStream())
			#endregion
			{
				FPDFDocument.get_AttachedFiles(index).Save(buffer);
				buffer.Position = 0L;
				// The buffer is disposed by the using block once WriteOutput returns, so the
				// returned bytes are the only copy the caller keeps.
				return ErrorLogger.WriteOutput(buffer, fileName, stream, tempPath);
			}
		}
		/// <summary>
		/// Copies the attachment's metadata into a RemoteFile and appends it to attachments, with
		/// no check for duplicates.
		/// </summary>
		public void RegisterAttachment(SBPDF.TElPDFFileAttachment Attachment)
		{
			RemoteFile file = new RemoteFile();
			// The Unicode file name wins when it is not empty; otherwise the plain Filename is
			// used, even if that is empty too.
			if ((Attachment.UnicodeFilename == null ? 0 : Attachment.UnicodeFilename.Length) > 0)
			{
				file.Target = Attachment.UnicodeFilename;
			}
			else
			{
				file.Target = Attachment.Filename;
			}
			
			file.Owner = Attachment.Description;
			file.Path = Attachment.SubType;
			file.Size = Attachment.Size;
			file.Modified = Attachment.CreationDate;
			file.Created = Attachment.ModificationDate;
			file.FileName = Attachment.AssociatedFileRelationshipName;
			attachments.Add(file);
		}
		/// <summary>
		/// Resolves a setting name by checking, in order: counts, indexed page info, empty
		/// signature fields, signatures, XMP metadata, EnableOldSignatures and TempPath; any other
		/// name goes to the base class.
		/// </summary>
		protected internal override string GetSetting(string name)
		{
			int index = 0;
			string indexedName, flags;
			string propertyName = null;
			SBPDF.TElPDFPageInfo pageInfo;
			SBPDF.TElPDFSignatureInfo fieldInfo;
			SBPDF.TElPDFSignature signature;
			int digestIndex;
			string result = default(string);
			// Each exact "...Count" name must be tested before its prefix branch, because
			// "PageInfoCount" also starts with "PageInfo" and would otherwise be parsed as an
			// indexed property.
			if (ErrorUtils.SameText(name, "PageInfoCount"))
			{
				if (FPDFDocument == null)
				{
					result = GetFactory().FromInteger(0L);
				}
				else
				{
					result = GetFactory().FromInteger(FPDFDocument.PageInfoCount);
				}
			}
			else if (SBStrUtils.__Global.StringStartsWith(name, "PageInfo", true))
			{
				if (FPDFDocument == null)
				{
					result = GetFactory().FromString("");
				}
				else
				{
					// Removes the 8 characters of "PageInfo", leaving something like "[2].Width"
					// for ParsePropertyIndex to split into an index and a property name, checked
					// against PageInfoCount.
					indexedName = SBStrUtils.__Global.StringRemove(name, 0, 8);
					SecureBlackboxConstants.ParsePropertyIndex(indexedName, FPDFDocument.PageInfoCount, ref index, ref propertyName);
					pageInfo = FPDFDocument[index];
					
					if (ErrorUtils.SameText(propertyName, "Width"))
					{
						result = GetFactory().FromInteger(pageInfo.Width);
					}
					else if (ErrorUtils.SameText(propertyName, "Height"))
					{
						result = GetFactory().FromInteger(pageInfo.Height);
					}
					else if (ErrorUtils.SameText(propertyName, "Rotate"))
					{
						result = GetFactory().FromInteger(pageInfo.Rotate);
					}
					else if (ErrorUtils.SameText(propertyName, "CropBoxEmpty"))
					{
						result = GetFactory().FromBoolean(pageInfo.CropBoxEmpty());
					}
					else if (ErrorUtils.SameText(propertyName, "CropLLX"))
					{
						// Math.Round uses banker's rounding by default, so a crop edge of 10.5
						// gives 10 and 11.5 gives 12.
						result = GetFactory().FromInteger((int) System.Math.Round(pageInfo.CropLLX));
					}
					else if (ErrorUtils.SameText(propertyName, "CropLLY"))
					{
						result = GetFactory().FromInteger((int) System.Math.Round(pageInfo.CropLLY));
					}
					else if (ErrorUtils.SameText(propertyName, "CropURX"))
					{
						result = GetFactory().FromInteger((int) System.Math.Round(pageInfo.CropURX));
					}
					else if (ErrorUtils.SameText(propertyName, "CropURY"))
					{
						result = GetFactory().FromInteger((int) System.Math.Round(pageInfo.CropURY));
					}
					else if (ErrorUtils.SameText(propertyName, "MediaLLX"))
					{
						result = GetFactory().FromInteger((int) System.Math.Round(pageInfo.MediaLLX));
					}
					else if (ErrorUtils.SameText(propertyName, "MediaLLY"))
					{
						result = GetFactory().FromInteger((int) System.Math.Round(pageInfo.MediaLLY));
					}
					else if (ErrorUtils.SameText(propertyName, "MediaURX"))
					{
						result = GetFactory().FromInteger((int) System.Math.Round(pageInfo.MediaURX));
					}
					else if (ErrorUtils.SameText(propertyName, "MediaURY"))
					{
						result = GetFactory().FromInteger((int) System.Math.Round(pageInfo.MediaURY));
					}
					else if (ErrorUtils.SameText(propertyName, "UserUnit"))
					{
						result = GetFactory().FromDouble(pageInfo.UserUnit);
					}
					else
					{
						ErrorUtils.RaiseError(1048580, "Invalid property name");
					}
				}
			}
			else if (ErrorUtils.SameText(name, "EmptySignatureFieldCount"))
			{
				if (FPDFDocument == null)
				{
					result = GetFactory().FromInteger(0L);
				}
				else
				{
					result = GetFactory().FromInteger(FPDFDocument.EmptySignatureFieldCount);
				}
			}
			else if (SBStrUtils.__Global.StringStartsWith(name, "EmptySignatureField", true))
			{
				if (FPDFDocument == null)
				{
					result = GetFactory().FromString("");
				}
				else
				{
					// Removes the 19 characters of "EmptySignatureField" before the index is
					// parsed against EmptySignatureFieldCount.
					indexedName = SBStrUtils.__Global.StringRemove(name, 0, 19);
					SecureBlackboxConstants.ParsePropertyIndex(indexedName, FPDFDocument.EmptySignatureFieldCount, ref index, ref propertyName);
					
					fieldInfo = FPDFDocument.get_EmptySignatureFields(index);
					
					if (ErrorUtils.SameText(propertyName, "Width"))
					{
						result = GetFactory().FromInteger(fieldInfo.Width);
					}
					else if (ErrorUtils.SameText(propertyName, "Height"))
					{
						result = GetFactory().FromInteger(fieldInfo.Height);
					}
					else if (ErrorUtils.SameText(propertyName, "ViewWidth"))
					{
						// On a page rotated by 90 or 270, width and height swap; a field 100 wide
						// and 50 high on such a page gives ViewWidth 50. Any other rotation, or a
						// page index out of range, gives the stored Width.
						if (fieldInfo.Page >= 0 && (fieldInfo.Page < FPDFDocument.PageInfoCount))
						{
							pageInfo = FPDFDocument[fieldInfo.Page];
							if (((pageInfo.Rotate == 90) || (pageInfo.Rotate == 270)))
							{
								result = GetFactory().FromInteger(fieldInfo.Height);
							}
							else
							{
								result = GetFactory().FromInteger(fieldInfo.Width);
							}
						}
						else
						{
							result = GetFactory().FromInteger(fieldInfo.Width);
						}
					}
					else if (ErrorUtils.SameText(propertyName, "ViewHeight"))
					{
						if (fieldInfo.Page >= 0 && (fieldInfo.Page < FPDFDocument.PageInfoCount))
						{
							pageInfo = FPDFDocument[fieldInfo.Page];
							if ((((pageInfo.Rotate == 90) || (pageInfo.Rotate == 270))))
							{
								result = GetFactory().FromInteger(fieldInfo.Width);
							}
							else
							{
								result = GetFactory().FromInteger(fieldInfo.Height);
							}
						}
						else
						{
							result = GetFactory().FromInteger(fieldInfo.Height);
						}
					}
					else if (ErrorUtils.SameText(propertyName, "OffsetX"))
					{
						result = GetFactory().FromInteger(fieldInfo.OffsetX);
					}
					else if (ErrorUtils.SameText(propertyName, "OffsetY"))
					{
						result = GetFactory().FromInteger(fieldInfo.OffsetY);
					}
					else if (ErrorUtils.SameText(propertyName, "Page"))
					{
						result = GetFactory().FromInteger(fieldInfo.Page);
					}
					else if (ErrorUtils.SameText(propertyName, "Invisible"))
					{
						result = GetFactory().FromBoolean(fieldInfo.Invisible);
					}
					else if (ErrorUtils.SameText(propertyName, "AddRevInfo"))
					{
						result = GetFactory().FromBoolean(fieldInfo.AddRevInfo);
					}
					else if (ErrorUtils.SameText(propertyName, "LegalAttestations"))
					{
						result = GetFactory().FromString(fieldInfo.LegalAttestations.Text);
					}
					else if (ErrorUtils.SameText(propertyName, "TimestampRequired"))
					{
						result = GetFactory().FromBoolean(fieldInfo.TimestampRequired);
					}
					else if (ErrorUtils.SameText(propertyName, "TSPURL"))
					{
						result = GetFactory().FromString(fieldInfo.TSPURL);
					}
					else if (ErrorUtils.SameText(propertyName, "FieldName") || ErrorUtils.SameText(propertyName, "Name"))
					{
						result = GetFactory().FromString(fieldInfo.FieldName);
					}
					else if (ErrorUtils.SameText(propertyName, "FieldFlags") || ErrorUtils.SameText(propertyName, "Flags"))
					{
						flags = "";
						// Bits 1, 2 and 4 become comma-joined words, so FieldFlags 3 gives
						// "readonly,required" and 0 gives an empty string.
						if (((fieldInfo.FieldFlags & 1) > 0))
						{
							flags = "readonly";
						}
						
						if (((fieldInfo.FieldFlags & 2) > 0))
						{
							if (!(ErrorUtils.IsEmpty(flags)))
							{
								flags += ",";
							}
							
							flags += "required";
						}
						
						if (((fieldInfo.FieldFlags & 4) > 0))
						{
							if (!(ErrorUtils.IsEmpty(flags)))
							{
								flags += ",";
							}
							
							flags += "noexport";
						}
						
						result = GetFactory().FromString(flags);
					}
					else if (ErrorUtils.SameText(propertyName, "MappingName"))
					{
						result = GetFactory().FromString(fieldInfo.MappingName);
					}
					else if (ErrorUtils.SameText(propertyName, "AlternateName"))
					{
						result = GetFactory().FromString(fieldInfo.AlternateName);
					}
					else if (ErrorUtils.SameText(propertyName, "RequiredConstraints"))
					{
						flags = "";
						// Works like the field flags over bits 1 to 256, in fixed order; for
						// example, RequiredConstraints 9 gives "filter,reasons".
						if (((fieldInfo.RequiredConstraints & 1) > 0))
						{
							flags = "filter";
						}
						
						if (((fieldInfo.RequiredConstraints & 2) > 0))
						{
							if (!(ErrorUtils.IsEmpty(flags)))
							{
								flags += ",";
							}
							
							flags += "subfilter";
						}
						
						if (((fieldInfo.RequiredConstraints & 4) > 0))
						{
							if (!(ErrorUtils.IsEmpty(flags)))
							{
								flags += ",";
							}
							
							flags += "v";
						}
						
						if (((fieldInfo.RequiredConstraints & 8) > 0))
						{
							if (!(ErrorUtils.IsEmpty(flags)))
							{
								flags += ",";
							}
							
							flags += "reasons";
						}
						
						if (((fieldInfo.RequiredConstraints & 16) > 0))
						{
							if (!(ErrorUtils.IsEmpty(flags)))
							{
								flags += ",";
							}
							
							flags += "legalattestation";
						}
						
						if (((fieldInfo.RequiredConstraints & 32) > 0))
						{
							if (!(ErrorUtils.IsEmpty(flags)))
							{
								flags += ",";
							}
							
							flags += "addrevinfo";
						}
						
						if (((fieldInfo.RequiredConstraints & 64) > 0))
						{
							if (!(ErrorUtils.IsEmpty(flags)))
							{
								flags += ",";
							}
							
							flags += "digestmethod";
						}
						
						if (((fieldInfo.RequiredConstraints & 128) > 0))
						{
							if (!(ErrorUtils.IsEmpty(flags)))
							{
								flags += ",";
							}
							
							flags += "lockdocument";
						}
						
						if (((fieldInfo.RequiredConstraints & 256) > 0))
						{
							if (!(ErrorUtils.IsEmpty(flags)))
							{
								flags += ",";
							}
							
							flags += "appearancefilter";
						}
						
						result = GetFactory().FromString(flags);
					}
					else if (ErrorUtils.SameText(propertyName, "RequiredFilter"))
					{
						result = GetFactory().FromString(fieldInfo.RequiredFilter);
					}
					else if (ErrorUtils.SameText(propertyName, "RequiredSubfilters"))
					{
						result = GetFactory().FromString(fieldInfo.RequiredSubfilters.Text);
					}
					else if (ErrorUtils.SameText(propertyName, "RequiredDigestAlgorithms"))
					{
						flags = "";
						#region For statement
						// A null array counts as empty, so lastIndex is -1 and the loop below
						// never runs.
						int lastIndex = (fieldInfo.RequiredDigestAlgorithms == null ? 0 : fieldInfo.RequiredDigestAlgorithms.Length) - 1;
						digestIndex = 0;
						if (digestIndex <= lastIndex)
						{
							lastIndex++;
							
							do
							{
								// Entries equal to 32767 are skipped; each other entry is turned
								// into a name by AlgorithmMapper and joined with commas.
								if (fieldInfo.RequiredDigestAlgorithms[digestIndex] != 32767)
								{
									if (!(ErrorUtils.IsEmpty(flags)))
									{
										flags += ",";
									}
									
									flags += AlgorithmMapper.GetHashAlgorithmName(fieldInfo.RequiredDigestAlgorithms[digestIndex]);
								}
							} while (++digestIndex != lastIndex);
						} 
						#endregion
						
						result = GetFactory().FromString(flags);
					}
					else if (ErrorUtils.SameText(propertyName, "RequiredReasons"))
					{
						result = GetFactory().FromString(fieldInfo.RequiredReasons.Text);
					}
					else if (ErrorUtils.SameText(propertyName, "RequiredLockAction"))
					{
						// Values 1 to 3 map to "all", "include" and "exclude"; any other value
						// gives an empty string.
						if (fieldInfo.RequiredLockAction == 1)
						{
							flags = "all";
						}
						else if (fieldInfo.RequiredLockAction == 2)
						{
							flags = "include";
						}
						else if (fieldInfo.RequiredLockAction == 3)
						{
							flags = "exclude";
						}
						else
						{
							flags = "";
						}
						
						result = GetFactory().FromString(flags);
					}
					else if (ErrorUtils.SameText(propertyName, "RequiredLockFields"))
					{
						result = GetFactory().FromString(fieldInfo.RequiredLockFields.Text);
					}
					else if (ErrorUtils.SameText(propertyName, "RequiredAllowedChanges"))
					{
						flags = "";
						if (((fieldInfo.RequiredAllowedChanges & 1) > 0))
						{
							flags = "fillinforms";
						}
						
						if (((fieldInfo.RequiredAllowedChanges & 2) > 0))
						{
							if (!(ErrorUtils.IsEmpty(flags)))
							{
								flags += ",";
							}
							
							flags += "comment";
						}
						
						result = GetFactory().FromString(flags);
					}
					else
					{
						ErrorUtils.RaiseError(1048580, "Invalid property name");
					}
				}
			}
			else if (ErrorUtils.SameText(name, "SignatureCount"))
			{
				if (FPDFDocument == null)
				{
					result = GetFactory().FromInteger(0L);
				}
				else
				{
					result = GetFactory().FromInteger(FPDFDocument.SignatureCount);
				}
			}
			else if (SBStrUtils.__Global.StringStartsWith(name, "Signature", true))
			{
				if (FPDFDocument == null)
				{
					result = GetFactory().FromString("");
				}
				else
				{
					// Removes the 9 characters of "Signature"; "SignatureCount" was matched above,
					// so it never reaches this branch.
					indexedName = SBStrUtils.__Global.StringRemove(name, 0, 9);
					SecureBlackboxConstants.ParsePropertyIndex(indexedName, FPDFDocument.SignatureCount, ref index, ref propertyName);
					signature = FPDFDocument.get_Signatures(index);
					
					if (ErrorUtils.SameText(propertyName, "Width"))
					{
						result = GetFactory().FromInteger(signature.WidgetProps.Width);
					}
					else if (ErrorUtils.SameText(propertyName, "Height"))
					{
						result = GetFactory().FromInteger(signature.WidgetProps.Height);
					}
					else if (ErrorUtils.SameText(propertyName, "OffsetX"))
					{
						result = GetFactory().FromInteger(signature.WidgetProps.OffsetX);
					}
					else if (ErrorUtils.SameText(propertyName, "OffsetY"))
					{
						result = GetFactory().FromInteger(signature.WidgetProps.OffsetY);
					}
					else if (ErrorUtils.SameText(propertyName, "Page"))
					{
						result = GetFactory().FromInteger(signature.Page);
					}
					else if (ErrorUtils.SameText(propertyName, "Invisible"))
					{
						result = GetFactory().FromBoolean(signature.Invisible);
					}
					else if (ErrorUtils.SameText(propertyName, "SignatureName") || ErrorUtils.SameText(propertyName, "Name"))
					{
						result = GetFactory().FromString(signature.SignatureName);
					}
					else
					{
						ErrorUtils.RaiseError(1048580, "Invalid property name");
					}
				}
			}
			else if (ErrorUtils.SameText(name, "XMPMetadataContent"))
			{
				if (FPDFDocument == null)
				{
					result = GetFactory().FromString("");
				}
				else
				{
					// Returned as bytes through the factory, the same form SetSetting converts
					// back with ToBytes.
					result = GetFactory().FromBytes(FPDFDocument.XMPMetadataContent);
				}
			}
			else if (ErrorUtils.SameText(name, "EnableOldSignatures"))
			{
				result = GetFactory().FromBoolean(enableOldSignatures);
			}
			else if (ErrorUtils.SameText(name, "TempPath"))
			{
				result = GetFactory().FromString(tempPath);
			}
			else
			{
				result = base.GetSetting(name);
			}
			
			return result;
		}
		/// <summary>
		/// Only XMPMetadataContent needs a loaded document; EnableOldSignatures and TempPath are
		/// stored in fields and can be set before any input is given.
		/// </summary>
		protected internal override void SetSetting(string name, string value)
		{
			if (ErrorUtils.SameText(name, "XMPMetadataContent"))
			{
				if (FPDFDocument != null)
				{
					FPDFDocument.XMPMetadataContent = GetFactory().ToBytes(value);
				}
				else
				{
					throw new BlackboxException(1048579, "The document is not opened");
				}
			}
			else if (ErrorUtils.SameText(name, "EnableOldSignatures"))
			{
				enableOldSignatures = GetFactory().ToBoolean(value);
			}
			else if (ErrorUtils.SameText(name, "TempPath"))
			{
				tempPath = GetFactory().ToText(value);
			}
			else
			{
				base.SetSetting(name, value);
			}
		}
		/// <summary>
		/// RemoveEmptySignatureField reads optional "Index" and "UnsignKind" parameters; every
		/// other action name goes to the base class.
		/// </summary>
		protected internal override string ExecuteAction(string name, ActionParameterList parameters)
		{
			int paramIndex, fieldIndex;
			string kind;
			short unsignKind;
			string result;
			if (ErrorUtils.SameText(name, "RemoveEmptySignatureField"))
			{
				if (FPDFDocument == null)
				{
					ErrorUtils.RaiseError(1048579, "The document is not opened");
				}
				
				// Defaults: with no usable Index every empty field is removed, and with no
				// UnsignKind the kind is 0.
				fieldIndex = -1;
				unsignKind = (short) 0;
				
				#region For statement
				int lastIndex = parameters.Count - 1;
				paramIndex = 0;
				if (paramIndex <= lastIndex)
				{
					lastIndex++;
					
					do
					{
						// Parameters are read in order, so a repeated name overrides an earlier
						// one; an Index that fails to parse becomes -1 and so also means all
						// fields.
						if (ErrorUtils.SameText(parameters[paramIndex].Name, "Index"))
						{
							fieldIndex = (int) ErrorUtils.StrToInt64Def(parameters[paramIndex].Value, -1L);
						}
						else if (ErrorUtils.SameText(parameters[paramIndex].Name, "UnsignKind"))
						{
							kind = parameters[paramIndex].Value;
							// "uskFull", "uskDefault", "0" and "1" all give kind 0, "uskKeepField"
							// and "2" give 1, and "uskKeepAppearance" and "3" give 2. Any other
							// text leaves the kind unchanged.
							if (ErrorUtils.SameText(kind, "uskFull") || ErrorUtils.SameText(kind, "uskDefault") || ErrorUtils.SameText(kind, new string('0', 1)) || ErrorUtils.SameText(kind, new string('1', 1)))
							{
								unsignKind = (short) 0;
							}
							else if (ErrorUtils.SameText(kind, "uskKeepField") || ErrorUtils.SameText(kind, new string('2', 1)))
							{
								unsignKind = (short) 1;
							}
							else if (ErrorUtils.SameText(kind, "uskKeepAppearance") || ErrorUtils.SameText(kind, new string('3', 1)))
							{
								unsignKind = (short) 2;
							}
						}
					} while (++paramIndex != lastIndex);
				} 
				#endregion
				
				if (fieldIndex == -1)
				{
					// Always removes index 0 and reads the count again each time, so the loop ends
					// only when the document reports no empty fields left.
					while (FPDFDocument.EmptySignatureFieldCount > 0)
					{
						FPDFDocument.RemoveEmptySignatureField(0, unsignKind);
					}
				}
				else
				{
					// The index is passed on unchecked, so the document's own removal decides what
					// happens with an out-of-range value.
					FPDFDocument.RemoveEmptySignatureField(fieldIndex, unsignKind);
				}
				
				result = "";
			}
			else
			{
				result = base.ExecuteAction(name, parameters);
			}
			
			return result;
		}
		
		/// <summary>
		/// Class constructor
		/// </summary>
		public PdfDocumentBase(object owner, object parent) : base(owner, parent)
		{
			// Empty strings, not null, mark unset names and paths, which matches the IsEmpty
			// checks used throughout.
			FPDFDocument = null;
			workingStream = null;
			inputFileName = "";
			outputFileName = "";
			inputStream = null;
			outputStream = null;
			processingStarted = false;
			readCompleted = false;
			enableOldSignatures = false;
			tempFileName = "";
			tempPath = "";
			// The four owned helper objects are created here and freed in Dispose.
			FTempFiles = new SBStringList.TElStringList();
			settings = new PdfEncryptionOptions();
			attachments = new AttachmentList();
			pageInfos = new PageInfoList();
		}
		public override void Dispose()
		{
			PdfDocumentBase self = this;
			// Each owned object goes through FreeAndNil via a local, and the field is set from the
			// result so that it ends up null.
			object item = FPDFDocument;
			ErrorUtils.FreeAndNil(ref item);
			FPDFDocument = (SBPDF.TElPDFDocument) item;
			item = settings;
			ErrorUtils.FreeAndNil(ref item);
			settings = (PdfEncryptionOptions) item;
			item = attachments;
			ErrorUtils.FreeAndNil(ref item);
			attachments = (AttachmentList) item;
			item = pageInfos;
			ErrorUtils.FreeAndNil(ref item);
			pageInfos = (PageInfoList) item;
			
			// Deletes all the temp files
			self.DeleteTempFiles();
			
			item = FTempFiles;
			ErrorUtils.FreeAndNil(ref item);
			FTempFiles = (SBStringList.TElStringList) item;
			
			FPDFDocument = null;
			
			base.Dispose();
		}
		
		public static void RegisterComponent()
		{
			// Registers the DocumentAccessor singleton, which is also the converter returned by
			// GetFactory.
			RegisterInstance(PdfDocumentBase.DocumentAccessor.Instance3);
		}
		
		public static void UnregisterComponent()
		{
			UnregisterInstance(PdfDocumentBase.DocumentAccessor.Instance3);
		}
		
		public byte[] GetAttachmentBytes(int index)
		{
			PdfDocumentBase self = this;
			// An empty file name and a null stream make WriteOutput's result the only output,
			// returned as bytes.
			byte[] result = self.SaveAttachment(index, "", null);
			return result;
		}
		
		public void SaveAttachmentAs(int index, string fileName)
		{
			PdfDocumentBase self = this;
			// The returned bytes are discarded; only the file written by WriteOutput remains.
			self.SaveAttachment(index, fileName, null);
		}
		
		public void SaveAttachmentToStream(int index, Stream stream)
		{
			PdfDocumentBase self = this;
			self.SaveAttachment(index, "", stream);
		}
		public string InputFileName
		{
			get
			{
				PdfDocumentBase self = this;
				return self.GetInputFileName();
			}
			
			set
			{
				PdfDocumentBase self = this;
				self.SetInputFileName(value);
			}
		}
		public Stream InputStream
		{
			get
			{
				PdfDocumentBase self = this;
				return self.GetInputStream();
			}
			
			set
			{
				PdfDocumentBase self = this;
				self.SetInputStream(value);
			}
		}
		public byte[] InputBytes
		{
			get
			{
				PdfDocumentBase self = this;
				return self.GetInputBytes();
			}
			
			set
			{
				PdfDocumentBase self = this;
				self.SetInputBytes(value);
			}
		}
		public string OutputFileName
		{
			get
			{
				PdfDocumentBase self = this;
				return self.GetOutputFileName();
			}
			
			set
			{
				PdfDocumentBase self = this;
				self.SetOutputFileName(value);
			}
		}
		public Stream OutputStream
		{
			get
			{
				PdfDocumentBase self = this;
				return self.GetOutputStream();
			}
			
			set
			{
				PdfDocumentBase self = this;
				self.SetOutputStream(value);
			}
		}
		/// <summary>
		/// Read-only; filled only by FinishOutput after a successful save.
		/// </summary>
		public byte[] OutputBytes
		{
			get
			{
				PdfDocumentBase self = this;
				return self.GetOutputBytes();
			}
		}
		
		/// <summary>
		/// The converter that GetSetting and SetSetting use to turn integers, booleans, strings and
		/// bytes to and from setting strings.
		/// </summary>
		public override ComponentHost.ValueConverter GetFactory()
		{
			return PdfDocumentBase.DocumentAccessor.Instance3;
		}
		/// <summary>
		/// Calls Register on ProviderSettings.SettingsFactory.Instance; the new modifier hides the
		/// inherited method of the same name.
		/// </summary>
		public static new void RegisterInstance(ComponentHost.ValueConverter converter)
		{
			ProviderSettings.SettingsFactory.Instance.Register();
		}
		public static new void UnregisterInstance(ComponentHost.ValueConverter converter)
		{
			ProviderSettings.SettingsFactory.Instance.Unregister();
		}
		/// <summary>
		/// Singleton factory for this abstract type: it reports PdfDocumentBase as its managed type
		/// but cannot create instances.
		/// </summary>
		public class DocumentAccessor : ProviderSettings.SettingsFactory
		{
			public static readonly PdfDocumentBase.DocumentAccessor Instance3;
			protected internal DocumentAccessor() : base()
			{
				
			}
			
			/// <summary>
			/// The static constructor creates Instance3 once, before its first use, so every caller
			/// shares the same accessor.
			/// </summary>
			static DocumentAccessor()
			{
				Instance3 = new PdfDocumentBase.DocumentAccessor();
			}
			
			public override Type GetManagedType()
			{
				return typeof(PdfDocumentBase);
			}
			public override object CreateInstance(object owner, object parent)
			{
				// The type is abstract, so asking this factory for an instance always throws.
				throw new Exception("abstract method");
			}
			public override void Register()
			{
				PdfDocumentBase.RegisterInstance(this);
			}
			public override void Unregister()
			{
				PdfDocumentBase.UnregisterInstance(this);
			}
			
			
		}
		
	}

}
