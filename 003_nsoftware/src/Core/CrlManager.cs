/*
 * Holds one in-memory CRL in CrlHolder and lets callers load it from a file, stream, byte array or
 * URL, edit its revocation entries, sign it with the CA certificate in Primary, validate it, and
 * write it out in one of two formats. Each load path disposes the held CRL before replacing it,
 * and the entry, save, sign and validate operations throw code 0x100002 when no CRL is held.
 * SelectEntry fills one reusable EntryBuffer and exposes it through CurrentEntry. TLS callbacks
 * from the base class are passed on to the owner when it implements ITlsServerEvents. The config
 * names Location, NextUpdate, ThisUpdate and CRLType read from or write to the native CRL, and all
 * other names go to the base class.
 */
using System;
using System.IO;
namespace Core
{
	[TypeInfoAttribute("CRLManager", 266, "")]
	/// <summary>
	/// The CRLManager component offers an interface for creating, viewing and modifying CRLs.
	/// </summary>
	public class CrlManager : SlotHolderBase
	{
		/// <summary>
		/// Set only in the constructor, and only when the owner implements ITlsServerEvents. While
		/// it is null, the forwarding callbacks and OnError do nothing.
		/// </summary>
		protected internal ITlsServerEvents EventSink;
		/// <summary>
		/// Owned by this component: SetCrl, DownloadCrl and the Load methods dispose the previous
		/// holder before they assign a new one.
		/// </summary>
		protected internal CrlHolder CrlHolder;
		/// <summary>
		/// A single reusable record that SelectEntry overwrites. A caller who kept an earlier Entry
		/// will see its contents change on the next selection.
		/// </summary>
		protected internal CrlEntryInfo EntryBuffer;
		/// <summary>
		/// Null until SelectEntry succeeds. It goes back to null on a negative index, on a failed
		/// selection and in ReleaseResources3.
		/// </summary>
		protected internal CrlEntryInfo CurrentEntry;
		protected internal ExternalCryptoSettings Settings;
		/// <summary>
		/// Returns the component to its empty state. It disposes the CRL and clears the selection,
		/// but it resets the entry buffer and settings in place rather than replacing them, so both
		/// objects must already exist.
		/// </summary>
		internal void ReleaseResources3()
		{
			object holder = CrlHolder;
			ValueUtilities.DisposeAndNull(ref holder);
			CrlHolder = (CrlHolder)holder;
			CrlHolder = null;
			CurrentEntry = null;
			EntryBuffer.InitializeDefaults();
			Settings.ResetDefaults();
		}

		protected internal override void RequestSignature(string operation, string hashAlgorithm, string keyId, string data, string[] signature)
		{
			
		}
		/// <summary>
		/// The array is passed by reference, so anything the handler writes into it is visible to
		/// the caller.
		/// </summary>
		protected internal override void ReportCertificateValidation(string host, string address, bool[] accept)
		{
			if (EventSink != null)
			{
				EventSink.FireTLSCertValidate(host, address, accept);
			}
		}
		protected internal override void RequestClientCertificate(string host, string address)
		{
			if (EventSink != null)
			{
				EventSink.FireTLSCertNeeded(host, address);
			}
		}
		protected internal override void ReportPskIdentity(string host, string identity)
		{
			if (EventSink != null)
			{
				EventSink.FireTLSPSK(host, identity);
			}
		}
		/// <summary>
		/// The abort array is shared with the handler, so an abort request the handler writes into
		/// it reaches the caller.
		/// </summary>
		protected internal override void ReportSessionInit(string host, bool[] abort)
		{
			if (EventSink != null)
			{
				EventSink.FireTLSHandshake(host, abort);
			}
		}
		protected internal override void ReportHandshakeEstablished(string host, string version, string cipherSuite, byte[] connectionId, bool[] abort)
		{
			if (EventSink != null)
			{
				EventSink.FireTLSEstablished(host, version, cipherSuite, connectionId, abort);
			}
		}
		protected internal override void ReportSessionClosed(string host)
		{
			if (EventSink != null)
			{
				EventSink.FireTLSShutdown(host);
			}
		}
		/// <summary>
		/// Sent as a generic notification whose parameter joins status and details with a
		/// semicolon. For example, "good" and "none" become "good;none".
		/// </summary>
		protected internal override void ReportOcspStatus(string status, string details)
		{
			if (EventSink != null)
			{
				EventSink.FireNotification("TLSExtensions.CertificateStatus", status + ";" + details);
			}
		}

