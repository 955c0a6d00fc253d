/*
 * Exposes details of a trust service and its provider, taken from a trusted list, together with
 * settings that choose which trusted lists are used. The public QualifiedInfo wraps a
 * QualifiedInfoCore held in obj. Each of its properties forwards to a matching getter or setter on
 * that core and turns SecureBlackboxErrorBase into SecureBlackboxException. The core keeps flags,
 * a status code and four trusted-list references, and most of its string getters read a fixed key
 * through GetConfigProp. An empty type-editor class is also declared.
 */
namespace nsoftware.SecureBlackbox {
	using System;
	using System.ComponentModel;
	using System.Runtime.InteropServices;

	using Core; 

	/// <summary>
	/// Public wrapper whose whole state lives in the core object. After Dispose, obj is null, so
	/// any property, Clone or designer call fails with NullReferenceException, which the catch
	/// blocks do not intercept.
	/// </summary>
	public class QualifiedInfo : System.ICloneable, System.IDisposable, IDesignerProperties {

		/// <summary>
		/// Core that every member forwards to; set by a constructor and cleared only by Dispose.
		/// </summary>
		private QualifiedInfoCore obj;
		
		public QualifiedInfo() {
			obj = new QualifiedInfoCore();
		}

		/// <summary>
		/// Wraps an existing core without copying it, so the wrapper and any other holder of that
		/// core see the same state.
		/// </summary>
		internal QualifiedInfo(QualifiedInfoCore obj) {
			this.obj = obj;
		}

		/// <summary>
		/// Returns the very core instance this wrapper forwards to, not a copy.
		/// </summary>
		internal QualifiedInfoCore Unwrap() {
			return(obj);
		}
		
		
		// getters and setters
		 
