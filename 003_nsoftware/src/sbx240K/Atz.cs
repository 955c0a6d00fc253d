/*
 * Loads an Office document from a file name, byte array or stream, turns each of its signature
 * handlers into a signature info record, and validates those records. A reference count lets
 * nested open and close calls share one loaded document. OpenDocument chooses OpenForEditing,
 * which copies the input into a memory stream or temp file, or OpenForReading, which opens the
 * input in place. It then loads signatures, notifies, and may revalidate. CloseDocument and
 * CommitDocument decrement the count and close only at zero, though CommitDocument can also close
 * and reopen the work stream mid-session to reload signatures. currentSignedParts follows the
 * signature selected through Ar.
 */
using System;
using fj;
using sbx240k;
using SBCustomCertStorage;
using SBOffice;
using SBOfficeSecurity;
using SBUtils;
namespace sbx240k
{
	public class Atz : AAf
	{
		/// <summary>
		/// Assigned a new TElOfficeDocument by both open paths. Whenever the document is released,
		/// it is passed to fo.v by reference and the result is stored back.
		/// </summary>
		protected TElOfficeDocument document;
		/// <summary>
		/// Stream the document was opened on. In read mode it can be the caller's own stream ecd,
		/// which is why the read-mode release paths compare it with ecd before passing it to fo.v.
		/// </summary>
		protected System.IO.Stream workStream;
		/// <summary>
		/// Name of the temp copy made in edit mode. FinishWorkStream deletes the file it names, so
		/// it is reset before each edit open to avoid touching a file from an earlier session.
		/// </summary>
		protected string tempFileName;
		/// <summary>
		/// Nesting depth of OpenDocument calls. The document is loaded only on the first open and
		/// closed only when the count returns to zero; the close methods clamp it back to zero if
		/// it goes negative.
		/// </summary>
		protected int openCount;
		/// <summary>
		/// Fixed by the outermost OpenDocument call. Nested calls may read inside an edit session
		/// but may not ask for edit inside a read session.
		/// </summary>
		protected bool editMode;
		/// <summary>
		/// Signed-parts list used when no particular signature is selected. LoadSignatures and
		/// ClearData clear it, and BV releases it.
		/// </summary>
		protected Ato defaultSignedParts;
		/// <summary>
		/// Alias for either defaultSignedParts or the T list of one signature info. It owns nothing
		/// and is never released on its own.
		/// </summary>
		protected Ato currentSignedParts;

		/// <summary>
		/// Resets per-document state for the constructor and Bh. workStream is only dropped here,
		/// and tempFileName is reset without deleting any file.
		/// </summary>
		private void ClearData()
		{
			if (this.document != null)
			{
				object obj = this.document;
				fo.v(ref obj);
				this.document = (TElOfficeDocument)obj;
			}
			workStream = null;
			tempFileName = "";
			openCount = 0;
			editMode = false;
			defaultSignedParts.Clear();
		}

		/// <summary>
		/// Undoes a successful open after a later loading step failed. Edit mode goes through
		/// FinishWorkStream(false), which releases the stream and deletes the temp file without
		/// writing output. Read mode releases workStream only when it is not the caller's stream
		/// ecd.
		/// </summary>
		private void ReleaseOpenedDocument()
		{
			object obj = document;
			fo.v(ref obj);
			document = (TElOfficeDocument)obj;
			if (editMode)
				FinishWorkStream(false);
			else if (workStream != null ? !workStream.Equals(ecd) : false)
			{
				obj = workStream;
				fo.v(ref obj);
				workStream = (System.IO.Stream)obj;
				workStream = null;
			}
		}

		/// <summary>
		/// Hook for subclasses. NotifyDocumentLoaded passes the flag in an array built by fo.HA and
		/// reads it back with fo.HH after this returns, so an override signals cancellation through
		/// that array.
		/// </summary>
		protected virtual void DoDocumentLoaded(bool[] cancel)
		{
		}
		protected void NotifyDocumentLoaded()
		{
			// The DocumentLoaded event is raised before the hook runs. On cancel, code 0x100006
			// goes to fo.m; any exception leaving here makes OpenDocument call
			// ReleaseOpenedDocument.
			AU("DocumentLoaded", "");
			bool cancel = false;
			bool[] cancelRef = fo.HA(cancel);
			DoDocumentLoaded(cancelRef);
			cancel = fo.HH(cancelRef);
			if (cancel)
				fo.m(0x100006, "Cancelled by the user");
		}

		/// <summary>
		/// Builds a free temp file name in the directory eci, using the input file's name with its
		/// extension replaced by "tmp", or "temp.tmp" when fo.H(ecc) holds. For input "report.docx"
		/// it tries report.tmp first, then appends fo.HR of 1, 2, … to the extension until no file
		/// of that name exists. Only the name is produced here; the caller creates the file.
		/// </summary>
		protected void PrepareTempFile()
		{
			string fileName;
			if (!fo.H(ecc))
				fileName = SBStrUtils.__Global.SBExtractFileName(ecc);
			else
				fileName = "temp.tmp";
			tempFileName = SBStrUtils.__Global.PathConcatenate(eci, SBStrUtils.__Global.ReplaceExt(fileName, "tmp"));
			int counter = 0;
			while (true)
			{
				if (!System.IO.File.Exists(tempFileName))
				{
					break;
				}
				counter++;
				tempFileName = SBStrUtils.__Global.PathConcatenate(eci, SBStrUtils.__Global.ReplaceExt(fileName, "tmp" + fo.HR(counter)));
			}
		}
		/// <summary>
		/// The output has to be produced through IM.m from workStream before the stream is released
		/// and the temp file deleted, since IM.m reads that stream. The result of IM.m is stored in
		/// ech.
		/// </summary>
		protected void FinishWorkStream(bool saveOutput)
		{
			if (saveOutput)
				ech = IM.m(workStream, ecf, ecg, eci);
			object obj = workStream;
			fo.v(ref obj);
			workStream = (System.IO.Stream)obj;
			if (!fo.H(tempFileName))
				System.IO.File.Delete(tempFileName);
		}

