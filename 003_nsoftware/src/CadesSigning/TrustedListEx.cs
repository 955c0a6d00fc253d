/*
 * Supplies trust-list settings and a CRL management component, together with the types they use.
 * TrustListConfig keeps a custom TSL list, a status code and four current TSL objects, and answers
 * keyed lookups by passing all of them to TrustListUtils. CrlManager owns at most one
 * CertificateRevocationList and one CA certificate. It loads, downloads or assigns a CRL, edits
 * its entries, copies one entry into a reusable CrlEntryInfo, signs and saves the CRL with the CA
 * certificate's private key, and validates it, calling named hooks after adding or loading and
 * before saving or validating. CrlEntryInfo can also be written to and read from XML, and the two
 * EventArgs classes carry an error code and a description.
 */
using System;
using System.IO;
using SBXMLCore;

namespace CadesSigning
{

	/// <summary>
	/// Holds the state for trusted-list lookups: a flag and list of custom TSL entries, a numeric
	/// status, and four references to the current status list, provider, service and history
	/// instance, which GetQualifiedInfo reads from.
	/// </summary>
	public class TrustListConfig : SettingsItem
	{
		/// <summary>
		/// Read and written only through GetUseCustomTsls/SetUseCustomTsls and the UseCustomTsls
		/// property, and false after construction.
		/// </summary>
		protected internal bool CustomTslsEnabled;
		/// <summary>
		/// Created in the constructor and freed in ReleaseResources. DecodeCustomTsls hands this
		/// existing list to the helper instead of assigning a new one.
		/// </summary>
		protected internal SBStringList.TElStringList FCustomTSLs;
		/// <summary>
		/// Zero after construction and after ResetState. HasCustomStatus treats 0 and 1 the same
		/// way.
		/// </summary>
		protected internal int TslStatusCode;
		/// <summary>
		/// These four references are the context passed to
		/// TrustListUtils.GetQualifiedInfoConfigProp. This class only ever sets them to null and
		/// never frees them.
		/// </summary>
		protected internal SBTrustedList.TElTrustServiceStatusList TrustServiceStatusList;
		protected internal SBTrustedListCore.TElTSLTSPType TspType;
		protected internal SBTrustedListCore.TElTSLTSPService FTSPService;
		protected internal SBTrustedListCore.TElTSLServiceHistoryInstance FTSPServiceHistoryInstance;

		public string EncodeCustomTsls()
		{
			// Turns the whole custom list into one string, which is what the CustomTslsConfig
			// getter returns.
			string encoded = TrustListUtils.EncodeCustomTSLsConfigProp(FCustomTSLs);
			return encoded;
		}

		public void DecodeCustomTsls(string value)
		{
			TrustListUtils.DecodeCustomTSLsConfigProp(value, FCustomTSLs);
		}

		public string GetTspAddress()
		{
			TrustListConfig config = this;
			// Each Get... info method in this class has this shape: a fixed key goes to
			// GetQualifiedInfo, so the answer depends on whichever status list, provider, service
			// and history instance are currently set.
			string info = config.GetQualifiedInfo("TSLTSPAddress");
			return info;
		}

		public string GetTspName()
		{
			TrustListConfig config = this;
			string info = config.GetQualifiedInfo("TSLTSPName");
			return info;
		}

		public string GetNoValue()
		{
			string value = default(string);
			return value;
		}

		public bool HasCustomStatus()
		{
			// True only for codes other than 0 and 1. For example, TslStatusCode 2 gives true,
			// while 0 or 1 gives false.
			bool result = TslStatusCode != 0 && !(TslStatusCode == 1);
			return result;
		}

		public string GetTspServiceName()
		{
			TrustListConfig config = this;
			string info = config.GetQualifiedInfo("TSLTSPServiceName");
			return info;
		}

		public string GetTspServiceTypeIdentifier()
		{
			TrustListConfig config = this;
			string info = config.GetQualifiedInfo("TSLTSPServiceTypeIdentifier");
			return info;
		}

		public string GetTspTradeName()
		{
			TrustListConfig config = this;
			string info = config.GetQualifiedInfo("TSLTSPTradeName");
			return info;
		}

		public string GetTspInformationUri()
		{
			TrustListConfig config = this;
			string info = config.GetQualifiedInfo("TSLTSPInformationURI");
			return info;
		}

		public bool GetUseCustomTsls()
		{
			bool enabled = CustomTslsEnabled;
			return enabled;
		}

		public void SetUseCustomTsls(bool value)
		{
			CustomTslsEnabled = value;
		}

		public string GetTslXml()
		{
			TrustListConfig config = this;
			string info = config.GetQualifiedInfo("TSLXML");
			return info;
		}

		public string GetTslValidationLog()
		{
			TrustListConfig config = this;
			string info = config.GetQualifiedInfo("TSLsValidationLog");
			return info;
		}

		public string GetTslRetrieveLog()
		{
			TrustListConfig config = this;
			string info = config.GetQualifiedInfo("TSLsRetrieveLog");
			return info;
		}

		public string GetEmptyString()
		{
			string value = "";
			return value;
		}

		public void SetReservedValue(string value)
		{
		}

		public string GetTslNextUpdate()
		{
			TrustListConfig config = this;
			string info = config.GetQualifiedInfo("TSLNextUpdate");
			return info;
		}

		public int GetDefaultStatus()
		{
			int status = 0;
			return status;
		}

		public int GetTslStatus()
		{
			int status = TslStatusCode;
			return status;
		}

		/// <summary>
		/// Starts with custom lists off, an empty owned list, status 0 and no context objects.
		/// Apart from the list and the flag, this is the state that ResetState restores.
		/// </summary>
		public TrustListConfig() :
				base()
		{
			CustomTslsEnabled = false;
			FCustomTSLs = new SBStringList.TElStringList();
			TslStatusCode = 0;
			TrustServiceStatusList = null;
			TspType = null;
			FTSPService = null;
			FTSPServiceHistoryInstance = null;
		}

