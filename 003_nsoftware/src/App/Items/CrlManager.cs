/*
 * Holds one certificate revocation list in a CrlContainer and offers loading, editing, lookup,
 * signing, validation and saving on top of its native list object. Most public operations check
 * CurrentCrl first and raise an error when no list is held, so a caller must first load one,
 * assign one through Crl or call CreateEmptyCrl. AddEntry and RemoveEntry change entries by index,
 * FindEntryBySerial and CheckCertificateRevocation search them, and LoadEntry copies one entry
 * into the shared RevocationDetails object that Revocation then returns. Named hooks fire after
 * adds and loads and before saves and validation, and TLS callbacks go on to the owner when it
 * implements ITlsEvents.
 */
using SBAsn1;
using SBAsn1Tree;
using SBCRL;
using SBCRLCore;
using SBCRLEx;
using SBCommonCRLConsts;
using SBConstants;
using SBCryptoProv;
using SBCustomCertStorage;
using SBLDAPUtils;
using SBSMTPUtils;
using SBStringList;
using SBUtils;
using SBUtilsCore;
using SBX509;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;

namespace App.Items
{
	/// <summary>
	/// Component that owns the current list, a reusable revocation record and a processor object,
	/// and resets all three together through ResetCrl.
	/// </summary>
	[ComponentAttribute("CRLManager", 266, "")]
	public class CrlManager : ProviderBase
	{
		/// <summary>
		/// Set only when the owner passed to the constructor implements ITlsEvents; otherwise it
		/// stays null and every forwarding handler does nothing.
		/// </summary>
		protected internal ITlsEvents EventSink;
		/// <summary>
		/// Null whenever no list is held, which is the case the "No CRL is provided" checks guard
		/// against.
		/// </summary>
		protected internal CrlContainer CurrentCrl;
		/// <summary>
		/// A single record that LoadEntry overwrites on each call, so callers holding the object
		/// returned by Revocation see it change on the next load.
		/// </summary>
		protected internal RevocationInfo RevocationDetails;
		/// <summary>
		/// Either null or the same instance as RevocationDetails; it is set only after LoadEntry
		/// fills the record without failing.
		/// </summary>
		protected internal RevocationInfo CurrentEntry;
		protected internal CrlProcessor Processor;
		/// <summary>
		/// Frees the held list, clears the current entry and resets the record and processor; both
		/// of those must already exist, so the constructor creates them before calling this.
		/// </summary>
		internal void ResetCrl()
		{
			object crl = CurrentCrl;
			ApiHelper.FreeAndNil(ref crl);
			CurrentCrl = (CrlContainer)crl;
			CurrentCrl = null;
			CurrentEntry = null;
			RevocationDetails.Reset();
			Processor.Reset();
		}
		protected internal override void OnCertificateDetails(string host, string subject, string issuer, string serial, string[] extra)
		{
		}
		protected internal override void OnTLSCertValidate(string serverHost, string serverIP, bool[] accept)
		{
			if (EventSink != null)
			{
				EventSink.FireTLSCertValidate(serverHost, serverIP, accept);
			}
		}
		protected internal override void OnTLSCertNeeded(string host, string caNames)
		{
			if (EventSink != null)
			{
				EventSink.FireTLSCertNeeded(host, caNames);
			}
		}
		protected internal override void OnTLSPSK(string host, string hint)
		{
			if (EventSink != null)
			{
				EventSink.FireTLSPSK(host, hint);
			}
		}
		protected internal override void OnTLSHandshake(string host, bool[] abort)
		{
			if (EventSink != null)
			{
				EventSink.FireTLSHandshake(host, abort);
			}
		}
		protected internal override void OnTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort)
		{
			if (EventSink != null)
			{
				EventSink.FireTLSEstablished(host, version, ciphersuite, connectionId, abort);
			}
		}
		protected internal override void OnTLSShutdown(string host)
		{
			if (EventSink != null)
			{
				EventSink.FireTLSShutdown(host);
			}
		}
		/// <summary>
		/// Status and details are joined with a semicolon into one notification value, e.g. "good"
		/// and "ok" become "good;ok".
		/// </summary>
		protected internal override void OnCertificateStatus(string status, string details)
		{
			if (EventSink != null)
			{
				EventSink.FireNotification("TLSExtensions.CertificateStatus", status + ";" + details);
			}
		}
		/// <summary>
		/// Only the error code is passed on, with an empty message; the fatal and remote flags are
		/// not forwarded.
		/// </summary>
		protected internal void OnErrorRaised(object sender, int errorCode, bool fatal, bool remote)
		{
			if (EventSink != null)
			{
				EventSink.FireError(errorCode, "");
			}
		}
		public CrlContainer GetCrl()
		{
			CrlContainer crl = CurrentCrl;
			return crl;
		}
		/// <summary>
		/// The reference check matters: assigning the held container back to itself would otherwise
		/// free it before copying from it.
		/// </summary>
		public void SetCrl(CrlContainer crl)
		{
			if (object.ReferenceEquals(crl, CurrentCrl) == false)
			{
				if (CurrentCrl != null)
				{
					// The finally clears the field even when freeing throws, so a failure cannot
					// leave a freed container in CurrentCrl.
					try
					{
						object obj = CurrentCrl;
						ApiHelper.FreeAndNil(ref obj);
						CurrentCrl = (CrlContainer)obj;
					}
					finally
					{
						CurrentCrl = null;
					}
				}
				// The manager keeps a new container filled by Assign, not the caller's object, so
				// freeing it later here never frees the caller's instance; passing null just drops
				// the current list.
				if (crl != null)
				{
					CurrentCrl = new CrlContainer();
					CurrentCrl.Assign(crl);
				}
			}
		}
		public int GetEntryCount()
		{
			int result;
			if (CurrentCrl != null)
			{
				result = CurrentCrl.NativeCRL.Count;
			}
			else
			{
				result = 0;
			}
			return result;
		}
		public RevocationInfo GetRevocationDetails()
		{
			RevocationInfo entry = CurrentEntry;
			return entry;
		}
		public CrlProcessor GetProcessor()
		{
			CrlProcessor processor = Processor;
			return processor;
		}
		/// <summary>
		/// Three list properties are served here and every other name goes to the base. Without a
		/// list the getter returns the encoding of an empty string rather than failing; dates pass
		/// through DateToString.
		/// </summary>
		protected internal override string GetProperty(string name)
		{
			string result;
			if (ApiHelper.SameText(name, "Location"))
			{
				if ((CurrentCrl == null ? false : CurrentCrl.NativeCRL != null))
				{
					result = GetProviderKind().EncodeValue(CurrentCrl.NativeCRL.Location);
				}
				else
				{
					result = GetProviderKind().EncodeValue("");
				}
			}
			else if (ApiHelper.SameText(name, "NextUpdate"))
			{
				if ((CurrentCrl == null ? false : CurrentCrl.NativeCRL != null))
				{
					result = GetProviderKind().EncodeValue(ApiHelper.DateToString(CurrentCrl.NativeCRL.NextUpdate));
				}
				else
				{
					result = GetProviderKind().EncodeValue("");
				}
			}
			else if (ApiHelper.SameText(name, "ThisUpdate"))
			{
				if ((CurrentCrl == null ? false : CurrentCrl.NativeCRL != null))
				{
					result = GetProviderKind().EncodeValue(ApiHelper.DateToString(CurrentCrl.NativeCRL.ThisUpdate));
				}
				else
				{
					result = GetProviderKind().EncodeValue("");
				}
			}
			else
			{
				result = base.GetProperty(name);
			}
			return result;
		}
		/// <summary>
		/// Mirror of GetProperty: the values are decoded with the provider's DecodeValue, dates
		/// parsed with StringToDate, and when no list is held the three list properties are ignored
		/// without any error.
		/// </summary>
		protected internal override void SetProperty(string name, string value)
		{
			if (ApiHelper.SameText(name, "Location"))
			{
				if ((CurrentCrl == null ? false : CurrentCrl.NativeCRL != null))
				{
					CurrentCrl.NativeCRL.Location = GetProviderKind().DecodeValue(value);
				}
			}
			else if (ApiHelper.SameText(name, "NextUpdate"))
			{
				if ((CurrentCrl == null ? false : CurrentCrl.NativeCRL != null))
				{
					CurrentCrl.NativeCRL.NextUpdate = ApiHelper.StringToDate(GetProviderKind().DecodeValue(value));
				}
			}
			else if (ApiHelper.SameText(name, "ThisUpdate"))
			{
				if ((CurrentCrl == null ? false : CurrentCrl.NativeCRL != null))
				{
					CurrentCrl.NativeCRL.ThisUpdate = ApiHelper.StringToDate(GetProviderKind().DecodeValue(value));
				}
			}
			else
			{
				base.SetProperty(name, value);
			}
		}
		protected internal override void ReinitializeState()
		{
			CrlManager self = this;
			// The base state is reset first, then the list, record and processor are cleared.
			base.ReinitializeState();
			self.ResetCrl();
		}
		public CrlManager(object owner, object context) : base(owner, context)
		{
			CrlManager self = this;
			if (owner is ITlsEvents)
			{
				EventSink = (ITlsEvents)owner;
			}
			// These two must exist before ResetCrl, which calls Reset on both of them.
			RevocationDetails = new RevocationInfo();
			Processor = new CrlProcessor();
			self.ResetCrl();
			ServiceRegistry.GetInstance().Initialize();
		}
		/// <summary>
		/// After this the record and processor fields are null, so ResetCrl must not run again on
		/// this instance.
		/// </summary>
		public override void ReleaseResources()
		{
			object obj = CurrentCrl;
			ApiHelper.FreeAndNil(ref obj);
			CurrentCrl = (CrlContainer)obj;
			obj = RevocationDetails;
			ApiHelper.FreeAndNil(ref obj);
			RevocationDetails = (RevocationInfo)obj;
			obj = Processor;
			ApiHelper.FreeAndNil(ref obj);
			Processor = (CrlProcessor)obj;
			base.ReleaseResources();
		}
		public static void RegisterCrlProvider()
		{
			RegisterProvider(CrlManager.CrlManagerFactory.Instance);
		}
		public static void UnregisterCrlProvider()
		{
			UnregisterProvider(CrlManager.CrlManagerFactory.Instance);
		}
		/// <summary>
		/// Appends a serial number and returns the new index, or -1 if the work fails and
		/// HandleException returns instead of rethrowing. The revocation date string is parsed with
		/// StringToDate.
		/// </summary>
		public int AddEntry(byte[] serialNumber, string revocationDate, int reason)
		{
			CrlManager self = this;
			if (CurrentCrl == null)
			{
				ApiHelper.RaiseError(1048578, "No CRL is provided");
			}
			int index = -1;
			try
			{
				index = CurrentCrl.NativeCRL.Add(serialNumber);
				CurrentCrl.NativeCRL[index].RevocationDate = ApiHelper.StringToDate(revocationDate);
				// Reason 0 means no reason extension; any other value sets Included to 1, which is
				// the bit LoadEntry tests when reading the reason back.
				if (reason != 0)
				{
					CurrentCrl.NativeCRL[index].Extensions.Included = 1;
					CurrentCrl.NativeCRL[index].Extensions.ReasonCode.Reason = CrlReasonConverter.ToNativeReason(reason);
				}
				// The hook sees the finished entry, after its date and reason are set.
				self.InvokeHook(0, "CRLManager.AfterAdd.CRLEntry", CurrentCrl.NativeCRL[index]);
			}
			catch (AbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorHandler2.HandleException(ex, "Operation failed");
			}
			return index;
		}
		/// <summary>
		/// Revokes the component's own Certificate by passing its serial number to AddEntry, so the
		/// same CRL checks and return value apply.
		/// </summary>
		public int AddCertificateRevocation(string revocationDate, int reason)
		{
			CrlManager self = this;
			if (Certificate == null)
			{
				ApiHelper.RaiseError(1048578, "No certificate provided");
			}
			int index = self.AddEntry(Certificate.SerialNumber, revocationDate, reason);
			return index;
		}
		/// <summary>
		/// Returns 0 when the native CrlMatchesCert check fails for the certificate, 1 when it
		/// passes but the serial is absent, and 2 when FindEntryBySerial finds the serial.
		/// </summary>
		public int CheckCertificateRevocation()
		{
			CrlManager self = this;
			if (Certificate == null)
			{
				ApiHelper.RaiseError(1048578, "No certificate provided");
			}
			if (CurrentCrl == null)
			{
				ApiHelper.RaiseError(1048578, "No CRL is provided");
			}
			int index;
			int status;
			if (CurrentCrl.NativeCRL.CrlMatchesCert(Certificate.NativeCertificate))
			{
				index = self.FindEntryBySerial(Certificate.SerialNumber);
				if (index >= 0)
				{
					status = 2;
				}
				else
				{
					status = 1;
				}
			}
			else
			{
				status = 0;
			}
			return status;
		}
		public void RemoveEntry(int index)
		{
			if (CurrentCrl == null)
			{
				ApiHelper.RaiseError(1048578, "No CRL is provided");
			}
			// Valid indexes are 0 to Count-1; with 3 entries, index 3 or -1 raises an index error.
			if (index < 0 ? true : index >= CurrentCrl.NativeCRL.Count)
			{
				ApiHelper.RaiseIndexError(index, "");
			}
			try
			{
				CurrentCrl.NativeCRL.Remove(index);
			}
			catch (AbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorHandler2.HandleException(ex, "Operation failed");
			}
		}
		public void ClearEntries()
		{
			if (CurrentCrl == null)
			{
				ApiHelper.RaiseError(1048578, "No CRL is provided");
			}
			try
			{
				CurrentCrl.NativeCRL.Clear();
			}
			catch (AbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorHandler2.HandleException(ex, "Operation failed");
			}
		}
		public void DownloadCrl(string url)
		{
			CrlManager self = this;
			ApiHelper.RaiseError(1048584, "Downloads of CRL objects are not supported.");
			if (CurrentCrl != null)
			{
				object obj = CurrentCrl;
				ApiHelper.FreeAndNil(ref obj);
				CurrentCrl = (CrlContainer)obj;
			}
			try
			{
				CurrentCrl = new CrlContainer(url);
				self.InvokeHook(0, "CRLManager.AfterDownload.CRL", CurrentCrl.NativeCRL);
			}
			catch (Exception)
			{
				CurrentCrl = null;
				throw;
			}
		}
		/// <summary>
		/// Linear scan that compares serial bytes with CompareContent and returns the first match,
		/// or -1 when none matches or the list is empty.
		/// </summary>
		public int FindEntryBySerial(byte[] serialNumber)
		{
			if (CurrentCrl == null)
			{
				ApiHelper.RaiseError(1048578, "No CRL is provided");
			}
			int result;
			int i;
			int found = -1;
			try
			{
				// The loop end is Count-1 raised to Count: with 3 entries i runs 0, 1, 2 and stops
				// at 3; with 0 entries last is -1 and the loop is skipped.
				int last = CurrentCrl.NativeCRL.Count - 1;
				i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						if (SBBufferUtils.__Global.CompareContent(serialNumber, CurrentCrl.NativeCRL.get_SerialNumbers(i)))
						{
							found = i;
							break;
						}
						i++;
					}
					while (i != last);
				}
			}
			catch (AbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorHandler2.HandleException(ex, "Operation failed");
			}
			result = found;
			return result;
		}
		/// <summary>
		/// Indexes at or past Count raise an error, but a negative index is accepted and only
		/// clears CurrentEntry, leaving RevocationDetails unchanged.
		/// </summary>
		public void LoadEntry(int index)
		{
			if (CurrentCrl == null)
			{
				ApiHelper.RaiseError(1048578, "No CRL is provided");
			}
			if (index >= CurrentCrl.NativeCRL.Count)
			{
				ApiHelper.RaiseIndexError(index, "");
			}
			if (index < 0)
			{
				CurrentEntry = null;
				return;
			}
			try
			{
				// The serial is re-encoded with SerialNumberConverter and the date turned into a
				// string; Source and Location are cleared and Kind is set to 2 for every entry
				// filled here.
				RevocationDetails.SerialNumber = SerialNumberConverter.Encode(CurrentCrl.NativeCRL.get_SerialNumbers(index));
				RevocationDetails.RevocationDate = ApiHelper.DateToString(CurrentCrl.NativeCRL.get_RevocationDates(index));
				RevocationDetails.Source = "";
				RevocationDetails.Location = "";
				RevocationDetails.Kind = 2;
				// Only bit 1 of Included is tested; without it the reason reads back as 0,
				// matching how AddEntry treats reason 0.
				if ((1 & CurrentCrl.NativeCRL[index].Extensions.Included) == 1)
				{
					RevocationDetails.Reason = CrlReasonConverter.FromNativeReason(CurrentCrl.NativeCRL[index].Extensions.ReasonCode.Reason);
				}
				else
				{
					RevocationDetails.Reason = 0;
				}
				CurrentEntry = RevocationDetails;
			}
			catch (AbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorHandler2.HandleException(ex, "Operation failed");
			}
		}
		/// <summary>
		/// Any held list is dropped first, so if the new container cannot be built from the file
		/// CurrentCrl stays null rather than keeping the old list.
		/// </summary>
		public void LoadFromFile(string fileName)
		{
			CrlManager self = this;
			if (CurrentCrl != null)
			{
				try
				{
					object obj = CurrentCrl;
					ApiHelper.FreeAndNil(ref obj);
					CurrentCrl = (CrlContainer)obj;
				}
				finally
				{
					CurrentCrl = null;
				}
			}
			CurrentCrl = new CrlContainer(fileName);
			self.InvokeHook(0, "CRLManager.AfterLoad.CRL", CurrentCrl.NativeCRL);
		}
		public void LoadFromStream(Stream stream)
		{
			CrlManager self = this;
			if (CurrentCrl != null)
			{
				try
				{
					object obj = CurrentCrl;
					ApiHelper.FreeAndNil(ref obj);
					CurrentCrl = (CrlContainer)obj;
				}
				finally
				{
					CurrentCrl = null;
				}
			}
			CurrentCrl = new CrlContainer(stream);
			self.InvokeHook(0, "CRLManager.AfterLoad.CRL", CurrentCrl.NativeCRL);
		}
		/// <summary>
		/// A null array is read as a zero-length buffer; the existing list is dropped first, as in
		/// the other load methods.
		/// </summary>
		public void LoadFromBytes(byte[] data)
		{
			CrlManager self = this;
			if (CurrentCrl != null)
			{
				try
				{
					object obj = CurrentCrl;
					ApiHelper.FreeAndNil(ref obj);
					CurrentCrl = (CrlContainer)obj;
				}
				finally
				{
					CurrentCrl = null;
				}
			}
			int length;
			if (data != null)
			{
				length = data.Length;
			}
			else
			{
				length = 0;
			}
			CurrentCrl = new CrlContainer(data, 0, length);
			self.InvokeHook(0, "CRLManager.AfterLoad.CRL", CurrentCrl.NativeCRL);
		}
		/// <summary>
		/// Format 1 uses the native SaveToStream writer and format 2 the PEM writer; any other
		/// value raises an error. The file stream is opened before the format is checked and is
		/// always freed by the finally block.
		/// </summary>
		public void SaveToFile(string fileName, int format)
		{
			CrlManager self = this;
			if (CurrentCrl == null)
			{
				ApiHelper.RaiseError(1048578, "No CRL is provided");
			}
			Stream stream;
			int error = 0;
			try
			{
				self.InvokeHook(0, "CRLManager.BeforeSave.CRL", CurrentCrl.NativeCRL);
				stream = ApiHelper.CreateFileStream(fileName);
				try
				{
					if (format == 1)
					{
						error = CurrentCrl.NativeCRL.SaveToStream(stream);
					}
					else
					{
						if (format == 2)
						{
							error = CurrentCrl.NativeCRL.SaveToStreamPEM(stream);
						}
						else
						{
							ApiHelper.RaiseError(1048577, "Unsupported CRL format");
						}
					}
					if (error != 0)
					{
						ApiHelper.RaiseError(error, "CRL generation failed");
					}
				}
				finally
				{
					object obj = stream;
					ApiHelper.FreeAndNil(ref obj);
					stream = (Stream)obj;
				}
			}
			catch (AbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorHandler2.HandleException(ex, "Operation failed");
			}
		}
		/// <summary>
		/// Writes into the caller's stream, which is not freed here; inner failures go through
		/// Reraise to the outer handler.
		/// </summary>
		public void SaveToStream(Stream stream, int format)
		{
			CrlManager self = this;
			if (CurrentCrl == null)
			{
				ApiHelper.RaiseError(1048578, "No CRL is provided");
			}
			int error = 0;
			Exception failure;
			try
			{
				self.InvokeHook(0, "CRLManager.BeforeSave.CRL", CurrentCrl.NativeCRL);
				try
				{
					if (format == 1)
					{
						error = CurrentCrl.NativeCRL.SaveToStream(stream);
					}
					else
					{
						if (format == 2)
						{
							error = CurrentCrl.NativeCRL.SaveToStreamPEM(stream);
						}
						else
						{
							ApiHelper.RaiseError(1048577, "Unsupported CRL format");
						}
					}
					if (error != 0)
					{
						ApiHelper.RaiseError(error, "CRL generation failed");
					}
				}
				catch (Exception inner)
				{
					failure = inner;
					ErrorHandler2.Reraise(failure);
				}
			}
			catch (AbortException)
			{
				throw;
			}
			catch (Exception outer)
			{
				failure = outer;
				ErrorHandler2.HandleException(failure, "Operation failed");
			}
		}
		/// <summary>
		/// Returns null when the work fails and HandleException returns instead of rethrowing,
		/// since result is set only after the native error code is checked.
		/// </summary>
		public byte[] SaveToBytes(int format)
		{
			CrlManager self = this;
			byte[] buffer = null;
			if (CurrentCrl == null)
			{
				ApiHelper.RaiseError(1048578, "No CRL is provided");
			}
			int error = 0;
			byte[] result = default;
			Exception failure;
			try
			{
				self.InvokeHook(0, "CRLManager.BeforeSave.CRL", CurrentCrl.NativeCRL);
				try
				{
					if (format == 1)
					{
						error = CurrentCrl.NativeCRL.SaveToBuffer(out buffer);
					}
					else
					{
						if (format == 2)
						{
							error = CurrentCrl.NativeCRL.SaveToBufferPEM(out buffer, "");
						}
						else
						{
							ApiHelper.RaiseError(1048577, "Unsupported CRL format");
						}
					}
					if (error != 0)
					{
						ApiHelper.RaiseError(error, "CRL generation failed");
					}
					result = buffer;
				}
				catch (Exception inner)
				{
					failure = inner;
					ErrorHandler2.Reraise(failure);
				}
			}
			catch (AbortException)
			{
				throw;
			}
			catch (Exception outer)
			{
				failure = outer;
				ErrorHandler2.HandleException(failure, "Operation failed");
			}
			return result;
		}
		/// <summary>
		/// Needs both a list and a CA certificate. Native result 0 maps to 0, 8707 to 3, 8708 to 2
		/// and any other value to 4; the initial 1 is returned only if a failure is handled without
		/// a rethrow.
		/// </summary>
		public int Validate()
		{
			CrlManager self = this;
			if (CurrentCrl == null)
			{
				ApiHelper.RaiseError(1048578, "No CRL is provided");
			}
			if (CACertificate == null)
			{
				ApiHelper.RaiseError(1048578, "No CA certificate provided");
			}
			int result = 1;
			try
			{
				self.InvokeHook(0, "CRLManager.BeforeValidate.CRL", CurrentCrl.NativeCRL);
				self.InvokeHook(0, "CRLManager.BeforeValidate.CACertificate", CACertificate.NativeCertificate);
				switch (CurrentCrl.NativeCRL.Validate(CACertificate.NativeCertificate))
				{
					case 0:
						result = 0;
						break;
					case 8707:
						result = 3;
						break;
					case 8708:
						result = 2;
						break;
					default:
						result = 4;
						break;
				}
			}
			catch (AbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorHandler2.HandleException(ex, "Operation failed");
			}
			return result;
		}
		/// <summary>
		/// An existing container is kept and its native list cleared rather than replaced.
		/// </summary>
		public void CreateEmptyCrl()
		{
			if (CurrentCrl == null)
			{
				CurrentCrl = new CrlContainer();
			}
			else
			{
				CurrentCrl.NativeCRL.Clear();
			}
		}
		/// <summary>
		/// Signs the list with the CA certificate, which must carry a private key, then replaces
		/// the in-memory list with the signed encoding.
		/// </summary>
		public void SignCrl()
		{
			if (CurrentCrl == null)
			{
				ApiHelper.RaiseError(1048578, "No CRL is provided");
			}
			if (CACertificate == null)
			{
				ApiHelper.RaiseError(1048578, "No CA certificate provided");
			}
			if (CACertificate.NativeCertificate.PrivateKeyExists == false)
			{
				ApiHelper.RaiseError(1048581, "The CA certificate does not have an associated private key");
			}
			byte[] buffer;
			int error;
			string algorithmName = CurrentCrl.GetSigAlgorithm();
			int nameLength;
			if (algorithmName != null)
			{
				nameLength = algorithmName.Length;
			}
			else
			{
				nameLength = 0;
			}
			// The stored algorithm name is tried first as a hash name, then as a signature
			// algorithm whose hash is used; 32767 is the value treated as not found, and if no
			// step finds one PreferredHashAlgorithm keeps its previous value.
			if (nameLength > 0)
			{
				int algorithm = CrlReasonConverter.HashAlgorithmByName(algorithmName);
				if (algorithm != 32767)
				{
					CurrentCrl.NativeCRL.PreferredHashAlgorithm = algorithm;
				}
				else
				{
					algorithm = CrlReasonConverter.SigAlgorithmByName(algorithmName);
					if (algorithm != 32767)
					{
						algorithm = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(algorithm);
						if (algorithm != 32767)
						{
							CurrentCrl.NativeCRL.PreferredHashAlgorithm = algorithm;
						}
					}
				}
			}
			error = CurrentCrl.NativeCRL.SaveToBuffer(out buffer, CACertificate.NativeCertificate);
			if (error != 0)
			{
				ApiHelper.RaiseError(error, "CRL generation failed");
			}
			// The list is cleared and reloaded from the signed buffer so the in-memory object
			// matches what was signed.
			CurrentCrl.NativeCRL.Clear();
			TElCertificateRevocationListEx crl = CurrentCrl.NativeCRL;
			int length;
			if (buffer != null)
			{
				length = buffer.Length;
			}
			else
			{
				length = 0;
			}
			error = crl.LoadFromBuffer(buffer, 0, length);
			if (error != 0)
			{
				ApiHelper.RaiseError(error, "CRL generation failed");
			}
		}
		public byte[] ReadDefaultCrl(string name)
		{
			byte[] data = ApiHelper.EmptyBytes();
			return data;
		}
		public int GetUnusedCount(string name)
		{
			int count = 0;
			return count;
		}
		public void SetUnusedData(string name, byte[] data)
		{
		}
		public void SetUnusedFlag(string name, int value)
		{
		}
		public string GetUnusedText()
		{
			return null;
		}
		/// <summary>
		/// Setting goes through SetCrl, so the component stores its own new container rather than
		/// the assigned one.
		/// </summary>
		public CrlContainer Crl
		{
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
		public int EntryCount
		{
			get
			{
				CrlManager self = this;
				return self.GetEntryCount();
			}
		}
		/// <summary>
		/// Null until LoadEntry fills an entry, and null again after LoadEntry with a negative
		/// index or ResetCrl.
		/// </summary>
		public RevocationInfo Revocation
		{
			get
			{
				CrlManager self = this;
				return self.GetRevocationDetails();
			}
		}
		public CrlProcessor Processing
		{
			get
			{
				CrlManager self = this;
				return self.GetProcessor();
			}
		}
		/// <summary>
		/// The singleton factory returned here also encodes and decodes the property values in
		/// GetProperty and SetProperty.
		/// </summary>
		public override Components.ComponentDescriptor GetProviderKind()
		{
			return CrlManager.CrlManagerFactory.Instance;
		}
		public static void RegisterProvider(Components.ComponentDescriptor descriptor)
		{
			((ComponentBase.DescriptorBase)ProviderBase.ComponentTypeBase.Host).Register();
		}
		public static void UnregisterProvider(Components.ComponentDescriptor descriptor)
		{
			((ComponentBase.DescriptorBase)ProviderBase.ComponentTypeBase.Host).Unregister();
		}
		/// <summary>
		/// Descriptor for this component: a single instance created by the static constructor,
		/// whose CreateInstance builds a new CrlManager for a given owner and context.
		/// </summary>
		public class CrlManagerFactory : ProviderBase.ComponentTypeBase
		{
			public static readonly CrlManager.CrlManagerFactory Instance;
			protected internal CrlManagerFactory()
			{
			}
			static CrlManagerFactory()
			{
				Instance = new CrlManager.CrlManagerFactory();
			}
			public override Type GetCrlType()
			{
				return typeof(CrlManager);
			}
			public override object CreateInstance(object owner, object context)
			{
				return new CrlManager(owner, context);
			}
			public override void Register()
			{
				CrlManager.RegisterProvider(this);
			}
			public override void Unregister()
			{
				CrlManager.UnregisterProvider(this);
			}
		}
	}
}