		/// <summary>
		/// Runs the input checks, then builds a writable work stream. When fo.H(eci) holds, file or
		/// stream input is copied into a MemoryStream. Otherwise it is copied to a temp file in eci
		/// that becomes the work stream. Byte-array input always goes through IM.BG. Any open count
		/// above zero is rejected, so this only runs for the outermost open.
		/// </summary>
		protected void OpenForEditing()
		{
			Atz self = this;
			if (openCount > 0)
				fo.m(0x100003, "Invalid component state");
			bool noInput;
			// noInput needs all three: fo.H(ecc) holds, ecd is null, and ece is null or has zero
			// length. For example, with ecc rejected by fo.H, ecd null and ece null, the length
			// becomes 0 and the first error is reported.
			if (!fo.H(ecc) ? false : ecd == null)
			{
				byte[] inputBytes = ece;
				int inputLength;
				if (inputBytes != null)
					inputLength = inputBytes.Length;
				else
				{
					inputLength = 0;
				}
				noInput = inputLength == 0;
			}
			else
				noInput = false;
			if (noInput)
				fo.m(0x100002, "Neither input filename nor an input stream have been provided");
			if (fo.H(ecc) ? false : !(ecd == null))
				fo.m(0x100002, "Either input filename or input stream should be specified, but not both");
			if (fo.H(ecc) ? false : !System.IO.File.Exists(ecc))
				fo.m(0x1700001, "The input file does not exist");
			// Only edit mode checks for conflicting output targets up front, because only edit
			// mode can produce output.
			if (fo.H(ecf) ? false : !(ecg == null))
				fo.m(0x100002, "Either output filename or output stream should be specified, but not both");
			tempFileName = "";
			System.IO.Stream source;
			object obj;
			Exception error;
			if (!fo.H(ecc))
				if (fo.H(eci))
				{
					source = IM.Bw(ecc);
					try
					{
						workStream = new System.IO.MemoryStream();
						SBStreams.__Global.CopyStream(source, workStream, 0L, SBStreams.__Global.StreamSize(source), false);
						// Rewound so document.Open reads the copied data from its first byte.
						SBStreams.__Global.SetStreamPosition(workStream, 0L);
					}
					finally
					{
						// The source file stream is released whether or not the copy succeeded;
						// from here on workStream holds the data.
						obj = source;
						fo.v(ref obj);
						source = (System.IO.Stream)obj;
					}
				}
				else
				{
					try
					{
						self.PrepareTempFile();
						// Overwrite is allowed because PrepareTempFile already picked a name that
						// did not exist. Failures of either step are reported through IM.AM with
						// the temp-file message.
						System.IO.File.Copy(ecc, tempFileName, true);
					}
					catch (Exception ex)
					{
						error = ex;
						IM.AM(error, "Failed to create a temporary file");
					}
					// The temp file is opened outside the try, so errors here reach the caller
					// without the temp-file message.
					workStream = IM.Bn(tempFileName);
				}
			else if (ecd == null)
				workStream = IM.BG(ece);
			else if (fo.H(eci))
			{
				workStream = new System.IO.MemoryStream();
				SBStreams.__Global.CopyStream(ecd, workStream, 0L, SBStreams.__Global.StreamSize(ecd), true);
				SBStreams.__Global.SetStreamPosition(workStream, 0L);
			}
			else
			{
				try
				{
					// Unlike the file branch, only the name is prepared here; IM.Bk creates the
					// file and the caller's stream is copied into it.
					self.PrepareTempFile();
				}
				catch (Exception ex)
				{
					error = ex;
					IM.AM(error, "Failed to create a temporary file");
				}
				workStream = IM.Bk(tempFileName);
				SBStreams.__Global.CopyStream(ecd, workStream, 0L, SBStreams.__Global.StreamSize(ecd), true);
				SBStreams.__Global.SetStreamPosition(workStream, 0L);
			}
			document = new TElOfficeDocument();
			try
			{
				// If opening fails, the document is released and FinishWorkStream(false) drops the
				// work stream and deletes any temp copy, so no half-open state remains before
				// IM.AM reports it.
				document.Open(workStream);
				self.m(0, ecb + ".AfterOpenDocument.OfficeDocument", document);
			}
			catch (Exception ex)
			{
				error = ex;
				obj = document;
				fo.v(ref obj);
				document = (TElOfficeDocument)obj;
				self.FinishWorkStream(false);
				IM.AM(error, "Failed to load the Office file");
			}
		}

