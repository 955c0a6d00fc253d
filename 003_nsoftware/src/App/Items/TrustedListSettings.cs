/*
 * Holds trusted-list settings: whether default lists are used, a string list of custom lists, and
 * references to a loaded status list, provider, service and history instance. The custom list
 * round-trips through CustomTslCodec as one configuration string, and most getters pass a fixed
 * property name plus the four references to CustomTslCodec.GetQualifiedInfoConfigProp. ResetState
 * and the constructor set those references to null and the loaded flags to false, so until other
 * code sets them each lookup receives nulls.
 */
using SBCertValBase;
using SBConstants;
using SBStringList;
using SBTSPCommon;
using SBTrustServices;
using SBTrustedList;
using SBTrustedListCore;
using SBUtilsCore;
using SBVCL;
using SBX509;
using System.Numerics;

namespace App.Items
{
	public class TrustedListSettings : CryptoKeyBase
	{
		/// <summary>
		/// Starts as true in the constructor and is not changed by ResetState.
		/// </summary>
		protected internal bool UseDefaultLists;
		/// <summary>
		/// Created in the constructor and freed only by ReleaseResources; ResetState keeps its
		/// contents.
		/// </summary>
		protected internal SBStringList.TElStringList FCustomTrustedLists;
		protected internal int CurrentIndex;
		protected internal bool IsTSLLoaded;
		protected internal bool IsTSPLoaded;
		protected internal SBTrustedList.TElTrustServiceStatusList TrustServiceList;
		protected internal SBTrustedListCore.TElTSLTSPType TrustServiceProvider;
		protected internal SBTrustedListCore.TElTSLTSPService FTSPService;
		protected internal SBTrustedListCore.TElTSLServiceHistoryInstance FTSPServiceHistoryInstance;
		public string EncodeCustomLists()
		{
			string config = CustomTslCodec.EncodeCustomTSLsConfigProp(FCustomTrustedLists);
			return config;
		}
		/// <summary>
		/// Fills the existing string list from the configuration text rather than replacing the
		/// list object.
		/// </summary>
		public void DecodeCustomLists(string config)
		{
			CustomTslCodec.DecodeCustomTSLsConfigProp(config, FCustomTrustedLists);
		}
		public string GetTSPAddress()
		{
			string value = GetQualifiedInfo("TSLTSPAddress");
			return value;
		}
		public string GetTSPName()
		{
			string value = GetQualifiedInfo("TSLTSPName");
			return value;
		}
		public string GetNullText()
		{
			return null;
		}
		public bool HasLoadedTSL()
		{
			bool loaded = IsTSLLoaded;
			return loaded;
		}
		public bool HasLoadedTSP()
		{
			bool loaded = IsTSPLoaded;
			return loaded;
		}
		public string GetServiceName()
		{
			string value = GetQualifiedInfo("TSLTSPServiceName");
			return value;
		}
		public string GetServiceTypeId()
		{
			string value = GetQualifiedInfo("TSLTSPServiceTypeIdentifier");
			return value;
		}
		public string GetTradeName()
		{
			string value = GetQualifiedInfo("TSLTSPTradeName");
			return value;
		}
		public string GetInformationUri()
		{
			string value = GetQualifiedInfo("TSLTSPInformationURI");
			return value;
		}
		public bool GetDefaultListsEnabled()
		{
			bool enabled = UseDefaultLists;
			return enabled;
		}
		public void SetDefaultListsEnabled(bool enabled)
		{
			UseDefaultLists = enabled;
		}
		public string GetTSLXml()
		{
			string value = GetQualifiedInfo("TSLXML");
			return value;
		}
		public string GetValidationLog()
		{
			string value = GetQualifiedInfo("TSLsValidationLog");
			return value;
		}
		public string GetRetrieveLog()
		{
			string value = GetQualifiedInfo("TSLsRetrieveLog");
			return value;
		}
		public string GetBlankText()
		{
			return "";
		}
		public void SetPlaceholder(string value)
		{
		}
		public string GetNextUpdate()
		{
			string value = GetQualifiedInfo("TSLNextUpdate");
			return value;
		}
		public int GetDefaultIndex()
		{
			int index = 0;
			return index;
		}
		public int GetServiceIndex()
		{
			int index = CurrentIndex;
			return index;
		}
		public TrustedListSettings()
		{
			UseDefaultLists = true;
			FCustomTrustedLists = new SBStringList.TElStringList();
			CurrentIndex = 0;
			IsTSLLoaded = false;
			IsTSPLoaded = false;
			TrustServiceList = null;
			TrustServiceProvider = null;
			FTSPService = null;
			FTSPServiceHistoryInstance = null;
		}
		/// <summary>
		/// Only the custom string list is freed here; the four trusted-list references are just set
		/// to null.
		/// </summary>
		public override void ReleaseResources()
		{
			object list = FCustomTrustedLists;
			ApiHelper.FreeAndNil(ref list);
			FCustomTrustedLists = (SBStringList.TElStringList)list;
			TrustServiceList = null;
			TrustServiceProvider = null;
			FTSPService = null;
			FTSPServiceHistoryInstance = null;
			base.ReleaseResources();
		}
		/// <summary>
		/// Clears the loaded state and the four references but keeps UseDefaultLists and the custom
		/// lists.
		/// </summary>
		public override void ResetState()
		{
			CurrentIndex = 0;
			IsTSLLoaded = false;
			IsTSPLoaded = false;
			TrustServiceList = null;
			TrustServiceProvider = null;
			FTSPService = null;
			FTSPServiceHistoryInstance = null;
			base.ResetState();
		}
		public string GetQualifiedInfo(string propertyName)
		{
			string value = CustomTslCodec.GetQualifiedInfoConfigProp(propertyName, TrustServiceList, TrustServiceProvider, FTSPService, FTSPServiceHistoryInstance);
			return value;
		}
		/// <summary>
		/// Returns true whenever default lists are enabled; with defaults off it is true only when
		/// at least one custom list is present, e.g. defaults off and an empty list gives false.
		/// </summary>
		public bool ShouldUseCustomLists()
		{
			bool result = !UseDefaultLists ? (FCustomTrustedLists != null && FCustomTrustedLists.Count > 0) : true;
			return result;
		}
		public bool HasCustomLists()
		{
			bool result = FCustomTrustedLists != null && FCustomTrustedLists.Count > 0;
			return result;
		}
		public bool DefaultListsEnabled
		{
			get
			{
				TrustedListSettings self = this;
				return self.GetDefaultListsEnabled();
			}
			set
			{
				TrustedListSettings self = this;
				self.SetDefaultListsEnabled(value);
			}
		}
		/// <summary>
		/// Reading encodes the current custom list into one string and writing decodes a string
		/// back into that list.
		/// </summary>
		public string CustomListsConfig
		{
			get
			{
				TrustedListSettings self = this;
				return self.EncodeCustomLists();
			}
			set
			{
				TrustedListSettings self = this;
				self.DecodeCustomLists(value);
			}
		}
	}
}