		public override void ReleaseResources()
		{
			Object item = FCustomTSLs;
			// FreeAndNil takes an object by ref, so the field is copied into a local, freed, and
			// the local is then written back as the helper leaves it.
			ErrorUtils.FreeAndNil(ref item);
			FCustomTSLs = (SBStringList.TElStringList)item;
			// The context references are dropped rather than freed, and only then does the base
			// class release its own resources.
			TrustServiceStatusList = null;
			TspType = null;
			FTSPService = null;
			FTSPServiceHistoryInstance = null;
			base.ReleaseResources();
		}

		/// <summary>
		/// Clears the status and the lookup context so that qualified-info queries start fresh. The
		/// custom list and the UseCustomTsls flag are kept.
		/// </summary>
		public void ResetState()
		{
			TslStatusCode = 0;
			TrustServiceStatusList = null;
			TspType = null;
			FTSPService = null;
			FTSPServiceHistoryInstance = null;
		}

		public string GetQualifiedInfo(string name)
		{
			// The key and all four context objects go to the helper together. Any of them may be
			// null at this point, as they are after construction or ResetState.
			string info = TrustListUtils.GetQualifiedInfoConfigProp(name, TrustServiceStatusList, TspType, FTSPService, FTSPServiceHistoryInstance);
			return info;
		}

		public bool IsCustomTslListReady()
		{
			bool ready = !CustomTslsEnabled ? FCustomTSLs != null && FCustomTSLs.Count > 0 : true;
			return ready;
		}

		public bool HasCustomTslEntries()
		{
			// A null list, as after ReleaseResources, and an empty list both give false.
			bool hasEntries = FCustomTSLs != null && FCustomTSLs.Count > 0;
			return hasEntries;
		}

		/// <summary>
		/// Plain field access with no check on the range of the code.
		/// </summary>
		public int TslStatus
		{
			get { return TslStatusCode; }
			set { TslStatusCode = value; }
		}

		public bool UseCustomTsls
		{
			get
			{
				TrustListConfig config = this;
				return config.GetUseCustomTsls();
			}
			set
			{
				TrustListConfig config = this;
				config.SetUseCustomTsls(value);
			}
		}

		/// <summary>
		/// Text form of FCustomTSLs: reading encodes the current list, and writing decodes into it
		/// through TrustListUtils.
		/// </summary>
		public string CustomTslsConfig
		{
			get
			{
				TrustListConfig config = this;
				return config.EncodeCustomTsls();
			}
			set
			{
				TrustListConfig config = this;
				config.DecodeCustomTsls(value);
			}
		}
	}
}
namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Carries an error code and a description. Both fields are internal, so only code in this
	/// assembly can fill them, and the public properties are read-only.
	/// </summary>
	public class CrlmanagerAsyncCompletedEventArgs : System.EventArgs
	{

		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode
		{
			get
			{
				return _ErrorCode;
			}
		}

		public string Description
		{
			get
			{
				return _Description;
			}
		}
	}
}

namespace CadesSigning
{

	/// <summary>
	/// Holds at most one CRL and one CA certificate. Entry edits go straight to the CRL's native
	/// object, and the save and validate actions require both to be present.
	/// </summary>
	[ComponentAttribute("CRLManager", 266, "")]
	public class CrlManager : ProviderSettings
	{
		/// <summary>
		/// Owned copy set through SetCaCertificate. Its native certificate must have a private key
		/// before any save action will run.
		/// </summary>
		protected internal CertificateInfo CaCertificate;

		protected internal CertificateRevocationList Crl;

		/// <summary>
		/// Reusable holder that SelectEntry fills. CurrentEntry points at it after a selection and
		/// is null otherwise.
		/// </summary>
		protected internal CrlEntryInfo EntryInfo;

		protected internal CrlEntryInfo CurrentEntry;

		protected internal CrlManagerOptions Options;

		public CertificateInfo GetCaCertificate()
		{
			CertificateInfo certificate = CaCertificate;
			return certificate;
		}

		public void SetCaCertificate(CertificateInfo value)
		{
			// Assigning the object that is already held does nothing, so the current value can be
			// passed back in without being freed first.
			if ((Object)value != (Object)CaCertificate)
			{
				if (CaCertificate != null)
				{
					try
					{
						Object item = CaCertificate;
						ErrorUtils.FreeAndNil(ref item);
						CaCertificate = (CertificateInfo)item;
					}
					finally
					{
						// The finally leaves the field null whatever FreeAndNil does.
						CaCertificate = null;
					}
				}
				if (value != null)
				{
					// The caller's object is not stored. A fresh instance is filled by CopyFrom,
					// and the manager owns and later frees that instance.
					CaCertificate = new CertificateInfo();
					CaCertificate.CopyFrom(value);
				}
			}
		}

		public CertificateRevocationList GetCrl()
		{
			CertificateRevocationList crl = Crl;
			return crl;
		}

		public void SetCrl(CertificateRevocationList value)
		{
			if ((Object)value != (Object)Crl)
			{
				if (Crl != null)
				{
					try
					{
						Object item = Crl;
						ErrorUtils.FreeAndNil(ref item);
						Crl = (CertificateRevocationList)item;
					}
					finally
					{
						Crl = null;
					}
				}
				if (value != null)
				{
					// Same ownership rule as the CA certificate. For this type, CopyFrom assigns
					// the native list and copies the source location.
					Crl = new CertificateRevocationList();
					Crl.CopyFrom(value);
				}
			}
		}

		/// <summary>
		/// Zero when no CRL is loaded; otherwise the native list's entry count.
		/// </summary>
		public int GetEntryCount()
		{
			int count;
			if (Crl != null)
			{
				count = Crl.NativeCRL.Count;
			}
			else
			{
				count = 0;
			}
			return count;
		}

		public CrlEntryInfo GetCurrentEntry()
		{
			CrlEntryInfo entry = CurrentEntry;
			return entry;
		}