		/// <summary>
		/// Same input checks as OpenForEditing, without the output check. A named file is opened
		/// directly by name with no copy. A byte array goes through IM.BG, and a stream ecd is used
		/// as is, so the caller keeps ownership of it.
		/// </summary>
		protected void OpenForReading()
		{
			if (openCount > 0)
				fo.m(0x100003, "Invalid component state");
			bool noInput;
			if (!fo.H(ecc) ? false : ecd == null)
			{
				byte[] inputBytes = ece;
				int inputLength;
				if (inputBytes != null)
					inputLength = inputBytes.Length;
				else
				{
					inputLength = 0;
				}
				noInput = inputLength == 0;
			}
			else
				noInput = false;
			if (noInput)
				fo.m(0x100002, "Neither input filename nor an input stream have been provided");
			if (fo.H(ecc) ? false : !(ecd == null))
				fo.m(0x100002, "Either input filename or input stream should be specified, but not both");
			if (fo.H(ecc) ? false : !System.IO.File.Exists(ecc))
				fo.m(0x1700001, "The input file does not exist");
			document = new TElOfficeDocument();
			try
			{
				if (!fo.H(ecc))
					document.Open(ecc, true);
				else
				{
					if (ecd == null)
						workStream = IM.BG(ece);
					else
						workStream = ecd;
					document.Open(workStream, false, true);
				}
			}
			catch (Exception ex)
			{
				object obj = document;
				fo.v(ref obj);
				document = (TElOfficeDocument)obj;
				// Only a stream created here is released; the caller's ecd is left alone.
				if (workStream != null ? !workStream.Equals(ecd) : false)
				{
					obj = workStream;
					fo.v(ref obj);
					workStream = (System.IO.Stream)obj;
					workStream = null;
				}
				IM.AM(ex, "Failed to load the Office file");
			}
		}
		/// <summary>
		/// Called only when the count has already dropped to zero. document.Close is what writes
		/// changes into the work stream, so a failing Close sets save to false and the finally
		/// block releases everything without producing output. The finally block always releases
		/// the document and calls FinishWorkStream.
		/// </summary>
		protected void CloseEdited(bool save)
		{
			Atz self = this;
			if (openCount > 0)
				fo.m(0x100003, "Invalid component state");
			try
			{
				try
				{
					document.Close();
				}
				catch (Exception ex)
				{
					save = false;
					IM.AM(ex, "Failed to save the file");
				}
				if (save && !fo.H(ecf) ? !(ecg == null) : false)
					fo.m(0x100002, "Either output filename or output stream should be specified, but not both");
				if (save ? !editMode : false)
					fo.m(0x100003, "The component is not in edit mode");
			}
			finally
			{
				object obj = document;
				fo.v(ref obj);
				document = (TElOfficeDocument)obj;
				self.FinishWorkStream(save);
			}
		}

		/// <summary>
		/// Closes a read-mode document and releases workStream unless it is the caller's stream
		/// ecd. The document is released even if Close fails.
		/// </summary>
		protected void CloseReadOnly()
		{
			if (openCount > 0)
				fo.m(0x100003, "Invalid component state");
			try
			{
				document.Close();
			}
			finally
			{
				object obj = document;
				fo.v(ref obj);
				document = (TElOfficeDocument)obj;
				if (workStream != null ? !workStream.Equals(ecd) : false)
				{
					obj = workStream;
					fo.v(ref obj);
					workStream = (System.IO.Stream)obj;
					workStream = null;
				}
			}
		}
		/// <summary>
		/// Reference-counted open. Only the first call loads: it opens in the requested mode, loads
		/// signatures, notifies, and revalidates when eev is set and at least one signature was
		/// loaded. A load failure releases the document; fI exceptions pass through unchanged, and
		/// others are wrapped by IM.AM. openCount is incremented only after the work succeeds, so a
		/// failed first open leaves it at zero.
		/// </summary>
		protected void OpenDocument(bool forEdit)
		{
			Atz self = this;
			if (openCount == 0)
			{
				editMode = forEdit;
				if (forEdit)
					self.OpenForEditing();
				else
					self.OpenForReading();
				try
				{
					self.LoadSignatures();
					self.NotifyDocumentLoaded();
					if (eev ? efc.get_Count() > 0 : false)
						self.Revalidate();
				}
				catch (fI)
				{
					self.ReleaseOpenedDocument();
					throw;
				}
				catch (Exception ex)
				{
					self.ReleaseOpenedDocument();
					IM.AM(ex, "Failed to load the file");
				}
			}
			else
				if (editMode ? false : forEdit)
					fo.m(0x100003, "The component is not in edit mode");
			openCount++;
		}

		/// <summary>
		/// Only the call that brings the count to zero closes, using its own save flag. With two
		/// opens, the first close just goes 2→1 and the second closes. An extra close at zero goes
		/// to -1, skips the close, and is clamped back to 0.
		/// </summary>
		protected void CloseDocument(bool save)
		{
			Atz self = this;
			openCount--;
			if (openCount == 0)
				if (editMode)
					self.CloseEdited(save);
				else
					self.CloseReadOnly();
			if (openCount < 0)
				openCount = 0;
		}
		/// <summary>
		/// At zero this acts like CloseDocument, except that a save request on a read-mode document
		/// is rejected after the close. While still nested, and when editing or when save is asked,
		/// it writes the document into the work stream, reopens it and reloads the signatures, so
		/// later steps see the saved state. No output is produced on this path.
		/// </summary>
		protected void CommitDocument(bool save)
		{
			Atz self = this;
			openCount--;
			if (openCount == 0)
				if (editMode)
					self.CloseEdited(save);
				else
				{
					self.CloseReadOnly();
					if (save ? !editMode : false)
						fo.m(0x100003, "The component is not in edit mode");
				}
			else
				if (openCount > 0 && (editMode || save))
				{
					if (save ? !editMode : false)
						fo.m(0x100003, "The component is not in edit mode");
					try
					{
						document.Close();
					}
					catch (Exception ex)
					{
						// Failures here zero the count and release everything. The outer
						// CloseDocument calls then go to -1 and are clamped without closing a
						// second time.
						openCount = 0;
						object obj = document;
						fo.v(ref obj);
						document = (TElOfficeDocument)obj;
						self.FinishWorkStream(false);
						IM.AM(ex, "Failed to save the file");
					}
					try
					{
						// Rewound so the reopened document is read from the start of the work
						// stream that Close just wrote.
						workStream.Position = 0L;
						document.Open(workStream);
						self.m(0, ecb + ".AfterOpenDocument.OfficeDocument", document);
					}
					catch (Exception ex)
					{
						openCount = 0;
						object obj = document;
						fo.v(ref obj);
						document = (TElOfficeDocument)obj;
						self.FinishWorkStream(false);
						IM.AM(ex, "Failed to load the Office file");
					}
					try
					{
						self.LoadSignatures();
						self.NotifyDocumentLoaded();
					}
					catch (fI)
					{
						throw;
					}
					catch (Exception ex)
					{
						IM.AM(ex, "Failed to load the file");
					}
				}
			if (openCount < 0)
				openCount = 0;
		}
	