		/// <summary>
		/// Only the error code reaches the sink. The sender, fatal and remote arguments are
		/// ignored, and the description is empty.
		/// </summary>
		protected internal void OnError(object sender, int errorCode, bool fatal, bool remote)
		{
			if (EventSink != null)
			{
				EventSink.FireError(errorCode, "");
			}
		}


		/// <summary>
		/// The in-memory representation of the CRL that is being modified.
		/// </summary>
		public CrlHolder GetCrl()
		{
			// Returns the held instance itself, so edits made through it change this component's
			// CRL. SetCrl, by contrast, copies its argument.
			CrlHolder result = CrlHolder;
			return result;
		}

		/// <summary>
		/// The in-memory representation of the CRL that is being modified.
		/// </summary>
		public void SetCrl(CrlHolder value)
		{
			// Assigning the reference that is already held does nothing. Without this check, the
			// object would be disposed and then copied from.
			if ((object)value != (object)CrlHolder)
			{
				if (CrlHolder != null)
				{
					try
					{
						object previous = CrlHolder;
						ValueUtilities.DisposeAndNull(ref previous);
						CrlHolder = (CrlHolder)previous;
					}
					finally
					{
						CrlHolder = null;
					}
				}
				// The caller keeps its own object, because a fresh holder receives a copy of its
				// contents. A null value leaves the component with no CRL.
				if (StreamUtils.IsNotNull(value))
				{
					CrlHolder = new CrlHolder();
					CrlHolder.CopyFrom((CloneableItem)value);
				}
			}
		}

		/// <summary>
		/// The number of revocations that are included in this CRL.
		/// </summary>
		public int GetEntryCount()
		{
			int count;
			// Returns 0 when no CRL or native CRL exists, instead of throwing as the entry
			// operations do.
			if (StreamUtils.IsNotNull(CrlHolder) && StreamUtils.IsNotNull(CrlHolder.NativeCRL))
			{
				count = CrlHolder.NativeCRL.Count;
			}
			else
			{
				count = 0;
			}
			return count;
		}

		/// <summary>
		/// The revocation endtry information.
		/// </summary>
		public CrlEntryInfo GetCurrentEntry()
		{
			CrlEntryInfo result = CurrentEntry;
			return result;
		}

		public ExternalCryptoSettings GetSettings()
		{
			ExternalCryptoSettings result = Settings;
			return result;
		}