		public CrlManagerOptions GetOptions()
		{
			CrlManagerOptions options = Options;
			return options;
		}

		/// <summary>
		/// Three names, compared with SameText, are served from the loaded CRL, and every other
		/// name falls through to the base class. With no CRL, each of the three returns the
		/// factory's encoding of an empty string. Dates are formatted with DateTimeToString before
		/// encoding.
		/// </summary>
		protected internal override string GetSetting(string name)
		{
			string value;

			if (ErrorUtils.SameText(name, "Location"))
			{
				if (Crl != null ? Crl.NativeCRL != null : false)
				{
					value = GetFactory().ToSettingString(Crl.NativeCRL.Location);
				}
				else
				{
					value = GetFactory().ToSettingString("");
				}
			}
			else if (ErrorUtils.SameText(name, "NextUpdate"))
			{
				if (Crl != null ? Crl.NativeCRL != null : false)
				{
					value = GetFactory().ToSettingString(ErrorUtils.DateTimeToString(Crl.NativeCRL.NextUpdate));
				}
				else
				{
					value = GetFactory().ToSettingString("");
				}
			}
			else if (ErrorUtils.SameText(name, "ThisUpdate"))
			{
				if (Crl != null ? Crl.NativeCRL != null : false)
				{
					value = GetFactory().ToSettingString(ErrorUtils.DateTimeToString(Crl.NativeCRL.ThisUpdate));
				}
				else
				{
					value = GetFactory().ToSettingString("");
				}
			}
			else
			{
				value = base.GetSetting(name);
			}

			return value;
		}

		/// <summary>
		/// Mirror of GetSetting. Values are decoded by the factory, and the two dates are then
		/// parsed with StringToDateTime. When no CRL is loaded, writes to these three names are
		/// dropped without an error.
		/// </summary>
		protected internal override void SetSetting(string name, string value)
		{
			if (ErrorUtils.SameText(name, "Location"))
			{
				if (Crl != null ? Crl.NativeCRL != null : false)
				{
					Crl.NativeCRL.Location = GetFactory().FromSettingString(value);
				}
			}
			else if (ErrorUtils.SameText(name, "NextUpdate"))
			{
				if (Crl != null ? Crl.NativeCRL != null : false)
				{
					Crl.NativeCRL.NextUpdate = ErrorUtils.StringToDateTime(GetFactory().FromSettingString(value));
				}
			}
			else if (ErrorUtils.SameText(name, "ThisUpdate"))
			{
				if (Crl != null ? Crl.NativeCRL != null : false)
				{
					Crl.NativeCRL.ThisUpdate = ErrorUtils.StringToDateTime(GetFactory().FromSettingString(value));
				}
			}
			else
			{
				base.SetSetting(name, value);
			}
		}

		/// <summary>
		/// EntryInfo and Options are created here and owned until ReleaseResources. The CRL, the CA
		/// certificate and the selection start empty, and the component registry is initialized on
		/// every construction.
		/// </summary>
		public CrlManager(Object owner, Object context) :
				base(owner, context)
		{
			CaCertificate = null;
			Crl = null;
			EntryInfo = new CrlEntryInfo();
			CurrentEntry = null;
			Options = new CrlManagerOptions();
			ComponentRegistry.GetInstance().Initialize();
		}

		/// <summary>
		/// Frees each owned object in turn, writing each back from the ref local, and then lets the
		/// base class release its part. CurrentEntry is not freed separately, because it only ever
		/// points at EntryInfo or is null.
		/// </summary>
		public override void ReleaseResources()
		{
			Object item = CaCertificate;
			ErrorUtils.FreeAndNil(ref item);
			CaCertificate = (CertificateInfo)item;
			item = Crl;
			ErrorUtils.FreeAndNil(ref item);
			Crl = (CertificateRevocationList)item;
			item = EntryInfo;
			ErrorUtils.FreeAndNil(ref item);
			EntryInfo = (CrlEntryInfo)item;
			item = Options;
			ErrorUtils.FreeAndNil(ref item);
			Options = (CrlManagerOptions)item;
			base.ReleaseResources();
		}

		/// <summary>
		/// Passes the shared factory to RegisterProvider.
		/// </summary>
		public static void RegisterDefault()
		{
			RegisterProvider(CrlManager.CrlManagerFactory.Default);
		}

		public static void UnregisterDefault()
		{
			UnregisterProvider(CrlManager.CrlManagerFactory.Default);
		}

		[ActionAttribute("Add")]
		public int Add(byte[] serialNumber, string revocationDate, int reason)
		{
			CrlManager manager = (CrlManager)this;
			if (Crl == null)
			{
				ErrorUtils.RaiseError(1048578, "No CRL is provided");
			}
			int index = -1;
			try
			{
				index = Crl.NativeCRL.Add(serialNumber);
				// The date and the reason are written through the index that the native Add
				// returned, so they land on the new entry.
				Crl.NativeCRL[index].RevocationDate = ErrorUtils.StringToDateTime(revocationDate);
				if (reason != 0)
				{
					Crl.NativeCRL[index].Extensions.Included = 1;
					Crl.NativeCRL[index].Extensions.ReasonCode.Reason = AlgorithmMapper.ToNativeReason(reason);
				}
				manager.InvokeHook(0, "CRLManager.AfterAdd.CRLEntry", Crl.NativeCRL[index]);
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorLogger.HandleException(ex, "Operation failed");
			}
			return index;
		}

		[ActionAttribute("Remove")]
		public void Remove(int index)
		{
			if (Crl == null)
			{
				ErrorUtils.RaiseError(1048578, "No CRL is provided");
			}
			// Rejects negative indices and any index at or past the count. For example, with 3
			// entries, -1 and 3 are both out of range, while 0 to 2 are accepted.
			if (index >= 0 ? index >= Crl.NativeCRL.Count : true)
			{
				ErrorUtils.RaiseIndexOutOfBounds(index, "");
			}
			try
			{
				Crl.NativeCRL.Remove(index);
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorLogger.HandleException(ex, "Operation failed");
			}
		}