		/// <summary>
		/// Only the three handler kinds below are updated; any other handler is passed over with no
		/// call.
		/// </summary>
		protected void UpdateSignature(TElOfficeCustomSignatureHandler handler)
		{
			if (handler is TElOfficeOpenXMLBaseSignatureHandler)
			{
				TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = (handler as TElOfficeOpenXMLBaseSignatureHandler);
				openXmlHandler.UpdateSignature();
			}
			else
				if (handler is TElOfficeBinaryXMLSignatureHandler)
				{
					TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = (handler as TElOfficeBinaryXMLSignatureHandler);
					binaryXmlHandler.UpdateSignature();
				}
				else
					if (handler is TElOpenOfficeSignatureHandler)
					{
						TElOpenOfficeSignatureHandler openOfficeHandler = (handler as TElOpenOfficeSignatureHandler);
						openOfficeHandler.UpdateSignature();
					}
		}
		/// <summary>
		/// Returns null for handler kinds without an XML verifier, such as the binary CryptoAPI and
		/// invalid handlers. Callers skip the verifier steps on null.
		/// </summary>
		protected SBXMLSig.TElXMLVerifier GetXMLVerifier(TElOfficeCustomSignatureHandler handler)
		{
			if (handler is TElOfficeOpenXMLBaseSignatureHandler)
			{
				TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = (handler as TElOfficeOpenXMLBaseSignatureHandler);
				return openXmlHandler.Verifier;
			}
			else
				if (handler is TElOfficeBinaryXMLSignatureHandler)
				{
					TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = (handler as TElOfficeBinaryXMLSignatureHandler);
					return binaryXmlHandler.Verifier;
				}
				else
					if (handler is TElOpenOfficeSignatureHandler)
					{
						TElOpenOfficeSignatureHandler openOfficeHandler = (handler as TElOpenOfficeSignatureHandler);
						return openOfficeHandler.Verifier;
					}
					else
						return null;
		}
		/// <summary>
		/// Same dispatch as GetXMLVerifier, casting each handler's XAdESProcessor to a verifier.
		/// Returns null for other handler kinds.
		/// </summary>
		protected SBXMLAdESIntf.TElXAdESVerifier GetXAdESVerifier(TElOfficeCustomSignatureHandler handler)
		{
			if (handler is TElOfficeOpenXMLBaseSignatureHandler)
			{
				TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = (handler as TElOfficeOpenXMLBaseSignatureHandler);
				return (SBXMLAdESIntf.TElXAdESVerifier) openXmlHandler.XAdESProcessor;
			}
			else
				if (handler is TElOfficeBinaryXMLSignatureHandler)
				{
					TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = (handler as TElOfficeBinaryXMLSignatureHandler);
					return (SBXMLAdESIntf.TElXAdESVerifier) binaryXmlHandler.XAdESProcessor;
				}
				else
					if (handler is TElOpenOfficeSignatureHandler)
					{
						TElOpenOfficeSignatureHandler openOfficeHandler = (handler as TElOpenOfficeSignatureHandler);
						return (SBXMLAdESIntf.TElXAdESVerifier) openOfficeHandler.XAdESProcessor;
					}
					else
						return null;
		}

		/// <summary>
		/// Builds the info record for document[index] and adds it to efc before filling it. Because
		/// LoadSignatures clears efc and loads handlers in order, position i in efc matches
		/// document[i]. If copying a signed part fails, the part not yet added is passed to fo.v
		/// and the exception is rethrown.
		/// </summary>
		protected void LoadSignature(int index)
		{
			Atz self = this;
			if (index >= 0 ? index >= document.SignatureHandlerCount : true)
				fo.N("Index out of bounds");
			TElOfficeCustomSignatureHandler handler = document[index];
			Atl info = new Atl();
			efc.BS(info);
			info.efk = this;
			SBXMLSig.TElXMLVerifier xmlVerifier = self.GetXMLVerifier(handler);
			if (xmlVerifier != null)
				self.T(xmlVerifier, info);
			SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = self.GetXAdESVerifier(handler);
			if (xadesVerifier != null)
			{
				self.a(xadesVerifier);
				self.W(xadesVerifier, info);
				self.c(xadesVerifier, info);
				self.J(index, xadesVerifier);
			}
			self.FillSignatureInfo(handler, info);
			TElOfficeOpenXMLBaseSignatureHandler openXmlHandler;
			int last;
			int i;
			Atf part;
			object obj;
			if (handler is TElOfficeOpenXMLBaseSignatureHandler)
			{
				openXmlHandler = (handler as TElOfficeOpenXMLBaseSignatureHandler);
				last = openXmlHandler.SignedPartCount - 1;
				i = 0;
				if (i <= last)
				{
				    // Loop idiom used throughout: last is raised from count-1 to count and the
				    // do-while runs until i reaches it. A count of 3 visits 0, 1, 2, and a count
				    // of 0 skips the body.
				    last++;
				    do
				    {
						part = new Atf();
						try
						{
							part.s(openXmlHandler[i]);
						}
						catch (Exception)
						{
							obj = part;
							fo.v(ref obj);
							part = (Atf)obj;
							throw;
						}
						info.T.BS(part);
						i++;
					}
					while (i != last);
				}
			}
			else
				if (handler is TElOfficeBinaryXMLSignatureHandler)
				{
					TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = (handler as TElOfficeBinaryXMLSignatureHandler);
					last = binaryXmlHandler.SignedEntryCount - 1;
					i = 0;
					if (i <= last)
					{
					    last++;
					    do
					    {
							part = new Atf();
							try
							{
								// Binary XML entries are copied with N and OpenOffice entries with
								// P, while OpenXML parts use s above.
								part.N(binaryXmlHandler[i]);
							}
							catch (Exception)
							{
								obj = part;
								fo.v(ref obj);
								part = (Atf)obj;
								throw;
							}
							info.T.BS(part);
							i++;
						}
						while (i != last);
					}
				}
				else
					if (handler is TElOpenOfficeSignatureHandler)
					{
						TElOpenOfficeSignatureHandler openOfficeHandler = (handler as TElOpenOfficeSignatureHandler);
						last = openOfficeHandler.SignedEntryCount - 1;
						i = 0;
						if (i <= last)
						{
						    last++;
						    do
						    {
								part = new Atf();
								try
								{
									part.P(openOfficeHandler[i]);
								}
								catch (Exception)
								{
									obj = part;
									fo.v(ref obj);
									part = (Atf)obj;
									throw;
								}
								info.T.BS(part);
								i++;
							}
							while (i != last);
						}
					}
		}
		/// <summary>
		/// Qt first points currentSignedParts back at defaultSignedParts, so no alias into the old
		/// efc records survives the clears. Every handler is then loaded in order, eeu is cleared,
		/// and SignaturesLoaded is raised.
		/// </summary>
		protected void LoadSignatures()
		{
			Atz self = this;
			Qt();
			ecy.Clear();
			edb.Clear();
			ede.Clear();
			efc.Clear();
			efg = eff;
			efh.Clear();
			defaultSignedParts.Clear();
			int last = document.SignatureHandlerCount - 1;
			int i = 0;
			if (i <= last)
			{
			    last++;
			    do
			    {
					self.LoadSignature(i);
					i++;
				}
				while (i != last);
			}
			eeu = false;
			AU("SignaturesLoaded", "");
		}