		[DefaultValue("")]
		public string Address {
			get {
				// Only SecureBlackboxErrorBase is caught and rewrapped; any other exception from
				// the core passes through unchanged. Every accessor below follows the same
				// pattern.
				try {
					return obj.GetAddress();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string CustomTrustedLists {
			get {
				try {
					return obj.GetCustomTrustedLists();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
			// The core decodes the string into its custom list and keeps no copy of the string
			// itself. The getter builds its result anew from that list with
			// EncodeCustomTSLsConfigProp.
			set {
				try {
					obj.SetCustomTrustedLists(value);
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string DownloadLog {
			get {
				try {
					return obj.GetDownloadLog();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string InformationURI {
			get {
				try {
					return obj.GetInformationUri();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string Languages {
			get {
				try {
					return obj.GetLanguages();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetLanguages(value);
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string NextUpdate {
			get {
				try {
					return obj.GetNextUpdate();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string Provider {
			get {
				try {
					return obj.GetProvider();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue(false)]
		public bool Qualified {
			get {
				try {
					return obj.GetQualified();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string Qualifiers {
			get {
				try {
					return obj.GetQualifiers();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string ServiceName {
			get {
				try {
					return obj.GetServiceName();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string ServiceTypeId {
			get {
				try {
					return obj.GetServiceTypeId();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue(nsoftware.SecureBlackbox.QualifiedInfoSources.qisUnknown)]
		public QualifiedInfoSources Source {
			get {
				try {
					// The core returns an int, which is cast to the enum here without a range
					// check.
					return (QualifiedInfoSources) obj.GetSource();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue(nsoftware.SecureBlackbox.QualifiedServiceStatuses.sqsUnknown)]
		public QualifiedServiceStatuses Status {
			get {
				try {
					// Reads the core's ServiceStatusCode, which is 0 after construction and after
					// ClearState.
					return (QualifiedServiceStatuses) obj.GetStatus();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string TradeName {
			get {
				try {
					return obj.GetTradeName();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue(false)]
		public bool Trusted {
			get {
				try {
					return obj.GetTrusted();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Matches the core constructor, which sets DefaultListsFlag to true.
		/// </summary>
		[DefaultValue(true)]
		public bool UseDefaultTrustedLists {
			get {
				try {
					return obj.GetUseDefaultTrustedLists();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetUseDefaultTrustedLists(value);
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string ValidationLog {
			get {
				try {
					return obj.GetValidationLog();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string XML {
			get {
				try {
					return obj.GetXml();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		
		/// <summary>
		/// Disposes the core only when it implements IDisposable, then drops it. A second call does
		/// nothing because of the null check.
		/// </summary>
		public void Dispose() {
			if((this.obj != null) && (this.obj is System.IDisposable))
				((System.IDisposable)this.obj).Dispose();
			this.obj = null;
		}

		/// <summary>
		/// Asks the core for a copy through CloneObject and wraps that copy, so the clone shares no
		/// core with this instance.
		/// </summary>
		public object Clone() {
			return new QualifiedInfo((QualifiedInfoCore) obj.CloneObject());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() 
		{
			// Casting through object lets the check run whatever interfaces the core's static type
			// declares. An empty array is returned when the core does not implement
			// IDesignerProperties.
			if ((object)this.obj is IDesignerProperties)
				return ((IDesignerProperties)(object)this.obj).GetDescriptiveProps();
			return new string[] {};
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() 
		{
			// Returns false when the core lacks IDesignerProperties; otherwise it uses the core's
			// answer.
			return ((object)this.obj is IDesignerProperties) && ((IDesignerProperties)(object)this.obj).GetShouldSerialize();
		}
	}
}

namespace Core {
	/// <summary>
	/// Holds the state behind QualifiedInfo: list-selection settings, result flags, a status code,
	/// and references into a trusted list. Those references are passed to TslConfigProperties to
	/// read named values.
	/// </summary>
	public class QualifiedInfoCore : CloneableItem {
		
		/// <summary>
		/// Whether default trusted lists are used; true after construction.
		/// </summary>
		protected internal bool DefaultListsFlag;
		/// <summary>
		/// Owned list of custom trusted lists, created in the constructor and disposed in
		/// DisposeManaged.
		/// </summary>
		protected internal SBStringList.TElStringList FCustomTrustedLists;
		protected internal int ServiceStatusCode;
		protected internal bool QualifiedFlag;
		protected internal bool TrustedFlag;
		/// <summary>
		/// These four references are passed together to GetConfigProp. The constructor, ClearState
		/// and DisposeManaged set them to null.
		/// </summary>
		protected internal SBTrustedListCore.TElTrustServiceStatusList TrustServiceList;
		protected internal SBTrustedListCore.TElTSLTSPType TrustServiceProvider;
		protected internal SBTrustedListCore.TElTSLTSPService FTSPService;
		protected internal SBTrustedListCore.TElTSLServiceHistoryInstance FTSPServiceHistoryInstance;
		
		public string GetCustomTrustedLists() {
			string result;
			result = TslConfigProperties.EncodeCustomTSLsConfigProp(FCustomTrustedLists);
			return result;
		}

		public void SetCustomTrustedLists(string value) {
			TslConfigProperties.DecodeCustomTSLsConfigProp(value, FCustomTrustedLists);
		}

		public string GetAddress() {
			QualifiedInfoCore self;
			self = this;
			string result;
			result = self.GetConfigProp("TSLTSPAddress");
			return result;
		}

		public string GetProvider() {
			QualifiedInfoCore self;
			self = this;
			string result;
			result = self.GetConfigProp("TSLTSPName");
			return result;
		}

		public string GetQualifiers() {
			string result = default(string);
			return result;
		}

		public bool GetQualified() {
			bool result;
			result = QualifiedFlag;
			return result;
		}

		public bool GetTrusted() {
			bool result;
			result = TrustedFlag;
			return result;
		}

		public string GetServiceName() {
			QualifiedInfoCore self;
			self = this;
			string result;
			result = self.GetConfigProp("TSLTSPServiceName");
			return result;
		}

		public string GetServiceTypeId() {
			QualifiedInfoCore self;
			self = this;
			string result;
			result = self.GetConfigProp("TSLTSPServiceTypeIdentifier");
			return result;
		}

		public string GetTradeName() {
			QualifiedInfoCore self;
			self = this;
			string result;
			result = self.GetConfigProp("TSLTSPTradeName");
			return result;
		}

		public string GetInformationUri() {
			QualifiedInfoCore self;
			self = this;
			string result;
			result = self.GetConfigProp("TSLTSPInformationURI");
			return result;
		}

		public bool GetUseDefaultTrustedLists() {
			bool result;
			result = DefaultListsFlag;
			return result;
		}

		public void SetUseDefaultTrustedLists(bool value) {
			DefaultListsFlag = value;
		}

		public string GetXml() {
			QualifiedInfoCore self;
			self = this;
			string result;
			result = self.GetConfigProp("TSLXML");
			return result;
		}

		public string GetValidationLog() {
			QualifiedInfoCore self;
			self = this;
			string result;
			result = self.GetConfigProp("TSLsValidationLog");
			return result;
		}

		public string GetDownloadLog() {
			QualifiedInfoCore self;
			self = this;
			string result;
			result = self.GetConfigProp("TSLsRetrieveLog");
			return result;
		}

		public string GetLanguages() {
			string result = "";
			return result;
		}

		public void SetLanguages(string value) {
		}

		public string GetNextUpdate() {
			QualifiedInfoCore self;
			self = this;
			string result;
			result = self.GetConfigProp("TSLNextUpdate");
			return result;
		}

		public int GetSource() {
			int result = 0;
			return result;
		}

		public int GetStatus() {
			int result;
			result = ServiceStatusCode;
			return result;
		}

		/// <summary>
		/// Creates the custom-list object up front so SetCustomTrustedLists and
		/// GetCustomTrustedLists have a list to decode into and encode from.
		/// </summary>
		public QualifiedInfoCore() {
			this.DefaultListsFlag = true;
			this.FCustomTrustedLists = new SBStringList.TElStringList();
			this.ServiceStatusCode = 0;
			this.QualifiedFlag = false;
			this.TrustedFlag = false;
			this.TrustServiceList = default(SBTrustedListCore.TElTrustServiceStatusList);
			this.TrustServiceProvider = default(SBTrustedListCore.TElTSLTSPType);
			this.FTSPService = default(SBTrustedListCore.TElTSLTSPService);
			this.FTSPServiceHistoryInstance = default(SBTrustedListCore.TElTSLServiceHistoryInstance);
		}

		/// <summary>
		/// DisposeAndNull takes a ref object, so the typed field is copied to an object local,
		/// disposed and nulled there, and the null is written back. The trusted-list references are
		/// dropped without being disposed, and base cleanup runs last.
		/// </summary>
		public override void DisposeManaged() {
			object copyOfFCustomTrustedLists;
			copyOfFCustomTrustedLists = this.FCustomTrustedLists;
			ValueUtilities.DisposeAndNull(ref copyOfFCustomTrustedLists);
			this.FCustomTrustedLists = (SBStringList.TElStringList)copyOfFCustomTrustedLists;
			this.TrustServiceList = default(SBTrustedListCore.TElTrustServiceStatusList);
			this.TrustServiceProvider = default(SBTrustedListCore.TElTSLTSPType);
			this.FTSPService = default(SBTrustedListCore.TElTSLTSPService);
			this.FTSPServiceHistoryInstance = default(SBTrustedListCore.TElTSLServiceHistoryInstance);
			base.DisposeManaged();
		}

		/// <summary>
		/// Resets only the result state. DefaultListsFlag and FCustomTrustedLists are kept, so list
		/// settings survive a reset.
		/// </summary>
		public void ClearState() {
			this.ServiceStatusCode = 0;
			this.QualifiedFlag = false;
			this.TrustedFlag = false;
			this.TrustServiceList = default(SBTrustedListCore.TElTrustServiceStatusList);
			this.TrustServiceProvider = default(SBTrustedListCore.TElTSLTSPType);
			this.FTSPService = default(SBTrustedListCore.TElTSLTSPService);
			this.FTSPServiceHistoryInstance = default(SBTrustedListCore.TElTSLServiceHistoryInstance);
		}

		/// <summary>
		/// Every keyed getter, such as GetAddress with TSLTSPAddress or GetNextUpdate with
		/// TSLNextUpdate, comes through here. The key is paired with the four current trusted-list
		/// references, which are null until assigned.
		/// </summary>
		public string GetConfigProp(string name) {
			string result;
			result = TslConfigProperties.GetQualifiedInfoConfigProp(name, TrustServiceList, TrustServiceProvider, FTSPService, FTSPServiceHistoryInstance);
			return result;
		}

		public bool UsesCustomLists() {
			bool result;
			result = DefaultListsFlag ? true : (StreamUtils.IsNotNull(FCustomTrustedLists) && (FCustomTrustedLists.Count > 0));
			return result;
		}

		/// <summary>
		/// True only when the list exists and holds at least one entry. An empty list gives false,
		/// and so does a list that is null after DisposeManaged.
		/// </summary>
		public bool HasCustomLists() {
			bool result;
			result = StreamUtils.IsNotNull(FCustomTrustedLists) && (FCustomTrustedLists.Count > 0);
			return result;
		}

		/// <summary>
		/// Forwards to the same methods as the wrapper, so property and method share
		/// DefaultListsFlag.
		/// </summary>
		public bool UseDefaultTrustedLists {
			get {
				QualifiedInfoCore self;
				self = this;
				return self.GetUseDefaultTrustedLists();
			}
			set {
				QualifiedInfoCore self;
				self = this;
				self.SetUseDefaultTrustedLists(value);
			}
		}

		/// <summary>
		/// Goes through the same encode and decode path as GetCustomTrustedLists and
		/// SetCustomTrustedLists.
		/// </summary>
		public string CustomTrustedLists {
			get {
				QualifiedInfoCore self;
				self = this;
				return self.GetCustomTrustedLists();
			}
			set {
				QualifiedInfoCore self;
				self = this;
				self.SetCustomTrustedLists(value);
			}
		}

	}

}namespace nsoftware.SecureBlackbox {
	using System;
	using System.ComponentModel;
	using System.Runtime.InteropServices;

	using Core; 

	/// <summary>
	/// Declares no members of its own, so all editor behaviour comes from TypeEditorBase;
	/// ComVisible(false) keeps it out of COM.
	/// </summary>
	[ComVisible(false)]
	public class AboutCertificateValidatorTypeEditor : TypeEditorBase {
		

		public AboutCertificateValidatorTypeEditor() : base() {
		}
	}

	// SecureBlackboxCRLManagerException and the CRLManager event args: moved to nsoftware/SecureBlackbox/CRLManager.Events.cs.
}