		[ActionAttribute("Clear")]
		public void Clear()
		{
			if (Crl == null)
			{
				ErrorUtils.RaiseError(1048578, "No CRL is provided");
			}
			try
			{
				// Clears through the native list. The wrapper itself is kept, so Crl stays
				// non-null.
				Crl.NativeCRL.Clear();
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorLogger.HandleException(ex, "Operation failed");
			}
		}

		[ActionAttribute("Download")]
		public void Download(string url)
		{
			CrlManager manager = this;
			if (Crl != null)
			{
				Object item = Crl;
				ErrorUtils.FreeAndNil(ref item);
				Crl = (CertificateRevocationList)item;
			}
			try
			{
				Crl = new CertificateRevocationList(url);
				manager.InvokeHook(0, "CRLManager.AfterDownload.CRL", Crl.NativeCRL);
			}
			catch (Exception)
			{
				// Any failure resets the field to null before rethrowing. After a failed download
				// no CRL is loaded, even when the new list was built and only the hook failed.
				Crl = null;
				throw;
			}
		}

		[ActionAttribute("GetCertEntryIndex")]
		public int GetCertEntryIndex(byte[] serialNumber)
		{
			if (Crl == null)
			{
				ErrorUtils.RaiseError(1048578, "No CRL is provided");
			}
			int limit;
			int found = -1;
			try
			{
				// Linear search for the first entry whose serial bytes match. limit starts as
				// Count - 1 and is raised to Count, so the do-while visits indices 0 to Count - 1.
				// With an empty list, limit is -1, the loop is skipped and -1 is returned. For
				// example, serials [A, B, B] searched for B give 1.
				limit = (int)(Crl.NativeCRL.Count - 1);
				int index = 0;
				if (index <= limit)
				{
					limit++;
					do
					{
						if (SBBufferUtils.__Global.CompareContent(serialNumber, Crl.NativeCRL.get_SerialNumbers(index)))
						{
							found = index;
							break;
						}
						index++;
					}
					while (index != limit);
				}
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorLogger.HandleException(ex, "Operation failed");
			}
			return found;
		}

		[ActionAttribute("SelectEntry")]
		public void SelectEntry(int index)
		{
			if (Crl == null)
			{
				ErrorUtils.RaiseError(1048578, "No CRL is provided");
			}
			// Indices at or past the count are out of range, but a negative index is allowed and
			// simply clears the selection.
			if (index >= Crl.NativeCRL.Count)
			{
				ErrorUtils.RaiseIndexOutOfBounds(index, "");
			}

			if (index < 0)
			{
				CurrentEntry = null;
				return;
			}
			try
			{
				// The serial is copied with ByteArrayHelper.Clone, and the revocation date is
				// turned into text. ThisUpdate and NextUpdate are blanked and Status is set to 2,
				// which overwrites whatever an earlier selection left.
				EntryInfo.SerialNumber = ByteArrayHelper.Clone(Crl.NativeCRL.get_SerialNumbers(index));
				EntryInfo.RevocationDate = ErrorUtils.DateTimeToString(Crl.NativeCRL.get_RevocationDates(index));
				EntryInfo.ThisUpdate = "";
				EntryInfo.NextUpdate = "";
				EntryInfo.Status = 2;
				// Bit 0 of the entry's Included flags marks the reason extension, the same bit
				// that Add sets. Without that bit the reason reads as 0, which matches how Add
				// handles reason 0.
				if ((1 & Crl.NativeCRL[index].Extensions.Included) == 1)
				{
					EntryInfo.RevocationReason = AlgorithmMapper.FromNativeReason(Crl.NativeCRL[index].Extensions.ReasonCode.Reason);
				}
				else
				{
					EntryInfo.RevocationReason = 0;
				}
				// Set last, so CurrentEntry changes only after every field has been filled.
				CurrentEntry = EntryInfo;
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorLogger.HandleException(ex, "Operation failed");
			}
		}

		[ActionAttribute("LoadFromFile")]
		public void LoadFromFile(string path)
		{
			CrlManager manager = this;
			if (Crl != null)
			{
				try
				{
					Object item = Crl;
					ErrorUtils.FreeAndNil(ref item);
					Crl = (CertificateRevocationList)item;
				}
				finally
				{
					Crl = null;
				}
			}
			Crl = new CertificateRevocationList(path);
			manager.InvokeHook(0, "CRLManager.AfterLoad.CRL", Crl.NativeCRL);
		}

		[ActionAttribute("LoadFromStream")]
		public void LoadFromStream(Stream stream)
		{
			CrlManager manager = this;
			if (Crl != null)
			{
				try
				{
					Object item = Crl;
					ErrorUtils.FreeAndNil(ref item);
					Crl = (CertificateRevocationList)item;
				}
				finally
				{
					Crl = null;
				}
			}
			Crl = new CertificateRevocationList(stream);
			manager.InvokeHook(0, "CRLManager.AfterLoad.CRL", Crl.NativeCRL);
		}

		[ActionAttribute("Load")]
		public void Load(byte[] data)
		{
			CrlManager manager = this;
			if (Crl != null)
			{
				try
				{
					Object item = Crl;
					ErrorUtils.FreeAndNil(ref item);
					Crl = (CertificateRevocationList)item;
				}
				finally
				{
					Crl = null;
				}
			}
			CrlManager target = this;
			byte[] buffer = data;
			int offset = 0;
			byte[] source = data;
			int length;
			if (data != null)
			{
				length = ((Array)source).Length;
			}
			else
			{
				length = 0;
			}
			target.Crl = new CertificateRevocationList(buffer, offset, length);
			manager.InvokeHook(0, "CRLManager.AfterLoad.CRL", Crl.NativeCRL);
		}