		/// <summary>
		/// Reuses the existing info record instead of building a new one and reruns the XAdES
		/// steps. Before calling J and y, it removes every efh entry whose li() equals this
		/// signature's Xr() id.
		/// </summary>
		protected void RevalidateSignature(int index)
		{
			Atz self = this;
			if (index >= 0 ? index >= document.SignatureHandlerCount : true)
				fo.N("Index out of bounds");
			TElOfficeCustomSignatureHandler handler = document[index];
			SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = self.GetXAdESVerifier(handler);
			if (xadesVerifier != null)
			{
				Atl info = self.HH().v(index);
				self.W(xadesVerifier, info);
				self.c(xadesVerifier, info);
				string signatureId = ((oo) info).Xr();
				int stop = 0;
				// Walks backwards from count-1 down to 0 (stop becomes -1), so RemoveAt never
				// shifts an entry that has not been visited yet. With 3 entries, i goes 2, 1, 0.
				int i = efh.get_Count() - 1;
				if (i >= stop)
				{
					stop--;
					do
					{
						if (SBStrUtils.__Global.StringEquals(efh.b(i).li(), signatureId))
							efh.RemoveAt(i);
						i--;
					}
					while (i != stop);
				}
				self.J(index, xadesVerifier);
				self.y(xadesVerifier, info);
			}
		}
		/// <summary>
		/// Sets n per handler kind: 3 for OpenXML and invalid OpenXML, 1 for CryptoAPI and invalid
		/// binary, 2 for binary XML, 4 for XPS, 5 for OpenOffice. The two invalid kinds are tested
		/// first and get efs 4 plus their error message. An OpenXML handler that is neither the XML
		/// nor the XPS kind leaves n unchanged but still fills the other fields.
		/// </summary>
		protected void FillSignatureInfo(TElOfficeCustomSignatureHandler handler, Atl info)
		{
			if (handler is TElOfficeOpenXMLInvalidSignatureHandler)
			{
				info.n = 3;
				info.efs = 4;
				info.eft = (handler as TElOfficeOpenXMLInvalidSignatureHandler).ErrorMessage;
			}
			else
				if (handler is TElOfficeBinaryInvalidSignatureHandler)
				{
					info.n = 1;
					info.efs = 4;
					info.eft = (handler as TElOfficeBinaryInvalidSignatureHandler).ErrorMessage;
				}
				else
					if (handler is TElOfficeOpenXMLBaseSignatureHandler)
					{
						info.efu = (handler as TElOfficeOpenXMLBaseSignatureHandler).SignatureTime.ValueUTC;
						if (handler is TElOfficeOpenXMLSignatureHandler)
						{
							info.n = 3;
							info.t.Assign((handler as TElOfficeOpenXMLSignatureHandler).SignatureInfoV1);
						}
						else
							if (handler is TElOfficeOpenXPSSignatureHandler)
							{
								info.n = 4;
								info.U = (handler as TElOfficeOpenXPSSignatureHandler).IsSignatureOriginSigned();
							}
						info.w = AAQ.lJ(SBXMLSec.__Global.DigestMethodToHashAlgorithm((handler as TElOfficeOpenXMLBaseSignatureHandler).DigestMethod));
						info.g = (handler as TElOfficeOpenXMLBaseSignatureHandler).IsCorePropertiesSigned();
						info.i = (handler as TElOfficeOpenXMLBaseSignatureHandler).IsDocumentSigned();
						info.fqt = (handler as TElOfficeOpenXMLBaseSignatureHandler).SignatureId;
						info.A = (handler as TElOfficeOpenXMLBaseSignatureHandler).SignaturePartName;
					}
					else
						if (handler is TElOfficeBinaryCryptoAPISignatureHandler)
						{
							info.n = 1;
							info.efu = (handler as TElOfficeBinaryCryptoAPISignatureHandler).SignTime;
							info.p = (handler as TElOfficeBinaryCryptoAPISignatureHandler).ExpireTime;
						}
						else
							if (handler is TElOfficeBinaryXMLSignatureHandler)
							{
								info.n = 2;
								info.t.Assign((handler as TElOfficeBinaryXMLSignatureHandler).SignatureInfoV1);
								info.efu = (handler as TElOfficeBinaryXMLSignatureHandler).SignatureTime.ValueUTC;
								info.w = AAQ.lJ(SBXMLSec.__Global.DigestMethodToHashAlgorithm((handler as TElOfficeBinaryXMLSignatureHandler).DigestMethod));
							}
							else
								if (handler is TElOpenOfficeSignatureHandler)
								{
									info.n = 5;
									info.efu = (handler as TElOpenOfficeSignatureHandler).SignatureTime.ValueUTC;
									info.w = AAQ.lJ(SBXMLSec.__Global.DigestMethodToHashAlgorithm((handler as TElOpenOfficeSignatureHandler).DigestMethod));
									info.i = (handler as TElOpenOfficeSignatureHandler).IsDocumentSigned();
									info.fqt = (handler as TElOpenOfficeSignatureHandler).SignatureId;
								}
		}