		/// <summary>
		/// Names are matched case-insensitively, and the four handled here are read live from the
		/// native CRL. With no CRL, each returns the converter's formatting of an empty string, or
		/// of 0 for CRLType.
		/// </summary>
		protected internal override string GetConfig(string name)
		{
			string result;
			if (ValueUtilities.EqualsIgnoreCase(name, "Location"))
			{
				if (StreamUtils.IsNotNull(CrlHolder) && StreamUtils.IsNotNull(CrlHolder.NativeCRL))
				{
					result = GetConverter().FormatString(CrlHolder.NativeCRL.Location);
				}
				else
				{
					result = GetConverter().FormatString("");
				}
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "NextUpdate"))
			{
				if (StreamUtils.IsNotNull(CrlHolder) && StreamUtils.IsNotNull(CrlHolder.NativeCRL))
				{
					result = GetConverter().FormatString(ValueUtilities.FormatDateTime(CrlHolder.NativeCRL.NextUpdate));
				}
				else
				{
					result = GetConverter().FormatString("");
				}
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "ThisUpdate"))
			{
				if (StreamUtils.IsNotNull(CrlHolder) && StreamUtils.IsNotNull(CrlHolder.NativeCRL))
				{
					result = GetConverter().FormatString(ValueUtilities.FormatDateTime(CrlHolder.NativeCRL.ThisUpdate));
				}
				else
				{
					result = GetConverter().FormatString("");
				}
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "CRLType"))
			{
				// CRLType is 1 only for a delta CRL. It is 0 otherwise, including when no CRL is
				// loaded.
				if (StreamUtils.IsNotNull(CrlHolder) && StreamUtils.IsNotNull(CrlHolder.NativeCRL) && CrlHolder.NativeCRL.CRLType == SBCRL.TSBCRLType.crtDelta)
				{
					result = GetConverter().FormatLong(1L);
				}
				else
				{
					result = GetConverter().FormatLong(0L);
				}
			}
			else
			{
				result = base.GetConfig(name);
			}
			return result;
		}
		/// <summary>
		/// Writes to Location, NextUpdate and ThisUpdate are silently dropped when no CRL is
		/// loaded. CRLType has no branch here, so setting it falls through to the base class.
		/// </summary>
		protected internal override void SetConfig(string name, string value)
		{
			if (ValueUtilities.EqualsIgnoreCase(name, "Location"))
			{
				if (StreamUtils.IsNotNull(CrlHolder) && StreamUtils.IsNotNull(CrlHolder.NativeCRL))
				{
					CrlHolder.NativeCRL.Location = GetConverter().FormatRaw(value);
				}
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "NextUpdate"))
			{
				if (StreamUtils.IsNotNull(CrlHolder) && StreamUtils.IsNotNull(CrlHolder.NativeCRL))
				{
					CrlHolder.NativeCRL.NextUpdate = ValueUtilities.ParseDateTime(GetConverter().FormatRaw(value));
				}
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "ThisUpdate"))
			{
				if (StreamUtils.IsNotNull(CrlHolder) && StreamUtils.IsNotNull(CrlHolder.NativeCRL))
				{
					CrlHolder.NativeCRL.ThisUpdate = ValueUtilities.ParseDateTime(GetConverter().FormatRaw(value));
				}
			}
			else
			{
				base.SetConfig(name, value);
			}
		}
		/// <summary>
		/// Clears the base state first, then this component's CRL, selection and settings.
		/// </summary>
		protected internal override void ClearState()
		{
			CrlManager self = this;
			base.ClearState();
			self.ReleaseResources3();
		}
		public CrlManager(object owner, object license) : base(owner, license)
		{
			CrlManager self = this;
			if (owner is ITlsServerEvents)
			{
				EventSink = (ITlsServerEvents)owner;
			}
			// Both objects must be created before ReleaseResources3 runs, because it resets them
			// in place.
			EntryBuffer = new CrlEntryInfo();
			Settings = new ExternalCryptoSettings();
			self.ReleaseResources3();
			RetrieverRegistrar.GetInstance().EnsureInitialized();
		}
		/// <summary>
		/// Disposes the CRL, entry buffer and settings in turn, storing back whatever
		/// DisposeAndNull leaves in each reference. It then lets the base class release its own
		/// resources.
		/// </summary>
		public override void DisposeManaged()
		{
			object item = CrlHolder;
			ValueUtilities.DisposeAndNull(ref item);
			CrlHolder = (CrlHolder)item;
			item = EntryBuffer;
			ValueUtilities.DisposeAndNull(ref item);
			EntryBuffer = (CrlEntryInfo)item;
			item = Settings;
			ValueUtilities.DisposeAndNull(ref item);
			Settings = (ExternalCryptoSettings)item;
			base.DisposeManaged();
		}

		public static void RegisterCrlProvider()
		{
			RegisterProvider(CrlManager.ProviderDescriptor.Instance66);
		}

		public static void UnregisterCrlProvider()
		{
			UnregisterProvider(CrlManager.ProviderDescriptor.Instance66);
		}
		/// <summary>
		/// Appends a revocation for the serial number and returns the index that the native CRL
		/// assigned. A reason of 0 adds no extension. Any other value marks the extension as
		/// included and stores the reason expanded by ExpandFlagBit, which SelectEntry reverses
		/// with CompactFlagBit. Library errors propagate unchanged, and other exceptions go through
		/// ThrowWithMessage with "Operation failed".
		/// </summary>
		public int AddEntry(byte[] serialNumber, string revocationDate, int reason)
		{
			CrlManager self = this;
			if (!StreamUtils.IsNotNull(CrlHolder))
			{
				ValueUtilities.ThrowWithCode(0x100002, "No CRL is provided");
			}
			int index = -1;
			try
			{
				index = CrlHolder.NativeCRL.Add(serialNumber);
				CrlHolder.NativeCRL[index].RevocationDate = ValueUtilities.ParseDateTime(revocationDate);
				if (reason != 0)
				{
					CrlHolder.NativeCRL[index].Extensions.Included = 1;
					CrlHolder.NativeCRL[index].Extensions.ReasonCode.Reason = CryptoHelpers.ExpandFlagBit(reason);
				}
				// Intercept listeners receive the finished entry, with its date and reason already
				// set.
				self.RaiseIntercept(0, "CRLManager.AfterAdd.CRLEntry", CrlHolder.NativeCRL[index]);
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Operation failed");
			}
			return index;
		}
		/// <summary>
		/// Uses the serial number of the certificate in Secondary, so that certificate must be set
		/// first. The CRL presence check happens inside AddEntry.
		/// </summary>
		public int AddEntryForCertificate(string revocationDate, int reason)
		{
			CrlManager self = this;
			if (!StreamUtils.IsNotNull(Secondary))
			{
				ValueUtilities.ThrowWithCode(0x100002, "No certificate provided");
			}
			int index = self.AddEntry(Secondary.SerialNumber, revocationDate, reason);
			return index;
		}
		/// <summary>
		/// Returns 0 when the CRL fails the native match check against the Secondary certificate.
		/// It returns 1 when the CRL matches but the serial number is not listed, and 2 when
		/// FindSerialIndex finds the serial. Both the certificate and a CRL are required.
		/// </summary>
		public int CheckCertificateRevoked()
		{
			CrlManager self = this;
			if (!StreamUtils.IsNotNull(Secondary))
			{
				ValueUtilities.ThrowWithCode(0x100002, "No certificate provided");
			}
			if (!StreamUtils.IsNotNull(CrlHolder))
			{
				ValueUtilities.ThrowWithCode(0x100002, "No CRL is provided");
			}
			int index, result;
			if (CrlHolder.NativeCRL.CrlMatchesCert(Secondary.NativeCertificate))
			{
				index = self.FindSerialIndex(Secondary.SerialNumber);
				if (index >= 0)
				{
					result = 2;
				}
				else
				{
					result = 1;
				}
			}
			else
			{
				result = 0;
			}
			return result;
		}
		public void RemoveEntry(int index)
		{
			if (!StreamUtils.IsNotNull(CrlHolder))
			{
				ValueUtilities.ThrowWithCode(0x100002, "No CRL is provided");
			}
			// Accepts only indices from 0 to Count - 1. With 3 entries, for example, both -1 and 3
			// throw an out-of-bounds error before the native CRL is touched.
			if ((index >= 0 ? index >= CrlHolder.NativeCRL.Count : true))
			{
				ValueUtilities.ThrowIndexOutOfBounds(index, "");
			}
			try
			{
				CrlHolder.NativeCRL.Remove(index);
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Operation failed");
			}
		}
		public void ClearEntries()
		{
			if (!StreamUtils.IsNotNull(CrlHolder))
			{
				ValueUtilities.ThrowWithCode(0x100002, "No CRL is provided");
			}
			try
			{
				CrlHolder.NativeCRL.Clear();
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Operation failed");
			}
		}
		/// <summary>
		/// Disposes the current CRL before the download starts, so a failed download leaves no CRL
		/// at all rather than the previous one. The download reuses the component's socket and
		/// session settings.
		/// </summary>
		public void DownloadCrl(string url)
		{
			CrlManager self = this;
			object previous = CrlHolder;
			ValueUtilities.DisposeAndNull(ref previous);
			CrlHolder = (CrlHolder)previous;
			try
			{
				CrlHolder = new CrlHolder(url, SocketState, default(ProxyOptions), SessionState);
				self.RaiseIntercept(0, "CRLManager.AfterDownload.CRL", CrlHolder.NativeCRL);
			}
			catch (Exception)
			{
				CrlHolder = null;
				throw;
			}
		}
		/// <summary>
		/// A linear scan by byte-content comparison that returns the first matching index. It
		/// returns -1 when nothing matches, and with 0 entries last is -1, so the guard fails and
		/// no comparison runs.
		/// </summary>
		public int FindSerialIndex(byte[] serialNumber)
		{
			if (!StreamUtils.IsNotNull(CrlHolder))
			{
				ValueUtilities.ThrowWithCode(0x100002, "No CRL is provided");
			}
			int index;
			int found = -1;
			try
			{
				int last = CrlHolder.NativeCRL.Count - 1;
				index = 0;
				if (index <= last)
				{
					// Turns last into an exclusive end, so the do-while stops after comparing
					// index Count - 1.
					last++;
					do
					{
						if (SBBufferUtils.__Global.CompareContent(serialNumber, CrlHolder.NativeCRL.get_SerialNumbers(index)))
						{
							found = index;
							break;
						}
						index++;
					}
					while (index != last);
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Operation failed");
			}
			return found;
		}
		/// <summary>
		/// Only an index at or above Count throws. A negative index is accepted and just clears the
		/// selection, so it can be used to deselect.
		/// </summary>
		public void SelectEntry(int index)
		{
			if (!StreamUtils.IsNotNull(CrlHolder))
			{
				ValueUtilities.ThrowWithCode(0x100002, "No CRL is provided");
			}
			if (index >= CrlHolder.NativeCRL.Count)
			{
				ValueUtilities.ThrowIndexOutOfBounds(index, "");
			}
			CurrentEntry = default(CrlEntryInfo);
			if (index < 0)
			{
				return;
			}
			try
			{
				EntryBuffer.SerialNumber = ByteArrayHelper.CopyArray(CrlHolder.NativeCRL.get_SerialNumbers(index));
				EntryBuffer.RevocationDate = ValueUtilities.FormatDateTime(CrlHolder.NativeCRL.get_RevocationDates(index));
				EntryBuffer.ThisUpdate = "";
				EntryBuffer.NextUpdate = "";
				// ThisUpdate and NextUpdate stay empty, and CertStatus is fixed at 2 for every
				// entry selected here.
				EntryBuffer.CertStatus = 2;
				// The reason is read back only when bit 1 of Included is set, which mirrors
				// AddEntry. Otherwise 0 is reported, the same value AddEntry treats as "no
				// reason".
				if ((1 & CrlHolder.NativeCRL[index].Extensions.Included) == 1)
				{
					EntryBuffer.RevocationReason = CryptoHelpers.CompactFlagBit(CrlHolder.NativeCRL[index].Extensions.ReasonCode.Reason);
				}
				else
				{
					EntryBuffer.RevocationReason = 0;
				}
				// Assigned last, so an exception while filling the buffer leaves no selection.
				CurrentEntry = EntryBuffer;
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Operation failed");
			}
		}
		/// <summary>
		/// Loads without the socket, proxy and TLS settings that DownloadCrl passes. The previous
		/// CRL is gone before loading starts, so a failed load leaves none.
		/// </summary>
		public void LoadCrlFromFile(string fileName)
		{
			CrlManager self = this;
			if (CrlHolder != null)
			{
				try
				{
					object previous = CrlHolder;
					ValueUtilities.DisposeAndNull(ref previous);
					CrlHolder = (CrlHolder)previous;
				}
				finally
				{
					CrlHolder = null;
				}
			}
			CrlHolder = new CrlHolder(fileName, default(SocketSettingsStore), default(ProxyOptions), default(TlsSettingsData));
			self.RaiseIntercept(0, "CRLManager.AfterLoad.CRL", CrlHolder.NativeCRL);
		}
		/// <summary>
		/// Same replace-then-load order as LoadCrlFromFile: if the stream cannot be read, the
		/// previous CRL has already been released.
		/// </summary>
		public void LoadCrlFromStream(Stream stream)
		{
			CrlManager self = this;
			if (CrlHolder != null)
			{
				try
				{
					object previous = CrlHolder;
					ValueUtilities.DisposeAndNull(ref previous);
					CrlHolder = (CrlHolder)previous;
				}
				finally
				{
					CrlHolder = null;
				}
			}
			CrlHolder = new CrlHolder(stream);
			self.RaiseIntercept(0, "CRLManager.AfterLoad.CRL", CrlHolder.NativeCRL);
		}
		public void LoadCrlFromBytes(byte[] data)
		{
			CrlManager self = this;
			if (CrlHolder != null)
			{
				try
				{
					object previous = CrlHolder;
					ValueUtilities.DisposeAndNull(ref previous);
					CrlHolder = (CrlHolder)previous;
				}
				finally
				{
					CrlHolder = null;
				}
			}
			CrlManager target = this;
			byte[] buffer = data;
			int start = 0;
			byte[] source = data;
			int length;
			// A null array is passed on with length 0 instead of failing here.
			if (data != null)
			{
				length = ((Array)source).Length;
			}
			else
			{
				length = 0;
			}
			target.CrlHolder = new CrlHolder(buffer, start, length);
			self.RaiseIntercept(0, "CRLManager.AfterLoad.CRL", CrlHolder.NativeCRL);
		}
		/// <summary>
		/// Format 1 writes through SaveToStream and format 2 through SaveToStreamPEM, and any other
		/// value raises 0x100001. The file is opened before the format is checked and is disposed
		/// in the finally block whether the write succeeds or fails. A nonzero native result
		/// becomes an error carrying that code.
		/// </summary>
		public void SaveCrlToFile(string fileName, int format)
		{
			CrlManager self = this;
			if (!StreamUtils.IsNotNull(CrlHolder))
			{
				ValueUtilities.ThrowWithCode(0x100002, "No CRL is provided");
			}
			Stream stream;
			int result = 0;
			try
			{
				// The BeforeSave intercept fires before the file is opened.
				self.RaiseIntercept(0, "CRLManager.BeforeSave.CRL", CrlHolder.NativeCRL);
				stream = ValueUtilities.CreateFileWrite(fileName);
				try
				{
					if (format == 1)
					{
						result = CrlHolder.NativeCRL.SaveToStream(stream);
					}
					else if (format == 2)
					{
						result = CrlHolder.NativeCRL.SaveToStreamPEM(stream);
					}
					else
					{
						ValueUtilities.ThrowWithCode(0x100001, "Unsupported CRL format");
					}
					if (result != 0)
					{
						ValueUtilities.ThrowWithCode(result, "CRL generation failed");
					}
				}
				finally
				{
					object item = stream;
					ValueUtilities.DisposeAndNull(ref item);
					stream = (Stream)item;
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Operation failed");
			}
		}
		/// <summary>
		/// Writes to a caller-supplied stream and leaves it open. Format handling and error codes
		/// match SaveCrlToFile.
		/// </summary>
		public void SaveCrlToStream(Stream stream, int format)
		{
			CrlManager self = this;
			if (!StreamUtils.IsNotNull(CrlHolder))
			{
				ValueUtilities.ThrowWithCode(0x100002, "No CRL is provided");
			}
			int result = 0;
			Exception error;
			try
			{
				self.RaiseIntercept(0, "CRLManager.BeforeSave.CRL", CrlHolder.NativeCRL);
				try
				{
					if (format == 1)
					{
						result = CrlHolder.NativeCRL.SaveToStream(stream);
					}
					else if (format == 2)
					{
						result = CrlHolder.NativeCRL.SaveToStreamPEM(stream);
					}
					else
					{
						ValueUtilities.ThrowWithCode(0x100001, "Unsupported CRL format");
					}
					if (result != 0)
					{
						ValueUtilities.ThrowWithCode(result, "CRL generation failed");
					}
				}
				catch (Exception inner)
				{
					error = inner;
					StreamUtils.RethrowIfError(error);
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception outer)
			{
				error = outer;
				StreamUtils.ThrowWithMessage(error, "Operation failed");
			}
		}
		/// <summary>
		/// Returns the encoded CRL instead of writing it anywhere, and format 2 uses the PEM buffer
		/// routine with an empty second argument. output is assigned only after a zero native
		/// result.
		/// </summary>
		public byte[] GetCrlBytes(int format)
		{
			CrlManager self = this;
			byte[] buffer = null;
			if (!StreamUtils.IsNotNull(CrlHolder))
			{
				ValueUtilities.ThrowWithCode(0x100002, "No CRL is provided");
			}
			int result = 0;
			byte[] output = default(byte[]);
			Exception error;
			try
			{
				self.RaiseIntercept(0, "CRLManager.BeforeSave.CRL", CrlHolder.NativeCRL);
				try
				{
					if (format == 1)
					{
						result = CrlHolder.NativeCRL.SaveToBuffer(out buffer);
					}
					else if (format == 2)
					{
						result = CrlHolder.NativeCRL.SaveToBufferPEM(out buffer, "");
					}
					else
					{
						ValueUtilities.ThrowWithCode(0x100001, "Unsupported CRL format");
					}
					if (result != 0)
					{
						ValueUtilities.ThrowWithCode(result, "CRL generation failed");
					}
					output = buffer;
				}
				catch (Exception inner)
				{
					error = inner;
					StreamUtils.RethrowIfError(error);
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception outer)
			{
				error = outer;
				StreamUtils.ThrowWithMessage(error, "Operation failed");
			}
			return output;
		}
		/// <summary>
		/// Checks the CRL against the CA certificate in Primary and maps the native result: 0 gives
		/// 0, 8707 gives 3, 8708 gives 2, and any other value gives 4. Both intercepts fire before
		/// validation.
		/// </summary>
		public int ValidateCrl()
		{
			CrlManager self = this;
			if (!StreamUtils.IsNotNull(CrlHolder))
			{
				ValueUtilities.ThrowWithCode(0x100002, "No CRL is provided");
			}
			if (!StreamUtils.IsNotNull(Primary))
			{
				ValueUtilities.ThrowWithCode(0x100002, "No CA certificate provided");
			}
			int result = 1;
			try
			{
				self.RaiseIntercept(0, "CRLManager.BeforeValidate.CRL", CrlHolder.NativeCRL);
				self.RaiseIntercept(0, "CRLManager.BeforeValidate.CACertificate", Primary.NativeCertificate);
				switch (CrlHolder.NativeCRL.Validate(Primary.NativeCertificate))
				{
					case 0:
						{
							result = 0;
							break;
						}
					case 8707:
						{
							result = 3;
							break;
						}
					case 8708:
						{
							result = 2;
							break;
						}
					default:
						{
							result = 4;
							break;
						}
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Operation failed");
			}
			return result;
		}
		/// <summary>
		/// Reuses an existing holder by clearing its native CRL in place rather than disposing it.
		/// When no holder exists, a new one is created.
		/// </summary>
		public void CreateEmptyCrl()
		{
			if (CrlHolder == null)
			{
				CrlHolder = new CrlHolder();
			}
			else
			{
				CrlHolder.NativeCRL.Clear();
			}
		}
		/// <summary>
		/// Requires a CRL, a CA certificate in Primary and that certificate's private key, checked
		/// in that order.
		/// </summary>
		public void SignCrl()
		{
			if (!StreamUtils.IsNotNull(CrlHolder))
			{
				ValueUtilities.ThrowWithCode(0x100002, "No CRL is provided");
			}
			if (!StreamUtils.IsNotNull(Primary))
			{
				ValueUtilities.ThrowWithCode(0x100002, "No CA certificate provided");
			}
			if (!Primary.NativeCertificate.PrivateKeyExists)
			{
				ValueUtilities.ThrowWithCode(0x100005, "The CA certificate does not have an associated private key");
			}
			byte[] buffer;
			int result;
			// A non-empty custom signature algorithm sets the preferred hash. It is tried first as
			// a hash algorithm name. If that lookup returns 32767, it is tried as a public-key
			// algorithm whose hash is then derived. If every step yields 32767, or the string is
			// null or empty, the existing preference stays.
			string algorithm = CrlHolder.GetCustomSignatureAlgorithm();
			string algorithmText = algorithm;
			int algorithmLength;
			if (algorithm != null)
			{
				algorithmLength = algorithmText.Length;
			}
			else
			{
				algorithmLength = 0;
			}
			if (algorithmLength > 0)
			{
				int algorithmId = CryptoHelpers.GetHashAlgorithmId(algorithm);
				if (algorithmId != 32767)
				{
					CrlHolder.NativeCRL.PreferredHashAlgorithm = algorithmId;
				}
				else
				{
					algorithmId = CryptoHelpers.FindPublicKeyAlgorithmId(algorithm);
					if (algorithmId != 32767)
					{
						algorithmId = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(algorithmId);
						if (algorithmId != 32767)
						{
							CrlHolder.NativeCRL.PreferredHashAlgorithm = algorithmId;
						}
					}
				}
			}
			// Saving with the CA certificate produces the signed encoding in buffer.
			result = CrlHolder.NativeCRL.SaveToBuffer(out buffer, (SBX509.TElX509Certificate)Primary.NativeCertificate);
			if (result != 0)
			{
				ValueUtilities.ThrowWithCode(result, "CRL generation failed");
			}
			// The native CRL is cleared and reloaded from the signed bytes so the in-memory object
			// matches what was signed. If the reload fails, the CRL is left cleared.
			CrlHolder.NativeCRL.Clear();
			SBCRLEx.TElCertificateRevocationListEx crl = CrlHolder.NativeCRL;
			byte[] data = buffer;
			int start = 0;
			byte[] source = buffer;
			int length;
			if (source != null)
			{
				length = ((Array)source).Length;
			}
			else
			{
				length = 0;
			}
			result = ((SBCRL.TElCertificateRevocationList)crl).LoadFromBuffer(data, start, length);
			if (result != 0)
			{
				ValueUtilities.ThrowWithCode(result, "CRL generation failed");
			}
		}
		public byte[] GetRawCrl(string name)
		{
			byte[] result = ValueUtilities.EmptyBytes();
			return result;
		}
		public int GetEntryIndex(string name)
		{
			int result = 0;
			return result;
		}
		public void StoreBytes(string name, byte[] value)
		{
		}
		public void SetIntValue(string name, int value)
		{
		}
		public string GetDescription()
		{
			string result = default(string);
			return result;
		}

		///<summary>
		/// The in-memory representation of the CRL that is being modified.
		/// </summary>
		public CrlHolder Crl
		{
			// The getter hands out the held instance, while the setter stores a copy; see GetCrl
			// and SetCrl.
			get
			{
				CrlManager self = this;
				return self.GetCrl();
			}
			set
			{
				CrlManager self = this;
				self.SetCrl(value);
			}
		}

		///<summary>
		/// The number of revocations that are included in this CRL.
		/// </summary>
		public int EntryCount
		{
			get
			{
				CrlManager self = this;
				return self.GetEntryCount();
			}
		}

		///<summary>
		/// The revocation endtry information.
		/// </summary>
		public CrlEntryInfo Entry
		{
			get
			{
				CrlManager self = this;
				return self.GetCurrentEntry();
			}
		}

		public ExternalCryptoSettings Options
		{
			get
			{
				CrlManager self = this;
				return self.GetSettings();
			}
		}
		/// <summary>
		/// GetConfig and SetConfig format and parse config values through this shared descriptor
		/// instance.
		/// </summary>
		public override ComponentBase.ValueConverter GetConverter()
		{
			return CrlManager.ProviderDescriptor.Instance66;
		}
		public static void RegisterProvider(ComponentBase.ValueConverter provider)
		{
			((TlsClientSettingsBase.ClientHelper)SlotHolderBase.SlotHolderDescriptor.Instance56).Open2();
		}
		public static void UnregisterProvider(ComponentBase.ValueConverter provider)
		{
			((TlsClientSettingsBase.ClientHelper)SlotHolderBase.SlotHolderDescriptor.Instance56).Close2();
		}
		/// <summary>
		/// @exclude
		/// </summary>
		public class ProviderDescriptor : SlotHolderBase.SlotHolderDescriptor
		{
			/// <summary>
			/// The single shared descriptor, created once by the static constructor.
			/// </summary>
			public static readonly CrlManager.ProviderDescriptor Instance66;
			protected internal ProviderDescriptor() { }
			static ProviderDescriptor()
			{
				Instance66 = new CrlManager.ProviderDescriptor();
			}
			public override Type GetComponentType()
			{
				return typeof(CrlManager);
			}
			/// <summary>
			/// Builds a component for the given owner and license, so the owner's event interface
			/// is picked up as in a direct construction.
			/// </summary>
			public override object CreateComponent(object owner, object license)
			{
				return new CrlManager(owner, license);
			}
			public override void Open2()
			{
				CrlManager.RegisterProvider(this);
			}
			public override void Close2()
			{
				CrlManager.UnregisterProvider(this);
			}
		}
	}
}