		[ActionAttribute("SaveToFile")]
		public void SaveToFile(string path)
		{
			CrlManager manager = this;
			if (Crl == null)
			{
				ErrorUtils.RaiseError(1048578, "No CRL is provided");
			}
			if (CaCertificate == null)
			{
				ErrorUtils.RaiseError(1048578, "No CA certificate provided");
			}
			if (!CaCertificate.NativeCertificate.PrivateKeyExists)
			{
				ErrorUtils.RaiseError(1048581, "The CA certificate does not have an associated private key");
			}
			try
			{
				manager.InvokeHook(0, "CRLManager.BeforeSave.CRL", Crl.NativeCRL);
				manager.InvokeHook(0, "CRLManager.BeforeSave.CACertificate", CaCertificate.NativeCertificate);
				// Everything after the file is created sits inside this try, so the finally frees
				// the stream whether or not saving succeeds.
				Stream stream = ErrorUtils.CreateFile(path);
				try
				{
					int errorCode = Crl.NativeCRL.SaveToStream(stream, CaCertificate.NativeCertificate);
					if (errorCode != 0)
					{
						ErrorUtils.RaiseError(errorCode, "CRL generation failed");
					}
				}
				finally
				{
					Object item = stream;
					ErrorUtils.FreeAndNil(ref item);
					stream = (Stream)item;
				}
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorLogger.HandleException(ex, "Operation failed");
			}
		}

		[ActionAttribute("SaveToStream")]
		public void SaveToStream(Stream stream)
		{
			CrlManager manager = this;
			if (Crl == null)
			{
				ErrorUtils.RaiseError(1048578, "No CRL is provided");
			}
			if (CaCertificate == null)
			{
				ErrorUtils.RaiseError(1048578, "No CA certificate provided");
			}
			if (!CaCertificate.NativeCertificate.PrivateKeyExists)
			{
				ErrorUtils.RaiseError(1048581, "The CA certificate does not have an associated private key");
			}
			int errorCode;
			Exception error;
			try
			{
				manager.InvokeHook(0, "CRLManager.BeforeSave.CRL", Crl.NativeCRL);
				manager.InvokeHook(0, "CRLManager.BeforeSave.CACertificate", CaCertificate.NativeCertificate);
				try
				{
					errorCode = Crl.NativeCRL.SaveToStream(stream, CaCertificate.NativeCertificate);
					if (errorCode != 0)
					{
						ErrorUtils.RaiseError(errorCode, "CRL generation failed");
					}
				}
				catch (Exception innerEx)
				{
					error = innerEx;
					ErrorLogger.Reraise(error);
				}
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception ex)
			{
				error = ex;
				ErrorLogger.HandleException(error, "Operation failed");
			}
		}

		[ActionAttribute("Save")]
		public byte[] Save()
		{
			CrlManager manager = this;
			if (Crl == null)
			{
				ErrorUtils.RaiseError(1048578, "No CRL is provided");
			}
			if (CaCertificate == null)
			{
				ErrorUtils.RaiseError(1048578, "No CA certificate provided");
			}
			if (!CaCertificate.NativeCertificate.PrivateKeyExists)
			{
				ErrorUtils.RaiseError(1048581, "The CA certificate does not have an associated private key");
			}
			byte[] buffer;
			int errorCode;
			byte[] result = default(byte[]);
			Exception error;
			try
			{
				manager.InvokeHook(0, "CRLManager.BeforeSave.CRL", Crl.NativeCRL);
				manager.InvokeHook(0, "CRLManager.BeforeSave.CACertificate", CaCertificate.NativeCertificate);
				try
				{
					errorCode = Crl.NativeCRL.SaveToBuffer(out buffer, CaCertificate.NativeCertificate);
					if (errorCode != 0)
					{
						ErrorUtils.RaiseError(errorCode, "CRL generation failed");
					}
					result = buffer;
				}
				catch (Exception innerEx)
				{
					error = innerEx;
					ErrorLogger.Reraise(error);
				}
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception ex)
			{
				error = ex;
				ErrorLogger.HandleException(error, "Operation failed");
			}
			return result;
		}

		[ActionAttribute("Validate")]
		public int Validate()
		{
			CrlManager manager = this;
			if (Crl == null)
			{
				ErrorUtils.RaiseError(1048578, "No CRL is provided");
			}
			if (CaCertificate == null)
			{
				ErrorUtils.RaiseError(1048578, "No CA certificate provided");
			}
			int result = 1;
			try
			{
				// Both hooks receive the native objects before the check runs.
				manager.InvokeHook(0, "CRLManager.BeforeValidate.CRL", Crl.NativeCRL);
				manager.InvokeHook(0, "CRLManager.BeforeValidate.CACertificate", CaCertificate.NativeCertificate);
				switch (Crl.NativeCRL.Validate(CaCertificate.NativeCertificate))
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
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorLogger.HandleException(ex, "Operation failed");
			}
			return result;
		}

		public byte[] GetEmptyBytes(string name)
		{
			byte[] value = ErrorUtils.EmptyBytes();
			return value;
		}

		public int GetZeroCount(string name)
		{
			int value = 0;
			return value;
		}

		public void SetEmptyBytes(string name, byte[] value)
		{
		}

		public void SetZeroValue(string name, int value)
		{
		}

		public string GetEmptyName()
		{
			string value = default(string);
			return value;
		}

		public CertificateRevocationList CrlData
		{
			get
			{
				CrlManager manager = this;
				return manager.GetCrl();
			}
			set
			{
				CrlManager manager = this;
				manager.SetCrl(value);
			}
		}

		public CertificateInfo CaCertificateData
		{
			get
			{
				CrlManager manager = this;
				return manager.GetCaCertificate();
			}
			set
			{
				CrlManager manager = this;
				manager.SetCaCertificate(value);
			}
		}

		public int EntryCount
		{
			get
			{
				CrlManager manager = this;
				return manager.GetEntryCount();
			}
		}

		public CrlEntryInfo SelectedEntryInfo
		{
			get
			{
				CrlManager manager = this;
				return manager.GetCurrentEntry();
			}
		}