		/// <summary>
		/// Makes the signature current (efg, Xt, and Ar with the signed-parts bit) and gathers the
		/// first certificate and its storage. A p callback may skip the work or turn off signer
		/// checks. The handler is then validated against ecv and each signed part gets a status,
		/// followed by the XAdES and signer-chain checks when the status is still 0. An
		/// unrecognised handler kind returns before any callback.
		/// </summary>
		protected void ValidateSignature(int index)
		{
			Atz self = this;
			TElOfficeCustomSignatureHandler handler = document[index];
			Atl info = ((AtI) efc).v(index);
			efg = info;
			((oo) info).Xt();
			Qt();
			Ar(((oo) info).Xr(), 262144);
			SBX509.TElX509Certificate certificate = null;
			TElOfficeOpenXMLBaseSignatureHandler openXmlHandler;
			TElCustomCertStorage certStorage;
			TElOfficeBinaryCryptoAPISignatureHandler cryptoApiHandler;
			TElOfficeBinaryXMLSignatureHandler binaryXmlHandler;
			TElOpenOfficeSignatureHandler openOfficeHandler;
			if (handler is TElOfficeOpenXMLBaseSignatureHandler)
			{
				openXmlHandler = (handler as TElOfficeOpenXMLBaseSignatureHandler);
				if (openXmlHandler.Certificates.Count > 0)
					certificate = openXmlHandler.Certificates[0];
				certStorage = openXmlHandler.Certificates;
			}
			else
				if (handler is TElOfficeBinaryCryptoAPISignatureHandler)
				{
					cryptoApiHandler = (handler as TElOfficeBinaryCryptoAPISignatureHandler);
					if (cryptoApiHandler.Certificate != null)
						certificate = cryptoApiHandler.Certificate;
					// For CryptoAPI handlers the intermediate storage is used, and certificate
					// stays null if the handler has none.
					certStorage = cryptoApiHandler.IntermediateCertificatesStorage;
				}
				else
					if (handler is TElOfficeBinaryXMLSignatureHandler)
					{
						binaryXmlHandler = (handler as TElOfficeBinaryXMLSignatureHandler);
						if (binaryXmlHandler.Certificates.Count > 0)
							certificate = binaryXmlHandler.Certificates[0];
						certStorage = binaryXmlHandler.Certificates;
					}
					else
						if (handler is TElOpenOfficeSignatureHandler)
						{
							openOfficeHandler = (handler as TElOpenOfficeSignatureHandler);
							if (openOfficeHandler.Certificates.Count > 0)
								certificate = openOfficeHandler.Certificates[0];
							certStorage = openOfficeHandler.Certificates;
						}
						else
							return;
			if (certStorage != null)
				((oo) info).s = oI.b(((oo) info).s, self.D(certStorage), true);
			self.W(info, certificate);
			bool performValidation = true;
			bool validateSigner = true;
			bool[] performValidationRef = fo.HA(performValidation);
			bool[] validateSignerRef = fo.HA(validateSigner);
			// The flags go out in arrays built by fo.HA and come back through fo.HH, so a handler
			// of p can change them.
			p(index, ((oo) info).Xr(), ((oo) info).XU(), ((oo) info).XV(), ((oo) info).Xd(), (info.efn >= 0), performValidationRef, validateSignerRef);
			performValidation = fo.HH(performValidationRef);
			validateSigner = fo.HH(validateSignerRef);
			if (!performValidation)
			{
				// Skipping sets efs to 3 when efn is negative and to 1 otherwise, and also clears
				// eeu.
				if (info.efn < 0)
					info.efs = 3;
				else
					info.efs = 1;
				eeu = false;
				return;
			}
			// Reset so only the signer certificate reported by Validate reaches the second W call.
			certificate = null;
			self.m(0, ecb + ".BeforeValidateSignature.Signature", handler);
			TSBOfficeOpenXMLSignatureValidationStatus openXmlStatus;
			int last;
			int i;
			TSBOfficeBinarySignatureValidationStatus binaryStatus;
			TSBOpenOfficeSignatureValidationStatus openOfficeStatus;
			try
			{
				((oM) self).a();
				if (handler is TElOfficeOpenXMLBaseSignatureHandler)
				{
					openXmlHandler = (handler as TElOfficeOpenXMLBaseSignatureHandler);
					self.L((SBXMLAdESIntf.TElXAdESVerifier) openXmlHandler.XAdESProcessor);
					openXmlHandler.CertStorage = ecv;
					openXmlStatus = openXmlHandler.Validate();
					info.efs = Art.i(openXmlStatus);
					certificate = openXmlHandler.SignerCertificate;
					last = openXmlHandler.SignedPartCount - 1;
					i = 0;
					if (i <= last)
					{
					    last++;
					    do
					    {
							info.T.u(i).Y = Art.c(openXmlHandler[i].ValidationStatus);
							i++;
						}
						while (i != last);
					}
				}
				else
					if (handler is TElOfficeBinaryCryptoAPISignatureHandler)
					{
						cryptoApiHandler = (handler as TElOfficeBinaryCryptoAPISignatureHandler);
						cryptoApiHandler.CertStorage = ecv;
						binaryStatus = cryptoApiHandler.Validate();
						info.efs = Art.D(binaryStatus);
						certificate = cryptoApiHandler.SignerCertificate;
					}
					else
						if (handler is TElOfficeBinaryXMLSignatureHandler)
						{
							binaryXmlHandler = (handler as TElOfficeBinaryXMLSignatureHandler);
							self.L((SBXMLAdESIntf.TElXAdESVerifier) binaryXmlHandler.XAdESProcessor);
							binaryXmlHandler.CertStorage = ecv;
							binaryStatus = binaryXmlHandler.Validate();
							info.efs = Art.D(binaryStatus);
							certificate = binaryXmlHandler.SignerCertificate;
							last = binaryXmlHandler.SignedEntryCount - 1;
							i = 0;
							if (i <= last)
							{
							    last++;
							    do
							    {
									info.T.u(i).Y = Art.P(binaryXmlHandler[i].ValidationStatus);
									i++;
								}
								while (i != last);
							}
						}
						else
							if (handler is TElOpenOfficeSignatureHandler)
							{
								openOfficeHandler = (handler as TElOpenOfficeSignatureHandler);
								self.L((SBXMLAdESIntf.TElXAdESVerifier) openOfficeHandler.XAdESProcessor);
								openOfficeHandler.CertStorage = ecv;
								openOfficeStatus = openOfficeHandler.Validate();
								info.efs = Art.e(openOfficeStatus);
								certificate = openOfficeHandler.SignerCertificate;
								last = openOfficeHandler.SignedEntryCount - 1;
								i = 0;
								if (i <= last)
								{
								    last++;
								    do
								    {
										info.T.u(i).Y = Art.s(openOfficeHandler[i].ValidationStatus);
										i++;
									}
									while (i != last);
								}
							}
			}
			catch (Exception)
			{
				// Any exception during validation sets efs to 4, the same value FillSignatureInfo
				// gives invalid handlers. The per-part statuses set before the exception are kept.
				info.efs = 4;
			}
			self.W(info, certificate);
			SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = self.GetXAdESVerifier(handler);
			if (xadesVerifier != null)
			{
				self.m(0, ecb + ".AfterPrepareVerifier.XAdESVerifier", xadesVerifier);
				if (info.efs == 0)
				{
					self.W(xadesVerifier, info);
					// A 0 status becomes 2 when oI.q(info.B) holds and the preliminary S call,
					// with both flags false, returns false.
					if (oI.q(info.B) ? !self.S(xadesVerifier, index, info, false, false) : false)
						info.efs = 2;
				}
			}
			else self.W(xadesVerifier, info);
			Qt();
			Ar(((oo) info).Xr(), 262144);
			// The Q callback sees the final status. If it sets the abort flag, oI.v is called
			// before any chain validation.
			bool[] abortRef = fo.HA(false);
			Q(index, ((oo) info).Xr(), ((oo) info).XU(), ((oo) info).XV(), ((oo) info).Xd(), info.efs, abortRef);
			if (fo.HH(abortRef))
				oI.v();
			if (info.efs == 0)
			{
				Qt();
				Ar(((oo) info).Xr(), 262144);
				// Exactly one deeper check runs: the XAdES path when oI.q(info.B) holds, passing
				// validateSigner on, or otherwise the certificate path, but only if validateSigner
				// is still true. Each is bracketed by a() and g() in try/finally.
				if (oI.q(info.B))
				{
					self.m(0, ecb + ".BeforeVerifyXAdES.Signature", handler);
					self.m(0, ecb + ".BeforeVerifyXAdES.XAdESVerifier", xadesVerifier);
					((oM) self).a();
					try
					{
						self.S(xadesVerifier, index, info, validateSigner, true);
					}
					finally
					{
						self.g();
					}
				}
				else
					if (validateSigner)
					{
						((oM) self).a();
						try
						{
							self.S(index, info, certificate, certStorage);
						}
						finally
						{
							self.g();
						}
					}
			}
			// A non-zero status or a non-zero efq clears eeu, the flag that Revalidate sets to
			// true.
			if (info.efs != 0 || info.efq != 0)
				eeu = false;
		}

