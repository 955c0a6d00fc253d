using System;
using System.IO;
namespace sbx220w
{
	/// <summary>
	/// Opens an office document, loads its signatures and signed parts into eaa and evp, and
	/// validates them. Opens can be nested: evn counts them, and only the outermost open and close
	/// touch the document.
	/// </summary>
	public class QUf : xQ
	{
		protected SBOffice.TElOfficeDocument X;
		protected System.IO.Stream evm;
		protected string F;
		/// <summary>
		/// Nesting depth of f calls. The document is loaded when it goes from 0 to 1 and released
		/// when M or i brings it back to 0.
		/// </summary>
		protected int evn;
		/// <summary>
		/// Set only on the outermost open. A nested open that asks for edit mode fails when this is
		/// false.
		/// </summary>
		protected bool evo;
		protected QUr evp;
		/// <summary>
		/// Hook for the DocumentLoaded step. Setting t[0] to true cancels loading.
		/// </summary>
		protected virtual void Lz(bool[] t)
		{
		}
		protected void V()
		{
			this.ke("DocumentLoaded", "");
			bool cancel = false;
			// The cancel flag goes to Lz through a one-element array so the override can change
			// it.
			bool[] cancelRef = zE.GP(cancel);
			this.Lz(cancelRef);
			cancel = zE.GQ(cancelRef);
			if (cancel)
				zE.R(1048582, "Cancelled by the user");
		}
		/// <summary>
		/// Picks a temporary file name in dxr from the input file name with its extension replaced.
		/// A counter is added to the extension until the name is unused, so a file that already
		/// exists is never overwritten.
		/// </summary>
		protected void R()
		{
			string baseName;
			if (!zE.l(dxl))
				baseName = SBStrUtils.__Global.SBExtractFileName(dxl);
			else
				baseName = "temp.tmp";
			F = SBStrUtils.__Global.PathConcatenate(dxr, SBStrUtils.__Global.ReplaceExt(baseName, "tmp"));
			int counter = 0;
			while (true)
			{
				if (!System.IO.File.Exists(F))
				{
					break;
				}
				counter++;
				F = SBStrUtils.__Global.PathConcatenate(dxr, SBStrUtils.__Global.ReplaceExt(baseName, "tmp" + zE.Gi(counter)));
			}
		}
		/// <summary>
		/// Releases the working stream and deletes the temporary file. With save set, output is
		/// written from evm first, so the stream must still be open at that point.
		/// </summary>
		protected void l(bool save)
		{
			if (save)
				dxq = Qys.l(evm, dxo, dxp, dxr);
			object obj = evm;
			zE.J(ref obj);
			evm = (System.IO.Stream)obj;
			if (!zE.l(F))
				System.IO.File.Delete(F);
		}
		/// <summary>
		/// Opens the input for editing. The document always works on a private copy: in memory when
		/// dxr is empty, otherwise in a temporary file under dxr. This leaves the input file or
		/// caller's stream untouched until output is written.
		/// </summary>
		protected void J()
		{
			QUf self = this;
			if (evn > 0)
				zE.R(1048579, "Invalid component state");
			bool noInput;
			// No input counts as no file name, no stream, and a null or zero-length dxn.
			if (!zE.l(dxl) ? false : dxm == null)
			{
				byte[] inputBytes = dxn;
				int inputLength;
				if (inputBytes != null)
					inputLength = ((System.Array)inputBytes).Length;
				else
				{
					inputLength = 0;
				}
				noInput = inputLength == 0;
			}
			else
				noInput = false;
			if (noInput)
				zE.R(1048578, "Neither input filename nor an input stream have been provided");
			if (zE.l(dxl) ? false : !(dxm == null))
				zE.R(1048578, "Either input filename or input stream should be specified, but not both");
			if (zE.l(dxl) ? false : !System.IO.File.Exists(dxl))
				zE.R(24117249, "The input file does not exist");
			if (zE.l(dxo) ? false : !(dxp == null))
				zE.R(1048578, "Either output filename or output stream should be specified, but not both");
			// Cleared so that l deletes only a temporary file created by this open.
			F = "";
			System.IO.Stream source;
			object obj;
			System.Exception error;
			if (!zE.l(dxl))
				if (zE.l(dxr))
				{
					source = Qys.V(dxl);
					try
					{
						evm = new System.IO.MemoryStream();
						// With the final argument false here, and true when copying the caller's
						// stream, the two branches pass the flag differently.
						SBStreams.__Global.CopyStream(source, evm, 0L, SBStreams.__Global.StreamSize(source), false);
						SBStreams.__Global.SetStreamPosition(evm, 0L);
					}
					finally
					{
						obj = source;
						zE.J(ref obj);
						source = (System.IO.Stream)obj;
					}
				}
				else
				{
					try
					{
						self.R();
						// Copying onto F with overwrite is fine because R has just picked a name
						// that did not exist.
						System.IO.File.Copy(dxl, F, true);
					}
					catch (System.Exception ex)
					{
						error = ex;
						Qys.H(error, "Failed to create a temporary file");
					}
					// This runs even when creating or copying the temporary file failed. Only
					// Qys.H decides whether execution continues.
					evm = Qys.i(F);
				}
			else
				if (dxm == null)
				evm = Qys.U(dxn);
			else
				if (zE.l(dxr))
			{
				evm = new System.IO.MemoryStream();
				SBStreams.__Global.CopyStream(dxm, evm, 0L, SBStreams.__Global.StreamSize(dxm), true);
				SBStreams.__Global.SetStreamPosition(evm, 0L);
			}
			else
			{
				try
				{
					self.R();
				}
				catch (System.Exception ex)
				{
					error = ex;
					Qys.H(error, "Failed to create a temporary file");
				}
				evm = Qys.l(F);
				SBStreams.__Global.CopyStream(dxm, evm, 0L, SBStreams.__Global.StreamSize(dxm), true);
				SBStreams.__Global.SetStreamPosition(evm, 0L);
			}
			X = new SBOffice.TElOfficeDocument();
			try
			{
				X.Open(evm);
				self.l(0, dxk + ".AfterOpenDocument.OfficeDocument", X);
			}
			catch (System.Exception ex)
			{
				// On a failed open the document and working copy are released before reporting,
				// and the output is not saved.
				error = ex;
				obj = X;
				zE.J(ref obj);
				X = (SBOffice.TElOfficeDocument)obj;
				self.l(false);
				Qys.H(error, "Failed to load the Office file");
			}
		}
		/// <summary>
		/// Opens the input read-only: a file by name, otherwise the byte array or the caller's
		/// stream directly, with no copy.
		/// </summary>
		protected void Y()
		{
			if (evn > 0)
				zE.R(1048579, "Invalid component state");
			bool noInput;
			if (!zE.l(dxl) ? false : dxm == null)
			{
				byte[] inputBytes = dxn;
				int inputLength;
				if (inputBytes != null)
					inputLength = ((System.Array)inputBytes).Length;
				else
				{
					inputLength = 0;
				}
				noInput = inputLength == 0;
			}
			else
				noInput = false;
			if (noInput)
				zE.R(1048578, "Neither input filename nor an input stream have been provided");
			if (zE.l(dxl) ? false : !(dxm == null))
				zE.R(1048578, "Either input filename or input stream should be specified, but not both");
			if (zE.l(dxl) ? false : !System.IO.File.Exists(dxl))
				zE.R(24117249, "The input file does not exist");
			X = new SBOffice.TElOfficeDocument();
			try
			{
				if (!zE.l(dxl))
					X.Open(dxl, true);
				else
				{
					if (dxm == null)
						evm = Qys.U(dxn);
					else
						evm = dxm;
					X.Open(evm, false, true);
				}
			}
			catch (System.Exception ex)
			{
				object obj = X;
				zE.J(ref obj);
				X = (SBOffice.TElOfficeDocument)obj;
				// Only a stream this component created is disposed. The caller's dxm is left open.
				if (evm == null ? false : !((object)evm == (object)dxm))
				{
					obj = evm;
					zE.J(ref obj);
					evm = (System.IO.Stream)obj;
					evm = null;
				}
				Qys.H(ex, "Failed to load the Office file");
			}
		}
		/// <summary>
		/// Closes an edit-mode document. The finally always disposes X and releases the working
		/// copy, so a failed close or a bad output setting still cleans up.
		/// </summary>
		protected void Q(bool save)
		{
			QUf self = this;
			if (evn > 0)
				zE.R(1048579, "Invalid component state");
			try
			{
				try
				{
					X.Close();
				}
				catch (System.Exception ex)
				{
					// A failed close disables saving, so the finally does not write an unclosed
					// document.
					save = false;
					Qys.H(ex, "Failed to save the file");
				}
				// Output by name and by stream are mutually exclusive. This is checked only when
				// saving.
				if (!(save && !zE.l(dxo)) ? false : !(dxp == null))
					zE.R(1048578, "Either output filename or output stream should be specified, but not both");
				if (!save ? false : !evo)
					zE.R(1048579, "The component is not in edit mode");
			}
			finally
			{
				object obj = X;
				zE.J(ref obj);
				X = (SBOffice.TElOfficeDocument)obj;
				self.l(save);
			}
		}
		/// <summary>
		/// Closes a read-only document and releases the working stream only if this component
		/// created it.
		/// </summary>
		protected void K()
		{
			if (evn > 0)
				zE.R(1048579, "Invalid component state");
			try
			{
				X.Close();
			}
			finally
			{
				object obj = X;
				zE.J(ref obj);
				X = (SBOffice.TElOfficeDocument)obj;
				if (evm == null ? false : !((object)evm == (object)dxm))
				{
					obj = evm;
					zE.J(ref obj);
					evm = (System.IO.Stream)obj;
					evm = null;
				}
			}
		}
		/// <summary>
		/// Only the outermost call opens and loads. Inner calls just increase the depth, after
		/// checking that an edit request matches the current mode.
		/// </summary>
		protected void f(bool edit)
		{
			QUf self = this;
			if (evn == 0)
			{
				evo = edit;
				if (edit)
					self.J();
				else
					self.Y();
				try
				{
					self.S();
					self.V();
					// Signatures are validated at load only when dzt is set and at least one
					// signature was found.
					if (!dzt ? false : eaa.get_Count() > 0)
						self.g();
				}
				catch (zi)
				{
					self.ReleaseAfterFailedLoad();
					throw;
				}
				catch (System.Exception ex)
				{
					try
					{
						Qys.H(ex, "Failed to load the file");
					}
					catch (System.Exception)
					{
						self.ReleaseAfterFailedLoad();
						throw;
					}
				}
			}
			else
				if (evo ? false : edit)
				zE.R(1048579, "The component is not in edit mode");
			// The depth is increased only after a successful load. A throw above leaves evn at 0.
			evn++;
		}
		private void ReleaseAfterFailedLoad()
		{
			try
			{
				if (evo)
					Q(false);
				else
					K();
			}
			catch (System.Exception)
			{
			}
		}
		/// <summary>
		/// Closes one nesting level. The document is released only when the depth reaches 0. Extra
		/// calls are clamped so the depth never goes negative.
		/// </summary>
		protected void M(bool save)
		{
			QUf self = this;
			evn--;
			if (evn == 0)
				if (evo)
					self.Q(save);
				else
					self.K();
			if (evn < 0)
				evn = 0;
		}
		/// <summary>
		/// Like M, but at a nested level a save request commits the edits in place. The document is
		/// closed to flush it into evm, then reopened from position 0, and its signatures are
		/// reloaded.
		/// </summary>
		protected void i(bool save)
		{
			QUf self = this;
			evn--;
			if (evn == 0)
				if (evo)
					self.Q(save);
				else
				{
					self.K();
					// evo is always false here, so a save on a read-only document fails only after
					// the document has been released.
					if (!save ? false : !evo)
						zE.R(1048579, "The component is not in edit mode");
				}
			else
				if (evn > 0 ? save : false)
			{
				if (!save ? false : !evo)
					zE.R(1048579, "The component is not in edit mode");
				System.Exception error;
				object obj;
				try
				{
					X.Close();
				}
				catch (System.Exception ex)
				{
					error = ex;
					// A failure at a nested level resets the depth to 0 and releases everything,
					// so later calls see a closed component.
					evn = 0;
					obj = X;
					zE.J(ref obj);
					X = (SBOffice.TElOfficeDocument)obj;
					self.l(false);
					Qys.H(error, "Failed to save the file");
				}
				try
				{
					// Closing the document leaves evm positioned past the written data. Rewind
					// before reopening.
					evm.Position = 0L;
					X.Open(evm);
					self.l(0, dxk + ".AfterOpenDocument.OfficeDocument", X);
				}
				catch (System.Exception ex)
				{
					error = ex;
					evn = 0;
					obj = X;
					zE.J(ref obj);
					X = (SBOffice.TElOfficeDocument)obj;
					self.l(false);
					Qys.H(error, "Failed to load the Office file");
				}
				try
				{
					self.S();
					self.V();
				}
				catch (zi)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					error = ex;
					Qys.H(error, "Failed to load the file");
				}
			}
			if (evn < 0)
				evn = 0;
		}
		/// <summary>
		/// Rewrites the signature for the three XML-based handler kinds. Other handlers are
		/// ignored.
		/// </summary>
		protected void J(SBOffice.TElOfficeCustomSignatureHandler handler)
		{
			if ((object)handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
			{
				SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = (object)handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
				openXmlHandler.UpdateSignature();
			}
			else
				if ((object)handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
			{
				SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = (object)handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
				binaryXmlHandler.UpdateSignature();
			}
			else
				if ((object)handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
			{
				SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = (object)handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
				openOfficeHandler.UpdateSignature();
			}
		}
		/// <summary>
		/// Returns the XML verifier of an XML-based handler. Returns null for other handler kinds,
		/// such as CryptoAPI binary signatures.
		/// </summary>
		protected SBXMLSig.TElXMLVerifier Y(SBOffice.TElOfficeCustomSignatureHandler handler)
		{
			if ((object)handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
			{
				SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = (object)handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
				return openXmlHandler.Verifier;
			}
			else
				if ((object)handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
			{
				SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = (object)handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
				return binaryXmlHandler.Verifier;
			}
			else
				if ((object)handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
			{
				SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = (object)handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
				return openOfficeHandler.Verifier;
			}
			else
				return null;
		}
		/// <summary>
		/// Returns the XAdES processor of an XML-based handler, cast to a verifier. Returns null
		/// for other handler kinds.
		/// </summary>
		protected SBXMLAdESIntf.TElXAdESVerifier n(SBOffice.TElOfficeCustomSignatureHandler handler)
		{
			if ((object)handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
			{
				SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = (object)handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
				return (SBXMLAdESIntf.TElXAdESVerifier)(object)openXmlHandler.XAdESProcessor;
			}
			else
				if ((object)handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
			{
				SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = (object)handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
				return (SBXMLAdESIntf.TElXAdESVerifier)(object)binaryXmlHandler.XAdESProcessor;
			}
			else
				if ((object)handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
			{
				SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = (object)handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
				return (SBXMLAdESIntf.TElXAdESVerifier)(object)openOfficeHandler.XAdESProcessor;
			}
			else
				return null;
		}
		/// <summary>
		/// Builds the info object for signature index and adds it to eaa, then adds one evp entry
		/// per signed part. Each entry is tagged with index in evf. Entries for one signature stay
		/// contiguous and in part order, which Z relies on.
		/// </summary>
		protected void S(int index)
		{
			QUf self = this;
			if (index >= 0 ? index >= X.SignatureHandlerCount : true)
				zE.f("Index out of bounds");
			SBOffice.TElOfficeCustomSignatureHandler handler = X[index];
			QUO info = new QUO();
			SBXMLSig.TElXMLVerifier xmlVerifier;
			SBXMLAdESIntf.TElXAdESVerifier xadesVerifier;
			object obj;
			try
			{
				xmlVerifier = self.Y(handler);
				if (xmlVerifier != null)
					self.ku(xmlVerifier, info);
				xadesVerifier = self.n(handler);
				if (xadesVerifier != null)
				{
					self.Y(xadesVerifier);
					self.ky(xadesVerifier, info);
					self.K(xadesVerifier);
					self.kj(index, xadesVerifier);
				}
				self.Q(handler, info);
			}
			catch (System.Exception)
			{
				// The info is released only on failure. After it is added to eaa, the collection
				// holds it.
				obj = info;
				zE.J(ref obj);
				info = (QUO)obj;
				throw;
			}
			eaa.i(info);
			SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler;
			int last, i;
			QUw entry;
			if ((object)handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
			{
				openXmlHandler = (object)handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
				last = openXmlHandler.SignedPartCount - 1;
				i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						// Each entry is released if filling it fails, so a half-built entry never
						// reaches evp.
						entry = new QUw();
						try
						{
							entry.Q(openXmlHandler[i]);
							entry.evf = index;
						}
						catch (System.Exception)
						{
							obj = entry;
							zE.J(ref obj);
							entry = (QUw)obj;
							throw;
						}
						evp.i(entry);
						i++;
					}
					while (i != last);
				}
			}
			else
				if ((object)handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
			{
				SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = (object)handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
				last = binaryXmlHandler.SignedEntryCount - 1;
				i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						entry = new QUw();
						try
						{
							entry.n(binaryXmlHandler[i]);
							entry.evf = index;
						}
						catch (System.Exception)
						{
							obj = entry;
							zE.J(ref obj);
							entry = (QUw)obj;
							throw;
						}
						evp.i(entry);
						i++;
					}
					while (i != last);
				}
			}
			else
				if ((object)handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
			{
				SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = (object)handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
				last = openOfficeHandler.SignedEntryCount - 1;
				i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						entry = new QUw();
						try
						{
							entry.O(openOfficeHandler[i]);
							entry.evf = index;
						}
						catch (System.Exception)
						{
							obj = entry;
							zE.J(ref obj);
							entry = (QUw)obj;
							throw;
						}
						evp.i(entry);
						i++;
					}
					while (i != last);
				}
			}
		}
		/// <summary>
		/// Rebuilds all signature data from scratch. The collections are cleared first so a reload
		/// does not duplicate entries. dzs is cleared because loaded signatures are not yet
		/// validated.
		/// </summary>
		protected void S()
		{
			QUf self = this;
			dyh.Clear();
			dyi.Clear();
			dyj.Clear();
			eaa.Clear();
			eac = eab;
			evp.Clear();
			ead.Clear();
			// The do-while with last++ visits indices 0 to count-1. For example, 3 handlers give i
			// = 0, 1, 2. With no handlers the body never runs.
			int last = X.SignatureHandlerCount - 1;
			int i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					self.S(i);
					i++;
				}
				while (i != last);
			}
			dzs = false;
			self.ke("SignaturesLoaded", "");
		}
		/// <summary>
		/// Rereads the XAdES data of one signature and refreshes its ead entries. Handlers without
		/// XAdES are left as they are.
		/// </summary>
		protected void d(int index)
		{
			QUf self = this;
			if (index >= 0 ? index >= X.SignatureHandlerCount : true)
				zE.f("Index out of bounds");
			SBOffice.TElOfficeCustomSignatureHandler handler = X[index];
			SBXMLAdESIntf.TElXAdESVerifier verifier = self.n(handler);
			if (verifier != null)
			{
				QUO info = self.f().f(index);
				self.ky(verifier, info);
				self.K(verifier);
				int stop = 0;
				// Walks backwards so that RemoveAt does not shift entries that have not been
				// visited yet. For example, with 4 entries it checks i = 3, 2, 1, 0.
				int i = ead.get_Count() - 1;
				if (i >= stop)
				{
					stop--;
					do
					{
						if (ead.S(i).Bv() == index)
							ead.RemoveAt(i);
						i--;
					}
					while (i != stop);
				}
				self.kj(index, verifier);
				self.kr(verifier, info);
			}
		}
		/// <summary>
		/// Fills the format, status and properties of info from the concrete handler type. Invalid
		/// handlers get status 4 and their error message. The order of the tests matters because
		/// the OpenXML and XPS handlers share a base type.
		/// </summary>
		protected void Q(SBOffice.TElOfficeCustomSignatureHandler handler, QUO info)
		{
			if ((object)handler is SBOffice.TElOfficeOpenXMLInvalidSignatureHandler)
			{
				info.y = 3;
				((xO)info).o = 4;
				info.dwz = ((object)handler as SBOffice.TElOfficeOpenXMLInvalidSignatureHandler).ErrorMessage;
			}
			else
				if ((object)handler is SBOffice.TElOfficeBinaryInvalidSignatureHandler)
			{
				info.y = 1;
				((xO)info).o = 4;
				info.dwz = ((object)handler as SBOffice.TElOfficeBinaryInvalidSignatureHandler).ErrorMessage;
			}
			else
				if ((object)handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
			{
				info.dxa = ((object)handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).SignatureTime.ValueUTC;
				if ((object)handler is SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler)
				{
					info.y = 3;
					info.evc.Assign(((object)handler as SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler).SignatureInfoV1);
					info.dxf = QOG.Yq(SBXMLSec.__Global.DigestMethodToHashAlgorithm(((object)handler as SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler).DigestMethod));
					info.B = ((object)handler as SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler).IsDocumentSigned();
					info.eva = ((object)handler as SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler).IsCorePropertiesSigned();
				}
				else
					if ((object)handler is SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler)
				{
					info.y = 4;
					info.dxf = QOG.Yq(SBXMLSec.__Global.DigestMethodToHashAlgorithm(((object)handler as SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler).DigestMethod));
					info.eva = ((object)handler as SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler).IsCorePropertiesSigned();
					info.B = ((object)handler as SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler).IsDocumentSigned();
					info.V = ((object)handler as SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler).IsSignatureOriginSigned();
				}
			}
			else
				if ((object)handler is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler)
			{
				info.y = 1;
				info.dxa = ((object)handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler).SignTime;
				info.evb = ((object)handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler).ExpireTime;
			}
			else
				if ((object)handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
			{
				info.y = 2;
				info.evc.Assign(((object)handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler).SignatureInfoV1);
				info.dxa = ((object)handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler).SignatureTime.ValueUTC;
				info.dxf = QOG.Yq(SBXMLSec.__Global.DigestMethodToHashAlgorithm(((object)handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler).DigestMethod));
			}
			else
				if ((object)handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
			{
				info.y = 5;
				info.dxa = ((object)handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler).SignatureTime.ValueUTC;
				info.dxf = QOG.Yq(SBXMLSec.__Global.DigestMethodToHashAlgorithm(((object)handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler).DigestMethod));
				info.B = ((object)handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler).IsDocumentSigned();
			}
		}
		/// <summary>
		/// Validates one signature and its signed parts, then the XAdES data or the signer's
		/// certificate chain. eac points at this signature while it runs.
		/// </summary>
		protected void Z(int index)
		{
			QUf self = this;
			SBOffice.TElOfficeCustomSignatureHandler handler = X[index];
			eac = eaa.O(index);
			QUO info = ((QUG)(object)eaa).f(index);
			info.BT();
			// Index of the first evp entry for this signature. The status loops below step through
			// consecutive entries from here.
			int entryIndex = -1;
			int last = evp.get_Count() - 1;
			int i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					if (evp.V(i).O() == index)
					{
						entryIndex = i;
						break;
					}
					i++;
				}
				while (i != last);
			}
			SBX509.TElX509Certificate signerCert = null;
			SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler;
			SBCustomCertStorage.TElCustomCertStorage certStorage;
			SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler cryptoApiHandler;
			SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryXmlHandler;
			SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler;
			if ((object)handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
			{
				openXmlHandler = (object)handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
				// The first certificate in the storage is taken as the signer before validation.
				if (openXmlHandler.Certificates.Count > 0)
					signerCert = openXmlHandler.Certificates[0];
				certStorage = openXmlHandler.Certificates;
			}
			else
				if ((object)handler is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler)
			{
				cryptoApiHandler = (object)handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler;
				if (cryptoApiHandler.Certificate != null)
					signerCert = cryptoApiHandler.Certificate;
				certStorage = cryptoApiHandler.IntermediateCertificatesStorage;
			}
			else
				if ((object)handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
			{
				binaryXmlHandler = (object)handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
				if (binaryXmlHandler.Certificates.Count > 0)
					signerCert = binaryXmlHandler.Certificates[0];
				certStorage = binaryXmlHandler.Certificates;
			}
			else
				if ((object)handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
			{
				openOfficeHandler = (object)handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
				if (openOfficeHandler.Certificates.Count > 0)
					signerCert = openOfficeHandler.Certificates[0];
				certStorage = openOfficeHandler.Certificates;
			}
			else
				return;
			if (certStorage != null)
				QOf.y(certStorage, dyh, false);
			self.M(info, signerCert);
			bool validate = true;
			bool validateChain = true;
			bool[] validateRef = zE.GP(validate);
			bool[] validateChainRef = zE.GP(validateChain);
			// Handlers of this call may clear validate or validateChain.
			self.I(index, info.BG(), info.BU(), info.BP(), (info.Bw() >= 0), validateRef, validateChainRef);
			validate = zE.GQ(validateRef);
			validateChain = zE.GQ(validateChainRef);
			if (!validate)
			{
				// Skipped validation gives status 3 or 1, depending on whether P is negative.
				if (((xO)info).P < 0)
					((xO)info).o = 3;
				else
					((xO)info).o = 1;
				dzs = false;
				return;
			}
			// Reset so that the certificate reported by Validate replaces the guess made from the
			// certificate list.
			signerCert = null;
			self.l(0, dxk + ".BeforeValidateSignature.Signature", handler);
			SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus openXmlStatus;
			int j;
			SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus binaryStatus;
			SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus openOfficeStatus;
			try
			{
				((xr)self).V();
				if ((object)handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
				{
					openXmlHandler = (object)handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
					self.J((SBXMLAdESIntf.TElXAdESVerifier)(object)openXmlHandler.XAdESProcessor);
					// All handler kinds validate against the shared storage dye.
					openXmlHandler.CertStorage = dye;
					openXmlStatus = openXmlHandler.Validate();
					((xO)info).o = QUm.S(openXmlStatus);
					signerCert = openXmlHandler.SignerCertificate;
					last = openXmlHandler.SignedPartCount - 1;
					j = 0;
					if (j <= last)
					{
						last++;
						do
						{
							evp.V(entryIndex).evl = QUm.n(openXmlHandler[j].ValidationStatus);
							entryIndex++;
							j++;
						}
						while (j != last);
					}
				}
				else
					if ((object)handler is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler)
				{
					cryptoApiHandler = (object)handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler;
					cryptoApiHandler.CertStorage = dye;
					binaryStatus = cryptoApiHandler.Validate();
					((xO)info).o = QUm.H(binaryStatus);
					signerCert = cryptoApiHandler.SignerCertificate;
				}
				else
					if ((object)handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
				{
					binaryXmlHandler = (object)handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
					self.J((SBXMLAdESIntf.TElXAdESVerifier)(object)binaryXmlHandler.XAdESProcessor);
					binaryXmlHandler.CertStorage = dye;
					binaryStatus = binaryXmlHandler.Validate();
					((xO)info).o = QUm.H(binaryStatus);
					signerCert = binaryXmlHandler.SignerCertificate;
					last = binaryXmlHandler.SignedEntryCount - 1;
					j = 0;
					if (j <= last)
					{
						last++;
						do
						{
							evp.V(entryIndex).evl = QUm.R(binaryXmlHandler[j].ValidationStatus);
							entryIndex++;
							j++;
						}
						while (j != last);
					}
				}
				else
					if ((object)handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
				{
					openOfficeHandler = (object)handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
					self.J((SBXMLAdESIntf.TElXAdESVerifier)(object)openOfficeHandler.XAdESProcessor);
					openOfficeHandler.CertStorage = dye;
					openOfficeStatus = openOfficeHandler.Validate();
					((xO)info).o = QUm.K(openOfficeStatus);
					signerCert = openOfficeHandler.SignerCertificate;
					last = openOfficeHandler.SignedEntryCount - 1;
					j = 0;
					if (j <= last)
					{
						last++;
						do
						{
							evp.V(entryIndex).evl = QUm.b(openOfficeHandler[j].ValidationStatus);
							entryIndex++;
							j++;
						}
						while (j != last);
					}
				}
			}
			catch (System.Exception)
			{
				((xO)info).o = 4;
			}
			self.M(info, signerCert);
			SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = self.n(handler);
			if (xadesVerifier != null)
			{
				self.l(0, dxk + ".AfterPrepareVerifier.XAdESVerifier", xadesVerifier);
				// XAdES checks run only when the basic signature check gave status 0. A failed
				// XAdES check lowers the status to 2.
				if (((xO)info).o == 0)
				{
					self.ky(xadesVerifier, info);
					if (!((iD)info).M() ? false : !self.U(xadesVerifier, index, (iD)info, false, false))
						((xO)info).o = 2;
				}
			}
			else
				self.ky(xadesVerifier, info);
			self.w(index, info.BG(), info.BU(), info.BP(), ((xO)info).o);
			// When the status is 0, the XAdES path runs if M() holds, and the plain chain check
			// otherwise. The plain chain check is skipped when validateChain was cleared. Each of
			// these is bracketed by V() and i().
			if (((xO)info).o == 0)
				if (((iD)info).M())
			{
				self.l(0, dxk + ".BeforeVerifyXAdES.Signature", handler);
				self.l(0, dxk + ".BeforeVerifyXAdES.XAdESVerifier", xadesVerifier);
				((xr)self).V();
				try
				{
					self.U(xadesVerifier, index, (iD)info, validateChain, true);
				}
				finally
				{
					self.i();
				}
			}
			else
					if (validateChain)
			{
				((xr)self).V();
				try
				{
					self.y(index, info, signerCert, certStorage);
				}
				finally
				{
					self.i();
				}
			}
			// A nonzero status, or a nonzero dwy, clears dzs, marking the set as not fully valid.
			if (((xO)info).o == 0 ? !(info.dwy == 0) : true)
				dzs = false;
		}
		/// <summary>
		/// Validates every signature with one certificate validator, which is always unregistered
		/// and released afterwards. dzs starts true and is cleared by Z on failure.
		/// </summary>
		protected void g()
		{
			QUf self = this;
			dzs = true;
			dvp = new SBCertValidator.TElX509CertificateValidator();
			try
			{
				dzd.H(dvp);
				int last = X.SignatureHandlerCount - 1;
				int i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						self.Z(i);
						i++;
					}
					while (i != last);
				}
			}
			finally
			{
				// The current-signature pointer is restored even when validation throws.
				eac = eab;
				dzd.U(dvp);
				object obj = dvp;
				zE.J(ref obj);
				dvp = (SBCertValidator.TElX509CertificateValidator)obj;
			}
		}
		protected override xG IL() => new QUG();
		public int H() => QUm.t(this.X);
		public string l() => QUm.W(this.X);
		public QUG p() => (QUG)this.eaa;
		public QUr E() => this.evp;
		protected override string km(string name)
		{
			if (SBStrUtils.__Global.StringStartsWith(name, "SignatureLine", true))
				return QUm.S(this.X, name);
			else
				return base.km(name);
		}
		protected override void z(string name, string value) => base.z(name, value);
		public QUf(object owner, object context) : base(owner, context)
		{
			X = null;
			evm = null;
			F = "";
			evn = 0;
			evo = false;
			evp = new QUr();
			SBOfficeSecurity.__Global.Initialize();
		}
		public override void Lu()
		{
			object obj = X;
			zE.J(ref obj);
			X = (SBOffice.TElOfficeDocument)obj;
			obj = evp;
			zE.J(ref obj);
			evp = (QUr)obj;
			base.Lu();
		}
		[zf("Revalidate")]
		public void GX(int t)
		{
			QUf self = this;
			dxq = zE.d();
			try
			{
				self.f(false);
				try
				{
					// The index is checked only after opening, since the handler count is unknown
					// before that.
					if (t >= 0 ? t >= self.X.SignatureHandlerCount : true)
						zE.f("Failed to load signature data");
					self.Z(t);
				}
				finally
				{
					self.eac = self.eab;
					self.M(false);
				}
			}
			catch (zi)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				Qys.H(ex, "Operation failed");
			}
		}
		[zJ("OfficeDocumentFormat")]
		public int B
		{
			get
			{
				QUf self = this;
				return self.H();
			}
		}
		[System.Runtime.CompilerServices.SpecialName]
		public QUG f()
		{
			QUf self = this;
			return self.p();
		}
		public override zp.GL Ly() => wD.A;
		public class wD : xQ.Gv
		{
			internal static readonly QUf.wD A = new QUf.wD();
			public wD()
			{
			}
			public override System.Type Lr() => typeof(QUf);
			public override object kF(object owner, object context) => new QUf(owner, context);
			public override void Lz() => base.Lz();
			public override void IF() => base.IF();
		}
	}
}