		public CrlManagerOptions OptionsData
		{
			get
			{
				CrlManager manager = this;
				return manager.GetOptions();
			}
		}

		/// <summary>
		/// Always the shared Default factory, which GetSetting and SetSetting use to convert
		/// setting strings.
		/// </summary>
		public override ComponentHost.ValueConverter GetFactory()
		{
			return CrlManagerFactory.Default;
		}

		public static void RegisterProvider(ComponentHost.ValueConverter provider)
		{
			ProviderSettings.SettingsFactory.Instance.RegisterSelf();
		}

		public static void UnregisterProvider(ComponentHost.ValueConverter provider)
		{
			ProviderSettings.SettingsFactory.Instance.UnregisterSelf();
		}


		#region Nested Classes

		/// <summary>
		/// Its single shared instance is built by the static constructor, and the protected
		/// constructor stops instances being made outside derived types. CreateInstance builds a
		/// CrlManager with the owner and context it is given.
		/// </summary>
		public class CrlManagerFactory : ProviderSettings.SettingsFactory
		{

			public static readonly CrlManager.CrlManagerFactory Default;

			protected internal CrlManagerFactory()
			{
			}

			static CrlManagerFactory()
			{
				Default = new CrlManager.CrlManagerFactory();
			}

			public override Type GetManagedType()
			{
				return typeof(CrlManager);
			}

			public override Object CreateInstance(Object owner, Object context)
			{
				return new CrlManager(owner, context);
			}

			public override void RegisterSelf()
			{
				CrlManager.RegisterProvider(this);
			}

			public override void UnregisterSelf()
			{
				CrlManager.UnregisterProvider(this);
			}
		}
		#endregion

	}

	/// <summary>
	/// Wraps a native CRL object that every constructor creates, plus the location it was loaded
	/// from. Its getters read straight from the native object.
	/// </summary>
	[ElementInfo("CRL", 263, "")]
	public class CertificateRevocationList : SettingsItem
	{

		protected internal string SourceUri;
		protected internal SBCRLEx.TElCertificateRevocationListEx RevocationList;

		/// <summary>
		/// A source that is not a CertificateRevocationList is reported through
		/// RaiseInvalidAssignment. The native list is copied with Assign, and the location string
		/// is taken as it is.
		/// </summary>
		public override void CopyFrom(SettingsItem source)
		{
			if (!((object)source is CertificateRevocationList))
			{
				ErrorUtils.RaiseInvalidAssignment();
			}
			RevocationList.Assign((SBCRL.TElAbstractCRL)((CertificateRevocationList)source).RevocationList);
			SourceUri = ((CertificateRevocationList)source).SourceUri;
		}

		public override SettingsItem CreateEmpty()
		{
			SettingsItem item = new CertificateRevocationList();
			return item;
		}

		public string GetSourceUri()
		{
			string uri = SourceUri;
			return uri;
		}

		public byte[] GetEncoded()
		{
			byte[] encoded = RevocationList.SaveToBuffer();
			return encoded;
		}

		public string GetIssuerDn()
		{
			string dn = RevocationList.Issuer.SaveToDNString();
			return dn;
		}

		public string GetIssuerFriendlyName()
		{
			string friendlyName = AlgorithmMapper.GetFriendlyNameFromRDN(RevocationList.Issuer);
			return friendlyName;
		}

		public string GetThisUpdate()
		{
			string thisUpdate = ErrorUtils.DateTimeToString(RevocationList.ThisUpdate);
			return thisUpdate;
		}

		public string GetNextUpdate()
		{
			string nextUpdate = ErrorUtils.DateTimeToString(RevocationList.NextUpdate);
			return nextUpdate;
		}

		public int GetEntryCount()
		{
			int count = RevocationList.Count;
			return count;
		}

		public byte[] GetTbs()
		{
			byte[] tbs = RevocationList.TBS;
			return tbs;
		}

		public string GetSignatureAlgorithm()
		{
			string algorithm = AlgorithmMapper.SignatureAlgorithmName(RevocationList.SignatureAlgorithm);
			return algorithm;
		}

		public byte[] GetAuthorityKeyId()
		{
			byte[] keyId;
			// Bit 0 of the CRL-level Included flags marks the authority key identifier. Without
			// that bit, an empty array is returned rather than null.
			if ((1 & RevocationList.Extensions.Included) == 1)
			{
				keyId = RevocationList.Extensions.AuthorityKeyIdentifier.KeyIdentifier;
			}
			else
			{
				keyId = ErrorUtils.EmptyBytes();
			}
			return keyId;
		}

		public void SetAuthorityKeyId(byte[] value)
		{
			byte[] keyId = value;
			int length;
			if (value != null)
			{
				length = ((Array)keyId).Length;
			}
			else
			{
				length = 0;
			}
			// A null or empty value switches the extension off. Otherwise bit 0 is set and the
			// identifier is stored.
			if (length > 0)
			{
				RevocationList.Extensions.Included = RevocationList.Extensions.Included | 1;
				RevocationList.Extensions.AuthorityKeyIdentifier.KeyIdentifier = value;
			}
			else
			{
				// Masking with 65534 clears bit 0 and keeps bits 1 to 15. For example, Included 3
				// becomes 2.
				RevocationList.Extensions.Included = RevocationList.Extensions.Included & 65534;
			}
		}

		public CertificateRevocationList() :
				base()
		{
			// Every constructor, including the loading ones below, starts from this empty native
			// list, which has no owner component.
			RevocationList = new SBCRLEx.TElCertificateRevocationListEx((SBBaseClasses.TSBComponentBase)null);
		}

		[ActionAttribute("", true)]
		public CertificateRevocationList(string location) :
				this()
		{
			// The location is recorded after loading.
			CrlLoader.LoadCRL(RevocationList, location);
			SourceUri = location;
		}