		/// <summary>
		/// Registers a fresh certificate validator with eef for the whole pass and validates every
		/// signature in order. The finally block restores efg to eff, unregisters and releases the
		/// validator, and resets the selection. eeu stays true only if no ValidateSignature call
		/// cleared it.
		/// </summary>
		protected void Revalidate()
		{
			eeu = true;
			eso = new SBCertValidator.TElX509CertificateValidator();
			try
			{
				eef.Bd(eso);
				int last = document.SignatureHandlerCount - 1;
				int i = 0;
				if (i <= last)
				{
                    last++;
                    do
                    {
						ValidateSignature(i);
						i++;
					}
					while (i != last);
				}
			}
			finally
			{
				efg = eff;
				eef.BC(eso);
				object obj = eso;
				fo.v(ref obj);
				eso = (SBCertValidator.TElX509CertificateValidator)obj;
				Qt();
			}
		}

		protected override oS Bj()
		{
			// The list type that W, HH and ValidateSignature cast the signature lists to.
			return new AtI();
		}
		public int R()
		{
			return Art.L(document);
		}
		public string a()
		{
			return Art.a(document);
		}
		public AtI W()
		{
			return (AtI) efe;
		}
		public Ato O()
		{
			return currentSignedParts;
		}
		/// <summary>
		/// "SignatureLine…" names are matched case-insensitively and answered by Art.Bp.
		/// SignatureOriginPartURI is read from the OpenXML document, or falls back to an empty
		/// string through BM().Bw when no OpenXML document is loaded. All other names go to the
		/// base class.
		/// </summary>
		protected override string Ah(string name)
		{
			if (SBStrUtils.__Global.StringStartsWith(name, "SignatureLine", true))
				return Art.Bp(document, name);
			else
				if (fo.e(name, "SignatureOriginPartURI"))
					if (document != null ? document.OpenXMLDocument != null : false)
						return BM().Bw((document.OpenXMLDocument.SignatureOriginPartURI));
					else
						return BM().Bw(("" + "" + ""));
				else
					return base.Ah(name);
		}
		/// <summary>
		/// Setting SignatureOriginPartURI with no OpenXML document loaded does nothing; the value
		/// is dropped without an error.
		/// </summary>
		protected override void o(string name, string value)
		{
			if (fo.e(name, "SignatureOriginPartURI"))
			{
				if (document != null ? document.OpenXMLDocument != null : false)
					document.OpenXMLDocument.SignatureOriginPartURI = BM().u(value);
			}
			else
				base.o(name, value);
		}
		/// <summary>
		/// Base state is reset before this class's own fields.
		/// </summary>
		protected override void Bh()
		{
			Atz self = this;
			base.Bh();
			self.ClearData();
		}
		protected override void Qt()
		{
			base.Qt();
			currentSignedParts = defaultSignedParts;
		}
		/// <summary>
		/// When bit 262144 of flags is set, the signed-parts selection follows the named signature.
		/// A name for which fo.H holds, or the eff default record's efl id, selects
		/// defaultSignedParts. A known id selects that record's T list, and any other id goes to
		/// oI.b.
		/// </summary>
		protected override void Ar(string name, int flags)
		{
			base.Ar(name, flags);
			if ((flags & 262144) > 0)
				if (fo.H(name))
					currentSignedParts = defaultSignedParts;
				else
				{
					string signatureId = oI.D(name);
					int index = efc.s(signatureId);
					if (!(index < 0))
					{
						Atl info = ((AtI) efc).v(index);
						currentSignedParts = info.T;
					}
					else
						if (SBStrUtils.__Global.StringEquals(signatureId, ((Atl) eff).efl))
							currentSignedParts = defaultSignedParts;
						else
							oI.b();
				}
		}
		/// <summary>
		/// defaultSignedParts has to exist before ClearData, which calls Clear on it.
		/// currentSignedParts starts as an alias for it.
		/// </summary>
		public Atz(object owner, object context) : base(owner, context)
		{
			Atz self = this;
			document = null;
			defaultSignedParts = new Ato();
			currentSignedParts = defaultSignedParts;
			self.ClearData();
			SBOfficeSecurity.__Global.Initialize();
		}