		[ActionAttribute("", true)]
		public CertificateRevocationList(Stream stream) :
				this()
		{
			CertificateRevocationList crl = this;
			CrlLoader.LoadCRL(RevocationList, stream);
			SourceUri = crl.Source;
		}

		[ActionAttribute("", true)]
		public CertificateRevocationList(byte[] buffer, int offset, int count) :
				this()
		{
			// A CRL built from a buffer records no source location.
			CrlLoader.LoadCRL(RevocationList, buffer, offset, count);
		}

		/// <summary>
		/// Frees the native list. Afterwards, NativeCRL returns whatever FreeAndNil leaves in the
		/// field.
		/// </summary>
		public override void ReleaseResources()
		{
			Object item = RevocationList;
			ErrorUtils.FreeAndNil(ref item);
			RevocationList = (SBCRLEx.TElCertificateRevocationListEx)item;
			base.ReleaseResources();
		}

		public string Source
		{
			get
			{
				CertificateRevocationList crl = this;
				return crl.GetSourceUri();
			}
		}

		[HiddenMember(false)]
		public SBCRLEx.TElCertificateRevocationListEx NativeCRL
		{
			get
			{
				return RevocationList;
			}
		}
	}

	/// <summary>
	/// Holds the fields of one revocation entry. CrlManager.SelectEntry or LoadFromXML fill it, and
	/// SaveToXML writes it out.
	/// </summary>
	[ElementInfo("CRLEntryInfo", 283, "")]
	public class CrlEntryInfo : SettingsItem
	{

		protected internal int StatusCode;
		protected internal string NextUpdateValue;
		protected internal string ThisUpdateValue;
		protected internal string RevocationDateValue;

		protected internal int ReasonCode;
		protected internal byte[] SerialNumberBytes;
		protected internal byte[] IssuerNameBytes;
		protected internal byte[] IssuerKeyBytes;

		/// <summary>
		/// Copies field by field. The three byte arrays are copied as references, so the source and
		/// the target share the same arrays.
		/// </summary>
		public override void CopyFrom(SettingsItem source)
		{
			if (!((object)source is CrlEntryInfo))
			{
				ErrorUtils.RaiseInvalidAssignment();
			}
			StatusCode = ((CrlEntryInfo)source).StatusCode;
			NextUpdateValue = ((CrlEntryInfo)source).NextUpdateValue;
			ThisUpdateValue = ((CrlEntryInfo)source).ThisUpdateValue;
			RevocationDateValue = ((CrlEntryInfo)source).RevocationDateValue;
			ReasonCode = ((CrlEntryInfo)source).ReasonCode;
			SerialNumberBytes = ((CrlEntryInfo)source).SerialNumberBytes;
			IssuerNameBytes = ((CrlEntryInfo)source).IssuerNameBytes;
			IssuerKeyBytes = ((CrlEntryInfo)source).IssuerKeyBytes;
		}

		public override SettingsItem CreateEmpty()
		{
			SettingsItem item = new CrlEntryInfo();
			return item;
		}

		public int GetStatus()
		{
			int status = StatusCode;
			return status;
		}

		public string GetThisUpdate()
		{
			string thisUpdate = ThisUpdateValue;
			return thisUpdate;
		}

		public string GetNextUpdate()
		{
			string nextUpdate = NextUpdateValue;
			return nextUpdate;
		}

		public string GetRevocationDate()
		{
			string revocationDate = RevocationDateValue;
			return revocationDate;
		}

		public int GetRevocationReason()
		{
			int reason = ReasonCode;
			return reason;
		}

		public byte[] GetSerialNumber()
		{
			byte[] serialNumber = SerialNumberBytes;
			return serialNumber;
		}

		public byte[] GetIssuerName()
		{
			byte[] issuerName = IssuerNameBytes;
			return issuerName;
		}

		public byte[] GetIssuerKey()
		{
			byte[] issuerKey = IssuerKeyBytes;
			return issuerKey;
		}

		public void SetStatus(int value)
		{
			StatusCode = value;
		}

		public void SetThisUpdate(string value)
		{
			ThisUpdateValue = value;
		}

		public void SetNextUpdate(string value)
		{
			NextUpdateValue = value;
		}

		public void SetRevocationDate(string value)
		{
			RevocationDateValue = value;
		}

		public void SetRevocationReason(int value)
		{
			ReasonCode = value;
		}

		public void SetSerialNumber(byte[] value)
		{
			SerialNumberBytes = value;
		}

		public void SetIssuerName(byte[] value)
		{
			IssuerNameBytes = value;
		}

		public void SetIssuerKey(byte[] value)
		{
			IssuerKeyBytes = value;
		}

		/// <summary>
		/// Defaults are status 1, reason 0, empty strings and empty arrays, so a fresh instance has
		/// no null fields.
		/// </summary>
		public CrlEntryInfo() :
				base()
		{
			StatusCode = 1;
			NextUpdateValue = "";
			ThisUpdateValue = "";
			RevocationDateValue = "";
			ReasonCode = 0;
			SerialNumberBytes = ErrorUtils.EmptyBytes();
			IssuerNameBytes = ErrorUtils.EmptyBytes();
			IssuerKeyBytes = ErrorUtils.EmptyBytes();
		}

		public override void ReleaseResources()
		{
			base.ReleaseResources();
		}

		/// <summary>
		/// Appends eight child elements under Elem in a fixed order. The two ints are written with
		/// IntToString and the three byte arrays as Base64, which is what LoadFromXML expects to
		/// read back.
		/// </summary>
		public void SaveToXML(TElXMLDOMDocument Doc, TElXMLDOMElement Elem)
		{
			TElXMLDOMElement element = Doc.CreateElement("CertStatus");
			element.TextContent = ErrorUtils.IntToString(StatusCode);
			Elem.AppendChild(element);
			element = Doc.CreateElement("NextUpdate");
			element.TextContent = NextUpdateValue;
			Elem.AppendChild(element);
			element = Doc.CreateElement("ThisUpdate");
			element.TextContent = ThisUpdateValue;
			Elem.AppendChild(element);
			element = Doc.CreateElement("RevocationDate");
			element.TextContent = RevocationDateValue;
			Elem.AppendChild(element);
			element = Doc.CreateElement("RevocationReason");
			element.TextContent = ErrorUtils.IntToString(ReasonCode);
			Elem.AppendChild(element);
			element = Doc.CreateElement("SerialNumber");
			element.TextContent = SBEncoding.__Global.Base64EncodeArray(SerialNumberBytes, false);
			Elem.AppendChild(element);
			element = Doc.CreateElement("IssuerName");
			element.TextContent = SBEncoding.__Global.Base64EncodeArray(IssuerNameBytes, false);
			Elem.AppendChild(element);
			element = Doc.CreateElement("IssuerKey");
			element.TextContent = SBEncoding.__Global.Base64EncodeArray(IssuerKeyBytes, false);
			Elem.AppendChild(element);
		}

		/// <summary>
		/// Reads back the eight elements that SaveToXML writes, finding each by name with FindNode.
		/// Each missing element is reported with error 28311575 and the same message. Ints go
		/// through StringToInt, and byte arrays through Base64 decoding.
		/// </summary>
		public void LoadFromXML(TElXMLDOMElement Elem)
		{
			TElXMLDOMNode node = Elem.FindNode("CertStatus");
			if (node == null)
			{
				ErrorUtils.RaiseError(28311575, "Wrong OCSP list structure");
			}
			StatusCode = ErrorUtils.StringToInt(((TElXMLDOMElement)node).TextContent);
			node = Elem.FindNode("NextUpdate");
			if (node == null)
			{
				ErrorUtils.RaiseError(28311575, "Wrong OCSP list structure");
			}
			NextUpdateValue = ((TElXMLDOMElement)node).TextContent;
			node = Elem.FindNode("ThisUpdate");
			if (node == null)
			{
				ErrorUtils.RaiseError(28311575, "Wrong OCSP list structure");
			}
			ThisUpdateValue = ((TElXMLDOMElement)node).TextContent;
			node = Elem.FindNode("RevocationDate");
			if (node == null)
			{
				ErrorUtils.RaiseError(28311575, "Wrong OCSP list structure");
			}
			RevocationDateValue = ((TElXMLDOMElement)node).TextContent;
			node = Elem.FindNode("RevocationReason");
			if (node == null)
			{
				ErrorUtils.RaiseError(28311575, "Wrong OCSP list structure");
			}
			ReasonCode = ErrorUtils.StringToInt(((TElXMLDOMElement)node).TextContent);
			node = Elem.FindNode("SerialNumber");
			if (node == null)
			{
				ErrorUtils.RaiseError(28311575, "Wrong OCSP list structure");
			}
			SerialNumberBytes = SBEncoding.__Global.Base64DecodeArray(((TElXMLDOMElement)node).TextContent);
			node = Elem.FindNode("IssuerName");
			if (node == null)
			{
				ErrorUtils.RaiseError(28311575, "Wrong OCSP list structure");
			}
			IssuerNameBytes = SBEncoding.__Global.Base64DecodeArray(((TElXMLDOMElement)node).TextContent);
			node = Elem.FindNode("IssuerKey");
			if (node == null)
			{
				ErrorUtils.RaiseError(28311575, "Wrong OCSP list structure");
			}
			IssuerKeyBytes = SBEncoding.__Global.Base64DecodeArray(((TElXMLDOMElement)node).TextContent);
		}

		/// <summary>
		/// This property and the ones below forward to their Get/Set methods without any checks.
		/// </summary>
		public string ThisUpdate
		{
			get
			{
				CrlEntryInfo entry = this;
				return entry.GetThisUpdate();
			}
			set
			{
				CrlEntryInfo entry = this;
				entry.SetThisUpdate(value);
			}
		}

		public string NextUpdate
		{
			get
			{
				CrlEntryInfo entry = this;
				return entry.GetNextUpdate();
			}
			set
			{
				CrlEntryInfo entry = this;
				entry.SetNextUpdate(value);
			}
		}

		public int Status
		{
			get
			{
				CrlEntryInfo entry = this;
				return entry.GetStatus();
			}
			set
			{
				CrlEntryInfo entry = this;
				entry.SetStatus(value);
			}
		}

		public string RevocationDate
		{
			get
			{
				CrlEntryInfo entry = this;
				return entry.GetRevocationDate();
			}
			set
			{
				CrlEntryInfo entry = this;
				entry.SetRevocationDate(value);
			}
		}

		public int RevocationReason
		{
			get
			{
				CrlEntryInfo entry = this;
				return entry.GetRevocationReason();
			}
			set
			{
				CrlEntryInfo entry = this;
				entry.SetRevocationReason(value);
			}
		}

		public byte[] SerialNumber
		{
			get
			{
				CrlEntryInfo entry = this;
				return entry.GetSerialNumber();
			}
			set
			{
				CrlEntryInfo entry = this;
				entry.SetSerialNumber(value);
			}
		}

		public byte[] IssuerName
		{
			get
			{
				CrlEntryInfo entry = this;
				return entry.GetIssuerName();
			}
			set
			{
				CrlEntryInfo entry = this;
				entry.SetIssuerName(value);
			}
		}

		public byte[] IssuerKey
		{
			get
			{
				CrlEntryInfo entry = this;
				return entry.GetIssuerKey();
			}
			set
			{
				CrlEntryInfo entry = this;
				entry.SetIssuerKey(value);
			}
		}
	}
}
namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Same shape as the CRL manager's event args: internal fields filled within the assembly and
	/// exposed read-only.
	/// </summary>
	public class CryptokeymanagerAsyncCompletedEventArgs : System.EventArgs
	{

		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode
		{
			get
			{
				return _ErrorCode;
			}
		}

		public string Description
		{
			get
			{
				return _Description;
			}
		}
	}
}