		/// <summary>
		/// currentSignedParts is nulled before defaultSignedParts is released, since it may alias
		/// that list.
		/// </summary>
		public override void BV()
		{
			object obj = document;
			fo.v(ref obj);
			document = (TElOfficeDocument)obj;
			currentSignedParts = null;
			obj = defaultSignedParts;
			fo.v(ref obj);
			defaultSignedParts = (Ato)obj;
			base.BV();
		}

		/// <summary>
		/// Opens read-only, which nests inside an already open session by just raising the count,
		/// and validates only the named signature. An unknown name reaches oI.b, and a negative
		/// index also fails the bounds check. efg is restored and the document closed in finally;
		/// fI passes through and other exceptions are wrapped as "Operation failed".
		/// </summary>
		[fn("Revalidate")]
		public void QS(string signatureName)
		{
			Atz self = this;
			try
			{
				ech = fo.b();
				Qt();
				self.OpenDocument(false);
				try
				{
					int index = efc.s(oI.D(signatureName));
					if (index < 0)
						oI.b();
					if (index >= 0 ? index >= document.SignatureHandlerCount : true)
						fo.N("Failed to load signature data");
					self.ValidateSignature(index);
				}
				finally
				{
					efg = eff;
					self.CloseDocument(false);
				}
			}
			catch (fI)
			{
				throw;
			}
			catch (Exception ex)
			{
				IM.AM(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Exposed under the attribute name OfficeDocumentFormat and computed by Art.L from the
		/// current document.
		/// </summary>
		[fU("OfficeDocumentFormat")]
		public int n
		{
			get
			{
				Atz self = this;
				return self.R();
			}
		}
		/// <summary>
		/// Same result as W, cast from efe.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public AtI HH()
		{
			Atz self = this;
			return self.W();
		}

		public override fj.wB BM()
		{
			return kB.Instance;
		}
		/// <summary>
		/// Type descriptor for Atz. Bo reports the type, S builds a new Atz for an owner and
		/// context, and one shared Instance is created by the static constructor and returned by
		/// BM.
		/// </summary>
		public class kB : AAf.wY
		{
			internal static readonly kB Instance;

			public kB()
			{
			}
			public override System.Type Bo()
			{
				return typeof(Atz);
			}
			public override object S(object owner, object context)
			{
				return new Atz(owner, context);
			}

			public override void BS()
			{
				base.BS();
			}
			public override void Bl()
			{
				base.Bl();
			}

			static kB()
			{
				Instance = new kB();
			}
		}
	}
}
